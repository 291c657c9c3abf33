/*
 * Computes an 8-bit CRC bit by bit with the reflected polynomial 0x8C. Each byte is xored into
 * CRC; then, eight times, the register shifts right and 0x8C is xored in when the shifted-out bit
 * was 1. Instance updates accumulate from 0 until reset. The static getCRC overloads use a fresh
 * instance, so each result covers only the given bytes.
 */
namespace BrameLix.crc
{
    public class IButtonCRC
    {
        public byte update(byte data)
        {
            CRC ^= data;
            for (byte j = 0; j < 8; ++j)
            {
                if ((CRC & 0x01) != 0)
                {
                    CRC = (byte)((CRC >> 1) ^ 0x8C);
                }
                else
                {
                    CRC >>= 1;
                }
            }
            return CRC;
        }

        public byte update(byte[] buffer)
        {
            return update(buffer, 0, buffer.Length);
        }

        public byte update(byte[] buffer, int bufferLength)
        {
            return update(buffer, 0, bufferLength);
        }

        /// <summary>
        /// The only range check is array indexing, so start plus count past the end throws.
        /// </summary>
        public byte update(byte[] buffer, int start, int count)
        {
            for (int i = 0; i < count; i++)
            {
                update(buffer[start + i]);
            }
            return CRC;
        }

        public void reset()
        {
            CRC = 0;
        }

        public static byte getCRC(byte[] buffer)
        {
            IButtonCRC crc = new IButtonCRC();
            return crc.update(buffer);
        }

        public static byte getCRC(byte[] buffer, int bufferLength)
        {
            IButtonCRC crc = new IButtonCRC();
            return crc.update(buffer, bufferLength);
        }

        public static byte getCRC(byte[] buffer, int start, int count)
        {
            IButtonCRC crc = new IButtonCRC();
            return crc.update(buffer, start, count);
        }

        public byte CRC
        {
            get;
            set;
        }

    }
}
