/*
 * Declares the three modes of an on-call schedule correction and an interface for objects that
 * expose a registration reason.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.ViewModels;

    public enum OnCallScheduleMode
    {
        NewAttendance = 0,
        ScheduleChange = 1,
        RemoveSchedule = 2
    }

    public interface IRegistrationReasonSource
    {
        RegistrationReason RegistrationReason { get; }
    }
}
