/*
 * Abstract base for summary view models of a standard account group or of one of its sub-accounts.
 * Two Create factories pick a time or unit subclass from the group's account kind and throw
 * NotSupportedException for a group of neither kind. A null subAccount marks the instance as a
 * group. That decides whether AccountColumns yields the sub-account list or the instance itself,
 * and AccountRows uses those columns to lay out transactions grouped by calendar day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels {
    public abstract class CorrectionAccountSumViewModel : ViewModel {
        // Liefert die Summe aus den Transaktionen als CorrectionAccountSumViewModel
        public static CorrectionAccountSumViewModel Create(ViewModel parent, CorrectionStandardAccountGroupModel account, IEnumerable<CorrectionAccountTransactionViewModel> transactions) {
            // The time kind is checked before the unit kind. OfType keeps only transactions of the
            // matching subclass, so those of the other kind are dropped, and ToList copies the
            // result into a list once. The subAccount argument is null, so the result is always a
            // group.
            if (account.IsTimeAccount) {
                return new CorrectionTimeAccountSumViewModel(parent, account, null, transactions.OfType<CorrectionTimeAccountTransactionViewModel>().ToList());
            }
            else if (account.IsUnitAccount) {
                return new CorrectionUnitAccountSumViewModel(parent, account, null, transactions.OfType<CorrectionUnitAccountTransactionViewModel>().ToList());
            }
            throw new NotSupportedException();
        }
        
        // Liefert die Balances als CorrectionAccountSumViewModel
        public static CorrectionAccountSumViewModel Create(ViewModel parent, CorrectionStandardAccountGroupModel account, IEnumerable<CorrectionAccountBalanceViewModel> balances, IAccountTransactionSource transactionSource = null) {
            // Follows the same selection as the transaction overload. The optional
            // transactionSource, which defaults to null, is handed unchanged to the balance
            // subclass.
            if (account.IsTimeAccount) {
                return new CorrectionAccountTimeBalanceSumViewModel(parent, account, null, balances.OfType<CorrectionTimeAccountBalanceViewModel>().ToList(), transactionSource);
            }
            else if (account.IsUnitAccount) {
                return new CorrectionAccountUnitBalanceSumViewModel(parent, account, null, balances.OfType<CorrectionUnitAccountBalanceViewModel>().ToList(), transactionSource);
            }
            throw new NotSupportedException();
        }
        private CorrectionStandardAccountGroupModel account;
        private CorrectionAccountModel subAccount;

        // Erstellt eine neue CorrectionAccountSumViewModel.
        public CorrectionAccountSumViewModel(ViewModel parent, CorrectionStandardAccountGroupModel account, CorrectionAccountModel subAccount)
            : base(parent) {
                this.account = account;
                this.subAccount = subAccount;
        }

        public abstract List<CorrectionAccountSumViewModel> SubAccounts {
            get;
        }

        // Das aktuelle Konto.
        public CorrectionStandardAccountGroupModel Account {
            get { return account; }
        }

        public CorrectionAccountModel SubAccount {
            get { return subAccount; }
        }

        public bool IsGroup {
            get { return subAccount == null; }
        }

        public abstract bool IsEmpty {
            get;
        }

        public abstract string AccountType {
            get;
        }

        public abstract string Amount {
            get;
        }

        /// <summary>
        /// Returns 0 unless a subclass overrides it. TotalBalanceAsDouble below works the same way.
        /// </summary>
        public virtual double AmountAsDouble {
            get { return 0; }
        }

        public abstract string TotalBalance {
            get;
        }

        public virtual double TotalBalanceAsDouble {
            get { return 0; }
        }

        public abstract DateTime PeriodStart {
            get;
        }

        public abstract DateTime? PeriodEnd {
            get;
        }

        public abstract IEnumerable Transactions {
            get;
        }

        /// <summary>
        /// A group shows one column per sub-account view model. A single sub-account shows itself
        /// as its only column.
        /// </summary>
        public virtual IEnumerable<CorrectionAccountSumViewModel> AccountColumns {
            get {
                if (IsGroup) {
                    return SubAccounts;
                }
                return new[] { this };
            }
        }

        public virtual IEnumerable<CorrectionAccountSumRowViewModel> AccountRows {
            get {
                if (Transactions != null) {
                    // Each column contributes its SubAccount. A column that is itself a group
                    // contributes null to this list.
                    List<CorrectionAccountModel> columns = AccountColumns.Select(a => a.SubAccount).ToList();
                    // Items in Transactions that are not CorrectionAccountTransactionViewModel are
                    // ignored. Grouping on TransactionTime.Date drops the time of day, so entries
                    // at 08:00 and 17:30 on the same date form one row, and rows are sorted by
                    // ascending date. The query is deferred and builds new row objects on each
                    // enumeration.
                    return Transactions.OfType<CorrectionAccountTransactionViewModel>()
                        .GroupBy(t => t.TransactionTime.Date)
                        .OrderBy(t => t.Key)
                        .Select(t => new CorrectionAccountSumRowViewModel(this, t.Key, t.ToList(), columns));
                }
                // Returns null rather than an empty sequence, so callers must check for it.
                return null;
            }
        }
    }
}
