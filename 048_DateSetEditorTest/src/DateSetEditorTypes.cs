/*
 * Defines the entry kinds for a date-set editor: named set, daily time window, weekday window,
 * absolute date, calendar period and week interval. Each outer type supplies a default item
 * through Create, a localized Name and Description through SR, an Operands tag, and a TryParse
 * that checks a DateSet expression's node shape and rebuilds the matching item. Each nested item
 * holds editable fields, returns its editor control from GetEditor, renders a summary in ToString
 * and converts back to a DateSet tree in ToDateSet. Time-of-day and weekday entries share the same
 * exclusive-during shape and differ only in how many parts each side has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;

namespace DateSetEditorTest {
    /// <summary>
    /// Wraps a reference to a named date set, chosen from the names that DateSetHelperSingleton
    /// reports.
    /// </summary>
    public class NamedDateSetType : DateSetType {

        public class NamedDateSetItem : DateSetItem {

            /// <summary>
            /// The name is stored as given; ToString shows it unchanged and ToDateSet wraps it in a
            /// DateSetNamed.
            /// </summary>
            private string setName;

            public NamedDateSetItem(string setName) {
                this.setName = setName;
            }

            public string SetName {
                get { return setName; }
                set { setName = value; }
            }

            protected override DateSetPartEditorControl GetEditor() {
                // The editor gets a fresh copy of the current set names each time it is built.
                return new NamedDateSetPartEditor(GetNamedDateSets());
            }

            public override string ToString() {
                return setName;
            }

            public override PRITANEX.Shared.DateSet.DateSet ToDateSet() {
                return new DateSetNamed(setName);
            }

        }

        /// <summary>
        /// Each call queries the helper again and copies the names into a new array, so callers
        /// never hold the helper's own collection.
        /// </summary>
        public static string[] GetNamedDateSets() {
            return new List<string>(DateSetHelperSingleton.Create().NamedDateSet.GetSetNames()).ToArray();
        }

        /// <summary>
        /// Defaults to the first known name, so at least one named set must exist; an empty list
        /// makes the [0] index throw IndexOutOfRangeException.
        /// </summary>
        public override DateSetItem Create() {
            return new NamedDateSetItem(GetNamedDateSets()[0]);
        }

        public override string Name {
            get { return SR.GetText("Text_NamedPeriod"); }
        }

        public override string Description {
            get { return SR.GetText("Text_NamedPeriodDescription"); }
        }

        public override DateSetOperands Operands {
            get { return DateSetOperands.NamedDateSet; }
        }

        /// <summary>
        /// Only a DateSetNamed is accepted, and its Name is copied; any other node leaves entry
        /// null and returns false.
        /// </summary>
        public override bool TryParse(PRITANEX.Shared.DateSet.DateSet dateSet, out DateSetItem entry) {
            entry = null;

            if (dateSet is DateSetNamed) {
                entry = new NamedDateSetItem(((DateSetNamed)dateSet).Name);
                return true;
            }

            return false;
        }

    }

    /// <summary>
    /// Describes a window that repeats every day, from a start time lasting a given duration, which
    /// may run past midnight.
    /// </summary>
    public class TimeOfDayDateSetType : DateSetType {

        public class TimeOfDayDateSetItem : DateSetItem {

            /// <summary>
            /// Start is an offset from midnight and duration the window length; Create uses 0 hours
            /// and 24 hours, which is the whole day.
            /// </summary>
            private TimeSpan start;
            private TimeSpan duration;

            public TimeOfDayDateSetItem(TimeSpan start, TimeSpan duration) {
                this.start = start;
                this.duration = duration;
            }

            public TimeSpan Start {
                get { return start; }
                set { start = value; }
            }

            public TimeSpan Duration {
                get { return duration; }
                set { duration = value; }
            }

            protected override DateSetPartEditorControl GetEditor() {
                return new TimeOfDayDateSetPartEditor();
            }

            public override PRITANEX.Shared.DateSet.DateSet ToDateSet() {
                // The end time of day is (start + duration) in whole minutes modulo 1440, and the
                // next line keeps it within one day; start 22:00 with 4 hours gives 1560 minutes,
                // so 120, which is 02:00.
                TimeSpan end = TimeSpan.FromMinutes((int)((start + duration).TotalMinutes % 1440)); // compute remainder after days
                end = TimeSpan.FromDays(end.TotalDays % 1);

                // Both bounds are AND groups of an hour element and a minute element, ending
                // exclusively; for the whole-day default both bounds become 00:00.
                return new DateSetDuringExclusive(
                    new DateSetAnd(DateElement.CreateDHour(NumberArgument.CreateNumberArgument_Arg((int)start.TotalHours)), DateElement.CreateHMin(NumberArgument.CreateNumberArgument_Arg((int)start.Minutes))),
                    new DateSetAnd(DateElement.CreateDHour(NumberArgument.CreateNumberArgument_Arg((int)end.TotalHours)), DateElement.CreateHMin(NumberArgument.CreateNumberArgument_Arg((int)end.Minutes)))
                );

            }

            public override string ToString() {
                // The text is the localized every-day prefix followed by the window as formatted
                // by TimeOfDay.Format.
                return (SR.GetText("Text_EveryDay") + " " + TimeOfDay.Format(start, duration));
            }

        }

        public override string Name {
            get { return SR.GetText("Text_TimeOfDayPeriod"); }
        }

        public override string Description {
            get { return SR.GetText("Text_TimeOfDayPeriodDescription"); }
        }

        public override DateSetOperands Operands {
            get { return DateSetOperands.TimeOfDay; }
        }

        public override DateSetItem Create() {
            return new TimeOfDayDateSetItem(TimeSpan.FromHours(0), TimeSpan.FromHours(24));
        }

        /// <summary>
        /// Requires a DateSetDuringExclusive whose two sides are AND groups of exactly two parts,
        /// DHour then HMin; three-part groups are left for the weekday type, and only the first
        /// argument interval of each element is read.
        /// </summary>
        public override bool TryParse(DateSet dateSet, out DateSetItem entry) {
            entry = null;

            DateSetDuring during = dateSet as DateSetDuringExclusive;

            if (during == null)
                return false;

            DateSetAnd expr1 = during.DateSet0 as DateSetAnd;
            DateSetAnd expr2 = during.DateSet1 as DateSetAnd;

            if (expr1 == null || expr2 == null)
                return false;

            if (expr1.Expressions.Count != 2 || expr2.Expressions.Count != 2)
                return false;

            if (!(expr1.Expressions[0] is DHour) || !(expr1.Expressions[1] is HMin))
                return false;

            if (!(expr2.Expressions[0] is DHour) || !(expr2.Expressions[1] is HMin))
                return false;

            int h1 = ((DHour)expr1.Expressions[0]).ArgumentIntervalList[0].Pos;
            int m1 = ((HMin)expr1.Expressions[1]).ArgumentIntervalList[0].Pos;
            int h2 = ((DHour)expr2.Expressions[0]).ArgumentIntervalList[0].Pos;
            int m2 = ((HMin)expr2.Expressions[1]).ArgumentIntervalList[0].Pos;

            TimeSpan t1 = TimeSpan.FromHours(h1) + TimeSpan.FromMinutes(m1);
            // When the end is not after the start, a day is added below, so 22:00 to 02:00 becomes
            // 22:00 to 26:00, a 4 hour duration, and equal times such as 00:00 to 00:00 mean 24
            // hours.
            TimeSpan t2 = TimeSpan.FromHours(h2) + TimeSpan.FromMinutes(m2);

            // if period wraps over midnight, add 24 hours
            if (t2 <= t1)
                t2 = t2.Add(TimeSpan.FromDays(1));

            // The duration is the difference of the two bounds after the midnight adjustment, so
            // it is always positive and at most 24 hours.
            entry = new TimeOfDayDateSetItem(t1, t2 - t1);
            return true;
        }

    }

    public class WeekdayDateSetType : DateSetType {

        /// <summary>
        /// Index 0 is Monday through index 6 Sunday; the localized texts are read once when the
        /// class is initialized, and the array length of 7 is also used to wrap weekdays in
        /// TryParse.
        /// </summary>
        public static string[] Weekdays = new string[] {
        SR.GetText("Text_Day_Mondays"),
        SR.GetText("Text_Day_Tuesdays"),
        SR.GetText("Text_Day_Wednesdays"),
        SR.GetText("Text_Day_Thursdays"),
        SR.GetText("Text_Day_Fridays"), SR.GetText("Text_Day_Saturdays"), SR.GetText("Text_Day_Sundays")};

        public class WeekdayDateSetItem : DateSetItem {

            /// <summary>
            /// Weekday is a zero-based index into Weekdays; the parameterless constructor leaves it
            /// at 0 with zero start and zero duration.
            /// </summary>
            private int weekday;
            private TimeSpan start;
            private TimeSpan duration;

            public WeekdayDateSetItem() {
            }

            public WeekdayDateSetItem(int weekday, TimeSpan start, TimeSpan duration) {
                this.weekday = weekday;
                this.start = start;
                this.duration = duration;
            }

            public int Weekday {
                get { return weekday; }
                set { weekday = value; }
            }

            public TimeSpan Start {
                get { return start; }
                set { start = value; }
            }

            public TimeSpan Duration {
                get { return duration; }
                set { duration = value; }
            }

            protected override DateSetPartEditorControl GetEditor() {
                return new WeekdayDateSetPartEditor();
            }

            public override PRITANEX.Shared.DateSet.DateSet ToDateSet() {
                // The end weekday adds the whole days in start + duration modulo 7; Friday (4)
                // from 22:00 for 4 hours gives 26 hours, one whole day, so Saturday (5), and the
                // next line gives an end time of 02:00.
                int w2 = (weekday + (int)(start + duration).TotalDays) % 7;
                
                TimeSpan end = TimeSpan.FromMinutes((int)((start + duration).TotalMinutes % 1440)); // compute remainder after days

                // The weekday argument is one-based, so weekday + 1 is passed here and TryParse
                // subtracts 1 again.
                DateSetAnd set1 = new DateSetAnd(new DateSet[] { DateElement.CreateWDay(WeekDayArgument.CreateWeekDayArgument_Arg(weekday+1)), DateElement.CreateDHour(NumberArgument.CreateNumberArgument_Arg((int)start.TotalHours)), DateElement.CreateHMin(NumberArgument.CreateNumberArgument_Arg((int)start.Minutes)) });

                // For the default item (Monday, 00:00, 24 hours) the end is Tuesday 00:00,
                // exclusive.
                return new DateSetDuringExclusive(set1,
                    new DateSetAnd(new DateSet[] { DateElement.CreateWDay(WeekDayArgument.CreateWeekDayArgument_Arg(w2+1)), DateElement.CreateDHour(NumberArgument.CreateNumberArgument_Arg((int)end.TotalHours)), DateElement.CreateHMin(NumberArgument.CreateNumberArgument_Arg((int)end.Minutes)) })
                );
            }

            public override string ToString() {
                // A whole-day window shows only the weekday name; otherwise the formatted time
                // range follows it.
                if (TimeOfDay.IsWholeDay(start, duration))
                    return Weekdays[weekday];
                else
                    return String.Format("{0} {1}", Weekdays[weekday], TimeOfDay.Format(start, duration));
            }
        }

        public override string Name {
            get { return SR.GetText("Text_Weekday"); }
        }

        public override string Description {
            get { return SR.GetText("Text_WeekdayDescription"); }
        }

        public override DateSetOperands Operands {
            get { return DateSetOperands.WeekDay; }
        }

        public override DateSetItem Create() {
            return new WeekdayDateSetItem(0, TimeSpan.FromTicks(0), TimeSpan.FromHours(24));
        }

        /// <summary>
        /// Accepts the same exclusive-during shape as the time-of-day type, but each side must have
        /// exactly three parts, WDay, DHour and HMin, so two-part groups are rejected here.
        /// </summary>
        public override bool TryParse(DateSet dateSet, out DateSetItem entry) {
            entry = null;

            DateSetDuring during = dateSet as DateSetDuringExclusive;

            if (during == null)
                return false;

            DateSetAnd expr1 = during.DateSet0 as DateSetAnd;
            DateSetAnd expr2 = during.DateSet1 as DateSetAnd;

            if (expr1 == null || expr2 == null)
                return false;

            if (expr1.Expressions.Count != 3 || expr2.Expressions.Count != 3)
                return false;

            if (!(expr1.Expressions[0] is WDay) || !(expr1.Expressions[1] is DHour) || !(expr1.Expressions[2] is HMin))
                return false;

            if (!(expr2.Expressions[0] is WDay) || !(expr2.Expressions[1] is DHour) || !(expr2.Expressions[2] is HMin))
                return false;

            int w1 = ((WDay)expr1.Expressions[0]).ArgumentIntervalList[0].Pos-1;
            int h1 = ((DHour)expr1.Expressions[1]).ArgumentIntervalList[0].Pos;
            int m1 = ((HMin)expr1.Expressions[2]).ArgumentIntervalList[0].Pos;

            int w2 = ((WDay)expr2.Expressions[0]).ArgumentIntervalList[0].Pos-1;
            int h2 = ((DHour)expr2.Expressions[1]).ArgumentIntervalList[0].Pos;
            int m2 = ((HMin)expr2.Expressions[2]).ArgumentIntervalList[0].Pos;

            TimeSpan t1 = TimeSpan.FromHours(h1) + TimeSpan.FromMinutes(m1);
            TimeSpan t2 = TimeSpan.FromHours(h2) + TimeSpan.FromMinutes(m2);

            // wrap weekdays
            if (w2 < w1) {
                // An end weekday before the start weekday is moved into the next week; Sunday (6)
                // to Monday (0) becomes 6 to 7, one day apart, while equal weekdays add no days,
                // so the duration is just the time-of-day difference.
                w2 += WeekdayDateSetType.Weekdays.Length;
            }

            // compute duration in days
            t2 += TimeSpan.FromDays(w2 - w1);

            // Friday 22:00 to Saturday 02:00 gives w1 4 and w2 5, so t2 becomes 02:00 plus one
            // day, 26:00, and the duration is 4 hours.
            entry = new WeekdayDateSetItem(w1, t1, t2 - t1);
            return true;
        }

    }

    public class AbsoluteDateSetType : DateSetType {

        public class AbsoluteDateSetItem : DateSetItem {

            private DateTime date;
            private TimeSpan start;
            private TimeSpan duration;

            /// <summary>
            /// Defaults to today at midnight for one whole day; start keeps its default of zero.
            /// </summary>
            public AbsoluteDateSetItem() {
                date = DateTime.Now.Date;
                duration = TimeSpan.FromDays(1);
            }

            public AbsoluteDateSetItem(DateTime date, TimeSpan start, TimeSpan duration) {
                this.date = date;
                this.start = start;
                this.duration = duration;
            }

            public DateTime Date {
                get { return date; }
                set { date = value; }
            }

            public TimeSpan Start {
                get { return start; }
                set { start = value; }
            }

            public TimeSpan Duration {
                get { return duration; }
                set { duration = value; }
            }
            protected override DateSetPartEditorControl GetEditor() {
                return new AbsoluteDateSetPartEditor();
            }

            public override PRITANEX.Shared.DateSet.DateSet ToDateSet() {
                // The end date adds the whole days in start + duration to the date, and end2 is
                // the remaining time of day in whole minutes; date D from 20:00 for 6 hours gives
                // D + 1 at 02:00.
                DateTime end = date.AddDays((int)(start + duration).TotalDays);
                TimeSpan end2 = TimeSpan.FromMinutes((int)((start + duration).TotalMinutes % 1440)); // compute remainder after days

                // Both bounds are ISO year-month-day-hour-minute strings, so seconds are dropped,
                // and the range excludes its end.
                return DateElement.CreateDateGregExclusive(ISODateString.DP_YMDTHM(date.Year, date.Month, date.Day, start.Hours, start.Minutes),
                    ISODateString.DP_YMDTHM(end.Year, end.Month, end.Day, end2.Hours, end2.Minutes));

            }

            public override string ToString() {
                // The long date of the current culture has its first character upper-cased; the
                // time range is appended unless the window covers a whole day.
                string dateStr = date.ToLongDateString();
                if (TimeOfDay.IsWholeDay(start, duration))
                    return Char.ToUpper(dateStr[0]) + dateStr.Substring(1);
                else
                    return String.Format("{0} {1}", Char.ToUpper(dateStr[0]) + dateStr.Substring(1), TimeOfDay.Format(start, duration));

            }

        }

        public override DateSetItem Create() {
            return new AbsoluteDateSetItem();
        }

        public override string Name {
            get { return SR.GetText("Text_Date"); }
        }

        public override string Description {
            get { return SR.GetText("Text_DateDescription"); }
        }

        public override DateSetOperands Operands {
            get { return DateSetOperands.Date; }
        }

        /// <summary>
        /// Any DateGreg is accepted: its start is split into a calendar date and a time-of-day
        /// offset, and the duration is End minus Start.
        /// </summary>
        public override bool TryParse(DateSet dateSet, out DateSetItem entry) {
            entry = null;

            DateGreg date = dateSet as DateGreg;

            if (date == null)
                return false;

            entry = new AbsoluteDateSetItem(date.Start.Date, date.Start - date.Start.Date, date.End - date.Start);
            return true;
        }

    }

    /// <summary>
    /// A calendar period defined by two of three parts: a start event, an end event, or a duration
    /// measured from one of them.
    /// </summary>
    public class PeriodDateSetType : DateSetType {

        public class PeriodDateSetItem : DateSetItem {

            /// <summary>
            /// A valid item has exactly one of these shapes: from and end without duration, from
            /// with duration, or end with duration; ToDateSet and ToString throw for every other
            /// combination.
            /// </summary>
            CalendarEvent from, end;
            CalendarDuration duration;

            /// <summary>
            /// The default sets both events and no duration, so ToDateSet takes the inclusive
            /// from-to branch.
            /// </summary>
            public PeriodDateSetItem() {
                from = new CalendarEvent(1, new CalendarItem(null, CalendarUnit.Day, 1), new CalendarItem(null, CalendarUnit.Month, 1), CalendarDirection.FromStart);
                end = new CalendarEvent(1, new CalendarItem(null, CalendarUnit.Day, 1), new CalendarItem(null, CalendarUnit.Month, 2), CalendarDirection.FromStart);
                duration = null;
            }

            public PeriodDateSetItem(CalendarEvent from, CalendarEvent end, CalendarDuration duration) {
                this.from = from;
                this.end = end;
                this.duration = duration;
            }

            protected override DateSetPartEditorControl GetEditor() {
                return new PeriodDateSetPartEditor();
            }

            public CalendarEvent From {
                get { return from; }
                set { from = value; }
            }

            public CalendarEvent End {
                get { return end; }
                set { end = value; }
            }

            public CalendarDuration Duration {
                get { return duration; }
                set { duration = value; }
            }

            /// <summary>
            /// From and end give an inclusive during, from plus duration a DateSetStarting, end
            /// plus duration a DateSetFinishing; all three set, none set or only one set throws
            /// ArgumentException with a localized message.
            /// </summary>
            public override PRITANEX.Shared.DateSet.DateSet ToDateSet() {
                if (from != null && end != null && duration == null)
                    return new DateSetDuringInclusive(from.ToDateSet(), end.ToDateSet());
                else if (from != null && end == null && duration != null)
                    return new DateSetStarting(from.ToDateSet(), duration.ToDateSet());
                else if (from == null && end != null && duration != null)
                    return new DateSetFinishing(end.ToDateSet(), duration.ToDateSet());
                else
                    throw new System.ArgumentException(SR.GetText("Text_InvalidDateSetPeriodFormat"));
            }

            /// <summary>
            /// Uses the same three cases as ToDateSet; a one-day duration after a start event is
            /// shown as just that event with its first letter capitalized.
            /// </summary>
            public override string ToString() {
                if (from != null && end != null && duration == null)
                    return SR.GetText("Text_PeriodFormatFromTo_2", from, end);
                else if (from != null && end == null && duration != null) {
                    if (duration.Unit.Unit == CalendarUnit.Day && duration.Length == 1)
                        return SetCase(from.ToString(), true);
                    else
                        return SR.GetText("Text_PeriodFormatFromDuration_2", from, duration);
                } else if (from == null && end != null && duration != null)
                    return SR.GetText("Text_PeriodFormatDurationTo_2", duration, end);

                throw new System.ArgumentException(SR.GetText("Text_InvalidDateSetPeriodFormat"));
            }

            /// <summary>
            /// Null or empty strings come back unchanged; otherwise only the first character's case
            /// changes and the rest is kept as is.
            /// </summary>
            private static String SetCase(String str, bool upper) {
                if (String.IsNullOrEmpty(str))
                    return str;

                string firstLetter = ((upper) ? str.Substring(0, 1).ToUpper() : str.Substring(0, 1).ToLower());
                return (firstLetter + str.Substring(1));
            }

        }

        public override string Name {
            get { return SR.GetText("Text_Period"); }
        }

        public override string Description {
            get { return SR.GetText("Text_PeriodDescription"); }
        }

        public override DateSetOperands Operands {
            get { return DateSetOperands.Period; }
        }

        public override DateSetItem Create() {
            return new PeriodDateSetItem();
        }

        /// <summary>
        /// Maps an inclusive during to from and end, a DateSetStarting to from and duration, and a
        /// DateSetFinishing to end and duration; if a sub-parse fails, entry stays null and false
        /// is returned.
        /// </summary>
        public override bool TryParse(DateSet dateSet, out DateSetItem entry) {
            entry = null;

            CalendarEvent from = null, end = null;
            CalendarDuration duration = null;

            if (dateSet is DateSetDuringInclusive) {
                DateSetDuringInclusive duringIn = (DateSetDuringInclusive)dateSet;
                if (!CalendarEvent.TryParse(duringIn.DateSet0, out from) || !CalendarEvent.TryParse(duringIn.DateSet1, out end))
                    return false;

                entry = new PeriodDateSetItem(from, end, null);

            } else if (dateSet is DateSetStarting) {
                DateSetStarting dateStarting = (DateSetStarting)dateSet;
                if (!CalendarEvent.TryParse(dateStarting.LExpr, out from) || !CalendarDuration.TryParse(dateStarting.RExpr, out duration))
                    return false;

                entry = new PeriodDateSetItem(from, null, duration);

            } else if (dateSet is DateSetFinishing) {
                DateSetFinishing dateFinishing = (DateSetFinishing)dateSet;
                if (!CalendarEvent.TryParse(dateFinishing.LExpr, out end) || !CalendarDuration.TryParse(dateFinishing.RExpr, out duration))
                    return false;

                entry = new PeriodDateSetItem(null, end, duration);

            } else
                return false;

            return true;
        }

    }

    /// <summary>
    /// A recurring interval counted in weeks from a start date, where length is the cycle in weeks
    /// and index the position within it.
    /// </summary>
    public class IntervalDateSetType : DateSetType {

        public class IntervalDateSetItem : DateSetItem {

            /// <summary>
            /// Start is a calendar date, length the cycle length in weeks and index the selected
            /// position; the defaults are today, 2 and 1.
            /// </summary>
            private DateTime start;
            private int length, index;

            public IntervalDateSetItem() {
                start = DateTime.Now.Date;
                length = 2;
                index = 1;
            }

            public IntervalDateSetItem(DateTime start, int length, int index) {
                this.start = start;
                this.length = length;
                this.index = index;
            }

            public DateTime Start {
                get { return start; }
                set { start = value; }
            }

            public int Length {
                get { return length; }
                set { length = value; }
            }

            public int Index {
                get { return index; }
                set { index = value; }
            }

            protected override DateSetPartEditorControl GetEditor() {
                return new IntervalDateSetPartEditor();
            }

            /// <summary>
            /// Builds a DateSetStarting whose left side is the Gregorian day of start, so any time
            /// of day is dropped, and whose right side is a Week element with an ISO P{length}W
            /// cycle and index as its argument.
            /// </summary>
            public override PRITANEX.Shared.DateSet.DateSet ToDateSet() {
                return new DateSetStarting(
                 DateElement.CreateDateGreg(ISODateString.DP_YMD(start.Year, start.Month, start.Day)),
                 DateElement.CreateWeek(ISODurationString.DP_PW(length), NumberArgument.CreateNumberArgument_Arg(index))
                );
            }

            public override string ToString() {
                // The format gets index, length and the lower-cased long date, in that order.
                return SR.GetText("Text_IntervalSetFormat_3", index, length, start.ToLongDateString().ToLower());
            }

        }

        public override string Name {
            get { return SR.GetText("Text_IntervalSet"); }
        }

        public override string Description {
            get { return SR.GetText("Text_IntervalSetDescription"); }
        }

        public override DateSetOperands Operands {
            get { return DateSetOperands.IntervalSet; }
        }

        public override DateSetItem Create() {
            return new IntervalDateSetItem();
        }

        /// <summary>
        /// Needs a DateSetStarting with a DateGreg on the left and a Week on the right; the period
        /// type also accepts DateSetStarting nodes but expects a calendar event and a duration on
        /// its sides.
        /// </summary>
        public override bool TryParse(DateSet dateSet, out DateSetItem entry) {
            entry = null;

            DateSetStarting dateStarting = dateSet as DateSetStarting;
            if (dateStarting == null)
                return false;

            DateGreg dateGreg = dateStarting.LExpr as DateGreg;
            if (dateGreg == null)
                return false;

            Week dateWeek = dateStarting.RExpr as Week;
            if (dateWeek == null)
                return false;

            // The length comes from the Week element's cycle in weeks and the index from the first
            // argument interval; the date keeps DateGreg.Start unchanged.
            entry = new IntervalDateSetItem(dateGreg.Start, dateWeek.CycleLen.Week, dateWeek.ArgumentIntervalList[0].Pos);
            return true;
        }

    }

}
