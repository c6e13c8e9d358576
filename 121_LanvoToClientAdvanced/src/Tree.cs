/*
 * Walks a forest of items depth-first, yielding each item before its descendants together with its
 * depth and its index among its siblings. For roots A (with children B and C) and D, the output is
 * A(0,0), B(1,0), C(1,1), D(0,1).
 */
using System;
using System.Collections.Generic;
using LanvoTo;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public static class TreeExtensions
    {
        public static IEnumerable<KeyValuePair<TreePosition, T>> Flatten<T>(this IEnumerable<T> list, Func<T, IEnumerable<T>> children)
        {
            return FlattenInternal(list, 0, children);
        }

        private static IEnumerable<KeyValuePair<TreePosition, T>> FlattenInternal<T>(IEnumerable<T> list, int depth, Func<T, IEnumerable<T>> children)
        {
            // A null list, or a null result from the children callback, yields nothing for that
            // branch. Enumeration is lazy, so children is only invoked as results are consumed.
            if (list != null)
            {
                int listIdx = 0;
                foreach (T item in list)
                {
                    yield return KeyValuePair.New(new TreePosition(depth, listIdx++), item);

                    IEnumerable<T> subItems = children.Invoke(item);
                    if (subItems != null)
                    {
                        foreach (KeyValuePair<TreePosition, T> subItem in FlattenInternal(subItems, depth + 1, children))
                        {
                            yield return subItem;
                        }
                    }
                }
            }
        }
    }

    public class TreePosition
    {
        public TreePosition(int depth, int position)
        {
            Depth = depth;
            Position = position;
        }

        public int Depth { get; private set; }
        public int Position { get; private set; }
    }
}
