using System.Collections.Generic;

namespace ValleFen.Infrastructure
{
    /// <summary>
    /// Cache of values by key; a missing key reads as null. Callers lock it themselves.
    /// </summary>
    public class CacheCollection<TKey, TValue>
        where TValue : class
    {
        private readonly Dictionary<TKey, TValue> _values;

        public CacheCollection(int capacity)
        {
            _values = new Dictionary<TKey, TValue>(capacity);
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                _values.TryGetValue(key, out value);
                return value;
            }
            set { _values[key] = value; }
        }
    }
}
