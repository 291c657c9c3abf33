/*
 * Escapes backslashes and double quotes so text fits inside a quoted literal.
 */
using System;

namespace DalbeMex.development.headergenerator
{
    public class HeaderUtil
    {
        public static string escapeString(string input)
        {
            // Backslashes are doubled first; otherwise the backslash added before each quote would
            // be doubled too.
            return input.Replace(@"\", @"\\").Replace("\"", "\\\"");
        }
    }
}
