/*
 * Loads the stock types not flagged unavailable from T_STStockType, sorted by their text, over the
 * shared ODBC connection, optionally capped to a number of rows. Each row becomes an EveStockType
 * with a display label. Rows without a positive id or a non-empty text are dropped, and a closed
 * connection throws.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace BrisaTra {
    public class EveStockType {

        // Constructors
        public EveStockType() { }

        // Get All Stock Types
        public static List<EveStockType> GetAll(int limit = 0) {

            List<EveStockType> rtnList = new List<EveStockType>();

            if (EveDbController.Instance.IsOpen()) {


                OdbcCommand cmd;
                // A positive limit adds TOP(?), so the database returns at most that many rows
                // after sorting: limit 5 gives the first five by name. A limit of 0 or less
                // returns all rows.
                if (limit > 0) {
                    cmd = new OdbcCommand("SELECT TOP(?) STStockTypeId, STStockTypeTx FROM T_STStockType WHERE STUnavailableBl = 0 ORDER BY STStockTypeTx ASC", EveDbController.Instance.Connection);
                    cmd.Parameters.Add(new OdbcParameter("LIMIT", limit));
                } else {
                    cmd = new OdbcCommand("SELECT STStockTypeId, STStockTypeTx FROM T_STStockType WHERE STUnavailableBl = 0 ORDER BY STStockTypeTx ASC", EveDbController.Instance.Connection);
                }


                // The command and the reader are both disposed when the block ends, even on an
                // exception.
                using (cmd)
                using (OdbcDataReader rowReader = cmd.ExecuteReader()) {

                    while (rowReader.Read()) {

                        EveStockType newObj = new EveStockType();

                        // STStockTypeId, int, not null, primary key
                        if (rowReader[0] != null) { newObj.STStockTypeId = (int)rowReader[0]; }

                        // STStockTypeTx, nvarchar
                        if (rowReader[1] != null) { newObj.STStockTypeTx = rowReader[1].ToString(); }


                        // Name Id for UI Display
                        newObj.NameId = String.Format("{0}, Id:{1}", newObj.STStockTypeTx, newObj.STStockTypeId);


                        // Add to list
                        if (newObj.STStockTypeId > 0 && !String.IsNullOrEmpty(newObj.STStockTypeTx)) {
                            // Filtering happens after TOP, so a limited call can return fewer than
                            // limit rows.
                            rtnList.Add(newObj);
                        }
                    }
                }
            } else {
                throw new Exception("No Database Connection.");
            }

            return (rtnList);
        }

        // Fields
        public string NameId;
        public int STStockTypeId;
        public string STStockTypeTx;
    }
}
