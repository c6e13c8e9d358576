/*
 * Computes a work time reduction from schedule intervals that earlier rules have already produced.
 * The constructor deserializes the configuration and remaps its three interval subtype ids through
 * the rule's reference map. Evaluate then sums the durations of the reference intervals and the
 * qualifying intervals and takes the smaller sum. It derives a number of reduction minutes from
 * that sum and appends one resulting interval to the list. Fractional minutes are carried in the
 * caller's status object, so a later Evaluate with the same status continues from the leftover.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

using LanvoTo.Rule.Helpers;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using PRITANEX.Collections;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.WorkTimeReduction
{
    public class WorkTimeReductionRule : BaseRule, IRule
    {
        /// <summary>
        /// Filled once in the constructor. Header refers to the same header object, so it sees the
        /// remapped ids.
        /// </summary>
        protected WorkTimeReductionRuleConfiguration configuration;
        protected WorkTimeReductionRuleConfigurationHeader Header { get; set; }

        public WorkTimeReductionRule(RuleConfig config, LocalizedTextCache textCache) : base(IntervalGroup.TimeReductions, config, textCache)
        {
            // Deserializes the rule's configuration text into the typed configuration;
            // ReMapReferences must run after this.
            configuration = DeSerialize<WorkTimeReductionRuleConfiguration>(this.config.Config);

            ReMapReferences();
            Header = configuration.Header;
        }

        /// <summary>
        /// Overwrites each stored subtype id with the id it maps to in the schedule interval type
        /// map, built from the config's references.
        /// </summary>
        protected void ReMapReferences()
        {
            var referenceMap = ReferenceMapCollection.Create(config.References);
            configuration.Header.IntervalSubTypeIdReferenceHours = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdReferenceHours);
            configuration.Header.IntervalSubTypeIdQualifyingHours = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdQualifyingHours);
            configuration.Header.IntervalSubTypeIdReusltingHours = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdReusltingHours);
        }

        public override List<ResultingInterval> Evaluate(object helper, List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            // The helper must be a WorkTimeReductionStatus. It holds the per-hour rates and the
            // carried fractional minutes shared across calls; any other non-null type throws
            // InvalidCastException.
            var status = (WorkTimeReductionStatus) helper;

            // All three subtype ids are required. If any one is missing, evaluation stops with a
            // localized configuration error.
            if (!configuration.Header.IntervalSubTypeIdReferenceHours.HasValue ||
                !configuration.Header.IntervalSubTypeIdQualifyingHours.HasValue ||
                !configuration.Header.IntervalSubTypeIdReusltingHours.HasValue)
                throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_ScheduleIntervalMissing"));

            var referenceHourString = resultingIntervals.Where(r => r.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdReferenceHours.Value).Select(r => new TimeEntry(r.Start, r.End)).ToList();
            TimeSpan referenceHours = new TimeCollection(referenceHourString.ToArray()).Duration;

            var qualifyHourString = resultingIntervals.Where(r => r.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdQualifyingHours.Value).Select(r => new TimeEntry(r.Start, r.End)).ToList();
            TimeSpan qualifyingHours = new TimeCollection(qualifyHourString.ToArray()).Duration;

            // When either sum is zero, nothing is added and the rest carry is left unchanged.
            if (qualifyingHours > TimeSpan.Zero && referenceHours > TimeSpan.Zero)
            {
                try
                {
                    // Uses the smaller of the two sums. For example, 6h qualifying against 8h
                    // reference gives 6h.
                    var calculatedQualifyingHours = qualifyingHours < referenceHours ? qualifyingHours : referenceHours;
                    // With 6h and MinutesPerHour = 2, this gives 12 whole-rate minutes.
                    var minutesToRestore = TimeSpan.FromMinutes(calculatedQualifyingHours.TotalHours*status.MinutesPerHour);

                    // With MinutesPerHourRest = 0.25 and 6h, the carry grows by 1.5.
                    status.CurrentAcumulatedRest += status.MinutesPerHourRest * calculatedQualifyingHours.TotalHours;


                    // The test is strict, so a carry of exactly 1.0 waits for a later call. Taking
                    // 1.5 from the example, 1 minute is added, giving 13, and 0.5 stays in the
                    // status.
                    if (status.CurrentAcumulatedRest > 1)
                    {
                        minutesToRestore = minutesToRestore.Add(TimeSpan.FromMinutes(Math.Truncate(status.CurrentAcumulatedRest)));
                        status.CurrentAcumulatedRest -= Math.Truncate(status.CurrentAcumulatedRest);
                    }

                    // Orders the qualifying entries by descending start and takes the first. This
                    // is the qualifying interval that starts latest.
                    var qualify = resultingIntervals.Where(r => r.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdQualifyingHours.Value)
                                                                .Select(r => new TimeEntry(r.Start, r.End))
                                                                .OrderBy((a, b) => b.D0.CompareTo(a.D0)).ToList().FirstOrNull();

                    // The reduction is placed so it ends where that latest qualifying interval
                    // ends and runs backwards by the computed minutes.
                    resultingIntervals.Add(new ResultingInterval
                    {
                        Start = qualify.D1.Subtract(minutesToRestore),
                        End = qualify.D1,
                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdReusltingHours.Value,
                        Length = minutesToRestore,
                        IntervalStandardTypeId = null,
                        ReasonId = null
                    });
                }
                catch (LocalizedRuleConfigurationException e)
                {
                    // Converts a localized rule exception into a RuleConfigurationException
                    // carrying the text looked up from its TextId.
                    string message = localizedTextCache.GetText(localizedTextCache.GetText(e.TextId));
                    throw new RuleConfigurationException(message);
                }
            }

            // Returns the same list instance it was given, with the new interval appended in
            // place.
            return resultingIntervals;
        }

        public WorkTimeReductionRuleConfiguration Configuration
        {
            get { return configuration; }
        }
    }
}
