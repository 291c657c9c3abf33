/*
 * Supplies the type tables and the event and reflection-info classes used by the message fields.
 * DataType maps a type name to its byte size and value limits. The event argument classes carry
 * what changed to DataEvent and DataChanged subscribers, and the DataInfo classes describe each
 * attribute's name, type, default sets and constraint. Their setters are internal, so only this
 * assembly fills them.
 */
using System;
using System.Collections.Generic;

namespace BrameLix.data
{
    public class DataType
    {
        /// <summary>
        /// Only this method knows bool; getMinValue and getMaxValue throw for it, and all three
        /// throw for any other name not listed here.
        /// </summary>
        public static int getDataSize(string dataType)
        {
            if (dataType == "bool")
            {
                return 1;
            }
            if (dataType == "uint8")
            {
                return 1;
            }
            if (dataType == "int8")
            {
                return 1;
            }
            if (dataType == "uint16")
            {
                return 2;
            }
            if (dataType == "int16")
            {
                return 2;
            }
            if (dataType == "uint32")
            {
                return 4;
            }
            if (dataType == "int32")
            {
                return 4;
            }
            throw new ArgumentException("Unknown data type: " + dataType);
        }
        /// <summary>
        /// Returns the lowest value each width can hold, e.g. -128 for int8 and 0 for every
        /// unsigned type.
        /// </summary>
        public static long getMinValue(string dataType)
        {
            if (dataType == "uint8")
            {
                return 0;
            }
            if (dataType == "int8")
            {
                return -128;
            }
            if (dataType == "uint16")
            {
                return 0;
            }
            if (dataType == "int16")
            {
                return -32768;
            }
            if (dataType == "uint32")
            {
                return 0;
            }
            if (dataType == "int32")
            {
                return -2147483648;
            }
            throw new ArgumentException("Unknown data type: " + dataType);
        }

        /// <summary>
        /// Limits come back as long because the uint32 maximum of 4294967295 does not fit in an
        /// int.
        /// </summary>
        public static long getMaxValue(string dataType)
        {
            if (dataType == "uint8")
            {
                return 255;
            }
            if (dataType == "int8")
            {
                return 127;
            }
            if (dataType == "uint16")
            {
                return 65535;
            }
            if (dataType == "int16")
            {
                return 32767;
            }
            if (dataType == "uint32")
            {
                return 4294967295;
            }
            if (dataType == "int32")
            {
                return 2147483647;
            }
            throw new ArgumentException("Unknown data type: " + dataType);
        }

    }

    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(MessageDataEventType type)
        {
            Type = type;
        }

        public MessageDataEventType Type
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// ChangedValue always holds the boxed value, and only the typed property that matches
    /// ChangedType is filled; the others keep their default values.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        public string ChangedKey
        {
            get;
            internal set;
        }
        public MessageDataChangedType ChangedType
        {
            get;
            internal set;
        }
        public object ChangedValue
        {
            get;
            internal set;
        }
        public long ChangedValueLong
        {
            get;
            internal set;
        }
        public string ChangedValueString
        {
            get;
            internal set;
        }
        public bool ChangedValueBool
        {
            get;
            internal set;
        }
    }


    public class DataInfoAttribute
    {
        public string Name
        {
            get;
            internal set;
        }
        public string Type
        {
            get;
            internal set;
        }
    }
    public class DataInfoNumberAttribute : DataInfoAttribute
    {
        public Dictionary<string, long> Defaults
        {
            get;
            internal set;
        } = new Dictionary<string, long>();
        public DataInfoConstraint Constraint
        {
            get;
            internal set;
        }
        /// <summary>
        /// A null name means default, and an unknown set returns null rather than throwing.
        /// </summary>
        public long? getDefault(string name = null)
        {
            if (name == null)
            {
                name = "default";
            }
            if (!Defaults.ContainsKey(name))
            {
                return null;
            }
            return Defaults[name];
        }
    }
    /// <summary>
    /// Empty base; the number field assigns either a values-list or a range subclass to Constraint,
    /// and readers tell them apart by runtime type.
    /// </summary>
    public class DataInfoConstraint
    {
    }

    /// <summary>
    /// Describes attributes by name and exposes named sets of default values; each defaultName
    /// argument selects a set and is null when omitted.
    /// </summary>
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
