/*
 * Registers, checks and removes a per-user file type association under Software\Classes in the
 * current user hive, which Windows merges into its classes view without machine-wide rights. A
 * program key named keyName holds the display name, an optional icon and the open command, and a
 * key for the extension points at keyName. IsAssociated checks both links, and DeleteAssociation
 * removes both trees.
 */
using System;
using Microsoft.Win32;

namespace DalbeMex.filesystem
{
    public class FileTypeAssociation
    {
        /// <summary>
        /// Relative to the current user hive.
        /// </summary>
        private const string CLASSES_PATH = "Software\\Classes\\";

        /// <summary>
        /// Save file and application association in system
        /// </summary>
        /// <param name="keyName">name of file type format and open with</param>
        /// <param name="applicationName">application name</param>
        /// <param name="applicationPath">path to application executable file</param>
        /// <param name="extension">file extention</param>
        /// <param name="extensionIcon">icon path</param>
        public static void CreateAssociation(string keyName, string applicationName, string applicationPath, string extension, string extensionIcon = null)
        {
            // extension is given without its leading dot, which is added when the extension key
            // name is built.
            RegistryKey baseKey = Registry.CurrentUser.CreateSubKey(CLASSES_PATH + keyName);
            baseKey.SetValue("", applicationName);

            if (extensionIcon != null)
            {
                baseKey.CreateSubKey("DefaultIcon").SetValue("", "\"" + extensionIcon + "\"");
            }

            // Windows replaces "%1" with the opened file's path; the quotes keep paths with spaces
            // as one argument.
            baseKey.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("command").SetValue("", "\"" + applicationPath + "\" \"%1\"");

            var openmethod = Registry.CurrentUser.CreateSubKey(CLASSES_PATH + "." + extension);
            // The extension key's default value names the program key, and this link makes the
            // extension open with the command above.
            openmethod.SetValue("", keyName);
            openmethod.Close();

            baseKey.Close();

            // Notify Window Explore has been changed
            SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
        }


        /// <summary>
        /// Check if file type is associated with application
        /// </summary>
        /// <param name="keyName">name of file type format and open with</param>
        /// <param name="applicationName">application name</param>
        /// <param name="extension">file extention</param>
        /// <returns>True - Application and File Type are Associated, else - otherwise</returns>
        public static bool IsAssociated(string keyName, string applicationName, string extension)
        {
            try
            {
                // A missing key makes OpenSubKey return null; the resulting NullReferenceException
                // is caught and reported as false.
                var baseKey = Registry.CurrentUser.OpenSubKey(CLASSES_PATH + keyName);
                string appName = (string)baseKey.GetValue("");

                if (appName == applicationName)
                {
                    baseKey.Close();
                    baseKey = Registry.CurrentUser.OpenSubKey(CLASSES_PATH + "." + extension);
                    appName = (string)baseKey.GetValue("");
                    // True only when both the program key's name and the extension's link match.
                    if (appName == keyName)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Remove association between a file type and application
        /// </summary>
        /// <param name="keyName">name of file type format and open with</param>
        /// <param name="extension">file extention</param>
        /// <returns>True - Successed, else - otherwise</returns>
        public static bool DeleteAssociation(string keyName, string extension)
        {
            try
            {
                // DeleteSubKeyTree throws when a key is missing, so if the program key is absent
                // the extension key is not removed and false is returned.
                Registry.CurrentUser.DeleteSubKeyTree(CLASSES_PATH + keyName);
                Registry.CurrentUser.DeleteSubKeyTree(CLASSES_PATH + "." + extension);

                return true;
            }
            catch
            {
                return false;
            }
        }

        // Signatures for unmanaged calls
        [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
    }
}
