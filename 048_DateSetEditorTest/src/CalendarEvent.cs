/*
 * Converts between a DateSet expression that picks the Nth day or weekday of a month or year and a
 * CalendarEvent holding index, unit, interval and direction, and renders that event as localized
 * text. TryParse reads a YDay or MDay, optionally paired through DateSetAnd with a YMonth or
 * DateGreg, into those four fields. ToDateSet builds the matching expression again, turning a
 * FromEnd direction back into a negative index. CalendarItem pairs a unit with an optional index
 * and compares by those two only.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace DateSetEditorTest
{
    public class CalendarEvent
    {
        private int index;
        private CalendarItem unit;
        private CalendarItem interval;
        private CalendarDirection direction;

        /// <summary>
        /// Accepts a lone YDay or MDay, or a DateSetAnd of exactly two parts whose first is YDay or
        /// MDay and whose second is YMonth or DateGreg (a DateGreg only after a YDay); anything
        /// else returns false with a null event.
        /// </summary>
        public static bool TryParse(DateSet dateSet, out CalendarEvent calendarEvent)
        {
            calendarEvent = null;

            DateSetAnd dsa = dateSet as DateSetAnd;
            // Without a DateSetAnd the whole expression is taken as the unit part, and there is no
            // interval part.
            DateSet unitPart = dateSet, intervalPart = null;
            if (dsa != null)
            {
                if (dsa.Expressions.Count != 2)
                    return false;

                unitPart = dsa.Expressions[0];
                intervalPart = dsa.Expressions[1];
            }

            int index = 1;
            CalendarItem unit, interval;
            CalendarDirection direction = CalendarDirection.FromStart;
            if (!(unitPart is YDay) && !(unitPart is MDay))
                return false;

            // Both accepted types are cast to TimeInterval and only the first argument interval is
            // read: Pos gives the index, and IsUnit chooses a weekday unit over a plain day.
            TimeInterval ti = (TimeInterval)unitPart;
            index = ti.ArgumentIntervalList[0].Pos;
            if (ti.ArgumentIntervalList[0].IsUnit)
                unit = EventInYear.FindUnit(CalendarUnit.Weekday, ti.ArgumentIntervalList[0].Unit);
            else
                unit = EventInYear.FindUnit(CalendarUnit.Day);

            // With no interval part a YDay counts within the year and an MDay within the month,
            // and FindInterval gets no index, so no particular month or year is fixed.
            if (intervalPart == null)
                interval = EventInYear.FindInterval(unitPart is YDay ? CalendarUnit.Year : CalendarUnit.Month);
            else if (intervalPart is YMonth)
            {
                interval = EventInYear.FindInterval(
                    CalendarUnit.Month,
                    ((YMonth)intervalPart).ArgumentIntervalList[0].Pos);
            }
            else if (intervalPart is DateGreg && unitPart is YDay)
            {
                interval = EventInYear.FindInterval(
                    CalendarUnit.Year,
                    ((DateGreg)intervalPart).TimeEntry.YearList[0]);
            }
            else
                return false;

            // A negative position counts from the end: Pos -2 becomes index 2 with direction
            // FromEnd, which ToDateSet turns back into -2.
            if (index < 0)
            {
                direction = CalendarDirection.FromEnd;
                index = Math.Abs(index);
            }

            calendarEvent = new CalendarEvent(index, unit, interval, direction);
            return true;
        }

        public CalendarEvent() { }

        public CalendarEvent(int index, CalendarItem unit, CalendarItem interval, CalendarDirection direction)
        {
            this.index = index;
            this.unit = unit;
            this.interval = interval;
            this.direction = direction;
        }

        public int Index
        {
            get { return index; }
        }

        public CalendarItem Unit
        {
            get { return unit; }
        }

        public CalendarItem Interval
        {
            get { return interval; }
        }

        public CalendarDirection Direction
        {
            get { return direction; }
        }

        /// <summary>
        /// The interval's unit picks MDay or YDay, the unit's kind picks a plain number or a
        /// number-and-weekday argument, and an interval with an index adds a YMonth or a year-only
        /// DateGreg through DateSetAnd; any other unit throws ArgumentException.
        /// </summary>
        public DateSet ToDateSet()
        {
            DateSet unitPart;

            int index = direction == CalendarDirection.FromStart ? this.index : -this.index;

            if (interval.Unit == CalendarUnit.Month)
            {
                if (this.unit.Unit == CalendarUnit.Day)
                    unitPart = DateElement.CreateMDay(NumberArgument.CreateNumberArgument_Arg(index));
                else if (unit.Unit == CalendarUnit.Weekday)
                    unitPart = DateElement.CreateMDay(NumberNumberArgument.CreateNumberNumberArgument(index, unit.Index.Value));
                else
                    throw new ArgumentException(SR.GetText("Text_ErrorUnitCanOnlyBeDayOrWeekday"));

                if (interval.Index != null)
                    return new DateSetAnd(unitPart, DateElement.CreateYMonth(MonthArgument.CreateMonthArgument_Arg(interval.Index.Value)));
                return unitPart;
            }
            if (interval.Unit == CalendarUnit.Year)
            {
                if (this.unit.Unit == CalendarUnit.Day)
                    unitPart = DateElement.CreateYDay(NumberStringArgument.CreateNumberStringArgument_NArg(index));
                else if (unit.Unit == CalendarUnit.Weekday)
                    unitPart = DateElement.CreateYDay(NumberNumberArgument.CreateNumberNumberArgument(index, unit.Index.Value));
                else
                    throw new ArgumentException(SR.GetText("Text_ErrorUnitCanOnlyBeDayOrWeekday"));

                if (interval.Index != null)
                    return new DateSetAnd(unitPart, DateElement.CreateDateGreg(ISODateString.DP_Y(interval.Index.Value)));
                return unitPart;
            }

            throw new ArgumentException(SR.GetText("Text_ErrorIntevalCanOnlyBeMonthOrYear"));
        }

        /// <summary>
        /// Fills a six-argument localized format with the index, its ordinal suffix, the lowercased
        /// descriptions, an in-or-on word chosen by whether the interval has an index, and a
        /// space-led from-the-end phrase only for FromEnd.
        /// </summary>
        public override string ToString()
        {
            return SR.GetText("Text_CalendarEventFormat_6",
                index,
                GetNumberSuffix(index),
                unit.Description.ToLower(),
                interval.Index != null ? SR.GetText("Text_In") : SR.GetText("Text_On"),
                interval.Description.ToLower(),
                direction == CalendarDirection.FromEnd ? " " + SR.GetText("Text_FromTheEnd") : String.Empty);
        }

        /// <summary>
        /// The suffix comes from the decimal digits, and a tens digit of 1 is checked first: 11, 12
        /// and 113 get the ten-to-nineteen text, while 21, 22 and 23 get the first, second and
        /// third texts and 20 or 25 the remaining one.
        /// </summary>
        private static string GetNumberSuffix(int number)
        {
            string numString = number.ToString();
            char lastDigit = numString[numString.Length - 1];

            if (numString.Length > 1 && numString[numString.Length - 2] == '1')
                return SR.GetText("Text_NumeralSuffixTenToNineteen");
            if (lastDigit == '1')
                return SR.GetText("Text_NumeralSuffixFirst");
            if (lastDigit == '2')
                return SR.GetText("Text_NumeralSuffixSecond");
            if (lastDigit == '3')
                return SR.GetText("Text_NumeralSuffixThird");
            return SR.GetText("Text_NumeralSuffixFourthToZeroth");
        }
    }

    public class CalendarItem
    {
        private string description;
        private CalendarUnit unit;
        private int? index;

        public CalendarItem(string description, CalendarUnit unit, int? index)
        {
            this.description = description;
            this.unit = unit;
            this.index = index;
        }

        public string Description
        {
            get { return description; }
        }

        public CalendarUnit Unit
        {
            get { return unit; }
        }

        public int? Index
        {
            get { return index; }
        }

        public override string ToString()
        {
            return description;
        }

        /// <summary>
        /// Description is ignored, so items with the same unit and index are equal even if their
        /// descriptions differ; two null indexes count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            CalendarItem ci = obj as CalendarItem;
            return ci != null &&
                unit == ci.unit &&
                index.Equals(ci.index);
        }

        public override int GetHashCode()
        {
            // Leaves out description to match Equals; a null index hashes to 0.
            return unit.GetHashCode() ^ index.GetHashCode();
        }
    }
}
