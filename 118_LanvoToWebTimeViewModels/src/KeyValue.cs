/*
 * An immutable pair with value equality over both parts, usable as a dictionary or grouping key.
 * Equals and GetHashCode use the default comparers, so null parts compare equal and hash as 0.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// A key and a value that compare (and hash) by both, for grouping by two values.
    /// </summary>
    public class KeyValue<TKey, TValue> : IEquatable<KeyValue<TKey, TValue>>
    {
        public KeyValue(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; private set; }
        public TValue Value { get; private set; }

        public bool Equals(KeyValue<TKey, TValue> other)
        {
            return other != null && EqualityComparer<TKey>.Default.Equals(Key, other.Key) && EqualityComparer<TValue>.Default.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as KeyValue<TKey, TValue>);
        }

        public override int GetHashCode()
        {
            // Example: key 2 and value 3 (ints hash to themselves) give 2 * 31 + 3 = 65. Large
            // hashes wrap around rather than throw, unless checked arithmetic is on.
            return EqualityComparer<TKey>.Default.GetHashCode(Key) * 31 + EqualityComparer<TValue>.Default.GetHashCode(Value);
        }
    }
}
