/*
 * Builds the approval entry for one workday interval and resource from the Approval part of a
 * WorkdayIntervalAdministration, copying its state into the inherited fulfillment properties once
 * at construction.
 */
using System;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationApprovalFulfillmentViewModel : AdministrationFulfillmentViewModel
    {
        public AdministrationApprovalFulfillmentViewModel(ViewModel parent, DateTime intervalDate, int resource, WorkdayIntervalAdministration administration)
            : base(parent, intervalDate, null, resource)
        {
            // Approval is read without a null check, so the caller must only build this view model
            // when the administration has an approval part.
            WorkdayIntervalApproval approval = administration.Approval;
            // A flag counts only when its Specified companion is set, so an unspecified
            // IsFulfilled reads as not fulfilled and an unspecified Time as a null date.
            this.IsFulfilled = ((approval.IsFulfilledSpecified) && (approval.IsFulfilled));
            this.Fulfiller = (approval.Approver != null) ? approval.Approver.Employee : null;
            this.DateFulfilled = (approval.TimeSpecified) ? approval.Time : (DateTime?)null;
            this.IsEnabled = approval.CanChangeFulfillmentSpecified && approval.CanChangeFulfillment;
        }

        public override AdministrationType Type
        {
            get
            {
                return AdministrationType.Approval;
            }
        }

        public override string FulfillmentVerb
        {
            get
            {
                return Localization.GetString("Text-AdministrationApproved");
            }
        }
    }
}
