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
            var current = ReflectionHelper.getAttributeLong(this.Data, attribute);
            // A null read means the attribute could not be read as a long, so no write is
            // attempted.
            if (current == null) return false;
            // The write is skipped when the value is unchanged: current 5 and new 5 returns true
            // without calling setAttribute.
            if (current.Value == value) return true;
            var result = ReflectionHelper.setAttribute(this.Data, attribute, value);
            // True only when the helper reports OK with a member of the right type written.
            return fireChange(result, attribute, MessageDataChangedType.LONG, value);
        }

        public long? getAttributeLong(string attribute)
        {
            return ReflectionHelper.getAttributeLong(this.Data, attribute);
        }

        public bool setAttribute(string attribute, bool value)
        {
            var current = ReflectionHelper.getAttributeBool(this.Data, attribute);
            if (current == null) return false;
            if (current.Value == value) return true;
            var result = ReflectionHelper.setAttribute(this.Data, attribute, value);
            return fireChange(result, attribute, MessageDataChangedType.BOOL, value);
        }

        public bool? getAttributeBool(string attribute)
        {
            return ReflectionHelper.getAttributeBool(this.Data, attribute);
        }

        public bool setAttribute(string attribute, string value)
        {
            var current = ReflectionHelper.getAttributeString(this.Data, attribute);
            if (current == null) return false;
            // Strings compare by content with ==, so an equal string skips the write.
            if (current == value) return true;
            var result = ReflectionHelper.setAttribute(this.Data, attribute, value);
            return fireChange(result, attribute, MessageDataChangedType.STRING, value);
        }

        public string getAttributeString(string attribute)
        {
            return ReflectionHelper.getAttributeString(this.Data, attribute);
        }

        /// <summary>
        /// Raises DataChanged for a write that succeeded and returns whether it did.
        /// </summary>
        private bool fireChange(ReflectionResult result, string attribute, MessageDataChangedType type, object value)
        {
            if (result.Success && DataChanged != null)
            {
                var ea = new DataChangedEventArgs();
                ea.ChangedKey = attribute;
                ea.ChangedType = type;
                ea.ChangedValue = value;
                if (type == MessageDataChangedType.LONG) ea.ChangedValueLong = (long)value;
                if (type == MessageDataChangedType.BOOL) ea.ChangedValueBool = (bool)value;
                if (type == MessageDataChangedType.STRING) ea.ChangedValueString = (string)value;
                DataChanged(this, ea);
            }
            return result.Success;
        }

        /// <summary>
        /// The getter reads the object's values keyed by their dotted names. The setter writes each
        /// entry through the typed setAttribute, which raises DataChanged for each real change;
        /// DataEvent DATA_SET follows the bulk write. A value of another type or an unknown name
        /// throws.
        /// </summary>
        public Dictionary<string, object> AttributeValues
        {
            get => ReflectionHelper.analyse(Data);
            set
            {
                foreach (var item in value)
                {
                    bool ok;
                    if (item.Value is bool) ok = setAttribute(item.Key, (bool)item.Value);
                    else if (item.Value is string || item.Value == null) ok = setAttribute(item.Key, (string)item.Value);
                    else ok = setAttribute(item.Key, Convert.ToInt64(item.Value));
                    if (!ok)
                        throw new Exception("Attribute " + item.Key + " could not be set");
                }
                DataEvent?.Invoke(this, new DataEventArgs(MessageDataEventType.DATA_SET));
            }
        }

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

        /// <summary>
        /// Writes a default set, not current values: prefix plus key names the attribute, an
        /// unknown name throws, and a value is unboxed to the attribute's exact type. The set's
        /// name, default when null, joins DefaultNames.
        /// </summary>
        public void setDefaultValues(Dictionary<string, object> values, string defaultName = null, string attributePrefix = "")
        {
            if (defaultName == null)
                defaultName = "default";
            foreach (var item in values)
            {
                var att = this.getAttributeInfo(attributePrefix + item.Key);
                if (att == null)
                    throw new Exception("Unknown attribute " + attributePrefix + item.Key);
                if (att is DataInfoBoolAttribute)
                    ((DataInfoBoolAttribute)att).Defaults[defaultName] = (bool)item.Value;
                else if (att is DataInfoNumberAttribute)
                    ((DataInfoNumberAttribute)att).Defaults[defaultName] = (long)item.Value;
                else if (att is DataInfoStringAttribute)
                    ((DataInfoStringAttribute)att).Defaults[defaultName] = (string)item.Value;
                else
                    throw new Exception("Type mismatch");
            }
            if (!this.DefaultNames.Contains(defaultName))
                this.DefaultNames.Add(defaultName);
        }

        public event EventHandler<DataChangedEventArgs> DataChanged;
        public event EventHandler<DataEventArgs> DataEvent;
    }
}
