/*
 * Turns the 32-byte version reply into display strings and orders version numbers. VersionMessage
 * decodes the reply field by field at fixed offsets and encodes it back in the same order.
 * VersionHelper then reads its public fields to build the serial, device name, hardware,
 * bootloader, firmware version and build timestamp texts. The firmware helpers treat all-ones
 * fields (0xFFFF or 0xFF) as unset and print placeholders instead of numbers. compareVersion ranks
 * dotted version strings numerically, and DirectorySort orders paths so that the highest dotted
 * version name comes first.
 */
using BrameLix.convert;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameLix.message.standard
{
    public class VersionHelper
    {
        /// <summary>
        /// Maps device codes to display names. It is filled once by the static constructor and read
        /// by getDeviceNameString; codes not listed fall back to a generic text.
        /// </summary>
        public static Dictionary<long, string> DeviceList { get; } = new Dictionary<long, string>();
        static VersionHelper()
        {
            DeviceList[1] = "WINGSTABI 7";
            DeviceList[2] = "WINGSTABI RX-7-DR";
            DeviceList[3] = "WINGSTABI 9";
            DeviceList[4] = "WINGSTABI RX-9-DR";
            DeviceList[5] = "WINGSTABI 12";
            DeviceList[6] = "WINGSTABI RX-12-DR";
            DeviceList[7] = "WINGSTABI 16";
            DeviceList[8] = "WINGSTABI RX-16-DR";
            DeviceList[20] = "WINGSTABI Rescue Sensor";
            DeviceList[200] = "Drive Assistant";
            DeviceList[201] = "Drive Assistant V2";
            DeviceList[400] = "Drive Illumination MAXI";
            DeviceList[401] = "Drive Illumination mini";
            DeviceList[600] = "Drive Sensor";
            DeviceList[800] = "Drive Sound";
        }

        //
        public static string getDeviceSerialString(VersionMessage version)
        {
            // Upper-case hex padded to at least eight digits, so serial 0x00AB12CD gives
            // "00AB12CD".
            return version.serialnumber.ToString("X08");
        }
        public static string getDeviceSerialStringDisplay(VersionMessage version)
        {
            // Spaces are inserted from the right so that the earlier offsets stay valid:
            // "12AB34CD" becomes "12AB34 CD", then "12AB 34 CD", then "12 AB 34 CD".
            return version.serialnumber.ToString("X08").Insert(6, " ").Insert(4, " ").Insert(2, " ");
        }
        public static string getDeviceNameString(VersionMessage version)
        {

            string devicename = "";
            // A code missing from DeviceList produces "Unknown device " plus the code, for example
            // "Unknown device 999", with no exception.
            if (VersionHelper.DeviceList.ContainsKey(version.device) == true)
            {
                devicename = VersionHelper.DeviceList[version.device];
            }
            else
            {
                devicename = "Unknown device " + version.device.ToString();
            }

            return devicename;
        }
        //
        public static string getHardwareVersionString(VersionMessage version)
        {
            // Plain major.minor with no padding: 2 and 5 give "2.5".
            return version.hardware_major.ToString() + "." + version.hardware_minor.ToString();
        }
        public static string getBootloaderVersionString(VersionMessage version)
        {
            return version.bootloader_major.ToString() + "." + version.bootloader_minor.ToString();
        }

        public static string getSoftwareVersionString(VersionMessage version)
        {
            string version_str = "";

            // All three parts at 65535 means no firmware and gives "empty". This test must run
            // before the patch-only test below, which would otherwise also match.
            if ((version.major == 65535) && (version.minor == 65535) && (version.patch == 65535))
            {
                version_str = "empty";
            }
            else if (version.patch == 0xFFFF)
            {
                // When only patch is 0xFFFF, the build is shown without a patch number: 3.1 with
                // patch 0xFFFF gives "Testing 3.1".
                version_str = "Testing " + version.major + "." + version.minor;
            }
            else
            {
                // The normal case: 3, 1 and 7 give "3.1.7".
                version_str = version.major.ToString() + "." +
                        version.minor.ToString() +
                        "." + version.patch.ToString();
            }
            return version_str;
        }

        public static string getSoftwareDateString(VersionMessage version)
        {
            // The date counts as unset and shows "-" only when year is 0xFFFF and month, day, hour
            // and minute are all 0xFF; any other mix is printed as numbers.
            if ((version.timestamp_year == 0xFFFF) && (version.timestamp_month == 0xFF) && (version.timestamp_minute == 0xFF) && (version.timestamp_hour == 0xFF) && (version.timestamp_day == 0xFF))
            {
                return "-";
            }
            else
            {
                // Zero padding keeps fixed widths in day.month.year, hour:minute order, so day 5
                // and month 3 print as "05.03".
                return version.timestamp_day.ToString("D2") + "." + version.timestamp_month.ToString("D2") + "." + version.timestamp_year.ToString("D4") + ", " + version.timestamp_hour.ToString("D2") + ":" + version.timestamp_minute.ToString("D2");
            }
        }

        public static string getSoftwareTimestampString(VersionMessage version)
        {
            // Concatenates year, month, day, hour and minute at fixed widths with no separators,
            // so for years below 10000 the text is 12 digits and sorts chronologically. The
            // all-ones placeholder is not filtered here.
            return version.timestamp_year.ToString("D4") + version.timestamp_month.ToString("D2") + version.timestamp_day.ToString("D2") + version.timestamp_hour.ToString("D2") + version.timestamp_minute.ToString("D2");
        }

        public static int compareVersion(string v1, string v2)
        {
            //compare version numbers
            if (v1 == v2)
            {
                // Identical strings return early before any parsing, so equal non-numeric strings
                // also give 0.
                return 0;
            }
            //devide each version into another array based on dot
            string[] v1_array = v1.Split('.');
            string[] v2_array = v2.Split('.');

            // Parts are compared left to right as integers, so "1.10" ranks above "1.9", and the
            // first differing part decides the result of 1 or -1; missing parts count as 0. Each
            // part must parse with Convert.ToInt32, or a FormatException is thrown.
            for (int i = 0; i < Math.Max(v1_array.Length, v2_array.Length); i++)
            {
                int v1_num = i < v1_array.Length ? Convert.ToInt32(v1_array[i]) : 0;
                int v2_num = i < v2_array.Length ? Convert.ToInt32(v2_array[i]) : 0;
                if (v1_num > v2_num)
                {
                    return 1;
                }
                if (v1_num < v2_num)
                {
                    return -1;
                }
            }
            // No differing part was found among the parts compared.
            return 0;
        }

        /// <summary>
        /// Orders path strings whose last segment is a dotted version, highest version first.
        /// </summary>
        public class DirectorySort : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                //modify x and y to make them better to compare
                x = x.Substring(x.LastIndexOf("\\") + 1);
                // Only the text after the last backslash is compared; with no backslash,
                // LastIndexOf returns -1 and the whole string is kept.
                y = y.Substring(y.LastIndexOf("\\") + 1);
                //break apart the name at the dots and compare each part as a number, most significant first
                string[] x_array = x.Split('.');
                string[] y_array = y.Split('.');
                // Names with more dot parts sort before names with fewer, whatever the values:
                // "1.0.0" comes before "2.0".
                if (x_array.Count() != y_array.Count())
                {
                    return y_array.Count().CompareTo(x_array.Count());
                }
                if (x_array.Count() == 0)
                {
                    return y.CompareTo(x);
                }
                for (int i = 0; i < x_array.Count(); i++)
                {
                    // y is compared to x, which reverses the order. For "1.10" and "1.9", the
                    // second parts give 9.CompareTo(10) = -1, so "1.10" sorts first. Every part
                    // must be numeric or Convert.ToInt32 throws.
                    int ret = Convert.ToInt32(y_array[i]).CompareTo(Convert.ToInt32(x_array[i]));
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                return 0;
            }
        }
    }

    public class VersionMessage
    {
        public VersionMessage()
        {
        }
        public VersionMessage(byte[] buffer)
        {
            // Only an exact 32-byte buffer is accepted.
            if (buffer.Length != this.getSize())
            {
                throw new Exception("messagesize(" + this.getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            }
            this.fromBuffer(buffer, 0);
        }

        public VersionMessage(VersionMessage obj)
        {
            this.fromObject(obj);
        }

        /// <summary>
        /// These public fields hold the decoded reply; the widths on the wire are set by fromBuffer
        /// and getBuffer, not by these C# types.
        /// </summary>
        public long device;
        public int hardware_major;
        public int hardware_minor;
        public int bootloader_major;
        public int bootloader_minor;
        public long serialnumber;
        /// <summary>
        /// Holds eight entries, which fromObject and Equals index directly as 0 to 7.
        /// </summary>
        public int[] options = new int[8];
        public int major;
        public int minor;
        public int patch;
        public int timestamp_year;
        public int timestamp_month;
        public int timestamp_day;
        public int timestamp_hour;
        public int timestamp_minute;
        //
        public string getName()
        {
            return "VersionMessage";
        }
        public int getSize()
        {
            return SIZE;
        }
        public void fromObject(object obj)
        {
            if (!(obj is VersionMessage))
            {
                throw new Exception("Wrong class type");
            }
            this.fromObject((VersionMessage)obj);
        }
        public void fromObject(VersionMessage obj)
        {
            this.device = obj.device;
            this.hardware_major = obj.hardware_major;
            this.hardware_minor = obj.hardware_minor;
            this.bootloader_major = obj.bootloader_major;
            this.bootloader_minor = obj.bootloader_minor;
            this.serialnumber = obj.serialnumber;
            // A fresh array is created so the copy does not share its option values with obj.
            this.options = new int[8];
            this.options[0] = obj.options[0];
            this.options[1] = obj.options[1];
            this.options[2] = obj.options[2];
            this.options[3] = obj.options[3];
            this.options[4] = obj.options[4];
            this.options[5] = obj.options[5];
            this.options[6] = obj.options[6];
            this.options[7] = obj.options[7];
            this.major = obj.major;
            this.minor = obj.minor;
            this.patch = obj.patch;
            this.timestamp_year = obj.timestamp_year;
            this.timestamp_month = obj.timestamp_month;
            this.timestamp_day = obj.timestamp_day;
            this.timestamp_hour = obj.timestamp_hour;
            this.timestamp_minute = obj.timestamp_minute;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Needs 32 bytes from position onward: a 40-byte buffer accepts positions 0 to 8.
            if (position + this.getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }
            // Layout: device 0–3, hardware 4–5, bootloader 6–7, serial 8–11, options 12–19,
            // major/minor/patch 20–25, year 26–27, month 28, day 29, hour 30, minute 31, which
            // adds up to SIZE 32.
            this.device = NumberConvert.getUInt32(buffer, position);
            position = position + 4;
            this.hardware_major = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.hardware_minor = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.bootloader_major = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.bootloader_minor = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.serialnumber = NumberConvert.getUInt32(buffer, position);
            position = position + 4;
            this.options = NumberConvert.getUInt8Array(buffer, position, 8);
            position = position + 8;
            this.major = NumberConvert.getUInt16(buffer, position);
            position = position + 2;
            this.minor = NumberConvert.getUInt16(buffer, position);
            position = position + 2;
            this.patch = NumberConvert.getUInt16(buffer, position);
            position = position + 2;
            this.timestamp_year = NumberConvert.getUInt16(buffer, position);
            position = position + 2;
            this.timestamp_month = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.timestamp_day = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.timestamp_hour = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            this.timestamp_minute = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
        }

        public byte[] getBuffer()
        {
            var bytes = new List<byte>();
            // Must mirror fromBuffer's order and widths exactly, or a re-encoded reply will not
            // match the original bytes.
            bytes.AddRange(NumberConvert.toBufferUInt32(this.device));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.hardware_major));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.hardware_minor));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.bootloader_major));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.bootloader_minor));
            bytes.AddRange(NumberConvert.toBufferUInt32(this.serialnumber));
            bytes.AddRange(NumberConvert.toBufferUInt8(this.options));
            bytes.AddRange(NumberConvert.toBufferUInt16((int)this.major));
            bytes.AddRange(NumberConvert.toBufferUInt16((int)this.minor));
            bytes.AddRange(NumberConvert.toBufferUInt16((int)this.patch));
            bytes.AddRange(NumberConvert.toBufferUInt16((int)this.timestamp_year));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.timestamp_month));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.timestamp_day));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.timestamp_hour));
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.timestamp_minute));
            return bytes.ToArray();
        }

        public override int GetHashCode()
        {
            var hashCode = 1589630462;
            // Fields are folded in declaration order by multiply-and-add, so reordering them
            // changes every hash.
            hashCode = hashCode * -1521134295 + this.device.GetHashCode();
            hashCode = hashCode * -1521134295 + this.hardware_major.GetHashCode();
            hashCode = hashCode * -1521134295 + this.hardware_minor.GetHashCode();
            hashCode = hashCode * -1521134295 + this.bootloader_major.GetHashCode();
            hashCode = hashCode * -1521134295 + this.bootloader_minor.GetHashCode();
            hashCode = hashCode * -1521134295 + this.serialnumber.GetHashCode();
            hashCode = hashCode * -1521134295 + this.options.Take(8).Aggregate(17, (hash, option) => hash * 31 + option);
            hashCode = hashCode * -1521134295 + this.major.GetHashCode();
            hashCode = hashCode * -1521134295 + this.minor.GetHashCode();
            hashCode = hashCode * -1521134295 + this.patch.GetHashCode();
            hashCode = hashCode * -1521134295 + this.timestamp_year.GetHashCode();
            hashCode = hashCode * -1521134295 + this.timestamp_month.GetHashCode();
            hashCode = hashCode * -1521134295 + this.timestamp_day.GetHashCode();
            hashCode = hashCode * -1521134295 + this.timestamp_hour.GetHashCode();
            hashCode = hashCode * -1521134295 + this.timestamp_minute.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is VersionMessage && Equals((VersionMessage)obj);
        }
        public bool Equals(VersionMessage obj)
        {
            // options is compared element by element, so two messages holding the same eight
            // values in distinct arrays are equal.
            if (this.device.Equals(obj.device)
         && this.hardware_major.Equals(obj.hardware_major)
         && this.hardware_minor.Equals(obj.hardware_minor)
         && this.bootloader_major.Equals(obj.bootloader_major)
         && this.bootloader_minor.Equals(obj.bootloader_minor)
         && this.serialnumber.Equals(obj.serialnumber)
         && this.options[0].Equals(obj.options[0])
         && this.options[1].Equals(obj.options[1])
         && this.options[2].Equals(obj.options[2])
         && this.options[3].Equals(obj.options[3])
         && this.options[4].Equals(obj.options[4])
         && this.options[5].Equals(obj.options[5])
         && this.options[6].Equals(obj.options[6])
         && this.options[7].Equals(obj.options[7])
         && this.major.Equals(obj.major)
         && this.minor.Equals(obj.minor)
         && this.patch.Equals(obj.patch)
         && this.timestamp_year.Equals(obj.timestamp_year)
         && this.timestamp_month.Equals(obj.timestamp_month)
         && this.timestamp_day.Equals(obj.timestamp_day)
         && this.timestamp_hour.Equals(obj.timestamp_hour)
         && this.timestamp_minute.Equals(obj.timestamp_minute)
         )
            {
                return true;
            }
            return false;
        }
        public void setDefaultValues()
        {
            // Always throws; this payload has no default values.
            throw new Exception("No default values available for this message");
        }


        //
        public const int SIZE = 32;
        public const byte GETVERSION = 0x01;
    }
}
