/*
 * Sums a list of time balance rows into the figures shown for one account or account group: period
 * amount, carried forward amount and their total, each as formatted text and as hours. For groups,
 * SubAccounts splits the same balance list by account and builds one child row for each account of
 * the group, each sharing the transaction source.
 */
using System;using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    
    /// <summary>
    /// Represents a time "correction balance view" property of an account.
    /// Allows the view to list all the transactions of the account.
    /// </summary>
    public class CorrectionAccountTimeBalanceSumViewModel : CorrectionAccountBalanceSumViewModel
    {
        public CorrectionAccountTimeBalanceSumViewModel(ViewModel parent, CorrectionStandardAccountGroupModel account, CorrectionAccountModel subAccount, List<CorrectionTimeAccountBalanceViewModel> balances, IAccountTransactionSource transactionSource)
            : base(parent, account, subAccount, transactionSource)
        {
            this.balances = balances;
        }

        private List<CorrectionTimeAccountBalanceViewModel> balances;

        public override bool IsEmpty
        {
            get
            {
                // An account group set to show its total is never empty. Otherwise a row with no
                // balances, or whose balances sum to zero such as +2h and -2h, is empty.
                if (Account.ShowTotal)
                    return false;

                return balances.Count == 0 ? true : balances.Select(b => b.Balance).Sum() == TimeSpan.Zero;
            }
        }

        public override double AmountAsDouble
        {
            get
            {
                // Hours as a fraction, so 90 minutes yields 1.5.
                return (from b in balances select b.Balance).Sum().TotalHours;
            }
        }

        public override double TotalBalanceAsDouble
        {
            get
            {
                // Each balance adds its period balance to the amount carried forward, so 3h plus
                // 1h gives 4h.
                return (from b in balances select (b.Balance+b.BalanceForward)).Sum().TotalHours;
            }
        }
        public override string Amount
        {
            get
            {
                return TimeAmountConverter.Format((from b in balances select b.Balance).Sum());
            }
        }

        public override string TotalBalance
        {
            get
            {
                return TimeAmountConverter.Format((from b in balances select (b.Balance + b.BalanceForward)).Sum());
            }
        }

        public string BalanceForward
        {
            get
            {
                // Always formats zero; the summed carried forward amount is exposed by
                // PeriodBalanceForward instead.
                return TimeAmountConverter.Format(TimeSpan.Zero);
            }
        }

        public string PeriodBalanceForward
        {
            get
            {
                return TimeAmountConverter.Format((from b in balances select b.BalanceForward).Sum());
            }
        }

        public override string AccountType
        {
            get { return "Time"; }
        }

        public override List<CorrectionAccountSumViewModel> SubAccounts
        {
            get
            {
                // Non-group rows have no children and return null.
                if (!IsGroup)
                    return null;

                if (subAccounts == null)
                {
                    // Built once and cached. A balance goes to a child when its account matches by
                    // name and group, so a balance whose account matches no account of the group
                    // appears in no child.
                    subAccounts = (from a in Account.Accounts
                                   select (CorrectionAccountSumViewModel)new CorrectionAccountTimeBalanceSumViewModel(this, Account, a,
                                                                                                      (from t in balances
                                                                                                       where AccountEqualityComparer.Instance.Equals(t.Account.Account, a.Account)
                                                                                                       select t).ToList(), transactionSource)).ToList();
                }

                return subAccounts;
            }
        }

    }
}
