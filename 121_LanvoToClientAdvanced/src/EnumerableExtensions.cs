/*
 * Small LINQ-style helpers for the client views: turning a null sequence into an empty one, adding
 * up TimeSpan values, pairing two sequences item by item, and clipping a schedule interval to a
 * time window. Each method stands alone and none of them shares state.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.ViewModels.Project;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using System.Collections;

namespace LanvoTo.Client.Advanced
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The sequence, or an empty one for null.
        /// </summary>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? new T[0];
        }

        /// <summary>
        /// The sum of the durations the selector gives.
        /// </summary>
        public static TimeSpan Sum<T>(this IEnumerable<T> source, Func<T, TimeSpan> selector)
        {
            var sum = TimeSpan.Zero;
            foreach (var item in source)
                sum += selector(item);
            return sum;
        }

        /// <summary>
        /// Unlike Enumerable.Zip, this runs until both sequences are used up and pads the shorter
        /// one with default values. Lengths 3 and 1 give 3 results, and the last two get
        /// default(TSecond). It is not declared as an extension method.
        /// </summary>
        public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(
                IEnumerable<TFirst> first,
                IEnumerable<TSecond> second,
                Func<TFirst, TSecond, TResult> resultSelector)
        {
            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            {
                while (true)
                {
                    var s1 = e1.MoveNext();
                    var s2 = e2.MoveNext();
                    if (!s1 && !s2)
                    {
                        yield break;
                    }
                    yield return resultSelector(s1 ? e1.Current : default(TFirst), s2 ? e2.Current : default(TSecond));
                }
            }
        }

        public static IEnumerable<HourlyScheduleInterval> Intersect(this HourlyScheduleInterval interval, DateTime start, DateTime end)
        {
            // Clips the interval to [start, end) and yields zero or one new interval that keeps
            // Item. 08:00–16:00 clipped to 12:00–20:00 gives 12:00–16:00. Ranges that only touch,
            // or do not overlap, yield nothing.
            var effectiveStart = start > interval.Start ? start : interval.Start;
            var effectiveEnd = end < interval.End ? end : interval.End;
            if (effectiveStart < effectiveEnd)
                yield return new HourlyScheduleInterval() { Start = effectiveStart, End = effectiveEnd, Item = interval.Item };
        }
    }
}
