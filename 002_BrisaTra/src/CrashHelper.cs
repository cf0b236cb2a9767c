/*
 * Saves an exception's full text to a crash file next to the running assembly. If that fails, it
 * writes to the user's application data folder, and it never throws.
 */
using System;
using System.IO;
using System.Reflection;

namespace BrisaTra
{
    public class CrashHelper
    {
        public static void Write(Exception ex)
        {
            try
            {
                // Example: an assembly at C:\app\BrisaTra.exe gives
                // C:\app\BrisaTra.exe_CrashInfo.txt, and each call overwrites the earlier report.
                var crashInfoPath = Assembly.GetExecutingAssembly().Location + "_CrashInfo.txt";
                try
                {
                    File.WriteAllText(crashInfoPath, ex.ToString());
                }
                catch (Exception)
                {
                    // Only the file name is kept, so the report goes directly into
                    // ApplicationData.
                    crashInfoPath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Path.GetFileName(Assembly.GetExecutingAssembly().Location) + "_CrashInfo.txt");
                    File.WriteAllText(crashInfoPath, ex.ToString());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
