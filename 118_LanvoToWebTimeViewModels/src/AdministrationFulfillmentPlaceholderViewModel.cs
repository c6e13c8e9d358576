using System;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Fills an empty slot; it is always disabled and has no verb.
    /// </summary>
    public class AdministrationFulfillmentPlaceholderViewModel : AdministrationFulfillmentViewModel
    {
        public AdministrationFulfillmentPlaceholderViewModel(ViewModel parent)
            : base(parent, null, null, null)
        {
            IsEnabled = false;
        }

        public override AdministrationType Type
        {
            get
            {
                // Reports Approval only so the type is never undefined.
                return AdministrationType.Approval;
            }
        }

        public override string FulfillmentVerb
        {
            get
            {
                return null;
            }
        }
    }
}
