/*
 * Editable row for a manual account correction. It is filled either from a date and account chosen
 * by the user or from an existing transaction, edited through bindable properties, and turned back
 * into a time or unit transaction by GetTransaction. The amount is kept as one TimeSpan for both
 * kinds, with unit counts stored as whole minutes, so switching between a time and a unit account
 * resets it.
 */
using System;
using System.Xml;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionManualTransactionModel : ViewModel
    {
        private System.DateTime dateTime;
        private AccountSelectorModelItem account;
        private bool isSelected;
        private TimeSpan timeAmount;
        private TimeSpan offset;
        private string operatorEmp;
        /// <summary>
        /// Fixed base date that AmountDateTime adds the amount to.
        /// </summary>
        private static DateTime dateTimeBase = new DateTime(2000, 1, 1, 0, 0, 0);

        public CorrectionManualTransactionModel(ViewModel parent, System.DateTime transactionTime, AccountSelectorModelItem account)
            : base(parent)
        {
            this.dateTime = transactionTime;
            this.account = account;
        }

        public CorrectionManualTransactionModel(ViewModel parent, AccountTransaction transaction)
            : base(parent)
        {
            dateTime = transaction.TransactionTime;
            operatorEmp = transaction.OperatorEmployee;

            if (transaction is TimeAccountTransaction)
            {
                TimeAccountTransaction t = transaction as TimeAccountTransaction;
                account = new AccountSelectorModelItem(parent, null, t.Account);
                timeAmount = t.AmountTS;
            }
            else if (transaction is UnitAccountTransaction)
            {
                UnitAccountTransaction t = transaction as UnitAccountTransaction;
                account = new AccountSelectorModelItem(parent, null, t.Account);
                // A unit count is held as that many minutes, so 5 units become 5 minutes and
                // GetTransaction turns them back into 5.
                timeAmount = TimeSpan.FromMinutes(t.Amount);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public System.DateTime Date
        {
            get { return dateTime.Date; }
        }

        public System.DateTime DateTime
        {
            get { return dateTime; }
            set
            {
                dateTime = value;
                RaisePropertyChangedEvent("DateTime");
            }
        }

        // simulate editing datetime by minutes only (unlike TimeSpan which invokes clock)
        public DateTime AmountDateTime
        {
            // An amount of 1h30 reads as 01:30 on the base date, and setting 01:45 stores 1h45.
            // Both setters raise both names so either bound editor refreshes.
            get { return dateTimeBase.Add(timeAmount); }
            set      
            {
                timeAmount = value.Subtract(dateTimeBase);
                RaisePropertyChangedEvent("AmountTimeSpan");
                RaisePropertyChangedEvent("AmountDateTime");
            }
        }

        public TimeSpan AmountTimeSpan
        {
            get { return timeAmount; }
            set
            {
                timeAmount = value;
                RaisePropertyChangedEvent("AmountTimeSpan");
                RaisePropertyChangedEvent("AmountDateTime");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }

        public bool IsBackground
        {
            get { return false; }
        }

        public AccountSelectorModelItem Account
        {
            get { return account; }
            set
            {
                if (value != null)
                {
                    // Changing between a time and a unit account zeroes the amount through
                    // AmountTimeSpan, since the minutes mean different things in each. A null
                    // value keeps the current account but still raises the notification.
                    if (account != null && account.IsTimeAccount != value.IsTimeAccount)
                        AmountTimeSpan = TimeSpan.FromMinutes(0);

                    account = value;
                }
                RaisePropertyChangedEvent("Account");
            }
        }

        public string OperatorEmployee
        {
            get { return operatorEmp; }
        }

        public AccountTransaction GetTransaction()
        {
            if (account == null)
                throw new NotSupportedException("Account is null.");

            if (account.IsTimeAccount)
            {
                // Time amounts are written as an XML duration string, so 1h30 becomes PT1H30M.
                return new TimeAccountTransaction
                {
                    Account = (TimeAccount)account.GetAccount(),
                    Amount = XmlConvert.ToString(timeAmount),
                    IsManual = true,
                    IsManualSpecified = true,
                    TransactionTime = dateTime
                };
            }
            // Unit amounts take the whole minutes of the TimeSpan, dropping any leftover seconds.
            return new UnitAccountTransaction
            {
                Account = (UnitAccount)account.GetAccount(),
                Amount = (int)timeAmount.TotalMinutes,
                IsManual=true,
                IsManualSpecified=true,
                TransactionTime = dateTime
            };
        }

        public CorrectionManualTransactionModel Clone()
        {
            // Copies the date, the account reference and the amount; selection state and operator
            // employee start fresh.
            return new CorrectionManualTransactionModel(ParentModel, dateTime, account) { timeAmount = timeAmount };
        }
    }

}
