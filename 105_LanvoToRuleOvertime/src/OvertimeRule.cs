/*
 * Builds schedule and result intervals for an overtime rule that covers one resource membership.
 * The constructor deserializes the rule settings and translates their subtype, named-period and
 * reason ids through the reference map. It also builds lookup sets that the later methods only
 * read. The GetEffectiveSchedule overloads add conditioned windows to a planned schedule: relative
 * windows just before and after the plan, and plain windows outside it. Evaluate takes attendance
 * outside planned attendance, cuts staggered working hours out of it and labels the rest per
 * planned subtype with the nearest reason registration. PostEvaluateExtraAttendance then rounds
 * that overtime and moves cut-off or padded time to transfer subtypes.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using PRITANEX.Collections;
using LanvoTo.Rule.Overtime.Base;
using System.Xml;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using LanvoTo.Items.Rubberband;
using PRITANEX.Localization;

namespace LanvoTo.Rule.Overtime
{
    /// <summary>
    /// No method writes these fields after construction. The constructor also rewrites the ids held
    /// inside configuration in place, before any evaluation reads them.
    /// </summary>
    public class OvertimeRule : BaseRule, IRule
    {
        /// <summary>
        /// Settings read from the rule's serialized config. Their stored ids are replaced by
        /// reference-map ids in the constructor.
        /// </summary>
        private OvertimeRuleConfiguration configuration;
        /// <summary>
        /// Reason ids named by the rule interval configs, keyed and valued by the same id.
        /// ClosestRegWithReason only considers registrations whose reason is in here.
        /// </summary>
        private Dictionary<int?, int> ourReasonIds;
        /// <summary>
        /// Reasons marked Isolated. Such a reason only applies to an extra-attendance entry when
        /// its registration time lies inside that entry.
        /// </summary>
        private Dictionary<int, int> isolatedReasons;
        /// <summary>
        /// Reasons marked NoRounding. With checkReasonCodeForRounding set, overtime carrying one of
        /// these bypasses rounding and is appended unchanged.
        /// </summary>
        private Dictionary<int, int> noRoundingReaons;
        /// <summary>
        /// Reasons marked NoStaggered. An entry whose nearest reason registration carries one is
        /// not staggered, unless that reason is also Isolated, lies outside the entry and emission
        /// without reason is on.
        /// </summary>
        private Dictionary<int, int> noStaggeredReaons;
        /// <summary>
        /// Subtypes that both GetEffectiveSchedule overloads count as planned time: the configured
        /// ExcludeIntervalSubtypes plus the header's planned-attendance subtype.
        /// </summary>
        private Dictionary<int, int> excludedIntervalSubtypeIds;
        /// <summary>
        /// Rule interval configs keyed through RuleIntervalKeyComparer. With
        /// emitOvertimeIntervalsIfReasonMatched set, an overtime entry is only emitted if its
        /// subtype and reason form a key in here.
        /// </summary>
        private Dictionary<RuleIntervalKey, RuleIntervalConfig> map;

        public OvertimeRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.Overtime, config, textCache)
        {

            // The settings must exist before any remapping, because every later step of the
            // constructor reads or rewrites configuration.
            configuration = DeSerialize<OvertimeRuleConfiguration>(this.config.Config);
            // Each GetMapFk call below replaces a stored id with the value this map yields for it,
            // picking the map by the kind of id.
            var rbm = ReferenceMapCollection.Create(this.config.References);

            //Lookup and replace intervaltypes and namedperiods 
            configuration.Header.IntervalSubTypeIdAttendance = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdAttendance);
            configuration.Header.IntervalSubTypeIdPlannedAttendance = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            configuration.Header.IntervalSubTypeIdFullTime = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdFullTime);
            configuration.Header.IntervalSubTypeIdStaggeredWorkingHours = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdStaggeredWorkingHours);
            configuration.Header.IntervalSubTypeIdTransfer = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdTransfer);
            configuration.Header.IntervalSubTypeIdTransfer2 = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdTransfer2);
            configuration.Header.IntervalIdOvertimeRounding = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalIdOvertimeRounding);
            configuration.Header.IntervalSubTypeIdThresholdTransfer = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdThresholdTransfer);

            // Plain intervals are optional. Each one gets its planned-attendance subtype remapped,
            // and so do the named periods used in its condition.
            if (!object.ReferenceEquals(configuration.Intervals, null))
            {
                foreach (var interval in configuration.Intervals)
                {
                    interval.IntervalSubTypeIdPlannedAttendance = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, interval.IntervalSubTypeIdPlannedAttendance);

                    // GetDateSetNamed may yield items that are not DateSetNamed; the cast test
                    // skips those.
                    foreach (var item in interval.condition.GetDateSetNamed())
                    {
                        var dsn = item as DateSetNamed;
                        if (!object.ReferenceEquals(dsn, null))
                        {
                            dsn.Id = rbm.GetMapFk(ReferenceMapCollection.NamedPeriodMap, dsn.Id);
                        }
                    }


                }
            }

            // Relative intervals are treated the same way, but the remapped subtype here is the
            // overtime subtype they emit.
            if (!object.ReferenceEquals(configuration.IntervalsRelative, null))
            {
                foreach (var interval in configuration.IntervalsRelative)
                {
                    interval.IntervalSubTypeIdOvertime = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, interval.IntervalSubTypeIdOvertime);

                    foreach (var item in interval.condition.GetDateSetNamed())
                    {
                        var dsn = item as DateSetNamed;
                        if (!object.ReferenceEquals(dsn, null))
                        {
                            dsn.Id = rbm.GetMapFk(ReferenceMapCollection.NamedPeriodMap, dsn.Id);
                        }
                    }


                }
            }

            //populate ourReasonIds
            ourReasonIds = new Dictionary<int?, int>();
            // Lookups go through RuleIntervalKeyComparer instead of default equality, so keys
            // built from configs and keys built from a subtype and reason pair can match.
            map = new Dictionary<RuleIntervalKey, RuleIntervalConfig>(RuleIntervalKeyComparer.Instance);
            if (!object.ReferenceEquals(this.config.RuleIntervalConfigs, null))
            {
                //Get Reasonids
                foreach (var a in this.config.RuleIntervalConfigs)
                {
                    // Configs without a reason add nothing. A reason named by several configs is
                    // stored once.
                    if (a.ReasonId != null)
                    {
                        if (!ourReasonIds.ContainsKey(a.ReasonId.Value))
                        {
                            ourReasonIds.Add(a.ReasonId.Value, a.ReasonId.Value);
                        }
                    }

                }
                // When two configs produce the same key, the first one seen is kept and later ones
                // are ignored.
                foreach (var item in this.config.RuleIntervalConfigs)
                {
                    if (!map.ContainsKey(RuleIntervalKeyComparer.GetKeyFromRuleIntervalConfig(item)))
                    {
                        map.Add(RuleIntervalKeyComparer.GetKeyFromRuleIntervalConfig(item), item);
                    }
                }
            }
            excludedIntervalSubtypeIds = new Dictionary<int, int>();
            if (!object.ReferenceEquals(configuration.ExcludeIntervalSubtypes, null))
            {
                foreach (var item in configuration.ExcludeIntervalSubtypes)
                {
                    // Each configured subtype is remapped before use. Dictionary.Add throws
                    // ArgumentException if two entries map to the same subtype, and .Value throws
                    // if the map yields null.
                    item.IntervalSubTypeId = rbm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, item.IntervalSubTypeId);
                    excludedIntervalSubtypeIds.Add(item.IntervalSubTypeId.Value, item.IntervalSubTypeId.Value);
                }
            }
            // The planned-attendance subtype joins the set unless it is already listed, so
            // intervals of that subtype are collected as planned time.
            if (configuration.Header.IntervalSubTypeIdPlannedAttendance.HasValue)
            {
                if (!excludedIntervalSubtypeIds.ContainsKey(configuration.Header.IntervalSubTypeIdPlannedAttendance.Value))
                {
                    excludedIntervalSubtypeIds.Add(configuration.Header.IntervalSubTypeIdPlannedAttendance.Value, configuration.Header.IntervalSubTypeIdPlannedAttendance.Value);
                }
            }
            isolatedReasons = new Dictionary<int, int>();
            noRoundingReaons = new Dictionary<int, int>();
            noStaggeredReaons = new Dictionary<int, int>();
            // Reason ids are remapped first, so the three sets below hold runtime ids. Attributes
            // whose reason maps to null are left out by the HasValue filters.
            if (!object.ReferenceEquals(configuration.ReasonCodeAttributes, null))
            {
                foreach (var item in configuration.ReasonCodeAttributes)
                {
                    item.reasonId = rbm.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, item.reasonId);
                }
                // Each set holds the distinct reason ids carrying one attribute. A reason listed
                // with several attributes appears in several sets.
                isolatedReasons = configuration.ReasonCodeAttributes.Where(a => a.reasonId.HasValue && a.attribute == ReasonCodeAttribute.Isolated).Select(a => a.reasonId.Value).IndexDistinct(k => k, v => v);
                noRoundingReaons = configuration.ReasonCodeAttributes.Where(a => a.reasonId.HasValue && a.attribute == ReasonCodeAttribute.NoRounding).Select(a => a.reasonId.Value).IndexDistinct(k => k, v => v);
                noStaggeredReaons = configuration.ReasonCodeAttributes.Where(a => a.reasonId.HasValue && a.attribute == ReasonCodeAttribute.NoStaggered).Select(a => a.reasonId.Value).IndexDistinct(k => k, v => v);
            }


        }


        /// <summary>
        /// Builds extra effective intervals from a work-day view of the plan, appends them to
        /// effectiveSchedule and returns that same list. Planned time is gathered day by day, and
        /// relative overtime windows are placed around each day's plan. The plain intervals then
        /// fill condition time over from..to that is not planned.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Shared across all days, so the first non-null membership found on any day is stamped
            // on every emitted interval.
            int?  resourceMembershipId = null;
            // The planned subtypes are handed to WorkDayList as a plain list of ids.
            var excludedIntervals = new List<int>(excludedIntervalSubtypeIds.Values);
            TimeCollection plannedAttendance = new TimeCollection();
            // Each returned day is processed on its own; only the plannedAttendance total carries
            // from day to day.
            foreach (var e in plannedSchedule.WorkDayList(excludedIntervals))
            {
                var localPlanned = new TimeCollection();

                //handle plannedschedule

                foreach (var item in e.List<EffectiveScheduleInterval>())
                {
                    //check resourcemembership (if set)
                    if (!resourceMembershipId.HasValue)
                    {
                        // Until a non-null membership is seen, each item's value is adopted, so
                        // the first non-null one sticks.
                        resourceMembershipId = item.ResourceMembershipId;
                    }
                    // Null memberships compare as -1 and are tolerated; only a second, different
                    // non-null membership throws. Example: memberships null, 5, null, 5 pass and
                    // yield 5, while 5 then 7 throws.
                    if ((resourceMembershipId ?? -1) != (item.ResourceMembershipId ?? -1))
                    {
                        if (item.ResourceMembershipId != null)
                        {
                            throw new NotImplementedException("One and only one Resourcemembership supported.");
                        }
                    }

                    // Only intervals of the planned subtypes count toward the day's planned time.
                    if (excludedIntervalSubtypeIds.ContainsKey(item.IntervalSubTypeId))
                    {
                        localPlanned.Add(new TimeEntry(item.Start, item.End));
                    }
                }

                // This day's merged plan, so the relative windows are placed around this day's
                // plan rather than the whole period's.
                var lp = localPlanned.Merge();


                //handle exceptions
                if (!object.ReferenceEquals(configuration.IntervalsRelative, null))
                {
                    // Sorting puts the plan's first and last entries at the list ends, which is
                    // where CreateRelativeOvertimeIntervals reads them.
                    lp.Sort();
                    foreach (var item in configuration.IntervalsRelative)
                    {   //find overtime preceding and following
                        var inter = CreateRelativeOvertimeIntervals(lp, item);
                        // Sorted so the window before the plan comes first and the window after it
                        // comes last.
                        inter.Sort();
                        var firstEntry = inter.List.FirstOrNull();
                        // The condition is enumerated from the first window start to the last
                        // window end, so the window after the plan is kept to it as well.
                        var conditionPeriod = new TimeCollection(firstEntry.D0, inter.List.FindLast(p => true).D1);
                        // Only the part of each window where the relative interval's condition
                        // holds becomes overtime.
                        inter = inter.Intersect(item.condition.Enumerate(conditionPeriod));
                        foreach (var overtimeInterval in inter.List)
                        {

                            // Relative overtime goes into the effective schedule with the relative
                            // interval's overtime subtype and no standard type.
                            effectiveSchedule.Add(new EffectiveScheduleInterval
                                                      {
                                                          Start = overtimeInterval.D0,
                                                          End = overtimeInterval.D1,
                                                          IntervalSubTypeId = item.IntervalSubTypeIdOvertime.Value,
                                                          IntervalStandardTypeId = null,
                                                          ResourceMembershipId = resourceMembershipId
                                                      });
                            // Added to localPlanned so the plain intervals below treat this
                            // overtime as planned. Later relative items still use the unmodified
                            // lp.
                            localPlanned.Add(new TimeEntry(overtimeInterval.D0, overtimeInterval.D1));
                        }
                    }
                    // Re-merged only after all relative items, so one item's windows do not shift
                    // where the next item's windows are placed.
                    lp = localPlanned.Merge();
                }


                // Adds the day's plan, including its relative overtime, to the plan for the whole
                // period.
                plannedAttendance.Add(lp);
            }

            // Plain intervals are evaluated once over the full from..to span, not per day.
            TimeCollection allTime = new TimeCollection(from, to);

            if (!object.ReferenceEquals(configuration.Intervals, null))
            {
                foreach (var item in configuration.Intervals)
                {
                    // Times within the span where this plain interval's condition holds.
                    var e = item.condition.Enumerate(allTime);
                    // The part of the condition time that is planned.
                    var intersectedPlannedResult = e.Intersect(plannedAttendance);
                    // Condition time with its planned part removed. Example: condition 06:00-20:00
                    // and plan 08:00-16:00 give 06:00-08:00 and 16:00-20:00.
                    var intersectedUnplannedResult = e.Intersect(intersectedPlannedResult.Inverse(allTime));


                    foreach (var iir in intersectedUnplannedResult.List)
                    {
                        // Each uncovered piece gets the interval's planned-attendance subtype.
                        // EvaluateExtraAttendance later groups overtime by exactly these subtypes.
                        effectiveSchedule.Add(new EffectiveScheduleInterval
                        {
                            Start = iir.D0,
                            End = iir.D1,
                            IntervalSubTypeId = item.IntervalSubTypeIdPlannedAttendance.Value,
                            IntervalStandardTypeId = null,
                            ResourceMembershipId = resourceMembershipId
                        });
                    }
                }
            }

            return effectiveSchedule;







        }

        /// <summary>
        /// Gives the same kind of result as the work-day overload, but from a flat list of planned
        /// intervals. The plan is merged once for the whole list, so relative windows sit before
        /// the earliest and after the latest planned entry.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            var allTime = new TimeCollection(from, to);
            var plannedAttendance = new TimeCollection();
            int? resourceMembershipId = null;
            foreach (var item in plannedSchedule)
            {
                //check resourcemembership (if set)
                if (!resourceMembershipId.HasValue)
                {
                    resourceMembershipId = item.ResourceMembershipId;
                }
                if ((resourceMembershipId ?? -1) != (item.ResourceMembershipId ?? -1))
                {
                    if (item.ResourceMembershipId != null)
                    {
                        throw new NotImplementedException("One and only one Resourcemembership supported.");
                    }
                }

                // Only intervals of the planned subtypes form the plan.
                if (excludedIntervalSubtypeIds.ContainsKey(item.IntervalSubTypeId))
                {
                    plannedAttendance.Add(new TimeEntry(item.Start, item.End));
                }
            }

            // One merged plan for the whole list, sorted below before the relative windows are
            // placed.
            var lp = plannedAttendance.Merge();


            //handle exceptions
            if (!object.ReferenceEquals(configuration.IntervalsRelative, null))
            {
                lp.Sort();
                foreach (var item in configuration.IntervalsRelative)
                {   //find overtime preceding and following
                    // The relative interval's condition is enumerated over the full span here, not
                    // just over the windows' extent.
                    var inter = CreateRelativeOvertimeIntervals(lp, item).Intersect(item.condition.Enumerate(allTime));
                    foreach (var overtimeInterval in inter.List)
                    {

                        effectiveSchedule.Add(new EffectiveScheduleInterval
                                                  {
                                                      Start = overtimeInterval.D0,
                                                      End = overtimeInterval.D1,
                                                      IntervalSubTypeId = item.IntervalSubTypeIdOvertime.Value,
                                                      IntervalStandardTypeId = null,
                                                      ResourceMembershipId = resourceMembershipId
                                                  });
                        // Added to the plan so the plain intervals below treat this relative
                        // overtime as planned.
                        plannedAttendance.Add(new TimeEntry(overtimeInterval.D0, overtimeInterval.D1));
                    }
                }
                lp = plannedAttendance.Merge();
            }


            if (!object.ReferenceEquals(configuration.Intervals, null))
            {
                foreach (var item in configuration.Intervals)
                {
                    // Condition time over the full span; its part outside the plan is emitted
                    // below.
                    var e = item.condition.Enumerate(allTime);


                    // lp includes relative overtime when relative intervals are configured;
                    // otherwise it is the plain merged plan.
                    var intersectedPlannedResult = e.Intersect(lp);
                    var intersectedUnplannedResult = e.Intersect(intersectedPlannedResult.Inverse(allTime));


                    foreach (var iir in intersectedUnplannedResult.List)
                    {
                        effectiveSchedule.Add(new EffectiveScheduleInterval
                        {
                            Start = iir.D0,
                            End = iir.D1,
                            IntervalSubTypeId = item.IntervalSubTypeIdPlannedAttendance.Value,
                            IntervalStandardTypeId = null,
                            ResourceMembershipId = resourceMembershipId
                        });
                    }
                }
            }
            return effectiveSchedule;

        }

        /// <summary>
        /// Returns two windows sized by the interval's range: one ending before the plan's first
        /// start and one starting after its last end. Only the first and last list entries are
        /// read, so the list must be sorted. Example: range 0h..2h with plan 08:00-16:00 yields
        /// 06:00-08:00 and 16:00-18:00; range 1h..3h yields 05:00-07:00 and 17:00-19:00.
        /// </summary>
        private TimeCollection CreateRelativeOvertimeIntervals(TimeCollection plannedIntervals, OvertimeRelativeRuleInterval overtimeInterval)
        {
            var range = new Range(overtimeInterval.range);

            TimeCollection relativeOvertimeIntervals = new TimeCollection();
            var firstEntry = plannedIntervals.List.FirstOrNull();
            var lastEntry = plannedIntervals.List.FindLast(p => true);
            relativeOvertimeIntervals.Add(new TimeEntry(firstEntry.D0.Subtract(range.D1), firstEntry.D0.Subtract(range.D0)));
            relativeOvertimeIntervals.Add(new TimeEntry(lastEntry.D1.Add(range.D0), lastEntry.D1.Add(range.D1)));

            return relativeOvertimeIntervals;

        }
        /// <summary>
        /// Finds extra attendance for the period and turns it into staggered and overtime
        /// intervals. The overtime is appended to resultingIntervals, and that same list is
        /// returned. Staggered segments are appended inside EvaluateExtraAttendance, because
        /// resultingIntervals is also passed as its absenceAndAttendanceIntervals.
        /// </summary>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            var extraAttendance = GetExtraAttendance(resultingIntervals, period);
            resultingIntervals.AddRange(EvaluateExtraAttendance(ref extraAttendance, resultingIntervals, registrations, effectiveScheduleIntervals, period));
            return resultingIntervals;
        }

        /// <summary>
        /// Extra attendance is attendance-subtype time lying outside planned-attendance-subtype
        /// time within period. Example: attendance 07:00-17:00 and plan 08:00-16:00 give
        /// 07:00-08:00 and 16:00-17:00.
        /// </summary>
        public override TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            //NOTE acttendance and planed attendance is defined byintervalsubtypes in preassumption
            var attendance = base.GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdAttendance);
            var planedAttendance = base.GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            var extraAttendance = attendance.Intersect(planedAttendance.Inverse(period));
            return extraAttendance;
        }

        /// <summary>
        /// Cuts staggered working hours out of extra attendance when planned work exceeds full
        /// time. The surplus becomes a budget that is spent on extra-attendance entries lying next
        /// to the plan. Emitted segments are removed from extraAttendance through the ref parameter
        /// and are returned.
        /// </summary>
        private List<ResultingInterval> EvaluateStaggeredWorkingHours(ref TimeCollection extraAttendance,
            List<ResultingInterval> absenceAndAttendanceIntervals, List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {


            var ret = new List<ResultingInterval>();

            //if staggering is inactive, return empty list
            if (!configuration.Header.IntervalSubTypeIdFullTime.HasValue || !configuration.Header.IntervalSubTypeIdStaggeredWorkingHours.HasValue)
            {
                return ret;
            }
            var plannedAttendance = new TimeSpan(0);
            TimeCollection plannedAttendanceIntervals = null;
            var plannedWork = new TimeSpan(0);
            TimeCollection plannedWorkIntervals = null;



            plannedAttendanceIntervals = new TimeCollection(
                absenceAndAttendanceIntervals
                .Where(r => r.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdFullTime.Value)
                .Select(r => new TimeEntry(r.Start, r.End)).ToList().ToArray()
                );


            // Total full-time duration, compared with planned work below.
            plannedAttendance = plannedAttendanceIntervals.Duration;

            plannedWorkIntervals =
                GetIntervals(absenceAndAttendanceIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            // Planned work is the total length of the planned-attendance-subtype intervals.
            plannedWork = plannedWorkIntervals.Duration;

            //if full time is greater than planed time, return empty list.
            if (plannedWork <= plannedAttendance)
            {
                return ret;
            }

            // The budget to spend. Example: planned work of 8h against full time of 7h30 gives 30
            // minutes.
            var staggered = plannedWork - plannedAttendance;

            registrations.IndexDistinct(r => r.Time, r => r);
            // When StaggeredWorkingHoursOnlyWithReasonCode is set, entries without an applicable
            // reason registration are not staggered.
            bool emitStaggeredWorkingHoursWithoutReason = !configuration.Header.StaggeredWorkingHoursOnlyWithReasonCode;


            //staggered
            var extraAttendanceEntries = new TimeCollection(extraAttendance.List.Where(e =>
            {
                //get closest with reason
                var reg = ClosestRegWithReason(registrations, e);
                // An entry is kept in any of four cases. No reason registration exists and
                // emission without reason is allowed. The registration lies inside the entry and
                // its reason is not NoStaggered. It lies outside and the reason is neither
                // Isolated nor NoStaggered. It lies outside with an Isolated reason, which then
                // counts as no reason, and emission without reason is allowed.
                if ((reg == null && emitStaggeredWorkingHoursWithoutReason == true) || (reg != null && e.IsIntersecting(reg.Time) && !noStaggeredReaons.ContainsKey(reg.ReasonId.Value)) ||
                    (reg != null && !e.IsIntersecting(reg.Time) && !isolatedReasons.ContainsKey(reg.ReasonId.Value) && !noStaggeredReaons.ContainsKey(reg.ReasonId.Value)) ||
                    (reg != null && !e.IsIntersecting(reg.Time) && isolatedReasons.ContainsKey(reg.ReasonId.Value) && emitStaggeredWorkingHoursWithoutReason == true)
                )
                {
                    return true;
                }
                return false;

            }).ToList().ToArray());
            // Entries are handled in list order, and each takes what it can from the remaining
            // budget.
            foreach (var extraEntry in extraAttendanceEntries)
            {
                // Finds the planned-work interval nearest the entry. Distance is measured to the
                // entry's start for intervals starting earlier, and to its end otherwise.
                var closestIntervalTimeEntry = plannedWorkIntervals.List.Where(e => true).Select(e => new { Distance = e.D0 < extraEntry.D0 ? e.Distance(extraEntry.D0) : e.Distance(extraEntry.D1), TimeEntry = e })
                    .OrderBy((a, b) => a.Distance.CompareTo(b.Distance)).Select(u => u.TimeEntry).FirstOrNull();
                // The segment is the smaller of the remaining budget and the entry length; once
                // the budget is spent, later segments get zero length. Example: a 30-minute budget
                // and a 20-minute entry give 20 minutes, leaving 10 for the next entry.
                TimeSpan segmentDuration = staggered <= extraEntry.D1.Subtract(extraEntry.D0) ? staggered : extraEntry.D1.Subtract(extraEntry.D0);

                DateTime segmentStart;
                DateTime segmentEnd;

                // The plan ends before the entry, so the segment starts where the entry starts,
                // right after the plan.
                if (closestIntervalTimeEntry.D1 <= extraEntry.D0)
                {
                    segmentStart = extraEntry.D0;
                    segmentEnd = segmentStart.Add(segmentDuration);
                }
                else if (extraEntry.D1 <= closestIntervalTimeEntry.D0)
                {
                    // The entry ends before the plan, so the segment ends at the entry's end,
                    // right before the plan.
                    segmentEnd = extraEntry.D1;
                    segmentStart = segmentEnd.Subtract(segmentDuration);
                }
                else
                {
                    // An entry overlapping its nearest planned interval gets no segment and leaves
                    // the budget untouched.
                    continue;
                }

                ret.Add(new ResultingInterval()
                {
                    Start = segmentStart,
                    End = segmentEnd,
                    IntervalSubTypeId = configuration.Header.IntervalSubTypeIdStaggeredWorkingHours.Value,
                    Length = segmentDuration,
                    IntervalStandardTypeId = null,
                    ReasonId = null
                });

                staggered = staggered - segmentDuration;
            }

            //Update availableExtraAttendance
            TimeCollection temp = new TimeCollection();
            foreach (var staggeredIntervalEntry in ret)
            {
                temp.Add(new TimeEntry(staggeredIntervalEntry.Start, staggeredIntervalEntry.End));
            }
            // Removes the emitted segments from extraAttendance, so the overtime step does not
            // count that time again.
            extraAttendance = extraAttendance.Intersect(temp.Inverse(period));
            return ret;
        }

        /// <summary>
        /// Returns the registration nearest the entry among those whose reason is in ourReasonIds;
        /// callers treat null as none found. Distance is measured to the entry's start for
        /// registrations at or before it, and to its end otherwise. A registration inside the entry
        /// therefore gets a negative or zero distance and beats any registration outside. Example:
        /// for entry 16:00-18:00, registrations at 17:00 and 15:30 give -1h and 30min, so 17:00 is
        /// chosen.
        /// </summary>
        private Registration ClosestRegWithReason(List<Registration> registrations, TimeEntry entry)
        {
            var hasReasonregs = (from r in registrations
                                 where r.ReasonId != null && ourReasonIds.ContainsKey(r.ReasonId.Value)
                                 select new
                                 {
                                     Distance = r.Time <= entry.D0 ? entry.D0.Subtract(r.Time) : r.Time.Subtract(entry.D1),
                                     Registration = r
                                 }).OrderBy((a, b) => a.Distance.CompareTo(b.Distance)).Select(u => u.Registration).FirstOrNull();
            return hasReasonregs;

        }

        /// <summary>
        /// Turns extra attendance that falls inside the plain intervals' effective-schedule time
        /// into overtime, grouped by planned-attendance subtype. Staggered working hours are cut
        /// first. The staggered segments are appended to absenceAndAttendanceIntervals, and the
        /// overtime intervals are returned.
        /// </summary>
        public override List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            Dictionary<int, OvertimeRuleInterval> isolatedConfgiuration = new Dictionary<int, OvertimeRuleInterval>();
            foreach (var item in configuration.Intervals ?? new OvertimeRuleInterval[0])
            {
                // The first config wins for each planned-attendance subtype. That subtype must be
                // set, or .Value throws. A rule without plain intervals has none.
                if (!isolatedConfgiuration.ContainsKey(item.IntervalSubTypeIdPlannedAttendance.Value))
                {
                    isolatedConfgiuration.Add(item.IntervalSubTypeIdPlannedAttendance.Value, item);
                }

            }
            //Create map of planed intervals with <intervalsubtypeid, TimeCollection> from effectiveIntervals
            Dictionary<int, TimeCollection> plannedIntervals = new Dictionary<int, TimeCollection>();
            {
                // Union of all effective intervals whose subtype belongs to a plain interval. Only
                // extra attendance inside this union is considered below.
                TimeCollection isIsolatedPlanedIntervals = new TimeCollection();
                foreach (var item in effectiveScheduleIntervals)
                {
                    // Effective intervals whose subtype no plain interval uses are ignored.
                    if (isolatedConfgiuration.ContainsKey(item.IntervalSubTypeId))
                    {
                        TimeCollection t;
                        if (!plannedIntervals.TryGetValue(item.IntervalSubTypeId, out t))
                        {
                            t = new TimeCollection();
                            plannedIntervals.Add(item.IntervalSubTypeId, t);
                        }
                        t.Add(new TimeEntry(item.Start, item.End));
                        isIsolatedPlanedIntervals.Add(new TimeEntry(item.Start, item.End));
                    }
                }
                {

                    var segmentedOvertimeIntervals = new List<ResultingInterval>();



                    //Handle staggered working hours

                    var midlertidigEkstraAttendance = extraAttendance.Intersect(isIsolatedPlanedIntervals).Merge();
                    // The staggered step works on a local copy limited to plain-interval time and
                    // shrinks it through ref. Overtime below only sees the time staggering left.
                    segmentedOvertimeIntervals = EvaluateStaggeredWorkingHours(ref midlertidigEkstraAttendance, absenceAndAttendanceIntervals, registrations, effectiveScheduleIntervals, period);

                    {

                        List<ResultingInterval> overtimeIntervals = new List<ResultingInterval>();
                        foreach (var item in plannedIntervals)
                        {
                            // Extra attendance left after staggering that lies in this subtype's
                            // effective time.
                            var currentExtraAttendance = midlertidigEkstraAttendance.Intersect(item.Value);
                            //With Registrationreason create overtime interval 
                            foreach (var entry in currentExtraAttendance)
                            {

                                // The nearest reason registration decides which reason the
                                // overtime entry carries.
                                var reg = ClosestRegWithReason(registrations, entry);
                                if (reg != null)
                                {
                                    // The entry must lie inside one piece of the remaining extra
                                    // attendance; otherwise InvalidOperationException is thrown.
                                    if (midlertidigEkstraAttendance.List.Where(e => e.D0 <= entry.D0 && entry.D1 <= e.D1).FirstOrNull() is TimeEntry)
                                    {

                                        // An Isolated reason only applies when its registration
                                        // falls inside this entry; otherwise the entry carries no
                                        // reason.
                                        if (isolatedReasons.ContainsKey(reg.ReasonId.Value))
                                        {
                                            if (!entry.IsIntersecting(reg.Time))
                                            {
                                                reg = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException();
                                    }
                                }
                                int? reasonId = reg != null ? reg.ReasonId : (int?)null;
                                // With this flag on, an entry is dropped when its subtype and
                                // chosen reason have no matching rule interval config in map.
                                if (configuration.Header.emitOvertimeIntervalsIfReasonMatched)
                                {
                                    {
                                        if (!map.ContainsKey(RuleIntervalKeyComparer.GetKeyFromParameters(item.Key, reasonId)))
                                        {
                                            continue;
                                        }
                                    }
                                }
                                // Each overtime interval takes its group's planned-attendance
                                // subtype and the chosen reason, if any.
                                overtimeIntervals.Add(new ResultingInterval
                                {
                                    Start = entry.D0,
                                    End = entry.D1,
                                    IntervalSubTypeId = item.Key,
                                    Length = entry.D1.Subtract(entry.D0),
                                    IntervalStandardTypeId = null,
                                    ReasonId = reasonId
                                });
                            }
                        }
                        // Staggered segments go onto the caller's list, not into the returned
                        // overtime.
                        absenceAndAttendanceIntervals.AddRange(segmentedOvertimeIntervals);
                        return overtimeIntervals;





                    }


                }
            }
        }
        /// <summary>
        /// Post processing
        /// override if needed.
        /// </summary>
        public override List<ResultingInterval> PostEvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<ResultingInterval> overtimeIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {

            // Rounds the overtime intervals, then removes all resulting time, transfer and
            // threshold intervals included, from extraAttendance. Returns the rounded set.
            var intervalsAndRegardlesOfInterval = new List<ResultingInterval>();
            intervalsAndRegardlesOfInterval.AddRange(
                OvertimeRounding(overtimeIntervals, absenceAndAttendanceIntervals, period)
                );





            //Update availableExtraAttendance
            TimeCollection temp = new TimeCollection();
            foreach (var overtime in intervalsAndRegardlesOfInterval)
            {
                temp.Add(new TimeEntry(overtime.Start, overtime.End));
            }
            extraAttendance = extraAttendance.Intersect(temp.Inverse(period));


            return intervalsAndRegardlesOfInterval;
        }

        /// <summary>
        /// Picks IntervalSubTypeIdTransfer when VerifyRoundningInterval holds, else
        /// IntervalSubTypeIdTransfer2. Either may be null, and a null result stops OvertimeRounding
        /// from emitting transfer intervals.
        /// </summary>
        private int? GetTransferInterval(List<ResultingInterval> overtimeIntervals, List<ResultingInterval> absenceAndAttendanceIntervals, TimeCollection period)
        {

            if (VerifyRoundningInterval(overtimeIntervals, absenceAndAttendanceIntervals, period))
            {
                return configuration.Header.IntervalSubTypeIdTransfer;
            }
            return configuration.Header.IntervalSubTypeIdTransfer2;
        }


        /// <summary>
        /// Holds when no rounding subtype is configured, or when some overtime lies outside the
        /// rounding-subtype intervals. Example: rounding interval 16:00-18:00 with overtime
        /// 16:00-17:00 gives false, while overtime 16:00-18:30 gives true. Empty overtime gives
        /// false when a rounding subtype is set.
        /// </summary>
        private bool VerifyRoundningInterval(List<ResultingInterval> overtimeIntervals, List<ResultingInterval> absenceAndAttendanceIntervals, TimeCollection period)
        {

            if (configuration.Header.IntervalIdOvertimeRounding == null)
            {
                return true;
            }
            var roundingTime = new TimeCollection(
                (from i in absenceAndAttendanceIntervals
                 where i.IntervalSubTypeId == configuration.Header.IntervalIdOvertimeRounding.Value
                 select new TimeEntry(i.Start, i.End)).OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToList().ToArray()).Merge();


            var uncodedTime = new TimeCollection(
                (from i in overtimeIntervals
                 where true
                 select new TimeEntry(i.Start, i.End)).OrderBy((a, b) => a.D0.CompareTo(b.D0)).ToList().ToArray()).Merge();


            var intResult = uncodedTime.Intersect(roundingTime.Inverse(period));
            if (intResult.IsEmpty)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Rounds overtime either as one total or per merged region. The part nearest the plan
        /// keeps its own subtype; cut-off time moves to the transfer subtype, and rounding up pads
        /// with transfer time. Below a threshold, overtime moves to the threshold-transfer subtype
        /// instead of being rounded. Intervals set aside as NoRounding are appended untouched.
        /// </summary>
        private List<ResultingInterval> OvertimeRounding(List<ResultingInterval> overtimeIntervals, List<ResultingInterval> absenceAndAttendanceIntervals, TimeCollection period)
        {

            var allUncoded = new List<ResultingInterval>();




            TimeCollection allUncodedTime;
            List<ResultingInterval> overtimeIntervalsNoRounding;

            // With the check on, only intervals whose reason is not NoRounding make up the time to
            // round; NoRounding ones are set aside.
            if (configuration.Header.checkReasonCodeForRounding)
            {
                allUncodedTime = new TimeCollection(
                    (from r in overtimeIntervals where r.ReasonId != null && !noRoundingReaons.ContainsKey(r.ReasonId.Value) select new TimeEntry(r.Start, r.End)).ToList().ToArray()
                        );

                overtimeIntervalsNoRounding =
                    (from r in overtimeIntervals where r.ReasonId != null && noRoundingReaons.ContainsKey(r.ReasonId.Value) select r).ToList();



            }
            else
            {
                // Without the check, every overtime interval takes part in rounding and none is
                // set aside.
                allUncodedTime = new TimeCollection(
                    (from r in overtimeIntervals select new TimeEntry(r.Start, r.End)).ToList().ToArray()
                        );
                overtimeIntervalsNoRounding = new List<ResultingInterval>();

            }

            if (!configuration.Header.IsRoundingActive)
            {
                // With rounding off, the input is returned unchanged, set-aside intervals
                // included.
                return overtimeIntervals;
            }


            // The threshold for the whole total only applies when per-region rounding is off and a
            // threshold is set. The threshold is an XML duration string.
            if (!configuration.Header.IsRoundByPartActive && !string.IsNullOrEmpty(configuration.Header.xmlCodedThresholdValue))
            {
                var thresholdvalue = XmlConvert.ToTimeSpan(configuration.Header.xmlCodedThresholdValue);
                // Below the threshold nothing is rounded. With a threshold-transfer subtype, every
                // overtime interval is copied with that subtype; otherwise only the set-aside
                // intervals are returned. Example: threshold PT30M with 20 minutes of overtime
                // takes this path.
                if (allUncodedTime.Duration < thresholdvalue)
                {
                    if (configuration.Header.IntervalSubTypeIdThresholdTransfer.HasValue)
                    {

                        foreach (var item in overtimeIntervals)
                        {
                            allUncoded.Add(new ResultingInterval
                            {

                                Start = item.Start,
                                End = item.End,
                                IntervalStandardTypeId = null,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdThresholdTransfer.Value,
                                Length = item.Length,
                                ReasonId = item.ReasonId
                            });
                        }

                    }

                    allUncoded.AddRange(overtimeIntervalsNoRounding);

                    return allUncoded;
                }
            }





            // Chosen once and used for every region.
            var transferInterval = GetTransferInterval(overtimeIntervals, absenceAndAttendanceIntervals, period);



            //Round off
            TimeCollection allInOvertimeIntervalsMerged = allUncodedTime.Merge();


            // Planned attendance decides on which side of each region the plan lies, and so which
            // end of the region is kept.
            var plannedAttendance = GetIntervals(absenceAndAttendanceIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);


            TimeSpan totalRoundedRegularOvertimeDuration = TimeSpan.Zero;



            //Determine roundoff time
            TimeSpan roundedDuration = TimeSpan.Zero;
            // In whole mode, one rounded total covers all regions together. Example: 15-minute
            // round-down turns 40 minutes of overtime into 30.
            if (!configuration.Header.IsRoundByPartActive && !allInOvertimeIntervalsMerged.IsEmpty)
            {
                roundedDuration = RoundedDuration(allInOvertimeIntervalsMerged.Duration);
            }


            // reasonId, lastEndOfInterval, directionAfter and the running total carry across
            // regions in whole mode, so the final padding uses the last region's direction and
            // edge.
            int? reasonId = null;
            DateTime lastEndOfInterval = DateTime.MinValue;
            bool directionAfter = true;
            foreach (var overtimeRegion in allInOvertimeIntervalsMerged.List)
            {
                // By part, each merged region is rounded on its own, and the running values are
                // reset for each region.
                if (configuration.Header.IsRoundByPartActive)
                {
                    roundedDuration = RoundedDuration(overtimeRegion.Duration);
                    if (!string.IsNullOrEmpty(configuration.Header.xmlCodedThresholdValue))
                    {
                        var thresholdvalue = XmlConvert.ToTimeSpan(configuration.Header.xmlCodedThresholdValue);
                        // A region shorter than the threshold moves whole to the
                        // threshold-transfer subtype, or is dropped when none is set, and skips
                        // rounding.
                        if (overtimeRegion.Duration < thresholdvalue)
                        {
                            if (configuration.Header.IntervalSubTypeIdThresholdTransfer.HasValue)
                            {
                                var temp = overtimeIntervals.Where(r => r.Start <= overtimeRegion.D1 && r.End >= overtimeRegion.D0).OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList();
                                foreach (var regIntervals in temp)
                                {
                                    allUncoded.Add(new ResultingInterval
                                    {
                                        Start = regIntervals.Start,
                                        End = regIntervals.End,
                                        IntervalStandardTypeId = null,
                                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdThresholdTransfer.Value,
                                        Length = regIntervals.End.Subtract(regIntervals.Start),
                                        ReasonId = regIntervals.ReasonId

                                    });
                                }
                            }

                            totalRoundedRegularOvertimeDuration = TimeSpan.Zero;
                            lastEndOfInterval = DateTime.MinValue;
                            reasonId = null;
                            continue;
                        }
                    }
                    totalRoundedRegularOvertimeDuration = TimeSpan.Zero;
                    lastEndOfInterval = DateTime.MinValue;
                    directionAfter = true;
                    reasonId = null;
                }





                // Nearest planned entry, measured to the region's start for entries starting
                // earlier and to its end otherwise.
                var outsidePlannedAttendance = plannedAttendance.List.Where(e => true);
                var closestPlannedEntry = outsidePlannedAttendance.Select(e => new { Distance = e.D0 < overtimeRegion.D0 ? e.Distance(overtimeRegion.D0) : e.Distance(overtimeRegion.D1), TimeEntry = e })
                    .OrderBy((a, b) => a.Distance.CompareTo(b.Distance)).Select(u => (TimeEntry?)u.TimeEntry).FirstOrNull();


                //ALL overtimeIntervals present There has to be at least a overlap
                if (!closestPlannedEntry.HasValue || closestPlannedEntry.Value.D1 <= overtimeRegion.D0)
                {
                    // With no plan, or a plan ending by the region's start, the region follows the
                    // plan, so entries are filled from the earliest one forward. Entries that only
                    // touch the region's bounds also count as overlapping.
                    var overlappingTimeEntries = overtimeIntervals.Where(r => r.Start <= overtimeRegion.D1 && r.End >= overtimeRegion.D0).OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList();
                    directionAfter = false;

                    foreach (var timeEntry in overlappingTimeEntries)
                    {

                        // Whole entries keep their own subtype while the running total stays
                        // within the rounded duration.
                        if (totalRoundedRegularOvertimeDuration + timeEntry.Length <= roundedDuration)
                        {

                            allUncoded.Add(timeEntry);

                            lastEndOfInterval = timeEntry.End;
                            reasonId = timeEntry.ReasonId;
                        }
                        else if (roundedDuration > totalRoundedRegularOvertimeDuration)
                        {
                            //Determine remainder of interval not included in rounded interval
                            var remainingInterval = roundedDuration - totalRoundedRegularOvertimeDuration;

                            //Create new interval to substituted rest.

                            allUncoded.Add(new ResultingInterval
                            {
                                Start = timeEntry.Start,
                                End = timeEntry.Start + remainingInterval,
                                IntervalStandardTypeId = timeEntry.IntervalStandardTypeId,
                                IntervalSubTypeId = timeEntry.IntervalSubTypeId,
                                Length = remainingInterval,
                                ReasonId = timeEntry.ReasonId
                            });

                            // The entry that crosses the rounded total is split: its first
                            // remainingInterval keeps the subtype, and its tail goes to the
                            // transfer subtype. Example: rounded 30 minutes and entry 16:00-16:40
                            // give 16:00-16:30 kept and 16:30-16:40 transferred.
                            if (transferInterval.HasValue)
                            {
                                allUncoded.Add(new ResultingInterval
                                {
                                    Start = timeEntry.Start + remainingInterval,
                                    End = timeEntry.End,
                                    IntervalSubTypeId = transferInterval.Value,
                                    Length = timeEntry.Length - remainingInterval,
                                    IntervalStandardTypeId = null,
                                    ReasonId = timeEntry.ReasonId
                                });
                            }
                        }
                        else
                        {
                            // Entries past the rounded total go entirely to the transfer subtype,
                            // or are dropped when no transfer subtype is set.
                            var remainingInterval = new TimeSpan(0);//Duration =0  ifthere is nothing left to work on.
                            if (transferInterval.HasValue)
                            {

                                allUncoded.Add(new ResultingInterval
                                {
                                    Start = timeEntry.Start + remainingInterval,
                                    End = timeEntry.End,
                                    IntervalSubTypeId = transferInterval.Value,
                                    Length = timeEntry.Length - remainingInterval,
                                    IntervalStandardTypeId = null,
                                    ReasonId = timeEntry.ReasonId
                                });
                            }


                        }
                        // Counts the full entry length, including any transferred part.
                        totalRoundedRegularOvertimeDuration = totalRoundedRegularOvertimeDuration + timeEntry.Length.Value;
                    }
                }
                else
                {
                    // Otherwise the plan follows or overlaps the region, so entries are filled
                    // from the latest one backward, keeping time at the region's end.
                    var overlappingTimeEntries = overtimeIntervals.Where(r => r.Start <= overtimeRegion.D1 && r.End >= overtimeRegion.D0).OrderBy((a, b) => b.Start.CompareTo(a.Start)).ToList();
                    directionAfter = true;

                    foreach (var timeEntry in overlappingTimeEntries)
                    {

                        if (totalRoundedRegularOvertimeDuration + timeEntry.Length <= roundedDuration)
                        {

                            allUncoded.Add(timeEntry);

                            // Holds the start of the earliest kept entry, which is the edge any
                            // padding is placed before.
                            lastEndOfInterval = timeEntry.Start;
                            reasonId = timeEntry.ReasonId;
                        }
                        else if (roundedDuration > totalRoundedRegularOvertimeDuration)
                        {
                            //Determine remainder of interval not included in rounded interval
                            var remainingInterval = roundedDuration - totalRoundedRegularOvertimeDuration;

                            //Create new interval to substituted rest.

                            allUncoded.Add(new ResultingInterval
                            {
                                Start = timeEntry.End - remainingInterval,
                                End = timeEntry.End,
                                IntervalStandardTypeId = timeEntry.IntervalStandardTypeId,
                                IntervalSubTypeId = timeEntry.IntervalSubTypeId,
                                Length = remainingInterval,
                                ReasonId = timeEntry.ReasonId
                            });

                            // The split is mirrored here: the last remainingInterval keeps the
                            // subtype, and the head goes to the transfer subtype.
                            if (transferInterval.HasValue)
                            {
                                allUncoded.Add(new ResultingInterval
                                {
                                    Start = timeEntry.Start,
                                    End = timeEntry.End - remainingInterval,
                                    IntervalSubTypeId = transferInterval.Value,
                                    Length = timeEntry.Length - remainingInterval,
                                    IntervalStandardTypeId = null,
                                    ReasonId = timeEntry.ReasonId
                                });
                            }
                        }
                        else
                        {
                            var remainingInterval = new TimeSpan(0);//Duration =0  ifthere is nothing left to work on.
                            if (transferInterval.HasValue)
                            {

                                allUncoded.Add(new ResultingInterval
                                {
                                    Start = timeEntry.Start,
                                    End = timeEntry.End - remainingInterval,
                                    IntervalSubTypeId = transferInterval.Value,
                                    Length = timeEntry.Length - remainingInterval,
                                    IntervalStandardTypeId = null,
                                    ReasonId = timeEntry.ReasonId
                                });
                            }


                        }
                        totalRoundedRegularOvertimeDuration = totalRoundedRegularOvertimeDuration + timeEntry.Length.Value;
                    }
                }


                // By part, when the region was rounded up, the shortfall is padded with transfer
                // time next to this region's kept entries.
                if (configuration.Header.IsRoundByPartActive)
                {
                    if (transferInterval.HasValue && totalRoundedRegularOvertimeDuration < roundedDuration)
                    {
                        var remainingInterval = roundedDuration - totalRoundedRegularOvertimeDuration;
                        // Regions after the plan (directionAfter false) are padded forward from
                        // the last kept end; the others are padded backward from the earliest kept
                        // start. Example: rounding up to 15 minutes turns entry 16:00-16:40 after
                        // the plan into a 16:40-16:45 padding.
                        if (directionAfter)
                        {
                            allUncoded.Add(
                                new ResultingInterval
                                {
                                    Start = lastEndOfInterval.Subtract(remainingInterval),
                                    End = lastEndOfInterval,
                                    IntervalSubTypeId = transferInterval.Value,
                                    Length = remainingInterval,
                                    IntervalStandardTypeId = null,
                                    ReasonId = reasonId
                                });
                        }
                        else
                        {

                            allUncoded.Add(
                                new ResultingInterval
                                {
                                    Start = lastEndOfInterval,
                                    End = lastEndOfInterval.Add(remainingInterval),
                                    IntervalSubTypeId = transferInterval.Value,
                                    Length = remainingInterval,
                                    IntervalStandardTypeId = null,
                                    ReasonId = reasonId
                                });

                        }
                    }

                }
            }

            // Whole mode pads once after all regions, and only when some whole entry was kept, so
            // that lastEndOfInterval has been set.
            if (!configuration.Header.IsRoundByPartActive && transferInterval.HasValue && totalRoundedRegularOvertimeDuration < roundedDuration && !lastEndOfInterval.CompareTo(DateTime.MinValue).Equals(0))
            {
                var remainingInterval = roundedDuration - totalRoundedRegularOvertimeDuration;
                if (directionAfter)
                {
                    allUncoded.Add(
                        new ResultingInterval
                        {
                            Start = lastEndOfInterval.Subtract(remainingInterval),
                            End = lastEndOfInterval,
                            IntervalSubTypeId = transferInterval.Value,
                            Length = remainingInterval,
                            IntervalStandardTypeId = null,
                            ReasonId = reasonId
                        });
                }
                else
                {

                    allUncoded.Add(
                        new ResultingInterval
                        {
                            Start = lastEndOfInterval,
                            End = lastEndOfInterval.Add(remainingInterval),
                            IntervalSubTypeId = transferInterval.Value,
                            Length = remainingInterval,
                            IntervalStandardTypeId = null,
                            ReasonId = reasonId
                        });

                }

            }



            // Set-aside NoRounding intervals are returned unchanged next to the rounded ones.
            allUncoded.AddRange(overtimeIntervalsNoRounding);

            return allUncoded;
        }

        /// <summary>
        /// Rounds of the part or overall duration depending.
        /// </summary>
        private TimeSpan RoundedDuration(TimeSpan duration)
        {


            // Works in whole minutes: both the step and the duration drop their seconds before
            // rounding.
            int roundOffValue = (int)XmlConvert.ToTimeSpan(configuration.Header.xmlCodedMinutes).TotalMinutes;
            int durationCalc = (int)duration.TotalMinutes;

            if (configuration.Header.IsRoundClosest)
            {
                // Closest rounds up only when the remainder exceeds half the step, using integer
                // halving, so an exact half rounds down. Example with a 15-minute step: 52 leaves
                // remainder 7, which is not above 7, giving 45; 53 leaves 8, giving 60.
                if ((durationCalc % roundOffValue) > (roundOffValue / 2))
                {
                    durationCalc += (durationCalc % roundOffValue) != 0 ? roundOffValue - (durationCalc % roundOffValue) : 0;
                }
                else
                {
                    durationCalc -= (durationCalc % roundOffValue);
                }


            }
            else if (configuration.Header.IsRoundUp)
            {
                // Up pads any remainder to the next step. Example with a 15-minute step: 52 gives
                // 60, and 45 stays 45.
                durationCalc += (durationCalc % roundOffValue) != 0 ? roundOffValue - (durationCalc % roundOffValue) : 0;

            }
            else if (roundOffValue > 0)
            {
                // Down is the default. A step of zero or less leaves the duration unchanged.
                durationCalc -= (durationCalc % roundOffValue);
            }

            return TimeSpan.FromMinutes(durationCalc);
        }

        /// <summary>
        /// The explicit IRule members delegate straight to BaseRule.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map)
        {
            base.SetStandardIntervalMap(map);
        }
    }
}
