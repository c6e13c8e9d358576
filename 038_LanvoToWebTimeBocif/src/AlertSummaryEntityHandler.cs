/*
 * Works out one alert summary for the attest rights of the current user. GetQuery first gathers
 * resource membership ids: those under organizational units where the user has the attest right,
 * plus the user's own memberships with that right. It then loads, for the view period, the
 * workpasses that lack a day, period or self attest ledger entry into three lists on the query
 * object. GetResultsInternal reduces those lists to a single AlertSummary, so the lists must be
 * filled before results are read. A list that was never loaded stays null.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using PRITANEX.Logger;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;

using LanvoTo.Contracts;
using File = System.IO.File;
using LanvoTo.Component.Reports;
using LanvoTo.Transformations;
using WorkpassStatus = LanvoTo.Entities.WorkpassStatus;

using ViolationLevel = LanvoTo.Entities.ViolationLevel;

namespace LanvoTo.WebTime.Bocif
{
	public class AlertSummaryEntityHandler : ManagedEntityHandler<object, AlertSummary, ResourceFilter>
    {
        public override EntityQuery GetQuery()
        {
            var query = new AlertSummaryEntityQuery();

            // allResources feeds the day attest check, while attestResources feeds the period and
            // self attest checks. Both start empty, so with no units and no personal memberships
            // no workpass query runs.
            var allResources = new List<int>();
            var attestResources = new List<int>();
			var selfAttestResource = QueryContext.Authorization.GetPersonalResourceMembershipsWithRight(RightsAttribute.Attest).ToList();
			
			
			var units = QueryContext.Authorization
				.GetOrganizationalUnitsWithRight(RightsAttribute.Attest).ToList();

			if (units != null && units.Any())
			{
				var ouResources = QueryContext.Entities.ResourceMembership.Load(o => o.Oid_OUId.In(units));
				allResources = ouResources.Select(o => o.Oid_ResourceMembershipId).ToList();

				// This keeps only the memberships whose unit history has IsAttest or IsSelfAttest
				// set to 1, which makes attestResources a subset of the unit memberships in
				// allResources.
				var attestOUResources = QueryContext.Entities.ResourceMembership.Load( o => (o.Oid_OU.OUHistoryByOid_OUId.IsAttest == 1 | o.Oid_OU.OUHistoryByOid_OUId.IsSelfAttest == 1) & o.Oid_OUId.In(units));
				attestResources = attestOUResources.Select(o => o.Oid_ResourceMembershipId).ToList();
			}

            // The personal memberships go into both lists, so a user without attest-right units is
            // still checked for their own workpasses.
            allResources.AddRange(selfAttestResource);
            attestResources.AddRange(selfAttestResource);

            if (allResources.Any()) // Skapa violations om dagsattest, verifiera att det finns resource att göra violations på
            {
                // The WithFilter(...).Id.IsNull() test keeps a workpass only when it has no ledger
                // row of the given type, here Day.
                query.SimpleWorkpassViolationQuery = QueryContext.Entities.Workpass.Load(
                    o =>
                        o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                        o.ResourceMembershipId.In(allResources) &
                        o.AttestLedgerOrNullByWorkPass.WithFilter( // Uppfyller inte krav på attest
                            l => l.Type == AttestDuty.Day
                            ).Id.IsNull()
                    ).ToList();
            }

            if (attestResources.Any())
            {
                // This query and the next use the same filter as the day query, but with Period
                // and SelfAttest ledger types instead of Day.
                query.SimpleAttestViolationQuery = QueryContext.Entities.Workpass.Load(
                    o =>
                        o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                        o.ResourceMembershipId.In(attestResources) &
                        o.AttestLedgerOrNullByWorkPass.WithFilter( // Uppfyller inte krav på attest
                            l => l.Type == AttestDuty.Period
                            ).Id.IsNull()
                    ).ToList();

                query.SimpleSelfAttestViolationQuery = QueryContext.Entities.Workpass.Load(
                    o =>
                        o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
                        o.ResourceMembershipId.In(attestResources) &
                        o.AttestLedgerOrNullByWorkPass.WithFilter( // Uppfyller inte krav på attest
                            l => l.Type == AttestDuty.SelfAttest
                            ).Id.IsNull()
                    ).ToList();
            }

            return query;
		}

		#region QueryClass
		
		/// <summary>
		/// This carries the loaded workpass lists from GetQuery to GetResultsInternal, where a null
		/// list counts as no violation.
		/// </summary>
		public class AlertSummaryEntityQuery : EntityQuery
		{
            public List<Workpass> SimpleWorkpassViolationQuery { get; set; }
            public List<Workpass> SimpleAttestViolationQuery { get; set; }
            public List<Workpass> SimpleSelfAttestViolationQuery { get; set; }

			protected override IEnumerable<KeyValuePair<object, AlertSummary>> GetResultsInternal()
            {

                // The summary defaults to no violation with level Warning. The level is only
                // meaningful when HasViolation is true.
                var alert = new AlertSummary {HasViolation = false, HasViolationSpecified = true, CurrentMaxLevel = AlertLevel.Warning};

                // The levels are tested from most to least severe, so the first match is the
                // highest. For example, a list holding one Warning and one Error workpass gives
                // Error. Only the day attest list is graded by ViolationLevel.
                if (SimpleWorkpassViolationQuery != null && SimpleWorkpassViolationQuery.Any(o => o.ViolationLevel == ViolationLevel.Forbidden))
                {
                    alert.CurrentMaxLevel = AlertLevel.Forbidden;
                    alert.HasViolation = true;
                }
                else if (SimpleWorkpassViolationQuery != null && SimpleWorkpassViolationQuery.Any(o => o.ViolationLevel == ViolationLevel.Error))
                {
                    alert.CurrentMaxLevel = AlertLevel.Error;
                    alert.HasViolation = true;
                }
                else if (SimpleWorkpassViolationQuery != null && SimpleWorkpassViolationQuery.Any(o => o.ViolationLevel == ViolationLevel.Warning))
                {
                    alert.CurrentMaxLevel = AlertLevel.Warning;
                    alert.HasViolation = true;
                }
                else if ((SimpleAttestViolationQuery != null && SimpleAttestViolationQuery.Any()) ||
                    (SimpleSelfAttestViolationQuery != null && SimpleSelfAttestViolationQuery.Any()))
                {
                    alert.CurrentMaxLevel = AlertLevel.Warning;
                    alert.HasViolation = true;
                }
                
                // Exactly one pair is produced, with a null key, whatever the input.
                var ko = new KeyValuePair<object, AlertSummary>(null, alert);
                yield return ko;
		    }
        }
		#endregion 
    }
}
