/*
 * Runs the WPF application from its own STA entry point and writes any exception that escapes
 * startup or the message loop to a crash file.
 */
using System;
using System.IO;
using System.Windows;

namespace ValraRel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            try
            {
                App application = new App();
                application.InitializeComponent();
                application.Run();
            }
            catch (Exception ex)
            {
                // Overwrites any earlier crash file, so only the latest failure is kept.
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                    , "ValraRel" + "_CrashInfo.txt"), ex.ToString());
            }
        }
    }
}
