/*
 * Persists typed settings as string values under one per-user registry key whose path is assigned
 * through RegistryPath. Every typed set and get overload converts to or from text and funnels into
 * the string overload on the shared static key. Dictionaries and lists are stored as a subkey of
 * that path; a list becomes values named after the key plus a 1-based counter. RegistryPath must
 * be assigned before any set or get, because the shared key stays null until then.
 */
using DalbeMex.application;
using System;
using System.Collections.Generic;

namespace DalbeMex.settings
{
    public class RegistryStore
    {
        public const string STHTECH_PATH = "SOFTWARE\\VALLATEC-Tech";

        private static Microsoft.Win32.RegistryKey reg;
        /// <summary>
        /// Kept alongside reg so the dictionary overloads can reopen the same location as a subkey
        /// path relative to the current user hive.
        /// </summary>
        private static string regPath;

        public static void set(string key, int value)
        {
            set(key, value.ToString());
        }

        public static void set(string key, long value)
        {
            set(key, value.ToString());
        }

        /// <summary>
        /// Uses the current culture's number format, which the double get overload parses back with
        /// the same culture.
        /// </summary>
        public static void set(string key, double value)
        {
            set(key, value.ToString());
        }

        public static void set(string key, bool value)
        {
            set(key, value ? "true" : "false");
        }

        public static void set(string key, string value)
        {
            reg.SetValue(key, value);
        }

        public static void set(string key, DateTime value)
        {
            set(key, value.ToString());
        }

        /// <summary>
        /// Replaces the whole subkey: the old tree is deleted first, and any failure there, such as
        /// the subkey not existing, is ignored. A null or empty dictionary therefore just removes
        /// the subkey.
        /// </summary>
        public static void set(string key, Dictionary<string, string> values)
        {
            try
            {
                reg.DeleteSubKeyTree(key);
            }
            catch
            {
            }
            if (values != null && values.Count > 0)
            {
                // regPath plus key names the same place as a subkey of reg, since reg was created
                // from regPath.
                using var subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regPath + "\\" + key);
                foreach (KeyValuePair<string, string> pair in values)
                {
                    subKey.SetValue(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Example: key "Recent" with ["a", "b"] writes values Recent1 = "a" and Recent2 = "b" into
        /// subkey Recent, which getList reads back in order.
        /// </summary>
        public static void set(string key, List<string> values)
        {
            Dictionary<string, string> temp = new Dictionary<string, string>();
            int i = 1;
            foreach (string s in values)
            {
                temp.Add(key + (i).ToString(), s);
                i++;
            }
            set(key, temp);
        }

        public static int get(string key, int defaultvalue = 0)
        {
            return Convert.ToInt32(get(key, defaultvalue.ToString()));
        }

        public static long get(string key, long defaultvalue = 0)
        {
            return Convert.ToInt64(get(key, defaultvalue.ToString()));
        }

        public static double get(string key, double defaultvalue = 0)
        {
            return Convert.ToDouble(get(key, defaultvalue.ToString()));
        }

        public static bool get(string key, bool defaultvalue = false)
        {
            // Only the exact text "true" counts as true, matching what the bool set overload
            // writes.
            return get(key, defaultvalue ? "true" : "false") == "true";
        }

        public static string get(string key, string defaultvalue)
        {
            // The default is returned when the value is missing; a stored value of another
            // registry type is turned into text with ToString.
            object val = reg.GetValue(key, defaultvalue);
            return val?.ToString();
        }

        public static DateTime get(string key, DateTime defaultvalue)
        {
            // Passing null as the default lets a missing value be told apart from a stored one
            // without parsing the default.
            string result = get(key, null);
            if (result == null)
            {
                return defaultvalue;
            }
            return Convert.ToDateTime(result);
        }

        public static Dictionary<string, string> get(string key)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            using var subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regPath + "\\" + key);
            if (subKey != null)
            {
                foreach (string valueName in subKey.GetValueNames())
                {
                    ret.Add(valueName, subKey.GetValue(valueName, "").ToString());
                }
            }
            return ret;
        }

        public static List<string> getList(string key)
        {
            List<string> ret = new List<string>();
            Dictionary<string, string> temp = get(key);
            // Reads Recent1, Recent2 and so on, and stops at the first missing number, so values
            // after a gap are not returned.
            for (int i = 1; temp.ContainsKey(key + i.ToString()); i++)
            {
                ret.Add(temp[key + i.ToString()]);
            }
            return ret;
        }

        public static void storeApplicationPath()
        {
            set("ApplicationPath", ApplicationInfo.ExePath);
        }

        /// <summary>
        /// Looks up ApplicationPath under any current-user key, defaulting to this store's path.
        /// Returns null when the key is absent and an empty string when the key exists without the
        /// value.
        /// </summary>
        public static string getApplicationPath(string appPath = "")
        {
            string ret = null;

            if (String.IsNullOrEmpty(appPath))
            {
                appPath = RegistryPath;
            }

            var appKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(appPath);
            if (appKey != null)
            {
                ret = appKey.GetValue("ApplicationPath", "").ToString();
            }
            return ret;
        }

        public static string RegistryPath
        {
            get
            {
                return regPath;
            }
            set
            {
                // Creates the key when missing and keeps it open as the shared key for all later
                // reads and writes.
                reg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(value);
                regPath = value;
            }
        }

    }
}
