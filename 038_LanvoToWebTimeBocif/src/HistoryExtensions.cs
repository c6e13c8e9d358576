/*
 * Provides period-overlap tests for history data in two forms: in-memory checks on entities, date
 * sets and dates, and ORM filter expressions for database queries. A missing start or end on
 * either side is treated as MinValue or MaxValue, so an open bound means unbounded. The range
 * helpers build half-open or end-inclusive filters on a single property.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System;
    using LanvoTo.Entities;

    public static class HistoryExtensions
    {
        public static bool IsNullOrEmpty(this ViewPeriod period)
        {
            // A period with neither bound set counts as empty, the same as null.
            return period == null || (!period.StartSpecified && !period.EndSpecified);
        }

        public static bool PartiallyValidDuring(this IHistoryEntity entity, ViewPeriod viewPeriod)
        {
            DateTime entityStart = entity.From ?? DateTime.MinValue;
            DateTime entityEnd = entity.To ?? DateTime.MaxValue;
            DateTime viewStart = viewPeriod.NullableStart ?? DateTime.MinValue;
            DateTime viewEnd = viewPeriod.NullableEnd ?? DateTime.MaxValue;

            // Both comparisons are strict, so ranges that only touch do not overlap. For example,
            // an entity ending 1 March and a view starting 1 March gives false.
            return entityEnd > viewStart && entityStart < viewEnd;
        }

        public static PRITANEX.Shared.Orm.Operator PartiallyValidDuring(this IHistoryOperands op, ViewPeriod period)
        {
            // An empty period returns no operator at all rather than a filter.
            if (period.IsNullOrEmpty())
            {
                return null;
            }

            // Each side keeps rows whose bound is null (open) or strictly beyond the opposite view
            // bound, matching the in-memory overload above.
            PRITANEX.Shared.Orm.Operator filterOnStartToEnd =
                period.EndSpecified ? op.From.IsNull() | (op.From < period.End) : null;
            PRITANEX.Shared.Orm.Operator filterOnEndToStart =
                period.StartSpecified ? op.To.IsNull() | (op.To > period.Start) : null;

            if (!period.StartSpecified)
            {
                return filterOnStartToEnd;
            }

            if (period.EndSpecified)
            {
                return filterOnStartToEnd & filterOnEndToStart;
            }

            return filterOnEndToStart;
        }

        public static bool PartiallyValidDuring(this PRITANEX.Shared.DateSet.DateSet dateSet, ViewPeriod viewPeriod)
        {
            // A null date set counts as valid for any period.
            if (dateSet == null)
            {
                return true;
            }

            PRITANEX.Shared.DateSet.TimeCollection collection = new PRITANEX.Shared.DateSet.TimeCollection(
                viewPeriod.StartSpecified ? viewPeriod.Start : DateTime.MinValue,
                viewPeriod.EndSpecified ? viewPeriod.End : DateTime.MaxValue);

            return !dateSet.Enumerate(collection).IsEmpty;
        }

        public static bool PartiallyValidDuring(this PRITANEX.Shared.DateSet.DateGreg dateGreg, ViewPeriod viewPeriod)
        {
            return dateGreg.TimeEntry.IsIntersecting(new PRITANEX.Shared.DateSet.TimeEntry(
                viewPeriod.NullableStart ?? DateTime.MinValue,
                viewPeriod.NullableEnd ?? DateTime.MaxValue));
        }

        public static PRITANEX.Shared.Orm.Operator InDateTimeRange(
            this PRITANEX.Shared.Orm.PropertyOperand property, DateTime? from, DateTime? to)
        {
            PRITANEX.Shared.Orm.Operator filter = null;

            if (from.HasValue)
            {
                // The range is half-open, with from inclusive and to exclusive; with neither value
                // set the method returns null.
                filter = property >= from.Value;
            }

            if (to.HasValue)
            {
                filter &= (property < to.Value);
            }

            return filter;
        }

        public static PRITANEX.Shared.Orm.Operator InDateTimeRange(
            this PRITANEX.Shared.Orm.PropertyOperand property, ViewPeriod viewPeriod)
        {
            return property.InDateTimeRange(viewPeriod.NullableStart, viewPeriod.NullableEnd);
        }

        public static PRITANEX.Shared.Orm.Operator InDateTimeRangeEndInclusive(
            this PRITANEX.Shared.Orm.PropertyOperand property, DateTime? from, DateTime? to)
        {
            PRITANEX.Shared.Orm.Operator filter = null;

            if (from.HasValue)
            {
                filter = property >= from.Value;
            }

            if (to.HasValue)
            {
                // Same as InDateTimeRange except that to is inclusive, so a value exactly at to
                // matches.
                filter &= property <= to.Value;
            }

            return filter;
        }

        public static PRITANEX.Shared.Orm.Operator InDateTimeRangeEndInclusive(
            this PRITANEX.Shared.Orm.PropertyOperand property, ViewPeriod viewPeriod)
        {
            return property.InDateTimeRangeEndInclusive(viewPeriod.NullableStart, viewPeriod.NullableEnd);
        }
    }
}
