/*
 * Reads, hashes and creates files while tolerating files that another process holds open. Each
 * reader first opens the file directly; when that throws, it copies the file to a fresh temporary
 * file, reads the copy and removes it with Remover.deleteFile. A lock that blocks opening but
 * allows copying therefore does not stop the read. readAllBytes adds up to five attempts 100 ms
 * apart on top of this, fileToMD5Long folds the MD5 hex digest into one number, and readBytes
 * reads one chunk at an offset and reports whether the file continues beyond it.
 */
#pragma warning disable IDE1006

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalbeMex.filesystem
{
    public class FileUtil
    {
        /// <summary>
        /// Returns the whole file decoded as UTF-8. If both the direct read and the copy-and-read
        /// fail, one exception is thrown that names the path and wraps the copy failure.
        /// </summary>
        public static string readAllText(string path)
        {
            string result = "";

            try
            {
                using (var reader = new StreamReader(path, Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception)
            {
                string temp = null;
                try
                {
                    // Path.GetTempFileName already creates an empty file, so the copy must be
                    // allowed to overwrite it.
                    temp = Path.GetTempFileName();
                    File.Copy(path, temp, true);

                    using (var reader = new StreamReader(temp, Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                        reader.Close();
                        reader.Dispose();
                    }

                    Remover.deleteFile(temp);
                }
                catch (Exception e)
                {
                    if (temp != null) Remover.deleteFile(temp);
                    throw new Exception("Error opening file for copy: '" + path + "'", e);
                }
            }

            return result;
        }


        /// <summary>
        /// Calls internalReadAllBytes up to retry times, sleeping 100 ms after each failure, and
        /// the first success ends the loop. With retry at zero or below no attempt is made and the
        /// exception has no inner exception; otherwise the last failure becomes the inner
        /// exception.
        /// </summary>
        public static byte[] readAllBytes(string filename, int retry = 5)
        {
            byte[] result = null;
            Exception exception = null;

            while (retry > 0)
            {
                try
                {
                    result = internalReadAllBytes(filename);
                    break;
                }
                catch (Exception e)
                {
                    exception = e;
                    System.Threading.Thread.Sleep(100);
                }

                retry--;
            }

            // An empty file yields an empty array, not null, so only a run without any success
            // reaches the throw.
            if (result == null)
            {
                throw new Exception("Error reading file: " + filename, exception);
            }

            return result;
        }

        private static byte[] internalReadAllBytes(string filename)
        {
            byte[] result = null;

            try
            {
                // FileShare.ReadWrite lets the open succeed while other handles are writing to the
                // file.
                using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    result = new byte[fs.Length];
                    fs.Read(result, 0, (int)fs.Length);
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception)
            {
                string temp = null;
                try
                {
                    temp = Path.GetTempFileName();
                    File.Copy(filename, temp, true);

                    using (var fs = new FileStream(temp, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        result = new byte[fs.Length];
                        fs.Read(result, 0, (int)fs.Length);
                        fs.Close();
                        fs.Dispose();
                    }

                    Remover.deleteFile(temp);
                }
                catch (Exception e)
                {
                    if (temp != null) Remover.deleteFile(temp);
                    throw new Exception("Error opening file for copy: '" + filename + "'", e);
                }
            }

            return result;
        }


        /// <summary>
        /// Returns the lowercase 32-character hex MD5 of the file contents, or an empty string when
        /// the file does not exist. A failed direct read falls back to hashing a temporary copy,
        /// and a failed copy propagates its exception.
        /// </summary>
        public static string fileToMD5(string filename)
        {
            string md5 = "";

            if (File.Exists(filename))
            {
                using (var md5Instance = MD5.Create())
                {
                    try
                    {
                        using (var stream = File.OpenRead(filename))
                        {
                            var hashresult = md5Instance.ComputeHash(stream);
                            stream.Close();
                            stream.Dispose();

                            // BitConverter gives dash-separated pairs such as 0A-1B; removing the
                            // dashes and lowering the case gives 0a1b.
                            md5 = BitConverter.ToString(hashresult).Replace("-", "").ToLowerInvariant();
                        }
                    }
                    catch
                    {
                        var tempfile = Path.GetTempFileName();
                        File.Copy(filename, tempfile, true);// trick overwrite tempfile without exception since createn from Path.GetTempFileName()

                        using (var stream = File.OpenRead(tempfile))
                        {
                            var hashresult = md5Instance.ComputeHash(stream);
                            stream.Close();
                            stream.Dispose();

                            md5 = BitConverter.ToString(hashresult).Replace("-", "").ToLowerInvariant();
                        }

                        Remover.deleteFile(tempfile);
                    }
                }
            }

            return md5;
        }

        /// <summary>
        /// Returns 0 for a missing file. Otherwise the first and last 16 hex digits are each parsed
        /// as a signed 64-bit value and added. Digits above 7fffffffffffffff parse as negative
        /// numbers, and the sum wraps on overflow in the default unchecked context, so the result
        /// can have either sign.
        /// </summary>
        public static long fileToMD5Long(string filename)
        {
            long result = 0;

            string md5 = fileToMD5(filename);

            if (md5 != "")
            {
                result = Convert.ToInt64(md5.Substring(0, 16), 16);
                result += Convert.ToInt64(md5.Substring(16), 16);
            }

            return result;
        }


        /// <summary>
        /// Reads up to numberOfBytes starting at offset and returns true with the buffer cut to the
        /// bytes actually read. hasMoreData is true when the position after the read is still
        /// before the end. Any failure prints the message, sets buffer to null and returns false.
        /// Example: a 10-byte file with offset 8 and numberOfBytes 4 gives a 2-byte buffer and
        /// hasMoreData false.
        /// </summary>
        public static bool readBytes(string filePath, long offset, int numberOfBytes, out byte[] buffer, out bool hasMoreData)
        {
            buffer = new byte[numberOfBytes];
            hasMoreData = false;

            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    stream.Seek(offset, SeekOrigin.Begin);

                    int bytesRead = stream.Read(buffer, 0, numberOfBytes);

                    if (bytesRead < numberOfBytes)
                    {
                        Array.Resize(ref buffer, bytesRead);
                    }

                    hasMoreData = stream.Position < stream.Length;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
                buffer = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Leaves an empty file at filePath by truncating an existing file to zero length or
        /// creating a new one. Returns false on any failure, including when the file appears
        /// between the existence check and CreateNew.
        /// </summary>
        public static bool createEmptyFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.Truncate))
                    {
                    }
                }
                else
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.CreateNew))
                    {
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
