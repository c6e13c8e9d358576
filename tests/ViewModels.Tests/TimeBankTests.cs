/*
 * Checks that the time-bank view model yields nothing for an employee whose only resource
 * membership is marked as not primary, even though that membership holds a two-hour flex balance.
 */
using System;
using System.Linq;
using System.Xml;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using Xunit;

namespace ViewModels.Tests
{
    public class TimeBankTests
    {
        [Fact]
        public void EmployeeWithoutAPrimaryMembershipHasNoBalances()
        {
            var flex = new TimeAccountBalance
            {
                Account = new TimeAccount { Name = "Flex", StandardType = StandardAccountType.Flex, StandardTypeSpecified = true },
                Balance = XmlConvert.ToString(TimeSpan.FromHours(2)),
                BalanceForward = XmlConvert.ToString(TimeSpan.Zero)
            };
            var employee = new Employee
            {
                Employments = new[]
                {
                    new Employment
                    {
                        // IsPrimarySpecified makes the false IsPrimary a stated value, and the
                        // membership still carries the flex balance, so the empty result below has
                        // to come from the flag alone.
                        ResourceMemberships = new[] { new ResourceMembership { IsPrimary = false, IsPrimarySpecified = true, AccountBalance = new AccountBalance[] { flex } } }
                    }
                }
            };

            Assert.Empty(TimeBankViewModel.Create(employee).ToList());
        }
    }
}
