/*
 * Names the two rule kinds a sick-absence interval can be assigned.
 */
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Absence.Sick
{
    #region LocalizedEnum

    public enum AbsenceSickDayRule
    {
        DayOfQualifyingPeriod,
        SickPeriod,
    };

    #endregion
    
}
