/*
 * Turns a decoded version record into display text and puts version numbers in order. Each string
 * getter reads fields of one VersionMessage. A lookup table maps the device code to a name, serial
 * and version fields are formatted, and all-ones markers in the firmware fields become placeholder
 * text. DirectorySort and compareVersion both split dotted numbers into integer parts.
 * DirectorySort orders paths whose last segment is such a number with the newest first, and
 * compareVersion returns 1, -1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameLix.messagedata.standard
{
    public class VersionHelper
    {
        /// <summary>
        /// Maps the device code read from the record to its display name; a code missing here falls
        /// back to an "Unknown device" text in getDeviceNameString.
        /// </summary>
        public static Dictionary<long, string> DeviceList { get; } = new Dictionary<long, string>()
        {
            {1, "WINGSTABI 7"},
            {2, "WINGSTABI RX-7-DR"},
            {3, "WINGSTABI 9"},
            {4, "WINGSTABI RX-9-DR"},
            {5, "WINGSTABI 12"},
            {6, "WINGSTABI RX-12-DR"},
            {7, "WINGSTABI 16"},
            {8, "WINGSTABI RX-16-DR"},

            {20, "WINGSTABI Rescue Sensor"},

            {200, "Drive Assistant"},
            {201, "Drive Assistant V2"},

            {400, "Drive Illumination MAXI"},
            {401, "Drive Illumination mini"},

            {600, "Drive Sensor"},

            {800, "Drive Sound"},
        };

        public static string getDeviceSerialString(VersionMessage version)
        {
            // X08 gives eight upper-case hex digits with leading zeros, so serial 0x00A1B2C3
            // becomes "00A1B2C3".
            return version.serialnumber.ToString("X08");
        }

        public static string getDeviceSerialStringDisplay(VersionMessage version)
        {
            // Spaces go in from the right (index 6, then 4, then 2) so each insert leaves the
            // earlier indices where they were; 0x12AB34CD becomes "12 AB 34 CD".
            return version.serialnumber.ToString("X08").Insert(6, " ").Insert(4, " ").Insert(2, " ");
        }

        public static string getDeviceNameString(VersionMessage version)
        {
            string str = "";

            // A code that is not in DeviceList yields text such as "Unknown device 42" instead of
            // throwing.
            if (DeviceList.ContainsKey(version.device))
            {
                str = DeviceList[version.device];
            }
            else
            {
                str = "Unknown device " + version.device.ToString();
            }

            return str;
        }

        public static string getHardwareVersionString(VersionMessage version)
        {
            return version.hardware_major.ToString() + "." + version.hardware_minor.ToString();
        }

        public static string getBootloaderVersionString(VersionMessage version)
        {
            return version.bootloader_major.ToString() + "." + version.bootloader_minor.ToString();
        }

        public static string getSoftwareVersionString(VersionMessage version)
        {
            string str = "";

            // A record whose three version fields all hold 0xFFFF reads as "empty".
            if (version.major == 0xFFFF && version.minor == 0xFFFF && version.patch == 0xFFFF)
            {
                str = "empty";
            }
            else if (version.patch == 0xFFFF)
            {
                // Only the patch field at 0xFFFF marks a testing build, shown without a patch
                // number: major 2 and minor 3 give "Testing 2.3".
                str = "Testing " + version.major.ToString() + "." + version.minor.ToString();
            }
            else
            {
                str = version.major.ToString() + "." + version.minor.ToString() + "." + version.patch.ToString();
            }

            return str;
        }

        public static string getSoftwareDateString(VersionMessage version)
        {
            // Every timestamp field at its all-ones value means no build time is stored, and the
            // result is "-".
            if (version.timestamp_year == 0xFFFF && version.timestamp_month == 0xFF && version.timestamp_minute == 0xFF && version.timestamp_hour == 0xFF && version.timestamp_day == 0xFF)
            {
                return "-";
            }

            // The date comes day first with zero padding: day 7, month 5, year 1, hour 9 and
            // minute 4 give "07.05.0001, 09:04".
            return version.timestamp_day.ToString("D2") + "." + version.timestamp_month.ToString("D2") + "." + version.timestamp_year.ToString("D4") + ", " +
                   version.timestamp_hour.ToString("D2") + ":" + version.timestamp_minute.ToString("D2");
        }

        public static string getSoftwareTimestampString(VersionMessage version)
        {
            // Joins year, month, day, hour and minute without separators. The text sorts in time
            // order as long as each field fits its padding width.
            return version.timestamp_year.ToString("D4") + version.timestamp_month.ToString("D2") + version.timestamp_day.ToString("D2") +
                   version.timestamp_hour.ToString("D2") + version.timestamp_minute.ToString("D2");
        }

        /// <summary>
        /// Orders version-named folder paths newest first, for use with a list or array sort.
        /// </summary>
        public class DirectorySort : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                // Only the text after the last backslash is compared; a path with no backslash
                // gives -1 + 1 = 0 and stays whole.
                x = x.Substring(x.LastIndexOf("\\") + 1);
                y = y.Substring(y.LastIndexOf("\\") + 1);

                string[] xSplit = x.Split('.');
                string[] ySplit = y.Split('.');

                // Names with more dot-separated parts sort ahead, because y's count is compared
                // against x's: "1.2.3" comes before "1.2".
                if (xSplit.Count() != ySplit.Count())
                {
                    return ySplit.Count().CompareTo(xSplit.Count());
                }

                if (xSplit.Count() == 0)
                {
                    return y.CompareTo(x);
                }

                // Equal part counts are compared numerically, y against x, so larger numbers come
                // first: "1.10" precedes "1.9", which a text sort would reverse. A part that is
                // not a number makes Convert.ToInt32 throw a FormatException.
                for (int i = 0; i < xSplit.Count(); i++)
                {
                    int compare = Convert.ToInt32(ySplit[i]).CompareTo(Convert.ToInt32(xSplit[i]));
                    if (compare != 0)
                    {
                        return compare;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns 1 if v1 is higher, -1 if it is lower and 0 if they are equal, comparing part by
        /// part as integers.
        /// </summary>
        public static int compareVersion(string v1, string v2)
        {
            // Identical strings return 0 without any parsing.
            if (v1 == v2)
            {
                return 0;
            }

            string[] v1Split = v1.Split('.');
            string[] v2Split = v2.Split('.');

            // Missing parts count as 0: "1.2" against "1.2.5" returns -1. Each part must parse as
            // an integer, otherwise Convert.ToInt32 throws.
            for (int i = 0; i < Math.Max(v1Split.Length, v2Split.Length); i++)
            {
                int v1Value = i < v1Split.Length ? Convert.ToInt32(v1Split[i]) : 0;
                int v2Value = i < v2Split.Length ? Convert.ToInt32(v2Split[i]) : 0;

                if (v1Value > v2Value)
                {
                    return 1;
                }
                else if (v1Value < v2Value)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
