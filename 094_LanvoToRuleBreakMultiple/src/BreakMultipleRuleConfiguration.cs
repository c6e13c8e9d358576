/*
 * Holds one break rule's configuration as plain public fields: a header, an array of break
 * settings and an array of date-set intervals. BreakRuleEditor edits these objects and creates
 * their defaults. Several lengths and times are kept as strings, which the editor's defaults fill
 * with XmlConvert duration text.
 */
using PRITANEX.Shared.DateSet;
using Items = PRITANEX.Shared.Items;

using LanvoTo.Items.Rubberband;
using LanvoTo.Contracts;
using LanvoTo.Items;

namespace LanvoTo.Rule.Break.Multiple
{
    public class BreakMultipleRuleConfiguration
    {
        /// <summary>
        /// The editor describes this field as a hidden Int32 identity, and its defaults set it to
        /// 1.
        /// </summary>
        public int dummyId;
        public BreakMultipleRuleConfigurationHeader Header;
        public BreakMultipleSetting[] BreakSettings;
        public BreakMultipleRuleInterval[] Intervals;
    }
    public class BreakMultipleRuleConfigurationHeader
    {
        public string Description;
        public int? IntervalSubTypeIdPlannedAttendance;
    }
    public class BreakMultipleRuleInterval
    {
        public int dummyId;
        public DateSet condition;
        public int? IntervalSubTypeIdPlannedAttendance;
    }
    public class BreakMultipleSetting
    {
        public int dummyId;
        public int index;
        public RegistrateMode registrateMode;
        public int? IntervalSubTypeIdBreak;
        public int? IntervalSubTypeIdPlannedFlex;
        /// <summary>
        /// Holds a duration as XmlConvert text, so the editor's default TimeSpan of 00:30:00 is
        /// stored as "PT30M".
        /// </summary>
        public string minimumBreakLength;
        public int? IntervalSubTypeIdBreakFiller;
        public bool planBreakIfNotPlanned;
        public string breakAfter;
        public string breakLength;
        public string minimumPlannedTimeAfterBreak;
        public string minimumAttendenceBeforeBreak;
        public bool warnIfAbsenceWithReason;
        public bool placeResultingBreakOnScheduledBreak;
    }
}
