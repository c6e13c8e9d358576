/*
 * Base for account sum rows whose transactions are fetched lazily from an injected source. The
 * first read of Transactions requests the list with a callback. The callback stores the list and
 * raises change notifications. The period properties then read from the first stored transaction.
 * Subclasses fill the shared subAccounts cache.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{

    /// <summary>
    /// Represents a "correction balance view" property of an account.
    /// Allows the view to list all the transactions of the account.
    /// </summary>
    public abstract class CorrectionAccountBalanceSumViewModel : CorrectionAccountSumViewModel
    {
        /// <summary>
        /// Sub accounts.
        /// </summary>
        protected List<CorrectionAccountSumViewModel> subAccounts;

        /// <summary>
        /// Source the transaction list is requested from; subclasses also hand it on to their sub
        /// account rows.
        /// </summary>
        protected IAccountTransactionSource transactionSource;

        protected CorrectionAccountBalanceSumViewModel(ViewModel parent, CorrectionStandardAccountGroupModel account, CorrectionAccountModel subAccount, IAccountTransactionSource transactionSource)
            : base(parent, account, subAccount)
        {
            this.transactionSource = transactionSource;
        }

        /// <summary>
        /// Before transactions arrive, or when the list is empty, both period ends fall back to
        /// today.
        /// </summary>
        public override DateTime PeriodStart
        {
            get { 
                return transactions != null && transactions.Any() ? transactions.First().PeriodStart : DateTime.Today; 
            }
        }

        public override DateTime? PeriodEnd
        {
            get { 
                return transactions != null && transactions.Any() ? transactions.First().PeriodEnd : (DateTime?)DateTime.Today; 
            }
        }

        IEnumerable<CorrectionAccountTransactionViewModel> transactions;

        public override IEnumerable Transactions
        {
            get
            {
                // Each read while the field is still null asks the source again. Whatever the
                // field holds after the request is returned, which is null if the callback has not
                // run yet.
                if (transactions == null)
                {
                    transactionSource.GetTransactions(OnTransactionsRetrieved);
                }

                return transactions;
            }
        }

        void OnTransactionsRetrieved(IEnumerable<CorrectionAccountTransactionViewModel> transactions)
        {
            this.transactions = transactions;

            RaisePropertyChangedEvent("AccountRows", "PeriodStart", "PeriodEnd");
        }


    }
}
