/*
 * Defines the byte-level link shared by serial and network connections: timeouts, buffer writes,
 * single-byte reads, reset and close.
 */
using System.Collections.Generic;

namespace BrameLix.connection.provider
{
    public interface IConnection
    {
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        void writeBytes(byte[] buffer);
        bool available();
        byte readByte();
        void reset();
        void close();
        Dictionary<string, string> Info { get; }

    }
}
