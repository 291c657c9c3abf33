/*
 * Copies a stream into memory or into a file through one shared chunked copy loop.
 */
using System.IO;

namespace DalbeMex.misc
{
    public class StreamUtil
    {
        public static byte[] toByteArray(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                copyStream(input, ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// File.Create overwrites any existing file; the input stream is left open.
        /// </summary>
        public static void writeToFile(Stream input, string filename)
        {
            using (Stream file = File.Create(filename))
            {
                copyStream(input, file);
                file.Flush();
                file.Close();
            }
        }

        /// <summary>
        /// Copies from the input's current position in 8192-byte chunks until Read returns 0, then
        /// flushes the output. Neither stream is rewound or closed.
        /// </summary>
        public static void copyStream(Stream input, Stream output)
        {
            byte[] buf = new byte[8192];
            int bytesRead;
            while ((bytesRead = input.Read(buf, 0, buf.Length)) > 0)
            {
                output.Write(buf, 0, bytesRead);
            }
            output.Flush();
        }
    }
}
