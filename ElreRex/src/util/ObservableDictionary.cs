/*
 * A Dictionary that raises Changed after Add, Remove or an indexer assignment has changed its
 * contents, so handlers already see the new state. These members hide the base members rather than
 * override them. Calls made through a Dictionary or IDictionary reference, and members such as
 * Clear, change the contents without any event.
 */
using System;
using System.Collections.Generic;

namespace ElreRex.util
{
    public class ObservableDictionary<TKey, TValue>: Dictionary<TKey, TValue>
    {
        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before any event is raised.
            base.Add(key, value);
            Changed?.Invoke(this, new ObservableDictionaryEventArgs<TKey, TValue>(ObservableDictionaryEventType.ADDED, key, value));
        }

        public Boolean Remove(TKey key)
        {
            TValue value;
            // A missing key returns false with no event. A removal carries the old value in
            // OldValue and leaves Value at its default.
            if (base.TryGetValue(key, out value))
            {
                base.Remove(key);
                if (Changed != null)
                {
                    var dictArgs = new ObservableDictionaryEventArgs<TKey, TValue>();
                    dictArgs.EventType = ObservableDictionaryEventType.REMOVED;
                    dictArgs.Key = key;
                    dictArgs.OldValue = value;
                    Changed(this, dictArgs);
                }
                return true;
            }
            return false;
        }

        public TValue this[TKey key]
        {
            set
            {
                TValue oldValue;
                // Setting key a to 1 on an empty dictionary raises ADDED; setting it again to 2
                // raises CHANGED with Value 2 and OldValue 1.
                Boolean found = TryGetValue(key, out oldValue);
                base[key] = value;
                if (found)
                {
                    Changed?.Invoke(this, new ObservableDictionaryEventArgs<TKey, TValue>(ObservableDictionaryEventType.CHANGED, key, value, oldValue));
                }
                else
                {
                    Changed?.Invoke(this, new ObservableDictionaryEventArgs<TKey, TValue>(ObservableDictionaryEventType.ADDED, key, value));
                }
            }
            get
            {
                return base[key];
            }
        }

        public event EventHandler<ObservableDictionaryEventArgs<TKey, TValue>> Changed;
    }
}
