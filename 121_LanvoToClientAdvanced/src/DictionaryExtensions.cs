/*
 * Adds a GetValueOrDefault extension for IDictionary that returns default(V) when the key is
 * missing.
 */
using System.Collections.Generic;

namespace LanvoTo.Client.Advanced
{
    public static class DictionaryExtensions
    {
        public static V GetValueOrDefault<K, V>(this IDictionary<K, V> dictionary, K key)
        {
            V value;
            return dictionary.TryGetValue(key, out value) ? value : default(V);
        }
    }
}
