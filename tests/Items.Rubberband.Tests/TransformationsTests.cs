/*
 * Tests the two converters between period sets and date sets in both directions. A period set is
 * converted to a date set, enumerated over a window and compared as text, then converted back and
 * checked field by field. The cases cover calendar periods with start, end or duration, named
 * periods used as exclusions, time periods that cross midnight, and shift-week cycles. They also
 * cover the custom-expression string used when a date set has no structured form, the identifier
 * helpers and the account-transaction extensions.
 */
using System;
using System.Linq;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.DateSet;
using Xunit;

namespace Items.Rubberband.Tests
{
    using DateSet = PRITANEX.Shared.DateSet.DateSet;

    public class TransformationsTests
    {
        /// <summary>
        /// Minutes and seconds are always zero, and the hour defaults to midnight, so every
        /// expected interval lands on a whole hour.
        /// </summary>
        static DateTime D(int y, int m, int d, int h = 0) { return new DateTime(y, m, d, h, 0, 0); }

        /// <summary>
        /// Each enumerated interval is written as start/end at hour precision, and intervals are
        /// joined by spaces. For example, "20240301T00/20240410T00" is one interval from 1 March
        /// 00:00 to 10 April 00:00.
        /// </summary>
        static string Eval(DateSet ds, DateTime from, DateTime to)
        {
            return string.Join(" ", ds.Enumerate(new TimeCollection(from, to)).List.Select(e => e.D0.ToString("yyyyMMdd'T'HH") + "/" + e.D1.ToString("yyyyMMdd'T'HH")));
        }

        /// <summary>
        /// Builds an event with a default unit, so each test only varies the index, the counting
        /// direction, the interval type and its item.
        /// </summary>
        static CalendarEvent Event(int index, CalendarEventIndexOrder order, CalendarEventType type, object item)
        {
            return new CalendarEvent(index, order, new CalendarEventUnit(), new CalendarEventInterval(item, type));
        }

        [Fact]
        public void PeriodSet_ToDateSetAndBack()
        {
            var spring = new CalendarPeriod { Start = Event(1, CalendarEventIndexOrder.FromStart, CalendarEventType.Month, 3), End = Event(1, CalendarEventIndexOrder.FromEnd, CalendarEventType.Month, 5) };
            var holiday = new NamedPeriod { Id = 7.ToIdentifierArray(), Name = "Easter", PeriodSet = new PeriodSet(new object[] { new DateTimePeriod(D(2024, 4, 10), D(2024, 4, 12)) }, null, null, null) };
            DateSet ds = PeriodToDateSetConverter.Convert(new PeriodSet(new object[] { spring }, null, new object[] { holiday }, null));

            // The holiday from 10 to 12 April splits spring in two: 1 Mar–10 Apr and 12 Apr–1 Jun.
            Assert.Equal("20240301T00/20240410T00 20240412T00/20240601T00", Eval(ds, D(2024, 1, 1), D(2025, 1, 1)));

            PeriodSet back = DateSetToPeriodConverter.Convert(ds);
            Assert.Null(back.CustomExpression);
            var period = Assert.IsType<CalendarPeriod>(Assert.Single(back.Periods));
            // Boxing the four event fields into one object array lets a single Equal check index,
            // order, type and item together.
            Assert.Equal(new object[] { 1, CalendarEventIndexOrder.FromStart, CalendarEventType.Month, 3 }, new[] { period.Start.Index, period.Start.IndexOrder, period.Start.Interval.ItemElementName, period.Start.Interval.Item });
            Assert.Equal(new object[] { 1, CalendarEventIndexOrder.FromEnd, CalendarEventType.Month, 5 }, new[] { period.End.Index, period.End.IndexOrder, period.End.Interval.ItemElementName, period.End.Interval.Item });
            var named = Assert.IsType<NamedPeriod>(Assert.Single(back.MustNotInclude));
            Assert.Equal("Easter", named.Name);
            // The exclusion comes back as the same named period, and its identifier array still
            // reads as internal id 7.
            Assert.Equal(7, named.Id.ToInternalId());
        }

        [Fact]
        public void PeriodsWithoutAStructuredShape_TravelAsCustomExpression()
        {
            // Fridays that fall on the 13th. No single period type has this shape, so the reverse
            // conversion leaves Periods null and carries the set as a custom expression.
            DateSet friday13 = new DateSetAnd(new MDay("13"), new WDay("fr"));
            PeriodSet ps = DateSetToPeriodConverter.Convert(friday13);
            Assert.Null(ps.Periods);
            // Equality of the round trip is judged by evaluating both sets over all of 2009, not
            // by comparing structure.
            Assert.Equal(Eval(friday13, D(2009, 1, 1), D(2010, 1, 1)), Eval(PeriodToDateSetConverter.Convert(ps), D(2009, 1, 1), D(2010, 1, 1)));

            // Structured periods and a custom expression in the same set are rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PeriodToDateSetConverter.Convert(new PeriodSet(new object[] { new DateTimePeriod() }, null, null, ps.CustomExpression)));
            // An incomplete expression string also gives ArgumentException.
            Assert.Throws<ArgumentException>(() => PeriodToDateSetConverter.Convert(new PeriodSet { CustomExpression = "<DateSet" }));
            // With an empty period list and only the second slot filled, the result is null rather
            // than a date set.
            Assert.Null(PeriodToDateSetConverter.Convert(new PeriodSet(new object[0], new object[] { new DateTimePeriod() }, null, null)));
            // A period of an unknown type, here a string, gives NotSupportedException.
            Assert.Throws<NotSupportedException>(() => PeriodToDateSetConverter.Convert(new PeriodSet(new object[] { "x" }, null, null, null)));
        }

        [Fact]
        public void CalendarPeriod_NeedsExactlyTwoOfStartEndAndDuration()
        {
            var start = Event(1, CalendarEventIndexOrder.FromStart, CalendarEventType.Month, 3);
            var weeks = new CalendarDuration(2, CalendarDurationUnit.Week);
            // Start in March plus 2 weeks gives 1 March to 15 March, which is 14 days.
            Assert.Equal("20240301T00/20240315T00", Eval(PeriodToDateSetConverter.ConvertPeriod(new CalendarPeriod(start, weeks, null)), D(2024, 1, 1), D(2025, 1, 1)));
            // The duration survives the round trip and End stays null, so the period keeps its
            // start-plus-duration form.
            var back = DateSetToPeriodConverter.ConvertPeriod<CalendarPeriod>(PeriodToDateSetConverter.ConvertPeriod(new CalendarPeriod(start, weeks, null)));
            Assert.Equal(2, back.Duration.Count);
            Assert.Equal(CalendarDurationUnit.Week, back.Duration.Unit);
            Assert.Null(back.End);

            // Exactly two of start, duration and end are required. Three is rejected, and so is
            // start alone on the next line.
            Assert.Throws<ArgumentException>(() => PeriodToDateSetConverter.ConvertPeriod(new CalendarPeriod(start, weeks, start)));
            Assert.Throws<ArgumentException>(() => PeriodToDateSetConverter.ConvertPeriod(new CalendarPeriod(start, null, null)));
            // Asking for a period type that does not match the date set's shape throws.
            Assert.Throws<ArgumentException>(() => DateSetToPeriodConverter.ConvertPeriod<TimePeriod>(PeriodToDateSetConverter.ConvertPeriod(new CalendarPeriod(start, weeks, null))));
            Assert.Throws<ArgumentException>(() => DateSetToPeriodConverter.ConvertPeriod<CalendarPeriod>(new WDay("fr")));
        }

        [Theory]
        [InlineData(CalendarEventType.AnyMonth, null, 2, 3, "20240102T00/20240103T00 20240202T00/20240203T00")]
        [InlineData(CalendarEventType.AnyYear, null, -1, 13, "20241231T00/20250101T00")]
        [InlineData(CalendarEventType.Year, 2024, 60, 13, "20240229T00/20240301T00")]
        public void CalendarEvent_DayOfMonthOrYear(CalendarEventType type, object item, int index, int toMonth, string expected)
        {
            // A negative index counts from the end. For example, -1 becomes index 1 with FromEnd.
            var ev = Event(Math.Abs(index), index < 0 ? CalendarEventIndexOrder.FromEnd : CalendarEventIndexOrder.FromStart, type, item);
            // The window runs from 1 January to the first day of toMonth. For the leap-year row,
            // day 60 of 2024 is 31 + 29 days, which gives 29 February.
            Assert.Equal(expected, Eval(PeriodToDateSetConverter.ConvertPeriod(ev), D(2024, 1, 1), D(2024, 1, 1).AddMonths(toMonth - 1)));
        }

        [Fact]
        public void TimePeriod_OverMidnightEndsOnTheNextWeekday()
        {
            // Only the time of day in Start and End matters. An end earlier than the start means
            // the period crosses midnight. DayOfWeek 7 counts only while DayOfWeekSpecified is
            // set.
            var night = new TimePeriod { Start = new DateTime(1, 1, 1, 22, 0, 0), End = new DateTime(1, 1, 1, 6, 0, 0), DayOfWeek = 7, DayOfWeekSpecified = true };
            DateSet ds = PeriodToDateSetConverter.ConvertPeriod(night);
            Assert.Equal("20240107T22/20240108T06", Eval(ds, D(2024, 1, 2), D(2024, 1, 8, 12)));
            var back = DateSetToPeriodConverter.ConvertPeriod<TimePeriod>(ds);
            Assert.Equal(new object[] { 22, 6, 7, true }, new object[] { back.Start.Hour, back.End.Hour, back.DayOfWeek, back.DayOfWeekSpecified });
        }

        [Fact]
        public void ShiftWeekPeriod_SelectsOneWeekOfTheCycle()
        {
            // The cycle is 3 weeks long from Monday 1 January, and week 2 is selected. That gives
            // 8–15 January, then 21 days later 29 January–5 February.
            DateSet ds = PeriodToDateSetConverter.ConvertPeriod(new ShiftWeekPeriod(D(2024, 1, 1), 3, 2));
            Assert.Equal("20240108T00/20240115T00 20240129T00/20240205T00", Eval(ds, D(2024, 1, 1), D(2024, 2, 12)));
            var back = DateSetToPeriodConverter.ConvertPeriod<ShiftWeekPeriod>(ds);
            Assert.Equal(new object[] { D(2024, 1, 1), 3, 2 }, new object[] { back.Start, back.NumberOfWeeks, back.SelectedWeek });
        }

        [Fact]
        public void Identifiers_InternalAndExternal()
        {
            // Null entries are skipped. An entry with a source is external, and "42" with no
            // source is read as the internal id.
            var ids = new[] { null, new Identifier("hr", "A-1"), new Identifier(null, "42"), new Identifier("", "43") };
            Assert.Equal(42, ids.ToInternalId());
            Assert.True(ids.HasExternalId());
            Assert.Equal("A-1", ids.GetExternalIdentifiers().Single().Value);
            // An array with only external identifiers has no internal id.
            Assert.Null(new[] { new Identifier("hr", "1") }.ToInternalId());
            Assert.Null(((Identifier[])null).ToInternalId());
            Assert.Null(new Identifier(null, "").ToInternalId());
            // A non-numeric value without a source throws instead of returning null.
            Assert.Throws<ApplicationException>(() => new Identifier(null, "x1").ToInternalId());
            Assert.Null(((int?)null).ToIdentifierArray());
            Assert.Equal(5, ((int?)5).ToIdentifierArray().ToInternalId());
            Assert.Null("9".ToIdentifier().Source);
        }

        /// <summary>
        /// Is neither a time nor a unit transaction, so it reaches the extensions' unsupported
        /// case.
        /// </summary>
        class OtherTransaction : AccountTransaction { }

        [Fact]
        public void AccountTransactions_TimeAndUnitOnly()
        {
            // Amount is an ISO 8601 duration of minus 1h30m. At 08:00 that gives AccountLastTime
            // 09:30 (8:00 − (−1:30)).
            var time = new TimeAccountTransaction { TransactionTime = D(2024, 1, 1, 8), Amount = "-PT1H30M", Account = new TimeAccount { Id = 3.ToIdentifierArray() } };
            Assert.Equal(new TimeSpan(9, 30, 0), time.AccountLastTime());
            Assert.Equal(3, time.AccountId());
            // Without a specified standard type on the account, the type reads as Unknown.
            Assert.Equal(StandardAccountType.Unknown, time.StandardType());
            Assert.False(time.IsZero());
            var unit = new UnitAccountTransaction { TransactionTime = D(2024, 1, 1, 8), Account = new UnitAccount { StandardType = StandardAccountType.Project, StandardTypeSpecified = true } };
            Assert.Equal(StandardAccountType.Project, unit.StandardType());
            // A unit transaction with no amount counts as zero, and asking it for a time span
            // throws.
            Assert.True(unit.IsZero());
            Assert.Throws<InvalidOperationException>(() => unit.AmountTS());
            Assert.Throws<InvalidOperationException>(() => new OtherTransaction().AccountId());
        }
    }
}
