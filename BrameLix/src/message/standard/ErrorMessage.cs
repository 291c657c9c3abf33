/*
 * Encodes and decodes the five-byte error payload: a one-byte error_message_id, a two-byte
 * error_id and two bytes of error_additional_data. fromBuffer reads these fields at offsets 0, 1
 * and 3 in that order. getBuffer writes them in the same order with the same widths, so a decoded
 * buffer re-encodes to the same five bytes. The ERROR constant is kept beside the layout, and
 * equality and hashing cover all three fields.
 */
using BrameLix.convert;
using System;
using System.Collections.Generic;

namespace BrameLix.message.standard
{
    public class ErrorMessage
    {
        public ErrorMessage()
        {
        }
        public ErrorMessage(byte[] buffer)
        {
            // Only an exact five-byte buffer is accepted.
            if (buffer.Length != this.getSize())
            {
                throw new Exception("messagesize(" + this.getSize().ToString() + " bytes) not equal to buffersize(" + buffer.Length.ToString() + " bytes)");
            }
            this.fromBuffer(buffer, 0);
        }

        public ErrorMessage(ErrorMessage obj)
        {
            this.fromObject(obj);
        }

        public int error_message_id;
        public int error_id;
        public int error_additional_data;
        //
        public string getName()
        {
            return "ErrorMessage";
        }
        public int getSize()
        {
            return SIZE;
        }
        public void fromObject(object obj)
        {
            if (!(obj is ErrorMessage))
            {
                throw new Exception("Wrong class type");
            }
            this.fromObject((ErrorMessage)obj);
        }
        public void fromObject(ErrorMessage obj)
        {
            this.error_message_id = obj.error_message_id;
            this.error_id = obj.error_id;
            this.error_additional_data = obj.error_additional_data;
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // At least five bytes must remain from position: a 7-byte buffer accepts positions 0
            // to 2.
            if (position + this.getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }
            this.error_message_id = NumberConvert.getUInt8(buffer, position);
            position = position + 1;
            // error_id occupies bytes position+1 and position+2.
            this.error_id = NumberConvert.getUInt16(buffer, position);
            position = position + 2;
            // error_additional_data occupies bytes position+3 and position+4, which ends the
            // five-byte block.
            this.error_additional_data = NumberConvert.getUInt16(buffer, position);
            position = position + 2;
        }

        public byte[] getBuffer()
        {
            var bytes = new List<byte>();
            bytes.AddRange(NumberConvert.toBufferUInt8((int)this.error_message_id));
            // The field order and widths here must match fromBuffer, or encoded messages will not
            // decode back to the same values.
            bytes.AddRange(NumberConvert.toBufferUInt16((int)this.error_id));
            bytes.AddRange(NumberConvert.toBufferUInt16((int)this.error_additional_data));
            return bytes.ToArray();
        }

        public override int GetHashCode()
        {
            var hashCode = 449401998;
            // Each field is folded in by multiplying the running hash and adding the field's hash,
            // so field order changes the result.
            hashCode = hashCode * -1521134295 + this.error_message_id.GetHashCode();
            hashCode = hashCode * -1521134295 + this.error_id.GetHashCode();
            hashCode = hashCode * -1521134295 + this.error_additional_data.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is ErrorMessage && Equals((ErrorMessage)obj);
        }
        public bool Equals(ErrorMessage obj)
        {
            if (this.error_message_id.Equals(obj.error_message_id)
         && this.error_id.Equals(obj.error_id)
         && this.error_additional_data.Equals(obj.error_additional_data)
         )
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
        public const int SIZE = 5;
        public const byte ERROR = 0x09;
    }
}
