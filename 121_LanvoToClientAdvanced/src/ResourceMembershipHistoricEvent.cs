using System;
using LanvoTo.WebTime.DataModels;
using System.Linq;
using System.Text;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced {
    /// <summary>
    /// Represents a historic event in a ResourceMembership history.
    /// </summary>
    public class ResourceMembershipHistoricEvent {
        /// <summary>
        /// Gets the date of the event.
        /// </summary>
        public DateTime DateTime { get; private set; }
        /// <summary>
        /// Gets a localizedd description of the event.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ResourceMembershipHistoricEvent class.
        /// </summary>
        /// <param name="historicEvent">The HistoricEvent this instance represents.</param>
        /// <param name="type">Identifies the type of the change event.</param>
        /// <param name="ous">The organizational units to look up names in.</param>
        /// <param name="schedules">The schedules to look up names in.</param>
        public ResourceMembershipHistoricEvent(HistoricEvent historicEvent, ResourceMembershipHistoryType type, OrganizationalUnitSelectorModel ous, ScheduleSelectorModel schedules) {
            DateTime = historicEvent.Time;

            if (type == ResourceMembershipHistoryType.AttendenceScheduleChange) {
                // The cast relies on the type tag matching the event's runtime class; a mismatch
                // throws InvalidCastException.
                var change = (HistoricPlannedScheduleChangeEvent)historicEvent;
                Description = string.Format(Localization.GetString("Text-ScheduleChangedFromTo"),
                    GetScheduleName(change.OldSchedule, schedules),
                    GetScheduleName(change.NewSchedule, schedules));
            } else if (type == ResourceMembershipHistoryType.Move) {
                var change = (HistoricMoveEvent)historicEvent;

                // Source and Destination are dereferenced without a null check; an item that is
                // not an OrganizationalUnit becomes null and is shown as unknown.
                Description = string.Format(Localization.GetString("Text-OrganizationalUnitChangedFromTo"),
                    GetUnitName(change.Source.Item as OrganizationalUnit, ous),
                    GetUnitName(change.Destination.Item as OrganizationalUnit, ous));
            } else {
                // Callers must filter to the two supported types first, as the history view model
                // does.
                throw new NotImplementedException();
            }
        }

        private string GetScheduleName(ScheduleCollection scheduleCollection, ScheduleSelectorModel schedules) {
            if (scheduleCollection != null &&
                scheduleCollection.Item != null &&
                scheduleCollection.Item.Id != null) {
                var scheduleId = scheduleCollection.Item.Id.ToInternalIdentifier();

                var item = schedules
                    .Schedules
                    .Where(s => s != null && s.Id != null && s.Id.Equals(scheduleId))
                    .FirstOrDefault();

                // An id that matches no loaded schedule is shown as hourly, since hourly schedules
                // are not among the selectable ones.
                if (item == null) {
                    return Localization.GetString("Text-HourlySchedule");
                }else {
                    return item.Name;
                }
            } else {
                return Localization.GetString("Text-Unknown");
            }
        }

        private string GetUnitName(OrganizationalUnit unit, OrganizationalUnitSelectorModel ous) {
            if (unit != null) {
                // unit.Id is converted without a null check.
                var unitItem = ous.GetItem(unit.Id.ToInternalIdentifier());
                if (unitItem != null) {
                    return unitItem.Name;
                }
            }

            return Localization.GetString("Text-Unknown");
        }
    }
}
