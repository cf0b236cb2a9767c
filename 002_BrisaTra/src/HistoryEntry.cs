/*
 * Keeps an activity log in a local SQLite table named history, reached through the connection held
 * by BraneZaDbController. Each row carries a millisecond timestamp, a formatted creation time and
 * free-text fields such as name, number, activity and status. The import and export code writes
 * one row per step through the static Insert. Reads return entries newest-inserted first,
 * optionally only those after a timestamp and paged with limit and offset. The delete methods
 * clear the whole table or prune rows older than a number of months.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace BrisaTra
{
    /// <summary>
    /// Properties map one-to-one onto the history columns in the order rowid, timestamp, created,
    /// name, number, activity, status, notes, filepath, url.
    /// </summary>
    public class HistoryEntry
    {
        public int RowId { get; set; }
        public double Timestamp { get; set; }
        public string Created { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Activity { get; set; }
        public string Status { get; set; }
        public string Notes { get; set; }
        public string Filepath { get; set; }
        public string Url { get; set; }

        public HistoryEntry()
        {
        }

        /// <summary>
        /// Reads columns by position, so the reader must come from a SELECT that lists the columns
        /// in the order used in GetAll. Each read sits in its own try, so a NULL or mismatched
        /// column leaves only that property at its default while the others are still filled.
        /// </summary>
        public HistoryEntry(SQLiteDataReader reader)
        {
            // rowid
            try { RowId = reader.GetInt32(0); } catch { }
            // timestamp
            try { Timestamp = reader.GetDouble(1); } catch { }
            // created
            try { Created = reader.GetString(2); } catch { }
            // name
            try { Name = reader.GetString(3); } catch { }
            // number
            try { Number = reader.GetString(4); } catch { }
            // activity
            try { Activity = reader.GetString(5); } catch { }
            // status
            try { Status = reader.GetString(6); } catch { }
            // notes
            try { Notes = reader.GetString(7); } catch { }
            // filepath
            try { Filepath = reader.GetString(8); } catch { }
            // url
            try { Url = reader.GetString(9); } catch { }
        }

        /// <summary>
        /// Fills Created and Timestamp only when they are unset, so a caller can supply its own
        /// values. Returns true when at least one row is written, and false, without throwing, when
        /// the connection is closed.
        /// </summary>
        public bool Insert()
        {
            bool OK = false;
            if (BraneZaDbController.Instance.IsOpen())
            {
                if (string.IsNullOrEmpty(Created))
                {
                    // The format gives local 24-hour time as year-month-day hours:minutes:seconds,
                    // with fixed-width fields, so the text sorts in time order.
                    Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                if (Timestamp == 0)
                {
                    Timestamp = DateTimeHelper.MilliSecondsSinceCentury;
                }
                SQLiteCommand command = new SQLiteCommand(
                    "INSERT INTO " +
                    "history (timestamp, created, name, number, activity, status, notes, Filepath, url) " +
                    "VALUES (@TIMESTAMP, @CREATED,@NAME,@NUMBER,@ACTIVITY,@STATUS,@NOTES,@FILEPATH,@URL)",
                    BraneZaDbController.Instance.Connection);
                command.Parameters.Add(new SQLiteParameter("@TIMESTAMP", Timestamp));
                command.Parameters.Add(new SQLiteParameter("@CREATED", Created));
                command.Parameters.Add(new SQLiteParameter("@NAME", Name));
                command.Parameters.Add(new SQLiteParameter("@NUMBER", Number));
                command.Parameters.Add(new SQLiteParameter("@ACTIVITY", Activity));
                command.Parameters.Add(new SQLiteParameter("@STATUS", Status));
                command.Parameters.Add(new SQLiteParameter("@NOTES", Notes));
                command.Parameters.Add(new SQLiteParameter("@FILEPATH", Filepath));
                command.Parameters.Add(new SQLiteParameter("@URL", Url));
                using (command)
                {
                    if (command.ExecuteNonQuery() > 0)
                    {
                        OK = true;
                    }
                }
            }
            return OK;
        }

        /// <summary>
        /// Always stamps the entry with the current local time and timestamp. Notes, filepath and
        /// url default to empty strings, so those columns receive "" rather than NULL when the
        /// caller omits them.
        /// </summary>
        public static bool Insert(string number, string name, string activity, string status, string notes = "", string filepath = "", string url = "")
        {
            HistoryEntry entry = new HistoryEntry();
            entry.Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            entry.Timestamp = DateTimeHelper.MilliSecondsSinceCentury;
            entry.Name = name;
            entry.Number = number;
            entry.Activity = activity;
            entry.Status = status;
            entry.Notes = notes;
            entry.Filepath = filepath;
            entry.Url = url;
            return entry.Insert();
        }

        /// <summary>
        /// A timestamp of zero or less means no filter, and the call is handed to GetAll with the
        /// same paging. Otherwise only rows with a strictly larger timestamp are returned.
        /// </summary>
        public static List<HistoryEntry> GetAllSince(double timestamp, int limit = 0, int offset = 0)
        {
            if (timestamp <= 0)
            {
                return GetAll(limit, offset);
            }
            List<HistoryEntry> results = new List<HistoryEntry>();

            if (BraneZaDbController.Instance.IsOpen())
            {
                // Be carefull with the sort order given DateTime in table is a string!
                string query =
                    "SELECT rowid, timestamp, created, name, number, activity, status, notes, filepath, url " +
                    "FROM history WHERE timestamp > @TIMESTAMP " +
                    "ORDER BY rowid DESC";
                // LIMIT and OFFSET are appended and bound only when positive, so a zero leaves
                // that clause out entirely.
                if (limit > 0)
                {
                    query += " LIMIT @LIMIT";
                }
                if (offset > 0)
                {
                    query += " OFFSET @OFFSET";
                }
                using (SQLiteCommand command = new SQLiteCommand(query, BraneZaDbController.Instance.Connection))
                {
                    command.Parameters.Add(new SQLiteParameter("@TIMESTAMP", timestamp));
                    if (limit > 0)
                    {
                        command.Parameters.Add(new SQLiteParameter("@LIMIT", limit));
                    }
                    if (offset > 0)
                    {
                        command.Parameters.Add(new SQLiteParameter("@OFFSET", offset));
                    }

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            results.Add(new HistoryEntry(reader));
                        }
                    }
                }
            }
            else
            {
                throw new Exception("No Database Connection.");
            }
            return results;
        }

        /// <summary>
        /// Returns rows by descending rowid, so the most recently inserted rows come first; for
        /// example, limit 20 with offset 40 gives the third page of 20. Throws when the connection
        /// is closed.
        /// </summary>
        public static List<HistoryEntry> GetAll(int limit = 0, int offset = 0)
        {
            List<HistoryEntry> results = new List<HistoryEntry>();

            if (BraneZaDbController.Instance.IsOpen())
            {
                // Be carefull with the sort order given DateTime in table is a string!
                string query = "SELECT rowid, timestamp, created, name, number, activity, status, notes, filepath, url FROM history ORDER BY rowid DESC";
                if (limit > 0)
                {
                    query += " LIMIT @LIMIT";
                }
                if (offset > 0)
                {
                    query += " OFFSET @OFFSET";
                }
                using (SQLiteCommand command = new SQLiteCommand(query, BraneZaDbController.Instance.Connection))
                {
                    if (limit > 0)
                    {
                        command.Parameters.Add(new SQLiteParameter("@LIMIT", limit));
                    }
                    if (offset > 0)
                    {
                        command.Parameters.Add(new SQLiteParameter("@OFFSET", offset));
                    }

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            results.Add(new HistoryEntry(reader));
                        }
                    }
                }
            }
            else
            {
                throw new Exception("No Database Connection.");
            }
            return results;
        }

        /// <summary>
        /// Reports true once the delete has run, whatever number of rows it removed; it returns
        /// false only when the connection is closed.
        /// </summary>
        public static bool DeleteAll()
        {
            bool result = false;
            if (BraneZaDbController.Instance.IsOpen())
            {
                using (SQLiteCommand command = new SQLiteCommand("DELETE from history;", BraneZaDbController.Instance.Connection))
                {
                    command.ExecuteNonQuery();
                    result = true;
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        /// <summary>
        /// Converts the cutoff to milliseconds since 2000-01-01 and deletes rows whose timestamp is
        /// smaller. With the default of 32 months, rows stamped before the point 32 months back
        /// from the current UTC time are removed. Returns true after the delete runs and false when
        /// the connection is closed.
        /// </summary>
        public static bool DeleteOlderThan(int months = 32)
        {
            if (BraneZaDbController.Instance.IsOpen())
            {
                DateTime cutOff = DateTime.UtcNow.AddMonths(-months);
                TimeSpan ts = (cutOff - new DateTime(2000, 1, 1));
                double timestamp = ts.TotalMilliseconds;

                using (SQLiteCommand command = new SQLiteCommand("DELETE from history where timestamp < @TIMESTAMP;", BraneZaDbController.Instance.Connection))
                {
                    command.Parameters.Add(new SQLiteParameter("@TIMESTAMP", timestamp));
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the row count, or -1 when the connection is closed or the query yields no row,
        /// so -1 is distinguishable from an empty table's 0.
        /// </summary>
        public static int GetCount()
        {
            if (BraneZaDbController.Instance.IsOpen())
            {
                using (SQLiteCommand command = new SQLiteCommand("SELECT COUNT(*) from history;", BraneZaDbController.Instance.Connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return Convert.ToInt32(reader[0]);
                        }
                    }
                }
            }
            return -1;
        }
    }
}
