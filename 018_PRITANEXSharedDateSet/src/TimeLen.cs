using System;
using System.Text;
using System.Xml.Serialization;

namespace PRITANEX.Shared.DateSet
{
    /// <summary>
    /// A calendar length: years, months, weeks, days, hours, minutes and seconds. It is applied to
    /// a date field by field (years first), so a month is 28 to 31 days depending on the date.
    /// Constructors with up to five values count from the right (second; minute, second; ...;
    /// week, day, hour, minute, second); six values are year, month, day, hour, minute, second.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(TSTimeSpan))]
    public class TimeLen
    {
        private int year, month, week, day, hour, minute, second;

        public TimeLen() { }
        public TimeLen(int second) : this(0, 0, 0, 0, 0, 0, second) { }
        public TimeLen(int minute, int second) : this(0, 0, 0, 0, 0, minute, second) { }
        public TimeLen(int hour, int minute, int second) : this(0, 0, 0, 0, hour, minute, second) { }
        public TimeLen(int day, int hour, int minute, int second) : this(0, 0, 0, day, hour, minute, second) { }
        public TimeLen(int week, int day, int hour, int minute, int second) : this(0, 0, week, day, hour, minute, second) { }
        public TimeLen(int year, int month, int day, int hour, int minute, int second) : this(year, month, 0, day, hour, minute, second) { }

        protected TimeLen(int year, int month, int week, int day, int hour, int minute, int second)
        {
            this.year = year; this.month = month; this.week = week; this.day = day;
            this.hour = hour; this.minute = minute; this.second = second;
        }

        public int Year { get { return year; } set { year = value; } }
        public int Month { get { return month; } set { month = value; } }
        public int Week { get { return week; } set { week = value; } }
        public int Day { get { return day; } set { day = value; } }
        public int Hour { get { return hour; } set { hour = value; } }
        public int Minute { get { return minute; } set { minute = value; } }
        public int Second { get { return second; } set { second = value; } }

        private TimeSpan FixedPart
        {
            get { return new TimeSpan(week * 7 + day, hour, minute, second); }
        }

        private bool IsCalendar
        {
            get { return year != 0 || month != 0; }
        }

        /// <summary>The date this length after d.</summary>
        public DateTime Add(DateTime d)
        {
            return d.AddYears(year).AddMonths(month).Add(FixedPart);
        }

        /// <summary>The date this length before d.</summary>
        public DateTime Sub(DateTime d)
        {
            return d.AddYears(-year).AddMonths(-month).Subtract(FixedPart);
        }

        /// <summary>Length in seconds with the longest year (366 days) and month (31 days).</summary>
        private double MaxSeconds
        {
            get { return (year * 366 + month * 31) * 86400.0 + FixedPart.TotalSeconds; }
        }

        /// <summary>Length in seconds with the mean Gregorian year and month, for ordering.</summary>
        private double MeanSeconds
        {
            get { return (year * 365.2425 + month * 30.436875) * 86400.0 + FixedPart.TotalSeconds; }
        }

        public static TimeLen operator *(TimeLen l, int n)
        {
            return new TimeLen(l.year * n, l.month * n, l.week * n, l.day * n, l.hour * n, l.minute * n, l.second * n);
        }

        /// <summary>
        /// How many units of r fit in l: exact for two fixed lengths or two lengths of whole
        /// years and months, otherwise measured with the longest year and month.
        /// </summary>
        public static double operator /(TimeLen l, TimeLen r)
        {
            bool lFixed = !l.IsCalendar, rFixed = !r.IsCalendar;
            if (lFixed && rFixed)
                return (double)l.FixedPart.Ticks / r.FixedPart.Ticks;
            if (l.FixedPart == TimeSpan.Zero && r.FixedPart == TimeSpan.Zero)
                return (double)(l.year * 12 + l.month) / (r.year * 12 + r.month);
            return l.MaxSeconds / r.MaxSeconds;
        }

        public static bool operator <(TimeLen l, TimeLen r) { return l.MeanSeconds < r.MeanSeconds; }
        public static bool operator >(TimeLen l, TimeLen r) { return l.MeanSeconds > r.MeanSeconds; }

        public static bool operator ==(TimeLen l, TimeLen r)
        {
            if (ReferenceEquals(l, r)) return true;
            if (ReferenceEquals(l, null) || ReferenceEquals(r, null)) return false;
            return l.year == r.year && l.month == r.month && l.week == r.week && l.day == r.day
                && l.hour == r.hour && l.minute == r.minute && l.second == r.second;
        }

        public static bool operator !=(TimeLen l, TimeLen r) { return !(l == r); }

        public override bool Equals(object obj) { return this == obj as TimeLen; }

        public override int GetHashCode()
        {
            return ((((year * 13 + month) * 53 + week) * 31 + day) * 24 + hour) * 3600 + minute * 60 + second;
        }

        /// <summary>ISO 8601 duration, e.g. "P1Y2M3DT4H5M6S" or "P3W"; zero is "PT0S".</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("P");
            Part(sb, year, 'Y'); Part(sb, month, 'M'); Part(sb, week, 'W'); Part(sb, day, 'D');
            if (hour != 0 || minute != 0 || second != 0 || sb.Length == 1)
            {
                sb.Append('T');
                Part(sb, hour, 'H'); Part(sb, minute, 'M');
                if (second != 0 || sb[sb.Length - 1] == 'T') sb.Append(second).Append('S');
            }
            return sb.ToString();
        }

        public string ToString(string label)
        {
            return label + " " + ToString();
        }

        private static void Part(StringBuilder sb, int value, char designator)
        {
            if (value != 0) sb.Append(value).Append(designator);
        }
    }

    /// <summary>
    /// The TimeLen that the ISO 8601 parsers build: a duration read from "PnYnMnDTnHnMnS" or
    /// "PnYnWnDTnHnMnS", or the span of a date of reduced precision built up with the Inc methods.
    /// </summary>
    [Serializable]
    public class TSTimeSpan : TimeLen
    {
        public TSTimeSpan() { }
        public TSTimeSpan(int second) : base(second) { }
        public TSTimeSpan(int minute, int second) : base(minute, second) { }
        public TSTimeSpan(int hour, int minute, int second) : base(hour, minute, second) { }
        public TSTimeSpan(int day, int hour, int minute, int second) : base(day, hour, minute, second) { }
        public TSTimeSpan(int week, int day, int hour, int minute, int second) : base(week, day, hour, minute, second) { }
        public TSTimeSpan(int year, int month, int day, int hour, int minute, int second) : base(year, month, day, hour, minute, second) { }

        private TSTimeSpan(int year, int month, int week, int day, int hour, int minute, int second)
            : base(year, month, week, day, hour, minute, second) { }

        public static TSTimeSpan Create_YWDHMS(int year, int week, int day, int hour, int minute, int second)
        {
            return new TSTimeSpan(year, 0, week, day, hour, minute, second);
        }

        public void IncYear() { Year++; }
        public void IncMonth() { Month++; }
        public void IncWeek() { Week++; }
        public void IncDay() { Day++; }
        public void IncHour() { Hour++; }
        public void IncMinute() { Minute++; }
        public void IncSecond() { Second++; }
    }
}
