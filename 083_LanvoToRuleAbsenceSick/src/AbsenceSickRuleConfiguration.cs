/*
 * Root data object for the sick-absence rule: a header of settings plus arrays of day intervals
 * and unsocial-hours intervals.
 */
namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleConfiguration
    {
        public int? dummyId;

        public AbsenceSickRuleConfigurationHeader Header;
        
        public AbsenceSickRuleInterval[] absenceSickIntervals;
		
        public AbsenceSickRuleUnsocialWorkingHoursInterval[] unsocialHoursIntervals;
    }
}
