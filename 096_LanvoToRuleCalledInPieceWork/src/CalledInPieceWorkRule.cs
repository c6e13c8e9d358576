/*
 * Turns a stored rule configuration into a rule object: the constructor deserializes the
 * configuration text, remaps the ids in each reason-account pair through the reference maps
 * supplied with the configuration, and keeps the header for later use.
 */
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.CalledIn.PieceWork
{
    /// <summary>
    /// Rule for call-in compensation per occasion.
    /// </summary>
    public class CalledInPieceWorkRule : BaseRule, IRule
    {
        protected CalledInPieceWorkRuleConfiguration configuration;

        protected CalledInPieceWorkRuleConfigurationHeader Header { get; set; }

        public CalledInPieceWorkRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.CalledInPieceWorkRule, config, textCache)
        {
            // deserialize rule configuration
            configuration = DeSerialize<CalledInPieceWorkRuleConfiguration>(this.config.Config);

            // Must follow deserialization, since remapping reads and rewrites the pairs held in
            // configuration.
            ReMapReferences();
            Header = configuration.Header;
        }

        /// <summary>
        /// Rewrites each pair in place: reasonId goes through the registration-reason map and
        /// accountId through the account map, so later readers of configuration see the mapped ids.
        /// A null ReasonAccounts array leaves nothing to remap, and the method returns early.
        /// </summary>
        protected void ReMapReferences()
        {
            ReferenceMapCollection rm = ReferenceMapCollection.Create(config.References);

            if (configuration.ReasonAccounts == null)
            {
                return;
            }

            foreach (var x in configuration.ReasonAccounts)
            {

                x.reasonId = rm.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, x.reasonId);
                x.accountId = rm.GetMapFk(ReferenceMapCollection.AccountMap, x.accountId);
            }
        }

        /// <summary>
        /// Returns the resulting intervals unchanged
        /// </summary>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {


            return resultingIntervals;
        }
    }
}
