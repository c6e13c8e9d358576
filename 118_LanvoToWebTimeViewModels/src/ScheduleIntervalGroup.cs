/*
 * Three schedule interval groups; Intervals and Break are aliases sharing the values of Attendance
 * and Supplement.
 */
namespace LanvoTo.WebTime.ViewModels
{
    public enum ScheduleIntervalGroup
    {
        Attendance,
        Absence,
        Supplement,
        Intervals = Attendance,
        Break = Supplement
    }
}
