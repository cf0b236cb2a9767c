using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrisaTra
{
    /// <summary>
    /// Holds the values of an INI file (sections of key=value lines) and reads and writes them.
    /// The overloads without a section use the "Global" section. Lines starting with ';' or '#'
    /// are comments, and names are matched without regard to letter case.
    /// </summary>
    public class IniFile
    {
        public const string GlobalSection = "Global";

        protected string iniFilename;

        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts an empty file, drops the values held and remembers the file.
        /// </summary>
        public virtual bool CreateFile(string filename)
        {
            try
            {
                sections.Clear();
                File.WriteAllText(filename, string.Empty);
                iniFilename = filename;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the values held with those of the file and remembers the file. Fails when the
        /// file is missing or can't be read.
        /// </summary>
        public virtual bool ReadFile(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    return false;
                }
                string[] lines = File.ReadAllLines(filename);
                sections.Clear();
                string section = GlobalSection;
                foreach (string raw in lines)
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        Set(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                    }
                }
                iniFilename = filename;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the values held to the file and remembers the file.
        /// </summary>
        public virtual bool WriteFile(string filename)
        {
            try
            {
                File.WriteAllText(filename, ToString());
                iniFilename = filename;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual bool DeleteFile(string filename)
        {
            try
            {
                File.Delete(filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The file last read or written, else the default name.
        /// </summary>
        public string GetFilename()
        {
            return iniFilename;
        }

        /// <summary>
        /// Null when the Global section has no such key.
        /// </summary>
        public string GetString(string key)
        {
            return GetString(GlobalSection, key, null);
        }

        public string GetString(string section, string key, string defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public void SetString(string key, string value)
        {
            Set(GlobalSection, key, value ?? string.Empty);
        }

        public int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : defaultValue;
        }

        public void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        /// <summary>
        /// Reads true/false as well as 1/0.
        /// </summary>
        public bool GetBool(string key, bool defaultValue)
        {
            string text = GetString(key);
            bool value;
            if (bool.TryParse(text, out value))
            {
                return value;
            }
            int number;
            return int.TryParse(text, out number) ? number != 0 : defaultValue;
        }

        public void SetBool(string key, bool value)
        {
            SetString(key, value.ToString());
        }

        /// <summary>
        /// The values held as INI text, one [section] after another.
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
            {
                text.AppendLine("[" + section.Key + "]");
                foreach (KeyValuePair<string, string> pair in section.Value)
                {
                    text.AppendLine(pair.Key + "=" + pair.Value);
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        private void Set(string section, string key, string value)
        {
            Dictionary<string, string> values;
            if (!sections.TryGetValue(section, out values))
            {
                values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections[section] = values;
            }
            values[key] = value;
        }
    }
}
