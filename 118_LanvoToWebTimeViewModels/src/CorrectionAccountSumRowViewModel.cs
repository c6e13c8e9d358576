/*
 * Builds one row of a correction view: a point in time plus the transactions matched to a fixed
 * list of account models. Transactions lines its results up with the accounts list, so the row
 * holds one cell per account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionAccountSumRowViewModel : ViewModel
    {
        private DateTime time;
        private List<CorrectionAccountModel> accounts;
        private List<CorrectionAccountTransactionViewModel> transactions;

        public CorrectionAccountSumRowViewModel(ViewModel parent, DateTime time, List<CorrectionAccountTransactionViewModel> transactions, List<CorrectionAccountModel> accounts)
            : base( parent )
        {
            this.time = time;
            this.transactions = transactions;
            this.accounts = accounts;   
        }

        public DateTime DateTime
        {
            get { return time; }
        }

        public IEnumerable<CorrectionAccountTransactionViewModel> Transactions
        {
            get
            {
                // Runs again on every enumeration and follows the order of accounts. An account
                // with no matching transaction yields null in its slot. If several transactions
                // match, only the first in list order appears.
                return accounts.Select(a =>
                    transactions.Where(
                        t => AccountEqualityComparer.Instance.Equals(t.Account, a.Account)
                    ).FirstOrDefault()
                );
            }
        }
    }
}
