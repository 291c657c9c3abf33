/*
 * Supplies the identity sent in the client's LOGIN command, with defaults taken from the local
 * machine: host name, the user name for both Name and UserName, a fresh random ID and the OS
 * version string, with OSName read from the Windows registry. Info is an observable dictionary,
 * and its additions, changes and removals are raised again as ApplicationDataChanged, which the
 * client turns into SET commands.
 */
using Microsoft.Win32;
using ElreRex.util;
using System;
using System.Collections.Generic;

namespace ElreRex
{
    public class TransportServerClientData
    {
        public TransportServerClientData()
        {
            HostName = Environment.MachineName;
            Name = Environment.UserName;
            UserName = Environment.UserName;
            // Format N gives 32 hex digits without hyphens; each instance gets a new ID unless a
            // caller overwrites it.
            ID = Guid.NewGuid().ToString("N");
            OSType = "Windows";
            OSVersion = Environment.OSVersion.ToString();
            // Any failure while reading the registry, such as a missing key, is swallowed and
            // leaves OSName null.
            try
            {
                using (RegistryKey localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
                    OSName = (string)localKey.GetValue("ProductName");
            }
            catch { }
            Info = new ObservableDictionary<string, string>();
            // Only Add, Remove and indexer assignments called on Info as an ObservableDictionary
            // reach this handler.
            Info.Changed += this.OnApplicationDataChanged;
        }

        void OnApplicationDataChanged(object sender, ObservableDictionaryEventArgs<string,string> e)
        {
            // Nothing is raised when ApplicationDataChanged has no subscribers.
            if (ApplicationDataChanged != null)
            {
                if (e.EventType == ObservableDictionaryEventType.ADDED)
                {
                    ApplicationDataChanged(this, new KeyValuePair<string, string>(e.Key, e.Value));
                }
                if (e.EventType == ObservableDictionaryEventType.REMOVED)
                {
                    // A removal is reported with a null value; the old value is not passed on.
                    ApplicationDataChanged(this, new KeyValuePair<string, string>(e.Key, null));
                }
                if (e.EventType == ObservableDictionaryEventType.CHANGED)
                {
                    ApplicationDataChanged(this, new KeyValuePair<string, string>(e.Key, e.Value));
                }
            }
        }

        public string ID { get; set; }
        public string Application { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string HostName { get; set; }
        public string UserName { get; set; }
        public string OSType { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string Version { get; set; } = "1.0";
        public string Description { get; set; }

        public ObservableDictionary<string, string> Info { get; private set; }

        public event EventHandler<KeyValuePair<String,String>> ApplicationDataChanged;
    }
}
