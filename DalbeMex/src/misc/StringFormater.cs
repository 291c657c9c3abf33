/*
 * Turns byte counts and durations into short display strings and dates into compact timestamps.
 */
using System;

namespace DalbeMex.misc
{
    public class StringFormater
    {
        /// <summary>
        /// The thresholds are strictly greater than, so exactly 1024 prints "1024 b" while 1536
        /// prints "1.50 kb". N2 uses the current culture's separators.
        /// </summary>
        public static string toHumanFileSize(long filesize)
        {
            if (filesize > 1024 * 1024 * 1024)
            {
                return (filesize / Math.Pow(1024, 3)).ToString("N2") + " gb";
            }
            else if (filesize > 1024 * 1024)
            {
                return (filesize / Math.Pow(1024, 2)).ToString("N2") + " mb";
            }
            else if (filesize > 1024)
            {
                return (filesize / Math.Pow(1024, 1)).ToString("N2") + " kb";
            }
            return filesize.ToString() + " b";
        }

        /// <summary>
        /// names must hold at least four labels, for seconds, minutes, hours and days. Example: 90
        /// seconds exceeds one minute but not one hour, so 1.5 minutes rounds to "2 min". 5 hours
        /// formats as "5.0", and trimming leaves "5 hours"; the ',' trim covers cultures with a
        /// comma decimal separator. Anything up to one second, including zero, reads "1 sec".
        /// </summary>
        public static string toHumanTimeString(TimeSpan t, string[] names = null)
        {
            names = names ?? new string[] { "sec", "min", "hours", "days" };
            if (t.TotalSeconds <= 1) { return $@"1 {names[0]}"; }
            if (t.TotalMinutes <= 1) { return $@"{t.TotalSeconds.ToString("0")} {names[0]}"; }
            if (t.TotalHours <= 1) { return $@"{t.TotalMinutes.ToString("0")} {names[1]}"; }
            if (t.TotalDays <= 1) { return $@"{t.TotalHours.ToString("0.0").TrimEnd('0').TrimEnd('.').TrimEnd(',')} {names[2]}"; }

            return $@"{t.TotalDays.ToString("0.0").TrimEnd('0').TrimEnd('.').TrimEnd(',')} {names[3]}";
        }

        public static string toTimestamp(DateTime date)
        {
            // Zero-padded, 24-hour digits from year to second, so timestamps sort chronologically
            // as text.
            return date.ToString("yyyyMMddHHmmss");
        }
    }
}
