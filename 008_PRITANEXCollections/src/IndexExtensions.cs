/*
 * Extension methods that turn a sequence into a ListDictionary, which holds several values per
 * key, or into a plain Dictionary. Every Index and ToListDictionary overload ends in the
 * four-argument Index, which calls the key and value selectors once per item. IndexKeySet files
 * each item under several keys, and IndexDistinct overwrites earlier values.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    /// <summary>
    /// Builds lookups from sequences. A null source gives null. Index keeps every item per key in
    /// source order; IndexDistinct keeps one value per key, the last one wins.
    /// </summary>
    public static class IndexExtensions
    {
        public static ListDictionary<K, T> Index<K, T>(this IEnumerable<T> items, Func<T, K> key)
        {
            return Index(items, key, v => v, null);
        }

        public static ListDictionary<K, T> Index<K, T>(this IEnumerable<T> items, Func<T, K> key, IEqualityComparer<K> comparer)
        {
            return Index(items, key, v => v, comparer);
        }

        public static ListDictionary<K, V> Index<K, V, T>(this IEnumerable<T> items, Func<T, K> key, Func<T, V> value)
        {
            return Index(items, key, value, null);
        }

        public static ListDictionary<K, V> Index<K, V, T>(this IEnumerable<T> items, Func<T, K> key, Func<T, V> value, IEqualityComparer<K> comparer)
        {
            if (items == null)
                return null;
            // A null comparer is passed on to ListDictionary unchanged, just as the shorter
            // overloads pass it.
            var index = new ListDictionary<K, V>(comparer);
            foreach (var item in items)
                index.Add(key(item), value(item));
            return index;
        }

        /// <summary>
        /// Files each item under every key the selector gives.
        /// </summary>
        public static ListDictionary<K, V> IndexKeySet<K, V, T>(this IEnumerable<T> items, Func<T, IEnumerable<K>> keys, Func<T, V> value)
        {
            if (items == null)
                return null;
            // Unlike Index, this method takes no comparer.
            var index = new ListDictionary<K, V>();
            foreach (var item in items)
                foreach (var key in keys(item))
                    index.Add(key, value(item));
            return index;
        }

        public static Dictionary<K, T> IndexDistinct<K, T>(this IEnumerable<T> items, Func<T, K> key)
        {
            return IndexDistinct(items, null, key, v => v);
        }

        public static Dictionary<K, V> IndexDistinct<K, V, T>(this IEnumerable<T> items, Func<T, K> key, Func<T, V> value)
        {
            return IndexDistinct(items, null, key, value);
        }

        public static Dictionary<K, V> IndexDistinct<K, V, T>(this IEnumerable<T> items, IEqualityComparer<K> comparer, Func<T, K> key, Func<T, V> value)
        {
            if (items == null)
                return null;
            // A null comparer makes Dictionary use the default equality of K.
            var index = new Dictionary<K, V>(comparer);
            foreach (var item in items)
                index[key(item)] = value(item);
            return index;
        }

        public static ListDictionary<K, T> ToListDictionary<K, T>(this IEnumerable<T> items, Func<T, K> key)
        {
            return Index(items, key, v => v, null);
        }

        public static ListDictionary<K, V> ToListDictionary<K, V, T>(this IEnumerable<T> items, Func<T, K> key, Func<T, V> value)
        {
            return Index(items, key, value, null);
        }

        /// <summary>
        /// Indexes the values of key/value pairs by a key taken from each pair's key.
        /// </summary>
        public static ListDictionary<K, R> ToListDictionary<K, E, R>(this IEnumerable<KeyValuePair<E, R>> items, Func<E, K> key)
        {
            // Each pair is filed under the result of key applied to the pair's own key, and only
            // its Value is stored. ToListDictionaryByKey below does exactly the same.
            return Index(items, p => key(p.Key), p => p.Value, null);
        }

        public static ListDictionary<K, R> ToListDictionaryByKey<K, E, R>(this IEnumerable<KeyValuePair<E, R>> items, Func<E, K> key)
        {
            return Index(items, p => key(p.Key), p => p.Value, null);
        }
    }
}
