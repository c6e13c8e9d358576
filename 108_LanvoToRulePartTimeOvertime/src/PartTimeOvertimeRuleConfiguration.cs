/*
 * Holds the deserialized rule configuration, of which the rule reads only Header.
 */
namespace LanvoTo.Rule.PartTimeOvertime
{
    public class PartTimeOvertimeRuleConfiguration
    {
        public int dummyId;
        public PartTimeOvertimeRuleConfigurationHeader Header;
    }
}
