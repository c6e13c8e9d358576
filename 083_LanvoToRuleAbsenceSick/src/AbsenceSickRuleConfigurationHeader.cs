/*
 * Holds the scalar settings of the sick-absence rule. The history copies NewSicknessAfter and
 * SickPeriodEndsAtLastSickDay from here.
 */
namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleConfigurationHeader
    {
        public string Description;    
        public int? IntervalSubTypeIdPlannedAttendance;
		
        public int? IntervalSubTypeIdAbsenceSick;

        public int? IntervalSubTypeIdAbsenceSickWholeDay;
        
        public int? IntervalSubTypeIdImproperAbsence;

        /// <summary>
        /// Gap in days below which a new absence reopens the previous sick period rather than
        /// starting a new one.
        /// </summary>
        public int NewSicknessAfter;
	    
        public int NumberOfRollingMonths;
	    
        public int MaxNumberOfDayOfQualifyingPeriod;
	    
        public int DaysWithoutMedicalCertificate;

        public bool ApproveMedicalCertificate;

        public int? unitAccountDaysUntilMedicalCertificate;

        public int DaysBeforeWarning;

        public bool WarnAfterXDays;

        /// <summary>
        /// Switches both the gap test and the day counting between a rounded whole-day mode and a
        /// plain time-span mode.
        /// </summary>
        public bool SickPeriodEndsAtLastSickDay;
    }
}
