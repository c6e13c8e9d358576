/*
 * Wraps one time account transaction for display, parsing its XML duration strings into TimeSpan
 * values on each read and passing its account and period to the base row.
 */
using System;
using System.Xml;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionTimeAccountTransactionViewModel : CorrectionAccountTransactionViewModel
    {
        private readonly TimeAccountTransaction _transaction;

        public CorrectionTimeAccountTransactionViewModel(ViewModel parent, ResourceMembership resource, TimeAccountTransaction transaction)
            : base(parent, resource, transaction.Account, transaction.Period)
        {
            _transaction = transaction;
        }

        public override DateTime TransactionTime
        {
            get { return _transaction.TransactionTime; }
        }

        public TimeSpan Amount
        {
            get { return XmlConvert.ToTimeSpan(_transaction.Amount); }
        }

        public TimeSpan BalanceForward
        {
            get { return XmlConvert.ToTimeSpan(_transaction.BalanceForward); }
        }

        public TimeSpan Total
        {
            // Running total of the transaction, so 2h carried forward plus 30m gives 2h30.
            get { return BalanceForward + Amount; }
        }

        public TimeSpan PeriodBalanceForward
        {
            // Carried forward amount of the transaction's period, not of the transaction itself.
            get { return XmlConvert.ToTimeSpan(_transaction.Period.BalanceForward); }
        }

        public bool IsProjectTransaction
        {
            get { return _transaction.Activity != null; }
        }

        public override string ProjectAccountFullName
        {
            get
            {
                // Only transactions booked on an activity have a project name; all others return
                // null.
                if (_transaction.Activity == null)
                    return null;

                // Joins the project name directly to the text the base class builds from the
                // activity.
                return _transaction.Activity.Project.Name +
                    GetProjectTreeStartingAtLastLevel(_transaction.Activity);
            }
        }


        public TimeAccountTransaction Transaction
        {
            get { return _transaction; }
        }
    }
}
