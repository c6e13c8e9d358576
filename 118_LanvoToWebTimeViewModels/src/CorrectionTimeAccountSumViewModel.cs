/*
 * Sums the time transactions of one standard account group, or of one sub-account within it. The
 * constructor computes the total amount and the latest transaction once. For a sub-account, the
 * balances come from that latest transaction. For a group, they are summed over the sub-account
 * sums. SubAccounts builds one child sum per account in the group on first access, dividing the
 * shared transaction list by project name or by account, and then caches the children. An empty
 * sum gives an empty string, null, zero or today instead of reading a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionTimeAccountSumViewModel : CorrectionAccountSumViewModel
    {
        private List<CorrectionTimeAccountTransactionViewModel> timeTransactions;
        /// <summary>
        /// Stays null when the list is empty, which is why every balance getter checks IsEmpty
        /// first.
        /// </summary>
        private CorrectionTimeAccountTransactionViewModel lastTransaction;
        private List<CorrectionAccountSumViewModel> subAccounts;
        /// <summary>
        /// Stays TimeSpan.Zero for an empty list.
        /// </summary>
        private TimeSpan amount;

        public CorrectionTimeAccountSumViewModel(ViewModel parent, CorrectionStandardAccountGroupModel account, CorrectionAccountModel subAccount, List<CorrectionTimeAccountTransactionViewModel> timeTransactions)
            : base( parent, account, subAccount )
        {
            this.timeTransactions = timeTransactions;

            if ( !IsEmpty )
            {
                // Takes the transaction with the latest TransactionTime. On a tie, the sort keeps
                // list order, so the earlier entry wins.
                lastTransaction = timeTransactions.OrderByDescending( t => t.TransactionTime ).First();

                amount = timeTransactions.Select( t => t.Amount ).Sum();
            }
        }

        public override bool IsEmpty
        {
            get { return timeTransactions.Count == 0; }
        }

        public override List<CorrectionAccountSumViewModel> SubAccounts
        {
            get
            {
                // A non-group sum has no children and returns null.
                if ( !this.IsGroup )
                    return null;

                // Children are built once and cached, so later changes to the transaction list do
                // not reach them.
                if ( subAccounts == null )
                {
                    // Only the first transaction decides how the list is split. Project
                    // transactions go to the sub-account whose Name equals their
                    // ProjectAccountFullName. A transaction that matches no sub-account appears in
                    // no child.
                    if ( timeTransactions.Any() && timeTransactions.First().IsProjectTransaction ) // Project Accounts
                    {
                        subAccounts = Account.Accounts.Select( a =>
                                   (CorrectionAccountSumViewModel) new CorrectionTimeAccountSumViewModel( this, Account, a, timeTransactions.Where( t => t.ProjectAccountFullName == a.Name ).ToList() )
                               ).ToList();
                    }
                    else // Default case
                    {
                        subAccounts = Account.Accounts.Select( a =>
                                   (CorrectionAccountSumViewModel) new CorrectionTimeAccountSumViewModel( this, Account, a, timeTransactions.Where( t => AccountEqualityComparer.Instance.Equals( t.Account, a.Account ) ).ToList() )
                               ).ToList();
                    }
                }

                return subAccounts;
            }
        }

        public override string AccountType
        {
            get { return "Time"; }
        }

        public string BalanceForward
        {
            get
            {
                if ( IsEmpty )
                    return string.Empty;

                // Reads the first transaction in list order, not the latest one.
                return TimeAmountConverter.Format( timeTransactions.First().BalanceForward );
            }
        }

        public string PeriodBalanceForward
        {
            get
            {
                if ( IsEmpty )
                    return string.Empty;

                return TimeAmountConverter.Format( timeTransactions.First().PeriodBalanceForward );
            }
        }

        public override string Amount
        {
            get
            {
                // Groups of the types checked in HideGroupAmount show "…" instead of the summed
                // time.
                if ( !HideGroupAmount )
                {
                    return TimeAmountConverter.Format( amount );
                }
                else
                {
                    return "…";
                }
            }
        }

        private bool HideGroupAmount
        {
            get
            {
                return IsGroup && (Account.Type == StandardAccountType.Utilization || Account.Type == StandardAccountType.Contractual);
            }
        }


        public override string TotalBalance
        {
            get
            {
                if ( IsEmpty )
                    return null;

                // A sub-account shows the latest transaction's period balance forward plus its
                // total. A group shows the sum of these values over its children.
                if ( SubAccount != null )
                    return TimeAmountConverter.Format( lastTransaction.PeriodBalanceForward + lastTransaction.Total );
                else
                    return TimeAmountConverter.Format( SubAccountTotalBalance );
            }
        }

        private TimeSpan SubAccountTotalBalance
        {
            get
            {
                if ( IsEmpty || SubAccount != null )
                    return TimeSpan.Zero;

                // Only non-empty children count. For example, children whose latest transactions
                // give 2h + 3h and 1h + 0.5h sum to 6h30m.
                return TimeSpanExtensions.Sum( SubAccounts.OfType<CorrectionTimeAccountSumViewModel>().Where( s => !s.IsEmpty )
                                                          .Select( s => s.lastTransaction.PeriodBalanceForward + s.lastTransaction.Total )
                    );
            }
        }

        public override double AmountAsDouble
        {
            get
            {
                // Is not hidden for groups. For example, 90 minutes gives 1.5.
                return amount.TotalHours;
            }
        }

        public override double TotalBalanceAsDouble
        {
            get
            {
                if ( IsEmpty )
                    return 0;

                if ( SubAccount != null )
                {
                    // This local hides the amount field. It is the balance, not the summed amount.
                    TimeSpan amount = lastTransaction.PeriodBalanceForward + lastTransaction.Total;
                    return amount.TotalHours;
                }
                else
                {
                    return SubAccountTotalBalance.TotalHours;
                }
            }
        }

        public override DateTime PeriodStart
        {
            // An empty sum, such as a sub-account without transactions, shows today, as the
            // balance sums do.
            get { return IsEmpty ? DateTime.Today : timeTransactions.First().PeriodStart; }
        }

        public override DateTime? PeriodEnd
        {
            // An empty sum returns today, not null. Otherwise the value is null when the first
            // transaction's period has no specified end.
            get { return IsEmpty ? DateTime.Today : timeTransactions.First().PeriodEnd; }
        }

        public override System.Collections.IEnumerable Transactions
        {
            get { return timeTransactions; }
        }
    }
}
