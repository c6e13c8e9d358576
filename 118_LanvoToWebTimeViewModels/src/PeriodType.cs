namespace LanvoTo.WebTime.ViewModels
{

    /// <summary>
    /// Defines the type of a <see cref="Period"/> object.
    /// </summary>
    public enum PeriodType
    {
        /// <summary>
        /// Period is defined by times of day e.g. 08:30-12:00
        /// </summary>
        TimePeriod,
        /// <summary>
        /// Period is defined by time of day for a specific weekday e.g. Mon 08:30-12:00
        /// </summary>
        WeekDayTimePeriod,
        /// <summary>
        /// Period is defined by dates and times e.g. 20110201 08:30-20110301 12:00
        /// </summary>
        DateTimePeriod,
        /// <summary>
        /// Period is referenced by name e.g. morning, afternoon
        /// </summary>
        NamedPeriod,
        /// <summary>
        /// Values are ordinal from zero, so inserting a member shifts every later value.
        /// </summary>
        CalendarPeriod,
        /// <summary>
        /// Period is defined by the WeekDay and TimeOfDay in the selected shift week e.g. Friday 12:00
        /// </summary>
        ShiftWeekPeriod,
        /// <summary>
        /// Period type is unknown.
        /// </summary>
        Unknown,
        /// <summary>
        /// Added after Unknown, so Unknown does not mark the end of the range.
        /// </summary>
        PeriodSet
    }
}
