/*
 * Stores timed versions of tree nodes, each with a parent key and a validity interval, and walks
 * the parent chain as it stood at one moment. The constructor reads key, parent and interval from
 * every item through the value provider. Both walks call GetValidNodeAt once per level, so the
 * chain ends at the first key that is null, unknown or has no version valid at that time.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Represents a tree. Given a timestamp it'll be able to give you the parents at that time.
    /// This is useful to test if two elements are in the same hierarchy at the same time. 
    /// </summary>
    /// <typeparam name="K">key type</typeparam>
    /// <typeparam name="V">value type</typeparam>
    public class HistoryTree<K, V> where K : struct
    {
        /// <summary>
        /// Lookups return a list per key, so one key can hold several versions with different
        /// intervals.
        /// </summary>
        private ListDictionary<K, HistoryTreeNode> nodes;

        private struct HistoryTreeNode
        {
            public K? ParentKey; 
            public V Value;
            public DateTime From;
            public DateTime To; 
        }

        public HistoryTree(IEnumerable<V> items, IHistoryTreeValueProvider<K, V> valueProvider)
        {
            nodes = new ListDictionary<K, HistoryTreeNode>();
            foreach (V node in items)
            {
                var key = valueProvider.GetKey(node);
                var value = new HistoryTreeNode{
                    ParentKey = valueProvider.GetParent(node),
                    Value = node,
                    From = valueProvider.GetFromDate(node),
                    To = valueProvider.GetToDate(node) 
                };
                nodes.Add(key, value);
            }
        }

        /// <summary>
        /// The start node comes first, then each ancestor upward, all resolved at the same time.
        /// </summary>
        public IEnumerable<V> GetParentsAndSelfAt(K key, DateTime time)
        {
            var current = GetValidNodeAt(key, time);
            while (current.HasValue)
            {
                yield return current.Value.Value;
                current = GetValidNodeAt(current.Value.ParentKey, time);
            }
        }

        /// <summary>
        /// The start node must itself be valid at the time. If it is not, nothing is returned, even
        /// when its parent would be.
        /// </summary>
        public IEnumerable<V> GetParentsAt(K key, DateTime time)
        {
            var current = GetValidNodeAt(key, time);
            if (current.HasValue)
            {
                current = GetValidNodeAt(current.Value.ParentKey, time);
                while (current.HasValue)
                {
                    yield return current.Value.Value;
                    current = GetValidNodeAt(current.Value.ParentKey, time);
                }
            }
        }

        /// <summary>
        /// A null key stands for a root's missing parent and ends the walk.
        /// </summary>
        private HistoryTreeNode? GetValidNodeAt(K? key, DateTime time)
        {
            if (!key.HasValue)
            {
                return null;
            }
            List<HistoryTreeNode> versions;
            if (nodes.TryGetValue(key.Value, out versions))
            {
                // From is inclusive and To is exclusive. A version ending at T is not found at T,
                // so back-to-back versions never overlap.
                return versions.Where(n => n.From <= time && n.To > time).FirstOrNull(); 
            }
            return null; 
        }

    }
}
