/*
 * Runs the API client and the import/export controller against a local inspection service. The
 * first test follows sign-in: a new user has no key until CreateApiKeyAsync makes one, and after
 * that GetApiKeyAsync returns the same key, which resolves to an organisation. The other tests
 * pick an organisation by its key. They check that the settings upload leaves the INI text on the
 * server, and that an export saves PDFs only for complete inspections and logs each outcome.
 */
using System;
using System.IO;
using System.Linq;
using BrisaTra;
using Xunit;

namespace BraneZa.Tests
{
    public class InspectionServiceTests
    {
        [Fact]
        public void SignInCreatesAKeyForAUserWithoutOneAndRefusesAWrongPassword()
        {
            // The static address is set before Instance is taken, so the client talks to the local
            // service.
            BraneZaApiController.ServerAddress = StandIns.ServerAddress;
            BraneZaApiController api = BraneZaApiController.Instance;
            // An empty string, not an exception, shows that the user has no key yet.
            Assert.Equal("", api.GetApiKeyAsync("new.user@example.test", "p@ss: word").Result);
            string key = api.CreateApiKeyAsync("new.user@example.test", "p@ss: word").Result;
            // 36 characters is the length of a GUID in its hyphenated text form.
            Assert.Equal(36, key.Length);
            Assert.Equal(key, api.GetApiKeyAsync("new.user@example.test", "p@ss: word").Result);
            Assert.Equal("Signup Dive Shop", api.GetOrganisationAsync(key).Result.name);

            // Blocking on Result wraps the task's failure in an AggregateException, so the
            // service's message is read from InnerException.
            Exception error = Assert.Throws<AggregateException>(() => api.GetApiKeyAsync("new.user@example.test", "wrong").Result);
            Assert.Equal("Invalid e-mail or password.", error.InnerException.Message);
            error = Assert.Throws<AggregateException>(() => api.GetOrganisationAsync(Guid.NewGuid().ToString()).Result);
            Assert.Equal("Invalid API key.", error.InnerException.Message);
        }

        [Fact]
        public void UploadSettingsLeavesTheIniTextOnTheServer()
        {
            StandIns.UseOrganisation(StandIns.ExportKey);
            Assert.True(new ImportExportController().UploadSettings().Result);
            Assert.Equal(BraneZaSettings.Instance.ToString(), (string)StandIns.Organisation("Export Dive Shop")["settings"]);
            // The first row of GetAll(1) must be the entry that the upload has just logged.
            Assert.Equal("Sync Settings", HistoryEntry.GetAll(1)[0].Activity);
        }

        [Fact]
        public void RunExportSavesThePdfsOfCompleteInspectionsOnly()
        {
            StandIns.UseOrganisation(StandIns.ExportKey);
            // Printing and the Eve export are switched off, so the run only saves PDFs and writes
            // history.
            BraneZaSettings.Instance.PrintInspections = false;
            BraneZaSettings.Instance.EveExportInspections = false;
            string archive = StandIns.NewFolder();
            BraneZaSettings.Instance.BraneZaServiceArchiveFolder = archive;
            double since = DateTimeHelper.MilliSecondsSinceCentury - 1;

            Assert.Equal(1, new ImportExportController().RunExport("2026-01-01 00:00:00").Result);

            // The archive path nests the inspection date as year, month and day folders, and uses
            // the inspection number as the file name.
            string pdf = Path.Combine(archive, "2026", "01", "10", "E-1.pdf");
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            Assert.Contains("Certificate E-1", File.ReadAllText(pdf));
            // Exactly one PDF in the whole archive shows that the incomplete inspection E-2 was
            // not saved.
            Assert.Single(Directory.GetFiles(archive, "*.pdf", SearchOption.AllDirectories));
            var history = HistoryEntry.GetAllSince(since);
            Assert.Contains(history, h => h.Activity == "Save PDF" && h.Status == "Success" && h.Number == "E-1" && h.Filepath == pdf);
            Assert.Contains(history, h => h.Activity == "Processing" && h.Number == "E-2" && h.Notes == "Inspection not complete.");
            Assert.Contains(history, h => h.Activity == "Export Inspections" && h.Status == "Success");
            // A later cut-off yields 0.
            Assert.Equal(0, new ImportExportController().RunExport("2026-01-20 00:00:00").Result);
        }
    }
}
