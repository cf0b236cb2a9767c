/*
 * Windows service that periodically syncs a local event database with a remote platform, importing
 * customers and exporting inspections. OnStart calls SetupService, which reads braneza.ini, points
 * the API controller at the configured server and creates the ImportExportController. It then
 * tests both connections, uploads settings and starts a repeating timer whose period the settings
 * give in minutes. Each OnTimer tick checks active hours and connections and, if both pass, runs
 * RunImportExport. The flags stop, busy and initialized are shared between the start/stop
 * callbacks and the timer thread. SetupService must succeed before UploadSettings or
 * RunImportExport, because both use io.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;
using System.Threading.Tasks;
using BrisaTra;
using HistoryEntry = BrisaTra.HistoryEntry;

using Timer = System.Timers.Timer;
using LogFile = BrisaTra.LogFile;

namespace BraneZaConnectorService
{
  public partial class Scheduler : ServiceBase
  {
    /// <summary>
    /// Created and started in StartTimer; it stays null until then, which StopTimer checks for.
    /// </summary>
    private Timer timer1 = null;
    /// <summary>
    /// Set only by SetupService, and UploadSettings and RunImportExport dereference it, so both
    /// need a successful SetupService first.
    /// </summary>
    private ImportExportController io;
    /// <summary>
    /// Filled by TestConnectionsAsync from the API. OnStop writes "(unknown)" while it is still
    /// null.
    /// </summary>
    private Organisation organisation = null;
    /// <summary>
    /// Settings file next to the executable. When it is missing or unreadable, SetupService logs an
    /// error and returns false.
    /// </summary>
    private string iniFilename = AppDomain.CurrentDomain.BaseDirectory + "\\braneza.ini";
    /// <summary>
    /// True only after SetupService fully succeeds, and OnStop skips its shutdown work otherwise.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Set by OnStop and cleared by SetupService; ticks that arrive after a stop do no work.
    /// </summary>
    private bool stop = false;
    /// <summary>
    /// Held true for one OnTimer tick so that an overlapping tick skips instead of running a second
    /// import/export at the same time.
    /// </summary>
    private bool busy = false;

    public Scheduler()
    {
      this.ServiceName = "BraneZaConnector";
      InitializeComponent();
    }

    /// <summary>
    /// Each stage has its own try block, so a failure is logged to the log file and the history
    /// table and later stages still run. The bool from TestConnectionsAsync is discarded, so a
    /// failed connection test does not stop startup. Only a failed SetupService or a failed timer
    /// start leads to Stop.
    /// </summary>
    protected override async void OnStart(string[] args)
    {
      if (!System.Environment.UserInteractive)
      {
        bool success = false;
        bool setupTimerSuccess = false;

        try
        {
          LogFile.WriteLine("==============");
          LogFile.WriteLine("BraneZaConnector Service Version " + Assembly.GetExecutingAssembly().GetName().Version?.ToString() + " starting.");
        }
        catch (Exception) { }

        // Setup Service
        try
        {
          success = SetupService();
        }
        catch (Exception ex)
        {
          LogFile.WriteLine("Error in OnStart: Could not setup service. Error message: " + ex.Message);
          try
          {
            HistoryEntry.Insert("", "", "OnStart", "Error", "Could not setup service. Error message: " + ex.Message, "", "");
          }
          catch (Exception) { }

        }

        if (success)
        {

          // Test connections
          try
          {
            // Result blocks OnStart until both connection checks finish; TestConnectionsAsync also
            // fills organisation as a side effect.
            var success2 = TestConnectionsAsync(true).Result;
          }
          catch (Exception ex)
          {
            LogFile.WriteLine("Error in OnStart: Could not establish connections. Error message: " + ex.Message);
            try
            {
              HistoryEntry.Insert("", "", "OnStart", "Error", "Could not establish connections. Error message: " + ex.Message, "", "");
            }
            catch (Exception) { }
          }

          // Upload settings
          try
          {
            // OnStart is async void, so if this await does not finish at once, control returns to
            // the service manager. The timer is then started later on the continuation.
            await UploadSettings();
            LogFile.WriteLine("Settings uploaded.");
          }
          catch (Exception ex)
          {
            LogFile.WriteLine("Error in OnStart: Could not upload settings. Error message: " + ex.Message);
            try
            {
              HistoryEntry.Insert("", "", "OnStart", "Error", "Could not upload settings. Error message: " + ex.Message, "", "");
            }
            catch (Exception) { }
          }

          // Start Timer
          try
          {
            setupTimerSuccess = StartTimer();
            LogFile.WriteLine("Interval timer configured.");
          }
          catch (Exception ex)
          {
            LogFile.WriteLine("Error in OnStart: Could not setup timer. Error message: " + ex.Message);
            try
            {
              HistoryEntry.Insert("", "", "OnStart", "Error", "Could not setup timer. Error message: " + ex.Message, "", "");
            }
            catch (Exception) { }
          }

        }

        // setupTimerSuccess stays false when SetupService failed, because the timer block is
        // reached only on success, so either failure ends in Stop.
        if (setupTimerSuccess)
        {
          LogFile.WriteLine("BraneZaConnector service started.");
        }
        else
        {
          LogFile.WriteLine("Error starting BraneZaConnector service. Stopping");

          try
          {
            HistoryEntry.Insert("", "", "OnStart", "Error", "Error starting BraneZaConnector service. Stopping", "", "");
          }
          catch (Exception) { }

          // Asks the service manager to stop the service, which runs OnStop.
          this.Stop();
        }

      }
      else
      {
        LogFile.WriteLine("Warning: BraneZa Connector not running as service. OnStart event ignored.");
      }
    }

    /// <summary>
    /// Converts the interval from minutes to milliseconds, e.g. 5 gives 5 * 60 * 1000 = 300000 ms.
    /// AutoReset makes the timer fire repeatedly, and the result is timer1.Enabled, which Start
    /// sets true. A setting of zero or less makes the Interval setter throw, so the method returns
    /// false and OnStart stops the service.
    /// </summary>
    private bool StartTimer()
    {
      bool success = false;

      try
      {
        timer1 = new Timer();
        timer1.Interval = BraneZaSettings.Instance.BraneZaServiceInterval * 60 * 1000;
        timer1.Elapsed += new ElapsedEventHandler(this.OnTimer);
        timer1.AutoReset = true;
        timer1.Start();
        success = timer1.Enabled;
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error in StartTimer: " + ex.Message);
        try
        {
          HistoryEntry.Insert("", "", "StartTimer", "Error", "Error in SetupTimer: " + ex.Message, "", "");
        }
        catch (Exception) { }
      }

      return success;
    }

    private void StopTimer()
    {
      try
      {
        // Only an enabled timer is stopped and disposed; a null or already stopped timer is left
        // as it is.
        if(timer1 != null && timer1.Enabled)
        {
          timer1.Stop();
          timer1.Dispose();
        }
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error in StopTimer: " + ex.Message);
      }
    }

    protected override void OnStop()
    {
      // Set before anything else, and even in console mode, so that any tick still pending skips
      // its work.
      stop = true;

      if (!System.Environment.UserInteractive)
      {
        if (initialized)
        {
          try
          {
            LogFile.WriteLine("BraneZaConnector service stopping.");
            StopTimer();
            // The history entry records the organisation name, the server address and the EVE data
            // source, in that order, before the database is closed.
            var msg = string.Format("{0}, {1}, {2}", organisation != null ? organisation.name : "(unknown)", BraneZaSettings.Instance.BraneZaServerAddress, BraneZaSettings.Instance.EveDataSourceName);
            HistoryEntry.Insert("", "", "Stopped", "Info", msg, "", "");
            BraneZaDbController.Instance.Close();
          }
          catch (Exception ex)
          {
            LogFile.WriteLine("Error in OnStop: " + ex.Message);
            try
            {
              HistoryEntry.Insert("", "", "OnStop", "Error", ex.Message, "", "");
            }
            catch (Exception) { }
          }
          LogFile.WriteLine("BraneZaConnector service stopped.");
        }
      }
      else
      {
        LogFile.WriteLine("Warning: BraneZa Connector not running as service. OnStop event ignored.");
      }
    }

    /// <summary>
    /// Reuses OnStop so that a system shutdown gets the same timer stop, history entry and database
    /// close as a normal stop.
    /// </summary>
    protected override void OnShutdown()
    {
      LogFile.WriteLine("Shutdown detected.");

      OnStop();

      base.OnShutdown();
    }
    
    public bool SetupService()
    {
      // The three flags are reset first so the method can run on a fresh instance from either
      // OnStart or the -run path. Any exception is logged and returns false.
      stop = false;
      busy = false;
      initialized = false;
      try
      {

        if (!File.Exists(iniFilename))
        {
          LogFile.WriteLine("Error: Configuration file not found. Please run ValraRel.exe.");
        }
        else
        {
          if (BraneZaSettings.Instance.ReadFile(iniFilename))
          {

            BraneZaApiController.ServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
            BraneZaDbController.Instance.EnsureConnection(true);

            io = new ImportExportController();
            LogFile.WriteLine("BraneZaConnector service initialized.");
            initialized = true;
          }
          else
          {
            LogFile.WriteLine("Error: Could not read configuration file " + iniFilename + ". Please run ValraRel.exe.");
            initialized = false;
          }
        }

      }
      catch(Exception ex)
      {
        LogFile.WriteLine("Error: Exception setting up service: " + ex.Message);
      }

      return initialized;
    }

    /// <summary>
    /// The database check and the API check are independent: a failure or exception in either sets
    /// the result to false, but the second check still runs, so both problems are logged. Only
    /// OnStart passes true to log success.
    /// </summary>
    public async Task<bool> TestConnectionsAsync(bool logStatusOnSuccess = false)
    {
      bool retVal = true;

      // EVE
      try
      {
        if(BraneZaDbController.Instance.EnsureConnection(true))
        {
          if(logStatusOnSuccess)
          {
            LogFile.WriteLine("Connection to EVE at " + BraneZaSettings.Instance.EveDataSourceName + " established.");
          }
        }
        else
        {
          LogFile.WriteLine("Error: Failed to establish connection to EVE at " + BraneZaSettings.Instance.EveDataSourceName + ".");
          retVal = false;
        }
      }
      catch(Exception ex)
      {
        LogFile.WriteLine("Error: Failed to establish connection to EVE at " + BraneZaSettings.Instance.EveDataSourceName + ": " + ex.Message);
        retVal = false;
      }

      // BraneZa
      try
      {
        organisation = await BraneZaApiController.Instance.GetOrganisationAsync(BraneZaSettings.Instance.BraneZaServerApiKey);
        if(organisation != null)
        {
          if (logStatusOnSuccess)
          {
            LogFile.WriteLine("Connection to BraneZa at " + BraneZaSettings.Instance.BraneZaServerAddress + " for " + organisation.name + " established.");
          }
        }
        else
        {
          LogFile.WriteLine("Error: Failed to establish connection to BraneZa at " + BraneZaSettings.Instance.BraneZaServerAddress + ".");
          retVal = false;
        }
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error: Failed to establish connection to BraneZa at " + BraneZaSettings.Instance.BraneZaServerAddress + ": " + ex.Message);
        retVal = false;
      }

      return retVal;
    }

    /// <summary>
    /// Both bounds are inclusive; with From 7 and Until 18, hour 18 (18:00–18:59) is active and
    /// hour 19 is not. When LimitHours is off the result is always true. A false result is logged
    /// only in Debug mode.
    /// </summary>
    private bool IsWithinActiveHours()
    {
      var result = true;

      var hour = DateTime.Now.Hour;

      if (BraneZaSettings.Instance.LimitHours)
      {
        // Outside active hours
        if (hour < BraneZaSettings.Instance.LimitHoursFrom || hour > BraneZaSettings.Instance.LimitHoursUntil)
        {
          result = false;
        }
      }

      if(!result && BraneZaSettings.Instance.Debug)
      {
        try
        {
          var msg = string.Format("Current hours {0} is outside active hours ({1} to {2}).", hour, BraneZaSettings.Instance.LimitHoursFrom, BraneZaSettings.Instance.LimitHoursUntil);
          LogFile.WriteLine("Debug: " + msg);
          HistoryEntry.Insert("", "", "OnTimer", "Debug", msg, "", "");
        }
        catch (Exception)
        {
        }        
      }

      return result;
    }

    /// <summary>
    /// Runs on a thread-pool thread for each timer tick. A failed database check at the top is only
    /// logged; the connection test further down decides whether the sync runs.
    /// </summary>
    private void OnTimer(object sender, ElapsedEventArgs e)
    {
      var success = false;

      try
      {
        if (!BraneZaDbController.Instance.EnsureConnection(true))
        {
          LogFile.WriteLine("No connection to BraneZa event database.");
        }
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error in OnTimer: Could not connect to BraneZa event database: " + ex.Message);
        try
        {
          HistoryEntry.Insert("", "", "OnTimer", "Error", "Could not connect to BraneZa event database: " + ex.Message, "", "");
        }
        catch (Exception) { }
      }

      // If already busy or service stopped, skip this one - the next interval will pick it up if it hasn't alread completed.
      if (!busy && !stop)
      {
        try
        {
          busy = true;

          // Check hours
          try
          {
            // Returning from inside the try still runs the finally, so busy is cleared for the
            // next tick.
            if (!IsWithinActiveHours())
            {
              return;
            }
          }
          catch (Exception ex)
          {
            LogFile.WriteLine("Error in OnTimer: " + ex.Message);
            try
            {
              HistoryEntry.Insert("", "", "OnTimer", "Error", ex.Message, "", "");
            }
            catch (Exception) { }
          }

          // Check connections
          try
          {
            // Result blocks this timer thread until both checks finish, and busy stays true the
            // whole time.
            success = TestConnectionsAsync().Result;
            if (!success && BraneZaSettings.Instance.Debug)
            {
              HistoryEntry.Insert("", "", "OnTimer", "Warning", "No connection - import/export skipped.", "", "");
              LogFile.WriteLine("No connection - import/export skipped.");
            }
          }
          catch (Exception ex)
          {
            LogFile.WriteLine("Error in OnTimer: Could not test connection: " + ex.Message);
            try
            {
              HistoryEntry.Insert("", "", "OnTimer", "Error", "Could not test connection: " + ex.Message, "", "");
            }
            catch (Exception) { }
          }

          // Both returns below pass through the finally, so busy is reset whether the sync
          // succeeds or throws.
          if (success)
          {
            // Import from BraneZa, export to BraneZa
            try
            {
              RunImportExport();
              return;
            }
            catch (Exception ex)
            {
              LogFile.WriteLine("Error in OnTimer (RunImportExport): " + ex.Message);
              try
              {
                HistoryEntry.Insert("", "", "OnTimer", "Error", "RunImportExport: " + ex.Message, "", "");
              }
              catch (Exception) { }
              return;
            }
          }

        }
        finally
        {
          busy = false;
        }
      }
    }

    /// <summary>
    /// Forwards to io, which exists only after SetupService has succeeded.
    /// </summary>
    public async Task<bool> UploadSettings()
    {
      return await io.UploadSettings();
    }

    /// <summary>
    /// Customer import and inspection export are separate stages: a failure in the first is logged
    /// and the second still runs. A failed database connection at the start is only logged. Wait()
    /// blocks, so the method returns only after both tasks end, and their exceptions arrive wrapped
    /// in AggregateException.
    /// </summary>
    public void RunImportExport()
    {
      try
      {
        BraneZaDbController.Instance.EnsureConnection(true);
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error connecting to BraneZa event database : " + ex.Message);
        try
        {
          HistoryEntry.Insert("", "", "RunImportExport", "Error", "Error connecting to BraneZa event database : " + ex.Message, "", "");
        }
        catch (Exception) { }
      }
    
      // Read before the null is written below, so the import gets the previous sync time rather
      // than null.
      string timestampLastCustomerSync = BraneZaDbController.Instance.GetTimestampLastCustomerSync();

      #region Customer import
      // Run customer import
      try
      {
        // Mark as busy at a finer level of granularity so that other types can run if this method gets stuck
        BraneZaDbController.Instance.SetTimestampLastCustomerSync(null);
        io.RunImport(timestampLastCustomerSync).Wait();
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error in RunImportExport (Customers): " + ex.Message);
        try
        {
          HistoryEntry.Insert("", "", "RunImportExport", "Error", "Error importing customers: " + ex.Message, "", "");
        }
        catch (Exception) { }
      }
      #endregion

      // Read as UTC before it is cleared below, so the export gets the previous inspection sync
      // time.
      string timestampLastInspectionSync = BraneZaDbController.Instance.GetTimestampLastInspectionSyncAsUtc();

      #region Inspection export
      try
      {
        // Mark as busy at a finer level of granularity so that other types can run if this method gets stuck
        BraneZaDbController.Instance.SetTimestampLastInspectionSync(null);
        io.RunExport(timestampLastInspectionSync).Wait();
      }
      catch (Exception ex)
      {
        LogFile.WriteLine("Error in RunImportExport (Inspections): " + ex.Message);
        try
        {
          HistoryEntry.Insert("", "", "RunImportExport", "Error", "Error exporting inspections: " + ex.Message, "", "");
        }
        catch (Exception) { }
      }
      #endregion
    }
  }
}
