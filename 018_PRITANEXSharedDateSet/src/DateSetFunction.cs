/*
 * Calendar helpers for date sets. Lookup tables map lowercase day and month abbreviations to their
 * numbers and back. Conversions run between System.DayOfWeek (Sunday = 0) and ISO weekday numbers
 * (Monday = 1 to Sunday = 7). Two classes turn an nth weekday of a month or a year into a
 * DateTime, counting from the start, or from the end when the number is negative.
 * DateFromDayOfMonth and DateFromDayOfYear both get the ISO number of the period's first day
 * through DayOfWeek2IsoWeekDayNumber, then step in whole weeks from the first matching weekday.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet {
    // Class to handle names of the days and months (only abbreviation implemented)
    public class DateNamesAbbreviation {
        /// <summary>
        /// Forward and reverse maps are filled together from the same static arrays, so each
        /// abbreviation and number pair appears in both directions.
        /// </summary>
        private Dictionary<string, int> day2IsoNo;
        private Dictionary<string, int> month2No;
        private Dictionary<int, string> IsoDayNo2Name;
        private Dictionary<int, string> monthNo2Name;

        private static string[] dayList = new string[] { "mo", "tu", "we", "th", "fr", "sa", "su" };
        private static string[] monthList = new string[] { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };

        public DateNamesAbbreviation() {
            day2IsoNo = new Dictionary<string, int>();
            // dayNo = 1,2,3,...,7 with Mo = 1 and So = 7
            month2No = new Dictionary<string, int>();
            IsoDayNo2Name = new Dictionary<int, string>();
            monthNo2Name = new Dictionary<int, string>();

            // Days are numbered from 1 in dayList order, so "mo" maps to 1 and "su" to 7.
            int d = 1;
            // fill day2IsoNo & isoNo2Name
            foreach (string name in DateNamesAbbreviation.dayList) {
                day2IsoNo.Add(name, d);
                IsoDayNo2Name.Add(d, name);
                ++d;
            }

            // fill month2No & No2month (since month start with january = 1, no indicies are change)
            {
                int mon = 1;
                foreach (string name in DateNamesAbbreviation.monthList) {
                    month2No.Add(name, mon);
                    monthNo2Name.Add(mon, name);
                    ++mon;
                }
            }
        }

        /// <summary>
        /// An unknown number or name in these four lookups throws KeyNotFoundException from the
        /// dictionary indexer; keys are lowercase, so "Mo" is not found.
        /// </summary>
        public string IsoDayNo2DayName(int isoNo) {
            return IsoDayNo2Name[isoNo];
        }

        public int DayName2IsoDayNo(string name) {
            return day2IsoNo[name];
        }

        public string MonthNo2Name(int monthNo) {
            return monthNo2Name[monthNo];
        }

        public int Name2MonthNo(string name) {
            return month2No[name];
        }

        public static string[] DayList {
            get { return DateNamesAbbreviation.dayList; }
        }

        public static string[] MonthList {
            get { return DateNamesAbbreviation.monthList; }
        }
    }

    public class ConvertDateTime2DateSet {
        // d1 - d0
        public static int DiffDayOfWeek(System.DayOfWeek d1, System.DayOfWeek d0) {
            // Sunday (0) is remapped to 7 so both days use ISO numbering; the result is how many
            // days forward d1 lies from d0, from 0 to 6. For example, d1 = Monday and d0 = Sunday
            // gives (7 + 1 - 7) % 7 = 1.
            int d0_ = (int) d0 == 0 ? 7 : (int) d0;
            int d1_ = (int) d1 == 0 ? 7 : (int) d1;
            if (d1_ < d0_) {
                return (7 + d1_ - d0_) % 7;
            }
            return d1_ - d0_;
        }

        // Mone = 1,...,Sund = 7
        // Sund = 0, Mone = 1,...,Satu = 6 is returned by System.DateTime.DayOfWeek
        public static int DayOfWeek2IsoWeekDayNumber(System.DayOfWeek dow) {
            return (int) ConvertDateTime2DateSet.DayOfWeek2IsoWeekDayNumberISO(dow);
        }

        public static IsoDayOfWeek DayOfWeek2IsoWeekDayNumberISO(System.DayOfWeek dow) {
            switch (dow) {
                case DayOfWeek.Monday: return IsoDayOfWeek.ISO_Monday;
                case DayOfWeek.Tuesday: return IsoDayOfWeek.ISO_Tuesday;
                case DayOfWeek.Wednesday: return IsoDayOfWeek.ISO_Wednesday;
                case DayOfWeek.Thursday: return IsoDayOfWeek.ISO_Thursday;
                case DayOfWeek.Friday: return IsoDayOfWeek.ISO_Friday;
                case DayOfWeek.Saturday: return IsoDayOfWeek.ISO_Saturday;
                case DayOfWeek.Sunday: return IsoDayOfWeek.ISO_Sunday;
            }
            throw new System.Exception("Unknown DayOfWeek value");
        }

        // Pre: 1 <= d <= 7
        public static System.DayOfWeek IsoWeekDayNumber2DayOfWeek(int d) {
            // Check precondition
            switch (d) {
                case 1: return DayOfWeek.Monday;
                case 2: return DayOfWeek.Tuesday;
                case 3: return DayOfWeek.Wednesday;
                case 4: return DayOfWeek.Thursday;
                case 5: return DayOfWeek.Friday;
                case 6: return DayOfWeek.Saturday;
                case 7: return DayOfWeek.Sunday;
            }
            // Any d outside 1 to 7 ends here with a DateSetException.
            throw new DateSetException("Veckodagsnummer ej tillåtet, tillåtna värden (1-7)");
        }
    }

    // A structure to handle dates referring to the relative position of
    // a day within a month with weeks as subsets of a month (e.g. last
    // friday of a month)
    public class DateFromDayOfMonth {
        private System.DateTime d0;
        private bool overflow;
        /// <summary>
        /// unit is an ISO weekday (1 = Monday) and dayNo is its occurrence in the month, where a
        /// negative value counts back from the end; with unit = -1, dayNo is a plain day of the
        /// month, and -1 is the last day. Example, the last Friday of March 2024: March 1 is a
        /// Friday (ISO 5), the month has five Fridays, so dayNo = 5 - 1 + 1 = 5, the offset is 1
        /// and dayInMonth = 4 * 7 + 1 = 29, which is March 29.
        /// </summary>
        public DateFromDayOfMonth(int year, int month, int dayNo, int unit) {
            int nrOfDaysInMonth = System.DateTime.DaysInMonth(year, month);
            int dayInMonth = dayNo;
            if (unit != -1) {
                // if -1, the first unit, is not refering to the first day of the month
                if (dayNo < 0) {
                    int nrOfDaysInY = NrOfWeekDaysInMonth(year, month, unit);
                    dayNo = nrOfDaysInY + dayNo + 1;
                }

                System.DateTime firstWeekDayOfMonth = new System.DateTime(year, month, 1);

                System.DayOfWeek dowFirst = firstWeekDayOfMonth.DayOfWeek;


                dayInMonth = ((dayNo - 1) * 7) + this.OffsetInFirstWeek(dowFirst, unit); // Mon = 1 .. Sun = 7
            }
            else if (dayNo < 0) {
                dayInMonth = nrOfDaysInMonth + dayNo + 1;
            }
            // An occurrence past the month's end, such as a fifth Monday in a month with only
            // four, just sets overflow; the date below is still built and falls in the following
            // month, and IsOverflow is the only sign of this.
            if (dayInMonth > nrOfDaysInMonth) {
                overflow = true;
            }

            d0 = new System.DateTime(year, month, 1);
            d0 = d0.AddDays(dayInMonth - 1);
        }

        public bool IsOverflow {
            get { return overflow; }
        }

        /// <summary>
        /// Counts how often weekday unit occurs in the month. A 28-day month has exactly four of
        /// each weekday. Otherwise the weekday of the 1st occurs five times, the next one (isoDayNo
        /// % 7 + 1 wraps Sunday to Monday) needs at least 30 days, and the one after that needs 31.
        /// </summary>
        private int NrOfWeekDaysInMonth(int year, int month, int unit) {
            System.DateTime firstWeekDayOfMonth = new System.DateTime(year, month, 1);

            System.DayOfWeek dowFirst = firstWeekDayOfMonth.DayOfWeek;
            int days = System.DateTime.DaysInMonth(year, month);
            int isoDayNo = ConvertDateTime2DateSet.DayOfWeek2IsoWeekDayNumber(dowFirst);
            if (days == 28)
                return 4;
            if (isoDayNo == unit)
                return 5;
            else if (((isoDayNo % 7) + 1) == unit && days > 29)
                return 5;
            else if (((((isoDayNo % 7) + 1) % 7) + 1) == unit && days > 30)
                return 5;
            return 4;
        }

        /// <summary>
        /// Gives the day of the month of the first occurrence of unit; with the 1st on a Wednesday
        /// (3) and unit Monday (1), ((1 - 3 + 7) % 7) + 1 = 6, the 6th.
        /// </summary>
        private int OffsetInFirstWeek(System.DayOfWeek firstDayOf, int unit) {
            int isoDayNo = ConvertDateTime2DateSet.DayOfWeek2IsoWeekDayNumber(firstDayOf);
            return ((unit - isoDayNo + 7) % 7) + 1;
        }

        public System.DateTime Date {
            get { return d0; }
        }
    }

    // A structure to handle dates referring to the relative position of
    // a day within a year with weeks as subsets (e.g. last friday of a year)
    public class DateFromDayOfYear {
        private System.DateTime d0;
        /// <summary>
        /// Same scheme as DateFromDayOfMonth over a whole year, but with no overflow flag; in the
        /// weekday branch nrOfDaysInY is reused to hold that weekday's count in the year. Example,
        /// the last Sunday of 2024: January 1 is a Monday, Sunday occurs 52 times, the offset is 7,
        /// so dayInY = 51 * 7 + 7 = 364, which is December 29.
        /// </summary>
        public DateFromDayOfYear(int year, int dayNo, int unit) {
            int nrOfDaysInY = System.DateTime.IsLeapYear(year) ? 366 : 365;
            int dayInY = dayNo;
            if (unit != -1) {
                // if -1, the first unit, is not refering to the first day of the month
                if (dayNo < 0) {
                    nrOfDaysInY = NrOfWeekDaysInYear(year, unit);
                    dayNo = nrOfDaysInY + dayNo + 1;
                }

                System.DateTime firstWeekDayOfYear = new System.DateTime(year, 1, 1);

                System.DayOfWeek dowFirst = firstWeekDayOfYear.DayOfWeek;

                dayInY = ((dayNo - 1) * 7) + this.OffsetInFirstWeek(dowFirst, unit); // Mon = 1 .. Sun = 7
            }
            else if (dayNo < 0) {
                // With unit = -1, dayNo = -1 gives 365 or 366, the last day of the year.
                dayInY = nrOfDaysInY + dayNo + 1;
            }

            d0 = new System.DateTime(year, 1, 1);
            d0 = d0.AddDays(dayInY - 1);
        }
        /// <summary>
        /// A 365-day year is 52 weeks plus one day, so only the weekday of January 1 occurs 53
        /// times; a leap year adds the weekday after it.
        /// </summary>
        private int NrOfWeekDaysInYear(int year, int unit) {
            System.DateTime firstWeekDayOfYear = new System.DateTime(year, 1, 1);

            System.DayOfWeek dowFirst = firstWeekDayOfYear.DayOfWeek;

            int isoDayNo = ConvertDateTime2DateSet.DayOfWeek2IsoWeekDayNumber(dowFirst);

            if (isoDayNo == unit)
                return 53;
            else if (((isoDayNo % 7) + 1) == unit && System.DateTime.IsLeapYear(year))
                return 53;
            return 52;
        }

        private int OffsetInFirstWeek(System.DayOfWeek firstDayOfYear, int unit) {
            int isoDayNo = ConvertDateTime2DateSet.DayOfWeek2IsoWeekDayNumber(firstDayOfYear);
            return ((unit - isoDayNo + 7) % 7) + 1;
        }

        public System.DateTime Date {
            get { return d0; }
        }

    }
}
