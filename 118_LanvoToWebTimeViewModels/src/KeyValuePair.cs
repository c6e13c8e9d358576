/*
 * Lets callers create a KeyValuePair with the type arguments inferred from the key and value.
 */
using System.Collections.Generic;

namespace LanvoTo.WebTime.ViewModels
{
    public static class KeyValuePair
    {
        public static KeyValuePair<TKey, TValue> New<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }
    }
}
