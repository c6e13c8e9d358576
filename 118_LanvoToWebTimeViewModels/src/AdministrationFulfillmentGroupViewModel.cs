using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Wraps a set of child fulfillments as one entry that always reports sub-fulfillments, takes
    /// its type from the children and has no verb of its own.
    /// </summary>
    public class AdministrationFulfillmentGroupViewModel : AdministrationFulfillmentViewModel
    {
        private IEnumerable<AdministrationFulfillmentViewModel> fulfillments;

        public AdministrationFulfillmentGroupViewModel(ViewModel parent, bool isFulfilled, IEnumerable<AdministrationFulfillmentViewModel> fulfillments)
            : base(parent, null, null, null)
        {
            this.fulfillments = fulfillments;
            // The fulfilled state comes from the caller and is not derived from the children.
            this.IsFulfilled = isFulfilled;
            // Enabled when at least one child is enabled; an empty set gives false.
            this.IsEnabled = fulfillments.Any(f => f.IsEnabled);
        }

        public override IEnumerable<AdministrationFulfillmentViewModel> SubFulfillments
        {
            get 
            {
                return this.fulfillments; 
            }
        }

        public override bool HasSubFulfillments
        {
            get
            {
                return true;
            }
        }

        public override AdministrationType Type
        {
            get 
            {
                // An empty child set makes First throw here.
                return this.fulfillments.First().Type; // all fulfillments should be of the same type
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
