/*
 * Converts between a date set that holds one count of days, weeks, months or years and a plain
 * length-and-unit pair, and formats that pair as text. TryParse reads the count from the first
 * argument interval of a time-interval date set and picks the unit from its concrete type.
 * ToDateSet builds a date element of the matching kind back from the stored length and unit.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace DateSetEditorTest {
    public class CalendarDuration {
        private int length;
        private CalendarItem unit;

        /// <summary>
        /// Returns false with a null duration when the input is not a time interval or is not one
        /// of the four handled types.
        /// </summary>
        public static bool TryParse(DateSet dateSet, out CalendarDuration duration) {
            duration = null;
            if (!(dateSet is TimeInterval)) {
                return false;
            }

            TimeInterval interval = (TimeInterval) dateSet;
            int length = interval.ArgumentIntervalList[0].Pos;
            CalendarUnit unit;
            if (dateSet is Day) {
                unit = CalendarUnit.Day;
            }
            else if (dateSet is Week) {
                // A week maps to the Weekday unit, and ToDateSet turns Weekday back into a week
                // element, so the pair round-trips.
                unit = CalendarUnit.Weekday;
            }
            else if (dateSet is Month) {
                unit = CalendarUnit.Month;
            }
            else if (dateSet is Year) {
                unit = CalendarUnit.Year;
            }
            else {
                return false;
            }

            duration = new CalendarDuration(length, PeriodDateSetPartEditor.FindDuration(unit));
            return true;
        }

        public CalendarDuration() {}

        public CalendarDuration(int length, CalendarItem unit) {
            this.length = length;
            this.unit = unit;
        }

        public int Length {
            get { return length; }
        }

        public CalendarItem Unit {
            get { return unit; }
        }

        public DateSet ToDateSet() {
            switch (unit.Unit) {
                case CalendarUnit.Day:
                    return DateElement.CreateDay(NumberArgument.CreateNumberArgument_Arg(length));
                case CalendarUnit.Weekday:
                    return DateElement.CreateWeek(NumberArgument.CreateNumberArgument_Arg(length));
                case CalendarUnit.Month:
                    return DateElement.CreateMonth(NumberArgument.CreateNumberArgument_Arg(length));
                case CalendarUnit.Year:
                    return DateElement.CreateYear(NumberArgument.CreateNumberArgument_Arg(length));
                default:
                    throw new ArgumentException(SR.GetText("Text_ErrorUnitMustBeDayWeekdayMonthOrYear"));
            }
        }

        public override string ToString() {
            // For example, length 3 with a unit described as "Days" gives "3 days".
            return string.Format("{0} {1}", length, unit.Description.ToLower());
        }
    }
}
