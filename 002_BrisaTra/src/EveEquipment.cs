/*
 * Maps rows of T_EqEquipment to objects and back over the shared ODBC connection in
 * EveDbController.Instance. GetBySerial reads one row into a new object and turns its dates into
 * text. Insert writes an object's fields as a new row and copies the generated id back into
 * EqEquipmentId. The two delete methods remove rows by id or by manufacturer and serial. Every
 * query uses positional ? placeholders, so parameters bind in the order they are added, not by
 * name. Only GetBySerial checks that the connection is open first.
 */
using System; // For DateTime
using System.Data;
using System.Data.Odbc;
using System.Data.SQLite;

namespace BrisaTra
{
    public class EveEquipment : EveBase
    {
        /// <summary>
        /// Display label set by GetBySerial from serial and id; it stays null on objects built
        /// directly.
        /// </summary>
        public string? NameId = null;
        public int EqEquipmentId = 0;
        public int EqCustId = 0;
        public int EqStockTypeId = 0;
        public int EqManufacturerId = 0;
        public string? EqRefNoTx = null;
        public string? EqSerialNoTx = null;
        public string? EqCylLABNoTx = null;
        public string? EqDescriptionTx = null;
        public string? EqCylWaterCapTx = null;
        /// <summary>
        /// Dates are held as text. GetBySerial fills the service and manufacture dates as
        /// yyyy-MM-dd and the last-updated stamp as yyyy-MM-dd HH:mm:ss, and Insert hands these
        /// strings to the driver unchanged.
        /// </summary>
        public string? EqNextServiceDate = null;
        public string? EqManufacturedDate = null;
        public string? EqLastUpdatedDate = null;
        public bool EqUnavailableBl = false;

        /// <summary>
        /// Returns the first row matching both manufacturer id and serial. It returns null when
        /// nothing matches or the connection is closed. The query sets no order, so with several
        /// matches the database decides which one comes back.
        /// </summary>
        public static EveEquipment? GetBySerial(int eqManufacturerId, string eqSerialNoTx_N)
        {
            EveEquipment? data = null;
            if (EveDbController.Instance.IsOpen())
            {
                string sql = "SELECT EqEquipmentId, EqCustID, EqStockTypeID, EqManufacturerID_N, EqSerialNoTx_N, EqCylLABNoTx_N, EqRefNoTx_N, EqDescriptionTx_N, EqCylWaterCapTx_N, EqNextServiceDate_N, EqManufacturedDate_N, EqLastUpdatedDate, EqUnavailableBl " +
                                "FROM T_EqEquipment WHERE EqManufacturerID_N = ? AND eqSerialNoTx_N = ?;";
                using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
                {
                    cmd.Parameters.Add(new OdbcParameter("EQMANUFACTURERID_N", eqManufacturerId));
                    cmd.Parameters.Add(new OdbcParameter("EQSERIALNOTX_N", eqSerialNoTx_N));
                    using (OdbcDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            data = new EveEquipment();
                            // A column is copied only when it is not DBNull, so missing values
                            // keep the field defaults (0, null, false). The (int) casts unbox, so
                            // the column must arrive as a 32-bit integer.
                            if (reader[0] != null && !reader.IsDBNull(0))
                                data.EqEquipmentId = (int)reader[0];
                            if (reader[1] != null && !reader.IsDBNull(1))
                                data.EqCustId = (int)reader[1];
                            if (reader[2] != null && !reader.IsDBNull(2))
                                data.EqStockTypeId = (int)reader[2];
                            if (reader[3] != null && !reader.IsDBNull(3))
                                data.EqManufacturerId = (int)reader[3]!;
                            if (reader[4] != null && !reader.IsDBNull(4))
                                data.EqSerialNoTx = reader[4].ToString();
                            if (reader[5] != null && !reader.IsDBNull(5))
                                data.EqCylLABNoTx = reader[5].ToString();
                            if (reader[6] != null && !reader.IsDBNull(6))
                                data.EqRefNoTx = reader[6].ToString();
                            if (reader[7] != null && !reader.IsDBNull(7))
                                data.EqDescriptionTx = reader[7].ToString();
                            if (reader[8] != null && !reader.IsDBNull(8))
                                data.EqCylWaterCapTx = reader[8].ToString();
                            if (reader[9] != null && !reader.IsDBNull(9))
                                data.EqNextServiceDate = ((DateTime)reader[9]!).ToString("yyyy-MM-dd");
                            if (reader[10] != null && !reader.IsDBNull(10))
                                data.EqManufacturedDate = ((DateTime)reader[10]!).ToString("yyyy-MM-dd");
                            if (reader[11] != null && !reader.IsDBNull(11))
                                data.EqLastUpdatedDate = ((DateTime)reader[11]!).ToString("yyyy-MM-dd HH:mm:ss");
                            // Convert.ToBoolean accepts a bool or a number, and any nonzero number
                            // gives true.
                            if (reader[12] != null && !reader.IsDBNull(12))
                                data.EqUnavailableBl = Convert.ToBoolean(reader[12]);
                            // A serial ABC123 with id 42 gives "ABC123, Id:42"; a null serial
                            // gives ", Id:42".
                            data.NameId = string.Format("{0}, Id:{1}", data.EqSerialNoTx, data.EqEquipmentId);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Inserts this object as a new row. It does not check IsOpen, so the shared connection
        /// must already be open. EqUnavailableBl and EqLastUpdatedDate are not written.
        /// </summary>
        public void Insert()
        {
            // The batch ends with a SELECT of SCOPE_IDENTITY() cast to INT, so ExecuteScalar gets
            // the new id from that statement. The cast lets the (int) unbox below succeed, because
            // SCOPE_IDENTITY on its own yields a decimal.
            string sql = "INSERT INTO T_EqEquipment (EqCustID, EqStockTypeID, EqManufacturerID_N, EqSerialNoTx_N, EqCylLABNoTx_N, EqRefNoTx_N, EqDescriptionTx_N, EqCylWaterCapTx_N, EqNextServiceDate_N, EqManufacturedDate_N) " +
                         "VALUES (?,?,?,?,?,?,?,?,?,?); SELECT CAST(SCOPE_IDENTITY() AS INT) AS LAST_IDENTITY;";
            using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
            {
                cmd.Parameters.Add(new OdbcParameter("EQCUSTID", EqCustId));
                cmd.Parameters.Add(new OdbcParameter("EQSTOCKTYPEID", EqStockTypeId));
                cmd.Parameters.Add(new OdbcParameter("EQMANUFACTURERID_N", EqManufacturerId));
                // Null text fields go in as empty strings, while the two dates below become DB
                // NULL when null or empty. The Add order must follow the INSERT column list.
                cmd.Parameters.Add(new OdbcParameter("EQSERIALNOTX_N", EqSerialNoTx == null ? "" : EqSerialNoTx));
                cmd.Parameters.Add(new OdbcParameter("EQCYLLABNOTX_N", EqCylLABNoTx == null ? "" : EqCylLABNoTx));
                cmd.Parameters.Add(new OdbcParameter("EQREFNOTX_N", EqRefNoTx == null ? "" : EqRefNoTx));
                cmd.Parameters.Add(new OdbcParameter("EQDESCRIPTIONTX_N", EqDescriptionTx == null ? "" : EqDescriptionTx));
                cmd.Parameters.Add(new OdbcParameter("EQCYLWATERCAPTX_N", EqCylWaterCapTx == null ? "" : EqCylWaterCapTx));
                if (string.IsNullOrEmpty(EqNextServiceDate))
                    cmd.Parameters.Add(new OdbcParameter("EQNEXTSERVICEDATE", DBNull.Value));
                else
                    cmd.Parameters.Add(new OdbcParameter("EQNEXTSERVICEDATE", EqNextServiceDate));
                if (string.IsNullOrEmpty(EqManufacturedDate))
                    cmd.Parameters.Add(new OdbcParameter("EQMANUFACTUREDDATE_N", DBNull.Value));
                else
                    cmd.Parameters.Add(new OdbcParameter("EQMANUFACTUREDDATE_N", EqManufacturedDate));
                EqEquipmentId = (int)cmd.ExecuteScalar()!;
            }
        }

        /// <summary>
        /// Returns the number of rows deleted, which is 0 when no row has this id. The connection
        /// must already be open.
        /// </summary>
        public static int DeleteById(int eqEquipmentId)
        {
            int rv = 0;
            string sql = "DELETE FROM T_EqEquipment WHERE EqEquipmentId = ?;";
            using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
            {
                cmd.Parameters.Add(new OdbcParameter("EQEQUIPMENTID", eqEquipmentId));
                rv = cmd.ExecuteNonQuery();
            }
            return rv;
        }

        /// <summary>
        /// Removes every row with this manufacturer and serial in one call and returns how many
        /// were deleted.
        /// </summary>
        public static int DeleteBySerial(int eqManufacturerID, string eqSerialNoTx)
        {
            int rv = 0;
            string sql = "DELETE FROM T_EqEquipment WHERE EqManufacturerID_N = ? AND EqSerialNoTx_N = ?;";
            using (var cmd = new OdbcCommand(sql, EveDbController.Instance.Connection!))
            {
                cmd.Parameters.Add(new OdbcParameter("EQMANUFACTURERID_N", eqManufacturerID));
                cmd.Parameters.Add(new OdbcParameter("EQSERIALNOTX_N", eqSerialNoTx));
                rv = cmd.ExecuteNonQuery();
            }
            return rv;
        }
    }
}
