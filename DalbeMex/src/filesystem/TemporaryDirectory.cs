/*
 * Provides one per-application folder under the system temp path, created on the first use of Path
 * and cached in a static field. The folder name comes from ApplicationName, which falls back to
 * ApplicationInfo.ApplicationName while no name is set. Because Path is cached, a later rename
 * does not move it. DeleteOnExit hooks process exit to remove the cached folder, and
 * cleanupDirectory deletes and recreates it.
 */
#pragma warning disable IDE1006

using DalbeMex.application;
using System;
using System.IO;

namespace DalbeMex.filesystem
{
    public class TemporaryDirectory
    {
        private static string temporaryDirectory;
        private static string applicationName;
        private static bool deleteOnExit = false;

        public static string ApplicationName
        {
            get
            {
                if (String.IsNullOrEmpty(applicationName))
                    applicationName = ApplicationInfo.ApplicationName;

                return applicationName;
            }
            set { applicationName = value; }
        }

        public static string Path {
            get
            {
                if (String.IsNullOrEmpty(temporaryDirectory))
                    temporaryDirectory = createTemporaryDirectory();

                return temporaryDirectory;
            }
        }

        public static bool DeleteOnExit {
            get
            {
                return deleteOnExit;
            }
            set 
            {
                deleteOnExit = value;

                // Removing the handler before adding it keeps a single subscription however often
                // the property is set to true. Setting it to false leaves an existing subscription
                // in place.
                if (deleteOnExit)
                {
                    AppDomain.CurrentDomain.ProcessExit -= processExit;
                    AppDomain.CurrentDomain.ProcessExit += processExit;
                }
            }
        }

        public static void cleanupDirectory()
        {
            temporaryDirectory = createTemporaryDirectory(true);
        }

        public static string getSystemTempPath(string subdir="")
        {
            // Path.Combine with an empty subdir returns the temp path itself.
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), subdir);
        }


        /* Private Methods */
        
        private static void processExit(object sender, EventArgs e)
        {
            try
            {
                Remover.deleteDirectory(temporaryDirectory);
            }
            catch
            {

            }
        }

        /// <summary>
        /// When cleanup is set, deletes the folder cached in temporaryDirectory, ignoring failures,
        /// then creates the folder for the current ApplicationName; CreateDirectory does nothing if
        /// the folder exists. If nothing was cached yet, the delete finds no folder and returns.
        /// </summary>
        private static string createTemporaryDirectory(bool cleanup = false)
        {
            var tempDirectory = getSystemTempPath(ApplicationName);

            if (cleanup)
            {
                try
                {
                    Remover.deleteDirectory(temporaryDirectory);
                }
                catch
                {

                }
            }

            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }



        
    }
}
