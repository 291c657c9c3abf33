/*
 * Converts between byte buffers and numbers, strings and bools for fixed-width fields, using a
 * byte order and string encoding set globally through static properties. Getters read a value at a
 * byte offset, and their array forms step by the element width. Setters return a new buffer of
 * that width, and their array forms concatenate those buffers. Multi-byte integers are read by
 * building a hex string, most significant byte first, and parsing it; they are written with shifts
 * and masks, and floats go through BitConverter. Further helpers map type names such as "int16" to
 * sizes, limits and encoders, and turn number lists into "1,3-5" range strings and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrameLix.convert
{
    public class NumberConvert
    {
        #region GETTER
        /// <summary>
        /// Shared by every caller in the process; changing it affects all later getString and
        /// toBufferString calls.
        /// </summary>
        public static Encoding StringEncoding { get; set; } = Encoding.UTF8;
        /// <summary>
        /// Global byte-order switch read on each call by the multi-byte getters and setters; true
        /// means least significant byte first.
        /// </summary>
        public static bool LittleEndian { get; set; } = true;

        /// <summary>
        /// Skip and Take return a shorter array instead of throwing when the range runs past the
        /// end of buffer.
        /// </summary>
        public static byte[] getBuffer(byte[] buffer, int position, int size)
        {
            return buffer.Skip(position).Take(size).ToArray();
        }

        /// <summary>
        /// Truncates or zero-pads to exactly size bytes: [1,2,3] with size 5 gives [1,2,3,0,0], and
        /// with size 2 gives [1,2].
        /// </summary>
        public static byte[] toBuffer(byte[] value, int size)
        {
            List<byte> buffer = new List<byte>();
            if (value.Length > size)
                value = value.Take(size).ToArray();
            buffer.AddRange(value);
            while (buffer.Count < size)
                buffer.Add(0);
            return buffer.ToArray();
        }

        /// <summary>
        /// Decodes a fixed-size, zero-terminated field. Decoding stops at the first zero byte, or
        /// covers all size bytes if there is none.
        /// </summary>
        public static string getString(byte[] buffer, int position, int size)
        {
            byte[] dbuffer = getBuffer(buffer, position, size);
            int dlength = size;
            for (int i = 0; i < size; i++)
            {
                if (dbuffer[i] == 0)
                {
                    dlength = i;
                    break;
                }
            }
            return StringEncoding.GetString(dbuffer, 0, dlength);
        }

        public static string getStringUTF8(byte[] buffer, int position, int size)
        {
            byte[] dbuffer = getBuffer(buffer, position, size);
            int dlength = size;
            for (int i = 0; i < size; i++)
            {
                if (dbuffer[i] == 0)
                {
                    dlength = i;
                    break;
                }
            }
            return Encoding.UTF8.GetString(dbuffer, 0, dlength);
        }

        /// <summary>
        /// Decodes one byte at a time and stops at the first zero byte, so the result is the text
        /// before the terminator.
        /// </summary>
        public static string getStringASCII(byte[] buffer, int position, int size)
        {
            string ret = "";
            byte[] dbuffer = getBuffer(buffer, position, size);
            for (int i = 0; i < size; i++)
            {
                if (dbuffer[i] == 0)
                    break;
                ret += Encoding.ASCII.GetString(dbuffer, i, 1);
            }
            return ret;
        }

        public static byte[] toBufferString(string value)
        {
            return StringEncoding.GetBytes(value);
        }

        /// <summary>
        /// Encodes with StringEncoding and fits the bytes to a fixed-width field through toBuffer,
        /// so long text is cut at size bytes and short text is zero-padded.
        /// </summary>
        public static byte[] toBufferString(string value, int size)
        {
            return toBuffer(StringEncoding.GetBytes(value), size);
        }

        public static byte[] toBufferStringUTF8(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        public static byte[] toBufferStringUTF8(string value, int size)
        {
            return toBuffer(Encoding.UTF8.GetBytes(value), size);
        }

        public static byte[] toBufferStringASCII(string value, int size)
        {
            return toBuffer(Encoding.ASCII.GetBytes(value), size);
        }



        /// <summary>
        /// Any nonzero byte reads as true.
        /// </summary>
        public static bool getBool(byte[] buffer, int position)
        {
            return getUInt8(buffer, position) != 0;
        }

        public static int getUInt8(byte[] buffer, int position)
        {
            return buffer[position] & 0xFF;
        }

        public static int[] getUInt8Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt8(buffer, position + i);
            }
            return values;
        }

        /// <summary>
        /// The sbyte cast makes bytes 0x80 to 0xFF negative: 0xFF gives -1 and 0x80 gives -128.
        /// </summary>
        public static int getInt8(byte[] buffer, int position)
        {
            return (sbyte)buffer[position];
        }

        public static int[] getInt8Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt8(buffer, position + i);
            }
            return values;
        }

        /// <summary>
        /// Builds a four-digit hex string with the more significant byte first and parses it.
        /// Little-endian bytes 0x34, 0x12 give "1234", which is 4660, and the result always lies
        /// between 0 and 65535.
        /// </summary>
        public static int getUInt16(byte[] buffer, int position)
        {
            if (LittleEndian)
                return Convert.ToUInt16(buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
            else
                return Convert.ToUInt16(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2"), 16);
        }

        public static int[] getUInt16Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt16(buffer, position + (i * 2));
            }
            return values;
        }

        /// <summary>
        /// Convert.ToInt16 reads a base-16 string as a two's complement value, so the little-endian
        /// bytes 0xFE, 0xFF give "FFFE", which is -2.
        /// </summary>
        public static int getInt16(byte[] buffer, int position)
        {
            if (LittleEndian)
                return Convert.ToInt16(buffer[position + 1].ToString("X2") + buffer[position].ToString("X2"), 16);
            else
                return Convert.ToInt16(buffer[position].ToString("X2") + buffer[position + 1].ToString("X2"), 16);
        }

        public static int[] getInt16Array(byte[] buffer, int position, int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt16(buffer, position + (i * 2));
            }
            return values;
        }

        /// <summary>
        /// Parses the digits from toHex: little-endian bytes 0x78, 0x56, 0x34, 0x12 give
        /// "12345678", which is 305419896. The long return type holds the full unsigned range.
        /// </summary>
        public static long getUInt32(byte[] buffer, int position)
        {
            return Convert.ToUInt32(toHex(buffer, position, 4), 16);
        }

        public static long[] getUInt32Array(byte[] buffer, int position, int count)
        {
            long[] values = new long[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt32(buffer, position + (i * 4));
            }
            return values;
        }

        /// <summary>
        /// A hex string with the top bit set parses as negative, so "FFFFFFFF" gives -1.
        /// </summary>
        public static long getInt32(byte[] buffer, int position)
        {
            return Convert.ToInt32(toHex(buffer, position, 4), 16);
        }

        public static long[] getInt32Array(byte[] buffer, int position, int count)
        {
            long[] values = new long[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt32(buffer, position + (i * 4));
            }
            return values;
        }

        public static ulong getUInt64(byte[] buffer, int position)
        {
            return Convert.ToUInt64(toHex(buffer, position, 8), 16);
        }

        public static ulong[] getUInt64Array(byte[] buffer, int position, int count)
        {
            ulong[] values = new ulong[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getUInt64(buffer, position + (i * 8));
            }
            return values;
        }

        public static long getInt64(byte[] buffer, int position)
        {
            return Convert.ToInt64(toHex(buffer, position, 8), 16);
        }

        /// <summary>
        /// The size bytes at position as hex digits, most significant first in the byte order
        /// that LittleEndian sets.
        /// </summary>
        private static string toHex(byte[] buffer, int position, int size)
        {
            string hex = "";
            for (int i = 0; i < size; i++)
            {
                // With LittleEndian set, the index runs from the last byte down, so for size 4 the
                // bytes at position+3, +2, +1 and +0 are emitted in that order.
                hex += buffer[position + (LittleEndian ? size - 1 - i : i)].ToString("X2");
            }
            return hex;
        }

        public static long[] getInt64Array(byte[] buffer, int position, int count)
        {
            long[] values = new long[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getInt64(buffer, position + (i * 8));
            }
            return values;
        }
        #endregion

        #region SETTER
        public static byte[] toBufferBool(bool value)
        {
            return toBufferUInt8(value ? 1 : 0);
        }

        /// <summary>
        /// The cast keeps the low 8 bits: 255 gives 0xFF, 256 gives 0x00 and -1 gives 0xFF.
        /// </summary>
        public static byte[] toBufferUInt8(int value)
        {
            byte[] buffer = new byte[1];
            byte temp = (byte)value;
            buffer[0] = temp;
            return buffer;
        }

        public static byte[] toBufferUInt8(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferUInt8(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Gives the same single byte as toBufferUInt8 for the same bits: -1 gives 0xFF and -128
        /// gives 0x80.
        /// </summary>
        public static byte[] toBufferInt8(int value)
        {
            byte[] buffer = new byte[1];
            sbyte temp = (sbyte)value;
            buffer[0] = (byte)temp;
            return buffer;
        }

        public static byte[] toBufferInt8(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferInt8(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// The cast cuts values outside 0 to 65535 to their low 16 bits. 4660 gives 0x34, 0x12 in
        /// little-endian order and 0x12, 0x34 otherwise.
        /// </summary>
        public static byte[] toBufferUInt16(int value)
        {
            byte[] buffer = new byte[2];
            UInt16 temp = (UInt16)value;
            if (LittleEndian)
            {
                buffer[0] = (byte)(temp);
                buffer[1] = (byte)(((temp & 0xFF00) >> 8));
            }
            else
            {
                buffer[0] = (byte)(((temp & 0xFF00) >> 8));
                buffer[1] = (byte)(temp);
            }
            return buffer;
        }

        public static byte[] toBufferUInt16(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferUInt16(value));
            }
            return buffer.ToArray();
        }

        public static byte[] toBufferInt16(int value)
        {
            byte[] buffer = new byte[2];
            Int16 temp = (Int16)value;
            if (LittleEndian)
            {
                buffer[0] = (byte)(temp);
                // The Int16 is sign-extended when widened for the mask, but masking with 0xFF00
                // keeps only bits 8 to 15, so -2 gives 0xFE, 0xFF in little-endian order.
                buffer[1] = (byte)(((temp & 0xFF00) >> 8));
            }
            else
            {
                buffer[0] = (byte)(((temp & 0xFF00) >> 8));
                buffer[1] = (byte)(temp);
            }
            return buffer;
        }

        public static byte[] toBufferInt16(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferInt16(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Bytes are always filled least significant first and reversed afterwards for big-endian,
        /// so 0x12345678 gives 78 56 34 12 or 12 34 56 78.
        /// </summary>
        public static byte[] toBufferUInt32(long value)
        {
            byte[] buffer = new byte[4];
            UInt32 temp = (UInt32)value;
            buffer[0] = ((byte)(temp));
            buffer[1] = ((byte)((temp & 0xFF00) >> 8));
            buffer[2] = ((byte)((temp & 0xFF0000) >> 16));
            buffer[3] = ((byte)((temp & 0xFF000000) >> 24));
            if (!LittleEndian) Array.Reverse(buffer);
            return buffer;
        }

        /// <summary>
        /// Each int widens to long and is then cast to UInt32, so -1 is written as FF FF FF FF.
        /// </summary>
        public static byte[] toBufferUInt32(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferUInt32(value));
            }
            return buffer.ToArray();
        }

        public static byte[] toBufferInt32(long value)
        {
            byte[] buffer = new byte[4];
            Int32 temp = (Int32)value;
            buffer[0] = ((byte)(temp));
            buffer[1] = ((byte)((temp & 0xFF00) >> 8));
            buffer[2] = ((byte)((temp & 0xFF0000) >> 16));
            buffer[3] = ((byte)((temp & 0xFF000000) >> 24));
            if (!LittleEndian) Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferInt32(int[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (int value in values)
            {
                buffer.AddRange(toBufferInt32(value));
            }
            return buffer.ToArray();
        }

        public static byte[] toBufferUInt64(ulong value)
        {
            byte[] buffer = new byte[8];
            UInt64 temp = value;
            buffer[0] = ((byte)(temp));
            buffer[1] = ((byte)((temp & 0xFF00) >> 8));
            buffer[2] = ((byte)((temp & 0xFF0000) >> 16));
            buffer[3] = ((byte)((temp & 0xFF000000) >> 24));
            buffer[4] = ((byte)((temp & 0xFF00000000) >> 32));
            buffer[5] = ((byte)((temp & 0xFF0000000000) >> 40));
            buffer[6] = ((byte)((temp & 0xFF000000000000) >> 48));
            buffer[7] = ((byte)((temp & 0xFF00000000000000) >> 56));
            if (!LittleEndian) Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferUInt64(ulong[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (ulong value in values)
            {
                buffer.AddRange(toBufferUInt64(value));
            }
            return buffer.ToArray();
        }

        public static byte[] toBufferInt64(Int64 value)
        {
            byte[] buffer = new byte[8];
            Int64 temp = value;
            buffer[0] = ((byte)(temp));
            buffer[1] = ((byte)((temp & 0xFF00) >> 8));
            buffer[2] = ((byte)((temp & 0xFF0000) >> 16));
            buffer[3] = ((byte)((temp & 0xFF000000) >> 24));
            buffer[4] = ((byte)((temp & 0xFF00000000) >> 32));
            buffer[5] = ((byte)((temp & 0xFF0000000000) >> 40));
            buffer[6] = ((byte)((temp & 0xFF000000000000) >> 48));
            // The top byte uses shift then mask because a 0xFF00000000000000 literal is a ulong,
            // which cannot be combined with a long by &. The mask also drops the sign bits that
            // the arithmetic shift brings in.
            buffer[7] = ((byte)((temp >> 56) & 0xFF));
            if (!LittleEndian) Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferInt64(long[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (long value in values)
            {
                buffer.AddRange(toBufferInt64(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Array.Copy throws when fewer than 4 bytes remain, unlike getBuffer. BitConverter reads
        /// in the machine's byte order, and the copy is reversed only when LittleEndian is false.
        /// </summary>
        public static float getFloat32(byte[] buffer, int position)
        {
            byte[] buf = new byte[4];
            Array.Copy(buffer, position, buf, 0, 4);
            if (!NumberConvert.LittleEndian)
                Array.Reverse(buf);
            return BitConverter.ToSingle(buf, 0);
        }

        public static float[] getFloat32Array(byte[] buffer, int position, int count)
        {
            float[] values = new float[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getFloat32(buffer, position + (i * 4));
            }
            return values;
        }

        /// <summary>
        /// BitConverter produces the machine's byte order, reversed here when LittleEndian is
        /// false. getFloat32 applies the same step, so a value written and read under the same
        /// setting round-trips.
        /// </summary>
        public static byte[] toBufferFloat32(float value)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            if (!NumberConvert.LittleEndian) Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferFloat32(float[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (float value in values)
            {
                buffer.AddRange(toBufferFloat32(value));
            }
            return buffer.ToArray();
        }

        public static double getFloat64(byte[] buffer, int position)
        {
            byte[] buf = new byte[8];
            Array.Copy(buffer, position, buf, 0, 8);
            if (!NumberConvert.LittleEndian)
                Array.Reverse(buf);
            return BitConverter.ToDouble(buf, 0);
        }

        public static double[] getFloat64Array(byte[] buffer, int position, int count)
        {
            double[] values = new double[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = getFloat64(buffer, position + (i * 8));

            }
            return values;
        }

        public static byte[] toBufferFloat64(double value)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            if (!NumberConvert.LittleEndian) Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] toBufferFloat64(double[] values)
        {
            List<byte> buffer = new List<byte>();
            foreach (double value in values)
            {
                buffer.AddRange(toBufferFloat64(value));
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Expands a comma-separated list that may contain inclusive ranges: "1,3-5" gives
        /// [1,3,4,5]. A range whose end is below its start adds nothing, and long.Parse throws on
        /// text it cannot read.
        /// </summary>
        public static List<long> valuesToList(string input)
        {
            List<long> values = new List<long>();
            foreach (string splitted in input.Split(','))
            {
                if (splitted.Contains("-"))
                {
                    string[] range = splitted.Split('-');
                    long start = long.Parse(range[0]);
                    long end = long.Parse(range[1]);
                    for (long a = start; a <= end; a++)
                    {
                        values.Add(a);
                    }
                }
                else
                {
                    values.Add(long.Parse(splitted));
                }
            }
            return values;
        }

        public static string listToValuesString(long[] numbers)
        {
            return listToValuesString(numbers.ToList());
        }

        /// <summary>
        /// Inverse of valuesToList: each ascending run of consecutive numbers collapses into
        /// start-end, so [1,3,4,5] gives "1,3-5". The input is not sorted first, and a repeated
        /// number breaks a run, so [2,2] gives "2,2"; null or empty input gives an empty string.
        /// </summary>
        public static string listToValuesString(List<long> numbers)
        {
            if (numbers == null || numbers.Count == 0)
            {
                return string.Empty;
            }

            List<string> segments = new List<string>();
            long start = numbers[0];
            long end = numbers[0];

            for (int i = 1; i < numbers.Count; i++)
            {
                if (numbers[i] == end + 1)
                {
                    end = numbers[i];
                }
                else
                {
                    // Segment ist unterbrochen, Segment hinzufügen
                    if (start == end)
                    {
                        segments.Add(start.ToString());
                    }
                    else
                    {
                        segments.Add($"{start}-{end}");
                    }

                    start = numbers[i];
                    end = numbers[i];
                }
            }

            // Letztes Segment hinzufügen
            if (start == end)
            {
                segments.Add(start.ToString());
            }
            else
            {
                segments.Add($"{start}-{end}");
            }

            return string.Join(",", segments);
        }

        /// <summary>
        /// Returns the byte width of a type name, and 0 for unknown names. Unlike the other
        /// helpers, this is an instance method.
        /// </summary>
        public long getSizeForDataType(string variabletype)
        {
            long ret = 0;
            if (variabletype == "uint8" || variabletype == "int8")
                ret = 1;
            if (variabletype == "uint16" || variabletype == "int16")
                ret = 2;
            if (variabletype == "uint32" || variabletype == "int32")
                ret = 4;
            if (variabletype == "uint64" || variabletype == "int64")
                ret = 8;
            if (variabletype == "float32")
                ret = 4;
            if (variabletype == "float64")
                ret = 8;
            return ret;
        }

        /// <summary>
        /// Float type names map to the long extremes, and any name not listed gives 0.
        /// </summary>
        public static long getMinValueForDataType(string variabletype)
        {
            long ret = 0;
            if (variabletype == "uint8")
                ret = 0;
            if (variabletype == "int8")
                ret = -128;
            if (variabletype == "uint16")
                ret = 0;
            if (variabletype == "int16")
                ret = -32768;
            if (variabletype == "uint32")
                ret = 0;
            if (variabletype == "int32")
                ret = -2147483648;
            if (variabletype == "float32")
                ret = long.MinValue;
            if (variabletype == "float64")
                ret = long.MinValue;
            return ret;
        }

        /// <summary>
        /// Upper-bound counterpart of getMinValueForDataType; any name not listed gives 0.
        /// </summary>
        public static long getMaxValueForDataType(string variabletype)
        {
            long ret = 0;
            if (variabletype == "uint8")
                ret = 255;
            if (variabletype == "int8")
                ret = 127;
            if (variabletype == "uint16")
                ret = 65535;
            if (variabletype == "int16")
                ret = 32767;
            if (variabletype == "uint32")
                ret = 4294967295;
            if (variabletype == "int32")
                ret = 2147483647;
            if (variabletype == "float32")
                ret = long.MaxValue;
            if (variabletype == "float64")
                ret = long.MaxValue;
            return ret;
        }

        /// <summary>
        /// Encodes value at the width named by variabletype, in the current LittleEndian order.
        /// Names other than the six 8- to 32-bit integer types return null.
        /// </summary>
        public static byte[] toBuffer(string variabletype, long value)
        {
            if (variabletype == "uint8")
                return toBufferUInt8((int)value);
            if (variabletype == "int8")
                return toBufferInt8((int)value);
            if (variabletype == "uint16")
                return toBufferUInt16((int)value);
            if (variabletype == "int16")
                return toBufferInt16((int)value);
            if (variabletype == "uint32")
                return toBufferUInt32(value);
            if (variabletype == "int32")
                return toBufferInt32(value);
            return null;
        }
        #endregion
    }
}
