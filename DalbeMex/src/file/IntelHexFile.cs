/*
 * Loads an Intel HEX text file into one contiguous byte buffer and writes such a buffer back out
 * as data records. read checks each record's checksum and follows extended segment and linear
 * address records to compute absolute addresses. It fills gaps between data records with 0xFF, so
 * buffer index zero is the first data address, StartAddress. write emits 16-byte data records (and 04 records for the upper address bits) from
 * StartAddress followed by an end-of-file record; both directions share the checksum routine, and
 * getBuffer and setBuffer expose the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalbeMex.file
{
    public class IntelHexFile
    {
        private const int MAX_BYTES_PER_LINE = 0x10;

        public long StartAddress { get; set; }

        /// <summary>
        /// Image bytes in address order; index i holds the byte at StartAddress + i.
        /// </summary>
        private List<byte> hexData = new List<byte>();
        /// <summary>
        /// Set by the first data record. read resets neither this flag nor hexData, so reading a
        /// second file appends to the first relative to its StartAddress.
        /// </summary>
        bool addressStartFound = false;

        /// <summary>
        /// Returns true only if an end-of-file record was seen; lines after it are still parsed.
        /// Lines not starting with ':' are skipped.
        /// </summary>
        public bool read(string file)
        {
            long offsetAddress = 0;
            bool EOFfound = false;

            //read data
            StreamReader reader = new StreamReader(file);
            string line = reader.ReadLine();
            int linecount = 0;
            while (line != null)
            {
                linecount++;
                if (line.StartsWith(":"))
                {
                    //check crc
                    byte crc = Convert.ToByte(line.Substring(line.Length - 2, 2), 16);
                    if (this.calculateLineCRC(line) != crc)
                    {
                        throw new Exception("Error parsing intel hex - crc check failed");
                    }
                }

                // After ':' a record holds the byte count (2 hex digits), the 16-bit address (4),
                // the type (2), the data and the checksum, so 11 characters is the shortest
                // record.
                if (line.Length >= 11 && line.StartsWith(":"))
                {
                    string str_datacount = line.Substring(1, 2);
                    string str_address = line.Substring(3, 4);
                    string str_type = line.Substring(7, 2);

                    int datacount = Convert.ToByte(str_datacount, 16);
                    // The data length comes from the byte count, so the checksum digits are not
                    // part of str_data. For type 04 the data becomes bits 16 to 31 of the offset,
                    // so 0800 gives 0x08000000. For type 02 it is shifted left by 4, so 1000 gives
                    // 0x10000.
                    string str_data = line.Substring(9, datacount * 2);

                    if (str_type == "00")
                    {
                        //data
                        long address = offsetAddress + Convert.ToInt32(str_address, 16);

                        //convert bytes
                        byte[] data = new byte[datacount];
                        for (int i = 0; i < datacount; i++)
                        {
                            data[i] = Convert.ToByte(str_data.Substring(i * 2, 2), 16);
                        }

                        //check start address
                        if (!addressStartFound)
                        {
                            addressStartFound = true;
                            // Every later data record is placed relative to this first address.
                            StartAddress = address;
                        }

                        //fill up gap between lines
                        if (address != (StartAddress + hexData.Count))
                        {
                            // Records must not go back over bytes already stored; overlapping or
                            // descending addresses throw.
                            if (address < StartAddress + hexData.Count)
                            {
                                throw new Exception("Error parsing intel hex - adress positioning problem in file \"" + file + "\" at line: " + linecount + " (" + line + ") address: " + str_address + " type: " + str_type + " target address: " + address + " buffer position: " + (StartAddress + hexData.Count));
                            }
                            // Example: the buffer holds 0x1000..0x100F and the next record starts
                            // at 0x1020, so 0x1020 - 0x1010 = 16 bytes of 0xFF are inserted first.
                            byte[] fill = new byte[address - (hexData.Count + StartAddress)];
                            for (int i = 0; i < fill.Length; i++)
                            {
                                fill[i] = 0xFF;
                            }
                            hexData.AddRange(fill);
                        }
                        //add data
                        hexData.AddRange(data);
                    }
                    else if (str_type == "05")
                    {
                        //Start Linear Address	 32 bit Linear Address of the 80x86 EIP. The EIP is a 32 bit address. 
                    }
                    else if (str_type == "04")
                    {
                        //Linear Address	Upper 16 data bits of the Linear Base Address (LBA). 
                        //  The Linear Address of the next record will be the sum of this base and the offset in the 16 bit Load Offset field.
                        // !!!! HEX BASED
                        offsetAddress = (long)Convert.ToUInt64(str_data + "0000", 16);
                    }
                    else if (str_type == "03")
                    {
                        //Start Segment Address	Unused in iAPX86. Should always be 8 bytes long.
                    }
                    else if (str_type == "02")
                    {
                        //Segment Address	Upper 16 data bits of the Segment Base Address (paragraph number). 
                        //  This address are used to compute the beginning address for the subsequent data records. 
                        // !!!! HEX BASED
                        offsetAddress = ((long)Convert.ToUInt64(str_data, 16)) << 4;
                    }
                    else if (str_type == "01")
                    {
                        // Only records the end marker; reading continues to the end of the file.
                        EOFfound = true;
                    }
                    else
                    {
                        throw new Exception("Error parsing intel hex - unknown type in file \"" + file + "\" at line: " + linecount + " (" + line + ") address: " + str_address + " type: " + str_type + " data: " + str_data);
                    }
                }
                line = reader.ReadLine();
            }

            reader.Close();

            return EOFfound;
        }

        public void write(string file)
        {
            List<string> data = new List<string>();

            long address = StartAddress;
            int dataptr = 0;
            int bytesperline = MAX_BYTES_PER_LINE;

            int datatype = 0; //Data Record
            int totalbytes = hexData.Count;
            long upperAddress = -1;
            // Each record carries at most 16 bytes, and the last takes whatever remains. Example:
            // 20 bytes at 0x0100 give a 16-byte record at 0100 and a 4-byte record at 0110.
            // Records end at 64 KB boundaries, and a 04 record sets the upper 16 address bits
            // whenever they change.
            while (totalbytes > 0)
            {
                bytesperline = totalbytes;

                if (bytesperline > MAX_BYTES_PER_LINE)
                {
                    bytesperline = MAX_BYTES_PER_LINE;
                }
                bytesperline = (int)Math.Min(bytesperline, 0x10000 - (address & 0xFFFF));

                if ((address >> 16) != upperAddress)
                {
                    upperAddress = address >> 16;
                    string linearline = ":02000004" + upperAddress.ToString("X04");
                    data.Add(linearline + this.calculateLineCRC(linearline + "00").ToString("X02"));
                }

                //line start
                string dataline = ":" + bytesperline.ToString("X02") + (address & 0xFFFF).ToString("X04") + datatype.ToString("X02");

                //line data
                for (int i = 0; i < bytesperline; i++)
                {
                    byte value = hexData[dataptr];
                    dataline += value.ToString("X02");
                    dataptr++;
                }

                //line end
                dataline += this.calculateLineCRC(dataline + "00").ToString("X02");

                //add line to data
                data.Add(dataline);

                address += bytesperline;
                totalbytes -= bytesperline;
            }

            // The end-of-file record has no data, so its checksum is always FF.
            data.Add(":00000001FF");

            File.WriteAllLines(file, data.ToArray());
        }

        /// <summary>
        /// Sums every byte after ':' except the last two hex digits, which hold the checksum, and
        /// returns the two's complement of the low byte. Example: ":00000001FF" sums 00+00+00+01 =
        /// 1, giving (1 XOR 0xFF) + 1 = 0xFF. write appends a placeholder "00" so that all of its
        /// real bytes are summed.
        /// </summary>
        private int calculateLineCRC(string line)
        {
            int crc = 0;
            if (line.StartsWith(":"))
            {
                string formated = line.Substring(1);

                int groups = (formated.Length / 2) - 1;

                int sum = 0;
                for (int i = 0; i < groups; i++)
                {
                    byte value = Convert.ToByte(formated.Substring(i * 2, 2), 16);

                    sum += value;
                }
                crc = (byte)(((((sum & 0xFF) ^ 0xFF) & 0xFF) + 1) & 0xFF);
            }
            else
            {
                throw new Exception("Invalid line format");
            }

            return crc;
        }

        public byte[] getBuffer()
        {
            return hexData.ToArray();
        }

        /// <summary>
        /// Replaces the bytes but keeps StartAddress, which still decides where write places them.
        /// </summary>
        public void setBuffer(byte[] data)
        {
            hexData.Clear();
            hexData.AddRange(data);
        }

        /// <summary>
        /// Addresses are absolute, and the bytes from startAddress up to but not including
        /// endAddress are returned. Example: with StartAddress 0x1000, (0x1004, 0x1008) returns
        /// buffer indexes 4 to 7.
        /// </summary>
        public byte[] getBuffer(long startAddress, long endAddress)
        {
            long start = startAddress - StartAddress;
            long end = endAddress - StartAddress;
            if ((start < 0) || (end > hexData.Count))
            {
                throw new Exception("out of range");
            }
            return hexData.ToArray().Skip((int)start).Take((int)(end - start)).ToArray();
        }
    }
}
