/*
 * Loads the available cost centers from T_CCCostCenter through the shared EveDbController
 * connection, ordered by name and optionally capped by a row limit. Each row becomes an
 * EveCostCenter with a display NameId. Rows with a non-positive id or an empty name are dropped.
 * The method throws when the connection is not open.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace BrisaTra
{
    public class EveCostCenter
    {
        public string NameId;
        public Int32 CCCostCenterId;
        public string CCCostCenterTx;

        public static List<EveCostCenter> GetAll(Int32 limit = 0)
        {
            var o = new List<EveCostCenter>();
            if (EveDbController.Instance.IsOpen())
            {
                OdbcCommand c;
                // TOP(?) takes the limit as a positional ODBC parameter, and a limit of 0 or less
                // applies no cap. Filtering happens after the limit, so GetAll(5) can return fewer
                // than five items.
                if (limit > 0)
                {
                    c = new OdbcCommand("SELECT TOP(?) CCCostCenterId, CCCostCenterTx FROM T_CCCostCenter WHERE CCUnavailableBl = 0 ORDER BY CCCostCenterTx ASC", EveDbController.Instance.Connection);
                    c.Parameters.Add(new OdbcParameter("LIMIT", limit));
                }
                else
                {
                    c = new OdbcCommand("SELECT CCCostCenterId, CCCostCenterTx FROM T_CCCostCenter WHERE CCUnavailableBl = 0 ORDER BY CCCostCenterTx ASC", EveDbController.Instance.Connection);
                }
                using (c)
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var z = new EveCostCenter();
                        if (null != r[0])
                        {
                            z.CCCostCenterId = (Int32)r[0];
                        }
                        if (null != r[1])
                        {
                            z.CCCostCenterTx = (string)r[1].ToString();
                        }
                        // NameId joins name and id; for example, name Plant with id 7 gives
                        // "Plant, Id:7".
                        z.NameId = $"{z.CCCostCenterTx}, Id:{z.CCCostCenterId}";

                        // need to filter out with empty id and empty strings
                        if(z.CCCostCenterId > 0 &&  false == string.IsNullOrEmpty( z.CCCostCenterTx))
                        {
                            o.Add(z);
                        }
                    }
                }
            }
            else
            {
                throw new Exception("No Database Connection.");
            }
            return o;
        }        
    }
}
