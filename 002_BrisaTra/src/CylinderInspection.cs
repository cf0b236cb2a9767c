/*
 * Holds one cylinder inspection record as flat public fields filled from a JSON object, and
 * converts its customer details into an EveCustomer. The constructor reads each field by its key
 * through JsonHelper.ValueOrDefault and passes a fallback for each field. It builds a nested
 * Customer only when a non-null "customer" entry is present. ToEveCustomer then uses that nested
 * Customer if it exists; otherwise it builds an EveCustomer from the flat customer_* fields,
 * splitting customer_name into first, middle-initial and last parts. Construct first, then
 * convert, because the conversion reads only state that the constructor set.
 */
using System;
using System.Json;

namespace BrisaTra
{
    /// <summary>
    /// All fields are public and mutable, so callers can change any value between construction and
    /// ToEveCustomer. Field initializers are the values you see only when the constructor gets a
    /// null JSON value or stops partway.
    /// </summary>
    public class CylinderInspection
    {

        /// <summary>
        /// TYPE_VISUAL is 1 and TYPE_HYDRO is 2. Nothing in this class compares type or type_next
        /// against them; both are read as raw integers.
        /// </summary>
        public static int TYPE_VISUAL = 1;
        public static int TYPE_HYDRO = 2;
        
        /// <summary>
        /// Identifiers and timestamps are kept exactly as the JSON text supplies them. Nothing is
        /// parsed into DateTime here, so date and date_next keep whatever format the source used.
        /// </summary>
        public string id;
        public string created_at;
        public string modified_at;
        public string title;
        public string number;
        /// <summary>
        /// draft is read with fallback 0, while draft_slot is read with fallback "".
        /// </summary>
        public int draft;
        public string draft_slot;
        /// <summary>
        /// type and type_next are read with fallback 0, which matches neither TYPE_VISUAL nor
        /// TYPE_HYDRO.
        /// </summary>
        public int type;
        public int type_next;
        public string date;
        public string date_next;

        /// <summary>
        /// These status flags start at 0 through their initializers. The constructor reassigns each
        /// one from the JSON with fallback 0, so the initializer matters only when no JSON object
        /// is given.
        /// </summary>
        public int approved = 0;
        public int failed = 0;
        public int deleted = 0;
        public int signed = 0;
        public int emailed = 0;
        public int printed = 0;
        public int exported = 0;

        /// <summary>
        /// The latest mark and the new mark are parallel groups. Only the *_valid members are
        /// integers; month, year, number and stamp stay strings, so a month or year is kept as
        /// text, not parsed into a number.
        /// </summary>
        public string mark_latest_notes;
        public int mark_latest_valid;
        public string mark_latest_month;
        public string mark_latest_year;
        public string mark_latest_number;
        public string mark_latest_stamp;

        public string mark_new_notes;
        public int mark_new_valid;
        public string mark_new_month;
        public string mark_new_year;
        public string mark_new_number;
        public string mark_new_stamp;

        /// <summary>
        /// ring_fitted is read with fallback 0 and ring_color with fallback "". The two are filled
        /// independently, so a colour can be present while ring_fitted is 0.
        /// </summary>
        public int ring_fitted;
        public string ring_color;

        public string notes;

        //-- visual inspections
        public string external_paint_condition;
        /// <summary>
        /// Each external and internal finding is an integer read with fallback 0, plus free-text
        /// notes. Each section carries its own approved and failed pair, separate from the
        /// record-level approved and failed fields.
        /// </summary>
        public string external_color_recognition;
        public int external_scratches_minor;
        public int external_scratches_serious;
        public int external_bulge;
        public int external_dents;
        public string external_notes;
        public int external_approved;
        public int external_failed;

        public int internal_clean_interior;
        public int internal_oxidation_minor;
        public int internal_oxidation_serious;
        public int internal_corrosion_minor;
        public int internal_corrosion_serious;
        public int internal_cracks;
        public int internal_odor;
        public int internal_needs_rumbling;
        public int internal_thread_damage;
        public string internal_notes;
        public int internal_approved;
        public int internal_failed;

        //-- customer
        public Customer customer;
        /// <summary>
        /// customer_id is the only string field whose fallback is null rather than "", so code that
        /// reads it must handle null. The other customer_* fields are the flat copy that
        /// ToEveCustomer uses when the nested customer is absent or ignored.
        /// </summary>
        public string customer_id;
        public int customer_custid;
        public string customer_custnumber;
        public string customer_name;
        public string customer_phone;
        public string customer_email;
        public string customer_country;
        public string customer_city;
        public string customer_address1;
        public string customer_suburb;
        public string customer_state;
        public string customer_postcode;
        
        //-- hydro test
        public double hydro_test_pressure;
        /// <summary>
        /// These unit initializers apply only when no JSON object is given, because the constructor
        /// reassigns all four hydro units.
        /// </summary>
        public string hydro_test_pressure_unit = "MPa";
        public double hydro_water_capacity;
        public string hydro_water_capacity_unit = "L";
        public double hydro_mpe;
        public string hydro_mpe_unit = "CC";
        public double hydro_buret_reading;
        public string hydro_buret_reading_unit = "CC";
        public int hydro_equipment_verified;
        public string hydro_notes;
        public int hydro_approved;
        public int hydro_failed;
        public int hydro_repeat_visual_approved;
        public int hydro_repeat_visual_failed;

        //-- cylinder
        public string cylinder_serial_number;
        public string cylinder_lab_number;
        public string cylinder_model_name;
        public string cylinder_specification;
        public string cylinder_material_name;
        public string cylinder_color;
        public double cylinder_volume;
        /// <summary>
        /// The "L" initializer, and the empty pressure units, survive only a null JSON object; the
        /// constructor reassigns all of them with fallback "".
        /// </summary>
        public string cylinder_volume_unit = "L";
        public double cylinder_fill_pressure = 0;
        public string cylinder_fill_pressure_unit = "";
        public double cylinder_test_pressure = 0;
        public string cylinder_test_pressure_unit = "";
        public string cylinder_manufacturer_name;
        public string cylinder_manufacturer_short_name;
        public string cylinder_manufacture_date;
        /// <summary>
        /// cylinder_manufacture_date is kept as text next to separate integer month and year
        /// fields. The constructor fills all three independently from their own keys, so nothing
        /// here keeps them consistent.
        /// </summary>
        public int cylinder_manufacture_month;
        public int cylinder_manufacture_year;
        public int cylinder_withdrawn;
        public string cylinder_withdrawn_date;

        //-- inspector signature
        public string signature_url;
        /// <summary>
        /// signature_height and signature_width are integers read with fallback 0; signature_url is
        /// text with fallback "".
        /// </summary>
        public int signature_height;
        public int signature_width;
        public string signature_signee_name;
        public string signature_signee_email;
        public string signature_signee_phone;
        public string signature_signee_accreditation_body;
        public string signature_signee_accreditation_number;

        //-- test station
        public string teststation_address1;
        public string teststation_address2;
        public string teststation_city;
        public string teststation_country;
        public string teststation_email;
        public string teststation_phone;
        public string teststation_name;
        public string teststation_postcode;
        public string teststation_state;
        public string teststation_suburb;
        public string teststation_website;
        public string teststation_accreditation_body;
        public string teststation_accreditation_number;

        //-- tester
        public string tester_name;
        public string tester_email;
        public string tester_phone;
        public string tester_accreditation_body;
        public string tester_accreditation_number;

        public string properties;
        /// <summary>
        /// The request metadata fields are text read with fallback "" and are not otherwise
        /// interpreted here.
        /// </summary>
        public string request_ip;
        public string request_country;
        public string request_timezone;

        /// <summary>
        /// Copies each known key from jsonObject into the field of the same name, one
        /// ValueOrDefault call per field. Integers fall back to 0, doubles to 0.0 and text to "",
        /// unless noted otherwise. Keys and field names match one for one, so adding a field means
        /// adding both its declaration and a read line here.
        /// </summary>
        public CylinderInspection(JsonValue jsonObject)
        {
            // Any exception thrown while reading is caught and discarded, so construction still
            // succeeds. Fields read before the failing key are already set; the rest keep their
            // initializers or type defaults.
            try
            {
                // A null jsonObject skips every read, leaving all fields at their initializers.
                // For example, hydro_test_pressure_unit stays "MPa", customer stays null and
                // customer_id stays null.
                if (null != jsonObject)
                {
                    // top level
                    id = JsonHelper.ValueOrDefault(jsonObject, "id", "", true);
                    created_at = JsonHelper.ValueOrDefault(jsonObject, "created_at", "", true);
                    modified_at = JsonHelper.ValueOrDefault(jsonObject, "modified_at", "", true);
                    title = JsonHelper.ValueOrDefault(jsonObject, "title", "", true);
                    number = JsonHelper.ValueOrDefault(jsonObject, "number", "", true);
                    draft = JsonHelper.ValueOrDefault(jsonObject, "draft", 0);
                    draft_slot = JsonHelper.ValueOrDefault(jsonObject, "draft_slot", "", true);
                    type = JsonHelper.ValueOrDefault(jsonObject, "type", 0);
                    type_next = JsonHelper.ValueOrDefault(jsonObject, "type_next", 0);
                    date = JsonHelper.ValueOrDefault(jsonObject, "date", "", true);
                    date_next = JsonHelper.ValueOrDefault(jsonObject, "date_next", "", true);
                    approved = JsonHelper.ValueOrDefault(jsonObject, "approved", 0);
                    failed = JsonHelper.ValueOrDefault(jsonObject, "failed", 0);
                    deleted = JsonHelper.ValueOrDefault(jsonObject, "deleted", 0);
                    signed = JsonHelper.ValueOrDefault(jsonObject, "signed", 0);
                    emailed = JsonHelper.ValueOrDefault(jsonObject, "emailed", 0);
                    printed = JsonHelper.ValueOrDefault(jsonObject, "printed", 0);
                    exported = JsonHelper.ValueOrDefault(jsonObject, "exported", 0);

                    // mark latest
                    mark_latest_notes = JsonHelper.ValueOrDefault(jsonObject, "mark_latest_notes", "", true);
                    mark_latest_valid = JsonHelper.ValueOrDefault(jsonObject, "mark_latest_valid", 0);
                    mark_latest_month = JsonHelper.ValueOrDefault(jsonObject, "mark_latest_month", "", true);
                    mark_latest_year = JsonHelper.ValueOrDefault(jsonObject, "mark_latest_year", "", true);
                    mark_latest_number = JsonHelper.ValueOrDefault(jsonObject, "mark_latest_number", "", true);
                    mark_latest_stamp = JsonHelper.ValueOrDefault(jsonObject, "mark_latest_stamp", "", true);

                    mark_new_notes = JsonHelper.ValueOrDefault(jsonObject, "mark_new_notes", "", true);
                    mark_new_valid = JsonHelper.ValueOrDefault(jsonObject, "mark_new_valid", 0);
                    mark_new_month = JsonHelper.ValueOrDefault(jsonObject, "mark_new_month", "", true);
                    mark_new_year = JsonHelper.ValueOrDefault(jsonObject, "mark_new_year", "", true);
                    mark_new_number = JsonHelper.ValueOrDefault(jsonObject, "mark_new_number", "", true);
                    mark_new_stamp = JsonHelper.ValueOrDefault(jsonObject, "mark_new_stamp", "", true);

                    // ring
                    ring_fitted = JsonHelper.ValueOrDefault(jsonObject, "ring_fitted", 0);
                    ring_color = JsonHelper.ValueOrDefault(jsonObject, "ring_color", "", true);

                    // general
                    notes = JsonHelper.ValueOrDefault(jsonObject, "notes", "", true);

                    // external
                    external_paint_condition = JsonHelper.ValueOrDefault(jsonObject, "external_paint_condition", "", true);
                    external_color_recognition = JsonHelper.ValueOrDefault(jsonObject, "external_color_recognition", "", true);
                    external_scratches_minor = JsonHelper.ValueOrDefault(jsonObject, "external_scratches_minor", 0);
                    external_scratches_serious = JsonHelper.ValueOrDefault(jsonObject, "external_scratches_serious", 0);
                    external_approved = JsonHelper.ValueOrDefault(jsonObject, "external_approved", 0);
                    external_failed = JsonHelper.ValueOrDefault(jsonObject, "external_failed", 0);
                    external_bulge = JsonHelper.ValueOrDefault(jsonObject, "external_bulge", 0);
                    external_dents = JsonHelper.ValueOrDefault(jsonObject, "external_dents", 0);
                    external_notes = JsonHelper.ValueOrDefault(jsonObject, "external_notes", "", true);

                    // internal
                    internal_clean_interior = JsonHelper.ValueOrDefault(jsonObject, "internal_clean_interior", 0);
                    internal_oxidation_minor = JsonHelper.ValueOrDefault(jsonObject, "internal_oxidation_minor", 0);
                    internal_oxidation_serious = JsonHelper.ValueOrDefault(jsonObject, "internal_oxidation_serious", 0);
                    internal_corrosion_minor = JsonHelper.ValueOrDefault(jsonObject, "internal_corrosion_minor", 0);
                    internal_corrosion_serious = JsonHelper.ValueOrDefault(jsonObject, "internal_corrosion_serious", 0);
                    internal_cracks = JsonHelper.ValueOrDefault(jsonObject, "internal_cracks", 0);
                    internal_odor = JsonHelper.ValueOrDefault(jsonObject, "internal_odor", 0);
                    internal_needs_rumbling = JsonHelper.ValueOrDefault(jsonObject, "internal_needs_rumbling", 0);
                    internal_thread_damage = JsonHelper.ValueOrDefault(jsonObject, "internal_thread_damage", 0);
                    internal_notes = JsonHelper.ValueOrDefault(jsonObject, "internal_notes", "", true);
                    internal_approved = JsonHelper.ValueOrDefault(jsonObject, "internal_approved", 0);
                    internal_failed = JsonHelper.ValueOrDefault(jsonObject, "internal_failed", 0);

                    // customer
                    if (jsonObject.ContainsKey("customer") && null != jsonObject["customer"])
                    {
                        // The nested Customer is built only when the key exists and the value read
                        // for it is not null. Otherwise customer stays null, and ToEveCustomer
                        // falls back to the flat customer_* fields.
                        customer = new Customer(jsonObject["customer"]);
                    }
                    customer_id = JsonHelper.ValueOrDefault(jsonObject, "customer_id", null, true);
                    customer_custid = JsonHelper.ValueOrDefault(jsonObject, "customer_custid", 0);
                    customer_custnumber = JsonHelper.ValueOrDefault(jsonObject, "customer_custnumber", "", true);
                    customer_name = JsonHelper.ValueOrDefault(jsonObject, "customer_name", "", true);
                    customer_phone = JsonHelper.ValueOrDefault(jsonObject, "customer_phone", "", true);
                    customer_email = JsonHelper.ValueOrDefault(jsonObject, "customer_email", "", true);
                    customer_country = JsonHelper.ValueOrDefault(jsonObject, "customer_country", "", true);
                    customer_city = JsonHelper.ValueOrDefault(jsonObject, "customer_city", "", true);
                    customer_address1 = JsonHelper.ValueOrDefault(jsonObject, "customer_address1", "", true);
                    customer_suburb = JsonHelper.ValueOrDefault(jsonObject, "customer_suburb", "", true);
                    customer_state = JsonHelper.ValueOrDefault(jsonObject, "customer_state", "", true);
                    customer_postcode = JsonHelper.ValueOrDefault(jsonObject, "customer_postcode", "", true);

                    // hydro test
                    hydro_test_pressure = JsonHelper.ValueOrDefault(jsonObject, "hydro_test_pressure", 0.0d);
                    // The fallback here is "", not the "MPa" initializer, and the water capacity
                    // unit below likewise falls back to "", not "L". The MPE and buret units fall
                    // back to "CC", which matches their initializers.
                    hydro_test_pressure_unit = JsonHelper.ValueOrDefault(jsonObject, "hydro_test_pressure_unit", "", true);
                    hydro_water_capacity = JsonHelper.ValueOrDefault(jsonObject, "hydro_water_capacity", 0.0d);
                    hydro_water_capacity_unit = JsonHelper.ValueOrDefault(jsonObject, "hydro_water_capacity_unit", "", true);
                    hydro_mpe = JsonHelper.ValueOrDefault(jsonObject, "hydro_mpe", 0.0d);
                    hydro_mpe_unit = JsonHelper.ValueOrDefault(jsonObject, "hydro_mpe_unit", "CC", true);
                    hydro_buret_reading = JsonHelper.ValueOrDefault(jsonObject, "hydro_buret_reading", 0.0d);
                    hydro_buret_reading_unit = JsonHelper.ValueOrDefault(jsonObject, "hydro_buret_reading_unit", "CC", true);
                    hydro_equipment_verified = JsonHelper.ValueOrDefault(jsonObject, "hydro_equipment_verified", 0);
                    hydro_notes = JsonHelper.ValueOrDefault(jsonObject, "hydro_notes", "", true);
                    hydro_approved = JsonHelper.ValueOrDefault(jsonObject, "hydro_approved", 0);
                    hydro_failed = JsonHelper.ValueOrDefault(jsonObject, "hydro_failed", 0);
                    hydro_repeat_visual_approved = JsonHelper.ValueOrDefault(jsonObject, "hydro_repeat_visual_approved", 0);
                    hydro_repeat_visual_failed = JsonHelper.ValueOrDefault(jsonObject, "hydro_repeat_visual_failed", 0);

                    // cylinder
                    cylinder_serial_number = JsonHelper.ValueOrDefault(jsonObject, "cylinder_serial_number", "", true);
                    cylinder_lab_number = JsonHelper.ValueOrDefault(jsonObject, "cylinder_lab_number", "", true);
                    cylinder_model_name = JsonHelper.ValueOrDefault(jsonObject, "cylinder_model_name", "", true);
                    cylinder_specification = JsonHelper.ValueOrDefault(jsonObject, "cylinder_specification", "", true);
                    cylinder_material_name = JsonHelper.ValueOrDefault(jsonObject, "cylinder_material_name", "", true);
                    cylinder_color = JsonHelper.ValueOrDefault(jsonObject, "cylinder_color", "", true);
                    cylinder_volume = JsonHelper.ValueOrDefault(jsonObject, "cylinder_volume", 0.0d);
                    // As with the hydro units, the volume unit falls back to "" rather than its
                    // "L" initializer, and both pressure units also fall back to "".
                    cylinder_volume_unit = JsonHelper.ValueOrDefault(jsonObject, "cylinder_volume_unit", "", true);
                    cylinder_fill_pressure = JsonHelper.ValueOrDefault(jsonObject, "cylinder_fill_pressure", 0.0d);
                    cylinder_fill_pressure_unit = JsonHelper.ValueOrDefault(jsonObject, "cylinder_fill_pressure_unit", "", true);
                    cylinder_test_pressure = JsonHelper.ValueOrDefault(jsonObject, "cylinder_test_pressure", 0.0d);
                    cylinder_test_pressure_unit = JsonHelper.ValueOrDefault(jsonObject, "cylinder_test_pressure_unit", "", true);
                    cylinder_manufacturer_name = JsonHelper.ValueOrDefault(jsonObject, "cylinder_manufacturer_name", "", true);
                    cylinder_manufacturer_short_name = JsonHelper.ValueOrDefault(jsonObject, "cylinder_manufacturer_short_name", "", true);
                    cylinder_manufacture_date = JsonHelper.ValueOrDefault(jsonObject, "cylinder_manufacture_date", "", true);
                    cylinder_manufacture_month = JsonHelper.ValueOrDefault(jsonObject, "cylinder_manufacture_month", 0);
                    cylinder_manufacture_year = JsonHelper.ValueOrDefault(jsonObject, "cylinder_manufacture_year", 0);
                    cylinder_withdrawn = JsonHelper.ValueOrDefault(jsonObject, "cylinder_withdrawn", 0);
                    cylinder_withdrawn_date = JsonHelper.ValueOrDefault(jsonObject, "cylinder_withdrawn_date", "", true);

                    // signature
                    signature_url = JsonHelper.ValueOrDefault(jsonObject, "signature_url", "", true);
                    signature_height = JsonHelper.ValueOrDefault(jsonObject, "signature_height", 0);
                    signature_width = JsonHelper.ValueOrDefault(jsonObject, "signature_width", 0);
                    signature_signee_name = JsonHelper.ValueOrDefault(jsonObject, "signature_signee_name", "", true);
                    signature_signee_email = JsonHelper.ValueOrDefault(jsonObject, "signature_signee_email", "", true);
                    signature_signee_phone = JsonHelper.ValueOrDefault(jsonObject, "signature_signee_phone", "", true);
                    signature_signee_accreditation_body = JsonHelper.ValueOrDefault(jsonObject, "signature_signee_accreditation_body", "", true);
                    signature_signee_accreditation_number = JsonHelper.ValueOrDefault(jsonObject, "signature_signee_accreditation_number", "", true);

                    // test station
                    teststation_address1 = JsonHelper.ValueOrDefault(jsonObject, "teststation_address1", "", true);
                    teststation_address2 = JsonHelper.ValueOrDefault(jsonObject, "teststation_address2", "", true);
                    teststation_city = JsonHelper.ValueOrDefault(jsonObject, "teststation_city", "", true);
                    teststation_country = JsonHelper.ValueOrDefault(jsonObject, "teststation_country", "", true);
                    teststation_email = JsonHelper.ValueOrDefault(jsonObject, "teststation_email", "", true);
                    teststation_phone = JsonHelper.ValueOrDefault(jsonObject, "teststation_phone", "", true);
                    teststation_name = JsonHelper.ValueOrDefault(jsonObject, "teststation_name", "", true);
                    teststation_postcode = JsonHelper.ValueOrDefault(jsonObject, "teststation_postcode", "", true);
                    teststation_state = JsonHelper.ValueOrDefault(jsonObject, "teststation_state", "", true);
                    teststation_suburb = JsonHelper.ValueOrDefault(jsonObject, "teststation_suburb", "", true);
                    teststation_website = JsonHelper.ValueOrDefault(jsonObject, "teststation_website", "", true);
                    teststation_accreditation_body = JsonHelper.ValueOrDefault(jsonObject, "teststation_accreditation_body", "", true);
                    teststation_accreditation_number = JsonHelper.ValueOrDefault(jsonObject, "teststation_accreditation_number", "", true);

                    // tester
                    tester_name = JsonHelper.ValueOrDefault(jsonObject, "tester_name", "", true);
                    tester_email = JsonHelper.ValueOrDefault(jsonObject, "tester_email", "", true);
                    tester_phone = JsonHelper.ValueOrDefault(jsonObject, "tester_phone", "", true);
                    tester_accreditation_body = JsonHelper.ValueOrDefault(jsonObject, "tester_accreditation_body", "", true);
                    tester_accreditation_number = JsonHelper.ValueOrDefault(jsonObject, "tester_accreditation_number", "", true);

                    request_ip = JsonHelper.ValueOrDefault(jsonObject, "request_ip", "", true);
                    request_country = JsonHelper.ValueOrDefault(jsonObject, "request_country", "", true);
                    request_timezone = JsonHelper.ValueOrDefault(jsonObject, "request_timezone", "", true);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns an EveCustomer built from the nested Customer when one was parsed and
        /// ignorecustomer is false. Otherwise it builds one from the flat customer_* fields.
        /// Passing true forces the flat path even when a nested Customer exists.
        /// </summary>
        public EveCustomer ToEveCustomer(bool ignorecustomer = false)
        {
            EveCustomer o = null;
            if (false == ignorecustomer && null != customer)
            {
                // Conversion is handed entirely to Customer.ToEveCustomer, so none of the name
                // splitting or address mapping below applies on this path.
                o = customer.ToEveCustomer();
            }
            else
            {
                o = new EveCustomer();
                // The three name parts start as empty strings, so they are non-null even when
                // customer_name is null or empty and the split is skipped. The Trim calls below
                // rely on this for any part that no branch assigns.
                o.CuFirstNameTx = string.Empty;
                o.CuMiddleInitialTx = string.Empty;
                o.CuLastNameTx = string.Empty;
                // Name receives the whole unsplit customer_name, which may be null or empty.
                o.Name = customer_name;
                if (!string.IsNullOrEmpty(customer_name))
                {
                    // Splitting on a single space keeps empty entries, so repeated spaces add
                    // parts. "Ann  Lee" with two spaces gives ["Ann", "", "Lee"], the three-part
                    // case: the middle initial ends up empty and Lee becomes the last name. Split
                    // returns at least one element, so one of the branches below always runs.
                    String[] s = customer_name.Split(' ');
                    if (s.Length == 1)
                    {
                        // A single word becomes the first name, and the middle and last parts stay
                        // empty.
                        o.CuFirstNameTx = s[0];
                    }
                    else if (s.Length == 2)
                    {
                        o.CuFirstNameTx = s[0];
                        o.CuLastNameTx = s[1];
                    }
                    else if (s.Length == 3)
                    {
                        // Three parts map in order to first, middle and last. "Ann Marie Lee"
                        // gives Ann, then M after the truncation below, then Lee.
                        o.CuFirstNameTx = s[0];
                        o.CuMiddleInitialTx = s[1];
                        o.CuLastNameTx = s[2];
                    }
                    else if (s.Length > 3)
                    {
                        // With four or more parts, everything from the third part onward is joined
                        // into the last name, each piece followed by a space. "Ann Marie van Lee"
                        // builds "van Lee " here, which the Trim below turns into "van Lee".
                        o.CuFirstNameTx = s[0];
                        o.CuMiddleInitialTx = s[1];
                        for (int x = 2; x < s.Length; x++)
                        {
                            o.CuLastNameTx = o.CuLastNameTx + s[x] + " ";
                        }
                    }
                    o.CuFirstNameTx = o.CuFirstNameTx.Trim();
                    o.CuMiddleInitialTx = o.CuMiddleInitialTx.Trim();
                    // Only the first character of the trimmed middle part is kept, so "Marie"
                    // becomes "M". An empty middle part stays empty.
                    if (o.CuMiddleInitialTx.Length > 1)
                    {
                        o.CuMiddleInitialTx = o.CuMiddleInitialTx.Substring(0, 1);
                    }
                    o.CuLastNameTx = o.CuLastNameTx.Trim();
                }
                // Suburb goes to CuAddress3Tx and city to CuAddress4Tx. CuAddress2Tx,
                // customer_state and customer_country are not set on this path.
                o.CuAddress1Tx = customer_address1;
                o.CuAddress3Tx = customer_suburb;
                o.CuAddress4Tx = customer_city;
                o.CuPostcodeTx = customer_postcode;
                o.CuTelMobileTx = customer_phone;
                o.CuEMailTx = customer_email;
            }
            return o;
        }
    }
}
