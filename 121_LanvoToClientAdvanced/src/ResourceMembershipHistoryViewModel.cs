using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced {
    /// <summary>
    /// Represents the view model of a ResourceMembership's history.
    /// </summary>
    public class ResourceMembershipHistoryViewModel {

        /// <summary>
        /// Gets whether the supplied history is a kind of history this class represents.
        /// </summary>
        /// <param name="history">The history to test.</param>
        /// <returns>True or false.</returns>
        public static bool HasHistory(ResourceHistory history) {
            // Only schedule changes and moves count; other history entry types are ignored. Items
            // and ItemsElementName are parallel arrays.
            if (history != null && history.Items != null) {
                return history.ItemsElementName
                    .Where(i => i == ResourceMembershipHistoryType.AttendenceScheduleChange ||
                                i == ResourceMembershipHistoryType.Move)
                    .Any();
            } else {
                return false;
            }
        }

        /// <summary>
        /// Gets the event this history contains.
        /// </summary>
        public List<ResourceMembershipHistoricEvent> Events { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ResourceMembershipHistoryViewModel class.
        /// </summary>
        /// <param name="history">The ResourceMembership history.</param>
        /// <param name="ous">The organizational units to look up names in.</param>
        /// <param name="schedules">The schedules to look up names in.</param>
        public ResourceMembershipHistoryViewModel(ResourceHistory history, OrganizationalUnitSelectorModel ous, ScheduleSelectorModel schedules) {
            // An index range is used because the entry type lives in ItemsElementName at the same
            // index as the entry in Items. Newest events come first.
            Events = Enumerable
                .Range(0, history.Items.Length)
                .Where(i => history.ItemsElementName[i] == ResourceMembershipHistoryType.AttendenceScheduleChange ||
                            history.ItemsElementName[i] == ResourceMembershipHistoryType.Move)

                .Select(i => new ResourceMembershipHistoricEvent(history.Items[i], history.ItemsElementName[i], ous, schedules))
                .OrderByDescending(o => o.DateTime)
                .ToList();
        }
    }
}
