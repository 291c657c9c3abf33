/*
 * Adapts a caller-supplied SerialPort to the IConnection byte-link contract, and every member
 * forwards to that port. Info labels the link as serial and names it by the optional name
 * argument, falling back to the port's own name.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace BrameLix.connection.provider
{
    public class SerialConnection : IConnection
    {
        private SerialPort port;
        /// <summary>
        /// The same dictionary is returned by Info, so entries added here or by callers are seen by
        /// every reader.
        /// </summary>
        protected Dictionary<string, string> deviceinfo = new Dictionary<string, string>();

        public SerialConnection(SerialPort serialPort, string name = null)
        {
            port = serialPort;
            // An empty name counts the same as null, so "" also falls back to PortName.
            if (string.IsNullOrEmpty(name))
                name = serialPort.PortName;

            deviceinfo.Add("DEVICE_TYPE", "SERIAL");
            deviceinfo.Add("DEVICE_PORT", name);
        }

        /// <summary>
        /// The timeouts read as 0 and ignore writes when no port is held, while the other members
        /// use the port unguarded.
        /// </summary>
        public int ReadTimeout { get { return port == null ? 0 : port.ReadTimeout; } set { if (port != null) port.ReadTimeout = value; } }
        public int WriteTimeout { get { return port == null ? 0 : port.WriteTimeout; } set { if (port != null) port.WriteTimeout = value; } }


        public void writeBytes(byte[] buffer)
        {
            port.Write(buffer, 0, buffer.Length);
        }

        public bool available()
        {
            return port.BytesToRead > 0;
        }

        public byte readByte()
        {
            int data = port.ReadByte();
            // A -1 result becomes a generic Exception, so callers never receive -1 as a byte.
            if (data == -1)
                throw new Exception("Error receiving data");
            else
                return (byte)data;
        }

        public void reset()
        {
            port.DiscardOutBuffer();
            port.DiscardInBuffer();
        }

        public void close()
        {
            port.Close();
        }

        public SerialPort SerialPort { get { return port; } }
        public Dictionary<string, string> Info { get { return deviceinfo; } }
    }
}
