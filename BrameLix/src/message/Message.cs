/*
 * Holds one protocol message as an ID byte plus a payload, together with framing constants for two
 * header layouts. It can test whether the payload begins with a given two-byte version number.
 */
using BrameLix.convert;
using System;

namespace BrameLix.message
{
    public class Message
    {
        public byte MessageID { get; set; }
        public byte[] Data { get; set; }

        public const byte HEADERSYNC_V1 = 0xCB;
        public const byte HEADERSYNC_V2 = 0xCD;
        public const byte HEADERSIZE_V1 = 5; // 1 sync + 1 messageid + 2 length + 1 crc
        public const byte HEADERSIZE_V2 = 7; // 1 sync + 1 messageid + 4 length + 1 crc
        /// <summary>
        /// The V1 length field is two bytes, so a V1 payload is at most 65535 bytes.
        /// </summary>
        public const Int32 DATA_MAXSIZE_V1 = UInt16.MaxValue;
        public const Int32 DATA_MAXSIZE_V2 = Int32.MaxValue;

        public bool isVersion(int version)
        {
            bool success = false;
            // A null or one-byte payload never matches, so the version read cannot run past the
            // array.
            if ((this.Data != null) && (this.Data.Length >= 2))
            {
                var myVersion = NumberConvert.getUInt16(this.Data, 0);
                if (myVersion == version)
                {
                    success = true;
                }
            }
            return success;
        }

        public bool isMessageIDVersion(byte messageid, int version)
        {
            bool success = false;
            // The ID is checked first, then payload bytes 0 and 1 are read as an unsigned 16-bit
            // version.
            if ((this.MessageID == messageid) && (this.Data != null) && (this.Data.Length >= 2))
            {
                var myVersion = NumberConvert.getUInt16(this.Data, 0);
                if (myVersion == version)
                {
                    success = true;
                }
            }
            return success;
        }
    }
}
