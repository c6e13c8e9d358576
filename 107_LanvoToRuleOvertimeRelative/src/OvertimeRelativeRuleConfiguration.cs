/*
 * Data classes that the rule deserializes and the editor edits: a header of sub type ids, plus one
 * entry per interval with a date-set condition, a range and the sub type to emit.
 */
using System;
using System.Xml;
using PRITANEX.Shared.DateSet;
using LanvoTo.Rule.Overtime.Base;


namespace LanvoTo.Rule.Overtime.Relative
{
    public class OvertimeRelativeRuleConfiguration
    {
        public int dummyId;
        public OvertimeRuleConfigurationHeader Header;
        public OvertimeRelativeRuleInterval[] Intervals;
    }

    public class OvertimeRelativeRuleInterval
    {
        public int dummyId;
        public PRITANEX.Shared.DateSet.DateSet condition;
        public RangeXmlCoded range;
        public int? IntervalSubTypeIdPlannedAttendance;
    }

    public class RangeXmlCoded
    {
        public string d0;
        public string d1;
    }

    public class Range
    {
        public TimeSpan D0{ get; set; }
        public TimeSpan D1{ get; set; }

        public Range(){}

        /// <summary>
        /// Both strings must be XML duration values; XmlConvert throws a FormatException otherwise.
        /// </summary>
        public Range(RangeXmlCoded xmlCoded){
            D0 = XmlConvert.ToTimeSpan(xmlCoded.d0);
            D1 = XmlConvert.ToTimeSpan(xmlCoded.d1);
        }
    }

}
