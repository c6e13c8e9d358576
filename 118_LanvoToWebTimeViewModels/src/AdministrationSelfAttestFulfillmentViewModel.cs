/*
 * Builds the self-attest entry for one workday interval and resource from the SelfAttest part of a
 * WorkdayIntervalAdministration, copying its state into the inherited fulfillment properties at
 * construction.
 */
using System;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationSelfAttestFulfillmentViewModel : AdministrationFulfillmentViewModel
    {
        public AdministrationSelfAttestFulfillmentViewModel(ViewModel parent, DateTime intervalDate, int resource, WorkdayIntervalAdministration administration)
            : base(parent, intervalDate, null, resource)
        {
            // SelfAttest is dereferenced directly, so it must be non-null.
            WorkdayIntervalSelfAttest selfAttest = administration.SelfAttest;
            // An unspecified IsFulfilled reads as not fulfilled; likewise, an unspecified Time
            // gives a null date.
            this.IsFulfilled = ((selfAttest.IsFulfilledSpecified) && (selfAttest.IsFulfilled));
            this.Fulfiller = (selfAttest.SelfAttestant != null) ? selfAttest.SelfAttestant.Employee : null;                        
            this.DateFulfilled = (selfAttest.TimeSpecified) ? selfAttest.Time : (DateTime?)null;
            // Editable only when CanChangeFulfillment is both specified and true.
            this.IsEnabled = selfAttest.CanChangeFulfillmentSpecified && selfAttest.CanChangeFulfillment;
        }

        public override AdministrationType Type
        {
            get
            {
                return AdministrationType.SelfAttest;
            }
        }

        public override string FulfillmentVerb
        {
            get
            {
                return Localization.GetString("Text-AdministrationSelfAttested");
            }
        }
    }
}
