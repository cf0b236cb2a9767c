/*
 * Reads employees whose EmUnavailableBl is 0 from T_EmEmp over the shared ODBC connection into
 * EveEmployee objects with a display label.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace BrisaTra
{
    public class EveEmployee : EveBase
    {
        public string NameId;

        public int EmEmpId;

        public string EmInitialsTx;

        /// <summary>
        /// Returns available employees ordered by id. A limit of 0 or less returns all of them, and
        /// the method throws when the connection is closed.
        /// </summary>
        public static List<EveEmployee> GetAll(int limit = 0)
        {
            List<EveEmployee> list = new List<EveEmployee>();
            if (EveDbController.Instance.IsOpen())
            {
                OdbcCommand odbcCommand;
                if (limit > 0)
                {
                    odbcCommand = new OdbcCommand("SELECT TOP(?) EmEmpId, EmInitialsTx_N FROM T_EmEmp WHERE EmUnavailableBl = 0 ORDER BY EmEmpId ASC", EveDbController.Instance.Connection);
                    odbcCommand.Parameters.Add(new OdbcParameter("LIMIT", limit));
                }
                else
                {
                    odbcCommand = new OdbcCommand("SELECT EmEmpId, EmInitialsTx_N FROM T_EmEmp WHERE EmUnavailableBl = 0 ORDER BY EmEmpId ASC", EveDbController.Instance.Connection);
                }
                using (odbcCommand)
                using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                {
                    while (odbcDataReader.Read())
                    {
                        EveEmployee eveEmployee = new EveEmployee();
                        // The id is unboxed directly to int, so the column must arrive as a 32-bit
                        // integer.
                        if (odbcDataReader[0] != null)
                        {
                            eveEmployee.EmEmpId = (int)odbcDataReader[0];
                        }
                        if (odbcDataReader[1] != null)
                        {
                            eveEmployee.EmInitialsTx = (odbcDataReader[1] ?? "").ToString();
                        }
                        // Builds a label such as "AB, Id:7". Rows without a positive id or
                        // initials are skipped after reading, so fewer than limit may come back.
                        eveEmployee.NameId = string.Format("{0}, Id:{1}", eveEmployee.EmInitialsTx, eveEmployee.EmEmpId);
                        if (eveEmployee.EmEmpId > 0 && !string.IsNullOrEmpty(eveEmployee.EmInitialsTx))
                        {
                            list.Add(eveEmployee);
                        }
                    }
                }
                return list;
            }
            throw new Exception("No Database Connection.");
        }
    }
}
