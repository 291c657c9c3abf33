/*
 * Defines typed get and set access to named attributes, plus events for value changes and for set,
 * commit or rollback. Long and bool getters are nullable, so implementations may return null
 * instead of a value.
 */
using System;
using System.Collections.Generic;

namespace BrameLix.data
{
    public enum MessageDataEventType
    {
        DATA_SET,
        COMMITED,
        ROLLBACK
    }

    /// <summary>
    /// Value kinds that a change event can carry.
    /// </summary>
    public enum MessageDataChangedType
    {
        LONG,
        STRING,
        BOOL,
    }

    public interface IDataAccess
    {
        bool setAttribute(string attribute, long value);
        long? getAttributeLong(string attribute);
        bool setAttribute(string attribute, string value);
        string getAttributeString(string attribute);
        bool setAttribute(string attribute, bool value);
        bool? getAttributeBool(string attribute);

        // values
        Dictionary<string, object> AttributeValues { get; set; }

        //event
        event EventHandler<DataChangedEventArgs> DataChanged;
        event EventHandler<DataEventArgs> DataEvent;

    }
}
