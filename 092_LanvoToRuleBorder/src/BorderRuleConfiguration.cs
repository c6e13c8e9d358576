/*
 * Holds the deserialized border rule settings: a header with a description, an interval sub-type
 * id and the date set that generates border periods.
 */
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Rule.Border
{
    public class BorderRuleConfiguration
    {
        public int dummyId;
        public BorderRuleConfigurationHeader Header;
    }

    public class BorderRuleConfigurationHeader
    {
        public string Description;
        public int? IntervalSubTypeIdBorder;
        public DateSet borderRule;
    }
}
