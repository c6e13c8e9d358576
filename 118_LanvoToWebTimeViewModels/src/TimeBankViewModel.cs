/*
 * Turns an employee's time account balances into view models that each expose an account name and
 * a TimeSpan balance. Create reads the primary resource membership of the first employment and
 * keeps only Flex and Compensation accounts. It then merges neighbouring entries that share an
 * account name into one summed balance. GetDesignerData supplies fixed sample rows instead.
 * Balances are stored as XML duration strings and are parsed with XmlConvert each time they are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class TimeBankViewModel : M3.Presentation.ViewModel.ViewModel
    {
        /// <summary>
        /// Both properties read from this record, so it needs a non-null Account and a valid
        /// duration string in Balance.
        /// </summary>
        private TimeAccountBalance balance;

        /// <summary>
        /// Builds three sample rows, one of them negative. The values are written with
        /// XmlConvert.ToString so that the Balance getter can parse them back.
        /// </summary>
        public static List<TimeBankViewModel> GetDesignerData()
        {
            var list = new List<TimeBankViewModel>();
            list.Add(new TimeBankViewModel(new TimeAccountBalance
            {
                Account = new TimeAccount { Name = "Flex" },
                Balance = XmlConvert.ToString(TimeSpan.FromHours(-12.35))
            }));
            list.Add(new TimeBankViewModel(new TimeAccountBalance
            {
                Account = new TimeAccount { Name = "Komp" },
                Balance = XmlConvert.ToString(TimeSpan.FromHours(3.23))
            }));
            list.Add(new TimeBankViewModel(new TimeAccountBalance
            {
                Account = new TimeAccount { Name = "Semester" },
                Balance = XmlConvert.ToString(TimeSpan.FromHours(120))
            }));
            return list;
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated. Only the first
        /// employment is examined. Nothing is yielded when there are no employments, no
        /// memberships, no primary membership or no matching balances.
        /// </summary>
        public static IEnumerable<TimeBankViewModel> Create(Employee employee)
        {
            if (employee.Employments != null && employee.Employments.Any() &&
               employee.Employments.First().ResourceMemberships != null &&
               employee.Employments.First().ResourceMemberships.Any())
            {
                // A membership counts as primary only when IsPrimary is both specified and true,
                // and the first such match is used.
                var primaryResourceMemebership = employee.Employments.First().ResourceMemberships.Where(o => o.IsPrimarySpecified && o.IsPrimary).FirstOrDefault();
                if (primaryResourceMemebership != null && primaryResourceMemebership.AccountBalance != null)
                {
                    // Sorting by type name and then by account name puts entries with the same
                    // name next to each other, which the merge loop below relies on.
                    var balances = primaryResourceMemebership.AccountBalance.OfType<TimeAccountBalance>().Where(a => a.Account != null && (a.Account.StandardType == StandardAccountType.Flex || a.Account.StandardType == StandardAccountType.Compensation)).OrderBy(a => a.Account.StandardType.ToString()).ThenBy(a => a.Account.Name).ToList();
                    // Now calculate a total for each of the balances.
                    TimeSpan totalBalance = TimeSpan.Zero, totalBalanceForward = TimeSpan.Zero;
                    var accountMain = new TimeAccount();
                    TimeAccountBalance balanceMain = new TimeAccountBalance();
                    string accountName = string.Empty;
                    if (balances.Count() > 0)
                        accountName = balances[0].Account.Name;
                    // Sums neighbouring entries that share a name. When the name changes, the
                    // finished group is emitted and the totals restart from the current entry. For
                    // example, Flex 2h, Flex 1h, Komp 3h yields Flex 3h when Komp is reached.
                    foreach (TimeAccountBalance balance in balances)
                    {
                        if(balance.Account.Name == accountName)
                        {
                            totalBalance = totalBalance.Add(XmlConvert.ToTimeSpan(balance.Balance));
                            totalBalanceForward = totalBalanceForward.Add(XmlConvert.ToTimeSpan(balance.BalanceForward));
                            accountMain = balance.Account;
                            balanceMain.OrganizationalUnit = balance.OrganizationalUnit;
                        }
                        else
                        {
                            balanceMain = new TimeAccountBalance();
                            balanceMain.Account = accountMain;
                            balanceMain.Balance = XmlConvert.ToString(totalBalance);
                            balanceMain.BalanceForward = XmlConvert.ToString(totalBalanceForward);
                            balanceMain.OrganizationalUnit = balance.OrganizationalUnit;
                            accountName = balance.Account.Name;
                            totalBalance = XmlConvert.ToTimeSpan(balance.Balance);
                            totalBalanceForward = XmlConvert.ToTimeSpan(balance.BalanceForward);
                            accountMain = balance.Account;
                            yield return new TimeBankViewModel(balanceMain);
                        }
                    }
                    // and the last one
                    if (balances.Count() > 0)
                    {
                        // Emits the group still open after the loop, such as Komp 3h in the
                        // example above; without this step the last account would never be
                        // returned.
                        balanceMain = new TimeAccountBalance();
                        balanceMain.Account = accountMain;
                        balanceMain.Balance = XmlConvert.ToString(totalBalance);
                        balanceMain.BalanceForward = XmlConvert.ToString(totalBalanceForward);
                        yield return new TimeBankViewModel(balanceMain);
                    }
                }
            }
        }

        public TimeBankViewModel(TimeAccountBalance balance)
        {
            this.balance = balance;
        }

        /// <summary>
        /// Parses the stored duration on every read, so an invalid string throws a FormatException
        /// here rather than at construction.
        /// </summary>
        public TimeSpan Balance
        {
            get { return XmlConvert.ToTimeSpan(balance.Balance); }
        }

        public string Name
        {
            get { return balance.Account.Name; }
        }
    }
}
