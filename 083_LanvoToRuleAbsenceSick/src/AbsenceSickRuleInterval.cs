/*
 * Plain data rows for the sick-rule configuration: a day-range interval with its day rule, an
 * unsocial-hours sub-type mapping, and a calendar-day absence record. None of them contain logic.
 */
namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleInterval
    {
        public int? dummyId;
        public AbsenceSickDayRule Rule;
        /// <summary>
        /// The start and end day values of the range, with isCalendarDay choosing the kind of day.
        /// </summary>
        public int startDay;
	    public int endDay;
        public int? IntervalSubTypeIdInterval;
        public bool isCalendarDay;
        public bool demandAbsenceBeforeAndAfter;
    }

    public class AbsenceSickRuleUnsocialWorkingHoursInterval
    {
        public int? dummyId;
        public int? IntervalSubTypeIdEffectiveUnsocialWorkingInterval;
        public int? IntervalSubTypeIdSickInterval;
        public int? IntervalSubTypeIdResultingInteval;
    }

    public class CalendarDayAbsence
    {
        public int IntervalSubTypeId;
        public int? IntervalSubTypeIdNext;
        public bool demandAbsenceBeforeAndAfter;
    }
}
