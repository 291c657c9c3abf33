/*
 * Holds named boolean defaults for a data attribute. getDefault looks up a name, using "default"
 * when none is given, and returns null if it is absent.
 */
using System.Collections.Generic;

namespace BrameLix.data
{
    public class DataInfoBoolAttribute : DataInfoAttribute
    {
        public bool? getDefault(string name = null)
        {
            if (name == null)
                name = "default";
            if (!Defaults.ContainsKey(name))
                return null;
            return Defaults[name];
        }
        public Dictionary<string, bool> Defaults { get; internal set; } = new Dictionary<string, bool>();
    }
}
