/*
 * Books a fixed amount of time to one account on days matched by a configured date set. The
 * constructor deserializes the stored configuration into TimeGeneratingRuleConfiguration. It then
 * rewrites the account id, and the id of each DateSetNamed in the date set, through the reference
 * maps, so Evaluate sees only mapped keys. Evaluate tests the workpass start against the date set
 * and adds one time transaction of the configured amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using PRITANEX.Shared.DateSet;

using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.TimeGenerating
{
    public class TimeGeneratingRuleConfiguration
    {
        public TimeGeneratingRuleConfigurationHeader Header;
    }

    public class TimeGeneratingRuleConfigurationHeader
    {
        public string Description;
        /// <summary>
        /// Evaluate reads this with .Value, so a rule is only usable once an account has been
        /// chosen.
        /// </summary>
        public int? ResultAccountId;
        public int CalcOrder;
        /// <summary>
        /// Held as an XML duration string: "PT1H30M" is parsed by XmlConvert.ToTimeSpan in Evaluate
        /// into 1 hour 30 minutes.
        /// </summary>
        public string TimeAmount; // TimeSpan
        public DateSet DateInterval;
    }    

    public class TimeGeneratingRule : BaseRule, IRule
    {
        private TimeGeneratingRuleConfiguration configuration;

        public TimeGeneratingRule(RuleConfig config, PRITANEX.Localization.LocalizedTextCache textCache)
        : base(IntervalGroup.dummy, config, textCache)
        {
            // Deserialization has to come first, because the remapping below writes into the
            // object it produces.
            this.configuration = DeSerialize<TimeGeneratingRuleConfiguration>(this.config.Config);
            ReferenceMapCollection references = ReferenceMapCollection.Create(this.config.References); // An instance to create internal keys
            this.configuration.Header.ResultAccountId = references.GetMapFk(ReferenceMapCollection.AccountMap, this.configuration.Header.ResultAccountId);
            // Only entries that are DateSetNamed carry a named-period id; the as-cast skips any
            // other entry.
            foreach (PRITANEX.Shared.DateSet.DateSet d in this.configuration.Header.DateInterval.GetDateSetNamed())
            {
                PRITANEX.Shared.DateSet.DateSetNamed np = d as PRITANEX.Shared.DateSet.DateSetNamed;
                if (np != null)
                {
                    np.Id = references.GetMapFk(ReferenceMapCollection.NamedPeriodMap, np.Id);
                }
            }
        }

        public override void Evaluate(object helper,
                                      IContractWorkpassProvider contractWorkpassProvider,
                                      IWorkDay workDay,
                                      DateTime accountTime,
                                      IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions,
                                      int? resourceMembershipId,
                                      TimeCollection period)
        {
            // TIDGENERERING
            int accountId = this.configuration.Header.ResultAccountId.Value;

            TimeSpan timeAmount = XmlConvert.ToTimeSpan(this.configuration.Header.TimeAmount);

            // Proceed only if this day is defined
            DateTime checkEnd = contractWorkpassProvider.Start.AddMinutes(1); // extend by a minute
            // Only the one-minute window starting at the workpass start is enumerated, so just
            // that instant decides whether the day counts.
            TimeCollection tCollection = this.configuration.Header.DateInterval.Enumerate(new TimeCollection(contractWorkpassProvider.Start, checkEnd), false, false);

            // An existing entry for the account is kept as is; returning here also avoids the
            // exception Add would raise on a duplicate key.
            if (tCollection.IsEmpty || accountTransactions.ContainsKey(accountId))
            {
                return;
            }

            // The whole configured TimeAmount is booked at accountTime, with the given membership
            // id.
            accountTransactions.Add(accountId, new AccountTransactionWithOptIntervals(AccountTransactionWithOptIntervals.CreateTimeAccount(accountId,
                                                                                                                                            resourceMembershipId,
                                                                                                                                            accountTime,
                                                                                                                                            timeAmount)));
        }

        public override int GetOrder()
        {
            return this.configuration.Header.CalcOrder;
        }

        #region IRule Members

        /// <summary>
        /// These explicit IRule members only forward to BaseRule.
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
