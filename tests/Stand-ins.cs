using System;
using System.IO;
using System.Json;
using BrisaTra;

namespace BraneZa.Tests
{
    /// <summary>
    /// Points the settings at the inspection service stand-in that test.sh starts with a copy of
    /// data/inspection-service.json; each organisation there belongs to one test.
    /// </summary>
    public static class StandIns
    {
        public const string ServerAddress = "http://127.0.0.1:5080/";
        public const string ExportKey = "2a6f1c8e-0b7d-4e55-9d21-7c1f3e2a9b10";
        public const string PrintKey = "5d0c7b3a-6e1f-4a2b-8c9d-0e1f2a3b4c5d";
        public const string ServiceKey = "9e8d7c6b-5a4f-4e3d-2c1b-0a9f8e7d6c5b";

        /// <summary>The checkout, found above the test program's folder.</summary>
        public static string RepoRoot
        {
            get
            {
                DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(folder.FullName, "stubs")))
                {
                    folder = folder.Parent;
                }
                return folder.FullName;
            }
        }

        /// <summary>The printer stand-in that test.sh builds; it spools beside itself.</summary>
        public static string PrinterExe
        {
            get { return Path.Combine(RepoRoot, "stubs", "printer", "bin", "PDFtoPrinter.exe"); }
        }

        public static string[] Spooled(string printer, string name)
        {
            string folder = Path.Combine(RepoRoot, "stubs", "printer", "bin", "spool", printer);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + name) : new string[0];
        }

        public static void UseOrganisation(string apiKey)
        {
            BraneZaSettings.Instance.BraneZaServerAddress = ServerAddress;
            BraneZaSettings.Instance.BraneZaServerApiKey = apiKey;
            BraneZaApiController.ServerAddress = ServerAddress;
            BraneZaDbController.Instance.EnsureConnection();
        }

        /// <summary>The stand-in's saved state of the named organisation.</summary>
        public static JsonValue Organisation(string name)
        {
            foreach (JsonValue org in JsonValue.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("INSPECTION_SERVICE_DATA")))["organisations"])
            {
                if ((string)org["name"] == name)
                {
                    return org;
                }
            }
            return null;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "braneza-" + Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
