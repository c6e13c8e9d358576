/*
 * Converts administration fulfillments into WorkdayInterval and ResourceMembership payloads, and
 * builds the per-level status summaries shown for a row. The static methods build upward from
 * GetWorkdayInterval, which turns one fulfillment into an interval, through the flat,
 * grouped-by-resource and ResourceMembership forms. The two constructors fill the same summary
 * list in a fixed order: Approval, SelfAttest, one entry per attest organizational unit, then
 * Payroll. One constructor works from raw workday intervals and the other from precomputed
 * administration summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationViewModel : ViewModel
    {
        /// <summary>
        /// Returns one interval for a fulfillment without sub-fulfillments, otherwise one per
        /// enabled sub-fulfillment, which can be an empty array when none are enabled.
        /// </summary>
        public static WorkdayInterval[] GetWorkdayIntervalsFromFulfillment(AdministrationFulfillmentViewModel fulfillment)
        {
            if (!fulfillment.HasSubFulfillments)
                return new[] { GetWorkdayInterval(fulfillment) };

            return fulfillment.SubFulfillments
                .Where(f => f.IsEnabled)
                .Select(f => GetWorkdayInterval(f))
                .ToArray();
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated, and any exception
        /// from a missing ResourceMembershipId or IntervalDate surfaces only then.
        /// </summary>
        public static IEnumerable<KeyValuePair<int, WorkdayInterval[]>> GetGroupedWorkdayIntervalsFromFulfillment(AdministrationFulfillmentViewModel fulfillment)
        {
            if (!fulfillment.HasSubFulfillments)
            {
                // Without sub-fulfillments the fulfillment's own ResourceMembershipId is the key,
                // and Value throws if it is null.
                yield return KeyValuePair.New(fulfillment.ResourceMembershipId.Value, new[] { GetWorkdayInterval(fulfillment) });
                yield break;
            }

            // Groups enabled sub-fulfillments by resource membership id. For sub-fulfillments on
            // resources 5, 5 and 7 this yields (5, two intervals) then (7, one interval), with
            // keys in order of first appearance.
            var grouped = fulfillment
                .SubFulfillments
                .Where(f => f.IsEnabled)
                .Select(f => new
                    {
                        Resource = f.ResourceMembershipId.Value,
                        Interval = GetWorkdayInterval(f)
                    })
                .GroupBy(f => f.Resource, f => f.Interval);
            foreach (var grouping in grouped)
                yield return KeyValuePair.New(grouping.Key, grouping.ToArray());
        }

        /// <summary>
        /// Wraps each resource group in a ResourceMembership holding a single Workday whose
        /// intervals are that group's intervals; execution is deferred like the grouped method it
        /// reads.
        /// </summary>
        public static IEnumerable<ResourceMembership> GetResourceWorkdayIntervalsFromFulfillment(AdministrationFulfillmentViewModel fulfillment)
        {
            return GetGroupedWorkdayIntervalsFromFulfillment(fulfillment)
                .Select(f => new ResourceMembership { Id = f.Key.ToIdentifierArray(), Workdays = new[] { new Workday { WorkdayIntervals = f.Value } } });
        }

        /// <summary>
        /// Builds an interval stamped with the fulfillment's IntervalDate as both the
        /// administration time and the interval time, filling in only the block for the
        /// fulfillment's type. Each block's flag is set to the opposite of the current IsFulfilled,
        /// so an interval built from a fulfilled item carries false. Types other than the four
        /// handled throw NotSupportedException.
        /// </summary>
        private static WorkdayInterval GetWorkdayInterval(AdministrationFulfillmentViewModel fulfillment)
        {
            if (fulfillment.Type == AdministrationType.Approval)
            {
                var admin = GetNewWorkdayIntervalAdministration(fulfillment.IntervalDate.Value);
                admin.Approval = new WorkdayIntervalApproval { IsFulfilled = !fulfillment.IsFulfilled, IsFulfilledSpecified = true };
                return new WorkdayInterval() { Administration = admin, TimeSpecified = true, Time = fulfillment.IntervalDate.Value };
            }
            if (fulfillment.Type == AdministrationType.SelfAttest)
            {
                var admin = GetNewWorkdayIntervalAdministration(fulfillment.IntervalDate.Value);
                admin.SelfAttest = new WorkdayIntervalSelfAttest { IsFulfilled = !fulfillment.IsFulfilled, IsFulfilledSpecified = true };
                return new WorkdayInterval() { Administration = admin, TimeSpecified = true, Time = fulfillment.IntervalDate.Value };
            }
            if (fulfillment.Type == AdministrationType.Attest)
            {
                var admin = GetNewWorkdayIntervalAdministration(fulfillment.IntervalDate.Value);
                // Attest also records the fulfillment's organizational unit id, wrapped in a
                // one-element attest array.
                admin.Attest = new[] { new WorkdayIntervalAttest { IsFulfilled = !fulfillment.IsFulfilled, IsFulfilledSpecified = true, OrganizationalUnit = new OrganizationalUnit { Id = ((int?)fulfillment.OrganizationalUnit.Id).ToIdentifierArray() } } };
                return new WorkdayInterval() { Administration = admin, TimeSpecified = true, Time = fulfillment.IntervalDate.Value };
            }
            if (fulfillment.Type == AdministrationType.Payroll)
            {
                var admin = GetNewWorkdayIntervalAdministration(fulfillment.IntervalDate.Value);
                // Payroll sets IsProcessed rather than IsFulfilled, using the same inverted value.
                admin.Payroll = new WorkdayIntervalPayroll { IsProcessed = !fulfillment.IsFulfilled, IsProcessedSpecified = true };
                return new WorkdayInterval() { Administration = admin, TimeSpecified = true, Time = fulfillment.IntervalDate.Value };
            }
            throw new NotSupportedException();
        }

        private static WorkdayIntervalAdministration GetNewWorkdayIntervalAdministration(DateTime workdayIntervalTime)
        {
            return new WorkdayIntervalAdministration { WorkdayIntervalTime = workdayIntervalTime, WorkdayIntervalTimeSpecified = true };
        }

        /// <summary>
        /// Builds one summary per enabled level from key/interval pairs, passing the key to each
        /// fulfillment view model alongside the interval time and administration. Only intervals
        /// whose administration has a block for that level are included. EmploymentId and
        /// ResourceMembershipId stay null on this path.
        /// </summary>
        public AdministrationViewModel(ViewModel parent, IEnumerable<KeyValuePair<int, WorkdayInterval>> workdayIntervals, AdministrationLevels levels, bool isHeader, bool displayIndividual) : base(parent)
        {
            this.summary = new List<AdministrationFulfillmentSummaryViewModel>();

            if (levels.Approval)
            {
                this.summary.Add(new AdministrationFulfillmentWorkdayIntervalSummaryViewModel(
                    this, 
                    workdayIntervals.Where(w => w.Value.Administration != null && w.Value.Administration.Approval != null).Select(w =>
                            (AdministrationFulfillmentViewModel)new AdministrationApprovalFulfillmentViewModel(this, w.Value.Time, w.Key, w.Value.Administration)), 
                    isHeader, 
                    displayIndividual));
            }
            if (levels.SelfAttest)
            {
                this.summary.Add(new AdministrationFulfillmentWorkdayIntervalSummaryViewModel(
                    this, 
                    workdayIntervals.Where(w => w.Value.Administration != null && w.Value.Administration.SelfAttest != null).Select(w =>
                            (AdministrationFulfillmentViewModel)new AdministrationSelfAttestFulfillmentViewModel(this, w.Value.Time, w.Key, w.Value.Administration)), 
                    isHeader, 
                    displayIndividual));
            }
            if (levels.Attest != null)
            {
                // Attest gets a separate summary per organizational unit in levels.Attest, keeping
                // intervals that have any attest entry for that unit. ToInternalInt().Value throws
                // if an entry's id converts to null.
                foreach (var ou in levels.Attest)
                {
                    this.summary.Add(new AdministrationFulfillmentWorkdayIntervalSummaryViewModel(
                        this,
                        workdayIntervals.Where(w => w.Value.Administration != null && w.Value.Administration.Attest != null && w.Value.Administration.Attest.Any(a => a.OrganizationalUnit.Id.ToInternalInt().Value == ou.Id)).Select(w =>
                                (AdministrationFulfillmentViewModel)new AdministrationAttestFulfillmentViewModel(this, w.Value.Time, w.Key, w.Value.Administration, ou)), 
                        isHeader, 
                        displayIndividual));
                }
            }
            if (levels.Payroll)
            {
                this.summary.Add(new AdministrationFulfillmentWorkdayIntervalSummaryViewModel(
                    this, 
                    workdayIntervals.Where(w => w.Value.Administration != null && w.Value.Administration.Payroll != null).Select(w =>
                            (AdministrationFulfillmentViewModel)new AdministrationPayrollFulfillmentViewModel(this, w.Value.Time, w.Key, w.Value.Administration)), 
                    isHeader, 
                    displayIndividual));
            }
        }

        /// <summary>
        /// Builds the same ordered set of summaries from precomputed administration summaries,
        /// letting FromSummary select the entries for each type. The organizational unit is passed
        /// only for attest and is null otherwise.
        /// </summary>
        public AdministrationViewModel(ViewModel parent, IEnumerable<WorkdayIntervalAdministrationSummary> adminSummary, AdministrationLevels levels, bool isHeader, bool displayIndividual, int? employmentId, int? resourceMembershipId) : base(parent)
        {
            this.summary = new List<AdministrationFulfillmentSummaryViewModel>();
            this.EmploymentId = employmentId;
            this.ResourceMembershipId = resourceMembershipId;

            if (levels.Approval)
            {
                this.summary.Add(new AdministrationFulfillmentResourceSummaryViewModel(this, AdministrationResourceSummaryViewModel.FromSummary(this, AdministrationType.Approval, null, adminSummary), isHeader));
            }
            if (levels.SelfAttest)
            {
                this.summary.Add(new AdministrationFulfillmentResourceSummaryViewModel(this, AdministrationResourceSummaryViewModel.FromSummary(this, AdministrationType.SelfAttest, null, adminSummary), isHeader));
            }
            if (levels.Attest != null)
            {
                foreach (var ou in levels.Attest)
                {
                    this.summary.Add(new AdministrationFulfillmentResourceSummaryViewModel(this, AdministrationResourceSummaryViewModel.FromSummary(this, AdministrationType.Attest, ou, adminSummary), isHeader));
                }
            }
            if (levels.Payroll)
            {
                this.summary.Add(new AdministrationFulfillmentResourceSummaryViewModel(this, AdministrationResourceSummaryViewModel.FromSummary(this, AdministrationType.Payroll, null, adminSummary), isHeader));
            }
        }

        /// <summary>
        /// Exposes the summaries in the order the constructor added them, one per enabled level and
        /// attest unit; the list is empty when no level is enabled.
        /// </summary>
        public IEnumerable<AdministrationFulfillmentSummaryViewModel> Status { get { return this.summary; } }
        public int? EmploymentId { get; private set; }
        public int? ResourceMembershipId { get; private set; }
        List<AdministrationFulfillmentSummaryViewModel> summary;
    }
}
