/*
 * Holds one 32-byte version record and converts it to and from raw bytes. fromBuffer reads the
 * fields in a fixed order and at fixed widths from a start offset, and getBuffer writes them back
 * in the same order. The two methods must therefore change together and stay in step with SIZE.
 * The byte-array constructor demands exactly SIZE bytes, while fromBuffer accepts a larger buffer
 * with an offset. fromObject makes a field-by-field copy, Equals compares every field including
 * each of the eight options, and NumberConvert does the number-level decoding and encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.convert;
using BrameLix.messagedata;

namespace BrameLix.messagedata.standard
{
    public class VersionMessage
    {
        /// <summary>
        /// Sum of the field widths below: 4+1+1+1+1+4+8+2+2+2+2+1+1+1+1 = 32. getSize, the
        /// constructor's length check and fromBuffer's bounds check all depend on it.
        /// </summary>
        public const int SIZE = 32;

        /// <summary>
        /// Stored as a long, which holds every unsigned 32-bit value without going negative.
        /// </summary>
        public long device;                   // 4 byte

        public int hardware_major;            // 1 byte
        public int hardware_minor;            // 1 byte

        public int bootloader_major;          // 1 byte
        public int bootloader_minor;          // 1 byte

        /// <summary>
        /// Also a long for the same reason; VersionHelper shows it as eight hex digits.
        /// </summary>
        public long serialnumber;             // 4 byte

        /// <summary>
        /// Holds eight single-byte values. fromBuffer replaces this array with the one
        /// NumberConvert returns, and Equals reads indexes 0 to 7, so it must keep at least eight
        /// entries.
        /// </summary>
        public int[] options = new int[8];    // 8 byte

        /// <summary>
        /// VersionHelper treats 0xFFFF in these fields as unset: all three at that value read as
        /// "empty", and patch alone marks a testing build.
        /// </summary>
        public int major;                     // 2 byte
        public int minor;                     // 2 byte
        public int patch;                     // 2 byte

        /// <summary>
        /// All-ones timestamp fields (0xFFFF for the year, 0xFF for the rest) mean that no build
        /// time is stored.
        /// </summary>
        public int timestamp_year;            // 2 byte
        public int timestamp_month;           // 1 byte
        public int timestamp_day;             // 1 byte
        public int timestamp_hour;            // 1 byte
        public int timestamp_minute;          // 1 byte

        // Not transmitted

        public const byte GETVERSION = 1;

        // constructor

        public VersionMessage()
        {
        }

        /// <summary>
        /// Requires exactly SIZE bytes, not just enough, then decodes from offset 0; a buffer of 31
        /// or 33 bytes throws.
        /// </summary>
        public VersionMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            }

            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// The copy gets its own options array, so changing one object's options leaves the other's
        /// alone.
        /// </summary>
        public VersionMessage(VersionMessage obj)
        {
            fromObject(obj);
        }


        // functions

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
            // Rejects any other type, and null as well, since null is not a VersionMessage.
            if (!(obj is VersionMessage))
            {
                throw new Exception("Wrong class type");
            }

            fromObject((VersionMessage)obj);
        }

        public void fromObject(VersionMessage obj)
        {
            device = obj.device;

            hardware_major = obj.hardware_major;
            hardware_minor = obj.hardware_minor;

            bootloader_major = obj.bootloader_major;
            bootloader_minor = obj.bootloader_minor;

            serialnumber = obj.serialnumber;

            // A new array keeps the copy from sharing the source's options; the source must hold
            // at least eight options.
            options = new int[8];
            options[0] = obj.options[0];
            options[1] = obj.options[1];
            options[2] = obj.options[2];
            options[3] = obj.options[3];
            options[4] = obj.options[4];
            options[5] = obj.options[5];
            options[6] = obj.options[6];
            options[7] = obj.options[7];

            major = obj.major;
            minor = obj.minor;
            patch = obj.patch;

            timestamp_year = obj.timestamp_year;
            timestamp_month = obj.timestamp_month;
            timestamp_day = obj.timestamp_day;
            timestamp_hour = obj.timestamp_hour;
            timestamp_minute = obj.timestamp_minute;
        }


        public void fromBuffer(byte[] buffer, int position)
        {
            // The check lets the code read a record embedded in a larger buffer: a 40-byte buffer
            // accepts positions 0 to 8.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }

            // Offsets from position: device 0, hardware 4 and 5, bootloader 6 and 7, serial 8,
            // options 12 to 19, version 20, 22 and 24, year 26, month 28, day 29, hour 30, minute
            // 31.
            device = NumberConvert.getUInt32(buffer, position);
            // position is a local copy of the argument, so advancing it never moves the caller's
            // offset.
            position += 4;

            hardware_major = NumberConvert.getUInt8(buffer, position);
            position += 1;
            hardware_minor = NumberConvert.getUInt8(buffer, position);
            position += 1;

            bootloader_major = NumberConvert.getUInt8(buffer, position);
            position += 1;
            bootloader_minor = NumberConvert.getUInt8(buffer, position);
            position += 1;

            serialnumber = NumberConvert.getUInt32(buffer, position);
            position += 4;

            // The returned array replaces the field, so an options array held before this call is
            // no longer linked to this object.
            options = NumberConvert.getUInt8Array(buffer, position, 8);
            position += 8;

            major = NumberConvert.getUInt16(buffer, position);
            position += 2;
            minor = NumberConvert.getUInt16(buffer, position);
            position += 2;
            patch = NumberConvert.getUInt16(buffer, position);
            position += 2;

            timestamp_year = NumberConvert.getUInt16(buffer, position);
            position += 2;
            timestamp_month = NumberConvert.getUInt8(buffer, position);
            position += 1;
            timestamp_day = NumberConvert.getUInt8(buffer, position);
            position += 1;
            timestamp_hour = NumberConvert.getUInt8(buffer, position);
            position += 1;
            timestamp_minute = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }

        public byte[] getBuffer()
        {
            // Fields go out in the same order fromBuffer reads them; reordering only one side
            // breaks the round trip.
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt32(device));
            buffer.AddRange(NumberConvert.toBufferUInt8(hardware_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(hardware_minor));
            buffer.AddRange(NumberConvert.toBufferUInt8(bootloader_major));
            buffer.AddRange(NumberConvert.toBufferUInt8(bootloader_minor));
            buffer.AddRange(NumberConvert.toBufferUInt32(serialnumber));
            // All entries of the options array are written here, one byte each.
            buffer.AddRange(NumberConvert.toBufferUInt8(options));
            buffer.AddRange(NumberConvert.toBufferUInt16(major));
            buffer.AddRange(NumberConvert.toBufferUInt16(minor));
            buffer.AddRange(NumberConvert.toBufferUInt16(patch));
            buffer.AddRange(NumberConvert.toBufferUInt16(timestamp_year));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_month));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_day));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_hour));
            buffer.AddRange(NumberConvert.toBufferUInt8(timestamp_minute));

            return buffer.ToArray();
        }

        public override int GetHashCode()
        {
            // Folds each field into the hash in layout order by multiplying the running value and
            // adding the field's hash.
            var hashCode = 1589630462;
            hashCode = hashCode * -1521134295 + device.GetHashCode();
            hashCode = hashCode * -1521134295 + hardware_major.GetHashCode();
            hashCode = hashCode * -1521134295 + hardware_minor.GetHashCode();
            hashCode = hashCode * -1521134295 + bootloader_major.GetHashCode();
            hashCode = hashCode * -1521134295 + bootloader_minor.GetHashCode();
            hashCode = hashCode * -1521134295 + serialnumber.GetHashCode();
            hashCode = hashCode * -1521134295 + options.Take(8).Aggregate(17, (hash, option) => hash * 31 + option);
            hashCode = hashCode * -1521134295 + major.GetHashCode();
            hashCode = hashCode * -1521134295 + minor.GetHashCode();
            hashCode = hashCode * -1521134295 + patch.GetHashCode();
            hashCode = hashCode * -1521134295 + timestamp_year.GetHashCode();
            hashCode = hashCode * -1521134295 + timestamp_month.GetHashCode();
            hashCode = hashCode * -1521134295 + timestamp_day.GetHashCode();
            hashCode = hashCode * -1521134295 + timestamp_hour.GetHashCode();
            hashCode = hashCode * -1521134295 + timestamp_minute.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // Returns false for null or any other type before the typed overload runs.
            return obj is VersionMessage && Equals((VersionMessage)obj);
        }

        public bool Equals(VersionMessage obj)
        {
            // Compares every field, and each option index 0 to 7 separately, because comparing the
            // arrays themselves would only test whether they are the same instance.
            if (device.Equals(obj.device) &&
                hardware_major.Equals(obj.hardware_major) &&
                hardware_minor.Equals(obj.hardware_minor) &&
                bootloader_major.Equals(obj.bootloader_major) &&
                bootloader_minor.Equals(obj.bootloader_minor) &&
                serialnumber.Equals(obj.serialnumber) &&
                options[0].Equals(obj.options[0]) &&
                options[1].Equals(obj.options[1]) &&
                options[2].Equals(obj.options[2]) &&
                options[3].Equals(obj.options[3]) &&
                options[4].Equals(obj.options[4]) &&
                options[5].Equals(obj.options[5]) &&
                options[6].Equals(obj.options[6]) &&
                options[7].Equals(obj.options[7]) &&
                major.Equals(obj.major) &&
                minor.Equals(obj.minor) &&
                patch.Equals(obj.patch) &&
                timestamp_year.Equals(obj.timestamp_year) &&
                timestamp_month.Equals(obj.timestamp_month) &&
                timestamp_day.Equals(obj.timestamp_day) &&
                timestamp_hour.Equals(obj.timestamp_hour) &&
                timestamp_minute.Equals(obj.timestamp_minute))
            {
                return true;
            }

            return false;
        }

        public void setDefaultValues()
        {
            // Always throws, because this record type has no defaults to fill in.
            throw new Exception("No default values available for this message");
        }
    }
}
