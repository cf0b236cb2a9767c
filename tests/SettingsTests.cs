/*
 * Checks the INI round trip of the settings singleton. Values written to a temporary file come
 * back after ReadFile even if they were changed in between. The database password is kept under
 * its INI key in a form other than the plain text. Reading a missing file fails, and the shipped
 * defaults file reads as an unconfigured setup. The assembly attribute in this file turns off
 * parallel runs for the whole test assembly, because every test shares BraneZaSettings.Instance
 * and the service data.
 */
using System;
using System.IO;
using BrisaTra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraneZa.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void WrittenSettingsReadBackAfterAFreshRead()
        {
            // A GUID file name keeps runs from colliding in the shared temp folder.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            string apiKey = Guid.NewGuid().ToString();
            BraneZaSettings settings = BraneZaSettings.Instance;
            settings.EveDatabasePassword = "s3cret";
            settings.BraneZaServerApiKey = apiKey;
            settings.PrinterName = "Front Desk";
            settings.BraneZaServiceInterval = 7;
            settings.LimitHours = false;
            Assert.True(settings.WriteFile(file));

            // The value is changed after writing, which proves that ReadFile restores it from the
            // file.
            settings.PrinterName = "changed";
            Assert.True(settings.ReadFile(file));
            Assert.Equal("s3cret", settings.EveDatabasePassword);
            Assert.NotEqual("s3cret", settings.GetString(BraneZaSettings.IniKeyEveDatabasePassword));
            Assert.Equal(apiKey, settings.BraneZaServerApiKey);
            Assert.Equal("Front Desk", settings.PrinterName);
            Assert.Equal(7, settings.BraneZaServiceInterval);
            Assert.False(settings.LimitHours);
            // ReadFile records the path it read, and GetFilename returns that path.
            Assert.Equal(file, settings.GetFilename());
            File.Delete(file);
        }

        [Fact]
        public void ReadingAMissingFileFails()
        {
            // The GUID-named file cannot exist, so ReadFile has to report failure rather than
            // throw.
            Assert.False(BraneZaSettings.Instance.ReadFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini")));
        }

        [Fact]
        public void TheShippedDefaultsReadAsAnUnconfiguredSetup()
        {
            Assert.True(BraneZaSettings.Instance.ReadFile(Path.Combine(StandIns.RepoRoot, "001_ValraRel", "braneza.defaults.ini")));
            // The defaults leave the API key empty and IsConfigured false.
            Assert.False(BraneZaSettings.Instance.IsConfigured);
            Assert.Equal("PDFtoPrinter.exe", BraneZaSettings.Instance.PrinterExe);
            Assert.Equal(5, BraneZaSettings.Instance.BraneZaServiceInterval);
            Assert.Equal("", BraneZaSettings.Instance.BraneZaServerApiKey);
        }
    }
}
