using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LanvoTo.CalcEngine.Basic;
using LanvoTo.Contracts;
using Xunit;

namespace CalcEngines.Tests
{
    // BasicCalcEngine.Calculate on a work pass's resulting intervals; references map Value 1 -> subtype 10, 2 -> 20.
    public class EngineTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);
        static readonly Dictionary<string, List<int>> Accounts = new Dictionary<string, List<int>> { { "P", new List<int> { 100 } }, { "Q", new List<int> { 200, 201 } } };

        public static CalcEngineConfig Config(string xml)
        {
            return new CalcEngineConfig
            {
                Uri = BasicCalcEngineControl.URIComponentControl,
                Config = xml,
                References = new CalcEngineReferenceConfig { ScheduleIntervals = new[] { new CalcEngineReference { Value = 1, Id = 10 }, new CalcEngineReference { Value = 2, Id = 20 } } }
            };
        }

        public static string Xml(params BasicCalcEngineScheduelInterval2AccountReference[] rows)
        {
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(BasicCalcEngineConfiguration)).Serialize(w, new BasicCalcEngineConfiguration { scheduleInterval2AccountReference = rows });
            return w.ToString();
        }

        public static BasicCalcEngineScheduelInterval2AccountReference Row(int value, string reference, decimal factor)
        {
            return new BasicCalcEngineScheduelInterval2AccountReference { IntervalSubTypeId = value, accountReference = reference, factor = factor };
        }

        public static ResultingInterval Interval(int subType, double from, double to)
        {
            return new ResultingInterval { IntervalSubTypeId = subType, Start = Day.AddHours(from), End = Day.AddHours(to) };
        }

        public static ActivityProgress Activity(double from, double to)
        {
            return new ActivityProgress { ActivityId = 7, From = Day.AddHours(from), To = Day.AddHours(to) };
        }

        public static string[] Booked(IEnumerable<AccountTransaction> transactions)
        {
            return transactions.Cast<ProjectAccountTransaction>().Select(t => string.Format("{0} {1:HH:mm}-{2:HH:mm} {3}", t.AccountId, t.Time, t.EndTime, t.TimeAmount.Value.TotalMinutes)).ToArray();
        }

        static string[] Calculate(string xml, ActivityProgress activity, params ResultingInterval[] intervals)
        {
            Provider provider = new Provider(intervals);
            new BasicCalcEngine(Config(xml), null).Calculate(provider.Workpass, activity, Accounts);
            Assert.All(provider.Transactions, t => Assert.Equal(7, t.ActivityId));
            return Booked(provider.Transactions);
        }

        [Fact]
        public void ActivityTimeIsSplitAtIntervalBoundariesAndBookedOnTheMappedAccounts()
        {
            string[] booked = Calculate(Xml(Row(1, "P", 1.5m), Row(2, "Q", 1m)), Activity(8, 12), Interval(20, 9.5, 13), Interval(10, 9, 10));
            Assert.Equal(new[] { "100 09:00-09:30 45", "100 09:30-10:00 45", "200 09:30-10:00 30", "201 09:30-10:00 30", "200 10:00-12:00 120", "201 10:00-12:00 120" }, booked);
        }

        [Fact]
        public void OnlyIntervalsCoveringPartOfTheActivityAreBooked()
        {
            // Touching the activity's edges only, an unmapped subtype (30) and a reference without accounts ("R").
            string xml = Xml(Row(1, "P", 1m), Row(2, "R", 1m));
            Assert.Empty(Calculate(xml, Activity(8, 12), Interval(10, 6, 8), Interval(10, 12, 14), Interval(30, 8, 12), Interval(20, 8, 12)));
            Assert.Equal(new[] { "100 08:00-12:00 240" }, Calculate(xml, Activity(8, 12), Interval(10, 7, 13)));
        }

        [Fact]
        public void TimeAmountIsBookedTimesTheReferenceFactor()
        {
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(BasicCalcEngineConfiguration)).Serialize(w, new BasicCalcEngineConfiguration { timeAmountReferences = new[] { new BasicCalcEngineTimeAmountReference { reference = "P", factor = 1.5m } } });
            Provider provider = new Provider();
            new BasicCalcEngine(Config(w.ToString()), null).CalculateTimeAmount(provider.Workpass, new ActivityProgressTimeAmount { ActivityId = 7, From = Day.AddHours(8), TimeAmount = TimeSpan.FromHours(2) }, Accounts);
            Assert.Equal(new[] { "100 08:00-08:00 180" }, Booked(provider.Transactions));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<BasicCalcEngineConfiguration><factor>")]
        public void MissingOrBadConfigurationFallsBackToTheDefault(string xml)
        {
            Assert.Empty(Calculate(xml, Activity(8, 12), Interval(10, 8, 12)));
        }

        [Fact]
        public void LeadingBlanksBeforeTheXmlDeclarationAreAccepted()
        {
            Assert.Equal(new[] { "100 08:00-09:00 60" }, Calculate("\r\n  " + Xml(Row(1, "P", 1m)), Activity(8, 9), Interval(10, 8, 9)));
        }

        [Fact]
        public void RowsMustMapToDistinctKnownSubtypes()
        {
            Assert.Throws<ArgumentException>(() => new BasicCalcEngine(Config(Xml(Row(3, "P", 1m))), null));
            Assert.Throws<ArgumentException>(() => new BasicCalcEngine(Config(Xml(Row(1, "P", 1m), Row(1, "Q", 1m))), null));
        }
    }
}
