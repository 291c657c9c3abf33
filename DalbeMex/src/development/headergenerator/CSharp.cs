/*
 * Emits C# source text for a string dictionary initializer or a string array initializer, one
 * entry per line indented by four spaces. Every key, value and element is turned into text with
 * ToString and written as a quoted literal escaped by HeaderUtil.escapeString, so a null value or
 * element throws NullReferenceException.
 */
using System.Collections.Generic;
using System.Text;

namespace DalbeMex.development.headergenerator
{
    public class CSharp
    {
        public static string toSource<KEY, VALUE>(Dictionary<KEY, VALUE> dictionary, string typeKey, bool isKeyString, string typeValue, bool isValueString)
        {
            var sb = new StringBuilder();

            sb.AppendLine("Dictionary<string, string> dictionary = new Dictionary<string, string>");
            sb.AppendLine("{");

            foreach (var item in dictionary)
            {
                sb.Append("    ");
                sb.Append('{');
                sb.Append('\"');
                sb.Append(HeaderUtil.escapeString(item.Key.ToString()));
                sb.Append('\"');
                sb.Append(", ");
                sb.Append('\"');
                sb.Append(HeaderUtil.escapeString(item.Value.ToString()));
                sb.Append('\"');
                sb.Append('}');
                // Every entry ends with a comma, including the last, which C# collection
                // initializers accept.
                sb.AppendLine(",");
            }

            sb.AppendLine("};");

            return sb.ToString();
        }

        public static string toSource<T>(T[] data, string type, bool isString)
        {
            var sb = new StringBuilder();

            /* Create csharp source file */
            sb.AppendLine("string[] array = new string[]");
            sb.AppendLine("{");

            for (int i=0; i<data.Length; i++)
            {
                var item = data[i].ToString();

                sb.Append("    ");
                sb.Append('\"');
                sb.Append(HeaderUtil.escapeString(item));
                sb.Append('\"');

                // Elements are separated by commas, with none after the last one.
                if (i < data.Length - 1)
                {
                    sb.Append(",");
                }

                sb.AppendLine();
            }

            sb.AppendLine("};");

            return sb.ToString();
        }
    }
}
