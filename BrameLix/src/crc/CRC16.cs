/*
 * Computes a 16-bit CRC byte by byte from a 256-entry table that the constructor builds from a
 * reflected polynomial, 0xA001 by default. Each table entry is its index shifted through eight
 * LSB-first steps. update folds one byte in by indexing the table with the low CRC byte xor the
 * data. CRC starts at 0, and reset returns it there.
 */
using System;

namespace BrameLix.crc
{
    public class CRC16
    {
        public const ushort POLYNOMIAL = 0xA001;
        private UInt16[] table = new UInt16[256];
        public CRC16(UInt16 polynomial = POLYNOMIAL)
        {
            UInt16 value;
            UInt16 temp;
            for (UInt16 i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (UInt16)((value >> 1) ^ polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }

        public UInt16 update(byte data)
        {
            byte tabIndex = (byte)(CRC ^ data);
            CRC = (UInt16)((CRC >> 8) ^ table[tabIndex]);
            return CRC;
        }

        public UInt16 update(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                update(buffer[i]);
            }
            return CRC;
        }

        public void reset()
        {
            CRC = 0;
        }

        public UInt16 CRC
        {
            get;
            set;
        }

        /// <summary>
        /// Bytes come in BitConverter order, which is the machine's byte order.
        /// </summary>
        public byte[] CRCBytes
        {
            get
            {
                return BitConverter.GetBytes(CRC);
            }
        }

    }
}
