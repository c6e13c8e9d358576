/*
 * Builds the attest entry for one organizational unit on a workday interval, picking that unit's
 * attest record from the administration's list and copying its state, including deputy status,
 * into the inherited fulfillment properties.
 */
using System;
using System.Linq;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationAttestFulfillmentViewModel : AdministrationFulfillmentViewModel
    {
        public AdministrationAttestFulfillmentViewModel(ViewModel parent, DateTime intervalDate, int resource, WorkdayIntervalAdministration administration, CorrectionAdministrationUnit ou)
            : base(parent, intervalDate, null, resource)
        {
            // Matches on the unit's internal int id. First throws when no attest record belongs to
            // the unit, and when several match, only the first is used.
            WorkdayIntervalAttest attest = administration.Attest.Where(a => a.OrganizationalUnit.Id.ToInternalInt().Value == ou.Id).First();
            this.IsFulfilled = ((attest.IsFulfilledSpecified) && (attest.IsFulfilled));
            this.Fulfiller = (attest.Attestant != null) ? attest.Attestant.Employee : null;
            // With no attestant, the fulfiller is null and the deputy flag falls back to false.
            this.IsDeputyFulfiller = (attest.Attestant != null) ? attest.Attestant.IsDeputy : false;
            this.DateFulfilled = (attest.TimeSpecified) ? attest.Time : (DateTime?)null;
            // The summary's ToString reads this unit's Name for Attest entries, so it must be set
            // here.
            this.OrganizationalUnit = ou;
            this.IsEnabled = attest.CanChangeFulfillmentSpecified && attest.CanChangeFulfillment;
        }

        public override AdministrationType Type
        {
            get
            {
                return AdministrationType.Attest;
            }
        }

        public override string FulfillmentVerb
        {
            get
            {
                return Localization.GetString("Text-AdministrationAttested");
            }
        }
    }
}
