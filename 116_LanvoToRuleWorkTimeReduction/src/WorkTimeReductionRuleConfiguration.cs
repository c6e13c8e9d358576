/*
 * Holds the fields deserialized into the rule's configuration. The header carries a description,
 * two encoded strings and three nullable interval subtype ids. The rule remaps these ids and then
 * requires all three to be present.
 */
using System.Xml.Serialization;

using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.WorkTimeReduction
{
    public class WorkTimeReductionRuleConfiguration
    {
        public int? dummyId;
        public WorkTimeReductionRuleConfigurationHeader Header;
    }

    public class WorkTimeReductionRuleConfigurationHeader
    {
        public string Description;
        public string timeReductionXMLCoded;
        public string periodLengthXMLCoded;
        public int? IntervalSubTypeIdReferenceHours;
        public int? IntervalSubTypeIdQualifyingHours;
        public int? IntervalSubTypeIdReusltingHours;
    }
}
