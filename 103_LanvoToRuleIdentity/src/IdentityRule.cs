/*
 * Turns a planned schedule and clock registrations into daily attendance results for the main
 * schedule group, using four configured interval sub type ids. The constructor deserializes the
 * stored configuration and remaps those ids through the rule's reference map, so every later
 * comparison uses the remapped values. GetIntervalsForGroup and GetEffectiveSchedule both look ids
 * up in the base class's interval2Default table. Evaluate appends planned, according-to-plan and
 * total attendance intervals to the caller's result list.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using ScheduleIntervalType = LanvoTo.Contracts.ScheduleIntervalType;

namespace LanvoTo.Rule.Identity
{

    /// <summary>
    /// Regel för Närvaro
    /// Denna regel används för daglig närvarokalkylering vid bestämd arbetstidsförläggning.
    /// </summary>
    public class IdentityRule : BaseRule, IRule
    {
        /// <summary>
        /// Filled once in the constructor, where its Header ids are overwritten with remapped
        /// values; after that it is only read.
        /// </summary>
        private IdentityRuleConfiguration configuration;

        public IdentityRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.MainSchedule, config, textCache)
        {
            configuration = DeSerialize<IdentityRuleConfiguration>(this.config.Config);

            var map = ReferenceMapCollection.Create(this.config.References); // Create internal config structure with references from database.

            // Each of the four header ids is passed through the schedule interval type map and
            // overwritten with the result. This is the same map the editor names for these fields.
            configuration.Header.IntervalSubTypeIdAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdAttendance);
            configuration.Header.IntervalSubTypeIdPlannedAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan);
            configuration.Header.IntervalSubTypeIdBreak = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdBreak);
        }

        #region Public met

        public override ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group)
        {
            List<ScheduleIntervalType> scheduleIntervals = new List<ScheduleIntervalType>();

            // Only the rule's own group gets interval types; any other group yields an empty
            // array.
            if (group == GetIntervalGroup())
            {
                // Planned attendance is offered only when three checks pass: its id is set,
                // interval2Default contains it, and that entry holds a standard type. Otherwise it
                // is left out. Attendance and attendance-according-to-plan are never offered here.
                if (configuration.Header.IntervalSubTypeIdPlannedAttendance.HasValue &&
                    interval2Default.ContainsKey(configuration.Header.IntervalSubTypeIdPlannedAttendance.Value) &&
                    interval2Default[configuration.Header.IntervalSubTypeIdPlannedAttendance.Value].HasValue)
                {
                    scheduleIntervals.Add(new ScheduleIntervalType()
                    {
                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                        IntervalStandardTypeId = interval2Default[configuration.Header.IntervalSubTypeIdPlannedAttendance.Value].Value
                    });
                }

                // The break type passes the same three checks as planned attendance.
                if (configuration.Header.IntervalSubTypeIdBreak.HasValue &&
                    interval2Default.ContainsKey(configuration.Header.IntervalSubTypeIdBreak.Value) &&
                    interval2Default[configuration.Header.IntervalSubTypeIdBreak.Value].HasValue)
                {
                    scheduleIntervals.Add(new ScheduleIntervalType()
                    {
                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value,
                        IntervalStandardTypeId = interval2Default[configuration.Header.IntervalSubTypeIdBreak.Value].Value
                    });
                }
            }

            return scheduleIntervals.ToArray();
        }

        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Stamps each interval in place with the standard type its sub type maps to, and a
            // mapped null is copied as null. Intervals whose sub type is absent from
            // interval2Default keep their current value, and the same list object is returned.
            foreach (var scheduleInterval in effectiveSchedule)
            {
                if (interval2Default.ContainsKey(scheduleInterval.IntervalSubTypeId))
                {
                    scheduleInterval.IntervalStandardTypeId = interval2Default[scheduleInterval.IntervalSubTypeId];
                }
            }

            return effectiveSchedule;
        }        

        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            // Collects all planned attendance intervals; it is intersected with the registrations
            // further down.
            TimeCollection plan = new TimeCollection();
            foreach (var es in effectiveScheduleIntervals)
            {
                // Compares against a nullable id, so if planned attendance is not configured no
                // interval matches and the plan stays empty.
                if (es.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedAttendance)
                {
                    plan.Add(new TimeEntry(es.Start, es.End));

                    // Remove break from total plan
                    EffectiveScheduleInterval EffectiveScheduleInterval = effectiveScheduleIntervals.Where(e => e.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdBreak && e.Length.HasValue && e.Start == es.Start && e.End == es.End).FirstOrNull();
                    // A break only counts when it has a Length and exactly the same Start and End
                    // as this planned interval; a break covering just part of the day does not
                    // match. Example: planned 08:00–17:00 with a matching break of Length 1:00
                    // gives Length 8:00.
                    if (EffectiveScheduleInterval == null)
                    {
                        // With no matching break, the interval's own Length is used if set, else
                        // End minus Start.
                        resultingIntervals.Add(
                        new ResultingInterval()
                        {
                            Start = es.Start,
                            End = es.End,
                            IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                            Length = es.Length.HasValue ? es.Length.Value : es.End.Subtract(es.Start)
                        });
                    }
                    else
                    {
                        resultingIntervals.Add(
                        new ResultingInterval()
                        {
                            Start = es.Start,
                            End = es.End,
                            IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                            Length = es.End.Subtract(es.Start).Subtract(EffectiveScheduleInterval.Length.Value)
                        });
                    }
                }
            }

            // The base class turns the registrations into attendance periods; these drive both
            // loops below.
            var attending = RegistrationAttendance(registrations);

            var intersecting = plan.Intersect(attending);

            // Each entry of the plan/attendance intersection becomes an according-to-plan
            // interval. If that id is not configured, .Value throws InvalidOperationException as
            // soon as there is any entry.
            foreach (var entry in intersecting.List)
            {
                resultingIntervals.Add(
                    new ResultingInterval()
                    {
                        Start = entry.D0,
                        End = entry.D1,
                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan.Value,
                        Length = entry.D1.Subtract(entry.D0)
                    });
            }

            // Every attendance period is also reported as total attendance, whether or not it lies
            // inside the plan. The same .Value rule applies to the attendance id.
            foreach (var entry in attending.List)
            {
                resultingIntervals.Add(
                    new ResultingInterval()
                    {
                        Start = entry.D0,
                        End = entry.D1,
                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdAttendance.Value,
                        Length = entry.D1.Subtract(entry.D0)
                    });
            }

            // Results are appended to the caller's list, which is returned rather than copied.
            return resultingIntervals;

        }

        /// <summary>
        /// Explicit interface members that forward to the base class implementation.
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

        #endregion

    }
}
