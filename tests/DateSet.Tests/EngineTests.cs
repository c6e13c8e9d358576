/*
 * Checks the date-set engine by building expressions from leaf sets such as DHour, WDay and MDay
 * and combining them with And, Or, Not, During and Starting. Enumerate evaluates them over a
 * window, and S renders the result as space-separated start/end pairs. Further tests cover
 * TimeCollection set operations, ISO 8601 dates, intervals and durations, Easter and holidays,
 * stored named periods, XML round trips, caching, and refused arguments. Where named sets are
 * used, DateSetHelperSingleton is created first, because names are resolved through it during
 * evaluation.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace DateSet.Tests
{
    using DateSet = PRITANEX.Shared.DateSet.DateSet;

    public class EngineTests
    {
        static DateTime D(int y, int m, int d, int h = 0, int mi = 0) { return new DateTime(y, m, d, h, mi, 0); }

        /// <summary>
        /// Each entry becomes D0/D1 in yyyyMMddTHHmm; an empty collection gives "", which the tests
        /// use to mean nothing matched.
        /// </summary>
        static string S(TimeCollection tc)
        {
            return string.Join(" ", tc.List.Select(e => e.D0.ToString("yyyyMMdd'T'HHmm") + "/" + e.D1.ToString("yyyyMMdd'T'HHmm")));
        }

        /// <summary>
        /// Evaluates ds over the window from..to and renders the result with S.
        /// </summary>
        static string Eval(DateSet ds, DateTime from, DateTime to) { return S(ds.Enumerate(new TimeCollection(from, to))); }

        [Fact]
        public void Expressions_EvaluateUnionIntersectionNotDuringAndStarting()
        {
            // The DateSetDeclare instance is not kept; the expression below finds "Holiday" by
            // name through the collection created here.
            DateSetHelperSingleton.Create(new NamedDateSetCollection());
            PublicHolidays ph = new PublicHolidays(2024);
            new DateSetDeclare("Holiday", new DateSetOr(ph.AscensionDay, ph.WhitMonDay));
            // DuringExclusive runs from each 08:15 to the following 16:45, giving one span per
            // day.
            DateSet hours = new DateSetDuringExclusive(new DateSetAnd(new DHour("8"), new HMin("15")), new DateSetAnd(new DHour("16"), new HMin("45")));
            DateSet workHours = new DateSetAnd(hours, new WDay("mo,tu,we,th,fr"), new DateSetNot(new DateSetNamed("Holiday")));
            // Over the week in the window, Thursday drops out as Ascension Day through the Not,
            // and the weekend days drop out through WDay.
            Assert.Equal("20240506T0815/20240506T1645 20240507T0815/20240507T1645 20240508T0815/20240508T1645 20240510T0815/20240510T1645",
                Eval(workHours, D(2024, 5, 6), D(2024, 5, 13)));

            // Friday the 13th came three times in 2009, and each match covers the whole day.
            Assert.Equal("20090213T0000/20090214T0000 20090313T0000/20090314T0000 20091113T0000/20091114T0000",
                Eval(new DateSetAnd(new MDay("13"), new WDay("fr")), D(2009, 1, 1), D(2010, 1, 1)));
            // every third week counted from ISO week 1 of 2005
            Assert.Equal("20050103T0000/20050110T0000 20050124T0000/20050131T0000 20050214T0000/20050221T0000",
                Eval(new DateSetStarting(new DateGreg("2005W01/SINCE"), new Week("P3W", "1")), D(2004, 12, 1), D(2005, 3, 1)));
            // a span from 1 December to the last day of January runs over the new year
            DateSet winter = new DateSetDuring(new DateSetAnd(new YMonth("dec"), new MDay("1")), new DateSetAnd(new YMonth("jan"), new MDay("-1")));
            // The span ends at 00:00 on the last January day, where the end set begins, so that
            // day is not included.
            Assert.Equal("20081201T0000/20090131T0000", Eval(winter, D(2008, 6, 1), D(2009, 6, 1)));
        }

        [Fact]
        public void TimeCollection_IntervalOperations()
        {
            // The factories hand each assertion new collections, so no operation works on the
            // output of an earlier one.
            Func<TimeCollection> a = () => new TimeCollection(new TimeEntry(D(2008, 1, 1), D(2008, 1, 5)), new TimeEntry(D(2008, 1, 6), D(2008, 1, 9)));
            Func<TimeCollection> b = () => new TimeCollection(D(2008, 1, 4), D(2008, 1, 7));
            TimeCollection window = new TimeCollection(D(2008, 1, 1), D(2008, 1, 10));
            // a is 1–5 and 6–9 January and b is 4–7; their intersection keeps 4–5 and 6–7.
            Assert.Equal("20080104T0000/20080105T0000 20080106T0000/20080107T0000", S(a().Intersect(b())));
            // Union then Merge joins 1–5, 4–7 and 6–9 into one span, 1–9.
            Assert.Equal("20080101T0000/20080109T0000", S(a().Union(b()).Merge()));
            // Inverse is what the window 1–10 leaves outside b: 1–4 and 7–10.
            Assert.Equal("20080101T0000/20080104T0000 20080107T0000/20080110T0000", S(b().Inverse(window)));
            // Complement is a minus b within the window: 1–4 and 7–9.
            Assert.Equal("20080101T0000/20080104T0000 20080107T0000/20080109T0000", S(a().Complement(b(), window)));
            // spans that only touch join on Merge but do not intersect
            Assert.Equal("20080101T0000/20080103T0000", S(new TimeCollection(new TimeEntry(D(2008, 1, 2), D(2008, 1, 3)), new TimeEntry(D(2008, 1, 1), D(2008, 1, 2))).Merge()));
            // 1–2 and 2–3 share only the instant at 2 January, so their intersection is empty.
            Assert.Equal("", S(new TimeCollection(D(2008, 1, 1), D(2008, 1, 2)).Intersect(new TimeCollection(D(2008, 1, 2), D(2008, 1, 3)))));
        }

        /// <summary>
        /// A double slash makes the end inclusive, so 200805//200806 runs to July while a single
        /// slash stops at June. P1D/date is the day before the date and P1D//date is the date
        /// itself. 2004060 is ordinal day 60, which in leap year 2004 is 29 February. 20080131/P1M
        /// clamps to February's last day, and 2008/P1W2DT12H ends 9.5 days after the start.
        /// </summary>
        [Theory]
        [InlineData("2008", "20080101T0000", "20090101T0000")]
        [InlineData("200805//200806", "20080501T0000", "20080701T0000")]
        [InlineData("200805/200806", "20080501T0000", "20080601T0000")]
        [InlineData("2004060", "20040229T0000", "20040301T0000")]
        [InlineData("2008W01", "20071231T0000", "20080107T0000")]
        [InlineData("2009W537", "20100103T0000", "20100104T0000")]
        [InlineData("20080512T1124", "20080512T1124", "20080512T1125")]
        [InlineData("P1D/20040305", "20040304T0000", "20040305T0000")]
        [InlineData("P1D//20040305", "20040305T0000", "20040306T0000")]
        [InlineData("20080131/P1M", "20080131T0000", "20080229T0000")]
        [InlineData("2008/P1W2DT12H", "20080101T0000", "20080110T1200")]
        public void Iso8601_DatesAndIntervals(string iso, string d0, string d1)
        {
            ParseIso8601 p = new ParseIso8601(iso);
            Assert.Equal(d0 + "/" + d1, S(new TimeCollection(p.D0, p.D1)));
        }

        [Theory]
        [InlineData("P1Y2M3DT4H5M6S", "P1Y2M3DT4H5M6S")]
        [InlineData("P2W3D", "P2W3D")]
        [InlineData("P08Y05M", "P8Y5M")]
        [InlineData("PT24M", "PT24M")]
        public void Iso8601_Durations(string iso, string expected)
        {
            Assert.Equal(expected, new ParseIso8601Duration(iso).TsTimeSpan.ToString());
        }

        [Theory]
        [InlineData("P", typeof(ParseIsoDateException))]
        [InlineData("PT", typeof(ParseIsoDateException))]
        [InlineData("P11H", typeof(ParseIsoDateException))]
        [InlineData("P1M2W", typeof(ParseIsoDateException))]
        [InlineData("2008-05-01", typeof(ParseIsoDateException))]
        [InlineData("P1D", typeof(ParseIsoDateException))]
        [InlineData("P1D/P2D", typeof(ParseIsoDateException))]
        [InlineData("20081301", typeof(ArgumentOutOfRangeException))]
        public void Iso8601_InvalidStringsAreRejected(string iso, Type error)
        {
            Assert.Throws(error, () => new ParseIso8601(iso));
        }

        [Fact]
        public void Iso8601Week_BuiltFromADayEndsOnItsSunday()
        {
            // A Wednesday's week runs Monday to Sunday, and the same week built as year 2024, week
            // 19 has the same EndDay.
            ISO8601Week week = new ISO8601Week(D(2024, 5, 8));
            Assert.Equal(D(2024, 5, 6), week.StartDay);
            Assert.Equal(D(2024, 5, 12), week.EndDay);
            Assert.Equal(new ISO8601Week(2024, 19).EndDay, week.EndDay);
        }

        [Theory]
        [InlineData(1818, 3, 22)]
        [InlineData(1943, 4, 25)]
        [InlineData(2000, 4, 23)]
        [InlineData(2008, 3, 23)]
        [InlineData(2011, 4, 24)]
        [InlineData(2019, 4, 21)]
        [InlineData(2024, 3, 31)]
        [InlineData(2038, 4, 25)]
        public void Easter_KnownYears(int y, int m, int d)
        {
            Assert.Equal(new DateTime(y, m, d), new Easter(y).EasterDayDateTime);
        }

        [Theory]
        [InlineData(1584)]
        [InlineData(2100)]
        public void Easter_OutsideSupportedYearsThrows(int year)
        {
            // Assert.Throws<Exception> passes only if the exception's type is exactly Exception,
            // not a subclass of it.
            Assert.Throws<Exception>(() => new Easter(year));
        }

        [Theory]
        [InlineData(2024, "GoodFriday", "20240329")]
        [InlineData(2024, "EasterMonday", "20240401")]
        [InlineData(2024, "AscensionDay", "20240509")]
        [InlineData(2024, "WhitSunDay", "20240519")]
        [InlineData(2024, "NationalDay", "20240606")]
        [InlineData(2024, "MidsummerEve", "20240621")]
        [InlineData(2024, "MidsummerDay", "20240622")]
        [InlineData(2024, "AllHallowsDay", "20241102")]
        [InlineData(2025, "AllHallowsDay", "20251101")]
        [InlineData(2024, "ChristmasEve", "20241224")]
        [InlineData(2004, "NationalDay", null)]
        public void PublicHolidays_SwedishDays(int year, string holiday, string day)
        {
            // The holiday is looked up as a PublicHolidays property by name, so each row must name
            // an existing property.
            DateSet ds = (DateSet)typeof(PublicHolidays).GetProperty(holiday).GetValue(new PublicHolidays(year));
            // A null day means the set is empty that year, as with NationalDay in 2004; otherwise
            // the expected span is that whole day.
            string expected = day == null ? "" : day + "T0000/" + DateTime.ParseExact(day, "yyyyMMdd", null).AddDays(1).ToString("yyyyMMdd") + "T0000";
            Assert.Equal(expected, Eval(ds, D(year, 1, 1), D(year + 1, 1, 1)));
        }

        [Fact]
        public void StandardNamedHolidaySets_ForRangeOfYears()
        {
            StandardDateSetsHelper helper = new StandardDateSetsHelper(2020, 2023, new CultureInfo("sv-SE"));
            NamedPeriod[] periods = helper.GetNamedPeriods();
            // 13 * 3 + 13 = 52: per-year sets for 2020, 2021 and 2022, because end year 2023 gets
            // none, plus 13 more sets without a year, such as Långfredag.
            Assert.Equal(13 * 3 + 13, periods.Length);
            Assert.DoesNotContain(periods, p => p.Name == "Långfredag2023");
            XmlSerializer ser = new XmlSerializer(typeof(DateSet));
            // Each period stores its set as XML in CustomExpression; read finds the period by its
            // exact name and deserializes it.
            Func<string, DateSet> read = name => (DateSet)ser.Deserialize(new StringReader(periods.Single(p => p.Name == name).PeriodSet.CustomExpression));
            Assert.Equal("20210402T0000/20210403T0000", Eval(read("Långfredag2021"), D(2021, 1, 1), D(2022, 1, 1)));
            // the union refers to the yearly sets by name, resolved from the stored periods
            NamedDateSetCollection store = new NamedDateSetCollection();
            // The IsDeleted periods go into the store under their names, which is where the union
            // resolves its references.
            foreach (NamedPeriod p in periods.Where(p => p.IsDeleted))
                store.SetNamedDateSet(p.Name, read(p.Name));
            DateSetHelperSingleton.Create(store);
            // Only the stored years 2020 to 2022 give a Good Friday, although the window runs to
            // 2030.
            Assert.Equal("20200410T0000/20200411T0000 20210402T0000/20210403T0000 20220415T0000/20220416T0000",
                Eval(read("Långfredag"), D(2020, 1, 1), D(2030, 1, 1)));
            // With the en-US culture the generated names are English.
            Assert.Contains(new StandardDateSetsHelper(2020, 2021, new CultureInfo("en-US")).GetNamedPeriods(), p => p.Name == "WhitMonday2020");
        }

        [Fact]
        public void Xml_RoundTripKeepsExpressionAndResult()
        {
            // Mixes Starting, a During that crosses the year end, and Not, so each of these types
            // must survive serialization.
            DateSet ds = new DateSetOr(
                new DateSetStarting(new DateGreg("2005W01/SINCE"), new Week("P3W", "1")),
                new DateSetDuring(new DateSetAnd(new YMonth("dec"), new MDay("1")), new DateSetAnd(new YMonth("jan"), new MDay("-1"))),
                new DateSetNot(new WDay("sa,su")));
            XmlSerializer ser = new XmlSerializer(typeof(DateSet));
            StringWriter w = new StringWriter();
            ser.Serialize(w, ds);
            DateSet back = (DateSet)ser.Deserialize(new StringReader(w.ToString()));
            // Equals compares the expressions themselves; the next assertion compares what they
            // evaluate to.
            Assert.True(ds.Equals(back));
            Assert.Equal(Eval(ds, D(2005, 1, 1), D(2006, 3, 1)), Eval(back, D(2005, 1, 1), D(2006, 3, 1)));
        }

        [Fact]
        public void Cached_AnswersFromIntervalTreeClippedToRange()
        {
            DateSet fri13 = new DateSetAnd(new MDay("13"), new WDay("fr"));
            DateSetCached cached = new DateSetCached(fri13, "fri13");
            // The cached result is clipped to the window asked for, so the 13 March span starts at
            // 12:00.
            Assert.Equal("20090313T1200/20090314T0000 20091113T0000/20091114T0000", Eval(cached, D(2009, 3, 13, 12), D(2009, 12, 31)));
            // A window ending exactly at 13 March 00:00 gives nothing, because its end is
            // excluded.
            Assert.Equal("", Eval(cached, D(2009, 2, 14), D(2009, 3, 13)));
            Assert.Equal(Eval(fri13, D(2000, 1, 1), D(2010, 1, 1)), Eval(cached, D(2000, 1, 1), D(2010, 1, 1)));
        }

        [Fact]
        public void Intervals_BoundaryRulesAndRefusals()
        {
            TimeCollection y2008 = new TimeCollection(D(2008, 1, 1), D(2009, 1, 1));
            // MDay("31") matches only the seven months that have 31 days.
            Assert.Equal(7, new MDay("31").Enumerate(y2008).List.Count);
            // -1 counts from the end of the month, which in leap-year February is the 29th.
            Assert.Contains("20080229T0000/20080301T0000", S(new MDay("-1").Enumerate(y2008)));
            // 2020 has an ISO week 53, clipped at the end of the year; 2021 has none.
            Assert.Equal("20201228T0000/20210101T0000", Eval(new YWeek("53"), D(2020, 1, 1), D(2021, 1, 1)));
            Assert.Equal("", Eval(new YWeek("53"), D(2021, 1, 1), D(2022, 1, 1)));
            // Adding one month to 31 January clamps the result to 29 February.
            Assert.Equal(D(2008, 2, 29), new TSTimeSpan(0, 1, 0, 0, 0, 0).Add(D(2008, 1, 31)));
            // This Week is refused only when Enumerate runs, while Day("1,2") below is already
            // refused by its constructor.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Week("P3W", "4").Enumerate(y2008));
            // An And of WDay and Day is refused at evaluation with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new DateSetAnd(new WDay("mo"), new Day("1")).Enumerate(y2008));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Day("1,2"));
        }
    }
}
