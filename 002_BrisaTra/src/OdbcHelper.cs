using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BrisaTra
{
    /// <summary>
    /// Finds the SQL Server ODBC driver and the SQL Server data sources of this machine for the
    /// Eve connection string.
    /// </summary>
    public static class OdbcHelper
    {
        private const short SQL_HANDLE_ENV = 1;
        private const int SQL_ATTR_ODBC_VERSION = 200;
        private const ushort SQL_FETCH_NEXT = 1;
        private const ushort SQL_FETCH_FIRST = 2;

        [DllImport("odbc32.dll")]
        private static extern short SQLAllocHandle(short handleType, IntPtr inputHandle, out IntPtr outputHandle);

        [DllImport("odbc32.dll")]
        private static extern short SQLSetEnvAttr(IntPtr environmentHandle, int attribute, IntPtr value, int stringLength);

        [DllImport("odbc32.dll", CharSet = CharSet.Ansi)]
        private static extern short SQLDrivers(IntPtr environmentHandle, ushort direction,
            StringBuilder driverDescription, short bufferLength1, out short descriptionLength,
            StringBuilder driverAttributes, short bufferLength2, out short attributesLength);

        [DllImport("odbc32.dll")]
        private static extern short SQLFreeHandle(short handleType, IntPtr handle);

        /// <summary>
        /// The names of the drivers that the ODBC driver manager lists.
        /// </summary>
        private static List<string> GetDriverNames()
        {
            List<string> names = new List<string>();
            IntPtr environment;
            if (SQLAllocHandle(SQL_HANDLE_ENV, IntPtr.Zero, out environment) < 0)
            {
                return names;
            }
            try
            {
                // ODBC 3 behaviour is required before the environment can be used.
                SQLSetEnvAttr(environment, SQL_ATTR_ODBC_VERSION, new IntPtr(3), 0);
                StringBuilder description = new StringBuilder(256);
                StringBuilder attributes = new StringBuilder(1024);
                short descriptionLength, attributesLength;
                ushort direction = SQL_FETCH_FIRST;
                // 0 is success and 1 success with info; 100 means no more drivers.
                while (SQLDrivers(environment, direction, description, (short)description.Capacity, out descriptionLength,
                    attributes, (short)attributes.Capacity, out attributesLength) is 0 or 1)
                {
                    names.Add(description.ToString());
                    direction = SQL_FETCH_NEXT;
                }
            }
            finally
            {
                SQLFreeHandle(SQL_HANDLE_ENV, environment);
            }
            return names;
        }

        /// <summary>
        /// The newest 'ODBC Driver NN for SQL Server', else the newest 'SQL Server Native Client',
        /// else 'SQL Server'.
        /// </summary>
        public static string GetBestSqlServerDriver()
        {
            List<string> names = GetDriverNames();
            string best = names
                .Select(name => new { name, match = Regex.Match(name, @"^ODBC Driver (\d+) for SQL Server$") })
                .Where(driver => driver.match.Success)
                .OrderByDescending(driver => int.Parse(driver.match.Groups[1].Value))
                .Select(driver => driver.name)
                .FirstOrDefault();
            if (best == null)
            {
                best = names
                    .Where(name => name.StartsWith("SQL Server Native Client"))
                    .OrderByDescending(name => name)
                    .FirstOrDefault();
            }
            return best ?? "SQL Server";
        }

        /// <summary>
        /// The SQL Server instances installed on this machine as MACHINE\INSTANCE, the default
        /// instance MSSQLSERVER as MACHINE.
        /// </summary>
        public static Task<List<string>> GetSqlServersAsync()
        {
            return Task.Run(() => EveDbController.GetLocalSqlServerInstanceNames()
                .Select(instance => instance.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase)
                    ? Environment.MachineName
                    : Environment.MachineName + "\\" + instance)
                .ToList());
        }
    }
}
