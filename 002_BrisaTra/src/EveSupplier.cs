/*
 * Reads, adds and deletes supplier rows in T_SuSupplier through the shared ODBC connection from
 * EveDbController. GetAll and the two lookups build EveSupplier objects whose NameId joins name
 * and id. GetOrInsert chains the prefix lookup with the static Insert to return an id for a
 * supplier name. The list and lookup methods check that the connection is open, while the insert
 * and delete methods use it as it is. Values go in as positional ? parameters, so the order in
 * which parameters are added must match the order of the placeholders.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace BrisaTra
{
    public class EveSupplier
    {
        public string NameId;
        public int SuSupplierId;
        public string SuSupplierTx;

        /// <summary>
        /// Unlike the store list, the default limit here is 100; pass zero or less to get all
        /// suppliers. A closed connection throws rather than returning an empty list.
        /// </summary>
        public static List<EveSupplier> GetAll(int limit = 100)
        {
            List<EveSupplier> suppliers = new List<EveSupplier>();
            if (EveDbController.Instance.IsOpen())
            {
                OdbcCommand command;
                if (limit > 0)
                {
                    command = new OdbcCommand("SELECT TOP(?) SuSupplierId, SuSupplierTx FROM T_SuSupplier ORDER BY SuSupplierTx ASC", EveDbController.Instance.Connection);
                    command.Parameters.Add(new OdbcParameter("LIMIT", limit));
                }
                else
                {
                    command = new OdbcCommand("SELECT SuSupplierId, SuSupplierTx FROM T_SuSupplier ORDER BY SuSupplierTx", EveDbController.Instance.Connection);
                }

                using (command)
                using (OdbcDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        EveSupplier supplier = new EveSupplier();
                        //  0: SuSupplierId, 1: SuSupplierTx
                        if (reader[0] != null)
                        {
                            // The direct cast expects the driver to return a boxed int for the id
                            // column; any other numeric type makes the cast throw.
                            supplier.SuSupplierId = (int)reader[0];
                        }
                        if (reader[1] != null)
                        {
                            supplier.SuSupplierTx = reader[1].ToString();
                        }
                        // For example, "Blue Gas" with id 12 gives "Blue Gas, Id:12".
                        supplier.NameId = string.Format("{0}, Id:{1}", supplier.SuSupplierTx, supplier.SuSupplierId);
                        suppliers.Add(supplier);
                    }
                }
            }
            else
            {
                throw new System.Exception("No Database Connection.");
            }
            return suppliers;
        }

        /// <summary>
        /// Matches by prefix because "%" is appended, so "Blue" also finds "Blue Gas". Only the
        /// first row is read, so of several matches the one with the latest SuLastUpdatedDate wins.
        /// Returns null when nothing matches or the connection is closed, without throwing.
        /// </summary>
        public static EveSupplier GetByTx(string suSupplierTx)
        {
            EveSupplier result = null;
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand command = new OdbcCommand("SELECT SuSupplierId, SuSupplierTx FROM T_SuSupplier WHERE SuSupplierTx LIKE ? ORDER BY SuLastUpdatedDate DESC;", EveDbController.Instance.Connection))
                {
                    command.Parameters.Add(new OdbcParameter("SUSUPPLIERTX", suSupplierTx + "%"));

                    using (OdbcDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            //  0: SuSupplierId, 1: SuSupplierTx
                            result = new EveSupplier();
                            if (reader[0] != null)
                            {
                                result.SuSupplierId = (int)reader[0];
                            }
                            if (reader[1] != null)
                            {
                                result.SuSupplierTx = reader[1].ToString();
                            }
                            result.NameId = string.Format("{0}, Id:{1}", result.SuSupplierTx, result.SuSupplierId);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetByTx but with an exact id match; returns null when no row is found or
        /// the connection is not open.
        /// </summary>
        public static EveSupplier GetById(int suSupplierId)
        {
            EveSupplier result = null;
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand command = new OdbcCommand("SELECT SuSupplierId, SuSupplierTx FROM T_SuSupplier WHERE SuSupplierId = ? ORDER BY SuLastUpdatedDate DESC;", EveDbController.Instance.Connection))
                {
                    command.Parameters.Add(new OdbcParameter("SUSUPPLIERTX", suSupplierId));

                    using (OdbcDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            //  0: SuSupplierId, 1: SuSupplierTx
                            result = new EveSupplier();
                            if (reader[0] != null)
                            {
                                result.SuSupplierId = (int)reader[0];
                            }
                            if (reader[1] != null)
                            {
                                result.SuSupplierTx = reader[1].ToString();
                            }
                            result.NameId = string.Format("{0}, Id:{1}", result.SuSupplierTx, result.SuSupplierId);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the INSERT and a SELECT of SCOPE_IDENTITY() as one batch, so the scalar read back
        /// is the identity generated by this insert, and it is stored in SuSupplierId.
        /// </summary>
        public void Insert()
        {
            using (OdbcCommand command = new OdbcCommand("INSERT INTO T_SuSupplier (SuSupplierTx) VALUES (?); SELECT CAST(SCOPE_IDENTITY() AS INT) AS LAST_IDENTITY;", EveDbController.Instance.Connection))
            {
                command.Parameters.Add(new OdbcParameter("SUSUPPLIERTX", SuSupplierTx));

                SuSupplierId = (int)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Static counterpart that builds a new object from the given name and the generated id;
        /// NameId is left unset on the returned object.
        /// </summary>
        public static EveSupplier Insert(string suSupplierTx)
        {
            EveSupplier result = null;
            using (OdbcCommand command = new OdbcCommand("INSERT INTO T_SuSupplier (SuSupplierTx) VALUES (?); SELECT CAST(SCOPE_IDENTITY() AS INT) AS LAST_IDENTITY;", EveDbController.Instance.Connection))
            {
                command.Parameters.Add(new OdbcParameter("SUSUPPLIERTX", suSupplierTx));

                int suSupplierId = (int)command.ExecuteScalar();
                result = new EveSupplier();
                result.SuSupplierId = suSupplierId;
                result.SuSupplierTx = suSupplierTx;
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when the connection is closed. Because the lookup is a prefix match, asking
        /// for "Blue" reuses an existing "Blue Gas" id instead of inserting a new row.
        /// </summary>
        public static int GetOrInsert(string suSupplierTx)
        {
            int result = 0;
            if (EveDbController.Instance.IsOpen())
            {
                EveSupplier existing = GetByTx(suSupplierTx);
                if (existing != null)
                {
                    result = existing.SuSupplierId;
                }
                else
                {
                    EveSupplier newSupplier = Insert(suSupplierTx);
                    if (newSupplier != null)
                    {
                        result = newSupplier.SuSupplierId;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the number of rows removed, which is 0 when no row has that id.
        /// </summary>
        public static int DeleteById(int suSupplierId)
        {
            using (OdbcCommand command = new OdbcCommand("DELETE FROM T_SuSupplier WHERE SuSupplierId = ?;", EveDbController.Instance.Connection))
            {
                command.Parameters.Add(new OdbcParameter("SUSUPPLIERID", suSupplierId));

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Unlike GetByTx, this compares the name exactly, with no wildcard appended.
        /// </summary>
        public static int DeleteByTx(string suSupplierTx)
        {
            using (OdbcCommand command = new OdbcCommand("DELETE FROM T_SuSupplier WHERE SuSupplierTx = ?;", EveDbController.Instance.Connection))
            {
                command.Parameters.Add(new OdbcParameter("SUSUPPLIERID", suSupplierTx));

                return command.ExecuteNonQuery();
            }
        }
    }
}
