/*
 * Builds summary view models that show, for one administration type and organizational unit,
 * whether a resource has outstanding or completed work. FromSummary adds up the counts from the
 * workday interval summaries for the chosen type. It yields an unfulfilled item when anything is
 * still open and a fulfilled item when anything is done, so the result has zero, one or two items.
 * IsEnabled says whether the action, or its reversal, can still be applied. ToString gives each
 * item a localized label based on its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
   public class AdministrationResourceSummaryViewModel : AdministrationFulfillmentViewModel
   {
      #region get information 

      public static IEnumerable<AdministrationResourceSummaryViewModel> FromSummary(AdministrationViewModel parent, 
         AdministrationType type, CorrectionAdministrationUnit unit, IEnumerable<WorkdayIntervalAdministrationSummary> summaries)
      {
         // Captures parent, type and unit, so each case only supplies the fulfilled flag (f) and
         // the enabled flag (e).
         var vmFactory = (Func<bool, bool, AdministrationResourceSummaryViewModel>)((f, e) => new AdministrationResourceSummaryViewModel(parent, type, unit, f, e));

         // Null or empty input yields nothing, and so does any type not listed in the switch.
         if(summaries != null)
         {
            // These filters are lazy, so every Sum below re-enumerates the source and reapplies
            // them.
            summaries = summaries.Where(s => s != null);
            switch(type)
            {
               case AdministrationType.SelfAttest:
                  summaries = summaries.Where(s => s.SelfAttest != null);
                  if(summaries.Sum(s => s.SelfAttest.Unattested) > 0)
                  {
                     // Example: two summaries with Unattested 2 and 0 and Attestable 0 and 1 give
                     // a sum of 2, so an unfulfilled item is yielded, enabled because Attestable
                     // sums to 1.
                     yield return vmFactory(false, summaries.Sum(s => s.SelfAttest.Attestable) > 0);
                  }
                  if(summaries.Sum(s => s.SelfAttest.Attested) > 0)
                  {
                     // The fulfilled item is enabled only when some attested work can still be
                     // unattested.
                     yield return vmFactory(true, summaries.Sum(s => s.SelfAttest.Unattestable) > 0);
                  }
                  break;
               case AdministrationType.Attest:
                  // Attest data is held per organizational unit, so only entries whose unit
                  // matches unit.Unit under the shared comparer are counted; unit must not be null
                  // here, and ToList keeps the four sums from rerunning the flattening.
                  var attests = summaries.Where(s => s.Attest != null).SelectMany(s => s.Attest.Where(sa => OrganizationalUnitEqualityComparer.Instance.Equals(sa.OrganizationalUnit, unit.Unit))).ToList();
                  if(attests.Sum(a => a.Unattested) > 0)
                  {
                     yield return vmFactory(false, attests.Sum(a => a.Attestable) > 0);
                  }
                  if(attests.Sum(a => a.Attested) > 0)
                  {
                     yield return vmFactory(true, attests.Sum(a => a.Unattestable) > 0);
                  }
                  break;
               case AdministrationType.Payroll:
                  summaries = summaries.Where(s => s.Payroll != null);
                  if(summaries.Sum(s => s.Payroll.Unprocessed) > 0)
                  {
                     yield return vmFactory(false, summaries.Sum(s => s.Payroll.Processable) > 0);
                  }
                  if(summaries.Sum(s => s.Payroll.Processed) > 0)
                  {
                     yield return vmFactory(true, summaries.Sum(s => s.Payroll.Unprocessable) > 0);
                  }
                  break;
               case AdministrationType.Approval:
                  summaries = summaries.Where(s => s.Approval != null);
                  if(summaries.Sum(s => s.Approval.Unapproved) > 0)
                  {
                     yield return vmFactory(false, summaries.Sum(s => s.Approval.Approvable) > 0);
                  }
                  if(summaries.Sum(s => s.Approval.Approved) > 0)
                  {
                     yield return vmFactory(true, summaries.Sum(s => s.Approval.Unapprovable) > 0);
                  }
                  break;
            }
         }
      }
      #endregion
      #region private implementation

      private AdministrationType type;
      /// <summary>
      /// The base gets no date plus the parent's employment and membership ids, so each item is
      /// tied to the parent's resource.
      /// </summary>
      private AdministrationResourceSummaryViewModel(AdministrationViewModel parent, AdministrationType type, CorrectionAdministrationUnit unit, bool isFulfilled, bool isEnabled)
         : base(parent, default(DateTime?), parent.EmploymentId, parent.ResourceMembershipId)
      {
         this.type = type;
         this.OrganizationalUnit = unit;
         this.IsFulfilled = isFulfilled;
         this.IsEnabled = isEnabled;
      }
      #endregion

      #region AdministrationFulfillmentViewModel
      public override bool HasSubFulfillments
      {
         get { return true; }
      }

      public override IEnumerable<AdministrationFulfillmentViewModel> SubFulfillments
      {
         get { yield break; }
      }

      public override string FulfillmentVerb
      {
         get { return string.Empty; }
      }

      public override AdministrationType Type
      {
         get { return this.type; }
      }

      /// <summary>
      /// Only Attest appends the unit name; a type outside the four listed throws
      /// NotImplementedException.
      /// </summary>
      public override string ToString()
      {
         switch(this.type)
         {
            case AdministrationType.Approval:
               return Localization.GetString("Text-AdministrationApprove");
            case AdministrationType.SelfAttest:
               return Localization.GetString("Text-AdministrationSelfAttest");
            case AdministrationType.Attest:
               return Localization.GetString("Text-AdministrationAttestFor") + " " + this.OrganizationalUnit.Name;
            case AdministrationType.Payroll:
               return Localization.GetString("Text-AdministrationPayroll");
            default:
               throw new NotImplementedException();
         }
      }
      #endregion
   }
}
