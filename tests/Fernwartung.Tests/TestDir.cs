using System;
using System.IO;

namespace Fernwartung.Tests
{
    /// <summary>A fresh folder under the system temp path, deleted on Dispose.</summary>
    public sealed class TestDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fw_" + Guid.NewGuid().ToString("N"));

        public TestDir() { Directory.CreateDirectory(Path); }

        public string File(string name) { return System.IO.Path.Combine(Path, name); }

        public void Dispose() { try { Directory.Delete(Path, true); } catch { } }
    }
}
