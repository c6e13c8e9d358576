/*
 * Wraps a PlannedSchedule for UI binding, with its name and internal id string. The wrapped object
 * is what GetShedule reads to choose the schedule type to send.
 */
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace SimTime.Framework
{
    public class SimSchedule
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public PlannedSchedule PlannedSchedule { get; set; }

        public SimSchedule(PlannedSchedule plannedSchedule)
        {
            Name = plannedSchedule.Name;
            Id = plannedSchedule.Id.ToInternalIdentifier().Value;
            PlannedSchedule = plannedSchedule;
        }
    }
}
