using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.ViewModels.Project
{
    /// <summary>
    /// Linked-list and interval helpers the schedulers use.
    /// </summary>
    public static class LinkedListExtensions
    {
        public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> items)
        {
            return new LinkedList<T>(items);
        }

        /// <summary>
        /// The nodes from first to last.
        /// </summary>
        public static IEnumerable<LinkedListNode<T>> GetNodes<T>(this LinkedList<T> list)
        {
            for (var node = list.First; node != null; node = node.Next)
                yield return node;
        }

        /// <summary>
        /// Moves the node later in its list past every following value that compares smaller, so a
        /// list sorted except for this node is sorted again (equal values keep the node first).
        /// </summary>
        public static void Reorder<T>(this LinkedListNode<T> node, Comparison<T> comparison)
        {
            var list = node.List;
            var after = node;
            while (after.Next != null && comparison(after.Next.Value, node.Value) < 0)
                after = after.Next;
            if (after == node)
                return;
            list.Remove(node);
            list.AddAfter(after, node);
        }

        /// <summary>
        /// The part of the interval inside [start, end], with the same type; nothing when they
        /// only touch or do not overlap.
        /// </summary>
        public static IEnumerable<ResourceScheduleIntervalViewModel> Intersect(this ResourceScheduleIntervalViewModel interval, DateTime start, DateTime end)
        {
            var effectiveStart = start > interval.Start ? start : interval.Start;
            var effectiveEnd = end < interval.End ? end : interval.End;
            if (effectiveStart < effectiveEnd)
                yield return new ResourceScheduleIntervalViewModel { Start = effectiveStart, End = effectiveEnd, Type = interval.Type };
        }
    }
}
