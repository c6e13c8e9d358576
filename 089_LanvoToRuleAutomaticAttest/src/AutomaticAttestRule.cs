/*
 * Turns a serialized configuration into two sets of schedule interval subtype ids: ones that must
 * appear on a work day and ones that must not. A day that satisfies both is approved. The
 * constructor deserializes, replaces a null rule list with an empty array, and remaps each subtype
 * id through the configuration's references. Only then does it fill the sets, so the sets hold
 * remapped ids. Validate compares the day's resulting intervals against those sets and otherwise
 * leaves the day's status alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Automatic.Attest
{
    public class AutomaticAttestRule : BaseRule, IRule
    {
        protected RuleConfiguration configuration;
        protected ConfigurationHeader Header { get; set; }
        /// <summary>
        /// Only the keys of both dictionaries are read; Validate never uses the stored values.
        /// </summary>
        private Dictionary<int, int> hasToExist = new Dictionary<int,int>();
        private Dictionary<int, int> mustNotExist = new Dictionary<int, int>();

        public AutomaticAttestRule(
            RuleConfig config,
            PRITANEX.Localization.LocalizedTextCache textCache) :
			base(IntervalGroup.IntervalType_Violation, config, textCache)
        {
            configuration = DeSerialize<RuleConfiguration>(this.config.Config);
            if (configuration.IntervalRules == null)
            {
                // An empty array lets ReMapReferences and the loop below run without a null check.
                configuration.IntervalRules = new IntervalRule[0];
            }
            ReMapReferences();
            this.Header = configuration.Header;

            foreach (var r in configuration.IntervalRules)
            {
                // Rules with a null subtype id are skipped, and so are repeated ids. As a result,
                // each id counts once in the required total compared in Validate.
                if (r.intervalAttestRule == IntervalAttestRule.HasToExist)
                {
                    if (r.intervalSubtypeId != null && !hasToExist.ContainsKey(r.intervalSubtypeId.Value))
                    {
                        hasToExist.Add(r.intervalSubtypeId.Value, r.intervalSubtypeId.Value);
                    }
                }
                else if (r.intervalAttestRule == IntervalAttestRule.MustNotExist)
                {
                    if (r.intervalSubtypeId != null && !mustNotExist.ContainsKey(r.intervalSubtypeId.Value))
                    {
                        mustNotExist.Add(r.intervalSubtypeId.Value, 0);
                    }
                }
                else
                {
                    // Any attest rule value other than the two handled ones stops construction of
                    // the rule.
                    throw new InvalidOperationException("Unknown attest rule in Automaticattestrule.");
                }
            }
        }

        protected void ReMapReferences()
        {
            ReferenceMapCollection referenceMapCollection = ReferenceMapCollection.Create(config.References);

            foreach (IntervalRule intervalRule in configuration.IntervalRules)
            {
                // Replaces the stored id in place with the one mapped through the
                // ScheduleIntervalTypeMap of config.References. The sets built afterwards use
                // these mapped ids.
                intervalRule.intervalSubtypeId = referenceMapCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, intervalRule.intervalSubtypeId);
            }
        }

        public override void Validate(IWorkDay workDay, List<ResultingInterval> resultingIntervals)
        {
            // Example: required {5,7}, forbidden {9}. Intervals with subtypes 5,5,7 give result
            // [5,7], whose count of 2 equals the required count, and no forbidden id is present,
            // so the day is approved. Adding an interval with subtype 9 blocks approval. With both
            // sets empty, every day is approved.
            List<int> result = resultingIntervals.Where(ri => hasToExist.ContainsKey(ri.IntervalSubTypeId)).Select(ri => ri.IntervalSubTypeId).Distinct().ToList();
            List<int> resultNotExists = resultingIntervals.Where(ri => mustNotExist.ContainsKey(ri.IntervalSubTypeId)).Select(ri => ri.IntervalSubTypeId).Distinct().ToList();


            if (resultNotExists.Count == 0 && result.Count == hasToExist.Count)
            {
                workDay.SetStatus(WorkpassStatus.Approved, ViolationLevel.Violation_Information, "Dagen behöver ej attesteras.");
            }
        }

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

    public class RuleConfiguration
    {
        public int? dummyId;
        public ConfigurationHeader Header;
        public IntervalRule[] IntervalRules;

        public RuleConfiguration() { }
    }

    public class ConfigurationHeader
    {
        public int? dummyId;
        public string Description;


        public ConfigurationHeader() { }
    }

    public class IntervalRule
    {
        public int? dummyId;
        public int? intervalSubtypeId;
        public IntervalAttestRule intervalAttestRule;

        public IntervalRule() { }
    }
}
