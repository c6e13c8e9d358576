/*
 * Unit counterpart of the time balance sum: it adds up the integer balances of its unit balance
 * rows into period amount, carried forward amount and total, shown as plain numbers. Group rows
 * build and cache one child for each account of the group, each getting only the balances whose
 * account has the same name and group.
 */
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Represents a unit "correction balance view" property of an account.
    /// Allows the view to list all the transactions of the account.
    /// </summary>
    public class CorrectionAccountUnitBalanceSumViewModel : CorrectionAccountBalanceSumViewModel
    {
        public CorrectionAccountUnitBalanceSumViewModel(ViewModel parent, CorrectionStandardAccountGroupModel account, CorrectionAccountModel subAccount,List<CorrectionUnitAccountBalanceViewModel> balances, IAccountTransactionSource transactionSource)
            : base(parent, account, subAccount, transactionSource)
        {
            this.balances = balances;
        }

        private List<CorrectionUnitAccountBalanceViewModel> balances;

        public override bool IsEmpty
        {
            get
            {
                // Showing the total keeps the row visible. Otherwise no balances, or a zero sum
                // such as 5 and -5, makes it empty.
                if (Account.ShowTotal)
                    return false;

                return balances.Count == 0 ? true : balances.Select(b => b.Balance).Sum() == 0;
            }
        }

        public override string Amount
        {
            get
            {
                return (from b in balances select b.Balance).Sum().ToString();
            }
        }

        public override double AmountAsDouble
        {
            get
            {
                // The long sum widens to double with no scaling, unlike the time version, which
                // converts to hours.
                return (from b in balances select b.Balance).Sum();
            }
        }

        public override string TotalBalance
        {
            get
            {
                // Adds each balance to its carried forward count, so 4 plus 2 gives 6.
                return (from b in balances select (b.Balance+b.BalanceForward)).Sum().ToString();
            }
        }

        public override double TotalBalanceAsDouble
        {
            get
            {
                return (from b in balances select (b.Balance + b.BalanceForward)).Sum();
            }
        }

        public string BalanceForward
        {
            get
            {
                // Fixed text zero, matching the time row; the summed carried forward count is
                // PeriodBalanceForward.
                return "0";
            }
        }

        public string PeriodBalanceForward
        {
            get
            {
                return (from b in balances select b.BalanceForward).Sum().ToString();
            }
        }

        public override string AccountType
        {
            get { return "Unit"; }
        }

        public override List<CorrectionAccountSumViewModel> SubAccounts
        {
            get
            {
                if (!IsGroup)
                    return null;

                if (subAccounts == null)
                {
                    // Created on first read only, so later changes to the balance list do not
                    // reach the cached children.
                    subAccounts = (from a in Account.Accounts
                                   select (CorrectionAccountSumViewModel)new CorrectionAccountUnitBalanceSumViewModel(this, Account, a,
                                                        (from t in balances
                                                         where AccountEqualityComparer.Instance.Equals(t.Account.Account, a.Account)
                                                         select t).ToList(), transactionSource)).ToList();
                }

                return subAccounts;
            }
        }
    }
}
