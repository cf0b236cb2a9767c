/*
 * Exercises the connector's Scheduler, which needs a settings file in the program's base folder.
 * SetupService fails and logs an error while that file is absent, and succeeds once settings are
 * written there. The full run seeds a store and a customer in the Eve database and writes settings
 * that enable customer import, inspection export and printing. It resets both sync timestamps,
 * makes one RunImportExport call, and then checks each effect of that call. The last test shows
 * that TestConnectionsAsync turns false once the API key is replaced.
 */
using System;
using System.IO;
using System.Linq;
using BraneZaConnectorService;
using BrisaTra;
using Xunit;

namespace BraneZa.Tests
{
    public class ServiceTests
    {
        static string IniFile
        {
            // SetupService looks for the settings here, as the first test shows by deleting this
            // file.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "braneza.ini"); }
        }

        [Fact]
        public void SetupNeedsTheSettingsFileBesideTheService()
        {
            // File.Delete does nothing when the file is absent, so the test also starts cleanly on
            // a fresh folder.
            File.Delete(IniFile);
            Assert.False(new Scheduler().SetupService());
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BraneZaConnectorService.exe.log"));
            Assert.Contains("Error: Configuration file not found.", log);
            StandIns.UseOrganisation(StandIns.ServiceKey);
            Assert.True(BraneZaSettings.Instance.WriteFile(IniFile));
            Assert.True(new Scheduler().SetupService());
            File.Delete(IniFile);
        }

        [Fact]
        public void RunImportExportPostsCustomersAndExportsPrintsAndMarksTheInspection()
        {
            // An eight-character tag makes the store and customer names unique per run, so the
            // lookups find only this run's rows.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int store = EveTests.Insert("INSERT INTO T_SoStore (SoStoreNameTx) VALUES (?)", "Store " + tag);
            int customer = EveTests.Insert("INSERT INTO T_CuCust (CuStoreId, CuFirstNameTx, CuLastNameTx) VALUES (?, 'Kay', ?)", store, tag);
            // The connection used for seeding is closed before the settings point the service at
            // its connection string.
            EveDbController.Instance.CloseConnection();
            StandIns.UseOrganisation(StandIns.ServiceKey);
            BraneZaSettings settings = BraneZaSettings.Instance;
            settings.EveDatabaseConnectionString = EveTests.ConnectionString();
            settings.EveStoreId = store;
            settings.EveImportCustomers = true;
            settings.EveExportInspections = true;
            settings.PrintInspections = true;
            settings.PrintCopyCount = 1;
            settings.PrinterName = "Service " + tag;
            settings.PrinterExe = StandIns.PrinterExe;
            string archive = StandIns.NewFolder();
            settings.BraneZaServiceArchiveFolder = archive;
            Assert.True(settings.WriteFile(IniFile));
            BraneZaDbController.Instance.EnsureConnection();
            // Both sync timestamps are set to a very early time, so the run picks up the seeded
            // customer and the waiting inspection. The last asserts check that the run moves them
            // to the present.
            BraneZaDbController.Instance.SetTimestampLastCustomerSync("1900-01-01 00:00:00");
            BraneZaDbController.Instance.SetTimestampLastInspectionSync("1900-01-01 00:00:00");

            Scheduler scheduler = new Scheduler();
            Assert.True(scheduler.SetupService());
            scheduler.RunImportExport();

            var org = StandIns.Organisation("Service Dive Shop");
            // The posted customer is stored under its Eve id in the saved organisation data.
            Assert.Equal("Kay " + tag, (string)org["customers"][customer.ToString()]["firstname"] + " " + (string)org["customers"][customer.ToString()]["lastname"]);
            Assert.Equal(1, (int)org["inspections"][0]["printed"]);
            Assert.Equal(1, (int)org["inspections"][0]["exported"]);
            Assert.True(File.Exists(Path.Combine(archive, "2026", "03", "05", "S-1.pdf")));
            Assert.Single(StandIns.Spooled("Service " + tag, "S-1.pdf"));
            Assert.NotNull(EveServiceBookingItem.GetByPeriodCertNo("S-1"));
            Assert.Equal(store, EveCustomer.GetByEmail(store, "eve.stone@example.test").CuStoreId);
            // Each sync timestamp must now lie within one minute of the current time.
            Assert.True(DateTime.Now - DateTime.Parse(BraneZaDbController.Instance.GetTimestampLastCustomerSync()) < TimeSpan.FromMinutes(1));
            Assert.True(DateTime.Now - DateTime.Parse(BraneZaDbController.Instance.GetTimestampLastInspectionSync()) < TimeSpan.FromMinutes(1));
            File.Delete(IniFile);
        }

        [Fact]
        public void ConnectionTestFailsWhenTheServiceRefusesTheKey()
        {
            StandIns.UseOrganisation(StandIns.ServiceKey);
            Scheduler scheduler = new Scheduler();
            Assert.True(scheduler.TestConnectionsAsync().Result);
            // A random GUID replaces the key, and the service rejects it.
            BraneZaSettings.Instance.BraneZaServerApiKey = Guid.NewGuid().ToString();
            Assert.False(scheduler.TestConnectionsAsync().Result);
        }
    }
}
