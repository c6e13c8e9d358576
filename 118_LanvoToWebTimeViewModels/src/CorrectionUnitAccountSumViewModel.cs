/*
 * Sums the unit transactions of one standard account group or one sub-account, mirroring the time
 * sum but with integer counts. The constructor adds up Amount and SecondAmount into longs and
 * picks the latest transaction by TransactionTime. SubAccounts splits the transaction list among
 * the group's accounts, by project name when the first transaction is a project transaction and by
 * account otherwise. Unlike the time sum, it builds a fresh set of child sums on every access. The
 * text properties format the counts and fall back to empty strings for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using System.Collections;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionUnitAccountSumViewModel : CorrectionAccountSumViewModel
    {
        private List<CorrectionUnitAccountTransactionViewModel> unitTransactions;
        private CorrectionUnitAccountTransactionViewModel lastTransaction;
        private int transactionCount;
        /// <summary>
        /// Int amounts are added into a long, so large totals do not overflow int.
        /// </summary>
        private long amount;
        private long secondAmount;

        public CorrectionUnitAccountSumViewModel(ViewModel parent, CorrectionStandardAccountGroupModel account, CorrectionAccountModel subAccount, List<CorrectionUnitAccountTransactionViewModel> unitTransactions)
            : base( parent, account, subAccount )
        {
            this.unitTransactions = unitTransactions;

            if ( !IsEmpty )
            {
                foreach ( var t in unitTransactions )
                    amount += t.Amount;

                foreach ( var t in unitTransactions )
                    secondAmount += t.SecondAmount;

                transactionCount = unitTransactions.Count;
                // Latest by TransactionTime; on a tie, the earlier list entry wins.
                lastTransaction = unitTransactions.OrderByDescending( t => t.TransactionTime ).First();
            }
        }

        public override bool IsEmpty
        {
            get { return unitTransactions.Count == 0; }
        }

        public override List<CorrectionAccountSumViewModel> SubAccounts
        {
            get
            {
                if ( !this.IsGroup )
                    return null;

                // Nothing is cached here, so each call allocates new child sums and each child
                // repeats its own totals.
                if ( unitTransactions.Any() && unitTransactions.First().IsProjectTransaction ) // Project Accounts
                    return Account.Accounts.Select( a =>
                                    (CorrectionAccountSumViewModel) new CorrectionUnitAccountSumViewModel( this, Account, a, unitTransactions.Where( t => t.ProjectAccountFullName == a.Name ).ToList() )
                               ).ToList();
                else
                    return Account.Accounts.Select( a =>
                                    (CorrectionAccountSumViewModel) new CorrectionUnitAccountSumViewModel( this, Account, a, unitTransactions.Where( t => AccountEqualityComparer.Instance.Equals( t.Account, a.Account ) ).ToList() )
                               ).ToList();
            }
        }

        public override string AccountType
        {
            get { return "Unit"; }
        }

        public string PeriodBalanceForward
        {
            get
            {
                if ( IsEmpty )
                    return string.Empty;

                // Takes the first transaction in list order, not the latest one.
                return unitTransactions.First().PeriodBalanceForward.ToString();
            }
        }

        public string BalanceForward
        {
            get
            {
                if ( IsEmpty )
                    return string.Empty;

                return unitTransactions.First().BalanceForward.ToString();
            }
        }

        public override string Amount
        {
            get
            {
                // Project unit sums show "…" for a group. For a single sum they show the amount,
                // with the second amount in parentheses when it is not zero: Amount 5 with
                // SecondAmount 2 gives "5(2)", and with SecondAmount 0 gives "5". An empty list
                // falls to the else branch, so a non-group empty sum shows "0".
                if ( unitTransactions.Any() && unitTransactions.First().IsProjectUnitTransaction ) // Project Accounts
                {
                    if ( IsGroup )              // (GroupOfTransactions)
                        return "…";
                    else if ( secondAmount == 0 ) // Single Transaction
                        return amount.ToString();
                    else
                        return amount + "(" + secondAmount + ")";
                }
                else
                {
                    if ( !IsGroup )
                        return amount.ToString();
                    else
                        return "…";
                }
            }
        }


        public override string TotalBalance
        {
            get
            {
                // This returns string.Empty where the time sum returns null for an empty list.
                if ( IsEmpty )
                    return string.Empty;
                // Period balance forward plus the latest transaction's total. For example, 4 + (10
                // + 3) gives "17". Groups use the latest transaction across all their transactions
                // too.
                return (lastTransaction.PeriodBalanceForward + lastTransaction.Total).ToString();
            }
        }

        public override DateTime PeriodStart
        {
            // An empty sum, such as a sub-account without transactions, shows today, as the
            // balance sums do.
            get { return IsEmpty ? DateTime.Today : unitTransactions.First().PeriodStart; }
        }

        public override DateTime? PeriodEnd
        {
            // An empty sum returns today rather than null.
            get { return IsEmpty ? DateTime.Today : unitTransactions.First().PeriodEnd; }
        }

        public override IEnumerable Transactions
        {
            get { return unitTransactions; }
        }
    }
}
