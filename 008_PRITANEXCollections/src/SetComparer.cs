using System;
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    /// <summary>
    /// A current item paired with the updated item that matched it.
    /// </summary>
    public class SetComparerResult<C, U>
    {
        public SetComparerResult(C current, U updated)
        {
            Current = current;
            Updated = updated;
        }

        public C Current { get; private set; }
        public U Updated { get; private set; }
    }

    /// <summary>
    /// Difference between a current and an updated set, matched by key: Added holds updated items
    /// without a match, Removed current items without a match, Equal the pairs with equal keys and
    /// Updated the pairs whose keys overlap (OverlappingSetComparer).
    /// </summary>
    public class SetComparer<C, U, K>
    {
        internal List<U> added = new List<U>();
        internal List<C> removed = new List<C>();
        internal List<SetComparerResult<C, U>> equal = new List<SetComparerResult<C, U>>();
        internal List<SetComparerResult<C, U>> updated = new List<SetComparerResult<C, U>>();

        public IEnumerable<U> Added { get { return added; } }
        public IEnumerable<C> Removed { get { return removed; } }
        public IEnumerable<SetComparerResult<C, U>> Equal { get { return equal; } }
        public IEnumerable<SetComparerResult<C, U>> Updated { get { return updated; } }

        /// <summary>
        /// Applies the policy to items with equal keys on one side. Separate keeps them all,
        /// Ignore and MarkAsRemoved keep the first (MarkAsRemoved reports later current ones as
        /// removed), Last and Replace keep the last, ThrowException throws.
        /// </summary>
        internal static List<T> Reduce<T>(IEnumerable<T> items, Func<T, K> key, IEqualityComparer<K> comparer, DuplicatePolicy policy, List<T> removed)
        {
            var result = new List<T>();
            if (policy == DuplicatePolicy.Separate)
            {
                result.AddRange(items);
                return result;
            }
            var seen = new Dictionary<K, int>(comparer);
            foreach (var item in items)
            {
                int at;
                var k = key(item);
                if (!seen.TryGetValue(k, out at))
                {
                    seen.Add(k, result.Count);
                    result.Add(item);
                }
                else if (policy == DuplicatePolicy.ThrowException)
                    throw new ArgumentException("Duplicate key in set.");
                else if (policy == DuplicatePolicy.MarkAsRemoved && removed != null)
                    removed.Add(item);
                else if (policy == DuplicatePolicy.Last || policy == DuplicatePolicy.Replace)
                    result[at] = item;
            }
            return result;
        }
    }

    public static class SetComparer
    {
        /// <summary>
        /// Pairs current and updated items whose keys are equal; each item pairs at most once.
        /// </summary>
        public static SetComparer<C, U, K> Create<C, U, K>(IEnumerable<C> current, IEnumerable<U> updated, Func<C, K> currentKey, Func<U, K> updatedKey, IEqualityComparer<K> comparer, DuplicatePolicy policy)
        {
            var result = new SetComparer<C, U, K>();
            var index = SetComparer<C, U, K>.Reduce(current, currentKey, comparer, policy, result.removed).Index(currentKey, comparer);
            foreach (var u in SetComparer<C, U, K>.Reduce(updated, updatedKey, comparer, policy, null))
            {
                List<C> matches;
                if (index.TryGetValue(updatedKey(u), out matches) && matches.Count > 0)
                {
                    result.equal.Add(new SetComparerResult<C, U>(matches[0], u));
                    matches.RemoveAt(0);
                }
                else
                    result.added.Add(u);
            }
            foreach (var left in index.Values)
                result.removed.AddRange(left);
            return result;
        }
    }

    public static class OverlappingSetComparer
    {
        /// <summary>
        /// Pairs each updated item with the first unpaired current item whose key overlaps it
        /// (same hash code and CompareOverlap 0); the pairs are reported as Updated.
        /// </summary>
        public static SetComparer<C, U, K> Create<C, U, K>(IEnumerable<C> current, IEnumerable<U> updated, Func<C, K> currentKey, Func<U, K> updatedKey, IOverlappingEqualityComparer<K> comparer, DuplicatePolicy policy)
        {
            var result = new SetComparer<C, U, K>();
            var index = SetComparer<C, U, K>.Reduce(current, currentKey, comparer, policy, result.removed).Index(c => comparer.GetHashCode(currentKey(c)));
            foreach (var u in SetComparer<C, U, K>.Reduce(updated, updatedKey, comparer, policy, null))
            {
                var key = updatedKey(u);
                List<C> bucket;
                index.TryGetValue(comparer.GetHashCode(key), out bucket);
                var i = bucket == null ? -1 : bucket.FindIndex(c => comparer.CompareOverlap(currentKey(c), key) == 0);
                if (i < 0)
                    result.added.Add(u);
                else
                {
                    result.updated.Add(new SetComparerResult<C, U>(bucket[i], u));
                    bucket.RemoveAt(i);
                }
            }
            foreach (var left in index.Values)
                result.removed.AddRange(left);
            return result;
        }
    }
}
