using System;
using System.IO;
using System.Reflection;
using System.Data.SQLite;

namespace BrisaTra
{
	/// <summary>
	/// Controller for the Boss' sqlite file.
	/// </summary>
	public sealed class BraneZaDbController: WithError
	{
		private SQLiteConnection connection = null;
		static string filename = AppDomain.CurrentDomain.BaseDirectory + "\\braneza.db";
		static string connectionStringReadOnly = String.Empty;
		static string connectionStringReadWrite = String.Empty;

		/// <summary>
		/// Accessor for singleton instance.
		/// </summary>
		public static BraneZaDbController Instance
		{
			get =>  lazy.Value;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private BraneZaDbController()
		{
			BuildConnectionString();
		}

		/// <summary>
		/// Create the connection strings for reading and for writing to the database.
		/// </summary>
		private void BuildConnectionString()
		{
			// FailIfMissing makes Open fail instead of creating an empty file with no tables. Only
			// Create builds the schema.
			connectionStringReadOnly = String.Format("Data Source={0};Version=3;FailIfMissing=True;Read Only=True;", filename);
			connectionStringReadWrite = String.Format("Data Source={0};Version=3;FailIfMissing=True;", filename);
		}
		
		/// <summary>
		/// Accessor for database connection.
		/// </summary>
		public SQLiteConnection Connection { get => connection; }

		/// <summary>
		/// Make that there is a database connection. 
		/// If it does not exist it tries to create it.
		/// Throws an exception otherwise.
		/// </summary>
		public bool EnsureConnection(bool readWrite = true)
		{
			
			if (!FileExists())
			{
				if (!Create())
				{
					throw new Exception(GetError());
				}
			}
				
			// A connection that is already open is kept as it is, even if it was opened in the
			// other mode than readWrite requests.
			if (!IsOpen())
			{
				if (!Open(readWrite))
				{
					throw new Exception(BraneZaErrors.ServiceDatabaseConnectionError);
				}
			}

			return true;
		}

		/// <summary>
		/// Does the databse file exist?
		/// </summary>
		public bool FileExists()
		{
			return File.Exists(filename);
		}

		/// <summary>
		/// Return the path to the databse file.
		/// </summary>
		public string GetFilename()
		{
			return BraneZaDbController.filename;
		}

		/// <summary>
		/// Create the empty database.
		/// </summary>
		public bool Create()
		{
			ResetError();
			
			var bSuccessful = false;
			try
			{
				// The connection is closed first so that its file handle does not block the
				// delete. If the file is absent, File.Delete does nothing.
				Close();
				File.Delete(BraneZaDbController.filename);
				SQLiteConnection.CreateFile(BraneZaDbController.filename);

				if (Open())
				{
					string HISTORY_CREATE = "CREATE TABLE history (rowid INTEGER PRIMARY KEY, timestamp REAL, created TEXT, name TEXT, number TEXT, activity TEXT," +
					                        " status TEXT, notes TEXT, filepath TEXT, url TEXT);";
					using (SQLiteCommand command = new SQLiteCommand(HISTORY_CREATE, connection))
					{
						// Each statement overwrites bSuccessful. The version row is therefore
						// inserted whenever the last CREATE reports zero rows.
						if (command.ExecuteNonQuery() == 0)
						{
							bSuccessful = true;
						}
						else
						{
							bSuccessful = false;
							SetError("Could not create table History.");
						}
					}

					string HISTORY_CREATE_INDEX = "CREATE INDEX idx_history_timestamp on history (timestamp);";
					using (SQLiteCommand command = new SQLiteCommand(HISTORY_CREATE_INDEX, connection))
					{
						if (command.ExecuteNonQuery() == 0)
						{
							bSuccessful = true;
						}
						else
						{
							bSuccessful = false;
							SetError("Could not create index idx_history_timestamp.");
						}
					}

					string SETTINGS_CREATE = "CREATE TABLE settings (rowid INTEGER PRIMARY KEY, key TEXT, value TEXT);";
					using (SQLiteCommand command = new SQLiteCommand(SETTINGS_CREATE, connection))
					{
						if (command.ExecuteNonQuery() == 0)
						{
							bSuccessful = true;
						}
						else
						{
							bSuccessful = false;
							SetError("Could not create table Settings.");
						}
					}

					string SETTINGS_CREATE_INDEX = "CREATE INDEX idx_settings_key on settings (key);";
					using (SQLiteCommand command = new SQLiteCommand(SETTINGS_CREATE_INDEX, connection))
					{
						if (command.ExecuteNonQuery() == 0)
						{
							bSuccessful = true;
						}
						else
						{
							bSuccessful = false;
							SetError("Could not create index on table History idx_settings_key.");
						}
					}

					string VERSION_CREATE = "CREATE TABLE version (rowid INTEGER PRIMARY KEY, created TEXT, version TEXT);";
					using (SQLiteCommand command = new SQLiteCommand(VERSION_CREATE, connection))
					{
						if (command.ExecuteNonQuery() == 0)
						{
							bSuccessful = true;
						}
						else
						{
							bSuccessful = false;
							SetError("Could not create table version.");
						}
					}

					if (bSuccessful)
					{
						// Insert Version
						using (SQLiteCommand command = new SQLiteCommand("INSERT INTO version (created, version) VALUES (@CREATED, @VERSION)", connection))
						{
							String version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
							// The creation time is stored as UTC text in "yyyy-MM-dd HH:mm:ss"
							// format.
							command.Parameters.Add(new SQLiteParameter("@CREATED", DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss")));
							command.Parameters.Add(new SQLiteParameter("@VERSION", version));
							command.ExecuteNonQuery( );
						}
					}
				} // Open database
			} // try
			catch (SQLiteException e) // Should be thrown when the database doesn't exist.
			{
				SetError(e.Message);
			}
			catch (Exception e)
			{
				SetError(e.Message);
			}

			return bSuccessful;
		}

		/// <summary>
		/// Is open?
		/// </summary>
		public bool IsOpen()
		{
			return connection != null && connection.State == System.Data.ConnectionState.Open;
		}

		/// <summary>
		/// Is it closed?
		/// It is different from not open.
		/// </summary>
		public bool IsClosed()
		{
			// A connection that is connecting or broken is neither open nor closed, so both checks
			// return false.
			return (connection == null || (connection != null && connection.State == System.Data.ConnectionState.Closed));
		}

		/// <summary>
		/// Open the database for read-only or read-write.
		/// </summary>
		public bool Open(bool readWrite = true)
		{
			ResetError();

			bool bSuccessful = false;
			try
			{
				// Each call discards the current connection, so the new one always has the
				// requested mode.
				Close();
				
				if (readWrite)
				{
					this.connection = new SQLiteConnection(connectionStringReadWrite);
				}
				else
				{
					this.connection = new SQLiteConnection(connectionStringReadOnly);
				}

				if (this.connection != null)
				{
					this.connection.Open();
					bSuccessful = true;
				}
			}
			catch (SQLiteException e) // Should be thrown when the database doesn't exist.
			{
				SetError(e.Message);
			}
			catch (Exception e)
			{
				SetError(e.Message);
			}

			return bSuccessful;
		}
		
		/// <summary>
		/// Close the database.
		/// </summary>
		public void Close()
		{
			ResetError();

			try
			{
				if (this.connection != null)
				{
					this.connection.Dispose();
					this.connection = null;
					// Clearing the pools releases pooled handles, so the file can be deleted after
					// Close.
					SQLiteConnection.ClearAllPools();
				}
			}
			catch (SQLiteException e)
			{
				SetError(e.Message);
			}
			catch (Exception e)
			{
				SetError(e.Message);
			}
		}

		/// <summary>
		/// Recreate an empty database
		/// </summary>
		public bool Reset()
		{
			bool isSuccessful = false;
			
			ResetError();

			try
			{
				Close();
				// Forcing finalizers frees SQLite handles still held by undisposed objects, which
				// would otherwise keep the file locked for the delete.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				File.Delete(BraneZaDbController.filename);
				isSuccessful = Create();
			}
			catch (SQLiteException e)
			{
				SetError(e.Message);
			}
			catch (Exception e)
			{
				SetError(e.Message);
			}

			return isSuccessful;
		}

		/// <summary>
		/// Get a setting from the database.
		/// </summary>
		/// <param name="key"></param>
		/// <returns>null if doesn't exist.</returns>
		public string GetSetting(string key)
		{
			ResetError();

			string value = null;
			// Without an open connection this returns null, the same as a missing key. Only the
			// error state tells the two cases apart.
			if (IsOpen())
			{
				using (SQLiteCommand command = new SQLiteCommand("SELECT value from settings WHERE key = @KEY;", Connection))
				{
					command.Parameters.Add(new SQLiteParameter("@KEY", key));
					using (SQLiteDataReader dataReader = command.ExecuteReader())
					{
						// The key column is not unique. With duplicates, only the first row
						// returned is used.
						if (dataReader.Read())
						{
							// A NULL stored value comes back as an empty string, not null.
							value = dataReader[0].ToString();
						}
					}
				}
			}
			else
			{
				SetError("No database connection.");
			}

			
			return value;
		}

		/// <summary>
		/// Set value in settings table..
		/// </summary>
		public bool SetSetting(string key, string value)
        {
	        ResetError();

	        bool wasSuccessful = false;
	        if (IsOpen()) 
	        {

		        // First look to see if it exists
		        bool exists = false;
		        // The existence check and the write are separate statements with no transaction.
		        // UPDATE changes every row with this key.
		        using (SQLiteCommand command = new SQLiteCommand("SELECT rowid from settings WHERE key = @KEY;", Connection))
		        {
			        command.Parameters.Add(new SQLiteParameter("@KEY", key));
			        using (SQLiteDataReader dataReader = command.ExecuteReader())
			        {
				        exists = dataReader.HasRows;
			        }
		        }

		        string sql = "";
		        if (exists)
		        {
			        sql = "UPDATE settings SET value = @VALUE WHERE key = @KEY";
		        }
		        else
		        {
			        sql = "INSERT INTO settings (key, value) VALUES (@KEY,@VALUE)";
		        }

		        // Run the SQL
		        using (SQLiteCommand command = new SQLiteCommand(sql, Connection))
		        {
			        command.Parameters.Add(new SQLiteParameter("@KEY", key));
			        command.Parameters.Add(new SQLiteParameter("@VALUE", value));
			        // Success means at least one row changed.
			        if (command.ExecuteNonQuery() > 0)
			        {
				        wasSuccessful = true;
			        }
		        }
	        }
	        else
	        {
		        SetError("No database connection.");
	        }

	        return wasSuccessful;
        }

		/// <summary>
		/// Get the timestamp of the last time all customers were synced (Output from the Eve Central API).
		/// </summary>
		public string GetTimestampLastCustomerSync()
		{
			string timestamp = GetSetting("timestamp.sync.customers");
			if (string.IsNullOrEmpty(timestamp))
			{
				// When no sync has been recorded, a fixed early date is returned so the first sync
				// starts from it.
				timestamp = "1900-01-01 00:00:00";
			}
			return timestamp;
		}

		/// <summary>
		/// Get the UTC timestamp of the last time all customers were synced (Output from the Eve Central API).
		/// </summary>
		public string GetTimestampLastCustomerSyncAsUtc()
		{
			string timestamp = GetSetting("timestamp.sync.customers");
			if (string.IsNullOrEmpty(timestamp))
			{
				timestamp = "1900-01-01 00:00:00";
			}

			// The stored text is local time, because the setter uses DateTime.Now. Parse gives an
			// unspecified Kind, which ToUniversalTime treats as local. For example, 12:00:00 at
			// UTC+10 returns 02:00:00.
			DateTime time = DateTime.Parse(timestamp);
			time = time.ToUniversalTime();
			return time.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Set the timestamp that all customers were last synced (for Eve Central API).
		/// </summary>
		public bool SetTimestampLastCustomerSync(string timestamp = null)
		{
			if (string.IsNullOrEmpty(timestamp))
			{
				// The default is local time, not UTC. The AsUtc getters convert it when reading.
				timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			}
			return SetSetting("timestamp.sync.customers", timestamp);
		}

		/// <summary>
		/// Get the timestamp of the last time all inspections were synced (Output from the Eve Central API).
		/// </summary>
		public string GetTimestampLastInspectionSync()
		{
			string timestamp = GetSetting("timestamp.sync.inspections");
			if (string.IsNullOrEmpty(timestamp))
			{
				timestamp = "1900-01-01 00:00:00";
			}
			return timestamp;
		}

		/// <summary>
		/// Get the UTC timestamp of the last time all inspections were synced (Output from the Eve Central API).
		/// </summary>
		public string GetTimestampLastInspectionSyncAsUtc()
		{
			string timestamp = GetSetting("timestamp.sync.inspections");
			if (string.IsNullOrEmpty(timestamp))
			{
				timestamp = "1900-01-01 00:00:00";
			}

			// This converts from local to UTC in the same way as the customer variant.
			DateTime time = DateTime.Parse(timestamp);
			time = time.ToUniversalTime();
			return time.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Set the timestamp that all inspections were last synced (for Eve Central API).
		/// </summary>
		public bool SetTimestampLastInspectionSync(string timestamp = null)
		{
			if (string.IsNullOrEmpty(timestamp))
			{
				timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			}
			return SetSetting("timestamp.sync.inspections", timestamp);
		}
		
		// Lazy singleton instance.
		private static readonly Lazy<BraneZaDbController> lazy = new Lazy<BraneZaDbController>(() => new BraneZaDbController());
	}
}
