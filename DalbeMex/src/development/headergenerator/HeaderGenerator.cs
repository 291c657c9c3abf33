/*
 * Formats int or byte arrays as a C-style static const uint8_t array declaration with the element
 * count in brackets. Items are written as hex with 0x or as decimals, LineLength items per line,
 * and each line starts with Indent. Only the very last item loses its trailing comma.
 */
using System;
using System.Security.Cryptography;

namespace DalbeMex.development.headergenerator
{
    public class HeaderGenerator
    {
        public int LineLength { get; set; } = 20;
        public string Indent { get; set; } = "\t";
        public bool OutputAsHEX { get; set; } = true;

        /// <summary>
        /// Example with LineLength 2 and data 1, 2, 3: the full first line becomes a tab, 0x01,
        /// 0x02 and a kept comma, and the leftover 0x03 forms its own line without a comma. An
        /// empty array gives only the braces, and a LineLength of zero or less puts every item on
        /// its own line.
        /// </summary>
        public string generate(int[] data, string name)
        {
            // create header
            string source = "static const uint8_t " + name + "[" + data.Length.ToString() + "] = \n{\n";

            // add content
            string line = Indent;
            int itemCounter = 0;
            for (int i=0; i< data.Length; i++)
            {
                line += generate(data[i]) + ", ";
                itemCounter++;

                if (itemCounter >= LineLength)
                {
                    // On last data item TrimEnd added ','
                    if (i == data.Length - 1)
                    {
                        // Runs only when the last item exactly fills a line, since nothing then
                        // remains for the remainder step to trim.
                        line = line.TrimEnd().TrimEnd(',');
                    }

                    source += line.TrimEnd() + "\n";
                    line = Indent;
                    itemCounter = 0;
                }
            }

            // remaining content
            if (line.Trim() != "")
            {
                // Trim drops the leading Indent as well, so it is added back.
                source += Indent + line.Trim().TrimEnd(',') + "\n";
            }

            // add tailer
            source += "};\n";

            return source;
        }

        public string generate(byte[] data, string name)
        {
            // create header
            string source = "static const uint8_t " + name + "[" + data.Length.ToString() + "] = \n{\n";

            // add content
            string line = Indent;
            int itemCounter = 0;
            for (int i = 0; i < data.Length; i++)
            {
                line += generate(data[i]) + ", ";
                itemCounter++;

                if (itemCounter >= LineLength)
                {
                    // On last data item TrimEnd added ','
                    if (i == data.Length-1)
                    {
                        line = line.TrimEnd().TrimEnd(',');
                    }
                    
                    source += line.TrimEnd() + "\n";
                    line = Indent;
                    itemCounter = 0;
                }
            }

            // remaining content
            if (line.Trim() != "")
            {
                source += Indent + line.Trim().TrimEnd(',') + "\n";
            }

            // add tailer
            source += "};\n";

            return source;
        }

        private string generate(int data)
        {
            if (OutputAsHEX)
            {
                // x2 pads to at least two hex digits. Ints above 255 print more digits, so 300
                // gives 0x12c, and negative values print their two's-complement digits.
                return "0x" + data.ToString("x2");
            }
            else
            {
                return data.ToString();
            }
        }

        private string generate(byte data)
        {
            if (OutputAsHEX)
            {
                return "0x" + data.ToString("x2");
            }
            else
            {
                return data.ToString();
            }
        }
    }
}
