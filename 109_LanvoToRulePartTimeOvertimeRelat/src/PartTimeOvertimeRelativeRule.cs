/*
 * Pads each planned work day that falls short of a configured full-time duration with overtime
 * intervals, then pays out attendance outside planned attendance. GetEffectiveSchedule adds the
 * padding intervals to the schedule. Evaluate finds extra attendance, meaning attendance not
 * covered by planned attendance. EvaluateStaggeredWorkingHours uses part of it first, and the rest
 * is paid as part-time overtime where it overlaps the padding, capped at the full-time duration.
 * The extra attendance collection is passed by ref and reduced after each stage, so a later stage
 * sees only time no earlier stage used.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;

namespace LanvoTo.Rule.PartTimeOvertime.Relative
{
    public class PartTimeOvertimeRelativeRule : BaseRule, IRule
    {
        private PartTimeOvertimeRelativeRuleConfiguration configuration;
        /// <summary>
        /// Used as a set of the reason ids configured on this rule's interval configs; each key
        /// maps to itself.
        /// </summary>
        private Dictionary<int, int> ourReasonIds;

        public PartTimeOvertimeRelativeRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.PartTimeOvertime, config, textCache)
        {
            // The constructor remaps every subtype id in the header in place, so all later
            // comparisons use the mapped ids.
            this.configuration = base.DeSerialize<PartTimeOvertimeRelativeRuleConfiguration>(this.config.Config);
            ReferenceMapCollection referenceMapCollection = ReferenceMapCollection.Create(this.config.References);
            // GetMapFk translates the configured id through the schedule interval type map of the
            // rule's references.
            this.configuration.Header.IntervalSubTypeIdAttendance = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdAttendance);
            this.configuration.Header.IntervalSubTypeIdPlannedAttendance = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);
            this.configuration.Header.IntervalSubTypeIdPartTimeOvertime = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPartTimeOvertime);
            this.configuration.Header.IntervalSubTypeIdPartTimeOvertimeResulting = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPartTimeOvertimeResulting);
            this.configuration.Header.IntervalSubTypeIdFullTime = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdFullTime);
            this.configuration.Header.IntervalSubTypeIdQualifyingPeriod = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdQualifyingPeriod);
            this.configuration.Header.IntervalSubTypeIdStaggeredWorkingHours = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdStaggeredWorkingHours);
            this.ourReasonIds = new Dictionary<int, int>();
            foreach (RuleIntervalConfig ruleIntervalConfig in this.config.RuleIntervalConfigs)
            {
                // Configs without a reason are skipped, and a reason shared by several configs is
                // stored only once.
                if (ruleIntervalConfig.ReasonId != null && !ourReasonIds.ContainsKey((int)ruleIntervalConfig.ReasonId))
                {
                    ourReasonIds.Add((int)ruleIntervalConfig.ReasonId, (int)ruleIntervalConfig.ReasonId);
                }
            }
        }
        /// <summary>
        /// For every work day whose planned attendance is shorter than the configured full time working hours, the missing time is added
        /// as a this.configuration.Header.IntervalSubTypeIdPartTimeOvertime interval before the first and after the last planned interval of the day.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Only days with planned attendance intervals are visited; if that subtype is not
            // configured the list stays empty.
            List<int> intervalTypesToIterate = new List<int>();
            if (configuration.Header.IntervalSubTypeIdPlannedAttendance != null)
            {
                intervalTypesToIterate.Add((int)configuration.Header.IntervalSubTypeIdPlannedAttendance);
            }
            // The full-time setting is an ISO 8601 duration string, for example PT8H for eight
            // hours.
            TimeSpan tstimeSpanFullTime = XmlConvert.ToTimeSpan(configuration.Header.xmlCodedFullTimeWorkingHours);
            foreach (IWorkDay workDay in plannedSchedule.WorkDayList(intervalTypesToIterate))
            {
                TimeSpan spent = TimeSpan.Zero;
                TimeSpan missingTime = TimeSpan.Zero;

                EffectiveScheduleInterval firstSi = null;
                EffectiveScheduleInterval lastSi = null;

                // firstSi and lastSi are the first and last intervals in the enumeration order of
                // the day, and spent sums their lengths.
                foreach (EffectiveScheduleInterval nextInterval in workDay.List<EffectiveScheduleInterval>())
                {
                    if (firstSi == null)
                    {
                        firstSi = nextInterval;
                    }
                    lastSi = nextInterval;
                    spent += nextInterval.End.Subtract(nextInterval.Start);
                }
                if (spent < tstimeSpanFullTime)
                {
                    // The whole missing time is added on both sides of the day. With full time 8h
                    // and 6h planned, 08:00–14:00 gains 06:00–08:00 and 14:00–16:00.
                    missingTime = tstimeSpanFullTime - spent;
                    if (!object.ReferenceEquals(firstSi, null))
                    {

                        EffectiveScheduleInterval nextInterval = new EffectiveScheduleInterval()
                        {
                            Start = firstSi.Start.Subtract(missingTime),
                            End = firstSi.Start,
                            ResourceMembershipId = firstSi.ResourceMembershipId,
                            IntervalSubTypeId = (int)configuration.Header.IntervalSubTypeIdPartTimeOvertime,
                            IntervalStandardTypeId = null
                        };
                        effectiveSchedule.Add(nextInterval);
                        // Each new interval goes into the returned list and is also handed to the
                        // work day through ToAdd.
                        workDay.ToAdd(nextInterval);
                    }

                    if (!object.ReferenceEquals(lastSi, null))
                    {

                        EffectiveScheduleInterval nextInterval = new EffectiveScheduleInterval()
                        {
                            Start = lastSi.End,
                            End = lastSi.End.Add(missingTime),
                            ResourceMembershipId = lastSi.ResourceMembershipId,
                            IntervalSubTypeId = (int)configuration.Header.IntervalSubTypeIdPartTimeOvertime,
                            IntervalStandardTypeId = null
                        };
                        effectiveSchedule.Add(nextInterval);
                        workDay.ToAdd(nextInterval);
                    }
                }
                // Called once per day, after its intervals are no longer being enumerated.
                workDay.AfterEnumeration();
            }
            return effectiveSchedule;

        }
        /// <summary>
        /// Evaluation runs in a fixed order: extra attendance is computed, then staggered hours and
        /// overtime are taken from it, and their results are appended to the incoming intervals.
        /// </summary>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            TimeCollection extraAttendance = this.GetExtraAttendance(resultingIntervals, period);
            List<ResultingInterval> extraPayout = this.EvaluateExtraAttendance(ref extraAttendance, resultingIntervals, registrations, effectiveScheduleIntervals, period);
            resultingIntervals.AddRange(extraPayout);
            return resultingIntervals;
        }

        /// <summary>
        /// ExtraAttendance will be defined as Attendance Without PlannedAttendance.
        /// </summary>
        public override TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            TimeCollection attendance = base.GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdAttendance);
            TimeCollection plannedAttendance = base.GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            // Inverse(period) gives the gaps in planned attendance within the period. Attendance
            // 07:00–17:00 with plan 08:00–16:00 yields 07:00–08:00 and 16:00–17:00.
            TimeCollection extraAttendance = attendance.Intersect(plannedAttendance.Inverse(period));
            return extraAttendance;
        }
        /// <summary>
        /// Converts extra attendance into staggered working hours when the qualifying-period time
        /// is shorter than planned attendance, up to the shortfall. The converted time is then
        /// removed from extraAttendance.
        /// </summary>
        private List<ResultingInterval> EvaluateStaggeredWorkingHours(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            List<ResultingInterval> resultingIntervals = new List<ResultingInterval>();
            // Both subtype ids are needed; without either one no staggered intervals are produced
            // and extraAttendance is left as it is.
            if (configuration.Header.IntervalSubTypeIdQualifyingPeriod == null ||
                configuration.Header.IntervalSubTypeIdStaggeredWorkingHours == null
               )
            {
                // Feature not configured, return.
                return resultingIntervals;
            }
            TimeSpan tsAttendanceInMqPeriod = TimeSpan.Zero;
            TimeCollection attendanceInQp = null;
            TimeSpan tsPlannedAttendance = TimeSpan.Zero;
            TimeCollection plannedAttendance = null;

            attendanceInQp = new TimeCollection((
                from r in absenceAndAttendanceIntervals
                where r.IntervalSubTypeId == (int)configuration.Header.IntervalSubTypeIdQualifyingPeriod
                select new TimeEntry(r.Start, r.End)
                ).ToList().ToArray());
            tsAttendanceInMqPeriod = attendanceInQp.Duration;
            plannedAttendance = base.GetIntervals(absenceAndAttendanceIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            tsPlannedAttendance = plannedAttendance.Duration;

            // No shortfall means nothing to make up, and extraAttendance is not reduced.
            if (tsPlannedAttendance <= tsAttendanceInMqPeriod)
            {
                return resultingIntervals;
            }

            // Example: planned 8h and qualifying 7h leave 1h to cover from extra attendance.
            TimeSpan missingAttendance = tsPlannedAttendance - tsAttendanceInMqPeriod;
            foreach (TimeEntry extraEntry in extraAttendance)
            {
                // Measures the distance from each planned entry to the extra entry. The start of
                // the extra entry is used when the planned entry begins earlier, otherwise its
                // end. The closest planned entry wins.
                var nearest = plannedAttendance.List
                    .Select(e => new { Distance = e.D0 < extraEntry.D0 ? e.Distance(extraEntry.D0) : e.Distance(extraEntry.D1), TimeEntry = e })
                    .OrderBy((a, b) => a.Distance.CompareTo(b.Distance))
                    .Select(u => u.TimeEntry).FirstOrNull();
                // The amount taken is the smaller of the remaining shortfall and the length of
                // this extra entry.
                var missingDur = (missingAttendance < extraEntry.D1.Subtract(extraEntry.D0) ? missingAttendance : (extraEntry.D1.Subtract(extraEntry.D0)));
                System.DateTime newTimeStart;
                System.DateTime newTimeEnd;
                // Time is taken from the side of the extra entry that touches the planned block.
                // With plan 08:00–16:00, extra 16:00–18:00 and 1h missing, the result is
                // 16:00–17:00.
                if (nearest.D1 <= extraEntry.D0)
                {
                    newTimeStart = extraEntry.D0;
                    newTimeEnd = newTimeStart.Add(missingDur);
                }
                else if (extraEntry.D1 <= nearest.D0)
                {
                    newTimeEnd = extraEntry.D1;
                    newTimeStart = newTimeEnd.Subtract(missingDur);
                }
                else
                {
                    // An extra entry that overlaps its nearest planned entry produces no staggered
                    // interval.
                    continue;
                }
                resultingIntervals.Add(
                    new ResultingInterval()
                    {
                        Start = newTimeStart,
                        End = newTimeEnd,
                        IntervalSubTypeId = (int)configuration.Header.IntervalSubTypeIdStaggeredWorkingHours,
                        Length = missingDur,
                        IntervalStandardTypeId = null,
                        ReasonId = null
                    }
                );
                // The shortfall shrinks after each entry, so later entries can receive at most
                // what remains.
                missingAttendance -= missingDur;
            }
            TimeCollection tcStaggeredWorkingHours = new TimeCollection();
            foreach (ResultingInterval rint in resultingIntervals)
            {
                tcStaggeredWorkingHours.Add(new TimeEntry(rint.Start, rint.End));
            }
            // Staggered time is removed from extra attendance so the overtime stage cannot pay it
            // again.
            extraAttendance = extraAttendance.Intersect(tcStaggeredWorkingHours.Inverse(period));
            return resultingIntervals;
        }
        public override List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            List<ResultingInterval> extraPayout = new List<ResultingInterval>();
            // The staggered hours run first. They reduce extraAttendance, and their intervals
            // start the payout list.
            extraPayout = this.EvaluateStaggeredWorkingHours(ref extraAttendance, absenceAndAttendanceIntervals, registrations, effectiveScheduleIntervals, period);

            Dictionary<int, TimeCollection> intervals = new Dictionary<int, TimeCollection>();
            // Collects the padding intervals created by GetEffectiveSchedule, grouped by subtype.
            // Only the part-time overtime subtype matches, so there is at most one group.
            foreach (EffectiveScheduleInterval esi in effectiveScheduleIntervals)
            {
                if ((int)configuration.Header.IntervalSubTypeIdPartTimeOvertime == esi.IntervalSubTypeId)
                {
                    if (!intervals.TryGetValue(esi.IntervalSubTypeId, out TimeCollection timeCollection))
                    {
                        timeCollection = new TimeCollection();
                        intervals.Add(esi.IntervalSubTypeId, timeCollection);
                    }
                    timeCollection.Add(new TimeEntry(esi.Start, esi.End));
                }
            }
            TimeSpan fullTimeAttendance = TimeSpan.Zero;
            TimeCollection fullTimeTimeCollection = null;
            // When no full-time subtype is configured, fullTimeAttendance stays zero and staggered
            // hours are not counted either.
            if (configuration.Header.IntervalSubTypeIdFullTime != null)
            {
                fullTimeTimeCollection = new TimeCollection((
                    from r in absenceAndAttendanceIntervals
                    where r.IntervalSubTypeId == (int)configuration.Header.IntervalSubTypeIdFullTime
                    select new TimeEntry(r.Start, r.End)
                    ).ToList().ToArray());
                // Sum all FullTime + StaggeredWorkingHours
                foreach (TimeEntry entry in fullTimeTimeCollection.List)
                {
                    fullTimeAttendance += entry.D1.Subtract(entry.D0);
                }
                foreach (ResultingInterval entry in extraPayout)
                {
                    fullTimeAttendance += entry.End.Subtract(entry.Start);
                }
            }
            
                // The remaining allowance is the configured full time minus fullTimeAttendance,
                // and it is checked again for each entry.
                TimeSpan tsFullTimeAttendance = XmlConvert.ToTimeSpan(configuration.Header.xmlCodedFullTimeWorkingHours);
                foreach (KeyValuePair<int, TimeCollection> kvp in intervals)
                {
                    // Only extra attendance that lies inside the padding intervals is paid as
                    // overtime.
                    TimeCollection overtimeIntervalOutsideBest2For1 = extraAttendance.Intersect(kvp.Value);
                    foreach (TimeEntry entry in overtimeIntervalOutsideBest2For1)
                    {
                        var entryQwor = entry.D1.Subtract(entry.D0);
                        DateTime entryStart = entry.D0;
                        DateTime entryEnd = entry.D1;
                        // The entry is cut at the end so it fits the allowance. With 8h full time,
                        // 7h already counted and a 16:00–18:00 entry, the result is 16:00–17:00 of
                        // length 1h.
                        if (entryQwor > tsFullTimeAttendance - fullTimeAttendance)
                        {
                            var timeOver = entryQwor - (tsFullTimeAttendance - fullTimeAttendance);
                            entryQwor = tsFullTimeAttendance - fullTimeAttendance;
                            entryEnd = entryEnd.Subtract(timeOver);
                        }
                        // Once the allowance is used up, the trimmed length is zero or negative
                        // and the entry is skipped.
                        if (entryQwor > TimeSpan.Zero)
                        {
                            // The allowance is used before the reason check, so an entry dropped
                            // below still uses up its share.
                            fullTimeAttendance += entryQwor;
                            // Picks the registration with one of this rule's reasons that is
                            // closest in time. Registrations at or before the entry's start are
                            // measured to its start, later ones to its untrimmed end.
                            var nearest = registrations.Where(r => r.ReasonId != null && ourReasonIds.ContainsKey((int)r.ReasonId)).Select(r => new { Distance = r.Time <= entry.D0 ? entry.D0.Subtract(r.Time) : r.Time.Subtract(entry.D1), Registration = r }).OrderBy((a, b) => a.Distance.CompareTo(b.Distance)).Select(u => u.Registration).FirstOrNull();
                            // With this flag set, overtime is emitted only when a registration
                            // with a matching reason was found.
                            if (configuration.Header.emitOvertimeIntervalsIfReasonMatched)
                            {
                                if ((object.ReferenceEquals(nearest, null) || nearest.ReasonId == null) || !(ourReasonIds.ContainsKey((int)nearest.ReasonId)))
                                {
                                    continue;
                                }
                            }
                            extraPayout.Add(
                            new ResultingInterval()
                            {
                                Start = entryStart,
                                End = entryEnd,
                                IntervalSubTypeId = kvp.Key,
                                Length = entryQwor,
                                IntervalStandardTypeId = null,
                                ReasonId = nearest == null ? (int?)null : nearest.ReasonId
                            });
                        }
                    }
                }
                TimeCollection payedOvertimeIntervals = new TimeCollection();
                foreach (ResultingInterval rint in extraPayout)
                {
                    payedOvertimeIntervals.Add(new TimeEntry(rint.Start, rint.End));
                }
                // Removes all paid time, both staggered and overtime, from the extra attendance
                // returned through ref.
                extraAttendance = extraAttendance.Intersect(payedOvertimeIntervals.Inverse(period));
                return extraPayout;

        }
        /// <summary>
        /// The explicit interface members forward to the base class.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> standardIntervalMap)
        {
            base.SetStandardIntervalMap(standardIntervalMap);
        }
    }
}
