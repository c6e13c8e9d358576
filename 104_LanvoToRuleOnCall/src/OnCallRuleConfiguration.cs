using System;

namespace LanvoTo.Rule.OnCall
{
    /// <summary>
    /// The serialized Configuration of OnCall rules.
    /// </summary>
    public class OnCallRuleConfiguration
    {
        // Serialization demands fields instead of properties.

        public int dummyId;

        /// <summary>
        /// Header.
        /// </summary>
        public OnCallRuleConfigurationHeader Header;

        /// <summary>
        /// Intervals.
        /// </summary>
        public OnCallRuleInterval[] Intervals;

        /// <summary>
        /// May be null after deserialization; the rule treats that as no disqualifying intervals.
        /// </summary>
        public DisqualifyingInterval[] DisqualifyingIntervals;
    }

    /// <summary>
    /// The header section of an /OnCallRuleConfiguration/.
    /// </summary>
    public class OnCallRuleConfigurationHeader
    {
        // Serialization demands fields instead of properties.

        /// <summary>
        /// A source description for humans.
        /// </summary>
        public string Description;

        /// <summary>
        /// Mapped through the reference map when the rule is built, even though the evaluation
        /// shown does not read it.
        /// </summary>
        public Int32? IntervalSubTypeIdPlannedAttendance;

        public bool allAttendance;
    }

    /// <summary>
    /// One entry in OnCallRuleConfiguration.Intervals.
    /// </summary>
    public class OnCallRuleInterval
    {
        // Serialization demands fields instead of properties.
        public int dummyId;

        /// <summary>
        /// Null entries are skipped when the rule builds its lookup by sub-type id.
        /// </summary>
        public Int32? IntervalSubTypeId;

    }

    public class DisqualifyingInterval
    {
        // Serialization demands fields instead of properties.
        public int dummyId;

        /// <summary>
        /// Mapped when the rule is built; time in results with this sub-type is removed from
        /// on-call time.
        /// </summary>
        public Int32? IntervalSubTypeId;
    }

}
