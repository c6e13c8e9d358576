/*
 * Bulk action that brings one chosen account of every selected employee to a target opening value
 * by posting a manual correcting transaction. The constructor loads the account groups, excluding
 * project accounts, and flattens them into Accounts. RunAction runs the work in the background.
 * For each employee it reads the balances for the day of ActionDate, finds the time or unit
 * balance for the selected Account and posts the difference between the target and BalanceForward.
 * Each employee is handled and logged separately, so one failure does not stop the rest.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRITANEX.Localization;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using System.Xml;

    public class InitialAccountValueViewModel : BaseActionViewModel
    {
        private SimpleAccountViewModel _simpleAccount; 

        public InitialAccountValueViewModel(BulkActionViewModel parent)
            : base(parent)
        {
            ActionDate = DateTime.Today;
            ActionTime =  "01:00";
            RaisePropertyChangedEvent("RegistrationDate", "RegistrationTime");
            // The default targets are zero for time accounts ("00:00") and for unit accounts (0).
            InitialValue = "00:00";
            InitialUnitValue = 0;

            DoAsyncWork(() => BocifModel.Current.AccountGroups.GetAll(ViewPeriod.Now, "account", new Dictionary<string, string>() {{ "excludeprojectaccounts", "true" } }), OnGetAccountGroupsComplete);
        }

        private void OnGetAccountGroupsComplete(AccountGroup[] accountGroups)
        {
           // Every item of every group becomes one entry, so accounts keep the order of their
           // groups.
           Accounts = (from accountGroup in accountGroups from account in accountGroup.Items select new SimpleAccountViewModel(account)).ToList();
           RaisePropertyChangedEvent("Accounts");
        }

        public override void RunAction()
        {
            DoAsyncWork(Action);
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

        public String InitialValue { get; set; }

        public Int64 InitialUnitValue { get; set; }

        private void Action()
        {
            foreach (var simpleEmployee in SelectedEmployees)
            {
               // The balance query covers exactly one day, starting at ActionDate.
               var viewPeriod = new ViewPeriod(ActionDate, ActionDate.AddDays(1));
                var accountBalances= BocifModel.Current.ResourceMemberships.Get(simpleEmployee.ResourcemembershipId.ToString(), viewPeriod, "accountbalance").AccountBalance.ToList();

                // Account must be selected before running, because its Id is read for each match;
                // FirstOrDefault yields null when the employee has no such balance.
                var timeAccountBalance = (from o in accountBalances
                           where o is TimeAccountBalance
                                 && ((TimeAccountBalance) o).Account.Id.ToInternalInt().Value == Account.Id
                           select (TimeAccountBalance) o).FirstOrDefault();

                var unitAccountBalance = (from o in accountBalances
                           where o is UnitAccountBalance
                                 && ((UnitAccountBalance) o).Account.Id.ToInternalInt().Value == Account.Id
                           select (UnitAccountBalance) o).FirstOrDefault();

                AccountTransaction transaction=null;

            // A matching time balance wins; the unit branch is tried only when none exists.
            if (timeAccountBalance != null)
                {
                    // BalanceForward is an XML duration string that is parsed into a TimeSpan.
                    var balance = XmlConvert.ToTimeSpan(timeAccountBalance.BalanceForward);
                    TimeSpan t;
                    var value = TimeSpanFromString(InitialValue);
                    // Both branches below produce target minus balance: a balance of 10:00 and a
                    // target of 08:00 give -2h, while 05:00 and 08:00 give +2h... more exactly
                    // +3h, since 8h minus 5h is 3h.
                    var result = Math.Abs(balance.TotalMinutes - value.TotalMinutes);
                    if (balance > value)
                    {
                        t = TimeSpan.FromMinutes(result);
                        t = t.Negate();
                    }
                    else
                    {
                        t =  TimeSpan.FromMinutes(result);
                    }
                       

                    // The amount is written back as an XML duration, and the transaction time is
                    // ActionDate plus the parsed ActionTime, for example 01:00 on that day.
                    transaction =  new TimeAccountTransaction {Amount = XmlConvert.ToString(t), TransactionTime = ActionDate.Add(TimeSpan.Parse(ActionTime)), Account= new TimeAccount() { Id = Account.Id.ToIdentifierArray()}, IsManual = true, IsManualSpecified = true};
                }
                else if (unitAccountBalance != null)
                {
                    var balanceForward = unitAccountBalance.BalanceForward;
                    var value = 0L;

                    // Both branches produce InitialUnitValue minus balanceForward: balance 15 and
                    // target 10 give result 5 and value -5, while balance 3 and target 10 give
                    // result -7 and value 7.
                    var result = balanceForward - InitialUnitValue;

                    if (balanceForward > InitialUnitValue)
                    {
                        value = result - (result*2);
                    }
                    else
                    {
                        value = -result;
                    }

                    // Convert.ToInt32 throws OverflowException when the difference is outside the
                    // int range, and this line is outside the try below.
                    transaction = new UnitAccountTransaction { Amount = Convert.ToInt32(value), TransactionTime = ActionDate.Add(TimeSpan.Parse(ActionTime)), Account= new UnitAccount(){ Id = Account.Id.ToIdentifierArray()}, IsManual = true, IsManualSpecified = true};
                }
                else
                {
                    // An employee without a matching account gets a log line, and the loop skips
                    // the update for them.
                    LogText += string.Format("Fel vid skapade av Transaktion för {0} Error:{1}", simpleEmployee.Name, "Personen har inget konto med det namnet.") + Environment.NewLine;
                    RaisePropertyChangedEvent("Logtext");
                    continue;
                }

                // The update carries only the membership id and one workday that holds the single
                // manual transaction.
                ResourceMembership od = new ResourceMembership()
                {
                    Id = simpleEmployee.ResourcemembershipId.ToIdentifierArray(),
                    Workdays =new []
                    {
                            new Workday() 
                            {
                                ManualTransactions = new AccountTransaction[]{transaction}
                            }
                    }
                };

                // Each update has its own try, so an error is logged and the loop moves on to the
                // next employee.
                try
                {
                    BocifModel.Current.ResourceMemberships.Update(od, simpleEmployee.ResourcemembershipId.ToString());
                    LogText += string.Format("Transaktion skapad för {0}", simpleEmployee.Name) + Environment.NewLine;
                    RaisePropertyChangedEvent("Logtext");
                }
                catch (Exception ex)
                {
                    LogText += string.Format("Fel vid skapade av Transaktion för {0} Error:{1}", simpleEmployee.Name, ex.Message) + Environment.NewLine;
                    RaisePropertyChangedEvent("Logtext");
                }
            }
        }    
    }
}
