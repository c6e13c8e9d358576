/*
 * Declares value sets for dependency relationship kinds, activity length and progress measures,
 * slice and converter modes, and schedule interval kinds.
 */
namespace LanvoTo.WebTime.ViewModels.Project
{
    /// <summary>
    /// Members carry explicit values 0 to 3, so each integer keeps its meaning even if members are
    /// reordered.
    /// </summary>
    public enum RelationshipType
    {
        StartToFinish  = 0x00,
        FinishToStart  = 0x01,
        StartToStart   = 0x02,
        FinishToFinish = 0x03
    }

    public enum ActivityLength
    {
        Duration = 0,
        Work = 1,
        Units = 2
    }

    public enum ProgressType
    {
        Hours = 0,
        Units = 1,
        Percent = 2
    }

    /// <summary>
    /// These members take implicit values starting at 0 in declaration order.
    /// </summary>
    public enum ActivitySliceType { Scheduled, Unscheduled, Resource }
    public enum ConverterMode { EndExclusive, EndInclusive }

    public enum ResourceScheduleIntervalType
    {
        Unavailable = 0,
        Available = 1,
        Attending = 2,
        Break = 3,
        Blackout = 4
    }
}
