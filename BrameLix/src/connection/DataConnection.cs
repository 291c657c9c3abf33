/*
 * Wraps an IConnection to carry framed messages. sendMessage builds a header with a sync byte, the
 * message ID, a little-endian length and an IButtonCRC checksum, then writes the header and the
 * payload. readMessage reads a frame back, checks its CRC and can resend the last request once
 * when the read fails. parseMessage does the same decoding one byte at a time for callers that
 * feed in received bytes themselves. Every read goes through readByte, which first drops the bytes
 * SingleWire mode counted at write time and, under SingleWireEmulation, writes each received byte
 * back. ProtocolV2 picks the header size, the sync byte and whether the length field is 2 or 4
 * bytes.
 */
using BrameLix.connection.provider;
using BrameLix.crc;
using BrameLix.message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameLix.connection
{
    public class DataConnection : IDataConnection, IConnection
    {
        /// <summary>
        /// The wrapped transport. Every read, write, reset, timeout and Info access is forwarded to
        /// it, and it is also the lock object for message exchange.
        /// </summary>
        private IConnection connection;
        /// <summary>
        /// Setting the mode properties here runs their setters, so the wrapped connection is reset
        /// and its Info entries are written during construction; connection must therefore not be
        /// null.
        /// </summary>
        public DataConnection(IConnection connection)
        {
            this.connection = connection;
            this.SingleWire = true;
            this.SingleWireEmulation = false;            
            this.ProtocolV2 = false;            
        }

        /// <summary>
        /// Number of written bytes that available and readByte still have to drop from the input
        /// before returning data, counted only while SingleWire is on; reset clears it.
        /// </summary>
        private int singlewireCount = 0;
        private bool singleWire;
        public bool SingleWire
        {
            get
            {
                return singleWire;
            }
            // Changing the mode resets the connection and both byte counters, so bytes counted
            // under the old mode are not skipped later. It also publishes the new value in Info.
            set
            {
                singleWire = value;
                this.reset();
                connection.Info["SINGLEWIRE"] = this.singleWire ? "true" : "false";
            }
        }

        private bool singleWireEmulation;
        public bool SingleWireEmulation
        {
            get
            {
                return singleWireEmulation;
            }
            // Same reset and Info publishing as the SingleWire setter.
            set
            {
                singleWireEmulation = value;
                this.reset();
                connection.Info["SINGLEWIRE_EMULATION"] = this.singleWireEmulation ? "true" : "false";
            }
        }

        public int BytesSend { get; private set; } = 0;
        public int BytesReceived { get; private set; } = 0;

        /// <summary>
        /// Counts every written byte in BytesSend and, in SingleWire mode, adds it to the skip
        /// count. For example, writing a 5-byte header and 3 data bytes makes the next read discard
        /// 8 incoming bytes first.
        /// </summary>
        public void writeBytes(byte[] buffer)
        {
            BytesSend += buffer.Length;
            if (SingleWire)
                singlewireCount += buffer.Length;
            connection.writeBytes(buffer);
        }

        /// <summary>
        /// Returns true only when a byte past the skip count is waiting. It consumes skipped bytes
        /// that have already arrived and returns false while some are still outstanding, so callers
        /// never see them as data.
        /// </summary>
        public bool available()
        {
            while (singlewireCount > 0)
            {
                if (connection.available())
                {
                    connection.readByte();
                    singlewireCount--;
                }
                else
                {
                    return false;
                }
            }
            return connection.available();
        }

        public byte readByte()
        {
            // Reads and discards all outstanding skipped bytes before the byte that is returned.
            while (singlewireCount > 0)
            {
                connection.readByte();
                singlewireCount--;
            }
            var bt = connection.readByte();
            // In emulation mode each received byte is sent straight back on the wrapped
            // connection. This bypasses writeBytes, so the byte is neither counted in BytesSend
            // nor added to the skip count.
            if (SingleWireEmulation)
            {
                connection.writeBytes(new byte[] { bt });
            }
            BytesReceived++;
            return bt;
        }

        private void readBytes(byte[] data, int length)
        {
            try
            {
                for (int i = 0; i < length; i++)
                {
                    data[i] = readByte();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads exactly length bytes through readByte, growing the array only as bytes arrive. For
        /// length 10000 the array starts at 4096, doubles to 8192, then is capped at 10000, so a
        /// large length field does not allocate the full size up front.
        /// </summary>
        private byte[] readData(int length)
        {
            const int initialCapacity = 4096;
            byte[] data = new byte[Math.Min(length, initialCapacity)];
            int count = 0;
            while (count < length)
            {
                if (count == data.Length)
                {
                    Array.Resize(ref data, (int)Math.Min((long)data.Length * 2, length));
                }
                data[count++] = readByte();
            }
            return data;
        }

        /// <summary>
        /// Clears the wrapped connection, the pending skip count and both statistics counters; the
        /// mode setters call this as well.
        /// </summary>
        public void reset()
        {
            connection.reset();
            singlewireCount = 0;
            BytesReceived = 0;
            BytesSend = 0;
        }

        public void close()
        {
            connection.close();
        }

        public IConnection Connection { get { return connection; } }
        public bool ProtocolV2 { get; set; }

        public int ReadTimeout { get { return connection.ReadTimeout; } set { connection.ReadTimeout = value; } }

        public int WriteTimeout { get { return connection.WriteTimeout; } set { connection.WriteTimeout = value; } }

        public Dictionary<string, string> Info { get { return connection.Info; } }

        /// <summary>
        /// Stored by every sendMessage call, even one that fails, so readMessage can resend that
        /// same request when a reply cannot be read.
        /// </summary>
        private byte lastSendMessageID;
        private byte[] lastSendMessageData;

        /// <summary>
        /// Sends and then reads the reply while holding the connection lock, so another thread
        /// using the same lock cannot slip a frame in between. The send result is ignored; a read
        /// that still fails after one resend yields null.
        /// </summary>
        public Message sendMessageAndReceive(byte messageID, byte[] data = null, bool retry = true)
        {
            Message ret = null;
            lock (connection)
            {
                this.sendMessage(messageID, data);
                ret = readMessage(retry);
            }
            return ret;
        }

        /// <summary>
        /// Frame layout is: sync byte, message ID, payload length in little-endian order (2 bytes
        /// for V1, 4 for V2), zero padding, and a final checksum byte, followed by the payload.
        /// Returns false instead of throwing when the payload is too big or a write fails.
        /// </summary>
        public bool sendMessage(byte messageID, byte[] data = null)
        {
            bool ret = true;
            lock (connection)
            {
                this.lastSendMessageID = messageID;
                this.lastSendMessageData = data;
                try
                {
                    int dataSize = data != null ? data.Length : 0;
                    byte[] header = new byte[ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1]; //   BB IDHD DD DD D C
                    // The exception thrown here is caught below, so an oversized payload makes the
                    // method return false without writing anything.
                    if (dataSize > (ProtocolV2 ? Message.DATA_MAXSIZE_V2 : Message.DATA_MAXSIZE_V1))
                    {
                        throw new Exception(string.Format("Data size to big, extends {0}: {1}kb", ProtocolV2 ? "2gb" : "64kb", dataSize / 1024));
                    }
                    else
                    {
                        header[0] = ProtocolV2 ? Message.HEADERSYNC_V2 : Message.HEADERSYNC_V1;
                        header[1] = messageID;
                        if (ProtocolV2)
                        {
                            // Example: a 300-byte payload (0x012C) gives the length bytes 0x2C,
                            // 0x01, 0x00, 0x00.
                            header[2] = (byte)((dataSize & 0x000000FF) >> 0);
                            header[3] = (byte)((dataSize & 0x0000FF00) >> 8);
                            header[4] = (byte)((dataSize & 0x00FF0000) >> 16);
                            header[5] = (byte)((dataSize & 0xFF000000) >> 24);
                            header[6] = 0;
                        }
                        else
                        {
                            header[2] = (byte)((dataSize & 0x000000FF) >> 0);
                            header[3] = (byte)((dataSize & 0x0000FF00) >> 8);
                            header[4] = 0;
                        }


                        // The CRC covers the header while its last byte is still zero, then the
                        // payload. The receiver zeroes that byte before recomputing, so both sides
                        // hash the same bytes.
                        IButtonCRC crc = new IButtonCRC();
                        crc.update(header);
                        if (data != null)
                        {
                            crc.update(data);
                        }
                        header[header.Length - 1] = crc.CRC;

                        // Header and payload both pass through writeBytes, so both are counted for
                        // SingleWire skipping.
                        writeBytes(header);
                        if (data != null)
                        {
                            writeBytes(data);
                        }
                    }
                }
                catch (Exception e)
                {
                    ret = false;
                }
            }
            return ret;
        }

        public Message readMessage(bool retry = true)
        {
            Message ret = null;
            lock (connection)
            {
                try
                {
                    // Discards bytes until the sync byte appears, pausing 10 ms after each
                    // non-matching byte. The loop ends only on the sync byte or when readByte
                    // throws, which the catch below handles.
                    while (readByte() != (ProtocolV2 ? Message.HEADERSYNC_V2 : Message.HEADERSYNC_V1))
                    {
                        System.Threading.Thread.Sleep(10);
                    }

                    byte[] message = new byte[ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1];
                    message[0] = ProtocolV2 ? Message.HEADERSYNC_V2 : Message.HEADERSYNC_V1;

                    for (int i = 1; i < message.Length; i++)
                    {
                        message[i] = readByte();
                    }
                    ret = new Message();
                    ret.MessageID = message[1];
                    int nDataSize = 0;
                    if (ProtocolV2)
                    {
                        // Little-endian decode mirroring sendMessage: the bytes 0x2C, 0x01 give
                        // 300.
                        nDataSize = message[5] << 24 | message[4] << 16 | message[3] << 8 | message[2];
                    }
                    else
                    {
                        nDataSize = message[3] << 8 | message[2];
                    }
                    // The checksum byte is taken out and replaced by zero, so the recomputed CRC
                    // matches what the sender hashed.
                    byte checksum = message[message.Length - 1];
                    message[message.Length - 1] = 0;
                    // A zero-length frame reads no payload and leaves Data unassigned, so the CRC
                    // then covers the header alone.
                    if (nDataSize > 0)
                        ret.Data = readData(nDataSize);
                    IButtonCRC crc = new IButtonCRC();
                    crc.update(message);
                    if (ret.Data != null)
                        crc.update(ret.Data);
                    if (crc.CRC != checksum)
                    {
                        throw new Exception("Error reading message: crc failed!");
                    }
                }
                catch (Exception)
                {
                    // Any failure in sync, header, payload or CRC resends the last stored request
                    // and reads again with retry off. There is therefore at most one retry, and a
                    // second failure returns null.
                    if (retry)
                    {
                        this.sendMessage(this.lastSendMessageID, this.lastSendMessageData);
                        return readMessage(false);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Holds the partial frame for parseMessage across calls. It is separate from readMessage
        /// and is not guarded by the connection lock.
        /// </summary>
        List<byte> inputBuffer = new List<byte>();
        /// <summary>
        /// Bytes before a sync byte are dropped, and once header and payload are collected the
        /// frame is checked and the buffer cleared. Returns the Message on the call that completes
        /// a valid frame and null on every other call. A frame whose CRC does not match is
        /// discarded and also gives null.
        /// </summary>
        public Message parseMessage(byte data)
        {
            Message ret = null;

            if (inputBuffer.Count == 0)
            {
                if (data == (ProtocolV2 ? Message.HEADERSYNC_V2 : Message.HEADERSYNC_V1))
                {
                    inputBuffer.Add(data);
                }
            }
            else
            {
                inputBuffer.Add(data);
                if (inputBuffer.Count >= (ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1))
                {
                    int ndatalength = 0;
                    if (ProtocolV2)
                    {
                        // Same little-endian length as readMessage, built through a hex string: V1
                        // bytes 0x2C, 0x01 give "012C", which is 300.
                        ndatalength = (int)Convert.ToUInt32(inputBuffer[5].ToString("X2") + inputBuffer[4].ToString("X2") + inputBuffer[3].ToString("X2") + inputBuffer[2].ToString("X2"), 16);
                    }
                    else
                    {
                        ndatalength = Convert.ToUInt16(inputBuffer[3].ToString("X2") + inputBuffer[2].ToString("X2"), 16);
                    }

                    // Each call adds one byte, so this first holds when the buffer is exactly
                    // header plus payload long, and the Skip below then yields exactly the
                    // payload.
                    if (inputBuffer.Count >= (ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1) + ndatalength)
                    {
                        byte crc = inputBuffer[(ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1) - 1];
                        // The checksum slot is zeroed before hashing, matching how sendMessage
                        // computed the CRC.
                        inputBuffer[(ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1) - 1] = 0;

                        IButtonCRC icrc = new IButtonCRC();
                        icrc.update(inputBuffer.Take(ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1).ToArray());
                        byte[] messageData = null;
                        if (ndatalength > 0)
                        {
                            messageData = inputBuffer.Skip(ProtocolV2 ? Message.HEADERSIZE_V2 : Message.HEADERSIZE_V1).ToArray();
                            icrc.update(messageData);
                        }

                        if (icrc.CRC == crc)
                        {
                            ret = new Message();
                            ret.MessageID = inputBuffer[1];
                            ret.Data = messageData;
                        }

                        inputBuffer.Clear();
                    }
                }
            }

            return ret;
        }
    }
}
