/*
 * Holds the deserialized rule settings. Its header gives the full-time duration and the interval
 * subtype ids the rule compares against, and the rule's constructor remaps those ids in place.
 */
using System;

namespace LanvoTo.Rule.PartTimeOvertime.Relative
{
    public class PartTimeOvertimeRelativeRuleConfiguration
    {
        public Int32 dummyId;
        public PartTimeOvertimeRelativeRuleConfigurationHeader Header;
    }
    public class PartTimeOvertimeRelativeRuleConfigurationHeader
    {
        public String Description;
        /// <summary>
        /// An ISO 8601 duration parsed with XmlConvert.ToTimeSpan, for example PT8H.
        /// </summary>
        public String xmlCodedFullTimeWorkingHours;
        public Int32? IntervalSubTypeIdAttendance;
        public Int32? IntervalSubTypeIdPlannedAttendance;
        public Int32? IntervalSubTypeIdPartTimeOvertime;
        public Int32? IntervalSubTypeIdPartTimeOvertimeResulting;
        public Int32? IntervalSubTypeIdFullTime;
        public Int32? IntervalSubTypeIdQualifyingPeriod;
        public Int32? IntervalSubTypeIdStaggeredWorkingHours;
        public Boolean MovePartTimeInterval;
        public Boolean emitOvertimeIntervalsIfReasonMatched;
    }
}
