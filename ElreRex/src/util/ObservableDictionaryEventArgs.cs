/*
 * Describes one change to an ObservableDictionary: its kind, its key, the new value and, for
 * CHANGED and REMOVED, the previous value. The setters are internal, so only this assembly fills
 * them, and values not set stay at their defaults, such as OldValue for ADDED.
 */
using System;

namespace ElreRex.util
{
    public enum ObservableDictionaryEventType { ADDED, REMOVED, CHANGED };

    public class ObservableDictionaryEventArgs<TKey, TValue>: EventArgs
    {
        public ObservableDictionaryEventArgs()
        {
        }

        public ObservableDictionaryEventArgs(ObservableDictionaryEventType eventType, TKey key, TValue value, TValue oldValue)
        {
            EventType = eventType;
            Key = key;
            Value = value;
            OldValue = oldValue;
        }

        public ObservableDictionaryEventArgs(ObservableDictionaryEventType eventType, TKey key, TValue value)
        {
            EventType = eventType;
            Key = key;
            Value = value;
        }

        public ObservableDictionaryEventType EventType { get; internal set; }
        public TKey Key { get; internal set; }
        public TValue Value { get; internal set; }
        public TValue OldValue { get; internal set; }
    }
}
