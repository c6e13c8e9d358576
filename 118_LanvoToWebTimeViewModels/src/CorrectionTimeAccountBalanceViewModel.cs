/*
 * Time balance row that parses the XML duration strings of a time account balance into TimeSpan
 * values on every read.
 */
using System;
using System.Xml;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionTimeAccountBalanceViewModel : CorrectionAccountBalanceViewModel
    {
        private readonly TimeAccountBalance balance;

        public CorrectionTimeAccountBalanceViewModel(ViewModel parent, TimeAccountBalance balance)
            : base(parent, balance.Account)
        {
            this.balance = balance;
        }

        public TimeSpan Balance
        {
            get { return XmlConvert.ToTimeSpan(balance.Balance); }
        }

        public TimeSpan BalanceForward
        {
            get { return XmlConvert.ToTimeSpan(balance.BalanceForward); }
        }

        public override bool IsZero
        {
            // Only the period balance counts, so a nonzero carried forward amount still leaves the
            // row zero.
            get { return Balance == TimeSpan.Zero; }
        }
    }
}
