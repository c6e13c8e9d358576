/*
 * Turns changes to organizational units, resource memberships, employees, employments, date sets,
 * schedules and contracts into workpass recalculations for the affected employments. The public
 * methods find the employment ids and a period either at once or inside delegates registered on
 * QueryContext.PostActions. The private enqueue overloads append PeriodAction<Employment> entries
 * whose delegates call RecalculateEmployment. The organizational-unit methods first cut the
 * requested period against each employment's planned interval and expiry date. The date-set and
 * schedule methods clear provider caches straight away but defer their database lookups to post
 * actions.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif;
using LanvoTo.Component;
using LanvoTo.Entities;
namespace LanvoTo.WebTime.Bocif
{
	public partial class WorkpassCalculator
	{
		/// <summary>
		/// Both period ends must be set, otherwise nothing is queued. The query keeps only
		/// memberships of the unit that are at least partly valid in the period and whose
		/// employment's planned interval is invalid during it. Each hit is queued with
		/// MarkAsInvalid, with a period narrowed by GetPeriodFromExpiry and a reason from
		/// GetReasonFromExpiry.
		/// </summary>
		public static void EnsurePeriodForOrganizationalUnit(int organizationalUnitId, ViewPeriod period)
		{
			DateTime? nullableStart = period.NullableStart;
			if (!nullableStart.HasValue || !period.NullableEnd.HasValue)
			{
				return;
			}
			var memberships = QueryContext.Entities.ResourceMembershipOID.LoadDirect(
				v => v.Oid_EmploymentId | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.ExpiresAt | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.From | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.To,
				o => HistoryExtensions.PartiallyValidDuring(o.ResourceMembershipOrNullByOid_ResourceMembershipId, period) & o.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == organizationalUnitId & PlannedIntervalPeriodOperandExtensions.IsInvalidDuring(o.Oid_Employment.PlannedIntervalPeriodOrNullByOid_EmploymentId, period),
				null, null, null,
				d => new { Id = (int)d[0], ExpiresAt = (DateTime?)d[1], From = (DateTime?)d[2], To = (DateTime?)d[3] }).ToList();
			foreach (var item in memberships)
			{
				EnqueueEmploymentRecalculation(item.Id, GetPeriodFromExpiry(item.ExpiresAt, period, item.From, item.To), InvalidWorkpassPolicy.MarkAsInvalid, GetReasonFromExpiry(item.ExpiresAt));
			}
		}
		/// <summary>
		/// Same selection as EnsurePeriodForOrganizationalUnit, but it matches any unit id in the
		/// list. An empty list of units only logs a warning and queues nothing.
		/// </summary>
		public static void EnsurePeriodForOrganizationalUnitDescendants(IEnumerable<int> organizationalUnitIds, ViewPeriod period)
		{
			DateTime? nullableStart = period.NullableStart;
			if (!nullableStart.HasValue || !period.NullableEnd.HasValue)
			{
				return;
			}
			int[] ouids = organizationalUnitIds.EmptyIfNull<int>().ToList<int>().ToArray();
			if (ouids.Length <= 0)
			{
				log.Warn("No units to ensure in WorkpassCalculator.EnsurePeriodForOrganizationalUnitDescendants(...)");
				return;
			}
			var memberships = QueryContext.Entities.ResourceMembershipOID.LoadDirect(
				v => v.Oid_EmploymentId | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.ExpiresAt | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.From | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.To,
				o => HistoryExtensions.PartiallyValidDuring(o.ResourceMembershipOrNullByOid_ResourceMembershipId, period) & o.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId.In(ouids) & PlannedIntervalPeriodOperandExtensions.IsInvalidDuring(o.Oid_Employment.PlannedIntervalPeriodOrNullByOid_EmploymentId, period),
				null, null, null,
				d => new { Id = (int)d[0], ExpiresAt = (DateTime?)d[1], From = (DateTime?)d[2], To = (DateTime?)d[3] }).ToList();
			foreach (var item in memberships)
			{
				EnqueueEmploymentRecalculation(item.Id, GetPeriodFromExpiry(item.ExpiresAt, period, item.From, item.To), InvalidWorkpassPolicy.MarkAsInvalid, GetReasonFromExpiry(item.ExpiresAt));
			}
		}
		public static void InvalidatePeriodForResourceMembership(int resourceMembershipId, ViewPeriod period, InvalidWorkpassPolicy policy)
		{
			WorkpassCalculator.InvalidatePeriodForResourceMembership(resourceMembershipId, period, policy, true);
		}
		/// <summary>
		/// The action is added with AddFirst rather than Add. The employment id of the membership
		/// is looked up only when the action runs, so it reflects the data at that point.
		/// </summary>
		public static void InvalidatePeriodForResourceMembership(int resourceMembershipId, ViewPeriod period, InvalidWorkpassPolicy policy, bool exceptionOnAttest)
		{
			QueryContext.PostActions.AddFirst(new PeriodAction<ResourceMembership>(resourceMembershipId, period, policy, RecalculationReason.Invalidation, delegate(PeriodAction<ResourceMembership> a)
			{
				WorkpassCalculator.EnqueueEmploymentRecalculation(QueryContext.Entities.ResourceMembershipOID.LoadSingleOrDefault<int>(v => v.Oid_EmploymentId, o => o.Id == a.Id, null), a.Period, exceptionOnAttest, true);
			}));
		}
		/// <summary>
		/// Every employment whose EmpId is the employee is looked up when the post action runs, and
		/// each one is queued for the same period.
		/// </summary>
		public static void InvalidatePeriodForEmployee(int employeeId, ViewPeriod period, InvalidWorkpassPolicy policy)
		{
			QueryContext.PostActions.AddFirst(new PeriodAction<Employee>(employeeId, period, policy, RecalculationReason.Invalidation, delegate(PeriodAction<Employee> a)
			{
				foreach (int employmentId in QueryContext.Entities.EmploymentOID.Load(v => v.Id, o => o.EmpId == a.Id, null, null, null, d => (int)d[0], null))
				{
					WorkpassCalculator.EnqueueEmploymentRecalculation(employmentId, a.Period, true, true);
				}
			}));
		}
		public static void InvalidatePeriodForEmployment(int employmentId, ViewPeriod period, InvalidWorkpassPolicy policy = InvalidWorkpassPolicy.Throw)
		{
			WorkpassCalculator.EnqueueEmploymentRecalculation(employmentId, period, true, true);
		}
		/// <summary>
		/// Example with period 1 Jan–31 Jan and planned interval 10 Dec–20 Jan: from is not after
		/// the period start, so the start moves to 20 Jan; to is before the period end, so the end
		/// stays at 31 Jan. The result is 20–31 Jan, the part of the period after the interval.
		/// With an interval of 10 Jan–10 Feb the result is 1–10 Jan instead. If the interval covers
		/// the whole period, start ends up after end, and the four-argument enqueue then drops it.
		/// </summary>
		private static ViewPeriod GetPeriodFromExpiry(DateTime? expiresAt, ViewPeriod periodToEnsure, DateTime? from = default(DateTime?), DateTime? to = default(DateTime?))
		{
			// True only when expiresAt is set and the single instant expiresAt lies inside the
			// period.
			bool toCheckExpiryDate = expiresAt.HasValue && periodToEnsure.IsIntersecting(expiresAt.Value, expiresAt.Value);
			if (from.HasValue && to.HasValue)
			{
				DateTime tmpStart = ((periodToEnsure.NullableStart == null) ? from.Value : periodToEnsure.NullableStart.Value);
				DateTime tmpEnd = ((periodToEnsure.NullableEnd == null) ? to.Value : periodToEnsure.NullableEnd.Value);
				if (from.Value <= tmpStart)
				{
					tmpStart = to.Value;
				}
				if (to.Value >= tmpEnd)
				{
					tmpEnd = from.Value;
				}
				// Widens the range so it always contains the expiry instant. For example, a range
				// of 20–31 Jan with expiry on 5 Jan becomes 5–31 Jan.
				if (toCheckExpiryDate)
				{
					if (tmpStart > expiresAt.Value)
					{
						tmpStart = expiresAt.Value;
					}
					if (tmpEnd < expiresAt.Value)
					{
						tmpEnd = expiresAt.Value;
					}
				}
				return new ViewPeriod(new DateTime?(tmpStart), new DateTime?(tmpEnd));
			}
			// Without a planned interval, a past expiry becomes the start. The end is the period
			// end when expiry is on or before it, otherwise expiry itself. Expiry 10 Jan with
			// period end 31 Jan gives 10–31 Jan; expiry 5 Feb gives 5 Feb–5 Feb.
			if (expiresAt != null && expiresAt.Value < DateTime.Now)
			{
				DateTime expiryEnd = (periodToEnsure.NullableEnd != null && !(expiresAt.Value > periodToEnsure.NullableEnd.Value)) ? periodToEnsure.NullableEnd.Value : expiresAt.Value;
				return new ViewPeriod(new DateTime?(expiresAt.Value), new DateTime?(expiryEnd));
			}
			return periodToEnsure;
		}
		private static RecalculationReason GetReasonFromExpiry(DateTime? expiresAt)
		{
			// A null expiry or one later than now counts as Future.
			if (expiresAt != null && expiresAt.Value <= DateTime.Now)
			{
				return RecalculationReason.Expiry;
			}
			return RecalculationReason.Future;
		}
		private static void EnqueueEmploymentRecalculation(int employmentId, ViewPeriod period, InvalidWorkpassPolicy policy, RecalculationReason reason)
		{
			// Drops a range whose start is after its end, which is what GetPeriodFromExpiry yields
			// when the planned interval covers the whole period. An end of DateTime.MinValue is
			// exempt, and a null start or end never triggers the check, because lifted comparisons
			// with null are false.
			if (period != null && period.NullableStart > period.NullableEnd && period.NullableEnd != DateTime.MinValue)
			{
				return;
			}
			// Under ServiceAuthorization the caller's policy is always replaced by MarkAsInvalid.
			policy = ((QueryContext.Authorization is ServiceAuthorization) ? InvalidWorkpassPolicy.MarkAsInvalid : policy);
			QueryContext.PostActions.Add(new PeriodAction<Employment>(employmentId, period, policy, reason, delegate(PeriodAction<Employment> a)
			{
				WorkpassCalculator.RecalculateEmployment(a.Id, a.Period, a.Policy, a.Reason);
			}));
		}
		/// <summary>
		/// Unlike the four-argument overload, there is no start-after-end check. The contract flag
		/// and id are captured by the delegate and passed on to RecalculateEmployment.
		/// </summary>
		private static void EnqueueEmploymentRecalculation(int employmentId, ViewPeriod period, InvalidWorkpassPolicy policy, RecalculationReason reason, bool isContractSaveRecalulation, int contractId)
		{
			policy = ((QueryContext.Authorization is ServiceAuthorization) ? InvalidWorkpassPolicy.MarkAsInvalid : policy);
			QueryContext.PostActions.Add(new PeriodAction<Employment>(employmentId, period, policy, reason, delegate(PeriodAction<Employment> a)
			{
				WorkpassCalculator.RecalculateEmployment(a.Id, a.Period, a.Policy, a.Reason, isContractSaveRecalulation, contractId);
			}));
		}
		public static void InvalidateDateSet(int dateSetId)
		{
			// The provider entry is cleared immediately, while contract and schedule lookups wait
			// for the post action named with the date set id.
			WorkpassCalculator.dateSetProvider.InvalidateDateSet(dateSetId);
			QueryContext.PostActions.Add(delegate
			{
				// A contract matches when the date set is attached either directly or through its
				// RalnerelInstance.
				IEnumerable<int> contracts = QueryContext.Entities.Contract.Load(
					v => v.Id,
					o => o.Contract2NamedDateSetOrNullByContract.DatesetId == dateSetId | o.RalnerelInstanceOrNullByContract.RalnerelInstance2NamedDateSetOrNullByRalnerelInstance.DatesetId == dateSetId,
					null, null, null, d => (int)d[0], null);
				foreach (int contractId in contracts)
				{
					WorkpassCalculator.InvalidateContract(contractId);
				}
				IEnumerable<int> schedules = QueryContext.Entities.Schedule.Load(
					v => v.Id,
					o => o.Schedule2NamedDateSetOrNullBySchedule.DatesetId == dateSetId,
					null, null, null, d => (int)d[0], null);
				foreach (int scheduleId in schedules)
				{
					// A null period makes InvalidatePeriodForSchedule use an unbounded range with
					// both ends marked unspecified.
					WorkpassCalculator.InvalidatePeriodForSchedule(scheduleId, null, false);
				}
			}, "Calc_Nds_" + dateSetId, true, false);
		}
		public static void InvalidatePeriodForSchedule(int scheduleId, ViewPeriod period, bool isHourly)
		{
			ContractScheduleProvider.InvalidateSchedule(scheduleId);
			DateTime? startPeriod;
			// Open ends become DateTime.MinValue and DateTime.MaxValue, so the validity filter and
			// Intersect below always get concrete bounds.
			if (period == null || period.NullableStart == null)
			{
				DateTime? dateTime = new DateTime?(DateTime.MinValue);
				startPeriod = dateTime;
			}
			else
			{
				startPeriod = period.NullableStart;
			}
			DateTime? endPeriod;
			if (period == null || period.NullableEnd == null)
			{
				DateTime? dateTime = new DateTime?(DateTime.MaxValue);
				endPeriod = dateTime;
			}
			else
			{
				endPeriod = period.NullableEnd;
			}
			ViewPeriod viewPeriod = new ViewPeriod(startPeriod, endPeriod);
			if (period == null)
			{
				viewPeriod.StartSpecified = false;
				viewPeriod.EndSpecified = false;
			}
			QueryContext.PostActions.Add(delegate
			{
				// First looks for memberships that use the schedule as their regular schedule.
				// Only when none are found does it fall back to employments whose
				// ScheduleAbsenceId is the schedule.
				var employments = QueryContext.Entities.ResourceMembership.Load(
					v => v.Oid_ResourceMembershipOrNull.Oid_EmploymentId | v.From | v.To | v.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.From | v.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.To,
					o => (o.ScheduleIdRegularId == scheduleId) & HistoryExtensions.PartiallyValidDuring(o, viewPeriod),
					null, null, null,
					d => new { Id = (int)d[0], From = (DateTime?)d[1], To = (DateTime?)d[2], From2 = (DateTime?)d[3], To2 = (DateTime?)d[4] }, null).ToList();
				if (employments == null || !employments.Any())
				{
					employments = QueryContext.Entities.Employment.Load(
						v => v.Oid_EmploymentOrNull.Id | v.From | v.To | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.From | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.To,
						o => (o.Oid_EmploymentOrNull.ScheduleAbsenceId == scheduleId) & HistoryExtensions.PartiallyValidDuring(o, viewPeriod),
						null, null, null,
						d => new { Id = (int)d[0], From = (DateTime?)d[1], To = (DateTime?)d[2], From2 = (DateTime?)d[3], To2 = (DateTime?)d[4] }, null).ToList();
				}
				foreach (var employee in employments)
				{
					DateTime? tmpFrom;
					// The row's own From or To wins, and the planned interval's bound fills in
					// when it is null. For example, From null, planned From 1 Mar and To 30 Jun
					// gives 1 Mar–30 Jun.
					if (employee.From == null)
					{
						DateTime? from2 = employee.From2;
						tmpFrom = from2;
					}
					else
					{
						tmpFrom = employee.From;
					}
					DateTime? from3 = tmpFrom;
					DateTime? tmpTo;
					if (employee.To == null)
					{
						DateTime? to2 = employee.To2;
						tmpTo = to2;
					}
					else
					{
						tmpTo = employee.To;
					}
					DateTime? to3 = tmpTo;
					// Rows with a missing bound or a range that is not strictly increasing are
					// logged and skipped.
					if (from3 != null && to3 != null && from3 < to3)
					{
						ViewPeriod employmentPeriod = viewPeriod;
						// Hourly schedules queue the whole requested period instead of the
						// employment's own range.
						if (!isHourly)
						{
							// The employment is queued for its own range; viewPeriod stays the
							// requested period for the schedule swap step below.
							employmentPeriod = new ViewPeriod(new DateTime?(from3.Value), new DateTime?(to3.Value));
						}
						WorkpassCalculator.EnqueueEmploymentRecalculation(employee.Id, employmentPeriod, false, false);
					}
					else
					{
						WorkpassCalculator.log.Warn("InvalidateSchedule: failed to find valid period for employee:{0} and schedule:{1}", new object[] {employee.Id, scheduleId});
					}
				}
				var scheduleSwaps = QueryContext.Entities.ScheduleSwap.Load(
					v => v.Oid_ResourceMembershipOrNull.Oid_EmploymentId | v.From | v.To,
					o => o.ScheduleIdRegularId == scheduleId,
					null, null, null,
					d => new { Id = (int)d[0], From = (DateTime)d[1], To = (DateTime)d[2] }, null);
				foreach (var scheduleSwap in scheduleSwaps)
				{
					// Each swap using the schedule is queued only for the part of its range inside
					// the requested period. It is skipped when that overlap is empty, i.e. when
					// its end is before its start.
					ViewPeriod intersect = viewPeriod.Intersect(scheduleSwap.From, scheduleSwap.To);
					if (!(intersect.End < intersect.Start))
					{
						WorkpassCalculator.EnqueueEmploymentRecalculation(scheduleSwap.Id, intersect, false, false);
					}
				}
			}, "Calc_Sched_" + scheduleId, true, false);
		}
		public static void InvalidateContract(int id)
		{
			QueryContext.PostActions.Add(delegate
			{
				// Takes every employment on the contract and fills missing bounds from the planned
				// interval, the same way as the schedule path. Each employment is queued for its
				// own range, and rows without a valid range are logged.
				var data = QueryContext.Entities.Employment.Load(
					v => v.Oid_EmploymentId | v.From | v.To | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.From | v.Oid_EmploymentOrNull.PlannedIntervalPeriodOrNullByOid_EmploymentId.To,
					o => o.ContractId == id,
					null, null, null,
					d => new { Id = (int)d[0], From = (DateTime?)d[1], To = (DateTime?)d[2], From2 = (DateTime?)d[3], To2 = (DateTime?)d[4] }, null);
				foreach (var item in data)
				{
					DateTime? tmpFrom;
					if (item.From == null)
					{
						DateTime? from2 = item.From2;
						tmpFrom = from2;
					}
					else
					{
						tmpFrom = item.From;
					}
					DateTime? from3 = tmpFrom;
					DateTime? tmpTo;
					if (item.To == null)
					{
						DateTime? to2 = item.To2;
						tmpTo = to2;
					}
					else
					{
						tmpTo = item.To;
					}
					DateTime? to3 = tmpTo;
					if (from3 != null && to3 != null && from3 < to3)
					{
						ViewPeriod period = new ViewPeriod(from3, to3);
						WorkpassCalculator.EnqueueEmploymentRecalculation(item.Id, period, false, false);
					}
					else
					{
						WorkpassCalculator.log.Warn("InvalidateContract failed to find valid period for employee:{0} and contract:{1}", new object[] {item.Id, id});
					}
				}
			}, "Calc_Contrct_" + id, true, false);
		}
	}
}
