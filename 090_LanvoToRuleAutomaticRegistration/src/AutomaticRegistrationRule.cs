/*
 * Adds assumed clock-in registrations for a day when the schedule holds planned attendance and no
 * absence rules it out. The constructor deserializes the stored configuration, then
 * `ReMapReferences` swaps the configured interval type id for its mapped value, so later filtering
 * compares against the mapped id. `PreProcessRegistrations` works on the caller's list and appends
 * new entries to it in place. It returns nothing and reports whether anything was added only
 * through the list.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using PRITANEX.Shared.DateSet;
using PRITANEX.Localization;
using PRITANEX.Collections;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Automatic.Registration
{
    using Registration = LanvoTo.Contracts.Registration;

    public class AutomaticRegistrationRule : BaseRule, IRule
    {
        #region Fields

        protected RuleConfiguration configuration;
        #endregion

        #region Specific

        protected RuleConfigurationHeader Header { get; set; }

        public AutomaticRegistrationRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.Schedule, config, textCache)
        {
            // `ReMapReferences` reads `this.configuration`, so deserialization has to come first.
            this.configuration = DeSerialize<RuleConfiguration>(this.config.Config);
            ReMapReferences();
            Header = this.configuration.Header;
        }

        protected void ReMapReferences()
        {
            // The map is built from this rule's own references, so the same stored id can resolve
            // differently per rule config.
            ReferenceMapCollection rr = ReferenceMapCollection.Create(this.config.References);

            // After this, `IntervalSubTypeIdPlannedAttendance` holds the mapped key, which is what
            // the planned-interval filter compares with.
            this.configuration.Header.IntervalSubTypeIdPlannedAttendance = rr.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);
        }

        public override void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            // With two or more registrations already present, the day is left as it is.
            if (registrations.Count > 1)
            {
                // Nothing to be done. There is at least one registration in the day already.
                return;
            }

            List<EffectiveScheduleInterval> planned = effectiveScheduleIntervals
                .Where(e => e.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedAttendance)
                .OrderBy((a, b) => a.Start.CompareTo(b.Start))
                .ToList();

            // Without a planned attendance interval there is no time to place a registration at.
            if (planned.Count == 0)
            {
                return;
            }

            // Closed absences are those whose End is not `DateTime.MaxValue`; any one of them
            // stops processing.
            List<EffectiveScheduleInterval> absences = effectiveScheduleIntervals
                .Where(e => IsAbsence(e.IntervalSubTypeId) && e.End != DateTime.MaxValue)
                .OrderBy((a, b) => a.Start.CompareTo(b.Start))
                .ToList();

            if (absences.Count > 0)
            {
                // Another planned event has already made the registration.
                return;
            }

            // Open-ended absences (End equal to `DateTime.MaxValue`) stop processing only when the
            // day has no registration at all; with exactly one registration the rule continues.
            absences = effectiveScheduleIntervals
                .Where(e => IsAbsence(e.IntervalSubTypeId) && e.End == DateTime.MaxValue)
                .OrderBy((a, b) => a.Start.CompareTo(b.Start))
                .ToList();

            if (absences.Count > 0 && registrations.Count == 0)
            {
                return;
            }

            // Planned is non-empty here, so first and last are both real intervals, and they are
            // the same one when only one exists.
            EffectiveScheduleInterval firstInterval = planned.FirstOrNull();
            EffectiveScheduleInterval lastInterval = planned[planned.Count - 1];

            // Create registrations
            if (planned.Count > 1)
            {
                // With several planned intervals, an existing registration at or before the first
                // interval's end counts as the arrival, and one at or after the last interval's
                // start counts as the departure.
                if (registrations.Where(r => r.Time <= firstInterval.End).ToList().Count == 0)
                {
                    registrations.Add(new Registration { AssumedDirection = RegistrationDirection.In, Direction = RegistrationDirection.In, IsDeleted = false, ReasonId = null, Time = firstInterval.Start });
                }

                if (registrations.Where(r => r.Time >= lastInterval.Start).ToList().Count == 0)
                {
                    registrations.Add(new Registration { AssumedDirection = RegistrationDirection.In, Direction = RegistrationDirection.In, IsDeleted = false, ReasonId = null, Time = lastInterval.End });
                }

            }
            else
            {
                DateTime end = firstInterval.End;
                TimeSpan diff = end.Subtract(firstInterval.Start);
                // For example, 08:00 to 17:00 gives 540 minutes, half is 270, so the limit is
                // 12:30.
                TimeSpan moveClockHands = TimeSpan.FromMinutes(Math.Round(diff.TotalMinutes / 2)); // divide the distance between start and stop for a day with morning half and afternoon half.
                DateTime limit = firstInterval.Start.Add(moveClockHands);

                // A registration exactly at the limit satisfies both this check and the next, so
                // neither half gets an added entry.
                if (registrations.Where(r => r.Time <= limit).ToList().Count == 0)
                {
                    registrations.Add(new Registration { AssumedDirection = RegistrationDirection.In, Direction = RegistrationDirection.In, IsDeleted = false, ReasonId = null, Time = firstInterval.Start });
                }
                if (registrations.Where(r => limit <= r.Time).ToList().Count == 0)
                {
                    registrations.Add(new Registration { AssumedDirection = RegistrationDirection.In, Direction = RegistrationDirection.In, IsDeleted = false, ReasonId = null, Time = lastInterval.End });
                }
            }
        }

        #endregion Specific

        #region IRule Members

        /// <summary>
        /// The explicit `IRule` members only forward to the base implementation.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> idMap)
        {
            base.SetStandardIntervalMap(idMap);
        }

        #endregion
    }
}
