/*
 * Maps each key name to a typed value read and written through the IniFile base, with a fallback
 * default passed in on every read that supplies one. The public constants are the only place each
 * key name is spelled, and the properties hand them to GetInt, GetBool or GetString and the
 * matching setters. The file operations default to braneza.ini, and the constructor puts the same
 * name in the inherited iniFilename field. Two credential getters still accept values saved before
 * encryption. They spot these by content (a "server" substring) or by length (36 characters).
 */
using System;
using System.Linq;
using System.Web;

namespace BrisaTra
{
	/// <summary>
	/// Settings live in braneza.ini through IniFile and are shared as one lazily created
	/// instance. Properties hold no values of their own; each access goes through the base getters
	/// and setters. Credentials are stored encrypted, and their getters return an empty string when
	/// reading or decrypting fails.
	/// </summary>
	public class BraneZaSettings : IniFile    
    {
        // INI File Section Keys
        public const string IniKeyIsConfigured = "IsConfigured";
        /// <summary>
        /// A property reads and writes only under the name held in its constant, so changing one of
        /// these strings stops that property from reaching values already stored under the old
        /// name.
        /// </summary>
        public const string IniKeyLimitHours = "LimitHours";
        public const string IniKeyLimitHoursFrom = "LimitHoursFrom";
        public const string IniKeyLimitHoursUntil = "LimitHoursUntil";
        public const string IniKeyHistoryMaxDisplayRowCount = "HistoryMaxDisplayRowCount";
        public const string IniKeyHistoryMaxDatabaseRowCount = "HistoryMaxDatabaseRowCount";
        public const string IniKeyHistoryMaxDatabaseRowAgeMonths = "HistoryMaxDatabaseRowAgeMonths";
        public const string IniKeyUseEve = "UseEve";
        public const string IniKeyUseEveCloud = "UseEveCloud";
        public const string IniKeyDebug = "Debug";
        public const string IniKeyEveDatabaseName = "EveDatabaseName";
        public const string IniKeyEveDriverName = "EveDriverName";
        public const string IniKeyEveDataSourceName = "EveDataSourceName";
        public const string IniKeyEveDatabaseConnectionString = "EveDatabaseConnectionString";
        public const string IniKeyEveDatabaseUseIntegratedAuthentication = "EveDatabaseUseIntegratedAuthentication";
        public const string IniKeyEveDatabaseUsername = "EveDatabaseUsername";
        public const string IniKeyEveDatabasePassword = "EveDatabasePassword";
        public const string IniKeyEveImportCustomers = "EveImportCustomers";
        public const string IniKeyEveExportInspections = "EveExportInspections";
        public const string IniKeyEveStoreNameId = "EveStoreNameId";
        public const string IniKeyEveCostCenterNameId = "EveCostCenterNameId";
        public const string IniKeyEveStockTypeNameId = "EveStockTypeNameId";
        public const string IniKeyEveEmployeeNameId = "EveEmployeeNameId";
        public const string IniKeyEveStoreId = "EveStoreId";
        public const string IniKeyEveCostCenterId = "EveCostCenterId";
        public const string IniKeyEveStockTypeId = "EveStockTypeId";
        public const string IniKeyEveEmployeeId = "EveEmployeeId";
        public const string IniKeyPrintInspections = "PrintInspections";
        public const string IniKeyPrintCopyCount = "PrintCopyCount";
        public const string IniKeyPrinterName = "PrinterName";
        public const string IniKeyPrinterExe = "PrinterExe";
        public const string IniKeyPrintTestPageFilename = "PrintTestPageFilename";
        public const string IniKeyBraneZaDatabaseFilename = "BraneZaDatabaseFilename";
        public const string IniKeyBraneZaServiceName = "BraneZaServiceName";
        public const string IniKeyBraneZaServiceExe = "BraneZaServiceExe";
        public const string IniKeyBraneZaServiceStartupType = "BraneZaServiceStartupType";
        public const string IniKeyBraneZaServiceInterval = "BraneZaServiceInterval";
        public const string IniKeyBraneZaServiceArchiveFolder = "BraneZaServiceArchiveFolder";
        public const string IniKeyBraneZaServerAddress = "BraneZaServerAddress";
        public const string IniKeyBraneZaCountryName = "BraneZaCountryName";
        public const string IniKeyBraneZaServerApiKey = "BraneZaServerApiKey";
        public const string IniKeyBraneZaServerUsername = "BraneZaServerUsername";
        public const string IniKeyBraneZaServerPassword = "BraneZaServerPassword";
        public const string IniKeyBraneZaServerRememberMe = "BraneZaServerRememberMe";

        #region singleton

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// touch Instance for the first time together; the private constructor keeps other code
        /// from making a second one.
        /// </summary>
        private static readonly Lazy<BraneZaSettings> lazy =
            new Lazy<BraneZaSettings>(() => { return new BraneZaSettings(); });

        public static BraneZaSettings Instance { get { return lazy.Value; } }

        private BraneZaSettings()
        {
            // Sets the inherited file name field to the same name the file overrides below use as
            // their default.
            iniFilename = "braneza.ini";
        }

        #endregion

        /// <summary>
        /// Each override only supplies braneza.ini as the default name. C# takes a default argument
        /// from the type a call is compiled against, so a call made through an IniFile reference
        /// gets IniFile's default instead of this one.
        /// </summary>
        public override bool CreateFile(string filename = "braneza.ini")
        {
            return base.CreateFile(filename);
        }

        public override bool ReadFile(string filename = "braneza.ini")
        {
            return base.ReadFile(filename);
        }

        public override bool WriteFile(string filename = "braneza.ini")
        {
            return base.WriteFile(filename);
        }

        public override bool DeleteFile(string filename = "braneza.ini")
        {
            return base.DeleteFile(filename);
        }

        /// <summary>
        /// The fallback 5000 is passed to GetInt, with 50000 for HistoryMaxDatabaseRowCount and 60
        /// for HistoryMaxDatabaseRowAgeMonths; none of these properties range-checks, so a stored
        /// zero or negative comes back as read.
        /// </summary>
        public int HistoryMaxDisplayRowCount
        {
            get => base.GetInt(IniKeyHistoryMaxDisplayRowCount, 5000);
            set => base.SetInt(IniKeyHistoryMaxDisplayRowCount, value);
        }
        public int HistoryMaxDatabaseRowCount
        {
            get => base.GetInt(IniKeyHistoryMaxDatabaseRowCount, 50000); 
            set => base.SetInt(IniKeyHistoryMaxDatabaseRowCount, value);
        }

        public int HistoryMaxDatabaseRowAgeMonths
        {
            get => base.GetInt(IniKeyHistoryMaxDatabaseRowAgeMonths, 60); 
            set => base.SetInt(IniKeyHistoryMaxDatabaseRowAgeMonths, value);
        }

        public bool LimitHours
        {
            // Falls back to true, with LimitHoursFrom 6 and LimitHoursUntil 22; nothing here
            // checks that From is below Until or that either lies within a day.
            get => base.GetBool(IniKeyLimitHours, true);
            set => base.SetBool(IniKeyLimitHours, value);
        }

        public int LimitHoursFrom
        {
            get => base.GetInt(IniKeyLimitHoursFrom, 6);
            set => base.SetInt(IniKeyLimitHoursFrom, value);
        }

        public int LimitHoursUntil
        {
            get => base.GetInt(IniKeyLimitHoursUntil, 22);
            set => base.SetInt(IniKeyLimitHoursUntil, value);
        }

        public bool IsConfigured
        {
            // Falls back to false, so a file without this key reads as not configured.
            get => base.GetBool(IniKeyIsConfigured, false); 
            set => base.SetBool(IniKeyIsConfigured, value);
        }

        public bool UseEve
        {
            get => base.GetBool(IniKeyUseEve, false); 
            set => base.SetBool(IniKeyUseEve, value);
        }
        public bool UseEveCloud
        {
            get => base.GetBool(IniKeyUseEveCloud, false); 
            set => base.SetBool(IniKeyUseEveCloud, value);
        }

        public bool Debug
        {
            get => base.GetBool(IniKeyDebug, false); 
            set => base.SetBool(IniKeyDebug, value);
        }

        public string EveDatabaseName
        {
            // String getters without a default use the one-argument GetString, so what an absent
            // key yields is decided by IniFile.
            get => base.GetString(IniKeyEveDatabaseName); 
            set => base.SetString(IniKeyEveDatabaseName, value);
        }

        public string EveDriverName
        {
            get => base.GetString(IniKeyEveDriverName); 
            set => base.SetString(IniKeyEveDriverName, value);
        }

        public string EveDataSourceName
        {
            get => base.GetString(IniKeyEveDataSourceName); 
            set => base.SetString(IniKeyEveDataSourceName, value);
        }

        public string EveDatabaseConnectionString
        {
            get
            {
                try
                {
                    // The plain-text test is case-insensitive through ToLower: "Server=." and
                    // "SERVER=." both come back unchanged, as does any value that merely contains
                    // "server" somewhere, such as in a host name.
                    string connectionString = base.GetString(IniKeyEveDatabaseConnectionString);

                    // HACK upgrade: BraneZa installs 1.3.8 and earlier stored it not encrypted
                    if (connectionString.ToLower().Contains("server")) { return connectionString; }

                    // Every other value is treated as encrypted text written by the setter below.
                    return DataProtectionLocalMachine.Decrypt(connectionString);
                }
                catch (Exception) { return string.Empty; }

            }
            // The setter always encrypts, so saving once moves a value from the plain-text form
            // the getter still accepts to the encrypted form.
            set => base.SetString(IniKeyEveDatabaseConnectionString, DataProtectionLocalMachine.Encrypt(value));
        }

        public bool EveDatabaseUseIntegratedAuthentication
        {
            // Falls back to true; this flag, EveDatabaseUsername and EveDatabasePassword are
            // separate keys from the connection string, and this class never merges them into it.
            get => base.GetBool(IniKeyEveDatabaseUseIntegratedAuthentication, true); 
            set => base.SetBool(IniKeyEveDatabaseUseIntegratedAuthentication, value);
        }

        public string EveDatabaseUsername
        {
            get => base.GetString(IniKeyEveDatabaseUsername); 
            set => base.SetString(IniKeyEveDatabaseUsername, value);
        }

        public string EveDatabasePassword
        {
            get
            {
                try
                {
                    // There is no plain-text fallback here, unlike the connection string and API
                    // key: a stored value that fails to decrypt reads as empty.
                    return DataProtectionLocalMachine.Decrypt(base.GetString(IniKeyEveDatabasePassword));
                }
                catch (Exception) { return string.Empty; }
            }
            set => base.SetString(IniKeyEveDatabasePassword, DataProtectionLocalMachine.Encrypt(value));
        }

        public bool EveImportCustomers
        {
            // Falls back to true; ExportInspection checks it before updating an existing
            // customer's contact details.
            get => base.GetBool(IniKeyEveImportCustomers, true); 
            set => base.SetBool(IniKeyEveImportCustomers, value);
        }

        public bool EveExportInspections
        {
            get => base.GetBool(IniKeyEveExportInspections, true);
            set => base.SetBool(IniKeyEveExportInspections, value);
        }

        public string EveStoreNameId
        {
            // These text keys sit beside the numeric ids below as separate entries, and nothing
            // here keeps a name and its id in step.
            get => base.GetString(IniKeyEveStoreNameId); 
            set => base.SetString(IniKeyEveStoreNameId, value);
        }

        public string EveCostCenterNameId
        {
            get => base.GetString(IniKeyEveCostCenterNameId); 
            set => base.SetString(IniKeyEveCostCenterNameId, value);
        }

        public string EveStockTypeNameId
        {
            get => base.GetString(IniKeyEveStockTypeNameId); 
            set => base.SetString(IniKeyEveStockTypeNameId, value);
        }

        public string EveEmployeeNameId
        {
            get => base.GetString(IniKeyEveEmployeeNameId); 
            set => base.SetString(IniKeyEveEmployeeNameId, value);
        }

        public int EveStoreId
        {
            // Falls back to 0. ExportInspection copies EveStoreId, EveCostCenterId, EveEmployeeId
            // and EveStockTypeId into new customer, booking and equipment records, so a 0 here is
            // written into them as it stands.
            get => base.GetInt(IniKeyEveStoreId, 0); 
            set => base.SetInt(IniKeyEveStoreId, value);
        }

        public int EveCostCenterId
        {
            get => base.GetInt(IniKeyEveCostCenterId, 0); 
            set => base.SetInt(IniKeyEveCostCenterId, value);
        }

        public int EveStockTypeId
        {
            get => base.GetInt(IniKeyEveStockTypeId, 0); 
            set => base.SetInt(IniKeyEveStockTypeId, value);
        }

        public int EveEmployeeId
        {
            get => base.GetInt(IniKeyEveEmployeeId, 0); 
            set => base.SetInt(IniKeyEveEmployeeId, value);
        }

        public bool PrintInspections
        {
            get => base.GetBool(IniKeyPrintInspections, true); 
            set => base.SetBool(IniKeyPrintInspections, value);
        }

        public int PrintCopyCount
        {
            // Falls back to 1 copy; no range check is made here.
            get =>  base.GetInt(IniKeyPrintCopyCount, 1);
            set =>  base.SetInt(IniKeyPrintCopyCount, value);
        }

        public string PrinterName
        {
            // The getter names the "Global" section and an empty default, while the setter uses
            // the two-argument SetString, so the section it writes to is decided by IniFile.
            get =>  base.GetString("Global", IniKeyPrinterName, "");
            set =>  base.SetString(IniKeyPrinterName, value);
        }

        public string PrinterExe
        {
            // Same pattern: read from "Global", with the executable name shown as the fallback.
            get =>  base.GetString("Global", IniKeyPrinterExe, "PDFtoPrinter.exe");
            set =>  base.SetString(IniKeyPrinterExe, value);
        }

        public string BraneZaDatabaseFilename
        {
            // Falls back to braneza.db; a relative name like this is resolved by whatever code
            // opens the file, not here.
            get => base.GetString("Global", IniKeyBraneZaDatabaseFilename, "braneza.db");
            set => base.SetString(IniKeyBraneZaDatabaseFilename, value);
        }

        public string BraneZaServiceName
        {
            // Service name, executable and startup type all follow the read-from-"Global" pattern;
            // the startup type is kept as free text, "Automatic" by default, with no validation
            // here.
            get => base.GetString("Global", IniKeyBraneZaServiceName, "BraneZaConnector");
            set => base.SetString(IniKeyBraneZaServiceName, value);
        }

        public string BraneZaServiceExe
        {
            get => base.GetString("Global", IniKeyBraneZaServiceExe, "BraneZaConnectorService.exe");
            set => base.SetString(IniKeyBraneZaServiceExe, value);
        }

        public string BraneZaServiceStartupType
        {
            get =>  base.GetString("Global", IniKeyBraneZaServiceStartupType, "Automatic");
            set =>  base.SetString(IniKeyBraneZaServiceStartupType, value);
        }

        public int BraneZaServiceInterval
        {
            // Falls back to 5; this class sets no unit for the value.
            get =>  base.GetInt(IniKeyBraneZaServiceInterval, 5);
            set =>  base.SetInt(IniKeyBraneZaServiceInterval, value);
        }

        public string BraneZaServiceArchiveFolder
        {
            get => base.GetString(IniKeyBraneZaServiceArchiveFolder);
            set => base.SetString(IniKeyBraneZaServiceArchiveFolder, value);
        }

        public string BraneZaServerAddress
        {
            // A stored address is returned as written, with no check that it is a valid address or
            // ends in a slash.
            get => base.GetString("Global", IniKeyBraneZaServerAddress, "https://www.inspection-portal.example/");
            set => base.SetString(IniKeyBraneZaServerAddress, value);
        }

        public string BraneZaServerApiKey
        {
            get
            {
                try
                {
                    // HACK upgrade: older installs stored the key not encrypted
                    string s = base.GetString(IniKeyBraneZaServerApiKey);
                    // A hyphenated GUID is 32 hex digits plus 4 hyphens, 36 characters, so any
                    // value of exactly that length is returned as stored and any other length is
                    // decrypted.
                    if (s.Length == 36) { return s; } // guid is not encrypted
                    return DataProtectionLocalMachine.Decrypt(s);
                }
                catch (Exception) { return string.Empty; }
                
            }
            // Every new key is encrypted, so after one save the getter no longer sees a bare GUID.
            set => base.SetString(IniKeyBraneZaServerApiKey, DataProtectionLocalMachine.Encrypt(value));
        }

        public string BraneZaServerUsername
        {
            get
            {
                try
                {
                    // The server username is encrypted, unlike EveDatabaseUsername, which is
                    // stored as plain text.
                    return DataProtectionLocalMachine.Decrypt(base.GetString(IniKeyBraneZaServerUsername));
                }
                catch (Exception) { return string.Empty; }

            }
            set => base.SetString(IniKeyBraneZaServerUsername, DataProtectionLocalMachine.Encrypt(value));
        }

        public string BraneZaCountryName
        {
            get => base.GetString("Global", IniKeyBraneZaCountryName, "New Zealand");
            set => base.SetString(IniKeyBraneZaCountryName, value);
        }

        public string BraneZaServerPassword
        {
            get
            {
                try
                {
                    return DataProtectionLocalMachine.Decrypt(base.GetString(IniKeyBraneZaServerPassword));
                }
                catch (Exception) { return string.Empty; }

            }
            set => base.SetString(IniKeyBraneZaServerPassword, DataProtectionLocalMachine.Encrypt(value));
        }

        public bool BraneZaServerRememberMe
        {
            // Only a stored flag: this class never clears BraneZaServerUsername or
            // BraneZaServerPassword when it is false.
            get => base.GetBool(IniKeyBraneZaServerRememberMe, true);
            set => base.SetBool(IniKeyBraneZaServerRememberMe, value);
        }


        public string PrintTestPageFilename
        {
            // A relative path with a backslash separator, pointing by default at the test page
            // under Assets.
            get =>  base.GetString("Global", IniKeyPrintTestPageFilename, @"Assets\BraneZaTestPageA4.pdf");
            set =>  base.SetString(IniKeyPrintTestPageFilename, value);
        }
    }
}
