/*
 * Builds flex windows around planned schedule intervals from a stored flex rule configuration. The
 * constructor deserializes the configuration, replaces missing reason and paid-by-flex arrays with
 * empty ones, and translates the stored interval type and reason ids through the rule's reference
 * map. It then fills the inherited fields and the flexIntervalTypes lookup before
 * InitializeCancelationReasons runs. GetEffectiveSchedule groups the configured flex intervals by
 * parent interval type, walks the planned work days, and appends a start window and an end window
 * for each matching interval whose position fits the flex interval's order flags.
 */
namespace LanvoTo.Rule.Flex
{
    using System;
    using System.Collections.Generic;

    using LanvoTo.Rule.Flex.Base;
    using LanvoTo.Contracts;
    using LanvoTo.Items.Rubberband;

    using PRITANEX.Localization;
    using PRITANEX.Collections;

    public class FlexRule : FlexRuleBase
    {
        /// <summary>
        /// Deserialized configuration; ReMapReferences rewrites ids inside its objects, and
        /// GetEffectiveSchedule reads flexIntervals from it on every call.
        /// </summary>
        protected FlexRuleConfiguration configuration;

        public FlexRule(RuleConfig config, LocalizedTextCache textCache)
            : base(config, textCache)
        {
            // Reads the raw configuration from this.config, which the base constructor has already
            // set from the config argument.
            configuration = DeSerialize<FlexRuleConfiguration>(this.config.Config);

            // A missing array becomes an empty one so that ReMapReferences and later readers can
            // loop without null checks; configuration and the inherited field then hold the same
            // array object.
            if (object.ReferenceEquals(configuration.flexCancelationReasons, null))
            {
                configuration.flexCancelationReasons = new FlexRuleIntervalReason[0];
            }
            flexCancelationReasons = configuration.flexCancelationReasons;

            if (object.ReferenceEquals(configuration.flexSelectionReasons, null))
            {
                configuration.flexSelectionReasons = new FlexRuleIntervalReason[0];
            }
            flexSelectionReasons = configuration.flexSelectionReasons;

            // Same empty-array default for the paid-by-flex entries, which ReMapReferences also
            // iterates.
            if (object.ReferenceEquals(configuration.resultingIntervalsPaidByFlex, null))
            {
                configuration.resultingIntervalsPaidByFlex = new FlexRuleResultingIntervalsPaidByFlex[0];
            }
            flexRuleResultingIntervalsPaidByFlex = configuration.resultingIntervalsPaidByFlex;

            // Must come after the empty-array defaults above, because it loops over those arrays,
            // and before the lookup below, which keys on the remapped flex subtype ids.
            ReMapReferences();

            Header = configuration.Header;
            // flexIntervals gets no empty-array default, so the stored configuration must contain
            // it: ReMapReferences and the loop below both iterate it.
            flexIntervals = configuration.flexIntervals;

            // Keys flexIntervalTypes by flex subtype; the first interval with a given flex subtype
            // wins and later ones are skipped. Unset plus and minus subtypes fall back to the flex
            // subtype, so flex 7 with no plus and minus 9 yields 7 → plus 7, minus 9.
            // IntervalSubTypeIdFlex.Value throws InvalidOperationException when that id has no
            // value.
            foreach (FlexRuleInterval i in flexIntervals)
            {
                if (!flexIntervalTypes.ContainsKey(i.IntervalSubTypeIdFlex.Value))
                {
                    flexIntervalTypes.Add(i.IntervalSubTypeIdFlex.Value,
                                                new ResultingIntervalSubTypeId()
                                                {
                                                    intervalSubTypeId = i.IntervalSubTypeIdFlex.Value,
                                                    IntervalSubTypePlusFlex = i.IntervalSubTypeIdPlusFlex.HasValue
                                                                                    ? i.IntervalSubTypeIdPlusFlex.Value
                                                                                    : i.IntervalSubTypeIdFlex.Value,
                                                    IntervalSubTypeMinusFlex = i.IntervalSubTypeIdMinusFlex.HasValue
                                                                                    ? i.IntervalSubTypeIdMinusFlex.Value
                                                                                    : i.IntervalSubTypeIdFlex.Value
                                                }
                                        );
                }
            }
            // Runs last, once the reason arrays have been assigned to the inherited fields.
            InitializeCancelationReasons();
        }

        /// <summary>
        /// Replaces each stored foreign key with the id the reference map built from
        /// config.References gives for it. The header ids, each flex interval's four subtypes and
        /// each paid-by-flex resulting subtype go through ScheduleIntervalTypeMap. Cancelation and
        /// selection reason ids go through RegistrationReasonMap. The configuration objects are
        /// changed in place.
        /// </summary>
        protected void ReMapReferences()
        {
            var referencMap = ReferenceMapCollection.Create(config.References);

            configuration.Header.IntervalSubTypeIdPlannedAttendance = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                                            configuration.Header.IntervalSubTypeIdPlannedAttendance);

            configuration.Header.IntervalSubTypeIdAttendance = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                                            configuration.Header.IntervalSubTypeIdAttendance);

            configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                                            configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan);

            foreach (FlexRuleInterval i in configuration.flexIntervals)
            {
                i.IntervalSubTypeIdFlex = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                i.IntervalSubTypeIdFlex);

                i.IntervalSubTypeIdParent = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                i.IntervalSubTypeIdParent);

                i.IntervalSubTypeIdMinusFlex = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                i.IntervalSubTypeIdMinusFlex);

                i.IntervalSubTypeIdPlusFlex = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                i.IntervalSubTypeIdPlusFlex);

            }

            foreach (FlexRuleIntervalReason reason in configuration.flexCancelationReasons)
            {
                reason.reasonId = referencMap.GetMapFk(ReferenceMapCollection.RegistrationReasonMap,
                                                        reason.reasonId);
            }

            foreach (FlexRuleIntervalReason reason in configuration.flexSelectionReasons)
            {
                reason.reasonId = referencMap.GetMapFk(ReferenceMapCollection.RegistrationReasonMap,
                                                        reason.reasonId);
            }

            foreach (FlexRuleResultingIntervalsPaidByFlex paidByFlex in configuration.resultingIntervalsPaidByFlex)
            {
                paidByFlex.IntervalSubTypeIdResultingInterval = referencMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                        paidByFlex.IntervalSubTypeIdResultingInterval);

            }
        }

        /// <summary>
        /// Appends the flex windows to the effectiveSchedule list passed in and returns that same
        /// list.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Create a dictionary with intervals to be checked keyed after intervalSubType.

            Dictionary<int, List<FlexRuleInterval>> intervals = new Dictionary<int,List<FlexRuleInterval>>();

            // Groups flex intervals by parent subtype; several flex intervals may share one
            // parent, and every one of them is applied to each planned interval of that parent
            // type.
            foreach (FlexRuleInterval interval in configuration.flexIntervals)
            {
                if (!intervals.ContainsKey(interval.IntervalSubTypeIdParent.Value))
                {
                    intervals.Add(interval.IntervalSubTypeIdParent.Value, new List<FlexRuleInterval>());
                }

                List<FlexRuleInterval> subInterval = intervals[interval.IntervalSubTypeIdParent.Value];

                subInterval.Add(interval);
            }

            // Make a list of the interval subtypes we shall look at and ask the iterator to only return these.

            List<int> intervalSubTypeIdParents = intervals.Select(i => i.Key).ToList();
            
            // The parent ids are handed to WorkDayList to narrow the days returned; each interval
            // is still checked against the dictionary below.
            foreach (IWorkDay day in plannedSchedule.WorkDayList(intervalSubTypeIdParents))
            {
                // Counts only intervals whose subtype has flex rules, so the position Order
                // computes from this index and day.Count is among those intervals.
                int intervalOrderer = 0;
                foreach (EffectiveScheduleInterval interval in day.List<EffectiveScheduleInterval>())
                {
                    if (intervals.ContainsKey(interval.IntervalSubTypeId))
                    {
                        IntervalSubTypeOrder order = Order(intervalOrderer++, day.Count);

                        List<FlexRuleInterval> subInterval = intervals[interval.IntervalSubTypeId];

 
                        foreach (FlexRuleInterval flex in subInterval)
                        {
                            FlexRuleRange startInterval = new FlexRuleRange(flex.StartInterval);
                            FlexRuleRange endInterval = new FlexRuleRange(flex.EndInterval);

                            // A flex interval applies when its intervalOrder flags share at least
                            // one of First, Last or Other with the position flags; a flex interval
                            // flagged First only skips an interval whose order carries only Other.
                            if (   (flex.intervalOrder & order & (IntervalSubTypeOrder.First))>0
                                || (flex.intervalOrder & order & (IntervalSubTypeOrder.Last))>0
                                || (flex.intervalOrder & order & (IntervalSubTypeOrder.Other))>0)
                            {
                               // Start window runs from Start minus PlusFlex to Start plus
                               // MinusFlex and is left out when both are zero; Start 08:00,
                               // PlusFlex 1 h and MinusFlex 30 min give 07:00 to 08:30.
                               if (! ((startInterval.PlusFlex.Ticks == 0) && (startInterval.MinusFlex.Ticks == 0)))
                                {
                                    effectiveSchedule.Add(new EffectiveScheduleInterval()
                                    {
                                        Start = interval.Start.Subtract(startInterval.PlusFlex),
                                        End = interval.Start.Add(startInterval.MinusFlex),
                                        ResourceMembershipId = interval.ResourceMembershipId,
                                        IntervalSubTypeId = flex.IntervalSubTypeIdFlex.Value
                                    });
                                }

                                // End window runs from End minus MinusFlex to End plus PlusFlex,
                                // so End 17:00 with MinusFlex 30 min and PlusFlex 1 h gives 16:30
                                // to 18:00. Both windows carry the flex subtype and the planned
                                // interval's resource membership.
                                if ( !((endInterval.MinusFlex.Ticks == 0) && (endInterval.PlusFlex.Ticks == 0)))
                                {
                                    effectiveSchedule.Add(new EffectiveScheduleInterval()
                                    {
                                        Start = interval.End.Subtract(endInterval.MinusFlex),
                                        End = interval.End.Add(endInterval.PlusFlex),
                                        ResourceMembershipId = interval.ResourceMembershipId,
                                        IntervalSubTypeId = flex.IntervalSubTypeIdFlex.Value
                                    });
                                }

                            }                         
                        }
                    }
                }
            }
            // The caller's list, now holding its original entries followed by the new windows.
            return effectiveSchedule;
        }
    }
}
