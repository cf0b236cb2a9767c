/*
 * Keeps one ODBC connection to the Eve database, shared by every caller, and copies a cylinder
 * inspection into that database. EnsureConnection opens the connection when it is not already
 * open, taking the connection string from BraneZaSettings unless given one. ExportInspection walks
 * customer, supplier, equipment, booking and booking item in that order, each step using ids set
 * by the one before; the lookup and insert helpers it calls are given no connection by this class.
 * Open, Close and ExportInspection record failures through the WithError base instead of throwing,
 * while EnsureConnection turns a failed open into an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

namespace BrisaTra
{
    /// <summary>
    /// Singleton Class for Local Sql Server Database Instance
    /// </summary>
    public class EveDbController : WithError
    {
        #region singleton 

        // https://stackoverflow.com/questions/20176983/multithreading-friendly-singleton-pattern

        private static readonly Lazy<EveDbController> lazy =
            new Lazy<EveDbController>(() => { return new EveDbController(); });

        /// <summary>
        /// Every caller shares this one instance and so one connection field, which means a Close
        /// by one caller affects all others.
        /// </summary>
        public static EveDbController Instance { get { return lazy.Value; } }

        /// <summary>
        /// Opens only when no open connection exists: a non-empty argument overrides the saved
        /// connection string, and null or empty uses the saved one. An open connection is kept even
        /// if a different string is passed. A failed open throws with the connection string and the
        /// recorded error in the message, so the method returns true whenever it returns at all.
        /// </summary>
        public bool EnsureConnection(string connectionString = null)
        {
            if (!IsOpen())
            {
                var s = BraneZaSettings.Instance.EveDatabaseConnectionString;
                if (!string.IsNullOrEmpty(connectionString)) { s = connectionString; }
                if (!Open(s))
                {
                    throw new Exception(BraneZaErrors.EveDatabaseConnectionError + "\n\n" + s + "\n\n" + GetError());
                }
            }
            return true;
        }

        public void CloseConnection()
        {
            // Only an open connection is closed here; one left Broken or Connecting stays assigned
            // until the next Open or Close replaces it.
            if (IsOpen())
            {
                Close();
            }
        }

        /// <summary>
        /// Get List of Local Installed Sql Server Instances from Registry
        /// </summary>
        /// <returns></returns>
        public static IList<string> GetLocalSqlServerInstanceNames()
        {
            // Reads InstalledInstances from both registry views and merges them. Union keeps the
            // first occurrence of each name with a case-sensitive comparison, so {A, B} and {B, C}
            // give {A, B, C}.
            var regReader = new RegistryValueDataReader();

            var inInstances64 = regReader.ReadRegistryValueData(RegistryHive.Wow64, Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Microsoft\\Microsoft SQL Server", "InstalledInstances");
            var inInstances32 = regReader.ReadRegistryValueData(RegistryHive.Wow6432, Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Microsoft\\Microsoft SQL Server", "InstalledInstances");

            return new List<string>(inInstances64).Union(inInstances32).ToList();
        }

        #endregion

        #region Eve DB Connection

        private EveDbController()
        {
        }

        /// <summary>
        /// Null until the first Open, and set back to null by a successful Close.
        /// </summary>
        private OdbcConnection connection;

        public OdbcConnection Connection { get { return connection; } }

        /// <summary>
        /// IsOpen and IsClosed are not opposites: a non-null connection in any other state, such as
        /// Broken or Connecting, makes both return false.
        /// </summary>
        public bool IsOpen()
        {
            return (connection != null && connection.State == System.Data.ConnectionState.Open);
        }

        public bool IsClosed()
        {
            return (connection == null || (connection != null && connection.State == System.Data.ConnectionState.Closed));
        }

        /// <summary>
        /// Always discards any previous connection first, then builds and opens a new one. If
        /// opening fails, the message is recorded, false is returned, and the unopened connection
        /// stays in the field. A malformed string makes the constructor throw instead, which the
        /// second catch records while the field stays null.
        /// </summary>
        public bool Open(string connectionString)
        {
            base.ResetError();

            bool result = false;

            try
            {
                // Releases the previous connection so it is not left open when the field is
                // overwritten.
                Close();

                connection = new OdbcConnection(connectionString);
                if (connection != null)
                {
                    connection.Open();

                    result = true;
                }
            }
            catch (OdbcException msg)
            {
                SetError(msg.Message);
            }
            catch (Exception msg)
            {
                SetError(msg.Message);
            }

            return result;
        }

        public void Close()
        {
            // Close, Dispose and clearing the field run in that order; if Close throws, the
            // exception is recorded and the field keeps the old object.
            base.ResetError();

            try
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
            catch (OdbcException msg)
            {
                SetError(msg.Message);
            }
            catch (Exception msg)
            {
                SetError(msg.Message);
            }
        }
        #endregion

        /// <summary>
        /// Exports a BraneZa Inpection to the Eve Local Database
        /// </summary>
        /// <param name="storeId">Eve Store</param>
        /// <param name="inspection">Inpection to Export</param>
        /// <returns></returns>
        public int ExportInspection(int storeId, CylinderInspection inspection)
        {
            // Returns the Eve service booking id, or 0 when inspection is null or a step before
            // the booking fails. A failure while writing the booking item still returns the
            // booking id already found, so callers need HasError as well as the number.
            base.ResetError();

            // Names the step in progress so the catch can report it, for example "Error (Insert
            // Supplier): ..." when supplier.Insert throws.
            string processName = string.Empty;
            int serviceBookingId = 0;

            // Ensure inspection has been set
            if (inspection != null)
            {
                try
                {
                    // These ids from settings go on new customers, equipment and bookings, while
                    // the caller's storeId is used for the email and name lookups and for
                    // SbStoreId.
                    int eveStoreId = BraneZaSettings.Instance.EveStoreId;
                    int eveCostCenterId = BraneZaSettings.Instance.EveCostCenterId;
                    int eveEmployeeId = BraneZaSettings.Instance.EveEmployeeId;
                    int eveStockTypeId = BraneZaSettings.Instance.EveStockTypeId;

                    // Get Customer
                    processName = "Get Customer";
                    var customer = null as EveCustomer;
                    // Two inspection shapes exist: a nested customer object or flat customer_
                    // fields. Each tries the id (only when positive), then the number, then the
                    // email, stopping at the first match; only the nested shape falls back to a
                    // name lookup.
                    if (inspection.customer != null) // BraneZa App
                    {
                        if (inspection.customer.custid > 0)
                        {                            
                            customer = EveCustomer.GetById(inspection.customer.custid);
                        }
                        if (customer == null && !string.IsNullOrEmpty(inspection.customer.custnumber))
                        {
                            customer = EveCustomer.GetByNumber(inspection.customer.custnumber);
                        }
                        if (customer == null && !string.IsNullOrEmpty(inspection.customer.email))
                        {
                            customer = EveCustomer.GetByEmail(storeId, inspection.customer.email);
                        }
                        if (customer == null)
                        {
                            customer = EveCustomer.GetByName(storeId, inspection.customer.firstname, inspection.customer.middlename, inspection.customer.lastname);
                        }
                    }
                    else // BraneZa Web
                    {
                        if (inspection.customer_custid > 0)
                        {
                            customer = EveCustomer.GetById(inspection.customer_custid);
                        }
                        if (customer == null && !string.IsNullOrEmpty(inspection.customer_custnumber))
                        {
                            customer = EveCustomer.GetByNumber(inspection.customer_custnumber);
                        }
                        if (customer == null && !string.IsNullOrEmpty(inspection.customer_email))
                        {
                            customer = EveCustomer.GetByEmail(storeId, inspection.customer_email);
                        }
                    }
                    if (customer == null)
                    {
                        // Insert Customer
                        processName = "Insert Customer";
                        // No match on any key means a new customer is built from the inspection
                        // with CuCustId zeroed; later steps read CuCustId after Insert for the
                        // equipment and booking.
                        customer = inspection.ToEveCustomer(false);
                        customer.CuCustId = 0;
                        customer.CuStoreId = eveStoreId;
                        customer.Insert();
                        // A failure to log history is swallowed, so it never aborts the export.
                        try
                        {
                            HistoryEntry.Insert("", customer.Name, "Created Customer", "Info", customer.CuCustId.ToString(), "", "");
                        }
                        catch { }
                    }
                    else
                    {
                        // The && short-circuits: when EveImportCustomers is false,
                        // UpdateContactDetailsIfChanged is not called and the existing customer is
                        // left as is. Only a positive result is logged as an update.
                        if (BraneZaSettings.Instance.EveImportCustomers && customer.UpdateContactDetailsIfChanged(inspection.ToEveCustomer(false)) > 0)
                        {
                            try
                            {
                                HistoryEntry.Insert("", customer.Name, "Updated Customer", "Info", customer.CuCustId.ToString(), "", "");
                            }
                            catch { }
                        }
                    }

                    // Get Supplier
                    processName = "Get Supplier";
                    // Suppliers are matched on the manufacturer short name alone; a missing one is
                    // created with only that name set.
                    var supplier = EveSupplier.GetByTx(inspection.cylinder_manufacturer_short_name); // BraneZa uses shortname
                    if (supplier == null)
                    {
                        // Insert Supplier
                        processName = "Insert Supplier";
                        supplier = new EveSupplier();
                        supplier.SuSupplierTx = inspection.cylinder_manufacturer_short_name;
                        supplier.Insert();
                        try
                        {
                            HistoryEntry.Insert("", supplier.SuSupplierTx, "Created Supplier", "Info", supplier.SuSupplierId.ToString(), "", "");
                        }
                        catch { }
                    }

                    // Get Equipment
                    processName = "Get Equipment";
                    // Equipment is keyed by supplier and serial number. An existing record is
                    // reused without updating any of its fields, including its customer or next
                    // service date.
                    EveEquipment equipment = EveEquipment.GetBySerial(supplier.SuSupplierId, inspection.cylinder_serial_number);
                    if (equipment == null)
                    {
                        // Insert Equipment
                        processName = "Insert Equipment";
                        equipment = new EveEquipment();
                        equipment.EqCustId = customer.CuCustId;
                        equipment.EqStockTypeId = eveStockTypeId;
                        equipment.EqManufacturerId = supplier.SuSupplierId;
                        equipment.EqSerialNoTx = inspection.cylinder_serial_number;
                        equipment.EqRefNoTx = inspection.cylinder_lab_number;
                        equipment.EqCylLABNoTx = inspection.cylinder_lab_number;
                        equipment.EqDescriptionTx = inspection.cylinder_model_name;
                        equipment.EqNextServiceDate = inspection.date_next;
                        // For integer year 2019 and month 4 this gives "2019-04-01"; the day is
                        // always 1.
                        equipment.EqManufacturedDate = string.Format("{0:D4}-{1:D2}-01", inspection.cylinder_manufacture_year, inspection.cylinder_manufacture_month);
                        // n1 formats one decimal under the current culture: 6.8 with unit "L"
                        // gives "6.8L", and 1234.5 gives "1,234.5L" under an English culture.
                        equipment.EqCylWaterCapTx = string.Format("{0:n1}{1}", inspection.cylinder_volume, inspection.cylinder_volume_unit);
                        equipment.Insert();
                    }

                    // Get Booking where ServiceSheetNo matches BraneZa Cylinder Period CertificateNo
                    processName = "Get Booking by number";
                    var booking = EveServiceBooking.GetByPeriodCertNo(inspection.number);
                    if (booking == null) // no booking matched with unique Cert No, so try matching with the same cust and inspection date (ignore time)
                    {
                        processName = "Get Booking by date";
                        booking = EveServiceBooking.GetByDate(customer.CuCustId, inspection.date);
                    }

                    if (booking == null)
                    {
                        // Insert Service Booking
                        processName = "Insert Booking";
                        booking = new EveServiceBooking();
                        // A new booking takes the caller's storeId but the employee and cost
                        // center from settings; its start and end dates are both the inspection
                        // date.
                        booking.SbStoreId = storeId;
                        booking.SbEmpId = eveEmployeeId;
                        booking.SbCostCenterId = eveCostCenterId;
                        booking.SbCustId = customer.CuCustId;
                        booking.SbNotesTx = inspection.title;             
                        booking.SbDueStartDate = inspection.date;
                        booking.SbDueEndDate = inspection.date;
                        booking.Insert();
                    }
                    // Set before the booking item step, so a failure there still returns this id.
                    serviceBookingId = booking.SbServiceBookingId;

                    processName = "Get Booking Item";
                    // Looked up by certificate number alone, not through the booking found above,
                    // so a matched item is moved to this booking and equipment by the assignments
                    // below.
                    var bookingItem = EveServiceBookingItem.GetByPeriodCertNo(inspection.number);
                    if (bookingItem == null)
                    {
                        processName = "Insert Booking Item";
                        bookingItem = new EveServiceBookingItem();
                    }
                    else
                    {
                        // Update Booking Item
                        processName = "Update Booking Item";
                    }

                    // Every field is reassigned whether the item is new or found, so an update
                    // overwrites all of these columns with the inspection's values.
                    bookingItem.SgServiceBookingId = booking.SbServiceBookingId;
                    bookingItem.SgEquipmentId = equipment.EqEquipmentId;
                    bookingItem.SgCylPeriodCertNoTx = inspection.number;
                    bookingItem.SgActualStartDate = inspection.date;
                    bookingItem.SgActualEndDate = inspection.date;
                    // approved 1 gives PASSED and any other value FAILED; title "Visual", approved
                    // 1 and number "C1" give "Visual PASSED. Certification No C1".
                    bookingItem.SgFaultTx = string.Format("{0} {1}. Certification No {2}", inspection.title, inspection.approved == 1 ? "PASSED" : "FAILED", inspection.number);
                    bookingItem.SgActionTakenTx = "";
                    bookingItem.SgCylActionTakenTx = "";
                    // Both ring-fitted flags and both ring colors receive the same inspection
                    // values.
                    bookingItem.SgCylROCFittedBl = inspection.ring_fitted == 1; // BraneZa Fitted
                    bookingItem.SgCylROCFitted2Bl = inspection.ring_fitted == 1; // BraneZa Fitted
                    bookingItem.SgCylROCColorTx = inspection.ring_color;
                    bookingItem.SgCylROCColor2Tx = inspection.ring_color;
                    bookingItem.SgCylHydroBl = inspection.type == 2; // BraneZa Type (1 Visual, 2 Hydrostatic)
                    // Month comes first: month 4 and year 2019 give "04/2019". The month and year are
                    // text, which D2 leaves as it is, so the month is padded to two digits first.
                    bookingItem.SgCylLastHydroTx = string.Format("{0:D2}/{1:D2}", (inspection.mark_latest_month ?? "").PadLeft(2, '0'), inspection.mark_latest_year); // BraneZa Latest ring
                    bookingItem.SgCylPaintConditionTx = inspection.external_paint_condition; // BraneZa
                    // Flags are appended in a fixed order, each ending in ". ": minor corrosion
                    // plus serious oxidation gives "Minor Corrosion. Serious Oxidation. ", and no
                    // flags give an empty string.
                    bookingItem.SgCylPittingLocationTx = (inspection.internal_corrosion_minor == 1) ? "Minor Corrosion. " : "";
                    bookingItem.SgCylPittingLocationTx += (inspection.internal_corrosion_serious == 1) ? "Serious Corrosion. " : "";
                    bookingItem.SgCylPittingLocationTx += (inspection.internal_oxidation_minor == 1) ? "Minor Oxidation. " : "";
                    bookingItem.SgCylPittingLocationTx += (inspection.internal_oxidation_serious == 1) ? "Serious Oxidation. " : "";
                    // F2 always shows two decimals: 12.5 with unit "cc" gives "12.50 cc" under a
                    // culture that uses a decimal point.
                    bookingItem.SgCylMPETx = string.Format("{0:F2} {1}", inspection.hydro_mpe, inspection.hydro_mpe_unit);
                    bookingItem.SgCylBuretReadingTx = string.Format("{0:F2} {1}", inspection.hydro_buret_reading, inspection.hydro_buret_reading_unit);
                    bookingItem.SgCylBulgesBl = inspection.external_bulge == 1;
                    bookingItem.SgCylAccuracyVerifiedBl = inspection.hydro_equipment_verified == 1; // BraneZa
                    // The thread exam is always recorded as 1; only the condition text depends on
                    // internal_thread_damage.
                    bookingItem.SgCylThreadExamIn = 1; // It is mandatory to examine, fits/unfits on condition
                    bookingItem.SgCylThreadConditionTx = inspection.internal_thread_damage == 1 ? "Thread Damage" : "Thread Ok";
                    // 1 when either scratch flag is 1, otherwise 0.
                    bookingItem.SgCylAbrasionsIn = (inspection.external_scratches_minor == 1 || inspection.external_scratches_serious == 1) ? 1 : 0;
                    bookingItem.SgCylExtExamIn = inspection.external_approved;
                    bookingItem.SgCylIntExamIn = inspection.internal_approved;
                    // hydro_approved feeds both a boolean, true only for 1, and the raw integer;
                    // the repeat-visual result is stored the same two ways.
                    bookingItem.SgCylHydroPassBl = inspection.hydro_approved == 1;
                    bookingItem.SgCylRepeatVisualPassBl = inspection.hydro_repeat_visual_approved == 1;
                    bookingItem.SgCylHydroPassIn = inspection.hydro_approved;
                    bookingItem.SgCylRepeatVisualPassIn = inspection.hydro_repeat_visual_approved;
                    bookingItem.SgCylOdorBl = inspection.internal_odor == 1;
                    bookingItem.SgCylConditionIn = inspection.approved; // BraneZa

                    // A positive id means the item came from the lookup above and is updated;
                    // otherwise it is inserted.
                    if (bookingItem.SgServiceBookingItemId > 0)
                    {
                        bookingItem.Update();
                    }
                    else
                    {
                        bookingItem.Insert();
                    }
                }
                catch (Exception msg)
                {
                    // Any exception ends the export at the current step. This method opens no
                    // transaction, so records inserted by earlier steps are not undone here.
                    SetError(string.Format("Error ({0}): {1}", processName, msg.Message));
                }
            }

            return serviceBookingId;
        }
    }
}
