/*
 * Unit balance row exposing the integer balance and the carried forward count of a unit account
 * balance.
 */
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionUnitAccountBalanceViewModel : CorrectionAccountBalanceViewModel
    {
        private UnitAccountBalance balance;

        public CorrectionUnitAccountBalanceViewModel(ViewModel parent, UnitAccountBalance balance)
            : base(parent, balance.Account)
        {
            this.balance = balance;
        }

        public long Balance
        {
            get { return balance.Balance; }
        }

        public long BalanceForward
        {
            get { return balance.BalanceForward; }
        }

        public override bool IsZero
        {
            // Zero looks at the period balance only and ignores the carried forward count.
            get { return balance.Balance == 0; }
        }
    }
}
