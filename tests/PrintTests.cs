/*
 * Drives PrintController directly and through an export run. The printer executable spools each
 * file into a folder named after the printer. A new printer name in each test keeps files spooled
 * by earlier runs out of the counts. The first test checks that a page range reaches the printer
 * and that a missing file is refused. The second checks the copy count, the printed flag saved on
 * the server, and that an inspection already printed is skipped.
 */
using System;
using System.IO;
using System.Linq;
using BrisaTra;
using Xunit;

namespace BraneZa.Tests
{
    public class PrintTests
    {
        [Fact]
        public void PrintsTheTestPageWithAPrinterAndPageRangeAndRefusesAMissingFile()
        {
            string printer = "Desk " + Guid.NewGuid().ToString("N");
            string testPage = Path.Combine(StandIns.RepoRoot, "001_ValraRel", "Assets", "BraneZaTestPageA4.pdf");

            // The trailing 2 and 3 give the page range, which shows up in the spooled file's name
            // as "_pages=2-3_".
            Assert.Equal(0, PrintController.Instance.PrintPdfAsync(StandIns.PrinterExe, testPage, printer, 2, 3).Result);
            string spooled = Assert.Single(StandIns.Spooled(printer, "BraneZaTestPageA4.pdf"));
            Assert.Contains("_pages=2-3_", spooled);

            Exception error = Assert.Throws<AggregateException>(() => PrintController.Instance.PrintPdfAsync(StandIns.PrinterExe, testPage + ".missing", printer).Result);
            // The missing file is reported through the inner exception of the blocked task.
            Assert.StartsWith("Can't find the file", error.InnerException.Message);
        }

        [Fact]
        public void ExportPrintsEachCopyMarksItPrintedAndSkipsAPrintedOne()
        {
            StandIns.UseOrganisation(StandIns.PrintKey);
            string printer = "Workshop " + Guid.NewGuid().ToString("N");
            BraneZaSettings.Instance.PrintInspections = true;
            BraneZaSettings.Instance.PrintCopyCount = 2;
            BraneZaSettings.Instance.PrinterName = printer;
            BraneZaSettings.Instance.PrinterExe = StandIns.PrinterExe;
            BraneZaSettings.Instance.EveExportInspections = false;
            BraneZaSettings.Instance.BraneZaServiceArchiveFolder = StandIns.NewFolder();
            double since = DateTimeHelper.MilliSecondsSinceCentury - 1;

            Assert.Equal(2, new ImportExportController().RunExport("2026-02-01 00:00:00").Result);

            // PrintCopyCount of 2 yields two spooled files for P-1.
            Assert.Equal(2, StandIns.Spooled(printer, "P-1.pdf").Length);
            Assert.Empty(StandIns.Spooled(printer, "P-2.pdf"));
            var history = HistoryEntry.GetAllSince(since);
            // The notes of the print entry hold the copy count.
            Assert.Contains(history, h => h.Activity == "Print" && h.Status == "Success" && h.Number == "P-1" && h.Notes == "2");
            Assert.Contains(history, h => h.Activity == "Print" && h.Status == "Skipped" && h.Number == "P-2");
            var inspections = StandIns.Organisation("Print Dive Shop")["inspections"];
            // Reading the saved JSON again shows that the first inspection now has its printed
            // flag set to 1.
            Assert.Equal(1, (int)inspections[0]["printed"]);
        }
    }
}
