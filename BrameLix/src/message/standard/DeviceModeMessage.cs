/*
 * Encodes and decodes the one-byte device mode payload and keeps the byte codes GETDEVICEMODE,
 * START_BOOTLOADER and RESTART_APPLICATION beside it. A buffer is decoded either by the
 * size-checked constructor or by fromBuffer at an offset. getBuffer writes the same single byte
 * back, so the two round-trip. Copying, equality and hashing all rest on the one mode field.
 */
using BrameLix.convert;
using System;
using System.Collections.Generic;

namespace BrameLix.message.standard
{
    public class DeviceModeMessage
    {
        public DeviceModeMessage()
        {
        }
        public DeviceModeMessage(byte[] buffer)
        {
            // The buffer must be exactly SIZE (1) bytes; any other length throws before decoding.
            if (buffer.Length != this.getSize())
            {
                throw new Exception("messagesize(" + this.getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            }
            this.fromBuffer(buffer, 0);
        }

        public DeviceModeMessage(DeviceModeMessage obj)
        {
            this.fromObject(obj);
        }

        public int mode;
        //
        public string getName()
        {
            return "DeviceModeMessage";
        }
        public int getSize()
        {
            return SIZE;
        }
        public void fromObject(object obj)
        {
            if (!(obj is DeviceModeMessage))
            {
                throw new Exception("Wrong class type");
            }
            this.fromObject((DeviceModeMessage)obj);
        }
        public void fromObject(DeviceModeMessage obj)
        {
            this.mode = obj.mode;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Reading at an offset needs only one byte left: position 3 in a 4-byte buffer passes,
            // while position 4 throws.
            if (position + this.getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }
            this.mode = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
        }

        public byte[] getBuffer()
        {
            var bytes = new List<byte>();
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.mode));
            return bytes.ToArray();
        }

        public override int GetHashCode()
        {
            var hashCode = -1373512478;
            // Hash and Equals both use only mode, so equal messages hash alike.
            hashCode = hashCode + this.mode.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceModeMessage && Equals((DeviceModeMessage)obj);
        }
        public bool Equals(DeviceModeMessage obj)
        {
            if (this.mode.Equals(obj.mode))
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
        public const int SIZE = 1;
        public const byte GETDEVICEMODE = 0x00;
        public const byte START_BOOTLOADER = 0x02;
        public const byte RESTART_APPLICATION = 0x12;
    }
}
