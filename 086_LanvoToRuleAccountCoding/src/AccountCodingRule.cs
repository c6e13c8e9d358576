/*
 * Moves time into or out of a result account until it reaches a border value. The constructor
 * deserializes the rule's XML configuration and replaces the stored account and reason ids with
 * the values GetMapFk returns from the rule's reference maps. Evaluate runs only for the
 * configured registration reason. It checks the result account against the border and the optional
 * start border, then walks the terms in order. For each qualifying source account it moves factor
 * times that account's time, clipped to what is left before the border, and mirrors the moved
 * amount onto an optional counterpart account.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Rule.Base;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using System.Xml.Serialization;
using System.IO;
using PRITANEX.Localization;
using PRITANEX.Collections;
using System.Xml;

namespace LanvoTo.Rule.AccountCoding
{
    public class AccountCodingRule : BaseRule, LanvoTo.Contracts.IRule
    {
        /// <summary>
        /// Deserialized once per rule instance; its ids have already been remapped before Evaluate
        /// reads them.
        /// </summary>
        private AccountCodingRuleConfiguration configuration;
        public AccountCodingRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.AccountCoding, config, textCache)
        {
            // The terms array is remapped in place, so each term's ids afterwards refer to mapped
            // accounts.
            this.configuration = this.DeSerialize<AccountCodingRuleConfiguration>(this.config.Config);
            ReferenceMapCollection m = ReferenceMapCollection.Create(this.config.References);
            configuration.Header.resultAccountId = m.GetMapFk(ReferenceMapCollection.AccountMap, configuration.Header.resultAccountId);
            configuration.Header.ruleActivatingRegistrationReasonCode = m.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, configuration.Header.ruleActivatingRegistrationReasonCode);
            foreach (var i in configuration.terms)
            {
                i.accountId = m.GetMapFk(ReferenceMapCollection.AccountMap, i.accountId);
                i.accountIdCounterPart = m.GetMapFk(ReferenceMapCollection.AccountMap, i.accountIdCounterPart);
            }
        }
        public override int GetOrder()
        {
            return this.configuration.Header.accountCodingOrder;
        }

        /// <summary>
        /// Mutates accountTransactions in place: it can add the result and counterpart accounts and
        /// adjusts the target, source and counterpart balances.
        /// </summary>
        public override void Evaluate(List<int?> registrationReasons, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, DateTime accountTime)
        {
            // A rule with no activating reason code runs for every registration.
            if (this.configuration.Header.ruleActivatingRegistrationReasonCode.HasValue && !registrationReasons.Contains(this.configuration.Header.ruleActivatingRegistrationReasonCode))
            {
                return;
            }
            if (!this.configuration.Header.resultAccountId.HasValue)
            {
                return;
            }
            // Terms are applied by ascending order value, not by array position.
            List<AccountCodingRuleTerm> terms = this.configuration.terms.OrderBy((AccountCodingRuleTerm a, AccountCodingRuleTerm b) => { return a.order.CompareTo(b.order); }).ToList<AccountCodingRuleTerm>();

            AccountTransactionWithOptIntervals target = null;
            // A missing result account starts from a new time account; it is stored now unless
            // addResultAccountIfNotZero defers that to the end of the method.
            if (!accountTransactions.TryGetValue(this.configuration.Header.resultAccountId.Value, out target))
            {
                target = AccountTransactionWithOptIntervals.CreateTimeAccount(this.configuration.Header.resultAccountId.Value, resourceMembershipId, accountTime);
                if (!this.configuration.Header.addResultAccountIfNotZero)
                {
                    accountTransactions.Add(this.configuration.Header.resultAccountId.Value, target);
                }
            }
            // The border is parsed with no empty check, unlike the start border, so it must hold
            // valid xs:duration text or XmlConvert throws.
            TimeSpan borderValue = System.Xml.XmlConvert.ToTimeSpan(this.configuration.Header.borderValueXMLCoded);
            TimeSpan startBorderValue = TimeSpan.Zero;
            if (!string.IsNullOrEmpty(this.configuration.Header.startBorderValueXMLCoded))
            {
                startBorderValue = System.Xml.XmlConvert.ToTimeSpan(this.configuration.Header.startBorderValueXMLCoded);
            }
            // Only the three Increase variants count as increases; every other operation is
            // handled as a decrease.
            bool isIncreaseOperation = false;
            switch (this.configuration.Header.operation)
            {
                case AccountCodingOperation.Increase:
                case AccountCodingOperation.IncreaseIfGreaterThanValue:
                case AccountCodingOperation.IncreaseIfLessThanValue:
                    isIncreaseOperation = true;
                    break;
                default:
                    break;
            }
            // A decrease only runs while the target is above the border, for example border 8h and
            // target 10h; a target of 8h returns.
            if (!isIncreaseOperation)
            {
                if (target.TimeAmount.Value <= borderValue)
                {
                    return;
                }
            }
            if (isIncreaseOperation)
            {
                if (target.TimeAmount.Value >= borderValue)
                {
                    return;
                }
            }
            // The conditional variants also gate on the start border, which is zero when none is
            // configured: GreaterThan needs the target above it, LessThan needs it below.
            switch (this.configuration.Header.operation)
            {
                case AccountCodingOperation.IncreaseIfGreaterThanValue:
                case AccountCodingOperation.DecreaseIfGreaterThanValue:
                    if (target.TimeAmount.Value <= startBorderValue)
                    {
                        return;
                    }
                    break;
                case AccountCodingOperation.IncreaseIfLessThanValue:
                case AccountCodingOperation.DecreaseIfLessThanValue:
                    if (target.TimeAmount.Value >= startBorderValue)
                    {
                        return;
                    }
                    break;
                default:
                    break;
            }
            foreach (var i in terms)
            {
                if (i.accountId.HasValue)
                {
                    AccountTransactionWithOptIntervals factorAccount = null;
                    // Terms whose source account has no transaction in this evaluation are
                    // skipped.
                    if (accountTransactions.TryGetValue(i.accountId.Value, out factorAccount))
                    {
                        AccountTransactionWithOptIntervals factorAccountCounterPart = null;
                        // A missing counterpart account is created and stored here, so it exists
                        // even if the usage check below skips the term.
                        if (i.accountIdCounterPart.HasValue && !accountTransactions.TryGetValue(i.accountIdCounterPart.Value, out factorAccountCounterPart))
                        {
                            factorAccountCounterPart = AccountTransactionWithOptIntervals.CreateTimeAccount(i.accountIdCounterPart.Value, resourceMembershipId, accountTime);
                            accountTransactions.Add(i.accountIdCounterPart.Value, factorAccountCounterPart);
                        }
                        // A continue inside this switch skips to the next term; any usage other
                        // than the two zero checks skips the term.
                        switch (i.usage)
                        {
                            case AccountCodingTermUsage.IfGreaterThanZero:
                                if (factorAccount.TimeAmount.Value <= TimeSpan.Zero) continue;
                                break;
                            case AccountCodingTermUsage.IfLessThanZero:
                                if (factorAccount.TimeAmount.Value >= TimeSpan.Zero) continue;
                                break;
                            default:
                                continue;
                        }
                        
                        if (isIncreaseOperation)
                        {
                            // The source's time scaled by the term factor is what the target would
                            // receive.
                            AccountTransactionWithOptIntervals opTransaction = factorAccount.Multiply(i.factor);//operation on the target account --> reverted
                            if (borderValue - target.TimeAmount.Value < opTransaction.TimeAmount)
                            {
                                // Rest is the fraction of the scaled amount that fits below the
                                // border: border 4h, target 1h, source 3h with factor 2 gives 6h,
                                // so rest = 3h / 6h = 0.5.
                                decimal rest = (decimal)((borderValue - target.TimeAmount.Value).TotalSeconds / opTransaction.TimeAmount.Value.TotalSeconds);
                                AccountTransactionWithOptIntervals.Tuple parts = opTransaction.GetParts(rest);
                                target.Add(parts.First);//add correct factor result on target (assume factor of 1 and only use maximal allowed intervals)
                                // Dividing the moved part by the factor takes back from the source
                                // its unscaled share; in the example that is 3h / 2 = 1.5h.
                                accountTransactions[i.accountId.Value].Add(parts.First.Multiply(-1 / i.factor));//subtract exact time amount on source (assume factor of 1 and only use maximal allowed intervals)
                                if(!object.ReferenceEquals(factorAccountCounterPart, null))
                                {
                                    factorAccountCounterPart.Add(parts.First);
                                }
                            }
                            else
                            {
                                target.Add(opTransaction);
                                if (!object.ReferenceEquals(factorAccountCounterPart, null))
                                {
                                    factorAccountCounterPart.Add(opTransaction);
                                }
                                accountTransactions[i.accountId.Value].Add(opTransaction.Multiply(-1 / i.factor));
                            }
                        }
                        else
                        {
                            // In the decrease branch the scaled amount is subtracted from the
                            // target, while the counterpart still receives it with a positive
                            // sign.
                            AccountTransactionWithOptIntervals opTransaction = factorAccount.Multiply(i.factor);//the opposite operation on the target account --> reverted
                            if (target.TimeAmount.Value - borderValue < opTransaction.TimeAmount)
                            {
                                // Rest is the fraction that fits above the border: target 10h,
                                // border 8h and a scaled amount of 4h give 2h / 4h = 0.5.
                                decimal rest = (decimal)((target.TimeAmount.Value - borderValue).TotalSeconds / opTransaction.TimeAmount.Value.TotalSeconds);
                                AccountTransactionWithOptIntervals.Tuple parts = opTransaction.GetParts(rest);
                                target.Add(parts.First.Multiply(-1));//add correct factor result on target (assume factor of 1 and only use maximal allowed intervals)
                                accountTransactions[i.accountId.Value].Add(parts.First.Multiply(-1 / i.factor));//subtract exact time amount on source (assume factor of 1 and only use maximal allowed intervals)
                                if (!object.ReferenceEquals(factorAccountCounterPart, null))
                                {
                                    factorAccountCounterPart.Add(parts.First);
                                }
                            }
                            else
                            {
                                target.Add(opTransaction.Multiply(-1));
                                if (!object.ReferenceEquals(factorAccountCounterPart, null))
                                {
                                    factorAccountCounterPart.Add(opTransaction);
                                }
                                accountTransactions[i.accountId.Value].Add(opTransaction.Multiply(-1 / i.factor));
                            }
                        }
                    }
                }
            }
            // This only applies when the target was newly created above; an existing result
            // account is already in the dictionary.
            if(this.configuration.Header.addResultAccountIfNotZero && !accountTransactions.ContainsKey(this.configuration.Header.resultAccountId.Value))
            {
                if (target.TimeAmount.HasValue
                    && target.TimeAmount.Value != TimeSpan.Zero)
                {
                    accountTransactions.Add(this.configuration.Header.resultAccountId.Value, target);
                }
            }
        }


        /// <summary>
        /// The explicit IRule members forward to BaseRule.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> statndardIntervalMap)
        {
            base.SetStandardIntervalMap(statndardIntervalMap);
        }
    }
}
