// Stand-in for clsConfiguration of the maker's library TORLATIX.Core (not served anywhere):
// INI files, read at once and written at once on every Set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TORLATIX.Core
{
    public class clsConfiguration
    {
        public enum enmLocations
        {
            /// <summary>The folder of the running program, where the software's own ini files ship.</summary>
            SoftwareVersionConfigurationFile
        }

        private readonly string m_file;
        private readonly List<string> m_lines = new List<string>();

        /// <summary>When <c>false</c> (default) strings are written in quotation marks.</summary>
        public bool DontEmbedStringsInQuotationMarks;

        /// <param name="nameOrFile">A rooted path is that file; a bare name is <c>name.ini</c> in the user's application data folder TORLATIX.</param>
        public clsConfiguration(string nameOrFile)
        {
            m_file = Path.IsPathRooted(nameOrFile) ? nameOrFile
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORLATIX", nameOrFile + ".ini");
            Load();
        }

        public clsConfiguration(string path, string subFolder, string file)
        {
            m_file = Path.Combine(path, subFolder, file);
            Load();
        }

        public clsConfiguration(enmLocations location, string file)
        {
            m_file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            Load();
        }

        public bool DocumentExists
        {
            get { return File.Exists(m_file); }
        }

        public string GetString(string section, string key, string def)
        {
            int idx = FindKey(section, key);
            if (idx < 0) return def;
            string value = m_lines[idx].Substring(m_lines[idx].IndexOf('=') + 1).Trim();
            if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) value = value.Substring(1, value.Length - 2);
            return value;
        }

        public string[] GetStrings(string section, string key, string def, char separator)
        {
            return GetString(section, key, def).Split(separator);
        }

        public int GetInt(string section, string key, int def)
        {
            return (int)Get(section, key, def);
        }

        public double GetDouble(string section, string key, double def)
        {
            return (double)Get(section, key, def);
        }

        public float GetFloat(string section, string key, float def)
        {
            return (float)Get(section, key, def);
        }

        public bool GetBool(string section, string key, bool def)
        {
            string value = GetString(section, key, "").ToLowerInvariant();
            if (value == "") return def;
            return value == "1" || value == "true" || value == "yes";
        }

        public bool IsMissingOrEmpty(string section, string key)
        {
            return GetString(section, key, "") == "";
        }

        /// <summary>The value boxed as the type of <paramref name="def"/>; <paramref name="def"/> when missing or not of that type.</summary>
        public object Get(string section, string key, object def)
        {
            string value = GetString(section, key, null);
            if (string.IsNullOrEmpty(value)) return def;
            try
            {
                return Convert.ChangeType(value, def.GetType(), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return def;
            }
        }

        /// <summary>Sets the value and writes the file (numbers in invariant culture).</summary>
        public void Set(string section, string key, object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string && !DontEmbedStringsInQuotationMarks) text = "\"" + text + "\"";
            string line = key + "=" + text;
            int idx = FindKey(section, key);
            if (idx >= 0)
                m_lines[idx] = line;
            else
            {
                int sec = FindSection(section);
                if (sec < 0)
                {
                    m_lines.Add("[" + section + "]");
                    m_lines.Add(line);
                }
                else
                {
                    int end = sec + 1;
                    while (end < m_lines.Count && !m_lines[end].TrimStart().StartsWith("[")) end++;
                    while (end > sec + 1 && m_lines[end - 1].Trim() == "") end--;
                    m_lines.Insert(end, line);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_file)));
            File.WriteAllLines(m_file, m_lines);
        }

        private void Load()
        {
            if (File.Exists(m_file)) m_lines.AddRange(File.ReadAllLines(m_file));
        }

        private int FindSection(string section)
        {
            return m_lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
        }

        private int FindKey(string section, string key)
        {
            int sec = FindSection(section);
            if (sec < 0) return -1;
            for (int i = sec + 1; i < m_lines.Count && !m_lines[i].TrimStart().StartsWith("["); i++)
            {
                int eq = m_lines[i].IndexOf('=');
                if (eq > 0 && string.Equals(m_lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }
    }
}
