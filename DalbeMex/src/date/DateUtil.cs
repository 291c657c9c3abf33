/*
 * Converts between DateTime and a number whose digits spell year, month, day, hour, minute and
 * second. It also reads a seconds-since-1970 stamp from an executable file.
 */
using System;
using System.Security.Cryptography;

namespace DalbeMex.date
{
    public class DateUtil
    {
        public static long dateTime2long(DateTime date)
        {
            return long.Parse(date.ToString("yyyyMMddHHmmss"));
        }

        /// <summary>
        /// Expects the 14-digit form that dateTime2long produces. A shorter number, such as one for
        /// a year below 1000, makes Substring or the DateTime constructor throw.
        /// </summary>
        public static DateTime long2DateTime(long date)
        {
            string dateString = date.ToString();
            int year = int.Parse(dateString.Substring(0, 4));
            int month = int.Parse(dateString.Substring(4, 2));
            int day = int.Parse(dateString.Substring(6, 2));
            int hour = int.Parse(dateString.Substring(8, 2));
            int minute = int.Parse(dateString.Substring(10, 2));
            int second = int.Parse(dateString.Substring(12, 2));

            return new DateTime(year, month, day, hour, minute, second);
        }


        public static DateTime getBuildDateFromExecutable(string filePath)
        {
            byte[] b = new byte[2048];
            using (System.IO.FileStream fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                fileStream.Read(b, 0, 2048);
            }

            // The int at offset 60 is used as an offset into the same buffer, and the stamp is
            // read 8 bytes past it. Both reads must fall inside the first 2048 bytes or
            // BitConverter throws.
            int h = BitConverter.ToInt32(b, 60);
            int secondsSince1970 = BitConverter.ToInt32(b, h + 8);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // The stamp is treated as UTC and returned in local time.
            return dt.AddSeconds(secondsSince1970).ToLocalTime();
        }
    }
}
