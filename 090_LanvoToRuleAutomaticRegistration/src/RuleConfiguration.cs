/*
 * Holds the fields that are deserialized from the stored rule configuration and edited in the
 * generated form.
 */
using LanvoTo.Contracts;

namespace LanvoTo.Rule.Automatic.Registration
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
    }
}
