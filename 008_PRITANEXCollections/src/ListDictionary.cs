using System;
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    /// <summary>
    /// Dictionary that keeps a list of values per key.
    /// </summary>
    public interface IListDictionary<K, V> : IDictionary<K, List<V>>
    {
        void Add(K key, V value);
    }

    public class ListDictionary<K, V> : Dictionary<K, List<V>>, IListDictionary<K, V>
    {
        public ListDictionary() { }

        public ListDictionary(IEqualityComparer<K> comparer) : base(comparer) { }

        /// <summary>
        /// Appends the value to the key's list, creating the list for a new key.
        /// </summary>
        public void Add(K key, V value)
        {
            List<V> list;
            if (!TryGetValue(key, out list))
                Add(key, list = new List<V>());
            list.Add(value);
        }

        /// <summary>
        /// The key's list; a missing key gives an empty list (not stored), as the callers index it directly.
        /// </summary>
        public new List<V> this[K key]
        {
            get
            {
                List<V> list;
                return TryGetValue(key, out list) ? list : new List<V>();
            }
            set { base[key] = value; }
        }

        /// <summary>
        /// The key's list, or null for a missing key.
        /// </summary>
        /// <summary>
        /// Puts the keys in the order of the comparison; enumeration then follows that order.
        /// </summary>
        public void Sort(Comparison<KeyValuePair<K, List<V>>> comparison)
        {
            var entries = new List<KeyValuePair<K, List<V>>>(this);
            entries.Sort(comparison);
            Clear();
            foreach (var entry in entries)
                Add(entry.Key, entry.Value);
        }

        /// <summary>
        /// True when the key holds at least one value.
        /// </summary>
        public bool HasItems(K key)
        {
            List<V> list;
            return TryGetValue(key, out list) && list.Count > 0;
        }

        public List<V> TryGetValue2(K key)
        {
            List<V> list;
            TryGetValue(key, out list);
            return list;
        }
    }

    /// <summary>
    /// Dictionary that keeps a set of values per key.
    /// </summary>
    public class HashSetDictionary<K, V> : Dictionary<K, HashSet<V>>
    {
        public HashSetDictionary() { }

        public HashSetDictionary(IEqualityComparer<K> comparer) : base(comparer) { }

        /// <summary>
        /// False when the value was already in the key's set.
        /// </summary>
        public bool Add(K key, V value)
        {
            HashSet<V> set;
            if (!TryGetValue(key, out set))
                Add(key, set = new HashSet<V>());
            return set.Add(value);
        }

        /// <summary>
        /// Removes the value from the key's set and drops the key when its set becomes empty.
        /// </summary>
        public bool RemoveValue(K key, V value)
        {
            HashSet<V> set;
            if (!TryGetValue(key, out set) || !set.Remove(value))
                return false;
            if (set.Count == 0)
                Remove(key);
            return true;
        }
    }

    public static class KeyValuePair
    {
        /// <summary>
        /// Lets the key and value types be inferred.
        /// </summary>
        public static KeyValuePair<K, V> New<K, V>(K key, V value)
        {
            return new KeyValuePair<K, V>(key, value);
        }
    }
}
