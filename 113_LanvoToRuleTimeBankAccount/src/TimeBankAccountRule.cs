/*
 * Computes one time-bank transaction for a single result account from other accounts'
 * transactions. The constructor deserializes the stored configuration and rewrites the result
 * account id and each term account id through the reference map built from the rule's references,
 * before any evaluation runs. Evaluate starts an empty time transaction on the result account. It
 * then adds each decimal-weighted term whose account is present in the input, and adds each unit
 * term either from a unit-amount source account or as a fixed duration. GetOrder exposes the
 * configured calculation order, and the IRule members forward to the base rule.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using PRITANEX.Localization;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.TimeBank.Account
{
    public class TimeBankAccountRule : LanvoTo.Rule.Base.BaseRule, IRule
    {
        TimeBankRuleConfiguration configuration;

        public TimeBankAccountRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.Time_Spans, config, textCache)
        {
            // The rest of the constructor dereferences configuration.Header and
            // configuration.terms directly, so the stored configuration must contain both.
            configuration = base.DeSerialize<TimeBankRuleConfiguration>(this.config.Config);

            Items.Rubberband.ReferenceMapCollection map =
                Items.Rubberband.ReferenceMapCollection.Create(this.config.References);

            // Konverterar mappning till lokalt värde.
            configuration.Header.resultAccountId =
                map.GetMapFk(Items.Rubberband.ReferenceMapCollection.AccountMap, configuration.Header.resultAccountId);

            foreach (TimeBankRuleTerm term in configuration.terms)
            {
                term.accountId =
                    map.GetMapFk(Items.Rubberband.ReferenceMapCollection.AccountMap, term.accountId);
            }

            // A missing unitTerms array is replaced by an empty one, which lets Evaluate loop over
            // it without a null check; terms get no such fallback.
            if (!ReferenceEquals(configuration.unitTerms, null))
            {
                foreach (TimeBankRuleUnitTerm unitTerm in configuration.unitTerms)
                {
                    unitTerm.accountId =
                        map.GetMapFk(Items.Rubberband.ReferenceMapCollection.AccountMap, unitTerm.accountId);
                }
            }
            else
            {
                configuration.unitTerms = new TimeBankRuleUnitTerm[0];
            }
        }

        public override int GetOrder()
        {
            return configuration.Header.calcOrder;
        }

        public override AccountTransactionWithOptIntervals Evaluate(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions,
            int? resourceMembershipId, DateTime accountTime)
        {
            // Requires a configured result account, because Header.resultAccountId.Value throws
            // InvalidOperationException when it is null.
            AccountTransactionWithOptIntervals accountTransaction =
                AccountTransactionWithOptIntervals.CreateTimeAccount(configuration.Header.resultAccountId.Value, resourceMembershipId, accountTime);
            AccountTransactionWithOptIntervals srcAccountTransaction;

            // Bearbeta alla termer
            foreach (TimeBankRuleTerm term in configuration.terms)
            {
                // A term contributes nothing if it has no account id or if its account has no
                // transaction in the input dictionary.
                if (term.accountId.HasValue && accountTransactions.TryGetValue(term.accountId.Value, out srcAccountTransaction))
                {
                    // Adderar.
                    accountTransaction.Add(srcAccountTransaction.Multiply(term.factor));
                }
            }

            TimeSpan factor;
            AccountTransactionWithOptIntervals srcAccountTransaction2;
            // Bearbeta alla unitTermer
            foreach (TimeBankRuleUnitTerm unitTerm in configuration.unitTerms)
            {
                // A null or empty factor skips the unit term entirely, including the
                // fixed-duration case below.
                if (string.IsNullOrEmpty(unitTerm.factor))
                    continue;

                // The factor is an XML Schema duration string, so "PT1H30M" parses to 1 hour 30
                // minutes. A malformed string throws FormatException before the account is looked
                // up.
                factor = System.Xml.XmlConvert.ToTimeSpan(unitTerm.factor);
                // There are three outcomes. A found unit-amount account is added after Multiply by
                // the duration. A found non-unit account, or a configured account missing from the
                // input, adds nothing. A term with no account adds the duration itself at
                // accountTime.
                if (unitTerm.accountId.HasValue && accountTransactions.TryGetValue(unitTerm.accountId.Value, out srcAccountTransaction2))
                {
                    // Konto typ
                    if (srcAccountTransaction2.IsUnitAmount)
                    {
                        // Adderar.
                        accountTransaction.Add(srcAccountTransaction2.Multiply(factor));
                    }
                }
                else if (!unitTerm.accountId.HasValue)
                {
                    accountTransaction.Add(accountTime, factor);
                }
            }

            return accountTransaction;
        }

        // Declare explicit interface member implementation for IRule
        #region IRule Members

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

    public class TimeBankRuleConfiguration
    {
        public int dummyId;
        public TimeBankRuleConfigurationHeader Header;
        public TimeBankRuleTerm[] terms;
        public TimeBankRuleUnitTerm[] unitTerms;
    }
    public class TimeBankRuleConfigurationHeader
    {
        public string Description;
        public int? resultAccountId;
        public int calcOrder;
    }
    public class TimeBankRuleTerm
    {
        public int dummyId;
        public int? accountId;
        // Typ skiftningsfaktor
        public decimal factor;
    }
    public class TimeBankRuleUnitTerm
    {
        public int dummyId;
        public int? accountId;
        public string factor;
    }
}
