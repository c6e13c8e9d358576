/*
 * Orders a collection so each item follows the items it depends on, checks a collection for
 * dependency cycles, and finds every item that depends on a given one directly or indirectly. The
 * extension methods build a DependencyResolver, whose ResolvedOrder walks the items depth first
 * with an explicit stack and yields an item once its dependencies run out. The dependency comparer
 * is both the equality comparer for the dictionaries and the source of each item's dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRITANEX.Collections
{
    public static class DependencyResolverExtensions
    {
        public static IEnumerable<T> OrderByDependency<T>(this IEnumerable<T> items, IDependencyComparer<T> dependencyComparer)
        {
            // The resolver is built inside an iterator, so the items are read and a new resolver
            // made each time the result is enumerated; ResolvedOrder empties its resolver's list
            // and index as it goes.
            return items == null ? null : ResolveEachTime(items, dependencyComparer);
        }

        private static IEnumerable<T> ResolveEachTime<T>(IEnumerable<T> items, IDependencyComparer<T> dependencyComparer)
        {
            foreach (var resolved in new DependencyResolver<T>(items, dependencyComparer).ResolvedOrder)
            {
                yield return resolved;
            }
        }

        /// <summary>
        /// Force the enumeration of given items to check for circular depenceny errors
        /// </summary>
        public static void VerifyDependencies<T>(this IEnumerable<T> items, IDependencyComparer<T> dependencyComparer)
        {
            if (items == null) return;

            // Enumerating the full order is what raises CircularDependencyException; the list is
            // discarded.
            new DependencyResolver<T>(items, dependencyComparer).ResolvedOrder.ToList();
        }

        public static IEnumerable<T> GetDependents<T>(this T item, IEnumerable<T> items, IDependencyComparer<T> dependencyComparer)
        {
            // Reverse index: each dependency maps to the items that list it, so dependents can be
            // followed downward.
            var childIndex = 
                new ListDictionary<T, T>(dependencyComparer);

            foreach (var i in items)
            {
                foreach (var d in dependencyComparer.GetDependencies(i))
                {
                    childIndex.Add(d, i);
                }
            }

            // Used as a set of visited items; the result includes the starting item itself.
            var results = new Dictionary<T, object>(dependencyComparer);
            AddItemsFrom(item, childIndex, results);

            return results.Keys;
        }

        static void AddItemsFrom<T>(T item, ListDictionary<T, T> index, Dictionary<T, object> results)
        {
            // The visited check stops the recursion from looping when the graph has a cycle.
            if (results.ContainsKey(item)) return;
            results[item] = null;
            List<T> children = null;
            
            if (index.TryGetValue(item, out children))
            {
                foreach (var child in children)
                {
                    AddItemsFrom(child, index, results);
                }
            }
        }
    }

    /// <summary>
    /// Resolves a directed acyclic graph's dedependency order for a given collection of items.
    /// </summary>
    public class DependencyResolver<T>
    {
        LinkedList<T> nodeList;
        Dictionary<T, DependencyNode> nodeIndex;

        public DependencyResolver(IEnumerable<T> items, IDependencyComparer<T> dependencyComparer)
        {
            nodeIndex = new Dictionary<T, DependencyNode>(dependencyComparer);
            nodeList = new LinkedList<T>();

            foreach (var i in items)
            {
                var node = new DependencyNode();
                node.Item = nodeList.AddLast(i);
                node.Dependencies = dependencyComparer.GetDependencies(i).GetEnumerator();
                nodeIndex.Add(i, node);
            }
        }
       
        public IEnumerable<T> ResolvedOrder
        {
            get
            {
                var nodeStack = new Stack<DependencyNode>();
                
                while (this.nodeList.Count > 0)
                {
                    if (nodeStack.Count == 0)
                    {
                        // Each new walk starts from the earliest unresolved item in input order.
                        nodeStack.Push(this.nodeIndex[this.nodeList.First.Value]);
                    }

                    var node = nodeStack.Peek();

                    // Once the enumerator is exhausted, each dependency has been yielded or lies
                    // outside the collection, so the item is emitted and removed from both
                    // structures.
                    if (!node.Dependencies.MoveNext())
                    {
                        this.nodeList.Remove(node.Item);
                        this.nodeIndex.Remove(node.Item.Value);
                        nodeStack.Pop();
                        yield return node.Item.Value;
                        continue;
                    }
                                                            
                    else
                    {
                        var dependency = node.Dependencies.Current;
                        DependencyNode dependencyNode;

                        // Dependencies outside the collection, or already resolved and removed
                        // from the index, are skipped.
                        if (!this.nodeIndex.TryGetValue(dependency, out dependencyNode)) continue;

                        // A dependency already on the stack closes a cycle: if A depends on B and
                        // B on A, the stack holds A, B when B's dependency A turns up, so this
                        // throws. With only A depending on B, B is pushed and yielded first, then
                        // A.
                        if (nodeStack.Any(d => this.nodeIndex.Comparer.Equals(d.Item.Value, dependency)))
                        {
                            throw new CircularDependencyException("Circular dependency in collection.");
                        }

                        nodeStack.Push(dependencyNode);
                    }
                }

                yield break;
            }
        }

        class DependencyNode
        {
            public LinkedListNode<T> Item;
            public IEnumerator<T> Dependencies;
        }
    }
}
