/*
 * Builds administration summaries of work passes within the view period, restricted to one
 * resource membership, one organizational unit, a unit and its descendants, or everything.
 * GetQuery picks the scope from ResourceContext and sets three lazy sources on a nested query
 * object: attest ledger rows, work pass rows with their unit, and unit history for the period.
 * When results are read, passes are grouped by membership and unit, and each pass gets its attest
 * path and ledger entries. Then one approval, self-attest, attest and payroll summary set is
 * counted per group, with the rights checked for each pass on its account date.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
	public class WorkdayIntervalAdministrationSummaryEntityHandler : ManagedEntityHandler<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary, ResourceFilter>
	{
		/// <summary>
		/// Every branch sets both Query and WorkpassQuery with the same period filter; only the
		/// scope condition differs, and the unit history query is shared.
		/// </summary>
		public override EntityQuery GetQuery()
		{			
			// The column indexes follow the order of the projection v.Id | v.AccountDate |
			// v.Status | membership id | unit id, so changing either side means changing both. The
			// .Value on AccountDate and the int cast on the unit id need non-null columns, which
			// every WorkpassQuery filter requires.
			var factory = new TypeFactory<WorkpassInfo>(
				d => new WorkpassInfo(DateTime.Now) {
					WorkpassId = (int)d[0],
					AccountDate = ((DateTime?)d[1]).Value,
					Status = (WorkpassStatus)d[2],
					ResourceMembershipId = (int)d[3],
					OrganizationalUnitId = (int)d[4],
				}
			);

			// Picks the membership record valid on the pass's account date as a half-open range:
			// From null or at most the date, To null or after it. With From on day 10 and To on
			// day 20, a pass on day 19 matches and a pass on day 20 does not.
			var getResourceFromWorkpass = 
				new Func<Workpass.Operands, LanvoTo.Entities.ResourceMembership.Operands>(
					v => v.
						ResourceMembershipOrNull.
						ResourceMembershipOrNullByOid_ResourceMembershipId.
						WithFilter(f => (f.From.IsNull() | f.From <= v.AccountDate) & (f.To.IsNull() | f.To > v.AccountDate))
				);

			var query = new WorkdayIntervalAdministrationSummaryEntityQuery();
			
			// Branches are tried in order, so a membership id wins over any unit id. The last
			// branch runs only when neither id is set.
			if (ResourceContext.ResourceMembershipId != null) {
				query.Query =
					QueryContext.Entities.AttestLedger.Load(
						o =>
							o.WorkPassOrNull.ResourceMembershipId == ResourceContext.ResourceMembershipId.Value &
							o.WorkPassOrNull.AccountDate.IsNotNull() &
							o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod)
					);

				query.WorkpassQuery =
					QueryContext.Entities.Workpass.Load(
						v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
						o => o.ResourceMembershipId == ResourceContext.ResourceMembershipId.Value &
							getResourceFromWorkpass(o).Oid_OUId.IsNotNull() &
							o.AccountDate.IsNotNull() &
							o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
						factory: factory
					);
			} else if (ResourceContext.OrganizationalUnitId != null && !ResourceContext.IsFullOrganizationalUnitTreeQuery) {

				// The ledger filter follows the membership link without the date-validity filter,
				// while the work pass filter uses getResourceFromWorkpass.
				query.Query =
					QueryContext.Entities.AttestLedger.Load(
						o =>
							o.WorkPassOrNull.AccountDate.IsNotNull() &
							o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
							o.WorkPassOrNull.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value
					);

				query.WorkpassQuery =
					QueryContext.Entities.Workpass.Load(
						v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
						o => getResourceFromWorkpass(o).Oid_OUId == ResourceContext.OrganizationalUnitId.Value &
							o.AccountDate.IsNotNull() &
							o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
						factory: factory
					);
			} else if (ResourceContext.OrganizationalUnitId != null && ResourceContext.IsFullOrganizationalUnitTreeQuery) {
				// The broad scopes load all rights up front, because each returned pass is later
				// checked several times with TryAssertResourceMembershipRightAt.
				QueryContext.Authorization.PreloadAllRights();

				// DescendantHint comes from the view filter for the organizational unit resource,
				// and both queries match against it with In.
				query.Query =
					QueryContext.Entities.AttestLedger.Load(
						o =>
							o.WorkPassOrNull.AccountDate.IsNotNull() &
							o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod) &
							o.WorkPassOrNull.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint)
					);

				query.WorkpassQuery =
					QueryContext.Entities.Workpass.Load(
						v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
						o => getResourceFromWorkpass(o).Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint) &
							o.AccountDate.IsNotNull() &
							o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
						factory: factory
					);
			} else {
				QueryContext.Authorization.PreloadAllRights();

				query.Query =
					QueryContext.Entities.AttestLedger.Load(
						o =>
							o.WorkPassOrNull.AccountDate.IsNotNull() &
							o.WorkPassOrNull.AccountDate.InDateTimeRange(QueryContext.ViewPeriod)
					);

				query.WorkpassQuery =
					QueryContext.Entities.Workpass.Load(
						v => v.Id | v.AccountDate | v.Status | v.ResourceMembershipOrNull.Id | getResourceFromWorkpass(v).Oid_OUId,
						o => 
							getResourceFromWorkpass(o).Oid_OUId.IsNotNull() &
							o.AccountDate.IsNotNull() &
							o.AccountDate.InDateTimeRange(QueryContext.ViewPeriod),
						factory: factory
					);
			}

			// Units only partially valid in the period are loaded too, so the history tree can
			// resolve a path for any account date inside the period.
			query.OrganizationalUnitQuery =
				QueryContext.Entities.OUHistory.Load(o => o.PartiallyValidDuring(QueryContext.ViewPeriod));

			return query;
		}

		/// <summary>
		/// Holds the three sources as enumerables and turns them into entity and summary pairs only
		/// when GetResultsInternal is enumerated.
		/// </summary>
		public class WorkdayIntervalAdministrationSummaryEntityQuery : EntityHandler<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary, ResourceFilter>.EntityQuery
		{
			public IEnumerable<LanvoTo.Entities.AttestLedger> Query { get; set; }
			public IEnumerable<WorkpassInfo> WorkpassQuery { get; set; }
			public IEnumerable<OUHistory> OrganizationalUnitQuery { get; set; }

			protected override IEnumerable<KeyValuePair<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary>> GetResultsInternal()
			{
				// Each work pass gets its own ledger entries and its attest path on its account date.
				var ledgers = Query.ToListDictionary(a => a.WorkPassId);
				// Used below to get the chain of units for a pass's unit as of its account date.
				var ouHistory = HistoryTree.Create<int, OUHistory>(OrganizationalUnitQuery, OrganizationalUnitHistoryTreeValueProvider.Instance);
				// Anonymous-type keys compare by value, so passes with the same membership and
				// unit share one group. One membership spread over two units yields two groups.
				var workpasses = WorkpassQuery.ToListDictionary(w => new { w.ResourceMembershipId, w.OrganizationalUnitId });

				foreach (var group in workpasses) {
					var resourceMembershipWorkpasses = group.Value;
					var resourceMembershipId = group.Key.ResourceMembershipId;

					var workpassItem = new WorkdayIntervalAdministrationSummaryEntity { ResourceMembershipId = resourceMembershipId, OrganizationalUnitId = group.Key.OrganizationalUnitId };
					foreach (var w in resourceMembershipWorkpasses) {
						// AttestPath and Attests are written on the shared WorkpassInfo objects
						// before any summary is built. The self-attest and attest counts read
						// AttestPath and would fail if it were unset.
						w.AttestPath = ouHistory.GetParentsAndSelfAt(w.OrganizationalUnitId, w.AccountDate).ToList();
						// A pass with no ledger rows gets an empty list, so Attests is never null.
						w.Attests = (ledgers.TryGetValue2(w.WorkpassId) ?? new List<LanvoTo.Entities.AttestLedger>()).ToList();
					}

					foreach (var localWorkpass in resourceMembershipWorkpasses) {
						var accountDate = localWorkpass.AccountDate;
										
						// A pass whose membership lacks payroll read on its date adds no item. The
						// summary helpers still see the whole group and check their own rights for
						// each pass.
						if (!Authorization.TryAssertResourceMembershipRightAt(resourceMembershipId, RightsAttribute.Payroll_Read, accountDate))
							continue;

						var item = new WorkdayIntervalAdministrationSummary();
						item.Approval = GetApprovalSummary(resourceMembershipWorkpasses);
						item.SelfAttest = GetSelfAttestSummary(resourceMembershipWorkpasses);
						item.Attest = GetAttestSummary(resourceMembershipWorkpasses);
						item.Payroll = GetPayrollSummary(resourceMembershipWorkpasses);
	
						workpassItem.Summaries.Add(item);
					}

					// The group's summary is its first item (they all hold the same counts), none when every pass failed.
					yield return new KeyValuePair<WorkdayIntervalAdministrationSummaryEntity, WorkdayIntervalAdministrationSummary>(workpassItem, workpassItem.Summaries.FirstOrNull());
				}
			}

			private WorkdayIntervalApprovalSummary GetApprovalSummary(IEnumerable<WorkpassInfo> workpasses)
			{
				// Only passes in approved status, or with violations (which await their approval),
				// whose membership holds the approval right on the account date are counted.
				var approval =
					(from w in workpasses
					 where (w.Status == WorkpassStatus.Approved || w.Status == WorkpassStatus.Violations) &&
						Authorization.TryAssertResourceMembershipRightAt(w.ResourceMembershipId, RightsAttribute.Attest_ReadApproval, w.AccountDate)
					 select w).
					ToList();

				// Approved and Unapproved split the filtered list. Approvable is a subset of
				// Unapproved and Unapprovable a subset of Approved. For example, three passes with
				// two approved, the third settable, give 2, 1, 1 and whatever CanUnsetApproval
				// allows.
				return new WorkdayIntervalApprovalSummary() {
					Approved = (from w in approval where w.HasAny(AttestDuty.Approval) select w).Count(),
					Unapproved = (from w in approval where !w.HasAny(AttestDuty.Approval) select w).Count(),
					Approvable = (from w in approval where !w.HasAny(AttestDuty.Approval) && w.CanSetApproval select w).Count(),
					Unapprovable = (from w in approval where w.HasAny(AttestDuty.Approval) && w.CanUnsetApproval select w).Count()
				};
			}

			private WorkdayIntervalSelfAttestSummary GetSelfAttestSummary(IEnumerable<WorkpassInfo> workpasses)
			{
				// Passes in error status are left out. The null check keeps an empty attest path
				// from failing the IsSelfAttest test.
				var attest =
					(from w in workpasses
					 where w.Status != WorkpassStatus.Error &&
						w.AttestPath.FirstOrNull() != null && w.AttestPath.FirstOrNull().IsSelfAttest &&
						Authorization.TryAssertResourceMembershipRightAt(w.ResourceMembershipId, RightsAttribute.Attest_ReadSelfAttest, w.AccountDate)
					 select w).
					ToList();

				return new WorkdayIntervalSelfAttestSummary() {
					Attested = (from w in attest where w.HasAny(AttestDuty.SelfAttest) select w).Count(),
					Unattested = (from w in attest where !w.HasAny(AttestDuty.SelfAttest) select w).Count(),
					Attestable = (from w in attest where !w.HasAny(AttestDuty.SelfAttest) && w.CanSetSelfAttest select w).Count(),
					Unattestable = (from w in attest where w.HasAny(AttestDuty.SelfAttest) && w.CanUnsetSelfAttest select w).Count()
				};
			}

			private WorkdayIntervalAttestSummary[] GetAttestSummary(IEnumerable<WorkpassInfo> workpasses)
			{
				// Every attest unit on any path in the group counts once by unit id, in name
				// order. A group with no attest units gives an empty array.
				var attestUnits =
					workpasses.
					SelectMany(w => w.AttestPath.Where(a => a.IsAttest)).
					Distinct(o => o.Oid_OUId).
					OrderBy((a, b) => a.Name.CompareTo(b.Name)).
					ToList();

				var items = new List<WorkdayIntervalAttestSummary>(attestUnits.Count);

				foreach (var attestUnit in attestUnits) {
					// A pass counts under each attest unit on its path, so one pass can appear in
					// several items.
					var localWorkpasses =
						(from w in workpasses
						 where w.Status != WorkpassStatus.Error &&
							w.AttestPath.Any(a => a.Oid_OUId == attestUnit.Oid_OUId) &&
							Authorization.TryAssertResourceMembershipRightAt(w.ResourceMembershipId, RightsAttribute.Attest_ReadAttest, w.AccountDate)
						 select w).
						ToList();

					items.Add(
						new WorkdayIntervalAttestSummary() {
							Attested = (from w in localWorkpasses where w.HasAny(AttestDuty.Attest, attestUnit.Oid_OUId) select w).Count(),
							Unattested = (from w in localWorkpasses where !w.HasAny(AttestDuty.Attest, attestUnit.Oid_OUId) select w).Count(),
							Attestable = (from w in localWorkpasses where !w.HasAny(AttestDuty.Attest, attestUnit.Oid_OUId) && w.CanSetAttest(attestUnit) select w).Count(),
							Unattestable = (from w in localWorkpasses where w.HasAny(AttestDuty.Attest, attestUnit.Oid_OUId) && w.CanUnsetAttest(attestUnit) select w).Count(),
							OrganizationalUnit = new OrganizationalUnit() { Id = attestUnit.Oid_OUId.ToIdentifierArray(), Name = attestUnit.Name }
						}
					);
				}

				return items.ToArray();
			}

			private WorkdayIntervalPayrollSummary GetPayrollSummary(IEnumerable<WorkpassInfo> workpasses)
			{
				// Left as a deferred query, so each of the four counts below enumerates the passes
				// again and asserts payroll read again.
				var payroll =
					(from w in workpasses
					 where Authorization.TryAssertResourceMembershipRightAt(w.ResourceMembershipId, RightsAttribute.Payroll_Read, w.AccountDate)
					 select w);

				return new WorkdayIntervalPayrollSummary() {
					Processed = (from w in payroll where w.HasAny(AttestDuty.Payroll) select w).Count(),
					Unprocessed = (from w in payroll where !w.HasAny(AttestDuty.Payroll) select w).Count(),
					Processable = (from w in payroll where !w.HasAny(AttestDuty.Payroll) && w.CanSetPayroll select w).Count(),
					Unprocessable = (from w in payroll where w.HasAny(AttestDuty.Payroll) && w.CanUnsetPayroll select w).Count()
				};
			}
		}
	}
}
