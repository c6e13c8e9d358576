using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.Client.Advanced;

namespace LanvoTo.Client.Advanced {
    /// <summary>
    /// Represents a SecondaryResourceMembership
    /// </summary>
    public class SecondaryResourceMembershipViewModel : ResourceMembershipViewModel {
        /// <summary>
        /// Initializes a new instance of the SecondaryResourceMembershipViewModel class.
        /// </summary>
        /// <param name="parent">The parent expected to be notified about unsaved changes.</param>
        /// <param name="resource">The ResourceMembership this instance represents.</param>
        public SecondaryResourceMembershipViewModel(ViewModel parent, ResourceMembership resource, Employment employment)
            : base (parent, resource, employment) {
        }

        /// <summary>
        /// Secondary memberships send nothing to the service; the save finishes at once and only
        /// clears the pending-save state.
        /// </summary>
        protected override void OnBeginSave() {
            OnEndSave();
        }

    }
}
