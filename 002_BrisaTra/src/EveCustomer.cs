/*
 * Maps rows of the T_CuCust customer table, left-joined to T_CyCountry for the country name, onto
 * EveCustomer objects and writes them back over the shared ODBC connection held by
 * EveDbController.Instance. Every full read runs a SELECT with the same 21 columns in the same
 * order and hands the reader to the private constructor. That constructor copies the columns by
 * position and derives the display Name and NameId. Insert and Update bind one positional "?"
 * parameter per column in statement order, so the order of the Parameters.Add calls must follow
 * the SQL text. The IfChanged methods merge non-empty values from another customer into this one
 * and write only when something differs. Each method that checks IsOpen throws "No Database
 * Connection." when it is false.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Text;
using System.Text.RegularExpressions;

namespace BrisaTra
{
    /// <summary>
    /// Public fields mirror table columns: Cu fields come from T_CuCust and Cy fields from the
    /// joined country row.
    /// </summary>
    public class EveCustomer : EveBase
    {
        /// <summary>
        /// Display label of the form "Name, Id:n", set only by the reader constructor; Name "Ann
        /// Lee" with CuCustId 42 gives "Ann Lee, Id:42".
        /// </summary>
        public string NameId;

        /// <summary>
        /// Full name built from first, middle and last names with whitespace runs collapsed, or
        /// empty when all three are missing; objects built with the public constructor keep it
        /// null.
        /// </summary>
        public string Name;

        /// <summary>
        /// Table key: it stays 0 until the object is loaded or inserted, and both IfChanged methods
        /// do nothing while it is 0 or less.
        /// </summary>
        public int CuCustId;

        public int CuStoreId;

        public string CuFirstNameTx;

        public string CuMiddleInitialTx;

        public string CuLastNameTx;

        public string CuAddress1Tx;

        public string CuAddress2Tx;

        public string CuAddress3Tx;

        public string CuAddress4Tx;

        public string CuPostcodeTx;

        public string CuTelHomeTx;

        public string CuTelWorkTx;

        public string CuTelMobileTx;

        public string CuEMailTx;

        /// <summary>
        /// Zero or less means no country, and Insert and Update then store NULL in CuCountryId_N.
        /// </summary>
        public int CuCountryId;

        public string CuCustNumberTx;

        public string CuKnownAsTx;

        public string CuBirthDate;

        public int CuSexId;

        /// <summary>
        /// Comes from the left-joined T_CyCountry row, so it can be empty for a customer without a
        /// country; neither Insert nor Update writes it.
        /// </summary>
        public int CyCountryId;

        public string CyCountryTx;

        /// <summary>
        /// Bound as the last data column in both Insert and Update.
        /// </summary>
        public bool CuUnavailableBl;

        /// <summary>
        /// Reads one result row by column position 0 to 20, so every SELECT that feeds it must list
        /// the columns in exactly the order used in GetAll. A column is assigned only when IsValid
        /// accepts its value; otherwise the field keeps its default of 0, null or false.
        /// </summary>
        private EveCustomer(OdbcDataReader reader)
        {
            if (IsValid(reader[0]))
            {
                CuCustId = System.Convert.ToInt32(reader[0]);
            }
            if (IsValid(reader[1]))
            {
                CuStoreId = System.Convert.ToInt32(reader[1]);
            }
            if (IsValid(reader[2]))
            {
                CuFirstNameTx = (reader[2] ?? "").ToString();
            }
            if (IsValid(reader[3]))
            {
                CuMiddleInitialTx = (reader[3] ?? "").ToString();
            }
            if (IsValid(reader[4]))
            {
                CuLastNameTx = (reader[4] ?? "").ToString();
            }
            if (IsValid(reader[5]))
            {
                CuAddress1Tx = (reader[5] ?? "").ToString();
            }
            if (IsValid(reader[6]))
            {
                CuAddress2Tx = (reader[6] ?? "").ToString();
            }
            if (IsValid(reader[7]))
            {
                CuAddress3Tx = (reader[7] ?? "").ToString();
            }
            if (IsValid(reader[8]))
            {
                CuAddress4Tx = (reader[8] ?? "").ToString();
            }
            if (IsValid(reader[9]))
            {
                CuPostcodeTx = (reader[9] ?? "").ToString();
            }
            if (IsValid(reader[10]))
            {
                CuTelHomeTx = (reader[10] ?? "").ToString();
            }
            if (IsValid(reader[11]))
            {
                CuTelWorkTx = (reader[11] ?? "").ToString();
            }
            if (IsValid(reader[12]))
            {
                CuTelMobileTx = (reader[12] ?? "").ToString();
            }
            if (IsValid(reader[13]))
            {
                CuEMailTx = (reader[13] ?? "").ToString();
            }
            if (IsValid(reader[14]))
            {
                // The value is unboxed as int? with 0 for null, so the column must arrive as a
                // 32-bit integer for the cast to succeed.
                CuCountryId = System.Convert.ToInt32((int?)reader[14] ?? 0);
            }
            if (IsValid(reader[15]))
            {
                CuCustNumberTx = (reader[15] ?? "").ToString();
            }
            if (IsValid(reader[16]))
            {
                CuKnownAsTx = (reader[16] ?? "").ToString();
            }
            if (IsValid(reader[17]))
            {
                // Same pattern with short, so CuSexId_N must arrive as a 16-bit value before it is
                // widened to int.
                CuSexId = System.Convert.ToInt32((short?)reader[17] ?? 0);
            }
            if (IsValid(reader[18]))
            {
                CyCountryId = System.Convert.ToInt32(reader[18]);
            }
            if (IsValid(reader[19]))
            {
                CyCountryTx = (reader[19] ?? "").ToString();
            }
            if (IsValid(reader[20]))
            {
                CuUnavailableBl = System.Convert.ToBoolean(reader[20]);
            }
            // string.Format writes null arguments as empty text, so missing parts leave extra
            // spaces: "Ann", null, "Lee" gives "Ann  Lee".
            Name = string.Format("{0} {1} {2}", CuFirstNameTx, CuMiddleInitialTx, CuLastNameTx);
            // Each whitespace run becomes one space, so "Ann  Lee" becomes "Ann Lee". Edge spaces
            // are shortened but not removed, so a lone last name "Lee" gives " Lee".
            Name = Regex.Replace(Name, "\\s+", " ");
            // With all three parts missing, the two separator spaces collapse to one. That case is
            // cleared so GetAll's empty-name filter drops the row.
            if (Name == " ")
            {
                Name = string.Empty;
            }
            NameId = string.Format("{0}, Id:{1}", Name, CuCustId);
        }

        /// <summary>
        /// Returns customers updated after cuLastUpdatedDate, ordered by first and then last name.
        /// A cuStoreId of 0 or less searches every store, and a limit of 0 or less returns every
        /// matching row. The date string is parsed with SQL Server style 120, "yyyy-mm-dd
        /// hh:mi:ss". The comparison is strictly greater, so a row stamped exactly at that time is
        /// left out.
        /// </summary>
        public static List<EveCustomer> GetAll(int cuStoreId, string cuLastUpdatedDate = "2000-01-01 00:00:00", int limit = 0)
        {
            List<EveCustomer> list = new List<EveCustomer>();
            if (EveDbController.Instance.IsOpen())
            {
                StringBuilder stringBuilder = new StringBuilder("SELECT ", 700);
                // TOP(?) must come before the column list, so its parameter is the first one added
                // below.
                if (limit > 0)
                {
                    stringBuilder.Append(" TOP(?) ");
                }
                stringBuilder.Append(" CuCustId, CuStoreId, CuFirstNameTx, CuMiddleInitialTx_N, CuLastNameTx, CuAddress1Tx_N, CuAddress2Tx_N, CuAddress3Tx_N, CuAddress4Tx_N, CuPostcodeTx_N, CuTelHomeTx_N, CuTelWorkTx_N, CuTelMobileTx_N, CuEMailTx_N, CuCountryId_N, CuCustNumberTx_N, CuKnownAsTx_N, CuSexId_N, CyCountryId, CyCountryTx, CuUnavailableBl FROM T_CuCust LEFT OUTER JOIN T_CyCountry ON T_CuCust.CuCountryId_N = T_CyCountry.CyCountryId ");
                if (cuStoreId > 0)
                {
                    // Both branches end with the date placeholder, so the date parameter is always
                    // the last one added.
                    stringBuilder.Append(" WHERE CuStoreId = ? AND CuLastUpdatedDate > CONVERT(datetime, ?, 120) ");
                }
                else
                {
                    stringBuilder.Append(" WHERE CuLastUpdatedDate > CONVERT(datetime, ?, 120) ");
                }
                stringBuilder.Append(" ORDER BY CuFirstNameTx, CuLastNameTx ASC;");
                using (OdbcCommand odbcCommand = new OdbcCommand(stringBuilder.ToString(), EveDbController.Instance.Connection))
                {
                    // ODBC binds "?" by position, not by name. The adds follow the placeholder
                    // order TOP, store, date, and each one is added only under the same condition
                    // that wrote its placeholder.
                    if (limit > 0)
                    {
                        odbcCommand.Parameters.Add(new OdbcParameter("LIMIT", limit));
                    }
                    if (cuStoreId > 0)
                    {
                        odbcCommand.Parameters.Add(new OdbcParameter("CUSTOREID", cuStoreId));
                    }
                    odbcCommand.Parameters.Add(new OdbcParameter("CULASTUPDATEDDATE", cuLastUpdatedDate));
                    using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                    {
                        while (odbcDataReader.Read())
                        {
                            EveCustomer eveCustomer = new EveCustomer(odbcDataReader);
                            // Rows without a positive id or with an empty Name are dropped after
                            // reading, so they still count toward TOP(?) and the list can be
                            // shorter than limit.
                            if (eveCustomer.CuCustId > 0 && !string.IsNullOrEmpty(eveCustomer.Name))
                            {
                                list.Add(eveCustomer);
                            }
                        }
                        return list;
                    }
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Creates an empty customer for callers to fill before Insert or before the instance
        /// GetByName; Name and NameId stay null.
        /// </summary>
        public EveCustomer()
        {
        }

        /// <summary>
        /// Inserts this customer as a new row, stores the generated key in CuCustId and returns it.
        /// Store, names, known-as, address, phones, email, country and the unavailable flag are
        /// written; customer number, sex and birth date are not.
        /// </summary>
        public int Insert()
        {
            if (EveDbController.Instance.IsOpen())
            {
                StringBuilder stringBuilder = new StringBuilder("INSERT INTO T_CuCust ", 1000);
                stringBuilder.Append(" (CuStoreId, CuFirstNameTx, CuMiddleInitialTx_N, CuLastNameTx, CuKnownAsTx_N, CuAddress1Tx_N, CuAddress2Tx_N, CuAddress3Tx_N, CuAddress4Tx_N, CuPostcodeTx_N, CuTelHomeTx_N, CuTelWorkTx_N, CuTelMobileTx_N, CuEMailTx_N, CuCountryId_N, CuUnavailableBl) ");
                stringBuilder.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) ");
                // The batched SELECT returns the identity created by this insert in the same
                // scope, which ExecuteScalar reads as the new key.
                stringBuilder.Append("; SELECT CAST(SCOPE_IDENTITY() AS INT) AS LAST_IDENTITY;");
                using (OdbcCommand odbcCommand = new OdbcCommand(stringBuilder.ToString(), EveDbController.Instance.Connection))
                {
                    // Shortens the field itself to its first character before binding, so "Jo" is
                    // stored as "J" and the object keeps "J" after the call.
                    if (!string.IsNullOrEmpty(CuMiddleInitialTx) && CuMiddleInitialTx.Length > 1)
                    {
                        CuMiddleInitialTx = CuMiddleInitialTx.Substring(0, 1);
                    }
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUSTOREID", CuStoreId));
                    // Null strings are sent as empty strings, so these columns store '' rather
                    // than NULL.
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUFIRSTNAMETX", CuFirstNameTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUMIDDLEINITIALTX_N", CuMiddleInitialTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CULASTNAMETX", CuLastNameTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUKNOWNASTX_N", CuKnownAsTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS1TX_N", CuAddress1Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS2TX_N", CuAddress2Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS3TX_N", CuAddress3Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS4TX_N", CuAddress4Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUPOSTCODETX_N", CuPostcodeTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELHOMETX_N", CuTelHomeTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELWORKTX_N", CuTelWorkTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELMOBILETX_N", CuTelMobileTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUEMAILTX_N", CuEMailTx ?? ""));
                    // A country id of zero or below is written as NULL instead of an id.
                    if (CuCountryId <= 0)
                    {
                        odbcCommand.Parameters.Add(new OdbcParameter("@CUCOUNTRYID_N", DBNull.Value));
                    }
                    else
                    {
                        odbcCommand.Parameters.Add(new OdbcParameter("@CUCOUNTRYID_N", CuCountryId));
                    }
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUUNAVAILABLEBL", CuUnavailableBl));
                    // The SQL casts SCOPE_IDENTITY to INT, so the scalar unboxes directly to int.
                    CuCustId = (int)odbcCommand.ExecuteScalar();
                    return CuCustId;
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Overwrites every writable column of the row keyed by CuCustId with this object's current
        /// values, empty ones included. It returns the number of rows changed, which is 0 when no
        /// row has that id. Load the object with GetById first when only some fields should change.
        /// </summary>
        public int Update()
        {
            if (EveDbController.Instance.IsOpen())
            {
                StringBuilder stringBuilder = new StringBuilder("UPDATE T_CuCust ", 1000);
                stringBuilder.Append("SET CuStoreId = ?, CuFirstNameTx = ?, CuMiddleInitialTx_N = ?, CuLastNameTx = ?, CuKnownAsTx_N = ?, CuAddress1Tx_N = ?, CuAddress2Tx_N = ?, CuAddress3Tx_N = ?, CuAddress4Tx_N = ?, CuPostcodeTx_N = ?, CuTelHomeTx_N = ?, CuTelWorkTx_N = ?, CuTelMobileTx_N = ?, CuEMailTx_N = ?, CuCountryId_N = ?, CuUnavailableBl = ? ");
                stringBuilder.Append(" WHERE CuCustId = ?; ");
                using (OdbcCommand odbcCommand = new OdbcCommand(stringBuilder.ToString(), EveDbController.Instance.Connection))
                {
                    if (!string.IsNullOrEmpty(CuMiddleInitialTx) && CuMiddleInitialTx.Length > 1)
                    {
                        CuMiddleInitialTx = CuMiddleInitialTx.Substring(0, 1);
                    }
                    // Same binding order and null handling as Insert, with the key appended for
                    // the WHERE clause.
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUSTOREID", CuStoreId));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUFIRSTNAMETX", CuFirstNameTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUMIDDLEINITIALTX_N", CuMiddleInitialTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CULASTNAMETX", CuLastNameTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUKNOWNASTX_N", CuKnownAsTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS1TX_N", CuAddress1Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS2TX_N", CuAddress2Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS3TX_N", CuAddress3Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUADDRESS4TX_N", CuAddress4Tx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUPOSTCODETX_N", CuPostcodeTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELHOMETX_N", CuTelHomeTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELWORKTX_N", CuTelWorkTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELMOBILETX_N", CuTelMobileTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUEMAILTX_N", CuEMailTx ?? ""));
                    if (CuCountryId <= 0)
                    {
                        odbcCommand.Parameters.Add(new OdbcParameter("@CUCOUNTRYID_N", DBNull.Value));
                    }
                    else
                    {
                        odbcCommand.Parameters.Add(new OdbcParameter("@CUCOUNTRYID_N", CuCountryId));
                    }
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUUNAVAILABLEBL", CuUnavailableBl));
                    // Must stay last to match the "?" in the WHERE clause.
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUCUSTID", CuCustId));
                    return odbcCommand.ExecuteNonQuery();
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Merges contact fields from inspectionCustomer into this customer. A field is copied only
        /// when the incoming value is non-empty and differs, so empty input never clears a stored
        /// value. If anything was copied, Update writes the whole row and its row count is
        /// returned. Otherwise, or when CuCustId is 0 or less, nothing is written and 0 is
        /// returned. Store, country and the unavailable flag are not merged, but Update still
        /// writes them from this object.
        /// </summary>
        public int UpdateContactDetailsIfChanged(EveCustomer inspectionCustomer)
        {
            int result = 0;
            if (CuCustId > 0)
            {
                // Becomes true as soon as any single field is copied.
                bool flag = false;
                if (!string.IsNullOrEmpty(inspectionCustomer.CuFirstNameTx) && CuFirstNameTx != inspectionCustomer.CuFirstNameTx)
                {
                    CuFirstNameTx = inspectionCustomer.CuFirstNameTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuMiddleInitialTx) && CuMiddleInitialTx != inspectionCustomer.CuMiddleInitialTx)
                {
                    CuMiddleInitialTx = inspectionCustomer.CuMiddleInitialTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuLastNameTx) && CuLastNameTx != inspectionCustomer.CuLastNameTx)
                {
                    CuLastNameTx = inspectionCustomer.CuLastNameTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuKnownAsTx) && CuKnownAsTx != inspectionCustomer.CuKnownAsTx)
                {
                    CuKnownAsTx = inspectionCustomer.CuKnownAsTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuAddress1Tx) && CuAddress1Tx != inspectionCustomer.CuAddress1Tx)
                {
                    CuAddress1Tx = inspectionCustomer.CuAddress1Tx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuAddress2Tx) && CuAddress2Tx != inspectionCustomer.CuAddress2Tx)
                {
                    CuAddress2Tx = inspectionCustomer.CuAddress2Tx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuAddress3Tx) && CuAddress3Tx != inspectionCustomer.CuAddress3Tx)
                {
                    CuAddress3Tx = inspectionCustomer.CuAddress3Tx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuAddress4Tx) && CuAddress4Tx != inspectionCustomer.CuAddress4Tx)
                {
                    CuAddress4Tx = inspectionCustomer.CuAddress4Tx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuPostcodeTx) && CuPostcodeTx != inspectionCustomer.CuPostcodeTx)
                {
                    CuPostcodeTx = inspectionCustomer.CuPostcodeTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuTelHomeTx) && CuTelHomeTx != inspectionCustomer.CuTelHomeTx)
                {
                    CuTelHomeTx = inspectionCustomer.CuTelHomeTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuTelWorkTx) && CuTelWorkTx != inspectionCustomer.CuTelWorkTx)
                {
                    CuTelWorkTx = inspectionCustomer.CuTelWorkTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuTelMobileTx) && CuTelMobileTx != inspectionCustomer.CuTelMobileTx)
                {
                    CuTelMobileTx = inspectionCustomer.CuTelMobileTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuEMailTx) && CuEMailTx != inspectionCustomer.CuEMailTx)
                {
                    CuEMailTx = inspectionCustomer.CuEMailTx;
                    flag = true;
                }
                // One full-row Update covers every changed field at once.
                if (flag)
                {
                    result = Update();
                }
            }
            return result;
        }

        /// <summary>
        /// Same merge as UpdateContactDetailsIfChanged, but only for mobile and email, and it
        /// writes those two columns with separate statements instead of a full-row Update.
        /// </summary>
        public int UpdateMobileEmailIfChanged(EveCustomer inspectionCustomer)
        {
            int result = 0;
            if (CuCustId > 0)
            {
                bool flag = false;
                if (!string.IsNullOrEmpty(inspectionCustomer.CuTelMobileTx) && CuTelMobileTx != inspectionCustomer.CuTelMobileTx)
                {
                    CuTelMobileTx = inspectionCustomer.CuTelMobileTx;
                    flag = true;
                }
                if (!string.IsNullOrEmpty(inspectionCustomer.CuEMailTx) && CuEMailTx != inspectionCustomer.CuEMailTx)
                {
                    CuEMailTx = inspectionCustomer.CuEMailTx;
                    flag = true;
                }
                if (flag)
                {
                    // Both statements run when either field changed, and the returned count is the
                    // one from UpdateMobilePhone.
                    result = UpdateEmail();
                    result = UpdateMobilePhone();
                }
            }
            return result;
        }

        /// <summary>
        /// Writes only CuEMailTx_N for the row keyed by CuCustId and returns the number of rows
        /// changed; a null email is stored as an empty string.
        /// </summary>
        public int UpdateEmail()
        {
            if (EveDbController.Instance.IsOpen())
            {
                StringBuilder stringBuilder = new StringBuilder("UPDATE T_CuCust ", 1000);
                stringBuilder.Append("SET CuEMailTx_N = ? ");
                stringBuilder.Append(" WHERE CuCustId = ?; ");
                using (OdbcCommand odbcCommand = new OdbcCommand(stringBuilder.ToString(), EveDbController.Instance.Connection))
                {
                    if (!string.IsNullOrEmpty(CuMiddleInitialTx) && CuMiddleInitialTx.Length > 1)
                    {
                        CuMiddleInitialTx = CuMiddleInitialTx.Substring(0, 1);
                    }
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUEMAILTX_N", CuEMailTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUCUSTID", CuCustId));
                    return odbcCommand.ExecuteNonQuery();
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Writes only CuTelMobileTx_N for the row keyed by CuCustId and returns the number of rows
        /// changed; a null number is stored as an empty string.
        /// </summary>
        public int UpdateMobilePhone()
        {
            if (EveDbController.Instance.IsOpen())
            {
                StringBuilder stringBuilder = new StringBuilder("UPDATE T_CuCust ", 1000);
                stringBuilder.Append("SET CuTelMobileTx_N = ? ");
                stringBuilder.Append(" WHERE CuCustId = ?; ");
                using (OdbcCommand odbcCommand = new OdbcCommand(stringBuilder.ToString(), EveDbController.Instance.Connection))
                {
                    if (!string.IsNullOrEmpty(CuMiddleInitialTx) && CuMiddleInitialTx.Length > 1)
                    {
                        CuMiddleInitialTx = CuMiddleInitialTx.Substring(0, 1);
                    }
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUTELMOBILETX_N", CuTelMobileTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUCUSTID", CuCustId));
                    return odbcCommand.ExecuteNonQuery();
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Loads one customer by key, or returns null when no row matches.
        /// </summary>
        public static EveCustomer GetById(int cuCustId)
        {
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand odbcCommand = new OdbcCommand("SELECT CuCustId, CuStoreId, CuFirstNameTx, CuMiddleInitialTx_N, CuLastNameTx, CuAddress1Tx_N, CuAddress2Tx_N, CuAddress3Tx_N, CuAddress4Tx_N, CuPostcodeTx_N, CuTelHomeTx_N, CuTelWorkTx_N, CuTelMobileTx_N, CuEMailTx_N, CuCountryId_N, CuCustNumberTx_N, CuKnownAsTx_N, CuSexId_N, CyCountryId, CyCountryTx, CuUnavailableBl FROM T_CuCust LEFT OUTER JOIN T_CyCountry ON T_CuCust.CuCountryId_N = T_CyCountry.CyCountryId WHERE CuCustId = ?;", EveDbController.Instance.Connection))
                {
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUCUSTID", cuCustId));
                    using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                    {
                        if (odbcDataReader.Read())
                        {
                            return new EveCustomer(odbcDataReader);
                        }
                        return null;
                    }
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Loads a customer by customer number, or returns null. The query has no ORDER BY, so when
        /// several rows share a number the first row the reader returns is used.
        /// </summary>
        public static EveCustomer GetByNumber(string cuCustNumberTx)
        {
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand odbcCommand = new OdbcCommand("SELECT CuCustId, CuStoreId, CuFirstNameTx, CuMiddleInitialTx_N, CuLastNameTx, CuAddress1Tx_N, CuAddress2Tx_N, CuAddress3Tx_N, CuAddress4Tx_N, CuPostcodeTx_N, CuTelHomeTx_N, CuTelWorkTx_N, CuTelMobileTx_N, CuEMailTx_N, CuCountryId_N, CuCustNumberTx_N, CuKnownAsTx_N, CuSexId_N, CyCountryId, CyCountryTx, CuUnavailableBl FROM T_CuCust LEFT OUTER JOIN T_CyCountry ON T_CuCust.CuCountryId_N = T_CyCountry.CyCountryId WHERE CuCustNumberTx_N = ?;", EveDbController.Instance.Connection))
                {
                    odbcCommand.Parameters.Add(new OdbcParameter("@CUSTNUMBERTX", cuCustNumberTx));
                    using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                    {
                        if (odbcDataReader.Read())
                        {
                            return new EveCustomer(odbcDataReader);
                        }
                        return null;
                    }
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Looks up a stored customer by this object's store and three name parts. When one is
        /// found, only its id is copied into CuCustId; the other fields are not refreshed.
        /// </summary>
        public bool GetByName()
        {
            EveCustomer byName = GetByName(CuStoreId, CuFirstNameTx, CuMiddleInitialTx, CuLastNameTx);
            if (byName != null)
            {
                CuCustId = byName.CuCustId;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the most recently updated customer of the store whose email matches exactly, or
        /// null. A null email is searched as '', which SQL equality never matches against NULL
        /// columns.
        /// </summary>
        public static EveCustomer GetByEmail(int cuStoreId, string CuEMailTx)
        {
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand odbcCommand = new OdbcCommand("SELECT CuCustId, CuStoreId, CuFirstNameTx, CuMiddleInitialTx_N, CuLastNameTx, CuAddress1Tx_N, CuAddress2Tx_N, CuAddress3Tx_N, CuAddress4Tx_N, CuPostcodeTx_N, CuTelHomeTx_N, CuTelWorkTx_N, CuTelMobileTx_N, CuEMailTx_N, CuCountryId_N, CuCustNumberTx_N, CuKnownAsTx_N, CuSexId_N, CyCountryId, CyCountryTx, CuUnavailableBl FROM T_CuCust LEFT OUTER JOIN T_CyCountry ON T_CuCust.CuCountryId_N = T_CyCountry.CyCountryId WHERE CuStoreId = ? and CuEMailTx_N = ? ORDER BY CuLastUpdatedDate DESC;", EveDbController.Instance.Connection))
                {
                    odbcCommand.Parameters.Add(new OdbcParameter("@STOREID", cuStoreId));
                    odbcCommand.Parameters.Add(new OdbcParameter("@EMAIL", CuEMailTx ?? ""));
                    using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                    {
                        if (odbcDataReader.Read())
                        {
                            return new EveCustomer(odbcDataReader);
                        }
                        return null;
                    }
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Matches the store and all three name parts exactly, taking the most recently updated
        /// row. Null parts are searched as '', so rows holding NULL there are not found, while rows
        /// written by Insert store '' for a missing part and do match.
        /// </summary>
        public static EveCustomer GetByName(int cuStoreId, string cuFirstNameTx, string cuMiddleInitialTx, string cuLastNameTx)
        {
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand odbcCommand = new OdbcCommand("SELECT CuCustId, CuStoreId, CuFirstNameTx, CuMiddleInitialTx_N, CuLastNameTx, CuAddress1Tx_N, CuAddress2Tx_N, CuAddress3Tx_N, CuAddress4Tx_N, CuPostcodeTx_N, CuTelHomeTx_N, CuTelWorkTx_N, CuTelMobileTx_N, CuEMailTx_N, CuCountryId_N, CuCustNumberTx_N, CuKnownAsTx_N, CuSexId_N, CyCountryId, CyCountryTx, CuUnavailableBl FROM T_CuCust LEFT OUTER JOIN T_CyCountry ON T_CuCust.CuCountryId_N = T_CyCountry.CyCountryId WHERE CuStoreId = ? and CuFirstNameTx = ? and CuMiddleInitialTx_N = ? and CuLastNameTx = ? ORDER BY CuLastUpdatedDate DESC;", EveDbController.Instance.Connection))
                {
                    odbcCommand.Parameters.Add(new OdbcParameter("@STOREID", cuStoreId));
                    odbcCommand.Parameters.Add(new OdbcParameter("@FIRSTNAME", cuFirstNameTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@MIDDLEINITIAL", cuMiddleInitialTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("@LASTNAME", cuLastNameTx ?? ""));
                    using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                    {
                        if (odbcDataReader.Read())
                        {
                            return new EveCustomer(odbcDataReader);
                        }

                        return null;
                    }
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Same match as the static GetByName, but reads only the id; -1 means no match.
        /// </summary>
        public static int GetCustomerId(int cuStoreId, string cuFirstNameTx, string cuMiddleInitialTx, string cuLastNameTx)
        {
            int result = -1;
            if (EveDbController.Instance.IsOpen())
            {
                using (OdbcCommand odbcCommand = new OdbcCommand("SELECT CuCustId from T_CuCust WHERE CuStoreId = ? and CuFirstNameTx = ? and CuMiddleInitialTx_N = ? and CuLastNameTx = ? ORDER BY CuLastUpdatedDate DESC", EveDbController.Instance.Connection))
                {
                    odbcCommand.Parameters.Add(new OdbcParameter("STOREID", cuStoreId));
                    odbcCommand.Parameters.Add(new OdbcParameter("FIRSTNAME", cuFirstNameTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("MIDDLEINITIAL", cuMiddleInitialTx ?? ""));
                    odbcCommand.Parameters.Add(new OdbcParameter("LASTNAME", cuLastNameTx ?? ""));
                    using (OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader())
                    {
                        if (odbcDataReader.Read())
                        {
                            result = odbcDataReader.GetInt32(0);
                        }
                        return result;
                    }
                }
            }
            throw new Exception("No Database Connection.");
        }

        /// <summary>
        /// Deletes the row with this key and returns the number of rows removed, which is 0 when
        /// none matched.
        /// </summary>
        public static int DeleteById(int cuCustId)
        {
            using (OdbcCommand odbcCommand = new OdbcCommand("DELETE FROM T_CuCust WHERE cuCustId = ?;", EveDbController.Instance.Connection))
            {
                odbcCommand.Parameters.Add(new OdbcParameter("CUCUSTID", cuCustId));
                return odbcCommand.ExecuteNonQuery();
            }
        }
    }
}
