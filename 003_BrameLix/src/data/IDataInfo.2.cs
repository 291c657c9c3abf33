/*
 * Describes attributes by name and exposes named sets of default values; each defaultName argument
 * selects a set and is null when omitted.
 */
using System.Collections.Generic;

namespace BrameLix.data
{
    public interface IDataInfo
    {
        Dictionary<string, DataInfoAttribute> Attributes { get; }
        DataInfoAttribute getAttributeInfo(string name);
        List<string> DefaultNames { get; }
        bool hasDefault(string name);
        object getDefaultValue(string attributeName, string defaultName = null);
        Dictionary<string, object> getDefaultValues(string defaultName = null);
        void setDefaultValues(Dictionary<string, object> values, string defaultName = null, string attributePrefix = "");
    }
}
