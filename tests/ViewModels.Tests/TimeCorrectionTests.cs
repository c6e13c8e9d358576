using System;
using System.Linq;
using System.Xml;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace ViewModels.Tests
{
    public class TimeCorrectionTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        static TimeAccount Account(string name, StandardAccountType type)
        {
            return new TimeAccount { Name = name, Group = "G", StandardType = type, StandardTypeSpecified = true };
        }

        static TimeAccountTransaction Transaction(TimeAccount account, int hour, TimeSpan amount, TimeSpan balanceForward, TimeSpan periodForward)
        {
            return new TimeAccountTransaction
            {
                Account = account,
                TransactionTime = Day.AddHours(hour),
                Amount = XmlConvert.ToString(amount),
                BalanceForward = XmlConvert.ToString(balanceForward),
                Period = new TimeAccountPeriod { BalanceForward = XmlConvert.ToString(periodForward), Start = new DateTime(2026, 3, 1) }
            };
        }

        static ResourceMembership Resource(params AccountTransaction[] transactions)
        {
            return new ResourceMembership
            {
                Id = new[] { new Identifier { Value = "7" } },
                Workdays = new[] { new Workday { Date = Day, WorkdayIntervals = new[] { new WorkdayInterval { Time = Day, AccountTransactions = transactions } } } }
            };
        }

        [Fact]
        public void WorkdayTransactionsSumPerStandardAccountGroup()
        {
            var flexA = Account("Flex A", StandardAccountType.Balance);
            var flexB = Account("Flex B", StandardAccountType.Balance);
            var vacation = Account("Semester", StandardAccountType.Vacation);
            var resource = Resource(
                Transaction(flexA, 8, TimeSpan.FromMinutes(30), TimeSpan.FromHours(2), TimeSpan.FromHours(10)),
                Transaction(flexA, 17, TimeSpan.FromMinutes(45), TimeSpan.FromHours(2.5), TimeSpan.FromHours(10)),
                Transaction(flexB, 12, TimeSpan.FromHours(1), TimeSpan.Zero, TimeSpan.FromHours(1)),
                Transaction(vacation, 9, TimeSpan.FromHours(8), TimeSpan.Zero, TimeSpan.Zero));
            var parent = new ViewModel();

            var transactions = CorrectionAccountTransactionViewModel.FromResource(resource, parent).ToList();
            var groups = CorrectionStandardAccountGroupModel.Group(parent, CorrectionAccountModel.FromTransactions(transactions, parent), false).ToList();

            Assert.Equal(new[] { StandardAccountType.Balance, StandardAccountType.Vacation }, groups.Select(g => g.Type).ToArray());
            var balance = CorrectionAccountSumViewModel.Create(parent, groups[0], transactions.Where(t => t.Account.StandardType == StandardAccountType.Balance));
            Assert.Equal(2.25, balance.AmountAsDouble, 6);
            // Closing balances: Flex A 10:00 + 2:30 + 0:45 (its newest transaction), Flex B 1:00 + 0:00 + 1:00.
            Assert.Equal(13.25 + 2, balance.TotalBalanceAsDouble, 6);
            Assert.Equal(new[] { 1.25, 1.0 }, balance.SubAccounts.Select(s => s.AmountAsDouble).ToArray());
        }

        [Fact]
        public void SubAccountWithoutTransactionsOnTheDayShowsTodayAsItsPeriod()
        {
            var flexA = Account("Flex A", StandardAccountType.Balance);
            var flexB = Account("Flex B", StandardAccountType.Balance);
            var parent = new ViewModel();
            var transactions = CorrectionAccountTransactionViewModel.FromResource(Resource(
                Transaction(flexA, 8, TimeSpan.FromMinutes(30), TimeSpan.Zero, TimeSpan.Zero),
                Transaction(flexB, 12, TimeSpan.FromHours(1), TimeSpan.Zero, TimeSpan.Zero)), parent).ToList();
            var groups = CorrectionStandardAccountGroupModel.Group(parent, CorrectionAccountModel.FromTransactions(transactions, parent), false).ToList();

            // as a day's sum in time correction: Flex B has no transaction that day
            var day = CorrectionAccountSumViewModel.Create(parent, groups[0], transactions.Where(t => t.Account.Name == "Flex A"));
            var empty = day.SubAccounts.Single(s => s.IsEmpty);
            Assert.Equal(DateTime.Today, empty.PeriodStart);
            Assert.Equal(DateTime.Today, empty.PeriodEnd);
        }
    }
}
