/*
 * Resolves per-user folder paths. Home and DownloadFolder check for a Unix platform first and use
 * HOME there, with a Downloads folder under it for downloads. The other folders come straight from
 * Environment.GetFolderPath, which returns an empty string when a folder is not defined.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;

namespace DalbeMex.filesystem
{
    public class SystemFolder
    {
        public static string Home
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    return Environment.GetEnvironmentVariable("HOME");                    
                }

                return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
        }

        public static string Pictures
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
        }

        public static string Videos
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            }
        }

        public static string Music
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }
        }

        public static string Documents
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        public static string DownloadFolder
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    return Path.Combine(Home, "Downloads");

                // Reads the value named by the GUID from the current user's Shell Folders key.
                // Convert.ToString turns the null returned for a missing key into an empty string,
                // and a missing value yields the String.Empty default.
                return Convert.ToString(Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", String.Empty));
            }
        }
    }
}
