/*
 * Runs the main window of a desktop tool that manages a companion Windows service and shows a sync
 * history list. On load, the window prepares the settings file, database, API address and wizard,
 * signs the user in, fetches the organisation name and opens the setup wizard if settings are
 * missing or fail verification. A five-second dispatcher timer then polls the service state,
 * updates the buttons and appends new history rows. Menu and button handlers install, start, stop
 * and remove the service through the service controller, rewrite or restore the settings file, and
 * start customer or inspection syncs. ServiceRunning and ServiceInstalled are set only by
 * UpdateServiceStatus, and the handlers read them to decide what to do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BrisaTra;

namespace ValraRel;

public partial class MainWindow
{
  private static string iniDebugFilename    = "braneza.debug.ini";
  /// <summary>
  /// Holds a snapshot of the settings file taken at startup, which the Revert menu copies back over
  /// the live settings.
  /// </summary>
  private static string iniRevertFilename   = "braneza.restore.ini";
  /// <summary>
  /// Template that SetupIniFile and the Reset menu copy over the live settings file.
  /// </summary>
  private static string iniDefaultsFilename = "braneza.defaults.ini";

  /// <summary>
  /// Relative path that MenuItem_Help_Click joins to the application base directory before opening
  /// it.
  /// </summary>
  private static string helpFilename = @"Assets\BraneZaConnectorManual.pdf";

  /// <summary>
  /// Both flags are written only by UpdateServiceStatus on each timer tick, so between ticks they
  /// can be up to five seconds behind the real service state.
  /// </summary>
  public bool ServiceRunning;
  public bool ServiceInstalled;

  /// <summary>
  /// Backing list for listViewHistory. New rows are inserted at its front, and because List does
  /// not raise change events, the view is refreshed by hand after each insert.
  /// </summary>
  private List<HistoryEntry>        HistoryEntries;
  /// <summary>
  /// SetupHistory overwrites this during load before the timer starts, so in the normal path the
  /// timer never sees this initial value.
  /// </summary>
  private double                    LastHistoryGetTimestamp     = DateTimeHelper.MilliSecondsSinceBeforeNow(6);
  private Organisation              organisation;
  private DispatcherTimer           timer1;
  /// <summary>
  /// Cleared on the first tick; nothing else in this class reads it afterwards.
  /// </summary>
  private bool                      timerFirstRun               = true;

  public
  MainWindow()
  {
    try
    {
      InitializeComponent();

      // The overlay stays over a hidden main grid until OnWindowLoaded finishes sign-in and setup
      // and calls HideOverlay.
      overlay.Visibility = Visibility.Visible;
      gridMain.Visibility = Visibility.Hidden;

      // A null version appends only the separating space.
      Title += " " + Assembly.GetExecutingAssembly().GetName().Version?.ToString();
    }
    catch (Exception ex)
    {
      // Failures during construction are logged and written by the crash helper instead of being
      // shown, because the window may not be usable yet.
      LogFile.WriteLine(ex);
      CrashHelper.Write(ex);
    }
  }

  /// <summary>
  /// The setup order matters. The settings file must be read before the API address, database and
  /// controller are prepared from it, and sign-in must succeed before the organisation is fetched
  /// with the stored API key. If the user cancels sign-in, the application shuts down instead of
  /// showing the main window.
  /// </summary>
  private async void
  OnWindowLoaded(object sender,
                 RoutedEventArgs e)
  {
    try
    {
      SetupIniFile();
      SetupDatabase();
      SetupApi();
      SetupWizard();
      SetupAppController();

      // A remembered API key skips the dialog. ShowSignInDialog is evaluated only when SignedIn is
      // false.
      if (SignedIn() || ShowSignInDialog())
      {
        TestAdministrator();
        organisation = await GetOrganisationAsync();

        // GetOrganisationAsync has already shown an error when it returns null, so a failed lookup
        // only leaves the title without the organisation name.
        if (organisation != null && !string.IsNullOrEmpty(organisation.name))
        {
          Title += " for " + organisation.name;
        }

        // The wizard opens when settings were never configured or when verification reports at
        // least one problem.
        if (!BraneZaSettings.Instance.IsConfigured || AppController.Instance.VerifyIniSettings(false).Count > 0)
        {
          ShowWizard();
        }

        // The history list is built before the timer starts, so the first tick's RefreshHistory
        // finds HistoryEntries set and only appends.
        SetupHistory();
        StartTimer();
        HideOverlay();
      }
      else
      {
        Application.Current.Shutdown();
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  SetupAppController()
  {
    // The controller gets a reference to this window before Initialize runs.
    AppController.Instance.MainWindow = this;
    AppController.Instance.Initialize();
  }

  private static void
  SetupWizard()
  {
    // Both counts match the six steps that ShowWizard can create.
    WizardWindowBase.WindowNumbersTotal = 6;
    WizardWindowBase.WindowNumbersMax = 6;
  }

  public void
  ShowOverlay()
  {
    overlay.Visibility = Visibility.Visible;
    // Unlike the constructor, this leaves the main grid visible behind the overlay.
    gridMain.Visibility = Visibility.Visible;
  }

  public void
  HideOverlay()
  {
    overlay.Visibility = Visibility.Hidden;
    gridMain.Visibility = Visibility.Visible;
  }

  /// <summary>
  /// Returns null both when the API returns nothing and when the call throws. Both cases show the
  /// same error text first, so callers only need to check for null.
  /// </summary>
  private async Task<Organisation?>
  GetOrganisationAsync()
  {
    Organisation? inspectionStation = null;

    try
    {
      inspectionStation = await BraneZaApiController.Instance.GetOrganisationAsync(BraneZaSettings.Instance.BraneZaServerApiKey);

      if (inspectionStation == null)
      {
        ShowError("Error retrieving test station information from BraneZa.");
      }
    }
    catch (Exception ex)
    {
      ShowError("Error retrieving test station information from BraneZa.", ex);
    }

    return inspectionStation;
  }

  public static MessageBoxResult
  ShowError(string message, Exception ex)
  {
    // The exception text goes after a blank line, and the single-string overload then adds the
    // "Error. " prefix.
    return ShowError(message + "\n\n" + ex.Message);
  }

  public static MessageBoxResult
  ShowError(Exception ex)
  {
    return ShowError(ex.Message);
  }

  public static MessageBoxResult
  ShowError(string message,
            string title = "Error")
  {
    // Every error dialog goes through this overload, so the "Error. " prefix appears on all of
    // them.
    return MessageBox.Show("Error. " + message, title, MessageBoxButton.OK, MessageBoxImage.Error);
  }

  public static MessageBoxResult
  ShowInformation(string message,
                  string title = "Information")
  {
    return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
  }

  public static MessageBoxResult
  ShowWarning(string message,
              string title = "Warning")
  {
    return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
  }

  public static MessageBoxResult
  ShowQuestion(string message,
               string title = "Please Confirm")
  {
    // The only helper with Yes and No buttons, so callers compare its result with
    // MessageBoxResult.Yes.
    return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
  }

  private static void
  SetupApi()
  {
    // An empty configured address leaves the API controller's current address unchanged.
    if (!string.IsNullOrEmpty(BraneZaSettings.Instance.BraneZaServerAddress))
    {
      if (BraneZaApiController.ServerAddress != BraneZaSettings.Instance.BraneZaServerAddress)
      {
        BraneZaApiController.ServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
      }
    }
  }

  private static void
  SetupIniFile()
  {
    try
    {
      // File.Copy below does not overwrite, so a leftover snapshot from a previous run must be
      // removed first or the copy would throw.
      if (File.Exists(iniRevertFilename))
      {
        File.Delete(iniRevertFilename);
      }

      // On first run the live settings file is created from the defaults template, and the local
      // system account is given full access to it.
      if (!File.Exists(BraneZaSettings.Instance.GetFilename()))
      {
        File.Copy(iniDefaultsFilename, BraneZaSettings.Instance.GetFilename());
        AccessPermissions.SetFileFullAccessPermission(BraneZaSettings.Instance.GetFilename(), AccessPermissions.GetLocalSystemUserName());
      }

      // The snapshot is taken before ReadFile, so Revert restores the file as it was when this
      // session started.
      File.Copy(BraneZaSettings.Instance.GetFilename(), iniRevertFilename);
      Console.Write("Using ");
      Console.WriteLine(BraneZaSettings.Instance.GetFilename());

      // When reading fails, the API address is left as it was, and the settings keep whatever
      // values they already held.
      if (!BraneZaSettings.Instance.ReadFile())
      {
        Console.WriteLine("Error reading config. Using default settings.");
      }
      else
      {
        BraneZaApiController.ServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private bool
  SignedIn()
  {
    // Both conditions are required: a stored key without "remember me" still forces the sign-in
    // dialog.
    return BraneZaSettings.Instance.BraneZaServerRememberMe &&
           !string.IsNullOrEmpty(BraneZaSettings.Instance.BraneZaServerApiKey);
  }

  /// <summary>
  /// Steps 1 to 6 map to one wizard window each. Step 3 picks the cloud or local setup window from
  /// useEveCloud, and any other number shows nothing. ShowDialog blocks until that wizard window
  /// closes.
  /// </summary>
  public void
  ShowWizard(int number = 1,
             bool useEve = true,
             bool useEveCloud = false)
  {
    try
    {
      WizardWindowBase? dialog = null;

      switch (number)
      {
        case 1:
          dialog = new WizardUseEve();
          break;

        case 2:
          dialog = new WizardUseEveCloud();
          break;

        case 3:
          if (useEveCloud)
            dialog = new WizardSetupEveCloud();
          else
            dialog = new WizardSetupEveLocal();
          break;

        case 4:
          dialog = new WizardSetupEveIds();
          break;

        case 5:
          dialog = new WizardSetupImportExport();
          break;

        case 6:
          dialog = new WizardSetupPrinting();
          break;

        default:
          break;
      }

      if (dialog != null)
      {
        dialog.Visibility = Visibility.Visible;
        // The window is told its step number so it can relate to WizardWindowBase's totals set in
        // SetupWizard.
        dialog.WindowNumber = number;
        dialog.ShowDialog();
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private bool
  ShowSignInDialog()
  {
    bool ret = false;

    try
    {
      // The overlay covers the main window while the modal sign-in dialog is open; callers hide it
      // again after a successful sign-in.
      ShowOverlay();

      SigninDialog signinDialog = new SigninDialog();
      signinDialog.Visibility = Visibility.Visible;
      // ShowDialog returns a nullable bool, and comparing with true turns both null and false into
      // a failed sign-in.
      ret = true == signinDialog.ShowDialog();
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    return ret;
  }

  private void
  StartTimer()
  {
    // DispatcherTimer raises Tick on the UI thread, which lets OnTimer update labels, buttons and
    // the list directly.
    timer1 = new DispatcherTimer();
    timer1.Tick += OnTimer;
    timer1.Interval = new TimeSpan(0, 0, 5);
    timer1.Start();
  }

  private void
  OnTimer(object? sender = null,
          EventArgs? e = null)
  {
    try
    {
      if (timerFirstRun)
      {
        timerFirstRun = false;
      }

      UpdateServiceStatus();
      UpdateButtonStatus();
      // Each tick fetches the rows since the previous fetch. RefreshHistory moves
      // LastHistoryGetTimestamp forward before querying, so the next tick starts from this fetch
      // time.
      RefreshHistory(LastHistoryGetTimestamp);
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  SetupDatabase()
  {
    try
    {
      // The database file is created only when it is missing, and everyone is then given full
      // access to it.
      if (!BraneZaDbController.Instance.FileExists())
      {
        BraneZaDbController.Instance.Create();
        AccessPermissions.SetFileFullAccessPermissionsForEveryone(BraneZaDbController.Instance.GetFilename());
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  Button_ServiceStartStop_Click(object sender,
                                RoutedEventArgs e)
  {
    // Both buttons stay disabled after this handler returns. The next timer tick enables them
    // again through UpdateServiceStatus and UpdateButtonStatus, based on the new service state.
    buttonServiceStartStop.IsEnabled = false;
    buttonServiceInstallUninstall.IsEnabled = false;

    try
    {
      if (ServiceInstalled)
      {
        using (new WaitCursor())
        {
          if (ServiceRunning)
          {
            StopService();
          }
          else
          {
            // Current settings are written to the file before the service starts, so it starts
            // with what is shown in the window.
            AppController.Instance.WriteIniSettings();
            StartService();
          }
        }
      }
      else
      {
        ShowInformation("Service not installed.");
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  Button_ServiceInstallUninstall_Click(object sender,
                                       RoutedEventArgs e)
  {
    // DisableControl disables the given buttons for the length of the using block.
    using (new DisableControl(buttonServiceStartStop, buttonServiceInstallUninstall))
    {
      try
      {
        // Install and uninstall are refused while the service runs; UpdateButtonStatus also
        // disables this button in that state.
        if (!ServiceRunning)
        {
          using (new WaitCursor())
          {
            if (ServiceInstalled)
            {
              UninstallService();
            }
            else
            {
              InstallService();
            }
          }
        }
        else
        {
          ShowInformation("Service is running.");
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }
  }

  private void
  Button_OpenServiceLog_Click(object sender,
                              RoutedEventArgs e)
  {
    buttonOpenServiceLogFile.IsEnabled = false;

    // The service log path is the configured service executable path with ".log" appended;
    // UpdateButtonStatus uses the same rule.
    string serviceLogFile = BraneZaSettings.Instance.BraneZaServiceExe + ".log";

    if (File.Exists(serviceLogFile))
    {
      using (new WaitCursor())
      {
        System.Diagnostics.Process.Start(serviceLogFile);
      }
    }
    else
    {
      ShowInformation("The file doesn't exist.");
    }

    buttonOpenServiceLogFile.IsEnabled = true;
  }

  private void
  InstallService()
  {
    try
    {
      // Changing the service needs elevation. TestAdministrator has already shown a warning when
      // it returns false.
      if (!TestAdministrator())
      {
        return;
      }

      string[]                         args      = null;
      // AssemblyInstaller runs the installers inside the service executable. UseNewContext gives
      // it a fresh install context, and Commit finishes the install after Install.
      System.Configuration.Install.AssemblyInstaller asInstaller = new(BraneZaSettings.Instance.BraneZaServiceExe, args);
      asInstaller.UseNewContext = true;
      asInstaller.Install(null);
      asInstaller.Commit(null);

      MessageBox.Show("Service installed.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  UninstallService()
  {
    try
    {
      if (!TestAdministrator())
      {
        return;
      }

      string[]                         args      = null;
      System.Configuration.Install.AssemblyInstaller asInstaller =
        new(BraneZaSettings.Instance.BraneZaServiceExe, args);
      asInstaller.UseNewContext = true;
      // Uninstall runs on its own, with no Commit step.
      asInstaller.Uninstall(null);

      MessageBox.Show("Service uninstalled.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  StartService()
  {
    try
    {
      if (!TestAdministrator())
      {
        return;
      }

      System.ServiceProcess.ServiceController sc = new(BraneZaSettings.Instance.BraneZaServiceName);

      // The service is started only from Stopped, so a Paused service is left as it is. The method
      // does not wait; the label shows "Starting" until the next tick reads the real state.
      if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
      {
        sc.Start();
        labelServiceStatus.Content = "Starting";
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  StopService()
  {
    // The admin check comes before the try here, so the warning is shown whether or not the
    // service controller can be reached.
    if (!TestAdministrator())
    {
      return;
    }

    try
    {
      using (new WaitCursor())
      {
        System.ServiceProcess.ServiceController sc = new(BraneZaSettings.Instance.BraneZaServiceName);

        if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
        {
          sc.Stop();
          labelServiceStatus.Content = "Stopping";
          // Waits up to 30 seconds for Stopped. A timeout throws, and the catch below reports it.
          // This wait is what lets a restart's StartService find the service Stopped.
          sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
        }
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  UpdateServiceStatus()
  {
    try
    {
      // Reset first so that only the Running case sets the flag; every other state, and a failure,
      // counts as not running.
      ServiceRunning = false;
      using System.ServiceProcess.ServiceController sc = new(BraneZaSettings.Instance.BraneZaServiceName);

      // Reading Status for a service name that is not registered throws, which the catch below
      // treats as "not installed".
      switch (sc.Status)
      {
        case System.ServiceProcess.ServiceControllerStatus.Running:
          labelServiceStatus.Content = "Running";
          buttonServiceStartStop.Content = "Stop Service";
          buttonServiceStartStop.IsEnabled = true;
          ServiceRunning = true;
          break;

        case System.ServiceProcess.ServiceControllerStatus.Stopped:
          labelServiceStatus.Content = "Stopped";
          buttonServiceStartStop.Content = "Start Service";
          buttonServiceStartStop.IsEnabled = true;

          break;

        // Paused is offered a Start button, but StartService acts only on Stopped, so clicking it
        // does not start a paused service.
        case System.ServiceProcess.ServiceControllerStatus.Paused:
          labelServiceStatus.Content = "Paused";
          buttonServiceStartStop.Content = "Start Service";
          buttonServiceStartStop.IsEnabled = true;
          break;

        case System.ServiceProcess.ServiceControllerStatus.StopPending:
          labelServiceStatus.Content = "Stopping";
          buttonServiceStartStop.IsEnabled = false;
          break;

        case System.ServiceProcess.ServiceControllerStatus.StartPending:
          labelServiceStatus.Content = "Starting";
          buttonServiceStartStop.IsEnabled = false;
          break;

        default:
          labelServiceStatus.Content = "Status Changing";
          buttonServiceStartStop.IsEnabled = false;
          break;
      }

      // Reached only when reading Status did not throw, so any readable state counts as installed.
      ServiceInstalled = true;
    }
    catch (Exception)
    {
      ServiceInstalled = false;
      labelServiceStatus.Content = "Not installed";
      buttonServiceStartStop.Content = "Start Service";
      buttonServiceStartStop.IsEnabled = false;
    }
  }

  private void
  UpdateButtonStatus()
  {
    buttonServiceInstallUninstall.Content = ServiceInstalled ? "Uninstall Service" : "Install Service";
    // Install or uninstall is available only while the service is not running, which matches the
    // check in Button_ServiceInstallUninstall_Click.
    buttonServiceInstallUninstall.IsEnabled = !ServiceRunning;

    try
    {
      string serviceLogFile = BraneZaSettings.Instance.BraneZaServiceExe + ".log";
      buttonOpenServiceLogFile.IsEnabled = File.Exists(serviceLogFile);
    }
    catch (Exception)
    {
      buttonOpenServiceLogFile.IsEnabled = false;
    }
  }

  /// <summary>
  /// Replaces the list with a new empty one, resets the fetch time to now, and loads up to the
  /// configured display limit of rows since timestamp. The default of 0 is passed straight to
  /// GetAllSince.
  /// </summary>
  private void
  SetupHistory(double timestamp = 0)
  {
    try
    {
      BraneZaDbController.Instance.EnsureConnection();

      HistoryEntries                     = [];
      // The view is bound to the new list object, so later InsertRange calls and Items.Refresh
      // show up in it.
      listViewHistory.ItemsSource        = HistoryEntries;
      LastHistoryGetTimestamp            = DateTimeHelper.MilliSecondsSinceCentury;
      RefreshHistory(timestamp,
                     BraneZaSettings.Instance.HistoryMaxDisplayRowCount);
    }
    catch (Exception ex)
    {
      ShowError("Error setting up Sync History list", ex);
    }
  }

  private void
  RefreshHistory(double timestamp = 0,
                 int    limit = 0)
  {
    try
    {
      // If the list or its binding is missing, the call is passed to SetupHistory. That method
      // sets both before it calls back here, so this branch cannot repeat.
      if ((HistoryEntries == null) || (listViewHistory.ItemsSource == null))
      {
        SetupHistory(timestamp);
        return;
      }

      BraneZaDbController.Instance.EnsureConnection();
      // The new fetch time is recorded before the query runs. Example: a tick at time T asks for
      // rows since the previous fetch at T0 and stores T, and the next tick asks for rows since T.
      LastHistoryGetTimestamp = DateTimeHelper.MilliSecondsSinceCentury;
      // New rows go in at index 0, ahead of those already shown.
      HistoryEntries.InsertRange(0, HistoryEntry.GetAllSince(timestamp, limit));
      listViewHistory.Items.Refresh();
    }
    catch (Exception ex)
    {
      ShowError("Error updating Sync History list", ex);
    }
  }

  /// <summary>
  /// Combines the role check with a user warning and returns true only when the process token is in
  /// the built-in Administrators role.
  /// </summary>
  private bool
  TestAdministrator()
  {
    bool admin = IsAdministrator();

    if (!admin)
    {
      MessageBox.Show("Please run this program as Administrator in order to control the service FenmezaEveService.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

      return false;
    }

    return admin;
  }

  public bool 
  IsAdministrator()
  {
    // Under UAC, a process that was not elevated is not counted as in the Administrators role, so
    // this returns false even for an admin account.
    using (System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent())
    {
      System.Security.Principal.WindowsPrincipal principal = new(identity);
      return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
    }
  }

  private void
  ListViewItem_MouseDoubleClick(object sender,
                                System.Windows.Input.MouseButtonEventArgs? e)
  {
    try
    {
      if (e != null)
      {
        // The sender is the ListViewItem whose Content is the bound HistoryEntry; anything else
        // becomes null and is skipped.
        HistoryEntry? historyEntry = ((System.Windows.Controls.ListViewItem)sender).Content as HistoryEntry;

        if ((historyEntry != null) && !string.IsNullOrEmpty(historyEntry.Filepath))
        {
          // The stored path is trimmed before it is checked, so surrounding whitespace does not
          // cause a miss.
          string filepath = historyEntry.Filepath.Trim();

          if (File.Exists(filepath))
          {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filepath));
          }
        }

        // Marking the event handled keeps the double-click from being handled further up the tree.
        e.Handled = true;
      }
    }
    catch (Exception)
    {
      // ignored
    }
  }

  private void
  MenuItem_About_Click(object sender,
                       RoutedEventArgs e)
  {
    try
    {
      AboutDialog.Show();
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_Exit_Click(object sender,
                      RoutedEventArgs e)
  {
    try
    {
      Application.Current.Shutdown();
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_SaveSettings_Click(object sender,
                              RoutedEventArgs e)
  {
    try
    {
      // Verification runs only after the write succeeds. Problems are listed one per line, and a
      // clean result adds a restart prompt when ServiceRunning is true.
      if (AppController.Instance.WriteIniSettings())
      {
        List<string>
          verifyResults = AppController.Instance.VerifyIniSettings(false);

        if (verifyResults.Count > 0)
        {
          string warnings = $"The changes have been saved, but the following settings\nseem incorrect: \n\n - {string.Join("\n - ", verifyResults)}\n\nIt is unlikely that the BraneZa Service will work properly.";

          ShowWarning(warnings);
        }
        else
        {
          string message = "The changes have been saved and the settings look good.";

          if (ServiceRunning)
          {
            message += "\n\nPlease restart the BraneZa service!";
          }

          ShowInformation(message);
        }
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_ResetSettings_Click(object sender,
                               RoutedEventArgs e)
  {
    if (MessageBox.Show("Do you want to reset to the default settings and loose your changes?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
    {
      try
      {
        // The live file is deleted first because File.Copy does not overwrite. The settings are
        // then reread, and AppController reloads its fields, so the window shows the default
        // values before the wizard opens at step 1.
        File.Delete(BraneZaSettings.Instance.GetFilename());
        File.Copy(iniDefaultsFilename, BraneZaSettings.Instance.GetFilename());
        BraneZaSettings.Instance.ReadFile();
        AppController.Instance.ReadIniSettings();
        ShowInformation("Settings have been reset to their defaults.");
        ShowWizard();
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }

  private void
  MenuItem_RevertSettings_Click(object sender,
                                RoutedEventArgs e)
  {
    if (MessageBox.Show("Do you want to revert and loose your changes?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
    {
      try
      {
        File.Delete(BraneZaSettings.Instance.GetFilename());
        // Restores the startup snapshot made by SetupIniFile, then reloads the settings the same
        // way as Reset.
        File.Copy(iniRevertFilename, BraneZaSettings.Instance.GetFilename());
        BraneZaSettings.Instance.ReadFile();
        AppController.Instance.ReadIniSettings();
        ShowInformation("Your changes have been reverted.");
        ShowWizard();
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }

  private void
  MenuItem_Wizard_Click(object sender,
                        RoutedEventArgs e)
  {
    try
    {
      // The overlay covers the main window while the modal wizard is open.
      ShowOverlay();
      ShowWizard();
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_SendReport_Click(object sender,
                            RoutedEventArgs e)
  {
    try
    {
      ShowWarning("Sorry, not implemented.");
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_Updates_Click(object sender,
                         RoutedEventArgs e)
  {
    try
    {
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.braneza.example/updates?app=ValraRel&version=1.7.0.0"));
      e.Handled = true;
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_Privacy_Click(object sender,
                         RoutedEventArgs e)
  {
    try
    {
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.braneza.example/privacy"));
      e.Handled = true;
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_Terms_Click(object sender,
                       RoutedEventArgs e)
  {
    try
    {
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.braneza.example/terms"));
      e.Handled = true;
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }
  }

  private void
  MenuItem_Help_Click(object sender,
                      RoutedEventArgs e)
  {
    try
    {
      // Resolves the manual against the application base directory, so the open does not depend on
      // the current working directory.
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, helpFilename)));
      e.Handled = true;
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_InstallService_Click(object sender,
                                RoutedEventArgs e)
  {
    using (new DisableControl(buttonServiceStartStop, buttonServiceInstallUninstall))
    {
      try
      {
        // Uses the cached flag from the last tick, so an install done outside this window within
        // the last five seconds can still lead to a second attempt.
        if (!ServiceInstalled)
        {
          using (new WaitCursor())
          {
            InstallService();
          }
        }
        else
        {
          ShowWarning("The service is already installed.");
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }

  private void
  MenuItem_UninstallService_Click(object sender,
                                  RoutedEventArgs e)
  {
    using (new DisableControl(buttonServiceStartStop, buttonServiceInstallUninstall))
    {
      try
      {
        if (ServiceInstalled)
        {
          using (new WaitCursor())
          {
            // The service is stopped first because uninstall is not offered while it runs, and
            // StopService waits for Stopped before uninstall begins.
            if (ServiceRunning)
            {
              StopService();
            }

            UninstallService();
          }
        }
        else
        {
          ShowWarning("The service is not installed.");
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }

  private void
  MenuItem_StartService_Click(object sender,
                              RoutedEventArgs e)
  {
    using (new DisableControl(buttonServiceStartStop, buttonServiceInstallUninstall))
    {
      try
      {
        if (ServiceInstalled)
        {
          using (new WaitCursor())
          {
            if (ServiceRunning)
            {
              ShowWarning("The service is already running.");
            }
            else
            {
              // Settings are written before the start, the same as with the Start button.
              AppController.Instance.WriteIniSettings();
              StartService();
              // The confirmation appears even when StartService declined or failed, because that
              // method reports its own errors and does not throw.
              ShowInformation("Service started.");
            }
          }
        }
        else
        {
          ShowWarning("The service is not installed.");
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }

  private void
  MenuItem_StopService_Click(object sender,
                             RoutedEventArgs e)
  {
    using (new DisableControl(buttonServiceStartStop, buttonServiceInstallUninstall))
    {
      try
      {
        if (ServiceInstalled)
        {
          using (new WaitCursor())
          {
            if (!ServiceRunning)
            {
              ShowWarning("The service is already stopped.");
            }
            else
            {
              StopService();
              ShowInformation("Service stopped.");
            }
          }
        }
        else
        {
          ShowWarning("The service is not installed.");
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }

  private void
  MenuItem_RestartService_Click(object sender,
                                RoutedEventArgs e)
  {
    using (new DisableControl(buttonServiceStartStop, buttonServiceInstallUninstall))
    {
      try
      {
        if (ServiceInstalled)
        {
          using (new WaitCursor())
          {
            // Settings are written before the stop. Because StopService waits for Stopped, the
            // following StartService sees Stopped and issues the start.
            AppController.Instance.WriteIniSettings();

            if (ServiceRunning)
            {
              StopService();
            }

            StartService();
            ShowInformation("Service restarted.");
          }
        }
        else
        {
          ShowWarning("The service is not installed.");
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    e.Handled = true;
  }
  private async void
  MenuItem_SyncCustomers_Click(object sender,
                               RoutedEventArgs e)
  {
    try
    {
      // Only the clicked menu item is disabled, and it stays disabled until the import call
      // returns.
      using (new DisableControl((Control)sender))
      {
        if (MessageBoxResult.Yes == ShowQuestion("Would you like to sync all customer data with BraneZa now?"))
        {
          AppController.Instance.WriteIniSettings();
          // An empty value means no previous sync time was read, so a later failure leaves the
          // stored time as the new one.
          string timestampLocal = string.Empty;

          try
          {
            using (new WaitCursor())
            {
              BraneZaDbController.Instance.EnsureConnection();

              // The previous sync time is read before it is overwritten by the parameterless call,
              // so it can be put back if the import fails.
              timestampLocal = BraneZaDbController.Instance.GetTimestampLastCustomerSync();

              BraneZaDbController.Instance.SetTimestampLastCustomerSync();

              // The import is awaited inside the WaitCursor block, so the busy cursor stays until
              // the import returns. A fixed start timestamp asks for all data, not just changes
              // since the last sync.
              await new ImportExportController().RunImport("1900-01-01 00:00:00");

              ShowInformation("The sync process was started successfully.");
            }
          }
          catch (Exception inner)
          {
            // Rolls the stored customer sync time back to the value read earlier, so a failed
            // import does not look like a completed one.
            if (!string.IsNullOrEmpty(timestampLocal))
            {
              BraneZaDbController.Instance.SetTimestampLastCustomerSync(timestampLocal);
            }

            ShowError(inner);
          }
        }
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_SyncInspections_Click(object sender,
                                 RoutedEventArgs e)
  {
    try
    {
      using (new DisableControl((Control)sender))
      {
        if (MessageBoxResult.Yes == ShowQuestion("Would you like to sync all inspections with EVE now?"))
        {
          AppController.Instance.WriteIniSettings();
          string timestampLocal = string.Empty;

          try
          {
            using (new WaitCursor())
            {
              BraneZaDbController.Instance.EnsureConnection();

              // Same save, advance and roll-back scheme as the customer sync, but for inspection
              // sync times.
              timestampLocal = BraneZaDbController.Instance.GetTimestampLastInspectionSync();

              BraneZaDbController.Instance.SetTimestampLastInspectionSync();

              ImportExportController
                controller = new();

              // The export runs on a separate background thread and is waited on there, so the UI
              // is not blocked. Only failures before thread.Start reach the catch below, and the
              // export's progress shows up in the history list.
              Thread thread = new (() =>
                                   {
                                     Thread.CurrentThread.IsBackground = true;
                                     controller.RunExport("1900-01-01 00:00:00").Wait();
                                   });

              thread.Start();

              ShowInformation("The sync process was started successfully.\nYou can follow the progress in the History tab.");
            }
          }
          catch (Exception inner)
          {
            if (!string.IsNullOrEmpty(timestampLocal))
            {
              BraneZaDbController.Instance.SetTimestampLastInspectionSync(timestampLocal);
            }

            ShowError(inner);
          }
        }
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_SyncRefreshHistory_Click(object sender,
                                    RoutedEventArgs e)
  {
    try
    {
      // Rebuilds the list from scratch, not appending since the last fetch.
      SetupHistory();
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_SyncClearHistory_Click(object sender,
                                  RoutedEventArgs e)
  {
    try
    {
      if (MessageBox.Show("Do you really want to delete all previous history entries?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
      {
        BraneZaDbController.Instance.EnsureConnection();
        // The view is pointed at an empty list before the rows are deleted, and SetupHistory then
        // binds a fresh list loaded from the emptied store.
        listViewHistory.ItemsSource = new List<HistoryEntry>();
        HistoryEntry.DeleteAll();
        SetupHistory();
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_TestConnectionEve_Click(object sender,
                                   RoutedEventArgs e)
  {
    try
    {
      using (new WaitCursor())
      {
        // Closing first makes EnsureConnection open a new connection with the current settings, so
        // an open connection from before cannot mask a bad setting.
        EveDbController.Instance.CloseConnection();

        if (EveDbController.Instance.EnsureConnection())
        {
          MessageBox.Show("Success.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        else
        {
          ShowError("Could not connect to EVE database.");
        }
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private async void
  MenuItem_TestConnectionBraneZa_Click(object sender,
                                            RoutedEventArgs e)
  {
    try
    {
      using (new WaitCursor())
      {
        // GetOrganisationAsync already reports failures, so only success is reported here.
        Organisation? inspectionStation = await GetOrganisationAsync();

        if (inspectionStation != null)
        {
          MessageBox.Show("Success.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private async void
  MenuItem_TestPrinting_Click(object sender,
                              RoutedEventArgs e)
  {
    try
    {
      using (new WaitCursor())
      {
        // The WaitCursor is kept across the await until the printer test finishes.
        await AppController.Instance.TestPrinterAsync();
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }

  private void
  MenuItem_SignOut_Click(object sender,
                         RoutedEventArgs e)
  {
    try
    {
      // The API key and password are cleared in both the controller fields and the settings
      // instance, so neither copy can sign in automatically again.
      AppController.Instance.IniBraneZaServerApiKey   = BraneZaSettings.Instance.BraneZaServerApiKey   = string.Empty;
      AppController.Instance.IniBraneZaServerPassword = BraneZaSettings.Instance.BraneZaServerPassword = string.Empty;

      // A successful sign-in writes the new credentials to the settings file; declining shuts the
      // application down, the same as at startup.
      if (ShowSignInDialog())
      {
        HideOverlay();
        AppController.Instance.WriteIniSettings();
      }
      else
      {
        Application.Current.Shutdown();
      }
    }
    catch (Exception ex)
    {
      ShowError(ex);
    }

    e.Handled = true;
  }
}
