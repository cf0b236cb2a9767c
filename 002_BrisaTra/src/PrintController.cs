using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.IO;

namespace BrisaTra
{
	/// <summary>
	/// Routines for printing to the attached printer.
	/// It works by calling an external application to do the printing.
	/// </summary>
	public class PrintController
	{
		/// <summary>
		/// Accessor for singleton instance.
		/// </summary>
		public static PrintController Instance
		{
			get => lazy.Value;
		}


        /// <summary>
        /// Print a PDF file by sending it to the external app that has access to a printer.
        /// </summary>
        /// <param name="executablePath">Path to the exe.</param>
        /// <param name="filePath">Path to the PDF file.</param>
        /// <returns>System exit code from the app.</returns>
        public async Task<int> PrintPdfAsync(string executablePath, string filePath, string printerName = null, int pageFrom = 0, int pageUntil = 0) 
		{
			// relative paths may not work in Windows. So we assume it is from the currently running directory.
			// We need this because the BraneZa don't know it's full path.
			if (!File.Exists(executablePath))
			{
				// The path is resolved against the application base directory, not the working
				// directory. This only happens when the path as given is not found.
				executablePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, executablePath);
			}
			if (!File.Exists(filePath))
			{
				throw new Exception("Can't find the file " + filePath);
			}

			if (!File.Exists(executablePath))
			{
				throw new Exception("Can't find the file " + executablePath);
			}

			// Arguments: the quoted file, optionally the quoted printer name and optionally a page range.
			string args = string.Format("\"{0}\"", filePath);
			if (!string.IsNullOrEmpty(printerName))
			{
				args += string.Format(" \"{0}\"", printerName);
			}

			// A pageFrom of 0 or less prints all pages and ignores pageUntil. With pageFrom 3:
			// pageUntil 3 gives "pages=3", 0 gives "pages=3-", and 7 gives "pages=3-7".
			if (pageFrom > 0)
			{
				if (pageUntil == pageFrom)
				{
					args += string.Format(" pages={0}", pageFrom);
				}
				else if (pageUntil <= 0)
				{
					args += string.Format(" pages={0}-", pageFrom);
				}
				else
				{
					args += string.Format(" pages={0}-{1}", pageFrom, pageUntil);
				}
			}

			// Start the child process.
			ProcessStartInfo startInfo = new ProcessStartInfo(executablePath, args); 
			// UseShellExecute must be false for stream redirection to work and for CreateNoWindow
			// to take effect.
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			
			// Without EnableRaisingEvents the Exited event never fires, so the returned task would
			// never complete.
			using (var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true })
			{
				return await RunProcessAsync(process).ConfigureAwait(false);
			}
		}

		
		/// <summary>
		/// Wrapper to allow async waiting of a process.
		/// </summary>
		/// <returns>Task that completes with the exit code of the process.</returns>
        private static Task<int> RunProcessAsync(Process process)
        {
	        var tcs = new TaskCompletionSource<int>();

	        // The handler is attached before Start so that a process which exits quickly is not
	        // missed.
	        process.Exited += (s, ea) =>
	        {
		        tcs.SetResult(process.ExitCode); 
	        };

	        process.OutputDataReceived += (s, ea) =>
	        {
		        // ea.Data is null when the stream ends, which writes a blank line.
		        Console.WriteLine(ea.Data); 
	        };

	        process.ErrorDataReceived += (s, ea) =>
	        {
		        Console.WriteLine("ERR: " + ea.Data);
	        };

	        bool started = process.Start();
	        if (!started)
	        {
		        throw new InvalidOperationException("Could not start process: " + process);
	        }

	        process.BeginOutputReadLine();
	        process.BeginErrorReadLine();

	        return tcs.Task;
        }

		

		/// <summary>
		/// Constructor
		/// </summary>
		public PrintController()
		{
		}
		
		
		// Lazy singleton instance.
		private static readonly Lazy<PrintController> lazy = new Lazy<PrintController>(() => new PrintController());
	}
}
