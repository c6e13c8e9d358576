/*
 * Summarizes a set of per-resource administration summaries for one administration type into a
 * single fulfillment state, type and display text. The constructor copies the sequence into a list
 * that every property then reads. An empty list gives the fallback values None, Approval and null.
 */
namespace LanvoTo.WebTime.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.DataModels;

    /// <summary>The AdministrationFulfillmentResourceSummaryViewModel class represents the summary for an administration fulfillment.</summary>
    public class AdministrationFulfillmentResourceSummaryViewModel : AdministrationFulfillmentSummaryViewModel
    {
        public AdministrationFulfillmentResourceSummaryViewModel(ViewModel parent, IEnumerable<AdministrationResourceSummaryViewModel> summary, bool isHeader)
            : base(parent)
        {
            this.IsHeader = isHeader;
            this.IsEnabled = true;
            // Materializes the sequence once, so each property read works on the same items
            // instead of enumerating the source again.
            this.summary = summary.ToList();
        }

        public override IEnumerable<AdministrationFulfillmentViewModel> Fullfillments
        {
            get
            {
                return this.summary.OfType<AdministrationFulfillmentViewModel>();
            }
        }

        public override Fulfillment Fulfillment
        {
            get
            {
                // Example: three items with two fulfilled fail both All checks and give Partial.
                // The empty case must come first because All returns true on an empty list.
                if (this.summary.Count == 0)
                    return Fulfillment.None;
                if (this.summary.All(s => s.IsFulfilled))
                    return Fulfillment.Fulfilled;
                if (this.summary.All(s => !s.IsFulfilled))
                    return Fulfillment.Unfulfilled;

                return Fulfillment.Partial;
            }
        }

        public override AdministrationType Type
        {
            get
            {
                if (this.summary.Count <= 0)
                    return AdministrationType.Approval;

                return this.summary.First().Type;
            }
        }

        public override string ToString()
        {
            return this.summary.Select(s => s.ToString()).FirstOrDefault();
        }

        List<AdministrationResourceSummaryViewModel> summary;
    }
}
