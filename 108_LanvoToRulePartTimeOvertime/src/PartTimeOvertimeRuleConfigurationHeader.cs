/*
 * Header fields of the rule configuration; the rule uses the attendance, planned attendance,
 * part-time overtime and full-time subtype ids, and its constructor remaps all four through the
 * reference map.
 */
using System;

namespace LanvoTo.Rule.PartTimeOvertime
{
    public class PartTimeOvertimeRuleConfigurationHeader
    {
        public Boolean MovePartTimeInterval;
        public string Description;
        public Int32? IntervalSubTypeIdAttendance;
        public Int32? IntervalSubTypeIdPlannedAttendance;
        public Int32? IntervalSubTypeIdPartTimeOvertime;
        public Int32? IntervalSubTypeIdFullTime;
        public Int32? IntervalSubTypeIdQualifyingPeriod;
        public Int32? IntervalSubTypeIdStaggeredWorkingHours;
    }
}
