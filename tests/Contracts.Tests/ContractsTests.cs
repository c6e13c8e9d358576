using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Contracts.Tests
{
    public class ContractsTests
    {
        static readonly DateTime Day = new DateTime(2024, 3, 4);

        static ResultingIntervalOperand Op(int h0, int h1, decimal factor = 1)
        {
            return new ResultingInterval { Start = Day.AddHours(h0), End = Day.AddHours(h1), Length = TimeSpan.FromHours(h1 - h0) }.GetOperand(factor);
        }

        // Rules are offered to a contract type when their identifiers match by Uri alone.
        [Fact]
        public void ContractTypes_MatchByUriOnly()
        {
            var cmp = new ContractTypeEqualityComparer();
            var a = new ContractTypeIdentifier { Name = "Timlön", Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component", Version = "1" };
            var b = new ContractTypeIdentifier { Uri = a.Uri };
            Assert.True(cmp.Equals(a, b));
            Assert.Equal(cmp.GetHashCode(a), cmp.GetHashCode(b));
            Assert.False(cmp.Equals(a, new ContractTypeIdentifier { Name = a.Name, Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" }));
            Assert.Single(new[] { a, b }.Distinct(cmp));
        }

        [Theory]
        [InlineData(5, null, 5, null, true)]
        [InlineData(5, null, 5, 0, false)]
        [InlineData(5, 2, 5, 2, true)]
        [InlineData(5, 2, 5, 3, false)]
        [InlineData(5, 2, 6, 2, false)]
        public void IntervalKeys_NullReasonMatchesOnlyNull(int s1, int? r1, int s2, int? r2, bool equal)
        {
            var map = new Dictionary<KeyIntervalReason, int> { { new KeyIntervalReason(s1, r1), 1 } };
            Assert.Equal(equal, map.ContainsKey(new ResultingInterval { IntervalSubTypeId = s2, ReasonId = r2 }.Key));
        }

        // A rule interval config whose key has been read still serializes, as it does between server parts.
        [Fact]
        public void IntervalConfig_SerializesAfterItsKeyIsRead()
        {
            var config = new RuleIntervalConfig { IntervalSubTypeId = 5, ReasonId = 2, AccountId = 7 };
            Assert.NotNull(config.Key);
            var stream = new System.IO.MemoryStream();
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, config);
            stream.Position = 0;
            var back = (RuleIntervalConfig)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
            Assert.Equal(config.Key, back.Key);
        }

        [Fact]
        public void Registrations_SortByTimeWithReasonFirstAtEqualTime()
        {
            var late = new Registration { RegistrationId = 1, Time = Day.AddHours(16) };
            var plain = new Registration { RegistrationId = 2, Time = Day.AddHours(8) };
            var reason = new Registration { RegistrationId = 3, Time = Day.AddHours(8), ReasonId = 7 };
            var list = new List<Registration> { late, plain, reason };
            list.Sort(RegistrationComparer.Instance);
            Assert.Equal(new[] { 3, 2, 1 }, list.Select(r => r.RegistrationId));
            list.Sort(RegistrationComparerReverse.Instance);
            Assert.Equal(new[] { 1, 3, 2 }, list.Select(r => r.RegistrationId));
        }

        [Theory]
        [InlineData(4, 2)]
        [InlineData(-4, -2)]
        [InlineData(0, 0)]
        public void Operand_ClippedKeepsTheSignOfItsLength(int lengthHours, int expectedHours)
        {
            var op = new ResultingIntervalOperand { Start = Day.AddHours(8), End = Day.AddHours(12), Length = TimeSpan.FromHours(lengthHours), Factor = 1 };
            var part = op.Intersect(new TimeEntry(Day.AddHours(10), Day.AddHours(14)));
            Assert.Equal(Day.AddHours(10), part.Start);
            Assert.Equal(TimeSpan.FromHours(expectedHours), part.Length);
            Assert.Null(op.Intersect(new TimeEntry(Day.AddHours(12), Day.AddHours(13))));
        }

        [Fact]
        public void Operand_WithOtherLengthIsRefused()
        {
            var op = new ResultingIntervalOperand { Start = Day.AddHours(8), End = Day.AddHours(12), Length = TimeSpan.FromHours(1), Factor = 1 };
            Assert.Throws<RuleConfigurationException>(() => op.Intersect(new TimeEntry(Day.AddHours(10), Day.AddHours(14))));
        }

        // A contract sums the resulting intervals of an account; a coding rule moves a weighted
        // share of it up to a border (GetParts), and the cost-centre split cuts it by time.
        [Fact]
        public void TimeAccount_SumsWeightsSplitsAndCuts()
        {
            var acc = AccountTransactionWithOptIntervals.CreateTimeAccount(10, 3, Day);
            acc.Add(Op(8, 10));
            acc.Add(Op(10, 14));
            Assert.Equal(TimeSpan.FromHours(6), acc.TimeAmount);

            var weighted = acc.Multiply(1.5m);
            Assert.Equal(TimeSpan.FromHours(9), weighted.TimeAmount);
            Assert.All(weighted.OptIntervals, o => Assert.Equal(1.5m, o.Factor));
            Assert.Equal(TimeSpan.FromHours(6), acc.TimeAmount);

            var parts = acc.GetParts(0.5m);
            Assert.Equal(TimeSpan.FromHours(3), parts.First.TimeAmount);
            Assert.Equal(TimeSpan.FromHours(3), parts.Second.TimeAmount);
            Assert.Equal(Day.AddHours(11), parts.First.OptIntervals.Max(o => o.End));
            Assert.Equal(Day.AddHours(11), parts.Second.OptIntervals.Min(o => o.Start));
            Assert.Equal(TimeSpan.FromHours(3), parts.First.OptIntervals.Aggregate(TimeSpan.Zero, (t, o) => t + AccountTransactionWithOptIntervals.Amount(o)));

            var slice = acc.Intersect(new TimeEntry(Day.AddHours(9), Day.AddHours(11)));
            Assert.Equal(TimeSpan.FromHours(2), slice.TimeAmount);
            Assert.Equal(10, slice.AccountId);
            acc.Add(slice.Multiply(-1));
            Assert.Equal(TimeSpan.FromHours(4), acc.TimeAmount);
            Assert.Null(acc.Intersect(new TimeEntry(Day.AddHours(15), Day.AddHours(16))));
        }

        [Fact]
        public void UnitAccount_CountsUnitsAndConvertsToTime()
        {
            var units = AccountTransactionWithOptIntervals.CreateUnitAccount(20, null, Day);
            units.IncrementIfUnitAmount(Day.AddHours(8), 1);
            units.Add(new AccountTransaction { AccountId = 20, UnitAmount = 2, TimeAmount = TimeSpan.FromHours(1) });
            Assert.Equal(3, units.UnitAmount);
            Assert.Null(units.TimeAmount);
            var time = units.Multiply(TimeSpan.FromMinutes(30));
            Assert.False(time.IsUnitAmount);
            Assert.Equal(TimeSpan.FromMinutes(90), time.TimeAmount);

            var timeAcc = AccountTransactionWithOptIntervals.CreateTimeAccount(21);
            timeAcc.IncrementIfUnitAmount(Day, 1);
            timeAcc.Add(units);
            timeAcc.Add(Day, TimeSpan.FromHours(2));
            Assert.Null(timeAcc.UnitAmount);
            Assert.Equal(TimeSpan.FromHours(2), timeAcc.TimeAmount);
        }

        // Account limit and rounding rules post the difference, its absolute value and its negation.
        [Fact]
        public void Difference_PostsAbsoluteAndNegatedOnOtherAccounts()
        {
            var diff = new AccountTransaction { AccountId = 1, ResourceMembershipId = 4, TimeAmount = TimeSpan.FromHours(-3) };
            var abs = diff.AbsoluteTimeAmount(2);
            var neg = diff.NegatedTimeAmount(3);
            Assert.Equal(new[] { 2, 3 }, new[] { abs.AccountId, neg.AccountId });
            Assert.Equal(TimeSpan.FromHours(3), abs.TimeAmount);
            Assert.Equal(TimeSpan.FromHours(3), neg.TimeAmount);
            Assert.Equal(TimeSpan.FromHours(-1), new AccountTransaction { TimeAmount = TimeSpan.FromHours(1) }.NegatedTimeAmount(3).TimeAmount);
            Assert.Equal(TimeSpan.FromHours(-3), diff.TimeAmount);
        }
    }
}
