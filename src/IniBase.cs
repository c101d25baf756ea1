using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace RunMemtest
{
    /// <summary>
    /// One setting or text kept in MemTest.cfg in the program folder, as "Tag = value" under
    /// "[Section]". Creating or reading an entry never writes the file; setting one writes it at once.
    /// </summary>
    public class IniBase
    {
        private string m_sIniPath = Path.Combine(Application.StartupPath, "MemTest.cfg");
        private object m_Default;
        private string m_Value;
        private string m_Section;

        public IniBase(string Name, int defaultValue, string Tag, string Section) : this(defaultValue, Tag, Section) { }
        public IniBase(string Name, string defaultValue, string Tag, string Section) : this(defaultValue, Tag, Section) { }
        public IniBase(string Name, bool defaultValue, string Tag, string Section) : this(defaultValue, Tag, Section) { }
        public IniBase(string Name, float defaultValue, string Tag, string Section) : this(defaultValue, Tag, Section) { }
        public IniBase(string Name, System.Drawing.Point defaultValue, string Tag, string Section) : this(defaultValue, Tag, Section) { }
        public IniBase(string Name, System.Drawing.Size defaultValue, string Tag, string Section) : this(defaultValue, Tag, Section) { }

        private IniBase(object defaultValue, string Tag, string Section)
        {
            m_Default = defaultValue;
            this.Tag = Tag;
            SetSection(Section);
        }

        /// <summary>
        /// The key in the file.
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Moves the entry to another section and reads its value from there.
        /// </summary>
        public void SetSection(string Section)
        {
            m_Section = Section;
            m_Value = null;
            List<string> lines = ReadLines();
            int index = FindKey(lines);
            if (index >= 0)
                m_Value = lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public int GetInt
        {
            get
            {
                int value;
                return int.TryParse(m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : Convert.ToInt32(m_Default, CultureInfo.InvariantCulture);
            }
            set { Write(value.ToString(CultureInfo.InvariantCulture)); }
        }

        public bool GetBool
        {
            get
            {
                bool value;
                return bool.TryParse(m_Value, out value) ? value : Convert.ToBoolean(m_Default, CultureInfo.InvariantCulture);
            }
            set { Write(value.ToString()); }
        }

        public string GetString
        {
            get { return m_Value ?? Convert.ToString(m_Default, CultureInfo.InvariantCulture); }
            set { Write(value); }
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_sIniPath) ? new List<string>(File.ReadAllLines(m_sIniPath)) : new List<string>();
        }

        /// <summary>
        /// Returns the line of this entry's key in its section, or -1.
        /// </summary>
        private int FindKey(List<string> lines)
        {
            int start = lines.IndexOf("[" + m_Section + "]");
            if (start < 0)
                return -1;
            for (int i = start + 1; i < lines.Count && !lines[i].StartsWith("["); i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && lines[i].Substring(0, eq).Trim() == Tag)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Replaces the key's line, or adds it at the end of its section, adding the section where
        /// it is missing. No blank line is written.
        /// </summary>
        private void Write(string value)
        {
            m_Value = value;
            List<string> lines = ReadLines();
            string entry = Tag + " = " + value;
            int index = FindKey(lines);
            if (index >= 0)
            {
                lines[index] = entry;
            }
            else
            {
                int start = lines.IndexOf("[" + m_Section + "]");
                if (start < 0)
                {
                    lines.Add("[" + m_Section + "]");
                    lines.Add(entry);
                }
                else
                {
                    int end = start + 1;
                    while (end < lines.Count && !lines[end].StartsWith("["))
                        end++;
                    lines.Insert(end, entry);
                }
            }
            File.WriteAllLines(m_sIniPath, lines);
        }
    }
}
