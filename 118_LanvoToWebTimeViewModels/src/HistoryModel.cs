/*
 * Clips history items to a time window: each source's optional From/To bounds are intersected with
 * a second model's bounds, and a missing bound means the range is open on that side. The result
 * wraps the source together with the narrowed bounds. The sequence overload applies the
 * single-item overload to each element and drops results whose window is empty. GetEventTime
 * separately picks the time of the first event of a given subtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Keeps the source next to the clipped bounds so callers can still reach the underlying item;
    /// because it is itself an IHistoryModel, it can be intersected again.
    /// </summary>
    public struct HistoryResult<T> : IHistoryModel where T : IHistoryModel
    {
        T source;
        DateTime? from;
        DateTime? to;

        public HistoryResult(T source, DateTime? from, DateTime? to)
        {
            this.source = source;
            this.from = from;
            this.to = to;
        }

        public T Source
        {
            get { return source; }
        }

        public DateTime? From
        {
            get { return from; }
        }

        public DateTime? To
        {
            get { return to; }
        }

        /// <summary>
        /// Returns true if this is the empty set or invalid (e.g. from is after to).
        /// </summary>
        public bool IsEmptyOrInvalid
        {
            get
            {
                // Equal bounds also count as empty, so from 10:00 to 10:00 is empty; a missing
                // bound on either side makes the range open, so it is never reported empty.
                return from.HasValue && to.HasValue && from.Value >= to.Value;
            }
        }
    }

    public static class HistoryModelOperations
    {
        public static IEnumerable<HistoryResult<T>> Intersect<T>(this IEnumerable<T> sources, IHistoryModel historyModel) where T : IHistoryModel
        {
            if (sources == null)
            {
                throw new ArgumentNullException("sources");
            }
            if (historyModel == null)
            {
                throw new ArgumentNullException("historyModel");
            }
            // The argument checks above run at call time, but the query is deferred, so the
            // intersections are computed only as the result is enumerated.
            return from s in sources
                   select s.Intersect(historyModel) into r
                   where !r.IsEmptyOrInvalid
                   select r;
        }

        public static HistoryResult<T> Intersect<T>(this T source, IHistoryModel historyModel) where T : IHistoryModel
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (historyModel == null)
            {
                throw new ArgumentNullException("historyModel");
            }
            return new HistoryResult<T>(source, LatestFrom(source.From, historyModel.From), EarliestTo(source.To, historyModel.To));
        }

        /// <summary>
        /// Returns the later of two lower bounds, treating null as no bound, so the result is null
        /// only when both are null; 09:00 and 10:00 give 10:00.
        /// </summary>
        static DateTime? LatestFrom(DateTime? a, DateTime? b)
        {
            if (!a.HasValue)
            {
                return b;
            }
            if (!b.HasValue)
            {
                return a;
            }
            if (a.Value > b.Value)
            {
                return a;
            }
            return b;
        }

        /// <summary>
        /// Mirrors LatestFrom for upper bounds: the earlier value wins and the result is null only
        /// when both are null; 17:00 and 16:00 give 16:00.
        /// </summary>
        static DateTime? EarliestTo(DateTime? a, DateTime? b)
        {
            if (!a.HasValue)
            {
                return b;
            }
            if (!b.HasValue)
            {
                return a;
            }
            if (a.Value < b.Value)
            {
                return a;
            }
            return b;
        }

        public static DateTime? GetEventTime<T>(this IEnumerable<HistoricEvent> events) where T : HistoricEvent
        {
            if (events == null)
            {
                return null;
            }
            // Casting to DateTime? makes FirstOrDefault yield null rather than DateTime.MinValue
            // when no event of type T is present.
            return (from e in events.OfType<T>() select (DateTime?)e.Time).FirstOrDefault();
        }
    }
}
