/*
 * Parses one inspection record from JSON and checks how the constructor converts its fields.
 * Numbers become strings and strings become numbers where the model's types differ. A null unit
 * gets a default, and the nested customer object is parsed as well. Both paths of ToEveCustomer
 * are then checked: with false the values come from the nested customer, and with true they come
 * from the flat customer_name and customer_email fields.
 */
using System.Json;
using BrisaTra;
using Xunit;

namespace BraneZa.Tests
{
    public class InspectionJsonTests
    {
        [Fact]
        public void InspectionAndItsCustomerGiveTheValuesTheExportUses()
        {
            CylinderInspection inspection = new CylinderInspection(JsonValue.Parse(@"{
                ""id"": ""a1"", ""number"": ""C-100"", ""title"": ""Annual"", ""draft"": 0, ""approved"": 1, ""type"": 2,
                ""date"": ""2026-03-07"", ""date_next"": ""2027-03-07"", ""ring_fitted"": 1, ""ring_color"": ""green"",
                ""mark_latest_month"": 4, ""mark_latest_year"": ""2019"", ""hydro_mpe"": 0.5, ""hydro_mpe_unit"": null,
                ""cylinder_volume"": 12.2, ""cylinder_fill_pressure"": ""232"", ""cylinder_test_pressure"": ""300.5"",
                ""cylinder_serial_number"": ""SN-9"",
                ""customer_name"": ""Ann Marie Lee"", ""customer_email"": ""ann@example.test"",
                ""customer"": { ""custid"": ""17"", ""custnumber"": 1042, ""firstname"": ""Ann"", ""lastname"": ""Lee"", ""gender"": ""f"", ""city"": ""Nelson"" }
            }"));

            Assert.Equal("a1", inspection.id);
            Assert.Equal(1, inspection.approved);
            Assert.Equal(2, inspection.type);
            // The month arrives as a JSON number and is held as a string.
            Assert.Equal("4", inspection.mark_latest_month);
            Assert.Equal(0.5, inspection.hydro_mpe);
            // The unit is null in the JSON and comes back as "CC".
            Assert.Equal("CC", inspection.hydro_mpe_unit);
            Assert.Equal(12.2, inspection.cylinder_volume);
            // The pressures arrive as JSON strings and are turned into numbers, including the
            // decimal test pressure.
            Assert.Equal(232, inspection.cylinder_fill_pressure);
            Assert.Equal(300.5, inspection.cylinder_test_pressure);
            // custid is a JSON string and custnumber a number, and each comes back as the other
            // type.
            Assert.Equal(17, inspection.customer.custid);
            Assert.Equal("1042", inspection.customer.custnumber);

            EveCustomer fromCustomer = inspection.ToEveCustomer(false);
            Assert.Equal("Ann", fromCustomer.CuFirstNameTx);
            Assert.Equal("Nelson", fromCustomer.CuAddress4Tx);
            // The gender "f" maps to sex id 1.
            Assert.Equal(1, fromCustomer.CuSexId);

            EveCustomer fromFlatFields = inspection.ToEveCustomer(true);
            Assert.Equal("Ann", fromFlatFields.CuFirstNameTx);
            // The flat name has three words. The middle word gives the initial and the last word
            // gives the last name.
            Assert.Equal("M", fromFlatFields.CuMiddleInitialTx);
            Assert.Equal("Lee", fromFlatFields.CuLastNameTx);
            Assert.Equal("ann@example.test", fromFlatFields.CuEMailTx);
        }
    }
}
