/*
 * Reports facts about the running program: the name, folder, file name, full path and file version
 * of the entry assembly, plus build times. Nothing is cached, so every property reads the assembly
 * again on each call. Build times come from getBuildTime, which reads the link timestamp from the
 * file's PE header and converts it to local time or to a given time zone.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using DalbeMex.misc;

namespace DalbeMex.application {
    public class ApplicationInfo {

        public static string ApplicationName {
            get {
                return Assembly.GetEntryAssembly().GetName().Name;
            }
        }

        /// <summary>
        /// Der Pfad zum Executable (komplett)
        /// </summary>
        public static string ExeDirectory {
            get {
                return Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            }
        }

        public static string ExeName {
            get {
                return Path.GetFileName(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// Der Pfad zum Executable (inkl. Executable-Name)
        /// </summary>
        public static string ExePath {
            get {
                return Path.GetFullPath(Assembly.GetEntryAssembly().Location);
            }
        }

        public static string FileVersionShort {
            get {
                var filePath = Assembly.GetEntryAssembly().Location;
                String[] parts = FileVersionInfo.GetVersionInfo(filePath).FileVersion.Split('.');
                return parts[0] + "." + parts[1];
            }
        }

        public static string FileVersion {
            get {
                return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            }
        }

        public static DateTime BuildDate {
            get {
                return getBuildTime(Assembly.GetEntryAssembly());
            }
        }

        /// <summary>
        /// Reads the assembly that contains this code, not the entry assembly that BuildDate reads.
        /// </summary>
        public static string BuildTimestamp {
            get {
                return StringFormater.toTimestamp(getBuildTime(Assembly.GetExecutingAssembly()));
            }
        }

        public static DateTime getBuildTime(Assembly assembly, TimeZoneInfo target = null) {
            var filePath = assembly.Location;
            var buffer = new byte[2048];

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
                stream.Read(buffer, 0, 2048);
            }

            // Offset 60 holds the position of the PE header; the link timestamp lies 8 bytes past
            // it, after the signature, machine and section-count fields. A header that starts
            // beyond the 2048 bytes read makes BitConverter throw.
            var offset = BitConverter.ToInt32(buffer, 60);
            var secondsSince1970 = BitConverter.ToInt32(buffer, offset + 8);

            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var buildTime = epoch.AddSeconds(secondsSince1970);
            TimeZoneInfo targetZone = target ?? TimeZoneInfo.Local;

            return TimeZoneInfo.ConvertTimeFromUtc(buildTime, targetZone);
        }
    }
}
