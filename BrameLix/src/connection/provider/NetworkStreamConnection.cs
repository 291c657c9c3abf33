/*
 * Adapts an open NetworkStream to the IConnection byte-link contract, forwarding timeouts, writes,
 * single-byte reads and close to the stream. A null stream is rejected in the constructor, so the
 * members use it without checks. Info holds only the device type, and callers get the same mutable
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace BrameLix.connection.provider
{
    public class NetworkStreamConnection : IConnection
    {
        private NetworkStream stream;

        public NetworkStreamConnection(NetworkStream stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
            Info = new Dictionary<string, string>();
            Info["DEVICE_TYPE"] = "NETWORK_STREAM";
        }

        public int ReadTimeout { get { return stream.ReadTimeout; } set { stream.ReadTimeout = value; } }
        public int WriteTimeout { get { return stream.WriteTimeout; } set { stream.WriteTimeout = value; } }

        public void writeBytes(byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        public bool available()
        {
            return stream.CanRead && stream.DataAvailable;  // CanRead && DataAvailable
        }

        public byte readByte()
        {
            int data = stream.ReadByte();
            // A -1 from the stream means it has ended, so it is raised as an EndOfStreamException
            // instead of being returned.
            if (data == -1)
                throw new EndOfStreamException("No more data available in the stream.");
            return (byte)data;
        }

        public void reset()
        {
            // The loop drops only input already available, and bytes that arrive after
            // DataAvailable turns false are kept.
            stream.Flush();
            // Clear the read buffer manually by reading available bytes
            while (available())
            {
                readByte();  // Discard the data
            }
        }

        public void close()
        {
            stream.Close();
        }

        public Dictionary<string, string> Info { get; private set; }
    }
}
