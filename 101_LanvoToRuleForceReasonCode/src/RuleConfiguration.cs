/*
 * Holds the deserialized rule settings: which schedule interval subtypes mean planned attendance
 * and flex, which checks run, and the check window lengths.
 */
using Zalnebex.LanvoTo.ComponentBase;

namespace LanvoTo.Rule.Force.ReasonCode
{
    public class RuleConfiguration
    {
        public int? dummyId;
        public RuleConfigurationHeader Header;
    }

    public class RuleConfigurationHeader
    {
        public string Description;
        public int? IntervalSubTypeIdPlannedAttendance;
        public int? IntervalSubTypeIdFlex;
        public bool checkAbsence;
        public bool checkExtraTime;
        public string preLength;
        public string postLength;
    }
}
