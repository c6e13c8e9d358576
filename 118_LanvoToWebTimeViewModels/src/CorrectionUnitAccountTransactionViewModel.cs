/*
 * Wraps one UnitAccountTransaction and exposes its counts, balances and project path to the sum
 * view models. Total adds the balance forward and the amount. IsProjectTransaction is computed
 * from the Activity, while IsProjectUnitTransaction is the flag given to the constructor, which
 * Create sets from the same check.
 */
using System;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionUnitAccountTransactionViewModel : CorrectionAccountTransactionViewModel
    {
        private UnitAccountTransaction _transaction;

        public CorrectionUnitAccountTransactionViewModel( ViewModel parent, ResourceMembership resource, UnitAccountTransaction transaction, bool isProjectUnitTransaction )
            : base( parent, resource, transaction.Account, transaction.Period )
        {
            _transaction = transaction;
            this.IsProjectUnitTransaction = isProjectUnitTransaction;
        }

        public override DateTime TransactionTime
        {
            get { return _transaction.TransactionTime; }
        }
        public int Amount
        {
            get { return _transaction.Amount; }
        }

        public int SecondAmount
        { get { return _transaction.SecondAmount; } }

        public long BalanceForward
        {
            get { return _transaction.BalanceForward; }
        }

        /// <summary>
        /// Running balance after this transaction. For example, a balance forward of 10 and an
        /// amount of 3 give 13.
        /// </summary>
        public long Total
        {
            get { return _transaction.BalanceForward + _transaction.Amount; }
        }

        public long PeriodBalanceForward
        {
            // Comes from the transaction's period, not from the transaction itself.
            get { return _transaction.Period.BalanceForward; }
        }

        public bool IsProjectTransaction
        {
            get { return _transaction.Activity != null; }
        }

        /// <summary>
        /// Holds whatever the constructor or a caller sets, so it can differ from
        /// IsProjectTransaction.
        /// </summary>
        public bool IsProjectUnitTransaction
        {
            get;
            set;
        }

        public override string ProjectAccountFullName
        {
            get
            {
                // Project name followed by the activity path. For example, project P with
                // activities A and B gives "P-A-B". It is null without an activity, so it matches
                // no project sub-account name.
                if ( _transaction.Activity == null )
                    return null;
                else
                    return _transaction.Activity.Project.Name + GetProjectTreeStartingAtLastLevel( _transaction.Activity );
            }
        }

        public UnitAccountTransaction Transaction
        {
            get { return _transaction; }
        }
    }
}
