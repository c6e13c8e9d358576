/*
 * Builds the payroll entry for one workday interval and resource from the Payroll part of a
 * WorkdayIntervalAdministration, copying its processed state, time and administrator into the
 * inherited fulfillment properties.
 */
using System;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationPayrollFulfillmentViewModel : AdministrationFulfillmentViewModel
    {
        public AdministrationPayrollFulfillmentViewModel(ViewModel parent, DateTime intervalDate, int resource, WorkdayIntervalAdministration administration)
            : base(parent, intervalDate, null, resource)
        {
            // Payroll is read without a null check, so the caller must only use this when a
            // payroll part exists.
            WorkdayIntervalPayroll payroll = administration.Payroll;
            // For payroll, fulfilled means processed, and it counts only when IsProcessedSpecified
            // is set.
            this.IsFulfilled = ((payroll.IsProcessedSpecified) && (payroll.IsProcessed));
            this.DateFulfilled = (payroll.TimeSpecified) ? payroll.Time : (DateTime?)null;
            this.Fulfiller = (payroll.PayrollAdministrator != null) ? payroll.PayrollAdministrator.Employee : null;
            // With no payroll administrator, both the fulfiller and the deputy flag fall back to
            // null and false.
            this.IsDeputyFulfiller = (payroll.PayrollAdministrator != null) ? payroll.PayrollAdministrator.IsDeputy : false;
            // Editable only when CanChangeIsProcessed is both specified and true.
            this.IsEnabled = payroll.CanChangeIsProcessedSpecified && payroll.CanChangeIsProcessed;
        }

        public override AdministrationType Type
        {
            get
            {
                return AdministrationType.Payroll;
            }
        }

        public override string FulfillmentVerb
        {
            get
            {
                return Localization.GetString("Text-AdministrationPayrollMarked");
            }
        }
    }
}
