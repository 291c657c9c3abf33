/*
 * Adds, removes and checks programs started at user logon through values under the current user's
 * Run key, with the given name as the value name.
 */
using DalbeMex.application;
using System;

namespace DalbeMex.system
{
    using Microsoft.Win32;
    using System;

    public class Systemstart
    {
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public static void register(string appName, string exePath, string parameters = "")
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                if (key == null) throw new InvalidOperationException("Unable to open registry key.");

                // The exe path is quoted so spaces in it survive; with no parameters the value
                // ends in a trailing space.
                string value = $"\"{exePath}\" {parameters}";
                key.SetValue(appName, value);
            }
        }

        public static void unregister(string appName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                if (key == null) throw new InvalidOperationException("Unable to open registry key.");
                // Passing false means a missing value is not an error.
                key.DeleteValue(appName, false);
            }
        }

        public static bool isRegistered(string appName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                if (key == null) throw new InvalidOperationException("Unable to open registry key.");
                // The key is opened read-only here, and any stored value, even an empty string,
                // counts as registered.
                return key.GetValue(appName) != null;
            }
        }
    }

}
