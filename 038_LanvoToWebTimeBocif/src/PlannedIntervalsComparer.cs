/*
 * Provides equality for two kinds of lookup keys. PlannedIntervalsKey copies the start time and
 * interval sub-type of a planned-intervals entity, and PlannedIntervalsComparer treats two keys as
 * equal when both values match. OpenEffectiveScheduleIntervalComparer matches schedule intervals
 * like EffectiveScheduleIntervalComparer but leaves End out, so intervals that differ only in
 * their end are equal.
 */
using System;
using LanvoTo.Contracts;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// The class does not override Equals or GetHashCode, so keys match by value only through
    /// PlannedIntervalsComparer.
    /// </summary>
    public class PlannedIntervalsKey
    {
        public DateTime From { get; set; }
        public int IntervalSubTypeId { get; set; }

        public static PlannedIntervalsKey GetKey(LanvoTo.Entities.PlannedIntervals p)
        {
            // Both values are value types copied from the entity, so later changes to the entity
            // do not alter the key.
            return new PlannedIntervalsKey()
                {
                    From = p.From,
                    IntervalSubTypeId = p.IntervalSubTypeId
                };
        }
    }

    public class PlannedIntervalsComparer : IEqualityComparer<PlannedIntervalsKey>
    {
        public static readonly IEqualityComparer<PlannedIntervalsKey> Instance = new PlannedIntervalsComparer();

        public bool Equals(PlannedIntervalsKey x, PlannedIntervalsKey y)
        {
            return x.From == y.From && x.IntervalSubTypeId == y.IntervalSubTypeId;
        }

        public int GetHashCode(PlannedIntervalsKey obj)
        {
            return obj.From.GetHashCode() ^ obj.IntervalSubTypeId.GetHashCode();
        }
    }

    public class OpenEffectiveScheduleIntervalComparer : IEqualityComparer<EffectiveScheduleInterval>
    {
        public static readonly IEqualityComparer<EffectiveScheduleInterval> Instance = new OpenEffectiveScheduleIntervalComparer();

        public bool Equals(EffectiveScheduleInterval x, EffectiveScheduleInterval y)
        {
            return x.ResourceMembershipId == y.ResourceMembershipId && x.IntervalSubTypeId == y.IntervalSubTypeId && x.IntervalStandardTypeId == y.IntervalStandardTypeId && x.Start == y.Start && x.IsSwap == y.IsSwap && x.IsInvoluntarySwap == y.IsInvoluntarySwap;
        }

        public int GetHashCode(EffectiveScheduleInterval obj)
        {
            return (obj.ResourceMembershipId ?? 0).GetHashCode() ^ obj.IntervalSubTypeId.GetHashCode() ^ (obj.IntervalStandardTypeId ?? 0).GetHashCode() ^ obj.Start.GetHashCode() ^ obj.IsSwap.GetHashCode() ^ obj.IsInvoluntarySwap.GetHashCode();
        }
    }
}
