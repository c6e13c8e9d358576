/*
 * Abstract balance row for one account, built through Create, which picks the time or unit
 * subclass from the runtime type of the balance; subclasses say whether the balance is zero.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public abstract class CorrectionAccountBalanceViewModel : ViewModel
    {
        private CorrectionAccountModel account;

        public static CorrectionAccountBalanceViewModel Create(ViewModel parent, AccountBalance balance)
        {
            if (balance is TimeAccountBalance)
            {
                return new CorrectionTimeAccountBalanceViewModel(parent, balance as TimeAccountBalance);
            }
            if (balance is UnitAccountBalance)
            {
                return new CorrectionUnitAccountBalanceViewModel(parent, balance as UnitAccountBalance);
            }

            // Any other balance type, and a null balance, reaches this NotSupportedException.
            throw new NotSupportedException();
        }

        protected CorrectionAccountBalanceViewModel(ViewModel parent, Account account)
            : base(parent)
        {
            // The account model is attached to the given parent rather than to this row.
            this.account = new CorrectionAccountModel(parent, account, false);
        }

        public CorrectionAccountModel Account
        {
            get { return account; }
        }

        public abstract bool IsZero { get; }
    }
}
