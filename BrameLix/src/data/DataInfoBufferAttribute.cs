/*
 * Adds a Size and named byte-array defaults to a data attribute. getDefault reads the "default"
 * entry when no name is given and returns null for a missing key.
 */
using System.Collections.Generic;

namespace BrameLix.data
{
    public class DataInfoBufferAttribute : DataInfoAttribute
    {
        public long Size { get; internal set; }

        public byte[] getDefault(string name = null)
        {
            if (name == null)
                name = "default";
            if (!Defaults.ContainsKey(name))
                return null;
            return Defaults[name];
        }
        public Dictionary<string, byte[]> Defaults { get; internal set; } = new Dictionary<string, byte[]>();
    }
}
