using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using BrameLix.connection.provider;

namespace Fernwartung.Tests
{
    /// <summary>A byte link in memory: what is written can be read back, as on a single wire.</summary>
    public class MemoryConnection : IConnection
    {
        public BlockingCollection<byte> Input { get; } = new BlockingCollection<byte>();
        public int ReadTimeout { get; set; } = 1000;
        public int WriteTimeout { get; set; }
        public Dictionary<string, string> Info { get; } = new Dictionary<string, string>();

        public void writeBytes(byte[] buffer) { foreach (var b in buffer) Input.Add(b); }
        public bool available() { return Input.Count > 0; }
        public byte readByte()
        {
            if (!Input.TryTake(out byte b, ReadTimeout)) throw new TimeoutException();
            return b;
        }
        public void reset() { while (Input.TryTake(out _)) { } }
        public void close() { }
    }
}
