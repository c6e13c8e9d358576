/*
 * DataField turns a layout string into a list of fields, and each field then forms one value as
 * fixed text. The F helper parses a one-field layout and returns that field. Sum builds the
 * grouping totals that the account forms read. Each test therefore pins the text that one layout
 * gives for one value. Fields in a layout are split by '|' and their parts by ';', and the
 * expected strings show how width, adjustment, padding and decimal separator act.
 */
using System;
using System.Collections.Generic;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace Payroll.Tests
{
    // 052's DataField forms pad, cut and round each field as its layout, unit and round-off rule say.
    public class FieldTests
    {
        /// <summary>
        /// Parses the layout into a new list through the ref parameter and returns its first field;
        /// a layout that yields no field makes the indexing throw.
        /// </summary>
        static DataField F(string layout)
        {
            List<DataField> fields = new List<DataField>();
            DataField.LoadDataFields(layout, ref fields);
            return fields[0];
        }

        /// <summary>
        /// Every total uses account code 110 over the 8th to the 10th of January 2024 with
        /// AccountDays 2, so between calls only the unit, round-off rule, account value and
        /// schedule change.
        /// </summary>
        static PayrollAccountGroupingSums Sum(PayrollAccountCodeUnit unit, PayrollAccountCodeRoundOffRule round, TimeSpan value, TimeSpan schedule)
        {
            return new PayrollAccountGroupingSums
            {
                AccountCode = new PayrollAccountCode { Code = "110", Unit = unit, RoundOffRule = round },
                AccountValue = new PayrollAccountValue(value, 1), SchemaWorkTime = schedule,
                AccountStartDate = new DateTime(2024, 1, 8), AccountLastDate = new DateTime(2024, 1, 10), AccountDays = 2,
            };
        }

        [Fact]
        public void LayoutFieldsFormatARecord()
        {
            List<DataField> f = new List<DataField>();
            // "Nr" right-aligns 42 in six places with zeros, "Namn" left-aligns with dots, "Datum"
            // gives an eight-digit date, "Tid" joins hours and minutes with a colon, and "Tim"
            // writes hours with a comma; minus 7.5 hours comes out as 007,50, with no sign.
            Assert.True(DataField.LoadDataFields("Nr;6;R;0|Namn;5;L;.|Datum;8;D|Tid;5;T;:|Tim;6;R;0;,", ref f));
            Assert.Equal("000042" + "ab..." + "20240109" + "07:05" + "007,50",
                f[0].FormString("42") + f[1].FormString("ab") + f[2].FormDate(new DateTime(2024, 1, 9)) + f[3].FormTime(new TimeSpan(7, 5, 0)) + f[4].FormDecimalHours(TimeSpan.FromHours(-7.5)));
        }

        [Fact]
        public void DecimalHoursCarryANearlyWholeHour()
        {
            // 7:59:55 is 7.9986 hours, which rounds at two decimals to 8.00 instead of being cut
            // to 7,99.
            Assert.Equal("008,00", F("Tim;6;R;0;,").FormDecimalHours(new TimeSpan(7, 59, 55)));
        }

        [Fact]
        public void StringAndDateFormsRefuseWhatDoesNotFit()
        {
            // A value longer than the width throws, and the unknown adjustment X throws for "1"
            // yet gives three spaces for an empty value; with no width, the value is written
            // unchanged.
            Assert.Throws<Exception>(() => F("Nr;3;R;0").FormString("1234"));
            Assert.Throws<Exception>(() => F("Nr;3;X").FormString("1"));
            Assert.Equal("   ", F("Nr;3;X").FormString(""));
            Assert.Equal("1234", F("Nr").FormString("1234"));
            // YYMMDD gives six digits left-aligned in eight places with spaces, DN puts the day
            // first, and a fourth part sets the date separator; a seven-wide D field and a
            // three-wide T field are too narrow and throw.
            Assert.Equal("240109  ", F("D;8;YYMMDD").FormDate(new DateTime(2024, 1, 9)));
            Assert.Equal("090124", F("D;6;DN").FormDate(new DateTime(2024, 1, 9)));
            Assert.Equal("2024-01-09", F("D;10;D;-").FormDate(new DateTime(2024, 1, 9)));
            Assert.Throws<Exception>(() => F("D;7;D").FormDate(DateTime.Today));
            Assert.Throws<Exception>(() => F("T;3;T").FormTime(TimeSpan.Zero));
        }

        [Fact]
        public void AccountTimeFollowsItsUnit()
        {
            // 7:15 against an 8-hour schedule gives 7.25 decimal hours; WorkDay gives AccountDays
            // 2; LastDay gives 3, the count of days from the 8th to the 10th inclusive; Percent
            // gives 7.25 / 8 = 90.625, written 90,62; DayHourMinute keeps 07,15; Minute gives 7 ×
            // 60 + 15 = 435.
            TimeSpan v = new TimeSpan(7, 15, 0), day = TimeSpan.FromHours(8);
            Assert.Equal("7,25", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
            Assert.Equal("2,00", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.WorkDay, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
            Assert.Equal("3,00", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.LastDay, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
            Assert.Equal("90,62", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.Percent, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
            Assert.Equal("07,15", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DayHourMinute, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
            Assert.Equal("435", F("A;0").FormAccountTime(Sum(PayrollAccountCodeUnit.Minute, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
            // A percentage of a zero schedule throws, and so does a unit value past the end of the
            // enum.
            Assert.Throws<Exception>(() => F("A;0").FormAccountTime(Sum(PayrollAccountCodeUnit.Percent, PayrollAccountCodeRoundOffRule.Decimal2, v, TimeSpan.Zero)));
            Assert.Throws<Exception>(() => F("A;0").FormAccountTime(Sum(PayrollAccountCodeUnit.CalendarDays + 100, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
        }

        [Fact]
        public void AccountTimeRoundsAndSignsAsConfigured()
        {
            // 7:20 is 7.333 hours, which HalfAHour writes as 8,00 and DecimalHourRule as 7,00.
            // 7:20:59 is 7.3497 hours, which Decimal2Truncate cuts to 7,34 and Decimal2 rounds to
            // 7,35. This form refuses NearestQuarter.
            TimeSpan v = new TimeSpan(7, 20, 0), day = TimeSpan.FromHours(8);
            Assert.Equal("8,00", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.HalfAHour, v, day)));
            Assert.Equal("7,00", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.DecimalHourRule, v, day)));
            Assert.Equal("7,34", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.Decimal2Truncate, new TimeSpan(7, 20, 59), day)));
            Assert.Equal("7,35", F("A;0;;;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.Decimal2, new TimeSpan(7, 20, 59), day)));
            Assert.Throws<Exception>(() => F("A;0").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.NearestQuarter, v, day)));
            // Adjust D: sign first, the value right-aligned in the rest of the field
            Assert.Equal("-0007,33", F("A;8;D;0;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.Decimal2, -v, day)));
            // A positive value keeps the sign place as a space, so both outputs fill all eight
            // places.
            Assert.Equal(" 0007,33", F("A;8;D;0;,").FormAccountTime(Sum(PayrollAccountCodeUnit.DecimalHour, PayrollAccountCodeRoundOffRule.Decimal2, v, day)));
        }

        [Fact]
        public void PercentFormsNeedASchedule()
        {
            // 4 of 8 scheduled hours is 0.5, which a field with a comma separator writes as 50,00.
            PayrollAccountGroupingSums half = Sum(PayrollAccountCodeUnit.Percent, PayrollAccountCodeRoundOffRule.Decimal2, TimeSpan.FromHours(4), TimeSpan.FromHours(8));
            Assert.Equal("50,00", F("P;0;;;,").FormAccountPercent(half));
            // With 0 as the last layout part, the same half comes out with no decimals,
            // zero-padded to three places as 050.
            Assert.Equal("050", F("P;3;R;0;;0").FormAccountPercent(half));
            // 359 minutes of 480 is 74.79 percent, which the approximating form turns into 75 and
            // writes as 7500, with no separator.
            Assert.Equal("7500", F("P;4;R;0").FormAndApproximatePercent(Sum(PayrollAccountCodeUnit.Percent, PayrollAccountCodeRoundOffRule.Decimal2, TimeSpan.FromMinutes(359), TimeSpan.FromHours(8))));
            PayrollAccountGroupingSums noSchedule = Sum(PayrollAccountCodeUnit.Percent, PayrollAccountCodeRoundOffRule.Decimal2, TimeSpan.FromHours(4), TimeSpan.Zero);
            // With no schedule the share cannot be derived and the form throws. Once percent is
            // set and percentValid marks it usable, the stored 0.25 is written as 25,00.
            Assert.Throws<Exception>(() => F("P;0").FormAccountPercent(noSchedule));
            noSchedule.percent = 0.25;
            noSchedule.percentValid = true;
            Assert.Equal("25,00", F("P;0;;;,").FormAccountPercent(noSchedule));
        }

        [Fact]
        public void TimeSpanFormKeepsTheSignPlace()
        {
            // Adjust D leaves a space in front of a positive 1:30 written as 0150, adjust A puts
            // the minus there for a negative value, and a zero width throws.
            Assert.Equal(" 0150", F("T;5;D;0").FormTimeSpan(new TimeSpan(1, 30, 0)));
            Assert.Equal("-0130", F("T;5;A;0").FormTimeSpan(new TimeSpan(-1, -30, 0)));
            Assert.Throws<Exception>(() => F("T;0;A").FormTimeSpan(TimeSpan.Zero));
        }
    }
}
