namespace LanvoTo.Rule.Identity
{
    /// <summary>
    /// Inställningar för 'Närvaro' regel
    /// </summary>
    public class IdentityRuleConfiguration
    {
        /// <summary>
        /// Used by the editor as the hidden identity field; new configurations set it to 1.
        /// </summary>
        public int dummyId;        
        public IdentityRuleConfigurationHeader Header;
    }
    /// <summary>
    /// Inställningar för intervalltyper till 'Närvaro' regel
    /// </summary>
    public class IdentityRuleConfigurationHeader
    {
        public string Description;
        public string DescriptionTextId;

        /// <summary>
        /// Each id is nullable; a null id makes the rule leave out the intervals of that kind, or
        /// throw where Evaluate reads Value without a check.
        /// </summary>
        public int? IntervalSubTypeIdPlannedAttendance;
        public int? IntervalSubTypeIdAttendance;
        public int? IntervalSubTypeIdAttendanceAccordingToPlan;
        public int? IntervalSubTypeIdBreak;

    }
}
