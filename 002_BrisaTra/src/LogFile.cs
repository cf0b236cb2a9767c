using System;
using System.IO;

namespace BrisaTra
{
    /// <summary>
    /// Writes time-stamped lines to the console and appends them to the service log, named
    /// BraneZaServiceExe + ".log" beside the program, which the app's 'Open Log File' opens.
    /// </summary>
    public static class LogFile
    {
        private static readonly object sync = new object();

        private static string Filename
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BraneZaSettings.Instance.BraneZaServiceExe + ".log"); }
        }

        public static void WriteLine(string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, message);
            lock (sync)
            {
                Console.WriteLine(line);
                File.AppendAllText(Filename, line + Environment.NewLine);
            }
        }

        public static void WriteLine(Exception ex)
        {
            WriteLine(ex.ToString());
        }

        public static void WriteLine(string message, Exception ex)
        {
            WriteLine(message + ex.Message);
        }

        /// <summary>
        /// Empties the log.
        /// </summary>
        public static void Clear()
        {
            lock (sync)
            {
                File.WriteAllText(Filename, string.Empty);
            }
        }
    }
}
