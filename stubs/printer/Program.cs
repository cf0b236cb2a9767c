// Stand-in for PDFtoPrinter.exe, the tool that sends a PDF to a printer: it takes the same
// arguments, "file" ["printer"] [pages=N-M], and puts a copy of the file into the spool folder of
// that printer (spool/<printer> beside this program, "default" without a printer name), one file
// per print, named with the time and the page range. Exit code 0 when printed, 1 when the file is
// missing, 2 without arguments.
using System;
using System.IO;
using System.Linq;

static class PdfToPrinter
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: PDFtoPrinter.exe \"file\" [\"printer\"] [pages=N-M]");
            return 2;
        }
        string file = args[0];
        if (!File.Exists(file))
        {
            Console.Error.WriteLine("File not found: " + file);
            return 1;
        }
        string pages = args.Skip(1).FirstOrDefault(a => a.StartsWith("pages="));
        string printer = args.Skip(1).FirstOrDefault(a => !a.StartsWith("pages=")) ?? "default";
        string spool = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "spool", printer)).FullName;
        string name = string.Format("{0:yyyyMMdd-HHmmss-fffffff}{1}_{2}", DateTime.Now, pages == null ? "" : "_" + pages, Path.GetFileName(file));
        File.Copy(file, Path.Combine(spool, name));
        Console.WriteLine("Printed " + file + " on " + printer);
        return 0;
    }
}
