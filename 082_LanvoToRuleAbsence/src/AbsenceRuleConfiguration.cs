/*
 * Plain data holders for an absence rule configuration. AbsenceRuleConfiguration bundles one
 * header with arrays of row types, and each row refers to interval subtypes by nullable Int32 ids.
 * None of these types carries logic.
 */
using System;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Rule;

namespace LanvoTo.Rule.Absence
{
    public class AbsenceRuleConfiguration
    {
        public Int32? dummyId;

        /// <summary>
        /// Neither the header nor any of the arrays below has an initializer, so each stays null
        /// until assigned.
        /// </summary>
        public AbsenceRuleConfigurationHeader Header;

        public ContinuanceIntervals[] continuanceIntervals;

        public ParttimeAbsence[] parttimeAbsenc;

        public PlannedAbsenceCalendarDay[] plannedAbsenceCalendarDays;

        public PartDayAbsenceIntervalRule[] partdayAbsenceIntervalRule;

        public ResultingIntervalsExcludingAbsence[] excludingIntervals;
    }
    #region User Editor

    public class AbsenceRuleConfigurationHeader
    {
        public string Description;
        public Int32? IntervalSubTypeIdPlannedAttendance;
        public Int32? IntervalSubTypeIdAttendanceAccordingToPlan;
        public Int32? IntervalSubTypeIdAttendance;
        public Int32? IntervalSubTypeIdImproperAbsence;
        public bool attendanceOverridesPlannedAbsence;
        public bool roundToMinute;
    }


    public class ContinuanceIntervals
    {
        public Int32? dummyId;
        public Int32? IntervalSubTypeId;
        public Int32? IntervalSubTypeIdContinuanceInterval;
    }

    public class ParttimeAbsence
    {
        public Int32? dummyId;
        public Int32? IntervalSubTypeId;
        /// <summary>
        /// percent is nullable, and no range is enforced here.
        /// </summary>
        public decimal? percent;
        public Int32? IntervalSubTypeIdAbsenceLeft;
    }
    public class PlannedAbsenceCalendarDay
    {
        /// <summary>
        /// The calendar-day editor binds these field names by string. dummyId is marked there as
        /// the hidden identity and is set to 0 for new rows.
        /// </summary>
        public Int32? dummyId;
        public Int32? IntervalSubTypeId;
        public Int32? IntervalSubTypeIdNext;
        public Boolean demandAbsenceBeforeAndAfter;
    }

    public class PartDayAbsenceIntervalRule
    {
        public Int32? dummyId;
        public Int32? IntervalSubTypeId;
        public ScheduleStandardIntervalType ScheduleStandardInterval;
        public Int32? accountId;
        public Int32? reasonId;
    }
    public class ResultingIntervalsExcludingAbsence
    {
        public Int32? dummyId;
        public Int32? IntervalSubTypeId;
    }
    #endregion
}
