/*
 * Holds one shared controller for a settings wizard: working copies of every persisted setting
 * (the Ini* properties), lists of data sources, printers and EVE lookup records, and the wizard's
 * page navigation. Initialize creates empty lists and calls ReadIniSettings, which copies values
 * from BraneZaSettings.Instance into the Ini* properties. Callers edit those copies, and
 * WizardFinish saves them back through WriteIniSettings, then checks the saved values with
 * VerifyIniSettings. The EVE lookup methods reopen the database connection from
 * IniEveDatabaseConnectionString before each query and fall back to empty lists on failure.
 * MainWindow must be set before any method that reports errors or opens wizard windows.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Shapes;
using BrisaTra;
using Microsoft.Win32;

namespace ValraRel
{
	public class AppController
	{
		/// <summary>
		/// Instance creates the controller on first access; Lazy's default thread-safety mode runs
		/// the factory once even if several threads read Instance together.
		/// </summary>
		private static readonly Lazy<AppController> instance = new Lazy<AppController>(() => new AppController());
		public static string EveCloudHostAddress = "ap.evecloudhost.net";
		public static string EveDefaultDabaseName = "Eve";
		/// <summary>
		/// Used for every error, warning and information message and to open wizard pages, so it
		/// must be assigned before those methods run.
		/// </summary>
		public MainWindow MainWindow { get; set; }

		/// <summary>
		/// Filled by GetStores, GetCostCenters, GetStockTypes and GetEmployees; each becomes an
		/// empty list when its query fails.
		/// </summary>
		public List<EveStore> EveStores { get; set; }
		public List<EveCostCenter> EveCostCenters { get; set; }
		public List<EveStockType> EveStockTypes { get; set; }
		public List<EveEmployee> EveEmployees { get; set; }
		/// <summary>
		/// Filled by FindDataSourcesAsync; DataSourcesEve is the subset whose names end in "eve",
		/// compared in lower case.
		/// </summary>
		public List<string> DataSources { get; set; }
		public List<string> DataSourcesEve { get; set; }
		public List<string> Printers { get; set; }
		public string BestGuessLocalDataSource { get; set; }
		/// <summary>
		/// Set by FindPrinters to the name a new PrinterSettings reports, which is the system
		/// default printer.
		/// </summary>
		public string DefaultPrinterName { get; set; }
		public bool EveConnectionSuccess { get; set; }

		public static AppController Instance
		{
			get { return instance.Value; }
		}

		#region INI properties

		/// <summary>
		/// Working copies of the persisted settings: ReadIniSettings loads them from
		/// BraneZaSettings.Instance and WriteIniSettings stores them back, so edits here are lost
		/// unless WriteIniSettings runs.
		/// </summary>
		public bool IniIsConfigured { get; set; }
		public bool IniUseEve { get; set; }
		public bool IniUseEveCloud { get; set; }
		public bool IniDebug { get; set; }
		/// <summary>
		/// Overwritten by BuildConnectionString with the driver OdbcHelper picks, so a value loaded
		/// from the settings does not survive a save.
		/// </summary>
		public string IniEveDriverName { get; set; }
		public string IniEveDatabaseName { get; set; }
		public string IniEveDataSourceName { get; set; }
		/// <summary>
		/// Derived from the driver, data source, database name and credentials by
		/// BuildConnectionString; the EVE lookup methods connect with it.
		/// </summary>
		public string IniEveDatabaseConnectionString { get; set; }
		public bool IniEveDatabaseUseIntegratedAuthentication { get; set; }
		public string IniEveDatabaseUsername { get; set; }
		public string IniEveDatabasePassword { get; set; }
		public bool IniEveImportCustomers { get; set; }
		public bool IniEveExportInspections { get; set; }
		public string IniEveStoreNameId { get; set; }
		public string IniEveCostCenterNameId { get; set; }
		public string IniEveStockTypeNameId { get; set; }
		public string IniEveEmployeeNameId { get; set; }
		/// <summary>
		/// VerifyIniSettings treats a value of zero or less as "not selected".
		/// </summary>
		public int IniEveStoreId { get; set; }
		public int IniEveCostCenterId { get; set; }
		public int IniEveStockTypeId { get; set; }
		public int IniEveEmployeeId { get; set; }
		public bool IniPrintInspections { get; set; }
		/// <summary>
		/// TestPrinterAsync replaces any value outside 1 to 5 with 1.
		/// </summary>
		public int IniPrintCopyCount { get; set; }
		public string IniPrinterName { get; set; }
		public string IniPrinterExe { get; set; }
		public string IniBraneZaDatabaseFilename { get; set; }
		public string IniBraneZaServiceName { get; set; }
		public string IniBraneZaServiceExe { get; set; }
		public string IniBraneZaServiceStartupType { get; set; }
		public int IniBraneZaServiceInterval { get; set; }
		public string IniBraneZaServiceArchiveFolder { get; set; }

		public string IniBraneZaServerAddress { get; set; }
		/// <summary>
		/// VerifyIniSettings expects exactly 36 characters.
		/// </summary>
		public string IniBraneZaServerApiKey { get; set; }
		public string IniBraneZaServerUsername { get; set; }
		public string IniBraneZaServerPassword { get; set; }
		public bool IniBraneZaServerRememberMe { get; set; }
		public string IniPrintTestPageFilename { get; set; }
		#endregion

		#region Init

		/// <summary>
		/// Must run before the list properties are read, since they are null until assigned here;
		/// calling it again discards any lookups already loaded.
		/// </summary>
		public void Initialize()
		{
			EveStores = new List<EveStore>();
			EveCostCenters = new List<EveCostCenter>();
			EveStockTypes = new List<EveStockType>();
			EveEmployees = new List<EveEmployee>();
			DataSources = new List<string>();
			DataSourcesEve = new List<string>();
			Printers = new List<string>();
			BestGuessLocalDataSource = string.Empty;
			DefaultPrinterName = string.Empty;
			EveConnectionSuccess = false;
			ReadIniSettings();
		}


		/// <summary>
		/// Copies every persisted value into its Ini* counterpart, then fills defaults for the test
		/// page and archive folder when those are empty.
		/// </summary>
		public void ReadIniSettings()
		{
			// just to be sure the setting is read correctly
			IniPrintTestPageFilename = BraneZaSettings.Instance.PrintTestPageFilename;
			// The default is a relative path; TestPrinterAsync resolves it against the
			// application's base directory.
			if (string.IsNullOrEmpty(IniPrintTestPageFilename))
				IniPrintTestPageFilename = "Assets\\BraneZaTestPageA4.pdf";

			IniIsConfigured = BraneZaSettings.Instance.IsConfigured;
			IniUseEve = BraneZaSettings.Instance.UseEve;
			IniUseEveCloud = BraneZaSettings.Instance.UseEveCloud;
			IniDebug = BraneZaSettings.Instance.Debug;
			IniEveDriverName = BraneZaSettings.Instance.EveDriverName;
			IniEveDatabaseName = BraneZaSettings.Instance.EveDatabaseName;
			IniEveDataSourceName = BraneZaSettings.Instance.EveDataSourceName;
			IniEveDatabaseConnectionString = BraneZaSettings.Instance.EveDatabaseConnectionString;
			IniEveDatabaseUseIntegratedAuthentication = BraneZaSettings.Instance.EveDatabaseUseIntegratedAuthentication;
			IniEveDatabaseUsername = BraneZaSettings.Instance.EveDatabaseUsername;
			IniEveDatabasePassword = BraneZaSettings.Instance.EveDatabasePassword;
			IniEveImportCustomers = BraneZaSettings.Instance.EveImportCustomers;
			IniEveExportInspections = BraneZaSettings.Instance.EveExportInspections;
			IniEveStoreNameId = BraneZaSettings.Instance.EveStoreNameId;
			IniEveCostCenterNameId = BraneZaSettings.Instance.EveCostCenterNameId;
			IniEveStockTypeNameId = BraneZaSettings.Instance.EveStockTypeNameId;
			IniEveEmployeeNameId = BraneZaSettings.Instance.EveEmployeeNameId;
			IniEveStoreId = BraneZaSettings.Instance.EveStoreId;
			IniEveCostCenterId = BraneZaSettings.Instance.EveCostCenterId;
			IniEveStockTypeId = BraneZaSettings.Instance.EveStockTypeId;
			IniEveEmployeeId = BraneZaSettings.Instance.EveEmployeeId;
			IniPrintInspections = BraneZaSettings.Instance.PrintInspections;
			IniPrintCopyCount = BraneZaSettings.Instance.PrintCopyCount;
			IniPrinterName = BraneZaSettings.Instance.PrinterName;
			IniPrinterExe = BraneZaSettings.Instance.PrinterExe;
			IniBraneZaDatabaseFilename = BraneZaSettings.Instance.BraneZaDatabaseFilename;
			IniBraneZaServiceName = BraneZaSettings.Instance.BraneZaServiceName;
			IniBraneZaServiceExe = BraneZaSettings.Instance.BraneZaServiceExe;
			IniBraneZaServiceStartupType = BraneZaSettings.Instance.BraneZaServiceStartupType;
			IniBraneZaServiceInterval = BraneZaSettings.Instance.BraneZaServiceInterval;
			IniBraneZaServiceArchiveFolder = BraneZaSettings.Instance.BraneZaServiceArchiveFolder;
			IniBraneZaServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
			IniBraneZaServerApiKey = BraneZaSettings.Instance.BraneZaServerApiKey;
			IniBraneZaServerUsername = BraneZaSettings.Instance.BraneZaServerUsername;
			IniBraneZaServerPassword = BraneZaSettings.Instance.BraneZaServerPassword;
			IniBraneZaServerRememberMe = BraneZaSettings.Instance.BraneZaServerRememberMe;

			// Pushes the stored server address to the static API controller; later edits to
			// IniBraneZaServerAddress do not reach it until this method runs again.
			BraneZaApiController.ServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
		

		
			// An empty archive folder becomes a "BraneZa" folder under the user's Documents
			// folder.
			if (string.IsNullOrEmpty(IniBraneZaServiceArchiveFolder))
				IniBraneZaServiceArchiveFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BraneZa");
		}

		/// <summary>
		/// Persists the working copies: creates the archive folder if it is missing, rebuilds the
		/// connection string, copies each Ini* value to BraneZaSettings.Instance, writes
		/// "braneza.ini" and sets file permissions. Returns true on success; on any exception it
		/// shows the error and returns false, leaving any values already copied set in memory.
		/// </summary>
		public bool WriteIniSettings()
		{
			try
			{
				// Permissions are granted only when the folder is created here; an existing folder
				// keeps its current permissions.
				if (!string.IsNullOrEmpty(IniBraneZaServiceArchiveFolder) && !Directory.Exists(IniBraneZaServiceArchiveFolder))
				{
					Directory.CreateDirectory(IniBraneZaServiceArchiveFolder);
					AccessPermissions.SetDirectoryFullAccessPermissionsForEveryone(IniBraneZaServiceArchiveFolder);
				}

				// Runs before the copy so the stored connection string and driver name match the
				// current fields.
				BuildConnectionString();
				BraneZaSettings.Instance.IsConfigured = IniIsConfigured;
				BraneZaSettings.Instance.UseEve = IniUseEve;
				BraneZaSettings.Instance.UseEveCloud = IniUseEveCloud;
				BraneZaSettings.Instance.Debug = IniDebug;
				BraneZaSettings.Instance.EveDriverName = IniEveDriverName;
				BraneZaSettings.Instance.EveDatabaseName = IniEveDatabaseName;
				BraneZaSettings.Instance.EveDataSourceName = IniEveDataSourceName;
				BraneZaSettings.Instance.EveDatabaseConnectionString = IniEveDatabaseConnectionString;
				BraneZaSettings.Instance.EveDatabaseUseIntegratedAuthentication = IniEveDatabaseUseIntegratedAuthentication;
				BraneZaSettings.Instance.EveDatabaseUsername = IniEveDatabaseUsername;
				BraneZaSettings.Instance.EveDatabasePassword = IniEveDatabasePassword;
				BraneZaSettings.Instance.EveImportCustomers = IniEveImportCustomers;
				BraneZaSettings.Instance.EveExportInspections = IniEveExportInspections;
				BraneZaSettings.Instance.EveStoreNameId = IniEveStoreNameId;
				BraneZaSettings.Instance.EveCostCenterNameId = IniEveCostCenterNameId;
				BraneZaSettings.Instance.EveStockTypeNameId = IniEveStockTypeNameId;
				BraneZaSettings.Instance.EveEmployeeNameId = IniEveEmployeeNameId;
				BraneZaSettings.Instance.EveStoreId = IniEveStoreId;
				BraneZaSettings.Instance.EveCostCenterId = IniEveCostCenterId;
				BraneZaSettings.Instance.EveStockTypeId = IniEveStockTypeId;
				BraneZaSettings.Instance.EveEmployeeId = IniEveEmployeeId;
				BraneZaSettings.Instance.PrintInspections = IniPrintInspections;
				BraneZaSettings.Instance.PrintCopyCount = IniPrintCopyCount;
				BraneZaSettings.Instance.PrinterName = IniPrinterName;
				BraneZaSettings.Instance.PrinterExe = IniPrinterExe;
				BraneZaSettings.Instance.BraneZaDatabaseFilename = IniBraneZaDatabaseFilename;
				BraneZaSettings.Instance.BraneZaServiceName = IniBraneZaServiceName;
				BraneZaSettings.Instance.BraneZaServiceExe = IniBraneZaServiceExe;
				BraneZaSettings.Instance.BraneZaServiceStartupType = IniBraneZaServiceStartupType;
				BraneZaSettings.Instance.BraneZaServiceInterval = IniBraneZaServiceInterval;
				BraneZaSettings.Instance.BraneZaServiceArchiveFolder = IniBraneZaServiceArchiveFolder;
				BraneZaSettings.Instance.BraneZaServerAddress = IniBraneZaServerAddress;
				BraneZaSettings.Instance.BraneZaServerApiKey = IniBraneZaServerApiKey;
				BraneZaSettings.Instance.BraneZaServerUsername = IniBraneZaServerUsername;
				BraneZaSettings.Instance.BraneZaServerPassword = IniBraneZaServerPassword;
				BraneZaSettings.Instance.BraneZaServerRememberMe = IniBraneZaServerRememberMe;
				BraneZaSettings.Instance.PrintTestPageFilename = IniPrintTestPageFilename;
				BraneZaSettings.Instance.WriteFile("braneza.ini");
				// Gives the local system account full access to the written file.
				AccessPermissions.SetFileFullAccessPermission(BraneZaSettings.Instance.GetFilename(), AccessPermissions.GetLocalSystemUserName());
				return true;
			}
			catch (Exception e)
			{
				MainWindow.ShowError(e);
				return false;
			}
		}

		/// <summary>
		/// Picks the best installed SQL Server ODBC driver and joins it with the data source and
		/// database name; integrated authentication adds TRUSTED_CONNECTION=Yes, otherwise the
		/// username and password follow as UID and PWD. Example with integrated authentication,
		/// driver D, server S and database Eve:
		/// "DRIVER=D;SERVER=S;DATABASE=Eve;TRUSTED_CONNECTION=Yes;".
		/// </summary>
		public void BuildConnectionString()
		{
			IniEveDriverName = OdbcHelper.GetBestSqlServerDriver();

			if (IniEveDatabaseUseIntegratedAuthentication)
				// Use Windows authentication
				IniEveDatabaseConnectionString = "DRIVER=" + IniEveDriverName + ";" + "SERVER=" + IniEveDataSourceName + ";DATABASE=" + IniEveDatabaseName + ";TRUSTED_CONNECTION=Yes;";
			else
				// use SQL server login
				IniEveDatabaseConnectionString = "DRIVER=" + IniEveDriverName + ";" + "SERVER=" + IniEveDataSourceName + ";DATABASE=" + IniEveDatabaseName + ";UID=" + IniEveDatabaseUsername + ";PWD=" + IniEveDatabasePassword + ";";
		}

		/// <summary>
		/// Checks the persisted values in BraneZaSettings.Instance, not the Ini* copies, so it
		/// reflects the last save; returns one label per problem, and an empty list means no
		/// problem was found.
		/// </summary>
		public List<string> VerifyIniSettings(bool alert = false)
		{
			var list = new List<string>();
			var apiKey = BraneZaSettings.Instance.BraneZaServerApiKey;
			// An empty key and a key of the wrong length exclude each other, so "BraneZa API-Key"
			// appears at most once.
			if (string.IsNullOrEmpty(apiKey))
				list.Add("BraneZa API-Key");
			if (!string.IsNullOrEmpty(apiKey))
				if (apiKey.Length != 36)
					list.Add("BraneZa API-Key");

			var folder = BraneZaSettings.Instance.BraneZaServiceArchiveFolder;
			if (string.IsNullOrEmpty(folder))
				list.Add("PDF Archive Folder");

			var printerName = BraneZaSettings.Instance.PrinterName;

			if (BraneZaSettings.Instance.PrintInspections)
			{
				if (string.IsNullOrEmpty(printerName))
					list.Add("Select Printer");
			}


			// Data source, credentials and store matter when EVE import or export is on;
			// credentials are checked only without integrated authentication.
			if(BraneZaSettings.Instance.EveImportCustomers || BraneZaSettings.Instance.EveExportInspections)
			{
				if (string.IsNullOrEmpty(BraneZaSettings.Instance.EveDataSourceName))
					list.Add("EVE Data Source");

				if (BraneZaSettings.Instance.EveDatabaseUseIntegratedAuthentication == false)
				{
					if (string.IsNullOrEmpty(BraneZaSettings.Instance.EveDatabaseUsername))
						list.Add("SQL Server Username");
					if (string.IsNullOrEmpty(BraneZaSettings.Instance.EveDatabasePassword))
						list.Add("SQL Server Password");
				}

				if (BraneZaSettings.Instance.EveStoreId <= 0)
					list.Add("Select Store");
			}

			// Export also needs a cost center, stock type and employee; for example export on with
			// store 3 and cost center 0 adds "Select Cost Center".
			if (BraneZaSettings.Instance.EveExportInspections)
			{
				if (BraneZaSettings.Instance.EveCostCenterId <= 0)
					list.Add("Select Cost Center");
				if (BraneZaSettings.Instance.EveStockTypeId <= 0)
					list.Add("Select Stock Type");
				if (BraneZaSettings.Instance.EveEmployeeId <= 0)
					list.Add("Select Employee");
			}

			// Both operands are bools, so the non-short-circuit & gives the same result as &&.
			if (list.Count > 0 & alert)
				MainWindow.ShowWarning("The following settings seem incorrect: \n\n - " + string.Join("\n - ", list) + "\n\nIt is unlikely that the BraneZa Service will work properly.", "Warning");

			return list;
		}

		/// <summary>
		/// Closes the current page and opens the next one. Leaving page 1 sets the page total: with
		/// IniUseEve false it jumps straight to page 5 and the total becomes 3, otherwise it goes
		/// to page 2 and the total becomes 6.
		/// </summary>
		public void WizardNext(WizardWindowBase window)
		{
			var argNext = window.WindowNumber + 1;

			// if BraneZa EVE integration is checked then continue to next window. Otherwise reset to window 5 to skip all Eve integration settings
			if (argNext == 2)
			{
				if (IniUseEve == false)
				{
					argNext = 5;
					WizardWindowBase.WindowNumbersTotal = 3;
				}
				else
				{
					WizardWindowBase.WindowNumbersTotal = 6;
				}
			}
			window.Close();
			MainWindow.ShowWizard(argNext, IniUseEve, IniUseEveCloud);
		}

		/// <summary>
		/// Mirror of WizardNext: going back from page 5 lands on page 1 when IniUseEve is false.
		/// From page 1 the target is 0, so nothing happens and the page stays open.
		/// </summary>
		public void WizardBack(WizardWindowBase window)
		{
			var argNext = window.WindowNumber - 1;

			// if BraneZa EVE integration is checked then go back to the previous window. Otherwise reset to window 1 to skip all Eve integration settings
			if (argNext == 4)
			{
				if (IniUseEve == false)
				{
					argNext = 1;
					WizardWindowBase.WindowNumbersTotal = 3;
				}
				else
				{
					WizardWindowBase.WindowNumbersTotal = 6;
				}
			}
			if (argNext > 0)
			{
				window.Close();
				MainWindow.ShowWizard(argNext, IniUseEve, IniUseEveCloud);
			}
		}

		/// <summary>
		/// IniIsConfigured is set before saving so the flag is persisted with the rest. If the save
		/// fails, WriteIniSettings has already shown the error and the page and overlay stay open.
		/// </summary>
		public void WizardFinish(WizardWindowBase window)
		{
			IniIsConfigured = true;
			if (WriteIniSettings())
			{
				// Runs after the write, so it checks exactly what was just saved.
				var list = Instance.VerifyIniSettings(false);
				if (list.Count > 0)
					MainWindow.ShowWarning("The changes have been saved, but the following settings\nseem incorrect: \n\n - " + string.Join("\n - ", list) + "\n\nIt is unlikely that the BraneZa Service will work properly.", "Warning");
				else
				{
					var msg = "The changes have been saved and the settings look good.";
					// The restart reminder appears only when no problems were found and the
					// service is running.
					if (this.MainWindow.ServiceRunning)
						msg += "\n\nPlease restart the BraneZa service!";
					MainWindow.ShowInformation(msg, "Information");
				}


				MainWindow.HideOverlay();
				window.Close();
			}
		}

		/// <summary>
		/// Ini* edits are not written here, so the warning that follows checks the previously saved
		/// settings.
		/// </summary>
		public void WizardCancel(WizardWindowBase window)
		{
			window.Close();
			MainWindow.HideOverlay();
			VerifyIniSettings(true);
		}

		/// <summary>
		/// Prints the test page IniPrintCopyCount times, one awaited call per copy. Only the return
		/// code of the last call decides the message, where 0 means success; for example a copy
		/// count of 7 is replaced by 1, so one copy is sent.
		/// </summary>
		public async Task TestPrinterAsync()
		{
			// Path.Combine returns the second path unchanged if it is rooted, so an absolute test
			// page path is also accepted.
			string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IniPrintTestPageFilename);
			string printerName = IniPrinterName;
			if (string.IsNullOrEmpty(printerName))
			{
				MainWindow.ShowWarning("No printer selected.", "Warning");
			}
			else
			{
				int result = -1; 
				int pageCount = IniPrintCopyCount;
				if (pageCount < 1 || pageCount > 5)
					pageCount = 1;
				for (int i  =1; i <= pageCount; i++)
				{
					result = await BrisaTra.PrintController.Instance.PrintPdfAsync(IniPrinterExe,filePath, printerName, 0, 0);
				}

				if (result == 0)
				{
					MainWindow.ShowInformation($"Success. {pageCount} pages sent to {printerName}.", "Information");
				}
				else
				{
					MainWindow.ShowWarning("Unexpected return code: " + result, "Warning");
				}
			}
		}

		#endregion

		#region SQL Server, Printers and EVE
		/// <summary>
		/// Queries the SQL Server data sources twice, half a second apart, and merges the results;
		/// Union also drops exact duplicates. A null result counts as empty. Example: "SRV\EVE"
		/// lowercases to a name ending in "eve" and lands in DataSourcesEve, while "SRV\EVEX" does
		/// not.
		/// </summary>
		public async Task FindDataSourcesAsync()
		{
			try
			{
				// do it twice because it does not always find the odbc MSSQL datasources
				var asyncWrapper = await OdbcHelper.GetSqlServersAsync();
				var list1 = asyncWrapper;
				if (list1 == null)
					list1 = new List<string>();

				// Thread.Sleep blocks the current thread for the pause instead of awaiting it.
				System.Threading.Thread.Sleep(500);

				asyncWrapper = await OdbcHelper.GetSqlServersAsync();
				var list2 = asyncWrapper;
				if (list2 == null)
					list2 = new List<string>();

				DataSources = list1.Union(list2).ToList();
				DataSourcesEve = DataSources.Where(item => item.ToLower().EndsWith("eve")).ToList();
			}
			catch (Exception e)
			{
				// On failure, lists from an earlier successful run are kept; they are replaced
				// only when still null.
				if (DataSources == null) DataSources = new List<string>();
				if (DataSourcesEve == null) DataSourcesEve = new List<string>();
				MainWindow.ShowError(e);
			}
		}

		/// <summary>
		/// Records the default printer name and lists the installed printers; a failure leaves
		/// Printers empty and shows the error.
		/// </summary>
		public void FindPrinters()
		{
			try
			{
				PrinterSettings settings = new PrinterSettings();
				this.DefaultPrinterName = settings.PrinterName;
				Printers = new List<string>();
				foreach (var p in PrinterSettings.InstalledPrinters)
					Printers.Add(p as string);
			}
			catch (Exception e)
			{
				Printers = new List<string>();
				MainWindow.ShowError(e);
			}
		}

		/// <summary>
		/// Closes and reopens the EVE connection so the query uses the current connection string,
		/// then loads the stores; a failure leaves EveStores empty and shows the error.
		/// </summary>
		public void GetStores()
		{
			try
			{
				EveDbController.Instance.CloseConnection();
				EveDbController.Instance.EnsureConnection(IniEveDatabaseConnectionString);
				EveStores = EveStore.GetAll(0);
			}
			catch (Exception e)
			{
				EveStores = new List<EveStore>();
				MainWindow.ShowError(e);
			}
		}

		/// <summary>
		/// Same reconnect-then-load pattern as GetStores, for cost centers.
		/// </summary>
		public void GetCostCenters()
		{
			try
			{
				EveDbController.Instance.CloseConnection();
				EveDbController.Instance.EnsureConnection(IniEveDatabaseConnectionString);
				EveCostCenters = EveCostCenter.GetAll(0);
			}
			catch (Exception e)
			{
				EveCostCenters = new List<EveCostCenter>();
				MainWindow.ShowError(e);
			}
		}

		/// <summary>
		/// Same reconnect-then-load pattern as GetStores, for stock types.
		/// </summary>
		public void GetStockTypes()
		{
			try
			{
				EveDbController.Instance.CloseConnection();
				EveDbController.Instance.EnsureConnection(IniEveDatabaseConnectionString);
				EveStockTypes = EveStockType.GetAll(0);
			}
			catch (Exception e)
			{
				EveStockTypes = new List<EveStockType>();
				MainWindow.ShowError(e);
			}
		}

		/// <summary>
		/// Same reconnect-then-load pattern as GetStores, for employees.
		/// </summary>
		public void GetEmployees()
		{
			try
			{
				EveDbController.Instance.CloseConnection();
				EveDbController.Instance.EnsureConnection(IniEveDatabaseConnectionString);
				EveEmployees = EveEmployee.GetAll(0);
			}
			catch (Exception e)
			{
				EveEmployees = new List<EveEmployee>();
				MainWindow.ShowError(e);
			}
		}
		#endregion
	}
}
