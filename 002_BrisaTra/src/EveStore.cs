/*
 * Reads store rows from the EVE database's T_SoStore table over the shared ODBC connection held by
 * EveDbController and turns each row into an EveStore, sorted by store name. The connection must
 * already be open; if it is not, GetAll throws instead of returning an empty list.
 */
using System.Collections.Generic;
using System.Data.Odbc;

namespace BrisaTra
{
    public class EveStore : WithError
    {
        public string NameId;
        public int SoStoreId;
        public string SoStoreNameTx;
        public string SoResortTx_N;
        public string SoStoreNoTx;

        /// <summary>
        /// A limit above zero is bound to TOP(?), so at most that many rows come back; zero or a
        /// negative value returns every row. Rows with a non-positive id or an empty name are
        /// dropped afterwards, so the list can be shorter than the limit.
        /// </summary>
        public static List<EveStore> GetAll(int limit = 0)
        {
            List<EveStore> suppliers = new List<EveStore>();
            if (EveDbController.Instance.IsOpen())
            {
                OdbcCommand command;
                if (limit > 0)
                {
                    command = new OdbcCommand("SELECT TOP(?) SoStoreId, SoStoreNameTx, SoResortTx_N, SoStoreNoTx FROM T_SoStore ORDER BY SoStoreNameTx ASC", EveDbController.Instance.Connection);
                    command.Parameters.Add(new OdbcParameter("LIMIT", limit));
                }
                else
                {
                    command = new OdbcCommand("SELECT SoStoreId, SoStoreNameTx, SoResortTx_N, SoStoreNoTx FROM T_SoStore ORDER BY SoStoreNameTx", EveDbController.Instance.Connection);
                }

                using (command)
                using (OdbcDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        EveStore supplier = new EveStore();
                        if (reader[0] != null)
                        {
                            // Convert.ToInt32 accepts whatever numeric type the driver returns for
                            // the id, not only a boxed int.
                            supplier.SoStoreId = System.Convert.ToInt32(reader[0]);
                        }
                        if (reader[1] != null)
                        {
                            supplier.SoStoreNameTx = reader[1].ToString();
                        }
                        if (reader[2] != null)
                        {
                            supplier.SoResortTx_N = reader[2].ToString();
                        }
                        if (reader[3] != null)
                        {
                            supplier.SoStoreNoTx = reader[3].ToString();
                        }

                        // NameId joins name and id; for example, name "North" with id 7 gives
                        // "North, Id:7".
                        supplier.NameId = string.Format("{0}, Id:{1}", supplier.SoStoreNameTx, supplier.SoStoreId);
                        if (supplier.SoStoreId > 0 && !string.IsNullOrEmpty(supplier.SoStoreNameTx))
                        {
                            suppliers.Add(supplier);
                        }
                    }
                }
            }
            else
            {
                throw new System.Exception("No Database Connection.");
            }
            return suppliers;
        }
    }
}
