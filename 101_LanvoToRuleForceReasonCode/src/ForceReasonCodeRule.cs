/*
 * Rejects registrations that have no reason code when they fall in disallowed schedule time. The
 * constructor deserializes the rule configuration, remaps the interval subtype ids, collects
 * reason ids and reads the check window lengths. PreProcessRegistrations then looks only at
 * registrations near the current time. Depending on the header flags, it rejects the first
 * offending batch by throwing RejectedRegistrationException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using PRITANEX.Collections;

namespace LanvoTo.Rule.Force.ReasonCode
{
    public class ForceReasonCodeRule : BaseRule, IRule
    {
        protected RuleConfiguration configuration;
        /// <summary>
        /// Key and value are the same reason id; the dictionary serves as a distinct set of the
        /// interval configs' reason ids.
        /// </summary>
        private Dictionary<int, int> ourReasonIds;

        protected RuleConfigurationHeader Header { get; set; }
        
        public ForceReasonCodeRule(RuleConfig config, LocalizedTextCache textCache) :
            base(IntervalGroup.Registration, config, textCache)
        {
            configuration = DeSerialize<RuleConfiguration>(this.config.Config);
            // Must run before Header is read, so the subtype ids used for filtering are the mapped
            // ones rather than the raw configured values.
            ReMapReferences();

            Header = configuration.Header;

            ourReasonIds = new Dictionary<int, int>();
            foreach (RuleIntervalConfig intervalConfig in this.config.RuleIntervalConfigs)
            {
                if (intervalConfig.ReasonId != null)
                {
                    // The guard keeps duplicate reason ids across interval configs from making Add
                    // throw.
                    if (!ourReasonIds.ContainsKey(intervalConfig.ReasonId.Value))
                    {
                        ourReasonIds.Add(intervalConfig.ReasonId.Value, intervalConfig.ReasonId.Value);
                    }
                }
            }
            // Both lengths must be given; if either is empty, both keep their one-minute defaults,
            // because field initializers run before this body. Values are xs:duration strings, so
            // "PT5M" gives five minutes.
            if (!string.IsNullOrEmpty(configuration.Header.preLength) && !string.IsNullOrEmpty(configuration.Header.postLength))
            {
                tsPreCheckLength = XmlConvert.ToTimeSpan(configuration.Header.preLength);
                tsPostCheckLength = XmlConvert.ToTimeSpan(configuration.Header.postLength);
            }
        }

        protected void ReMapReferences()
        {
            ReferenceMapCollection refMapCollection = ReferenceMapCollection.Create(config.References);

            // Each subtype id is replaced by its foreign-key counterpart from the reference map's
            // schedule interval type mapping.
            configuration.Header.IntervalSubTypeIdPlannedAttendance = refMapCollection
                    .GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                              configuration.Header.IntervalSubTypeIdPlannedAttendance);

            configuration.Header.IntervalSubTypeIdFlex = refMapCollection
                    .GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                              configuration.Header.IntervalSubTypeIdFlex);
        }

        private TimeSpan tsPreCheckLength = TimeSpan.FromMinutes(1);
        private TimeSpan tsPostCheckLength = TimeSpan.FromMinutes(1);

        public override void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            DateTime currentTime = DateTime.Now;
            // Only registrations strictly inside now minus pre to now plus post are checked. With
            // the defaults and now at 10:00, 10:00:30 is checked but 10:01:00 is not.
            DateTime preCheckTime = currentTime.Subtract( tsPreCheckLength );
            DateTime postCheckTime = currentTime.Add( tsPostCheckLength );

            // Registrations that already carry a reason id are never rejected.
            List<Registration> regsToCheck = registrations.Where( r => r.Time > preCheckTime && r.Time < postCheckTime && ! r.ReasonId.HasValue ).ToList();
            if ( regsToCheck.Count == 0 )
                return;

            // The planned attendance intervals
            TimeCollection plannedAttendance = new TimeCollection( effectiveScheduleIntervals
                                                                       .Where( e => e.IntervalSubTypeId == Header.IntervalSubTypeIdPlannedAttendance.Value )
                                                                       .Select( e => new TimeEntry( e.Start, e.End ) ).ToList().ToArray() );

            // The flex intervals, if any
            TimeCollection flexIntervals = new TimeCollection();
            // Without a flex subtype, flexIntervals stays an empty collection, so both checks
            // still work against planned attendance alone.
            if ( Header.IntervalSubTypeIdFlex.HasValue )
                flexIntervals = new TimeCollection( effectiveScheduleIntervals
                                                        .Where( e => e.IntervalSubTypeId == Header.IntervalSubTypeIdFlex.Value )
                                                        .Select( e => new TimeEntry( e.Start, e.End ) ).ToList().ToArray() );

            // The absence check runs first. When both flags are set, a failing absence check
            // throws before extra time is examined.
            if ( Header.checkAbsence )
            {
                // Takes the planned attendance left after removing its overlap with flex, using
                // the inverse within period. A registration strictly inside that fixed time,
                // excluding interval edges, is rejected.
                var badRegistrationInterval = plannedAttendance.Intersect( plannedAttendance.Intersect( flexIntervals ).Inverse(period) );
                List<Registration> badRegistrations = regsToCheck
                    .Where( r => badRegistrationInterval.IsPointIntersectingExclusive(r.Time) )
                    .ToList();
                if ( badRegistrations.Count > 0 )
                {
                    var message = string.Format("Registrering i fasttidsintervall");
                    throw new RejectedRegistrationException(message);
                }
            }
            // Registrations outside the union of planned and flex time count as extra time. This
            // test is inclusive, so a registration exactly on an interval edge passes.
            if ( Header.checkExtraTime)
            {
                TimeCollection plannedAndFlex = plannedAttendance.Union(flexIntervals);
                List<Registration> regsInExtraTime = regsToCheck
                    .Where( r => ! plannedAndFlex.IsPointIntersecting( r.Time) )
                    .ToList();

                if ( regsInExtraTime.Count > 0 )
                {
                    var message = string.Format("Registrering i övertidsintervall utan orsakskod.");
                    throw new RejectedRegistrationException(message);
                }
            }
        }

        /// <summary>
        /// The explicit IRule members just forward to the BaseRule implementations.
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
