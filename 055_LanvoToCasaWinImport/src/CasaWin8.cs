/*
 * Declares enums that classify a registration and the kind of time code it carries.
 */
namespace LanvoTo.CasaWin.Import
{
    public enum RegistrationType
    {
        Normal,
        Absence,
        Overtime,
    }

    public enum CodeType
    {
        Absence_PartDay,
        Absence_Day,
        Change_DayPlan,
        OverTime,
        Supplemental,
        Attendance,
    }

    
}
