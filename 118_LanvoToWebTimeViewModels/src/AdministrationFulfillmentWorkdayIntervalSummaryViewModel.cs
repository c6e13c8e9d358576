/*
 * Summarizes the fulfillments of one workday interval for a single administration type: it yields
 * the enabled entries, grades the overall state and produces a localized label. The constructor
 * snapshots the input into a list that every member reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationFulfillmentWorkdayIntervalSummaryViewModel : AdministrationFulfillmentSummaryViewModel
    {
        private List<AdministrationFulfillmentViewModel> fulfillments;
        private bool displayIndividual = false;

        public AdministrationFulfillmentWorkdayIntervalSummaryViewModel(ViewModel parent, IEnumerable<AdministrationFulfillmentViewModel> fulfillments, bool isHeader, bool displayIndividual)
            : base(parent)
        {
            // Copying to a list gives Count and indexing, and keeps later changes to the source
            // sequence out of the summary.
            this.fulfillments = fulfillments.ToList();
            this.displayIndividual = displayIndividual;
            IsHeader = isHeader;
            IsEnabled = true;
        }

        /// <summary>
        /// Yields enabled fulfilled entries first, then enabled unfulfilled ones, each group in
        /// list order; disabled entries are left out. The iterator is rerun on each enumeration.
        /// </summary>
        public override IEnumerable<AdministrationFulfillmentViewModel> Fullfillments
        {
            get
            {
                foreach (AdministrationFulfillmentViewModel f in this.fulfillments)
                {
                    if(f.IsFulfilled && f.IsEnabled)
                    {
                        yield return f;
                    }
                }

                foreach (AdministrationFulfillmentViewModel f in this.fulfillments)
                {
                    if (!f.IsFulfilled && f.IsEnabled)
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>
        /// Counts disabled entries too. With an empty list it returns None; with [true, true]
        /// Fulfilled; with [true, false] Partial; with [false, false] Unfulfilled.
        /// </summary>
        public override Fulfillment Fulfillment
        {
            get
            {
                if (this.fulfillments.Count == 0)
                {
                    return Fulfillment.None;
                }
                if (this.fulfillments.All(f => f.IsFulfilled))
                {
                    return Fulfillment.Fulfilled;
                }
                if (this.fulfillments.Any(f => f.IsFulfilled))
                {
                    return Fulfillment.Partial;
                }
                return Fulfillment.Unfulfilled;
            }
        }

        public override AdministrationType Type
        {
            get 
            {
                if (this.fulfillments.Count == 0)
                {
                    // An empty summary falls back to Approval.
                    return AdministrationType.Approval;
                }
                return this.fulfillments[0].Type; 
            }
        }

        public override string ToString()
        {
            // Like Type, the label is taken from the first entry only.
            if (this.fulfillments.Count == 0)
            {
                return null;
            }

            switch (this.fulfillments[0].Type)
            {
                case AdministrationType.Approval:
                    return Localization.GetString("Text-AdministrationApprove");
                case AdministrationType.SelfAttest:
                    return Localization.GetString("Text-AdministrationSelfAttest");
                case AdministrationType.Attest:
                    // The first entry's OrganizationalUnit must be set, as the attest view model
                    // does in its constructor.
                    return Localization.GetString("Text-AdministrationAttestFor") + " " + 
                        this.fulfillments[0].OrganizationalUnit.Name;
                case AdministrationType.Payroll:
                    return Localization.GetString("Text-AdministrationPayroll");
                default:
                    // Any type not listed above throws.
                    throw new NotImplementedException();
            }
        }
    }
}
