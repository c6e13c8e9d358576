/*
 * Rounds the running balance of one time account to a configured minute step and posts the
 * difference. The constructor deserializes the configuration and remaps its stored reference ids.
 * VerifyAccountLimitAndTransfer first checks the optional schedule gate and that an account is
 * set. It then adds any pending transaction to the accumulated amount and has GetAccountDiffOrNull
 * compute the signed minute adjustment. The adjustment becomes up to three transactions, on the
 * rounded account, transferAccount and diffAccount, each stamped with the membership id and time.
 * Every early stop returns the shared empty list.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using PRITANEX.Collections;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using AccountTransaction = LanvoTo.Contracts.AccountTransaction;

namespace LanvoTo.Rule.Account.Rounding
{
    public class AccountRoundningRule : BaseRule, IRule
    {
        private AccountRoundingRuleConfiguration configuration;

        /// <summary>
        /// One zero-capacity list shared by every early return, so callers get this same instance
        /// whenever the rule has nothing to post.
        /// </summary>
        private readonly List<AccountTransactionWithOptIntervals> EmptyTransactions = new List<AccountTransactionWithOptIntervals>(0);

        public AccountRoundningRule(RuleConfig config)
            : base(IntervalGroup.EndFlexTime, config)
        {

            // The deserialized reference fields hold stored ids that are translated through the
            // reference maps below before any use.
            configuration = DeSerialize<AccountRoundingRuleConfiguration>(this.config.Config);

            var r = ReferenceMapCollection.Create(this.config.References);

            // Each reference id is replaced by GetMapFk through the map the editor declares for
            // that field: AccountMap for the three accounts, ScheduleIntervalTypeMap for the
            // border. Later comparisons and transactions therefore use the mapped ids.
            configuration.Header.accountToRoundOff = r.GetMapFk(ReferenceMapCollection.AccountMap, configuration.Header.accountToRoundOff);
            configuration.Header.transferAccount = r.GetMapFk(ReferenceMapCollection.AccountMap, configuration.Header.transferAccount);
            configuration.Header.diffAccount = r.GetMapFk(ReferenceMapCollection.AccountMap, configuration.Header.diffAccount);
            configuration.Header.IntervalSubTypeIdBorder = r.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdBorder);
        }

        public override int GetOrder()
        {
            // Returns calcOrder unchanged, the value set in the editor's calculation-order field.
            return configuration.Header.calcOrder;
        }

        public override List<AccountTransactionWithOptIntervals> VerifyAccountLimitAndTransfer(IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, DateTime accountTime)
        {
            // When a border subtype is set but no matching interval lies in the provider's
            // From..End range, nothing is posted; without a border this check is skipped.
            if (IsVerifyActivatedBySchedule() && !IsVerifyScheduled(contractWorkpassProvider))	// provide an optional limitation that will activate the rule
                return EmptyTransactions;
            if (!IsThereAnAccountToRoundOff())	// perform calculations only if there is an account to round off.
                return EmptyTransactions;

            // A null result means the step is 0 or 1, or the minutes already sit on a step
            // boundary.
            AccountTransaction accountDiff = GetAccountDiffOrNull(GetAccumulatedValue(contractWorkpassProvider, accountTransactions));
            if (accountDiff == null)
                return EmptyTransactions;
            List<AccountTransactionWithOptIntervals> transactions = new List<AccountTransactionWithOptIntervals>();

            // The call order fixes the list order: the rounded account first, then
            // transferAccount, then diffAccount. The list ends up with 0, 2 or 3 entries.
            TransferDiffValueIfActive			(transactions, accountDiff);
            TransferAbsoluteValueIfActive		(transactions, accountDiff);
            TransferNegatedValueIfActive		(transactions, accountDiff);

            // Time and membership id are set after all entries exist, so every entry gets the same
            // values.
            SetKeyValues(transactions, resourceMembershipId, accountTime);
            
            return transactions;
        }

        private bool IsVerifyActivatedBySchedule()
        {
            return configuration.Header.IntervalSubTypeIdBorder != null;
        }

        private bool IsVerifyScheduled(IContractWorkpassProvider contractWorkpassProvider)
        {
            // Looks for any schedule interval between the provider's From and End whose
            // IntervalSubTypeId equals the mapped border id.
            return contractWorkpassProvider.GetScheduleIntervals(contractWorkpassProvider.From, contractWorkpassProvider.End).Any(e => e.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdBorder);
        }

        private bool IsThereAnAccountToRoundOff()
        {
            return configuration.Header.accountToRoundOff != null;
        }

        private TimeSpan GetAccumulatedValue(IContractWorkpassProvider contractWorkpassProvider, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions)
        {
            // The balance is the provider's accumulated amount plus this pass's pending
            // transaction for the same account, if there is one; for example, 2:20 plus a pending
            // 0:17 gives 2:37. accountToRoundOff is non-null here because the caller checked
            // IsThereAnAccountToRoundOff first.
            if (accountTransactions.ContainsKey(configuration.Header.accountToRoundOff.Value))
                return contractWorkpassProvider.GetAccumulatedAmount(configuration.Header.accountToRoundOff.Value) + accountTransactions[configuration.Header.accountToRoundOff.Value].TimeAmount.Value;
            else
                return contractWorkpassProvider.GetAccumulatedAmount(configuration.Header.accountToRoundOff.Value);
        }

        private AccountTransaction GetAccountDiffOrNull(TimeSpan accumulatedValue)
        {
            // This check also keeps the modulo below from dividing by zero when the step is 0.
            if (configuration.Header.minutesToRoundTo <= 1)	// no need to do any calculations, since there is no minute to round to
                return null;
            // TimeSpan.Minutes is only the minute component (-59..59), not total minutes, so 2:37
            // gives m = 37. A negative balance gives r of 0 or less, so nothing is posted.
            int m = accumulatedValue.Minutes;
            int r = m % configuration.Header.minutesToRoundTo;
            if (r <= 0)	// exact match, no calculations needed
                return null;
            int toBeAdded = 0;
            switch (configuration.Header.operation)
            {
                case AccountRoundingOperation.RoundMinutesDown:
                    toBeAdded = -r;
                    break;
                case AccountRoundingOperation.RoundMinutesNearast:
                    // This uses integer halving. With step 15, 15/2 is 7. For m = 36, r = 6 and
                    // the adjustment is -6 (down to 30). For m = 37, r = 7, which is not below 7,
                    // so the adjustment is +8 (up to 45). Down would give -7 and Up +8.
                    if (r < configuration.Header.minutesToRoundTo / 2)
                        toBeAdded = -r;
                    else
                        toBeAdded = configuration.Header.minutesToRoundTo - r;
                    break;
                case AccountRoundingOperation .RoundMinutesUp:
                    toBeAdded = configuration.Header.minutesToRoundTo - r;
                    break;
                default:
                    // Reached only for an operation value outside the three listed.
                    throw new ArgumentException();
            }
            // The adjustment is a whole-minute TimeSpan on the rounded account itself, negative
            // when rounding down.
            return new AccountTransaction {AccountId=configuration.Header.accountToRoundOff.Value, TimeAmount = new TimeSpan (0, toBeAdded, 0)};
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
            // The rounded account's own adjustment is posted only if at least one target account
            // is set; with neither, the caller returns an empty list even though a difference was
            // found.
            if (IsTransferActive())
                transactions.Add(new AccountTransactionWithOptIntervals(accountDiff));
        }

        private void TransferAbsoluteValueIfActive(List<AccountTransactionWithOptIntervals> transactions, AccountTransaction accountDiff)
        {
            // AbsoluteTimeAmount and NegatedTimeAmount build the companion entries for
            // transferAccount and diffAccount from the same adjustment.
            if (IsTransferAbsoluteValueActive())
                transactions.Add(new AccountTransactionWithOptIntervals(accountDiff.AbsoluteTimeAmount(configuration.Header.transferAccount.Value)));
        }

        private void TransferNegatedValueIfActive(List<AccountTransactionWithOptIntervals> transactions, AccountTransaction accountDiff)
        {
            if (IsTransferNegatedValueActive())
                transactions.Add(new AccountTransactionWithOptIntervals(accountDiff.NegatedTimeAmount(configuration.Header.diffAccount.Value)));
        }

        private void SetKeyValues(List<AccountTransactionWithOptIntervals> transactions, int? resourceMembershipId, DateTime accountTime)
        {
            transactions.ForEach(t =>
            {
                 t.Time = accountTime;
                 t.ResourceMembershipId = resourceMembershipId;
            });
        }

        /// <summary>
        /// These explicit IRule members forward to BaseRule's versions.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> dict)
        {
            base.SetStandardIntervalMap(dict);
        }
    }
}
