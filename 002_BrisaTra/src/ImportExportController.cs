/*
 * Runs the sync jobs between this machine, the BraneZa server API and the EVE database, recording
 * each outcome as a HistoryEntry and each exception in LogFile. UploadSettings sends the current
 * settings, and RunImport posts EVE customers to the server. RunExport downloads finished cylinder
 * inspections, saves each certificate PDF, optionally prints it and adds it to EVE, then tells the
 * server which ones were printed or exported. The public methods catch exceptions from their steps
 * and return a result, and a local context string names the current step so the logged error shows
 * where it failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BrisaTra
{
    public class ImportExportController
    {
        /// <summary>
        /// Copies the configured server address into the static BraneZaApiController.ServerAddress
        /// before any API call, writing it only when the two differ.
        /// </summary>
        public ImportExportController()
        {
            if (BraneZaApiController.ServerAddress != BraneZaSettings.Instance.BraneZaServerAddress)
            {
                BraneZaApiController.ServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
            }
        }

        /// <summary>
        /// Sends the text from BraneZaSettings.ToString() together with the API key and records
        /// Success or Failure. On an exception, OK keeps its last value, so a failure before the
        /// server answers returns false. A failure to write the error history entry is swallowed.
        /// </summary>
        public async Task<bool> UploadSettings()
        {
            bool OK = false;
            string context = string.Empty;
            try
            {
                // Upload Settings
                context = "Uploading Settings.";
                string contents = BraneZaSettings.Instance.ToString();
                OK = await BraneZaApiController.Instance.UpdateSettings(contents, BraneZaSettings.Instance.BraneZaServerApiKey);
                if (OK)
                {
                    HistoryEntry.Insert("", "", "Sync Settings", "Success");
                }
                else
                {
                    HistoryEntry.Insert("", "", "Sync Settings", "Failure");
                }
            }
            catch (System.Exception ex)
            {
                LogFile.WriteLine(string.Format("Error in UploadSettings {0}: ", context), ex);
                try
                {
                    HistoryEntry.Insert("", "", "UploadSettings", "Error", context + " " + ex.Message);
                }
                catch (System.Exception)
                {
                    // Ignore
                }
            }
            return OK;
        }

        /// <summary>
        /// Does nothing and returns 0 unless customer import is enabled. Customers for the
        /// configured store are read using lastRunTimestampLocal and posted in one call; no history
        /// entry is written when there are none. The count is set before the upload, so a failed
        /// upload still returns the number of customers read.
        /// </summary>
        public async Task<int> RunImport(string lastRunTimestampLocal)
        {
            int count = 0;
            string context = string.Empty;
            try
            {
                // Download Customers
                List<EveCustomer> customers = new List<EveCustomer>();
                if (BraneZaSettings.Instance.EveImportCustomers)
                {
                    context = "Opening Connection to EVE.";
                    if (EveDbController.Instance.EnsureConnection())
                    {
                        context = "Reading Customers.";
                        customers = EveCustomer.GetAll(BraneZaSettings.Instance.EveStoreId, lastRunTimestampLocal, 0);
                        count = customers.Count;
                        if (customers.Count > 0)
                        {
                            context = "Uploading Customers.";
                            await BraneZaApiController.Instance.PostEveCustomersAsync(customers, BraneZaSettings.Instance.BraneZaServerApiKey);
                            HistoryEntry.Insert("", "", "Sync Customers", "Success", string.Format("{0}, ({1})", customers.Count.ToString(), lastRunTimestampLocal));
                        }
                    }
                    else
                    {
                        // Writes a Failure entry and then throws, so the outer catch also logs the
                        // error and adds a RunImport Error entry; the method then returns 0.
                        HistoryEntry.Insert("", "", "Sync Customers", "Failure", "No connection to EVE database.");
                        throw new System.Exception("No connection to EVE database");
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogFile.WriteLine(string.Format("Error in RunImport {0}: ", context), ex);
                try
                {
                    HistoryEntry.Insert("", "", "RunImport", "Error", context + " " + ex.Message);
                }
                catch (System.Exception)
                {
                    // Ignore
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the number of downloaded inspections that were complete and went through the
        /// processing steps. This is not the number saved, printed or exported successfully,
        /// because those helpers catch their own errors.
        /// </summary>
        public async Task<int> RunExport(string lastRunTimestampUtc)
        {
            int count = 0;
            string context = string.Empty;
            try
            {
                // Download New Exam results
                List<CylinderInspection> newInspections = new List<CylinderInspection>();
                context = "Downloading Inspections.";
                
                newInspections = await BraneZaApiController.Instance.GetCylinderInspectionsAsync(lastRunTimestampUtc, BraneZaSettings.Instance.BraneZaServerApiKey);
                if (newInspections.Count > 0)
                {
                    HistoryEntry.Insert("", "", "Get Inspections", "Success", string.Format("Retrieved {0} inspections (since {1})", newInspections.Count.ToString(), lastRunTimestampUtc));
                }
                // Each inspection has its own try, so a failure is recorded against that
                // inspection and the loop moves on to the next one.
                foreach (var inspection in newInspections)
                {
                    try
                    {
                        // An inspection is processed only when it is not a draft and is marked
                        // approved or failed. For example, draft 0, approved 0, failed 1 is
                        // processed, while draft 1 is always logged as not complete.
                        if ((inspection.draft == 0) && ((inspection.approved == 1) || (inspection.failed == 1)))
                        {
                            // Produce PDF
                            context = "Save Inspection.";
                            // Waits synchronously for the PDF. When the API gives no path or
                            // throws, this returns an empty path, and printing and export still
                            // run with that empty path.
                            string filepath = SaveInspectionPdf(inspection).Result;

                            // Print Result
                            if (BraneZaSettings.Instance.PrintInspections)
                            {
                                context = "Print Inspection.";
                                await PrintInspection(inspection, filepath);
                            }

                            // Add to EVE PreBooks
                            if (BraneZaSettings.Instance.EveExportInspections)
                            {
                                context = "Export Inspection.";
                                // Blocks until the export finishes, so the next inspection does
                                // not start while this one is still being written to EVE.
                                ExportInspectionToEve(inspection, filepath).Wait();
                            }
                            count++;
                        }
                        else
                        {
                            HistoryEntry.Insert(inspection.number, inspection.customer_name, "Processing", "Error", "Inspection not complete.");
                        }
                    }
                    catch (System.Exception e)
                    {
                        HistoryEntry.Insert(inspection.number, inspection.customer_name, "Processing", "Error", e.Message);
                    }
                }
                if (count > 0)
                {
                    // Blocks the current thread for one second before writing the single summary
                    // entry with the processed count.
                    System.Threading.Thread.Sleep(1000);
                    HistoryEntry.Insert("", "", "Export Inspections", "Success", string.Format("Processed {0} new or updated inspections.", count));
                }
            }
            catch (System.Exception ex)
            {
                LogFile.WriteLine(string.Format("Error in RunExport {0}: ", context), ex);
                try
                {
                    HistoryEntry.Insert("", "", "RunExport", "Error", context + " " + ex.Message);
                }
                catch (System.Exception)
                {
                    // Ignore
                }
            }
            return count;
        }

        /// <summary>
        /// Builds archive/year/month/day with a two-digit month and day; for example, an inspection
        /// dated 5 March goes under its year folder, then 03, then 05. An empty archive setting
        /// falls back to a BraneZa folder in the user's Personal folder, and an unparsable
        /// inspection date falls back to the current local date.
        /// </summary>
        private string BuildTargetFolder(CylinderInspection inspection, string archiveFolder)
        {
            DateTime date = DateTime.Now;
            if (string.IsNullOrEmpty(archiveFolder))
            {
                // Fallback the base to My Documents/BraneZa
                archiveFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "BraneZa");
            }
            try
            {
                date = DateTime.Parse(inspection.date);
            }
            catch (Exception)
            {
                // Ignore
            }
            return Path.Combine(archiveFolder, date.Year.ToString(), date.Month.ToString("D2"), date.Day.ToString("D2"));
        }

        /// <summary>
        /// Downloads the certificate PDF for the inspection into the dated archive folder and
        /// returns its path. An empty path from the API is recorded as Failure, and an exception is
        /// logged and also yields an empty string.
        /// </summary>
        private async Task<string> SaveInspectionPdf(CylinderInspection inspection)
        {
            string filepath = string.Empty;
            try
            {
                string targetFolder = BuildTargetFolder(inspection, BraneZaSettings.Instance.BraneZaServiceArchiveFolder);
                filepath = await BraneZaApiController.Instance.GetCylinderInspectionCertificationPdfAsync(
                    inspection.id,
                    inspection.number,
                    targetFolder,
                    BraneZaSettings.Instance.BraneZaServerApiKey);
                if (!string.IsNullOrEmpty(filepath))
                {
                    // The path is passed both as the notes and as the filepath of the history
                    // entry.
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Save PDF", "Success", filepath, filepath);
                }
                else
                {
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Save PDF", "Failure", "No path to PDF");
                }
            }
            catch (Exception e)
            {
                LogFile.WriteLine("Error saving inspection: ", e);
                try
                {
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Save PDF", "Error", e.Message);
                }
                catch (System.Exception)
                {
                    // Ignore
                }
            }
            return filepath;
        }

        /// <summary>
        /// Prints only when a PDF path exists and the server has not marked the inspection as
        /// printed. The copy count is raised to at least 1, and each copy is a separate print call.
        /// Only the last call's result decides success; on 0 the server is told the inspection is
        /// printed, so later runs skip it.
        /// </summary>
        private async Task PrintInspection(CylinderInspection inspection, string filepath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filepath))
                {
                    if (inspection.printed == 0)
                    {
                        int copies = BraneZaSettings.Instance.PrintCopyCount;
                        if (copies < 1)
                        {
                            copies = 1;
                        }
                        int result = -1;
                        for (int i = 1; i <= copies; i++)
                        {
                            result = await PrintController.Instance.PrintPdfAsync(BraneZaSettings.Instance.PrinterExe, filepath, BraneZaSettings.Instance.PrinterName);
                        }
                        if (result == 0)
                        {
                            HistoryEntry.Insert(inspection.number, inspection.customer_name, "Print", "Success", copies.ToString(), filepath);
                            await BraneZaApiController.Instance.UpdateCylinderInspectionPrintedStatusAsync(inspection.id, true, BraneZaSettings.Instance.BraneZaServerApiKey);
                        }
                        else
                        {
                            HistoryEntry.Insert(inspection.number, inspection.customer_name, "Print", "Failure", result.ToString(), filepath);
                        }
                    }
                    else
                    {
                        HistoryEntry.Insert(inspection.number, inspection.customer_name, "Print", "Skipped", "Already printed", filepath);
                    }
                }
                else
                {
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Print", "Failure", "No path to PDF");
                }
            }
            catch (Exception e)
            {
                LogFile.WriteLine("Error printing inspection: ", e);
                try
                {
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Print", "Error", e.Message);
                }
                catch (System.Exception)
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Writes the inspection into EVE only when a connection can be made and the inspection is
        /// not yet marked as exported. A positive id from ExportInspection counts as success and
        /// marks the inspection exported on the server. Otherwise the controller's error text is
        /// recorded as Failure.
        /// </summary>
        private async Task ExportInspectionToEve(CylinderInspection inspection, string filepath = "")
        {
            try
            {
                if (EveDbController.Instance.EnsureConnection())
                {
                    if (inspection.exported == 0)
                    {
                        int insertedId = EveDbController.Instance.ExportInspection(BraneZaSettings.Instance.EveStoreId, inspection);
                        if (insertedId > 0)
                        {
                            HistoryEntry.Insert(inspection.number, inspection.customer_name, "Export to EVE", "Success", insertedId.ToString(), filepath);
                            await BraneZaApiController.Instance.UpdateCylinderInspectionExportedStatusAsync(inspection.id, true, BraneZaSettings.Instance.BraneZaServerApiKey);
                        }
                        else
                        {
                            HistoryEntry.Insert(inspection.number, inspection.customer_name, "Export to EVE", "Failure", EveDbController.Instance.GetError(), filepath);
                        }
                    }
                    else
                    {
                        HistoryEntry.Insert(inspection.number, inspection.customer_name, "Export to EVE", "Skipped", "Already exported", filepath);
                    }
                }
                else
                {
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Export to EVE", "Failure", "No connection to EVE database.", filepath);
                }
            }
            catch (Exception e)
            {
                LogFile.WriteLine("Error exporting inspection: ", e);
                try
                {
                    HistoryEntry.Insert(inspection.number, inspection.customer_name, "Export to EVE", "Error", e.Message);
                }
                catch (System.Exception)
                {
                    // Ignore
                }
            }
        }
    }
}
