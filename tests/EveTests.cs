/*
 * Exercises the Eve database code end to end over ODBC. Each test inserts its own rows, tagged
 * with a random eight-character suffix so that repeated runs against the same database find only
 * their own names, then checks what the Eve readers and EveDbController give back. Insert and
 * Count both use the one connection held by EveDbController.Instance. Only Insert calls
 * EnsureConnection, so Count needs an earlier Insert or test to have opened it.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using BrisaTra;
using Xunit;

namespace BraneZa.Tests
{
    /// <summary>
    /// Runs against the Eve stand-in (stubs/eve) through the connection string AppController builds.
    /// </summary>
    public class EveTests
    {
        /// <summary>
        /// Only the database name varies. Passing a name that doesn't exist is how the connection
        /// test provokes the missing-database error.
        /// </summary>
        public static string ConnectionString(string database = "Eve")
        {
            return "DRIVER=" + OdbcHelper.GetBestSqlServerDriver() + ";SERVER=localhost;DATABASE=" + database + ";UID=eve;PWD=eve;";
        }

        /// <summary>
        /// Binds values in order to the positional ? markers and returns the identity of the added
        /// row. The appended SELECT CAST(SCOPE_IDENTITY() AS INT) makes ExecuteScalar give an int,
        /// which the (int) cast unboxes. For example, the T_EmEmp insert below returns the new
        /// EmEmpId.
        /// </summary>
        public static int Insert(string sql, params object[] values)
        {
            EveDbController.Instance.EnsureConnection(ConnectionString());
            using (OdbcCommand command = new OdbcCommand(sql + "; SELECT CAST(SCOPE_IDENTITY() AS INT);", EveDbController.Instance.Connection))
            {
                foreach (object value in values)
                {
                    command.Parameters.Add(new OdbcParameter("", value));
                }
                return (int)command.ExecuteScalar();
            }
        }

        [Fact]
        public void ConnectsThroughTheBestSqlServerDriverAndReportsAMissingDatabase()
        {
            Assert.Equal("ODBC Driver 17 for SQL Server", OdbcHelper.GetBestSqlServerDriver());
            // Closes whatever connection earlier tests left, before the attempt on a missing
            // database.
            EveDbController.Instance.CloseConnection();
            Exception error = Assert.Throws<Exception>(() => EveDbController.Instance.EnsureConnection(ConnectionString("NoSuchDatabase")));
            Assert.StartsWith(BraneZaErrors.EveDatabaseConnectionError, error.Message);
            Assert.True(EveDbController.Instance.EnsureConnection("DRIVER=" + OdbcHelper.GetBestSqlServerDriver() + ";SERVER=localhost;DATABASE=Eve;TRUSTED_CONNECTION=Yes;"));
            EveDbController.Instance.CloseConnection();
            Assert.True(EveDbController.Instance.EnsureConnection(ConnectionString()));
            Assert.True(EveDbController.Instance.IsOpen());
        }

        /// <summary>
        /// Each table gets an available row and a row with its Unavailable column set to 1, and
        /// only the first may be listed.
        /// </summary>
        [Fact]
        public void ListsLeaveOutUnavailableRows()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int store = Insert("INSERT INTO T_SoStore (SoStoreNameTx, SoStoreNoTx) VALUES (?, ?)", "Store " + tag, "7");
            int center = Insert("INSERT INTO T_CCCostCenter (CCCostCenterTx) VALUES (?)", "Center " + tag);
            Insert("INSERT INTO T_CCCostCenter (CCCostCenterTx, CCUnavailableBl) VALUES (?, 1)", "Closed " + tag);
            int stockType = Insert("INSERT INTO T_STStockType (STStockTypeTx) VALUES (?)", "Cylinder Test " + tag);
            Insert("INSERT INTO T_STStockType (STStockTypeTx, STUnavailableBl) VALUES (?, 1)", "Closed " + tag);
            int employee = Insert("INSERT INTO T_EmEmp (EmInitialsTx_N) VALUES (?)", "E" + tag);
            Insert("INSERT INTO T_EmEmp (EmInitialsTx_N, EmUnavailableBl) VALUES (?, 1)", "X" + tag);

            // NameId is expected as the store name, ", Id:" and the id, e.g. "Store 1a2b3c4d,
            // Id:42".
            Assert.Contains(EveStore.GetAll(0), s => s.SoStoreId == store && s.NameId == "Store " + tag + ", Id:" + store);
            Assert.Contains(EveStore.GetAll(1000), s => s.SoStoreId == store);
            List<EveCostCenter> centers = EveCostCenter.GetAll(0);
            Assert.Contains(centers, c => c.CCCostCenterId == center);
            Assert.DoesNotContain(centers, c => c.CCCostCenterTx == "Closed " + tag);
            List<EveStockType> stockTypes = EveStockType.GetAll(0);
            Assert.Contains(stockTypes, s => s.STStockTypeId == stockType);
            Assert.DoesNotContain(stockTypes, s => s.STStockTypeTx == "Closed " + tag);
            List<EveEmployee> employees = EveEmployee.GetAll(0);
            Assert.Contains(employees, e => e.EmEmpId == employee);
            Assert.DoesNotContain(employees, e => e.EmInitialsTx == "X" + tag);
            // With 1 as the argument, exactly one employee must come back, though this test alone
            // added an available one.
            Assert.Single(EveEmployee.GetAll(1));
        }

        [Fact]
        public void CustomersAreReadByStoreAndChangeTime()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int store = Insert("INSERT INTO T_SoStore (SoStoreNameTx) VALUES (?)", "Store " + tag);
            // This customer's change time is in 2020. The second leaves CuLastUpdatedDate unset,
            // yet the assertions need it to count as changed after 2025-01-01.
            Insert("INSERT INTO T_CuCust (CuStoreId, CuFirstNameTx, CuLastNameTx, CuLastUpdatedDate) VALUES (?, 'Old', ?, '2020-01-01')", store, tag);
            int recent = Insert("INSERT INTO T_CuCust (CuStoreId, CuFirstNameTx, CuLastNameTx, CuSexId_N, CuCustNumberTx_N) VALUES (?, 'New', ?, 2, ?)", store, tag, "N" + tag);

            List<EveCustomer> customers = EveCustomer.GetAll(store, "2025-01-01 00:00:00");
            Assert.Equal(new[] { recent }, customers.Select(c => c.CuCustId));
            Assert.Equal("New " + tag, customers[0].Name);
            // CuSexId_N 2 must map to gender "m".
            Assert.Equal("m", new Customer(customers[0]).gender);
            Assert.Equal(2, EveCustomer.GetAll(store, "2000-01-01 00:00:00").Count);
            // The same store and time with a third argument of 1 must give just one of those two
            // customers.
            Assert.Single(EveCustomer.GetAll(store, "2000-01-01 00:00:00", 1));
        }

        /// <summary>
        /// number also serves as id and, prefixed with "SN-", as the cylinder serial. customerJson
        /// is spliced in raw, so it must be a whole JSON object, e.g. firstname, lastname and
        /// email, or only custnumber.
        /// </summary>
        public static CylinderInspection Inspection(string number, string customerJson)
        {
            return new CylinderInspection(System.Json.JsonValue.Parse(@"{
                ""id"": """ + number + @""", ""number"": """ + number + @""", ""title"": ""Annual"", ""draft"": 0, ""approved"": 1,
                ""type"": 2, ""date"": ""2026-03-07"", ""date_next"": ""2027-03-07"", ""ring_fitted"": 1, ""ring_color"": ""green"",
                ""mark_latest_month"": 4, ""mark_latest_year"": 2019, ""hydro_approved"": 1, ""hydro_mpe"": 0.5,
                ""cylinder_serial_number"": ""SN-" + number + @""", ""cylinder_manufacturer_short_name"": ""Luxfer"",
                ""cylinder_manufacture_year"": 2015, ""cylinder_manufacture_month"": 3, ""cylinder_volume"": 12.2, ""cylinder_volume_unit"": ""L"",
                ""customer"": " + customerJson + "}"));
        }

        /// <summary>
        /// Convert.ToInt32 accepts whichever numeric type COUNT(*) comes back as.
        /// </summary>
        static int Count(string sql, object value)
        {
            using (OdbcCommand command = new OdbcCommand(sql, EveDbController.Instance.Connection))
            {
                command.Parameters.Add(new OdbcParameter("", value));
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        [Fact]
        public void ExportWritesTheInspectionOnceAndFindsItsCustomer()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int store = Insert("INSERT INTO T_SoStore (SoStoreNameTx) VALUES (?)", "Store " + tag);
            // These settings feed the export, as the later check that SbEmpId is 5 shows.
            BraneZaSettings.Instance.EveStoreId = store;
            BraneZaSettings.Instance.EveCostCenterId = 3;
            BraneZaSettings.Instance.EveStockTypeId = 4;
            BraneZaSettings.Instance.EveEmployeeId = 5;
            CylinderInspection inspection = Inspection("C-" + tag, @"{ ""firstname"": ""Ann"", ""lastname"": """ + tag + @""", ""email"": """ + tag + @"@example.test"" }");

            int booking = EveDbController.Instance.ExportInspection(store, inspection);
            Assert.False(EveDbController.Instance.HasError(), EveDbController.Instance.GetError());
            EveServiceBookingItem item = EveServiceBookingItem.GetByPeriodCertNo("C-" + tag);
            Assert.Equal(booking, item.SgServiceBookingId);
            // The fault text joins title, PASSED for approved 1, and the certificate number.
            // "04/2019" comes from mark_latest_month 4 and mark_latest_year 2019.
            Assert.Equal("Annual PASSED. Certification No C-" + tag, item.SgFaultTx);
            Assert.True(item.SgCylHydroBl);
            Assert.True(item.SgCylHydroPassBl);
            Assert.True(item.SgCylROCFittedBl);
            Assert.Equal("04/2019", item.SgCylLastHydroTx);
            Assert.Equal("2026-03-07", item.SgActualStartDate);
            EveCustomer customer = EveCustomer.GetByEmail(store, tag + "@example.test");
            EveServiceBooking saved = EveServiceBooking.GetById(booking);
            Assert.Equal(customer.CuCustId, saved.SbCustId);
            Assert.Equal(5, saved.SbEmpId);
            Assert.Equal("2026-03-07", saved.SbDueStartDate);
            // The manufacturer is found as supplier Luxfer, the equipment by that supplier and
            // serial SN-C-<tag>, and the equipment's manufacturer must lead back to Luxfer.
            Assert.Equal("Luxfer", EveSupplier.GetById(EveEquipment.GetBySerial(EveSupplier.GetByTx("Luxfer").SuSupplierId, "SN-C-" + tag).EqManufacturerId).SuSupplierTx);

            // A second export with approved 0 must return the same booking and leave one booking
            // item and one customer for this number and e-mail, only switching the text to FAILED.
            inspection.approved = 0;
            Assert.Equal(booking, EveDbController.Instance.ExportInspection(store, inspection));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM T_SGServiceBookingItem WHERE SgCylPeriodCertNoTx_N = ?", "C-" + tag));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM T_CuCust WHERE CuEMailTx_N = ?", tag + "@example.test"));
            Assert.StartsWith("Annual FAILED.", EveServiceBookingItem.GetByPeriodCertNo("C-" + tag).SgFaultTx);

            // This customer has a customer number but no e-mail. An inspection whose customer JSON
            // holds only that custnumber must be booked to it.
            int numbered = Insert("INSERT INTO T_CuCust (CuStoreId, CuFirstNameTx, CuLastNameTx, CuCustNumberTx_N) VALUES (?, 'Bob', ?, ?)", store, tag, "N" + tag);
            int second = EveDbController.Instance.ExportInspection(store, Inspection("D-" + tag, @"{ ""custnumber"": ""N" + tag + @""" }"));
            Assert.Equal(numbered, EveServiceBooking.GetById(second).SbCustId);
        }
    }
}
