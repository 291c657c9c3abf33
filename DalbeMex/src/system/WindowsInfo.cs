/*
 * Reports machine details from Environment and the local machine registry. Host, user and OS
 * version are instance properties, and the rest are static. The registry readers return an empty
 * string when a key or value cannot be read, because every exception is caught.
 */
#pragma warning disable IDE1006

using System;
using System.Timers;

namespace DalbeMex.system
{
    using System;
    using Microsoft.Win32;

    public class WindowsInfo
    {
        public string HostName => Environment.MachineName;
        public string UserName => Environment.UserName;

        public string OSVersion => Environment.OSVersion.ToString();

        public static string ProductName
        {
            get
            {
                string productName = "";

                // A missing key leaves registryKey null so GetValue throws, and a non-string value
                // fails the cast; both cases end in the catch and return the empty string.
                try
                {
                    // Open the registry subkey
                    using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");

                    // Fetch product name
                    productName = (string)registryKey.GetValue("ProductName");
                }
                catch
                {
                    // Do nothing
                }

                return productName;
            }
        }

        public static bool Is64Bit => Environment.Is64BitOperatingSystem;

        public static string Processor
        {
            get
            {
                string processorName = "";

                // Reads the name stored under processor entry 0; the null checks return the empty
                // string without going through the catch.
                try
                {
                    // Open the appropriate registry key
                    using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0", RegistryKeyPermissionCheck.ReadSubTree);

                    // Check if the key and value exist
                    if (registryKey != null && registryKey.GetValue("ProcessorNameString") != null)
                    {
                        // Fetch the processor name
                        processorName = registryKey.GetValue("ProcessorNameString").ToString();
                    }
                }
                catch
                {
                    // Do nothing
                }


                return processorName;
            }
        }

        /// <summary>
        /// Returns the Windows system directory path (e.g., C:\Windows\System32)
        /// </summary>
        public static string WindowsInstallationPath
        {
            get
            {
                string systemDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                return systemDirectoryPath;
            }
        }
    }
}
