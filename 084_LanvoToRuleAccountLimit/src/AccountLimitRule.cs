/*
 * Checks one account against a configured time limit and, when the limit is crossed, produces
 * correcting account transactions and an optional warning. The constructor deserializes the
 * configuration, maps its account and interval-subtype references to local keys and parses the
 * limit once. VerifyAccountLimitAndTransfer then runs its gates in a fixed order (schedule border,
 * account presence, limit comparison) and returns the shared empty list at the first gate that
 * fails. Otherwise it builds the transfer transactions in order, raises the warning and stamps
 * each transaction with the time and membership passed in.
 */
using System.Collections.Generic;
using System.Xml;
using PRITANEX.Collections;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Account.Limit
{
    public class AccountLimitRule : BaseRule, IRule
    {
        private AccountLimitRuleConfiguration configuration;
        private System.TimeSpan limitTs = System.TimeSpan.Zero;
        /// <summary>
        /// Every early return in VerifyAccountLimitAndTransfer hands out this same instance, so
        /// callers must not add to it.
        /// </summary>
        readonly private List<AccountTransactionWithOptIntervals> EmptyTransactions = new List<AccountTransactionWithOptIntervals>(0);

        public AccountLimitRule(RuleConfig config, PRITANEX.Localization.LocalizedTextCache textCache) : base(IntervalGroup.Transaction, config, textCache)
        {
            this.configuration = base.DeSerialize<AccountLimitRuleConfiguration>(this.config.Config);
            ReferenceMapCollection referenceMaps = ReferenceMapCollection.Create(this.config.References);

            // Stored configuration IDs are replaced by the keys the reference map gives for them;
            // accountToLimit, transferAccount and diffAccount all go through the account map.
            this.configuration.Header.accountToLimit = referenceMaps.GetMapFk(ReferenceMapCollection.AccountMap, this.configuration.Header.accountToLimit);
            this.configuration.Header.transferAccount = referenceMaps.GetMapFk(ReferenceMapCollection.AccountMap, this.configuration.Header.transferAccount);
            this.configuration.Header.diffAccount = referenceMaps.GetMapFk(ReferenceMapCollection.AccountMap, this.configuration.Header.diffAccount);
            // The limit is an XML duration string, for example PT10H for ten hours. It is parsed
            // once here, so a malformed value makes construction throw rather than each
            // verification.
            this.limitTs = System.Xml.XmlConvert.ToTimeSpan(this.configuration.Header.limitXmlCoded);
            this.configuration.Header.IntervalSubTypeIdBorder = referenceMaps.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdBorder);
        }

        public override int GetOrder()
        {
            return this.configuration.Header.calcOrder;
        }

        public override List<AccountTransactionWithOptIntervals> VerifyAccountLimitAndTransfer(IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, System.DateTime accountTime)
        {
            // A configured border subtype makes the check schedule-driven. It proceeds only if the
            // work day has a border interval work pass and the provider's schedule from From to
            // End holds an interval of that subtype.
            if (IsVerifyActivatedBySchedule() && (!workDay.HasBorderIntervalWorkPass || !IsVerifyScheduled(contractWorkpassProvider)))
                return EmptyTransactions;

            if (!IsThereAnAccountToCheck(accountTransactions))
                return EmptyTransactions;

            AccountTransaction accountDiff = GetAccountDiffOrNull(GetAccumulatedValue(contractWorkpassProvider, accountTransactions));
            if (accountDiff == null)
                return EmptyTransactions;

            // Transactions are added in a fixed order: transfer account, then diff account, then
            // the raw diff on the limited account itself, which is added whenever either transfer
            // account is configured.
            List<AccountTransactionWithOptIntervals> returnTransactions = new List<AccountTransactionWithOptIntervals>();
            TransferAbsoluteValueIfActive(returnTransactions, accountDiff);
            TransferNegatedValueIfActive(returnTransactions, accountDiff);
            TransferDiffValueIfActive(returnTransactions, accountDiff);
            // This step is reached only when the limit was actually crossed.
            GenerateWarningIfActivate(workDay);

            SetKeyValues(returnTransactions, resourceMembershipId, accountTime);
            return returnTransactions;
        }

        private bool IsVerifyActivatedBySchedule()
        {
            return configuration.Header.IntervalSubTypeIdBorder != null;
        }

        private bool IsVerifyScheduled(IContractWorkpassProvider contractWorkpassProvider)
        {
            return contractWorkpassProvider.GetScheduleIntervals(contractWorkpassProvider.From, contractWorkpassProvider.End).Any(
                e => e.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdBorder);
        }

        private bool IsThereAnAccountToCheck(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions)
        {
            if (configuration.Header.accountToLimit == null)
                return false;
            // With a border subtype the check goes ahead even if no transaction for the account
            // was posted today; GetAccumulatedValue then uses the stored amount alone.
            if (configuration.Header.IntervalSubTypeIdBorder != null)
                return true;
            return accountTransactions.ContainsKey((int)configuration.Header.accountToLimit);
        }

        private System.TimeSpan GetAccumulatedValue(IContractWorkpassProvider contractWorkpassProvider, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions)
        {
            System.TimeSpan accumulatedValue;
            int accountId = (int)configuration.Header.accountToLimit;

            // The result is the stored accumulated amount plus today's pending amount for the
            // account, if there is one; for example, 8h stored and 4h today gives 12h.
            if (accountTransactions.ContainsKey(accountId))
                accumulatedValue = contractWorkpassProvider.GetAccumulatedAmount(accountId) + (System.TimeSpan)accountTransactions[accountId].TimeAmount;
            else
                accumulatedValue = contractWorkpassProvider.GetAccumulatedAmount(accountId);

            return accumulatedValue;
        }

        private AccountTransaction GetAccountDiffOrNull(System.TimeSpan accumulatedValue)
        {
            // && binds tighter than ||, so this reads as (max limit and above) or (min limit and
            // below), and a value equal to the limit yields null. With a max limit of 10h and 12h
            // accumulated, TimeAmount is -2h; with a min limit of 10h and 6h accumulated, it is
            // +4h.
            if (configuration.Header.maxLimit && accumulatedValue > limitTs || !configuration.Header.maxLimit && accumulatedValue < limitTs)
                return new AccountTransaction
                {
                    AccountId = (int)configuration.Header.accountToLimit,
                    TimeAmount = limitTs - accumulatedValue
                };

            return null;
        }

        private bool IsTransferActive()
        {
            return IsTransferAbsoluteValueActive() || IsTransferNegatedValueActive();
        }

        private bool IsTransferAbsoluteValueActive()
        {
            return configuration.Header.transferAccount != null;
        }

        private bool IsTransferNegatedValueActive()
        {
            return configuration.Header.diffAccount != null;
        }

        private void TransferDiffValueIfActive(List<AccountTransactionWithOptIntervals> transactions, AccountTransaction accountDiff)
        {
            if (IsTransferActive())
                transactions.Add(new AccountTransactionWithOptIntervals(accountDiff));
        }

        private void TransferAbsoluteValueIfActive(List<AccountTransactionWithOptIntervals> transactions, AccountTransaction accountDiff)
        {
            if (IsTransferAbsoluteValueActive())
                transactions.Add(new AccountTransactionWithOptIntervals(accountDiff.AbsoluteTimeAmount((int)configuration.Header.transferAccount)));
        }

        private void TransferNegatedValueIfActive(List<AccountTransactionWithOptIntervals> transactions, AccountTransaction accountDiff)
        {
            if (IsTransferNegatedValueActive())
                transactions.Add(new AccountTransactionWithOptIntervals(accountDiff.NegatedTimeAmount((int)configuration.Header.diffAccount)));
        }

        private void GenerateWarningIfActivate(IWorkDay workDay)
        {
            // The message text differs by limit direction, and a null Description is replaced by a
            // fixed placeholder text.
            if (configuration.Header.generateWarning)
            {
                if (configuration.Header.maxLimit)
                {
                    workDay.SetStatus(WorkpassStatus.ViolationRule, ViolationLevel.Warning, $@"Ett konto har ett värde som överstiger tillåtet värde. Regel: {configuration.Header.Description ?? "<Fältet beskrivning i regeln konto-begränsning är ej ifylld>"}");
                }
                else
                {
                    workDay.SetStatus(WorkpassStatus.ViolationRule, ViolationLevel.Warning, $@"Ett konto har ett värde som understiger tillåtet värde. Regel: {configuration.Header.Description ?? "<Fältet beskrivning i regeln konto-begränsning är ej ifylld>"}");
                }
            }
        }

        private void SetKeyValues(List<AccountTransactionWithOptIntervals> transactions, int? resourceMembershipId, System.DateTime accountTime)
        {
            // The same account time and resource membership are applied to every returned
            // transaction once all of them are built.
            transactions.ForEach(t =>
            {
                t.Time = accountTime;
                t.ResourceMembershipId = resourceMembershipId;
            });
        }
    }
}
