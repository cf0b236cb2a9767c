using System.Json;

namespace BrisaTra
{

	/// <summary>
	/// Represents a customer from the Eve database now since 1.7 we also saving it in the BraneZa mRo database.
	/// </summary>
	public class Customer
	{
		public int custid;
		public string custnumber;
		public string name;
		public string firstname;
		public string middlename;
		public string lastname;
		public string knownas;
		public string gender;
		public string address1;
		public string address2;
		public string suburb;
		public string city;
		public string postcode;
		public int country_id;
		public string country;
		public string phone_home;
		public string phone_work;
		public string phone_mobile;
		public string email;

		/// <summary>
		/// Default constructor for an Customer.
		/// </summary>
		public Customer()
		{
		}

		/// <summary>
		/// Create an Customer from a JSON Value.
		/// </summary>
		public Customer(JsonValue jsonCustomer)
		{
			// A null argument leaves every field at its type default: strings null, ids 0. Only a
			// parsed object gets the empty-string fallbacks.
			if (jsonCustomer!=null)
			{
				custid = JsonHelper.ValueOrDefault(jsonCustomer, "custid", 0);
				custnumber = JsonHelper.ValueOrDefault(jsonCustomer, "custnumber", "", true);
				firstname = JsonHelper.ValueOrDefault(jsonCustomer, "firstname", "", true);
				middlename = JsonHelper.ValueOrDefault(jsonCustomer, "middlename", "", true);
				lastname = JsonHelper.ValueOrDefault(jsonCustomer, "lastname", "", true);
				name = JsonHelper.ValueOrDefault(jsonCustomer, "name", "", true);
				knownas = JsonHelper.ValueOrDefault(jsonCustomer, "knownas", "", true);
				gender = JsonHelper.ValueOrDefault(jsonCustomer, "gender", "", true);
				address1 = JsonHelper.ValueOrDefault(jsonCustomer, "address1", "", true);
				address2 = JsonHelper.ValueOrDefault(jsonCustomer, "address2", "", true);
				suburb = JsonHelper.ValueOrDefault(jsonCustomer, "suburb", "", true);
				city = JsonHelper.ValueOrDefault(jsonCustomer, "city", "", true);
				postcode = JsonHelper.ValueOrDefault(jsonCustomer, "postcode", "", true);
				country_id = JsonHelper.ValueOrDefault(jsonCustomer, "country_id", 0);
				country = JsonHelper.ValueOrDefault(jsonCustomer, "country", "", true);
				phone_home = JsonHelper.ValueOrDefault(jsonCustomer, "phone_home", "", true);
				phone_work = JsonHelper.ValueOrDefault(jsonCustomer, "phone_work", "", true);
				phone_mobile = JsonHelper.ValueOrDefault(jsonCustomer, "phone_mobile", "", true);
				email = JsonHelper.ValueOrDefault(jsonCustomer, "email", "", true);
				this.FixFields();
			}
		}

		/// <summary>
		/// Create an Customer from an EveCustomer object.
		/// </summary>
		public Customer(EveCustomer eveCustomer)
		{
			if (eveCustomer!=null)
			{
				custid = eveCustomer.CuCustId;
				custnumber = eveCustomer.CuCustNumberTx;
				firstname = eveCustomer.CuFirstNameTx;
				middlename = eveCustomer.CuMiddleInitialTx;
				lastname = eveCustomer.CuLastNameTx;
				knownas = eveCustomer.CuKnownAsTx;
				// CuSexId 1 maps to "f", 2 to "m", and any other value to empty. ToEveCustomer
				// maps these back the same way.
				if (eveCustomer.CuSexId == 1)
				{
					gender = "f";
				} 
				else if (eveCustomer.CuSexId == 2)
				{
					gender = "m";
				} 
				else
				{
					gender = string.Empty;
				}

				// The database has two versions of their address display fields.
				// Display 1: Supplied fields: CuAddress1Tx CuAddress2Tx CuAddress3Tx CuAddress4Tx CuPostcodeTx
				// Display 2: Supplied fields: CuAddress1Tx CuAddress2Tx CuAddress3Tx CuPostcodeTx
				// So we just test for finding CuAddress4Tx this is first to use the fields for Style 1.
				if (!string.IsNullOrEmpty(eveCustomer.CuAddress4Tx))
				{
					address1 = eveCustomer.CuAddress1Tx;
					address2 = eveCustomer.CuAddress2Tx;
					suburb = eveCustomer.CuAddress3Tx;
					city = eveCustomer.CuAddress4Tx;
				} 
				else
				{
					// Otherwise we assume style 2 of the display fields.
					address1 = eveCustomer.CuAddress1Tx;
					// In this layout address2 is never assigned and stays null. CuAddress2Tx is
					// read as the suburb instead.
					suburb = eveCustomer.CuAddress2Tx;
					city = eveCustomer.CuAddress3Tx;
				}

				postcode = eveCustomer.CuPostcodeTx;
				country_id = eveCustomer.CyCountryId;
				country = eveCustomer.CyCountryTx;
				phone_home = eveCustomer.CuTelHomeTx;
				phone_work = eveCustomer.CuTelWorkTx;
				phone_mobile = eveCustomer.CuTelMobileTx;
				email = eveCustomer.CuEMailTx;
				this.FixFields();
			}
		}

		public void FixFields()
		{
		}


		/// <summary>
		/// Create an EveCustomer object from an Customer.
		/// </summary>
		public EveCustomer ToEveCustomer()
		{
			EveCustomer eveCustomer = new EveCustomer();
			eveCustomer.CuCustId = custid;
			eveCustomer.CuCustNumberTx = custnumber;
			// The store id is always written as 0, because Customer does not hold it.
			eveCustomer.CuStoreId = 0;
			eveCustomer.CuFirstNameTx = firstname;
			eveCustomer.CuMiddleInitialTx = middlename;
			eveCustomer.CuLastNameTx = lastname;
			eveCustomer.CuKnownAsTx = knownas;
			eveCustomer.CuAddress1Tx = address1;
			eveCustomer.CuAddress2Tx = address2;
			// This always writes the four-line layout. Whenever city is non-empty, the EveCustomer
			// constructor reads the record back as style 1.
			eveCustomer.CuAddress3Tx = suburb;
			eveCustomer.CuAddress4Tx = city;
			eveCustomer.CuPostcodeTx = postcode;
			eveCustomer.CuTelHomeTx = phone_home;
			eveCustomer.CuTelWorkTx = phone_work;
			eveCustomer.CuTelMobileTx = phone_mobile;
			eveCustomer.CuEMailTx = email;
			// Only the id goes back. This writes CuCountryId, while reading takes CyCountryId. The
			// country text has no target here.
			eveCustomer.CuCountryId = country_id;
			// Only the JSON constructor fills name. A Customer built from an EveCustomer passes
			// null here.
			eveCustomer.Name = name;
			
			if (string.IsNullOrEmpty(gender))
			{
				eveCustomer.CuSexId = 0;		
			} 
			else
			{
				// The comparison is case-sensitive. Any non-empty value other than "m", such as
				// "M" or "x", becomes 1.
				eveCustomer.CuSexId = (gender == "m") ? 2 : 1;
			}
			
			return eveCustomer;
		}

		/// <summary>
		/// Create an JSON object from an Customer.
		/// </summary>
		public JsonObject ToJson()
		{
			JsonObject customer = new JsonObject();
			customer["custid"] = custid;
			customer["custnumber"] = custnumber;
			customer["name"] = name;
			customer["firstname"] = firstname;
			customer["middlename"] = middlename;
			customer["lastname"] = lastname;
			customer["knownas"] = knownas;
			customer["gender"] = gender;
			customer["address1"] = address1;
			customer["address2"] = address2;
			customer["suburb"] = suburb;
			customer["city"] = city;
			customer["postcode"] = postcode;
			customer["country_id"] = country_id;
			customer["country"] = country;
			customer["phone_home"] = phone_home;
			customer["phone_work"] = phone_work;
			customer["phone_mobile"] = phone_mobile;
			customer["email"] = email;
			return customer;
		}
	}
}
