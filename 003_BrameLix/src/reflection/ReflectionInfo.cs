/*
 * Wraps an arbitrary object and reads or writes its settings by attribute name through
 * ReflectionHelper, and also exposes per-attribute metadata and named default values. Each setter
 * first reads the current value with the matching typed getter. If that read returns null, the
 * call returns false and nothing is written. If the value is already equal, it returns true
 * without writing. The metadata lookups depend on Attributes and DefaultNames, which only code in
 * this assembly can assign, so both must be filled before getAttributeInfo, hasDefault or the
 * default getters run.
 */
using BrameLix.data;
using System;
using System.Collections.Generic;

namespace BrameLix.reflection
{
    public class ReflectionInfo : IDataAccess, IDataInfo, IDataAccessInfo
    {
        public ReflectionInfo(object data)
        {
            this.Data = data;
        }

        public bool setAttribute(string attribute, long value)
        {
            var res1 = ReflectionHelper.getAttributeLong(this.Data, attribute);
            // A null read means the attribute could not be read as a long, so no write is
            // attempted.
            if (res1 == null) return false;
            // The write is skipped when the value is unchanged: current 5 and new 5 returns true
            // without calling setAttribute.
            if (res1.Value == value) return true;
            var res2 = ReflectionHelper.setAttribute(this.Data, attribute, value);
            // True only when the helper reports the SUCCESS result code.
            return res2.Success;
        }

        public long? getAttributeLong(string attribute)
        {
            return ReflectionHelper.getAttributeLong(this.Data, attribute);
        }

        public bool setAttribute(string attribute, bool value)
        {
            var res1 = ReflectionHelper.getAttributeBool(this.Data, attribute);
            if (res1 == null) return false;
            if (res1.Value == value) return true;
            var res2 = ReflectionHelper.setAttribute(this.Data, attribute, value);
            return res2.Success;
        }

        public bool? getAttributeBool(string attribute)
        {
            return ReflectionHelper.getAttributeBool(this.Data, attribute);
        }

        public bool setAttribute(string attribute, string value)
        {
            var res1 = ReflectionHelper.getAttributeString(this.Data, attribute);
            if (res1 == null) return false;
            // Strings compare by content with ==, so an equal string skips the write.
            if (res1 == value) return true;
            var res2 = ReflectionHelper.setAttribute(this.Data, attribute, value);
            return res2.Success;
        }

        public string getAttributeString(string attribute)
        {
            return ReflectionHelper.getAttributeString(this.Data, attribute);
        }

        public Dictionary<string, object> AttributeValues { get => new Dictionary<string, object>(); set { } }

        public object Data { get; private set; }

        public string ClassName { get; internal set; }

        public Dictionary<string, DataInfoAttribute> Attributes { get; internal set; }

        public DataInfoAttribute getAttributeInfo(string name)
        {
            // An unknown name gives null here rather than an exception; Attributes must already be
            // assigned or this throws NullReferenceException.
            if (this.Attributes.ContainsKey(name))
                return this.Attributes[name];
            return null;
        }

        public List<string> DefaultNames { get; internal set; }

        public bool hasDefault(string name)
        {
            // A null name checks for the entry named "default", the same fallback the default
            // getters use.
            if (name == null)
                return this.DefaultNames.Contains("default");
            return this.DefaultNames.Contains(name);
        }

        public object getDefaultValue(string attributeName, string defaultName = null)
        {
            var att = this.getAttributeInfo(attributeName);
            // Unlike getAttributeInfo, an unknown attribute name throws here.
            if (att == null)
                throw new Exception("Attribute " + attributeName + " not found!");
            if (defaultName == null)
                defaultName = "default";
            // Only bool, number and string attribute kinds are handled; any other kind ends in the
            // exception below.
            if (att is DataInfoBoolAttribute)
            {
                return ((DataInfoBoolAttribute)att).getDefault(defaultName);
            }
            else if (att is DataInfoNumberAttribute)
            {
                return ((DataInfoNumberAttribute)att).getDefault(defaultName);
            }
            else if (att is DataInfoStringAttribute)
            {
                return ((DataInfoStringAttribute)att).getDefault(defaultName);
            }
            else
            {
                throw new Exception("Unknown attribute type: " + attributeName + " not found!");
            }
        }

        public Dictionary<string, object> getDefaultValues(string defaultName = null)
        {
            var defaults = new Dictionary<string, object>();
            if (defaultName == null)
                defaultName = "default";
            // Attributes of any other kind are left out of the result rather than throwing, and
            // each entry is keyed by the attribute's Name.
            foreach (var attribute in this.Attributes.Values)
            {
                if (attribute is DataInfoBoolAttribute)
                {
                    defaults.Add(attribute.Name, ((DataInfoBoolAttribute)attribute).getDefault(defaultName));
                }
                if (attribute is DataInfoNumberAttribute)
                {
                    defaults.Add(attribute.Name, ((DataInfoNumberAttribute)attribute).getDefault(defaultName));
                }
                if (attribute is DataInfoStringAttribute)
                {
                    defaults.Add(attribute.Name, ((DataInfoStringAttribute)attribute).getDefault(defaultName));
                }
            }
            return defaults;
        }

        public event EventHandler<DataChangedEventArgs> DataChanged;
        public event EventHandler<DataEventArgs> DataEvent;
    }
}
