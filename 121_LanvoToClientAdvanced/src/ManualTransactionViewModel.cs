/*
 * Bulk action that posts one manual account transaction to every selected employee. The selectable
 * accounts are loaded in the background with project accounts excluded. RunAction builds a
 * time-account transaction from Amount or a unit-account transaction from Units, depending on the
 * chosen account. It then sends that transaction to each employee as an update of their resource
 * membership and logs the outcome per employee.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using PRITANEX.Localization;
using System.Windows.Controls;
using LanvoTo.WebTime.Bocif;
using System.Xml;
using System.Windows;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

#endregion

namespace LanvoTo.Client.Advanced
{
    public class ManualTransactionViewModel : BaseActionViewModel
    {
        private SimpleAccountViewModel _simpleAccount;

        public ManualTransactionViewModel(BulkActionViewModel parent)
            : base(parent)
        {
            // Defaults: today at 03:00, with an amount of one hour.
            ActionDate = DateTime.Today;
            ActionTime = "03:00";
            RaisePropertyChangedEvent("RegistrationDate", "RegistrationTime");
            Amount = "01:00";
            
            DoAsyncWork(
                () =>
                BocifModel.Current.AccountGroups.GetAll(ViewPeriod.Now, "account",
                                                        new Dictionary<string, string>
                                                            {
                                                                {"excludeprojectaccounts", "true"}
                                                            }),
                OnGetAccountGroupsComplete);
        }

        private void OnGetAccountGroupsComplete(AccountGroup[] accountGroups)
        {
           // Flattens every group's items into one list, so two groups holding 3 and 2 accounts
           // give 5 choices.
           Accounts = accountGroups.SelectMany(o => o.Items).Select(o => new SimpleAccountViewModel(o)).ToList();
            RaisePropertyChangedEvent("Accounts");
        }

        public List<SimpleAccountViewModel> Accounts { get; set; }

        public SimpleAccountViewModel Account
        {
            get
            {
                return _simpleAccount;
            }
            set
            {
                _simpleAccount = value;
                RaisePropertyChangedEvent("Account");
            }
        }

        public string Amount { get; set; }

        public int Units { get; set; }

        /// <summary>
        /// Account must be chosen before running. All the building and sending happens inside the
        /// background work.
        /// </summary>
        public override void RunAction()  
        {
            DoAsyncWork(() =>
                {
                    AccountTransaction accTransaction = null;

                    if (Account.IsTimeAccount)
                    {
                        // Amount goes through TimeSpanFromString, so "01:00" becomes 1 h and is
                        // written by XmlConvert as the duration "PT1H". The transaction time is
                        // ActionDate plus the parsed ActionTime, for example today plus "03:00"
                        // gives today at 03:00. A bad Amount or ActionTime throws here, before any
                        // employee is updated.
                        accTransaction = new TimeAccountTransaction
                            {
                                Amount = XmlConvert.ToString(TimeSpanFromString(Amount)),

                                TransactionTime = ActionDate.Add(TimeSpan.Parse(ActionTime)),
                                Account = new TimeAccount {Id = Account.Id.ToIdentifierArray()},
                                IsManual = true,
                                IsManualSpecified = true
                            };
                    }

                    else if (Account.IsUnitAccount)
                    {
                        accTransaction = new UnitAccountTransaction
                            {
                                Amount = Convert.ToInt32(Units),
                                TransactionTime = ActionDate.Add(TimeSpan.Parse(ActionTime)),

                                Account = new UnitAccount { Id = Account.Id.ToIdentifierArray() },
                                IsManual = true,
                                IsManualSpecified = true
                            };
                    }

                    // A single transaction object is built once and attached to every employee's
                    // update.
                    foreach (SimpleEmployeeViewModel simpleEmployee in SelectedEmployees)
                    {
                        // The membership carries only its Id and one Workday holding the
                        // transaction. Update is keyed by the membership id as a string.
                        var rm = new ResourceMembership
                            {
                                Id = simpleEmployee.ResourcemembershipId.ToIdentifierArray(),
                                
                                Workdays = new []{new Workday{ManualTransactions = new[] {accTransaction}}}
                            };
                        // Each employee gets their own try block, so one failed update is logged
                        // and the loop moves on to the next employee.
                        try
                        {
                            BocifModel.Current.ResourceMemberships.Update(rm, simpleEmployee.ResourcemembershipId.ToString());
                            LogText = LogText + string.Format("Transaktion skapad för {0}", simpleEmployee.Name) + Environment.NewLine;
                            RaisePropertyChangedEvent("Logtext");
                        }
                        catch (Exception ex)
                        {
                            LogText = LogText + string.Format("Fel vid skapade av Transaktion för {0} Error:{1}", simpleEmployee.Name, ex.Message) + Environment.NewLine;
                            RaisePropertyChangedEvent("Logtext");
                        }
                    }
                });
        }
    }
}
