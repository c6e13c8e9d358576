/*
 * Turns configured on-call schedule intervals into per-day result intervals, minus time covered by
 * breaks and disqualifying intervals. The constructor deserializes the configuration and remaps
 * its sub type ids through the reference map so they match schedule ids. GetEffectiveSchedule
 * copies matching planned intervals into the effective schedule as attendance, split by day, and
 * also stores that schedule's breaks in a field. Evaluate reads the stored breaks and the period
 * results given to SetPeriodResultingIntervals, so both calls must come first on the same instance
 * for those exclusions to apply.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;

namespace LanvoTo.Rule.OnCall
{
    public class OnCallRule : BaseRule, IRule
    {
        /// <summary>
        /// Deserialized configuration whose sub type ids the constructor rewrites in place to
        /// mapped ids.
        /// </summary>
        private OnCallRuleConfiguration configuration;

        /// <summary>
        /// Used as a set, with key and value both the mapped sub type id; period results with these
        /// ids are cut out of on-call time in Evaluate.
        /// </summary>
        private Dictionary<int, int> disqualifyingIntervals;

        /// <summary>
        /// Break intervals captured by the latest GetEffectiveSchedule call and subtracted in
        /// Evaluate; empty until that call.
        /// </summary>
        List<EffectiveScheduleInterval> breakScheduleIntervals;

        /// <summary>
        /// Starts empty, so unless SetPeriodResultingIntervals is called no period result
        /// disqualifies anything.
        /// </summary>
        private List<ResultingInterval> periodResultingIntervals;


        /// <summary>
        /// Initializes a new instance of the <see cref="LanvoTo.Rule.OnCall.OnCallRule"/> class.
        /// </summary>
        /// <param name="config">Config.</param>
        /// <param name="textCache">Text cache.</param>
        public OnCallRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.Work, config, textCache)
        {
            // Deserialize the configuration
            this.configuration = this.DeSerialize<OnCallRuleConfiguration>(this.config.Config);

            // Handle all the ID maps
            ReferenceMapCollection referenceMap = ReferenceMapCollection.Create(this.config.References);

            // Ids in the serialized config are external references and are swapped for the mapped
            // schedule interval type ids before any comparison.
            this.configuration.Header.IntervalSubTypeIdPlannedAttendance = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);

            foreach (OnCallRuleInterval i in this.configuration.Intervals)
            {
                i.IntervalSubTypeId = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, i.IntervalSubTypeId);
            }
            this.disqualifyingIntervals = new Dictionary<int, int>();
            // A configuration without a DisqualifyingIntervals array leaves the set empty.
            if (Object.ReferenceEquals(null, configuration.DisqualifyingIntervals) == false)
            {
                foreach (DisqualifyingInterval di in this.configuration.DisqualifyingIntervals)
                {
                    di.IntervalSubTypeId = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, di.IntervalSubTypeId);
                    // Entries that map to the same id are added once.
                    if (this.disqualifyingIntervals.ContainsKey((Int32)di.IntervalSubTypeId) == false)
                        this.disqualifyingIntervals.Add((Int32)di.IntervalSubTypeId, (Int32)di.IntervalSubTypeId);
                }
            }
            this.breakScheduleIntervals = new List<EffectiveScheduleInterval>();
            this.periodResultingIntervals = new List<ResultingInterval>();
        }

        /// <summary>
        /// Gets the effective schedule.
        /// </summary>
        /// <returns>The effective schedule.</returns>
        /// <param name="plannedSchedule">Planned schedule.</param>
        /// <param name="effectiveSchedule">Effective schedule.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Flattens the work day collection into its pass intervals and defers to the
            // enumerable overload.
            return this.GetEffectiveSchedule(plannedSchedule.WorkPassList<EffectiveScheduleInterval>(), effectiveSchedule, from, to);
        }



        /// <summary>
        /// Gets the effective schedule.
        /// </summary>
        /// <returns>The effective schedule.</returns>
        /// <param name="plannedSchedule">Planned schedule.</param>
        /// <param name="effectiveSchedule">Effective schedule.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // rm takes the first non-null membership id; while it is still null each interval
            // re-captures it. A later different non-null id throws, while null ids pass. Example:
            // null, 5, 5 gives rm 5; 5, null passes; 5, 7 throws.
            Int32? rm = default(Int32?);
            foreach (EffectiveScheduleInterval i in plannedSchedule)
            {
                if (rm.HasValue == false)
                    rm = i.ResourceMembershipId;

                if (rm != i.ResourceMembershipId)
                {
                    if (i.ResourceMembershipId.HasValue)
                    {
                        throw new NotImplementedException("One and only one Resourcemembership supported.");
                    }
                }
            }

            // BREAKS
            breakScheduleIntervals = effectiveSchedule.Where(e => { return (e.IntervalStandardTypeId.HasValue && e.IntervalStandardTypeId == (Int32)ScheduleStandardIntervalType.Break); }).ToList();

            // We pick the configured intervals from the planned pass and add our copies to the effective schedule.
            {
                // Lookup by mapped sub type id; config entries without an id are skipped and the
                // first entry for a repeated id wins.
                Dictionary<Int32, OnCallRuleInterval> intervalsById = new Dictionary<int, OnCallRuleInterval>();
                foreach (OnCallRuleInterval oci in this.configuration.Intervals)
                {
                    if (oci.IntervalSubTypeId.HasValue == true && intervalsById.ContainsKey((Int32)oci.IntervalSubTypeId) == false)
                        intervalsById.Add((Int32)oci.IntervalSubTypeId, oci);
                }

                // plannedSchedule is enumerated a second time here, so it must yield the same
                // items on each pass.
                foreach (EffectiveScheduleInterval e in plannedSchedule)
                {
                    // Only intervals whose Id is a supported Id.
                    if (intervalsById.ContainsKey(e.IntervalSubTypeId) == true)
                    {
                        TimeEntry newInterval = new TimeEntry(e.Start, e.End);

                        // split over night into days
                        foreach (TimeEntry i in newInterval.DayList)
                        {
                            TimeEntry intToAdd;

                            // Each piece is the interval intersected with one entry of DayList,
                            // and empty intersections are dropped; for example 22:00–06:00
                            // spanning two days gives 22:00–00:00 and 00:00–06:00.
                            intToAdd = newInterval.Intersect(i);
                            if (intToAdd.IsEmpty == false)
                            {
                                // Copies go into the caller's list, so it is changed as well as
                                // returned; each is tagged as attendance with the single
                                // membership id found above.
                                effectiveSchedule.Add(new EffectiveScheduleInterval
                                    {
                                        Start = intToAdd.D0,
                                        End = intToAdd.D1,
                                        IntervalSubTypeId = e.IntervalSubTypeId,
                                        IntervalStandardTypeId = (Int32)ScheduleStandardIntervalType.Attendence,
                                        ResourceMembershipId = rm,
                                    });
                            }
                        }
                    }
                }
                return effectiveSchedule;
            }
        }

        /// <summary>
        /// Must be called before Evaluate; the field holds the caller's list itself.
        /// </summary>
        public void SetPeriodResultingIntervals(List<ResultingInterval> resultingIntervals) 
        {
            this.periodResultingIntervals = resultingIntervals;
        }

        /// <summary>
        /// Builds disqualifying time from period results and stored breaks, groups the on-call
        /// intervals of the effective schedule by sub type, removes the disqualified time from each
        /// group and appends what remains, split per day, to resultingIntervals.
        /// </summary>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {

            TimeCollection disqualifyingTimeCollection = new TimeCollection();

            // Calculate disqualifying interval


            foreach (ResultingInterval ri in this.periodResultingIntervals)
            {
                // Only period results whose sub type is in the disqualifying set count.
                if (this.disqualifyingIntervals.ContainsKey(ri.IntervalSubTypeId) == true)
                {
                    disqualifyingTimeCollection.Add(new TimeEntry(ri.Start, ri.End));
                }

            }

            // Every stored break disqualifies, whatever its sub type.
            foreach (EffectiveScheduleInterval ri in this.breakScheduleIntervals)
            {
                disqualifyingTimeCollection.Add(new TimeEntry(ri.Start, ri.End));
            }


            // Same lookup as in GetEffectiveSchedule, rebuilt here from the configuration.
            Dictionary<Int32, OnCallRuleInterval> intervalsById = new Dictionary<int, OnCallRuleInterval>();

            foreach (OnCallRuleInterval oci in this.configuration.Intervals)
            {
                if (oci.IntervalSubTypeId.HasValue && intervalsById.ContainsKey(oci.IntervalSubTypeId.Value) == false)
                    intervalsById.Add(oci.IntervalSubTypeId.Value, oci);
            }



            Dictionary<Int32, TimeCollection> collectionsBySubTypeId = new Dictionary<Int32, TimeCollection>();

            foreach (EffectiveScheduleInterval e in effectiveScheduleIntervals)
            {
                // Only intervals whose Id is a supported Id.
                if (intervalsById.ContainsKey(e.IntervalSubTypeId) == true)
                {
                    TimeCollection tcForId = null;

                    // One collection per sub type, created on first use, so subtraction is done
                    // within each type separately.
                    if (collectionsBySubTypeId.TryGetValue(e.IntervalSubTypeId, out tcForId) == false)
                    {
                        tcForId = new TimeCollection();
                        collectionsBySubTypeId.Add(e.IntervalSubTypeId, tcForId);
                    }
                    tcForId.Add(new TimeEntry(e.Start, e.End));
                }
            }
            foreach (KeyValuePair<Int32, TimeCollection> kvp in collectionsBySubTypeId)
            {
                TimeCollection disquqlifiedPartOfInterval = disqualifyingTimeCollection.Intersect(kvp.Value);
                // With no overlap the whole collection is kept; otherwise the kept part is what
                // Inverse returns for the disqualified part against this sub type's collection.
                TimeCollection includedPartOfInterval = disquqlifiedPartOfInterval.IsEmpty ? kvp.Value : disquqlifiedPartOfInterval.Inverse(kvp.Value);

                foreach (TimeEntry i in includedPartOfInterval)
                {
                    // split over night into days
                    foreach (TimeEntry i2 in i.DayList)
                    {
                        TimeEntry intToAdd = i.Intersect(i2);

                        if (intToAdd.IsEmpty == false)
                        {
                            // Length is End minus Start, e.g. 22:00–00:00 gives two hours; unlike
                            // the attendance copies, results carry no standard type.
                            resultingIntervals.Add(new ResultingInterval
                            {
                                Start = intToAdd.D0,
                                End = intToAdd.D1,
                                IntervalSubTypeId = kvp.Key,
                                Length = intToAdd.D1.Subtract(intToAdd.D0),
                                IntervalStandardTypeId = null,
                            });
                        }
                    }
                }
            }
            return resultingIntervals;
        }
    }
}
