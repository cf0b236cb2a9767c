/*
 * Runs the scheduler as a Windows service when the service manager starts the process, and
 * otherwise acts as a console tool. In console mode it clears the log and deletes braneza.db. It
 * then installs or uninstalls the service through this assembly's installers, runs one
 * import/export pass, or prints usage when no argument is given.
 */
using System;
using System.ServiceProcess;
using System.Reflection;
using System.IO;
using BrisaTra;
using System.Security.Principal;
using System.Configuration.Install;

namespace BraneZaConnectorService
{
  static class Program
  {
    /// <summary>
    /// Checks whether the current Windows identity is in the built-in Administrators role. Main's
    /// error path uses it to add an elevation hint for the install commands.
    /// </summary>
    public static bool IsAdministrator()
    {
      using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
      {
        WindowsPrincipal principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
      }
    }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main(string[] args)
    {
      try
      {
        // UserInteractive is false when the service control manager starts the process, so this
        // branch hands control to ServiceBase.Run, which blocks until the service stops.
        if (!Environment.UserInteractive)
        {
          // Running in service mode
          ServiceBase[] ServicesToRun;
          ServicesToRun = new ServiceBase[]
          {
                new Scheduler()
          };
          ServiceBase.Run(ServicesToRun);
        }
        else
        {
          LogFile.Clear();
          // Running in interactive mode

          // Delete client database to ensure clean operation
          System.IO.File.Delete("braneza.db");


          // An argument other than the three switches matches no case, so the program ends without
          // output.
          if (args.Length > 0)
          {
            switch (args[0])
            {
              case "-install":
                string[] switches = null;
                // The AssemblyInstaller over this executable runs the installer classes marked
                // RunInstaller(true). Install is followed by Commit to finish the installation.
                AssemblyInstaller inst1 = new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, switches);
                inst1.UseNewContext = true;  // No reason to preserve anything in this process
                inst1.Install(null);  // no saved information needed
                inst1.Commit(null);
                LogFile.WriteLine("Installed.");
                break;
              case "-uninstall":
                string[] switches2 = null;
                // Uninstall has no separate commit step, unlike the install path.
                AssemblyInstaller inst = new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, switches2);
                inst.UseNewContext = true;  // No reason to preserve anything in this process
                inst.Uninstall(null);
                LogFile.WriteLine("Uninstalled.");
                break;
              case "-run":
                LogFile.WriteLine("BraneZaConnector service version " + Assembly.GetExecutingAssembly().GetName().Version);
                // The scheduler is used here as a plain object, with no timer and no OnStart.
                // SetupService loads the settings and creates the controller, then one
                // import/export pass runs synchronously.
                Scheduler scheduler = new Scheduler();
                scheduler.SetupService();
                scheduler.RunImportExport();
                break;
            }
          }
          else
          {
            LogFile.WriteLine("BraneZaConnector service version " + Assembly.GetExecutingAssembly().GetName().Version);
            LogFile.WriteLine("");
            LogFile.WriteLine("BraneZaConnectorService.exe [-install] [-uninstall] [-run]");
            LogFile.WriteLine("-install    Install the program as a windows service.");
            LogFile.WriteLine("-uninstall  Uninstall the service.");
            LogFile.WriteLine("-run        Run the Import/Export routine once.");
            LogFile.WriteLine("");

          }
        }
      }
      catch (Exception ex)
      {
        // Logging itself can throw, so a nested catch falls back to CrashHelper with the original
        // exception.
        try
        {
          LogFile.WriteLine(ex);
          // Contains("install") matches both -install and -uninstall.
          if (!IsAdministrator() && args.Length > 0 && args[0].Contains("install"))
          {
            LogFile.WriteLine("Please run this program as Administrator.");
          }
        }
        catch (Exception)
        {
          CrashHelper.Write(ex);
        }
      }

    }
  }
}
