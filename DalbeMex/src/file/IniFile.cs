/*
 * Holds INI data in memory as named sections of string key/value pairs and moves it between files,
 * strings and the current user registry. The load methods split text into lines and one parser
 * fills Sections; the save methods share one writer routine that emits each section with its keys
 * sorted. Section adds typed accessors that store every value as text, booleans as "1" or "0".
 * insert merges another instance under a chosen clash policy, and loading adds to whatever
 * sections are already present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DalbeMex.file
{
    public class IniFile
    {

        public Dictionary<string, Section> Sections { get; set; }

        public IniFile()
        {
            Sections = new Dictionary<string, Section>();
        }

        /// <summary>
        /// Copies every section and value into new objects, so later edits to either instance do
        /// not affect the other.
        /// </summary>
        public IniFile(IniFile copy)
        {
            Sections = new Dictionary<string, Section>();
            foreach (Section sOrg in copy.Sections.Values)
            {
                Section s = new Section();
                s.Name = sOrg.Name;
                foreach (KeyValuePair<string, string> sVk in sOrg.Values)
                {
                    s.setString(sVk.Key, sVk.Value);
                }
                Sections.Add(sOrg.Name, s);
            }
        }

        /// <summary>
        /// Decides what insert does when a section or key already exists: throw, skip the whole
        /// existing section, keep existing keys while adding new ones, or overwrite.
        /// </summary>
        public enum InsertMode
        {
            INSERT_CLASH_CAUSE_ERROR,
            INSERT_IF_NOT_EXISTS_SECTION,
            INSERT_IF_NOT_EXISTS_KEY,
            OVERRIDE_ALL,
        }

        /// <summary>
        /// In INSERT_CLASH_CAUSE_ERROR mode it throws on the first clash, and sections and keys
        /// merged before that point stay in this instance. OVERRIDE_ALL and
        /// INSERT_IF_NOT_EXISTS_KEY both merge into an existing section and differ only in whether
        /// clashing keys are replaced.
        /// </summary>
        public void insert(IniFile ini, InsertMode mode = InsertMode.INSERT_CLASH_CAUSE_ERROR)
        {
            foreach (Section toInS in ini.Sections.Values)
            {
                if (this.containsSection(toInS.Name))
                {
                    if (mode == InsertMode.INSERT_CLASH_CAUSE_ERROR)
                    {
                        throw new Exception("Section already exists: " + toInS.Name);
                    }
                    if (mode == InsertMode.INSERT_IF_NOT_EXISTS_SECTION)
                    {
                        continue;
                    }
                }
                else
                {
                    // In every mode, a missing section is created before its keys are copied.
                    this.addSection(toInS.Name);
                }
                Section s = this.getSection(toInS.Name);
                foreach (KeyValuePair<string, string> toInSvk in toInS.Values)
                {
                    if (s.containsKey(toInSvk.Key))
                    {
                        if (mode == InsertMode.INSERT_CLASH_CAUSE_ERROR)
                        {
                            throw new Exception("Value already exists: " + toInS.Name + "." + toInSvk.Key);
                        }
                        if (mode == InsertMode.INSERT_IF_NOT_EXISTS_KEY)
                        {
                            continue;
                        }
                    }
                    s.setString(toInSvk.Key, toInSvk.Value);
                }
            }
        }

        public void save(string filename)
        {
            // saveToWriter closes this writer, which releases the file.
            saveToWriter(new StreamWriter(filename));
        }

        public string saveToString()
        {
            StringWriter writer = new StringWriter();
            saveToWriter(writer);
            writer.Flush();
            return writer.ToString();
        }

        /// <summary>
        /// Closes the writer when done, so a writer passed in cannot be used afterwards. Sections
        /// appear in dictionary order, each followed by two blank lines.
        /// </summary>
        private void saveToWriter(TextWriter iniFile)
        {
            foreach (Section s in Sections.Values)
            {
                iniFile.WriteLine("[" + s.Name + "]");
                foreach (KeyValuePair<string, string> kv in s.Values.OrderBy(obj => obj.Key))
                {
                    iniFile.WriteLine(kv.Key + "=" + kv.Value);
                }
                iniFile.WriteLine();
                iniFile.WriteLine();
            }
            iniFile.Flush();
            iniFile.Close();
        }

        public void saveToRegistry(string regpath)
        {
            // Deletes every existing subkey under the path first, so sections no longer present
            // are removed; values stored directly on the root key are left alone.
            using var rootkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regpath);
            foreach (string subkey in rootkey.GetSubKeyNames())
            {
                rootkey.DeleteSubKeyTree(subkey);
            }
            foreach (Section s in Sections.Values)
            {
                using var key = rootkey.CreateSubKey(s.Name);

                foreach (KeyValuePair<string, string> kv in s.Values)
                {
                    // Null values are skipped because the registry cannot store them.
                    if (kv.Value != null)
                    {
                        key.SetValue(kv.Key, kv.Value);
                    }
                }
            }
        }

        public void load(string filename)
        {
            // Reads UTF-8, the encoding that save writes.
            string[] lines = File.ReadAllLines(filename, Encoding.UTF8);
            loadFromLines(lines);
        }

        public void loadFromString(string configString)
        {
            // Accepts Windows, old Mac and Unix line endings alike.
            string[] lines = configString.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            loadFromLines(lines);
        }

        /// <summary>
        /// Lines before the first section header, blank lines and lines starting with ';' are
        /// ignored. A repeated section name throws from Dictionary.Add, while a repeated key keeps
        /// its last value.
        /// </summary>
        private void loadFromLines(string[] lines)
        {
            Section s = null;
            foreach (string line_org in lines)
            {
                string line = line_org.Trim();
                if (line.StartsWith("["))
                {
                    // Section
                    string name = line.Trim(new char[] { '[', ']' });
                    s = new Section();
                    s.Name = name;
                    Sections.Add(name, s);
                }
                else if (s != null && line != "" && !line.StartsWith(";"))
                {
                    // Value
                    int delpos = line.IndexOf('=');
                    // Splits at the first '=', so "a = b=c" yields key "a" and value "b=c". A line
                    // without '=', or one starting with '=', is dropped.
                    if (delpos > 0)
                    {
                        string key = line.Substring(0, delpos);
                        string val = line.Substring(delpos + 1);
                        s.setString(key.Trim(), val.Trim());
                    }
                }
            }
        }

        public void loadFromRegistry(string regpath)
        {
            // Creates the path if it is missing, giving an empty result instead of an error. Each
            // subkey becomes a section and replaces any section of the same name already loaded;
            // values on the root key are ignored.
            using var rootkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regpath);
            foreach (string subkey in rootkey.GetSubKeyNames())
            {
                Section s = this.addSection(subkey);
                using var key = rootkey.CreateSubKey(subkey);

                foreach (string valuename in key.GetValueNames())
                {
                    // Values of any registry type are turned into text, so a DWORD becomes its
                    // decimal string.
                    s.setString(valuename, key.GetValue(valuename, "").ToString());
                }


            }
        }

        public bool containsSection(string key)
        {
            return Sections.ContainsKey(key);
        }

        /// <summary>
        /// Returns null for a missing section, unlike getOrCreateSection.
        /// </summary>
        public Section getSection(string key)
        {
            if (Sections.ContainsKey(key)) return Sections[key];
            else return null;
        }

        public Section getOrCreateSection(string key)
        {
            if (Sections.ContainsKey(key)) return Sections[key];
            return addSection(key);
        }

        /// <summary>
        /// Replaces any existing section of that name with an empty one, dropping its values.
        /// </summary>
        public Section addSection(string key)
        {
            Section s = new Section();
            s.Name = key;

            Sections[key] = s;

            return s;
        }

        /// <summary>
        /// Merges into the stored section, overwriting clashing keys, and returns the stored
        /// instance rather than the argument.
        /// </summary>
        public Section addSection(Section add)
        {
            Section ret = getOrCreateSection(add.Name);

            foreach (var kv in add.Values)
            {
                ret.Values[kv.Key] = kv.Value;
            }

            return ret;
        }

        public void removeSection(string key)
        {
            Sections.Remove(key);
        }

        public void clear()
        {
            Sections.Clear();
        }

        /// <summary>
        /// One named group of key/value strings. The typed getters parse on every call and return
        /// the default only when the key is absent.
        /// </summary>
        public class Section
        {
            public string Name { get; set; }
            public Dictionary<string, string> Values { get; set; }

            public Section()
            {
                Values = new Dictionary<string, string>();
            }

            public bool containsKey(string key)
            {
                return Values.ContainsKey(key);
            }

            public void removeKey(string key)
            {
                Values.Remove(key);
            }

            public void clear()
            {
                Values.Clear();
            }

            public int? getNumber(string key, int? defaultvalue = 0)
            {
                if (Values.ContainsKey(key))
                {
                    // A value that is present but not numeric throws a FormatException instead of
                    // falling back to the default.
                    return Convert.ToInt32(Values[key]);
                }

                return defaultvalue;
            }

            public void setNumber(string key, int value)
            {
                Values[key] = value.ToString();
            }

            public long? getLongNumber(string key, long? defaultvalue = 0)
            {
                if (Values.ContainsKey(key))
                {
                    return Convert.ToInt64(Values[key]);
                }

                return defaultvalue;
            }

            public void setLongNumber(string key, long value)
            {
                Values[key] = value.ToString();
            }

            public bool? getBool(string key, bool? defaultvalue = false)
            {
                if (Values.ContainsKey(key))
                {
                    // Accepts "1" or "true" exactly; any other stored text, such as "True", reads
                    // as false.
                    return Values[key] == "1" || Values[key] == "true";
                }

                return defaultvalue;
            }

            public void setBool(string key, bool value)
            {
                Values[key] = value ? "1" : "0";
            }


            public string getString(string key, string defaultvalue = "")
            {
                if (Values.ContainsKey(key))
                {
                    return Values[key];
                }
                return defaultvalue;
            }

            public void setString(string key, string value)
            {
                Values[key] = value;
            }


            public DateTime? getDateTime(string key, DateTime? defaultvalue = null)
            {
                if (Values.ContainsKey(key))
                {
                    // Parsed with the current culture, matching the format setDateTime writes.
                    return Convert.ToDateTime(Values[key]);
                }

                return defaultvalue;
            }

            public void setDateTime(string key, DateTime value)
            {
                Values[key] = value.ToString();
            }


        }

    }
}
