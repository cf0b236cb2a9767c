/*
 * Loads and stores service bookings in T_SBServiceBooking over the shared ODBC connection of
 * EveDbController.Instance. The three lookups share one column list and pass the first row read to
 * the private reader constructor, which copies columns by position. Insert writes a booking and
 * stores the generated id, and DeleteById removes one booking. Lookups return null when the
 * connection is closed or nothing matches; Insert and DeleteById do not check the connection.
 * Parameters bind by position to the ? placeholders, so their Add order must match the SQL.
 */
using System;
using System.Data.Odbc;

namespace BrisaTra
{
    public class EveServiceBooking
    {
        public string? NameId = null;
        public int SbServiceBookingId = 0;
        public int SbStoreId = 0;
        public int SbCostCenterId = 0;
        public int SbEmpId = 0;
        public int SbCustId = 0;
        /// <summary>
        /// Due dates are held as yyyy-MM-dd text and the last-updated stamp as yyyy-MM-dd HH:mm:ss.
        /// Insert passes the due-date strings to the driver unchanged.
        /// </summary>
        public string? SbDueStartDate = null;
        public string? SbDueEndDate = null;
        public string? SbNotesTx = null;
        public string? SbLastUpdatedDate = null;

        /// <summary>
        /// Used for new bookings, which are filled in and then passed to Insert.
        /// </summary>
        public EveServiceBooking() { }

        /// <summary>
        /// Reads the current row by index, so it depends on the lookup SELECT order: id, store,
        /// cost centre, employee, customer, notes, due start, due end, last updated. Reordering
        /// either side shifts every value. Columns that are DBNull leave the field default.
        /// </summary>
        private EveServiceBooking(OdbcDataReader reader)
        {
            int idx = 0;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbServiceBookingId = (int)reader[idx];
            idx++;
            // The store id goes through Convert.ToInt32, which accepts any numeric column type.
            // The other ids are unboxed with (int) and must arrive as 32-bit integers.
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbStoreId = Convert.ToInt32(reader[idx]);
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbCostCenterId = (int)reader[idx];
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbEmpId = (int)reader[idx];
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbCustId = (int)reader[idx];
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbNotesTx = reader[idx].ToString();
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbDueStartDate = ((DateTime)reader[idx]!).ToString("yyyy-MM-dd");
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbDueEndDate = ((DateTime)reader[idx]!).ToString("yyyy-MM-dd");
            idx++;
            if (reader[idx] != null && !reader.IsDBNull(idx))
                SbLastUpdatedDate = ((DateTime)reader[idx]!).ToString("yyyy-MM-dd HH:mm:ss");
            // Notes "Annual test" with id 7 give "Annual test, Id:7"; null notes give ", Id:7".
            NameId = string.Format("{0}, Id:{1}", SbNotesTx, SbServiceBookingId);
        }

        /// <summary>
        /// Returns the first booking for this customer whose due end date equals sbDueEndDate. The
        /// date is sent as a string for the database to compare. No order is set among several
        /// matches.
        /// </summary>
        public static EveServiceBooking? GetByDate(int sbCustId, string sbDueEndDate)
        {
            EveServiceBooking? data = null;
            if (EveDbController.Instance.IsOpen())
            {
                string sql = "SELECT SBServiceBookingID, SBStoreId, SBCostCenterId, SBEmpId, SBCustId, SBNotesTX_N, SBDueStartDate, SBDueEndDate, SBLastUpdatedDate " +
                            "FROM T_SBServiceBooking WHERE SBCustId = ? AND SBDueEndDate = ?;";
                using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
                {
                    cmd.Parameters.Add(new OdbcParameter("SBCUSTID", sbCustId));
                    cmd.Parameters.Add(new OdbcParameter("SBDUEENDDATE", sbDueEndDate));
                    using (OdbcDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            data = new EveServiceBooking(reader);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Returns the booking with this id, or null.
        /// </summary>
        public static EveServiceBooking? GetById(int sbServiceBookingID)
        {
            EveServiceBooking? data = null;
            if (EveDbController.Instance.IsOpen())
            {
                string sql = "SELECT SBServiceBookingID, SBStoreId, SBCostCenterId, SBEmpId, SBCustId, SBNotesTX_N, SBDueStartDate, SBDueEndDate, SBLastUpdatedDate " +
                            "FROM T_SBServiceBooking WHERE SBServiceBookingID = ?;";
                using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
                {
                    cmd.Parameters.Add(new OdbcParameter("SBSERVICEBOOKINGID", sbServiceBookingID));
                    using (OdbcDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            data = new EveServiceBooking(reader);
                        }
                    }
                }
            }
            return data; 
        }

        /// <summary>
        /// Joins bookings to their items and returns the booking whose item has this period
        /// certificate number. The DESC order on last-updated makes the first row read the newest
        /// match.
        /// </summary>
        public static EveServiceBooking? GetByPeriodCertNo(string sgCylPeriodCertNoTx)
        {
            EveServiceBooking? data = null;
            if (EveDbController.Instance.IsOpen())
            {
                string sql = "SELECT SBServiceBookingID, SBStoreId, SBCostCenterId, SBEmpId, SBCustId, SBNotesTX_N, SBDueStartDate, SBDueEndDate, SBLastUpdatedDate " +
                            "FROM T_SBServiceBooking, T_SgServiceBookingItem " +
                            "WHERE SBServiceBookingID = SgServiceBookingID AND SgCylPeriodCertNoTx_N = ? ORDER BY SBLastUpdatedDate DESC;";
                using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
                {
                    cmd.Parameters.Add(new OdbcParameter("SGCYLPERIODCERTNOTX_N", sgCylPeriodCertNoTx));
                    using (OdbcDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            data = new EveServiceBooking(reader);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Saves this booking as a new row and sets SbServiceBookingId from SCOPE_IDENTITY cast to
        /// INT, which ExecuteScalar returns from the same batch. Empty or null due dates become DB
        /// NULL. SbLastUpdatedDate is not written.
        /// </summary>
        public void Insert()
        {
            string sql = "INSERT INTO T_SBServiceBooking " +
                         " (SBStoreId, SBCostCenterId, SBEmpId, SBCustID, SBDueStartDate, SBDueEndDate, SBNotesTX_N) " +
                         "VALUES (?, ?, ?, ?, ?, ?, ?); SELECT CAST(SCOPE_IDENTITY() AS INT) AS LAST_IDENTITY;";
            using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
            {
                cmd.Parameters.Add(new OdbcParameter("SBSTOREID", SbStoreId));
                cmd.Parameters.Add(new OdbcParameter("SBCOSTCENTERID", SbCostCenterId));
                cmd.Parameters.Add(new OdbcParameter("SBEMPID", SbEmpId));
                cmd.Parameters.Add(new OdbcParameter("SBCUSTID", SbCustId));
                if (string.IsNullOrEmpty(SbDueStartDate))
                    cmd.Parameters.Add(new OdbcParameter("SBDUESTARTDATE", DBNull.Value));
                else
                    cmd.Parameters.Add(new OdbcParameter("SBDUESTARTDATE", SbDueStartDate));
                if (string.IsNullOrEmpty(SbDueEndDate))
                    cmd.Parameters.Add(new OdbcParameter("SBDUEENDDATE", DBNull.Value));
                else
                    cmd.Parameters.Add(new OdbcParameter("SBDUEENDDATE", SbDueEndDate));
                // Notes are bound last because SBNotesTX_N is last in the INSERT column list,
                // although the field sits earlier in the class. Null notes are sent as an empty
                // string.
                cmd.Parameters.Add(new OdbcParameter("SBNOTESTX", SbNotesTx == null ? "" : SbNotesTx));
                SbServiceBookingId = (int)cmd.ExecuteScalar()!;
            }
        }

        /// <summary>
        /// Returns the number of rows deleted, which is 0 when no booking has this id. The
        /// connection must already be open.
        /// </summary>
        public static int DeleteById(int sbServiceBookingId)
        {
            int rv = 0;
            string sql = "DELETE FROM T_SBServiceBooking WHERE SBServiceBookingID = ?;";
            using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
            {
                cmd.Parameters.Add(new OdbcParameter("SBSERVICEBOOKINGID", sbServiceBookingId));
                rv = cmd.ExecuteNonQuery();
            }
            return rv;
        }
    }
}
