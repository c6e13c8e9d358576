/*
 * Turns configured source intervals into weighted time-bank intervals. Each term selects intervals
 * of one subtype and adds a copy whose Length is the source duration times the term's factor,
 * tagged with the header's result subtype. The constructor deserializes the configuration, picks
 * the evaluation group and remaps subtype ids. Evaluate then reads either the effective schedule
 * intervals or the intervals produced so far, and appends the copies to the input list.
 */
namespace LanvoTo.Rule.TimeBank
{
    using System;
    using System.Collections.Generic;
    using PRITANEX.Collections;
    using PRITANEX.Localization;
    using LanvoTo.Contracts;
    using LanvoTo.Items.Rubberband;
    using LanvoTo.Rule.Base;
    using LanvoTo.WebTime.Bocif;
    using Registration = LanvoTo.Contracts.Registration;

    public class TimeBankRule : BaseRule, IRule
    {
        private TimeBankRuleConfiguration configuration;

        public TimeBankRule(RuleConfig config, LocalizedTextCache textCache) : 
                base(IntervalGroup.AfterAllRules, config, textCache)
        {
            configuration = this.DeSerialize<TimeBankRuleConfiguration>(this.config.Config);
            // Both flags are checked in turn, so when both are set the second group wins; with
            // neither set, the rule stays in AfterAllRules.
            if (configuration.Header.isSchemIntervalOvertimeBorder)
            {
                IntervalGroup = IntervalGroup.AfterAllScheduleAndCollisionRules;
            }
            if (configuration.Header.isSchemIntervalPartTimeOvertimeBorder)
            {
                IntervalGroup = IntervalGroup.AfterAllScheduleAndCollisionRules2;
            }

            // Stored subtype ids are replaced by their mapped counterparts from the config
            // references, for the result subtype and for every term, so Evaluate compares against
            // the mapped ids.
            var map = ReferenceMapCollection.Create(this.config.References);

            configuration.Header.IntervalSubTypeIdResult = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdResult);
            foreach (var term in configuration.terms)
            {
                term.IntervalSubTypeId = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, term.IntervalSubTypeId);        
            }
        }

        public override int GetOrder()
        {
            return configuration.Header.calcOrder;
        }

        /// <summary>
        /// Each term must have an IntervalSubTypeId, and the header must have a result subtype,
        /// because both are read with .Value. An interval selected by several terms yields one copy
        /// per term.
        /// </summary>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals,
            List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            PRITANEX.Shared.DateSet.TimeCollection period)
        {
            if (configuration.Header.intervalsFromEffectiveSchema)
            {
                TimeSpan len = TimeSpan.Zero;
                var newInterval = new List<ResultingInterval>();
                foreach (var term in configuration.terms)
                {
                    foreach (var x in effectiveScheduleIntervals.Where(i => i.IntervalSubTypeId == term.IntervalSubTypeId.Value))
                    {
                        len = x.End - x.Start;
                        newInterval.Add(new ResultingInterval()
                        {
                            Start = x.Start,
                            End = x.End,
                            IntervalSubTypeId = configuration.Header.IntervalSubTypeIdResult.Value,
                            Length = new TimeSpan(0, 0, (int)((decimal)((int)len.TotalSeconds) * term.factor))
                        });
                    }
                }

                // The caller's list is extended in place and the same instance is returned.
                resultingIntervals.AddRange(newInterval);

                return resultingIntervals;
            }

            TimeSpan length = TimeSpan.Zero;
            {
                var newInterval = new List<ResultingInterval>();
                foreach ( var term in configuration.terms)
                {
                    foreach (var x in resultingIntervals.Where(i => i.IntervalSubTypeId ==  term.IntervalSubTypeId.Value))
                    {
                        // A Length already set by an earlier rule takes precedence over the raw
                        // End minus Start span.
                        length = x.Length.HasValue ? x.Length.Value : x.End - x.Start;
                        newInterval.Add(new ResultingInterval()
                        {
                            Start = x.Start,
                            End = x.End,
                            IntervalSubTypeId = configuration.Header.IntervalSubTypeIdResult.Value,
                            Length = new TimeSpan(0, 0, (int)((decimal)((int)length.TotalSeconds) * term.factor))
                        });
                    }
                }

                // Copies are added only after the loops because resultingIntervals is being
                // enumerated, and appending inside the loop would throw. Adding them afterwards
                // also keeps this call's copies from being matched again by later terms.
                resultingIntervals.AddRange(newInterval);

                return resultingIntervals;
            }
        }

        /// <summary>
        /// These explicit IRule members forward to the base class implementations.
        /// </summary>
        string IRule.GetId() => base.GetId();
        IntervalGroup IRule.GetIntervalGroup() => base.GetIntervalGroup();
        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map) => base.SetStandardIntervalMap(map);
    }
}
