/*
 * Recalculates an employment's workpasses for an invalidated period, either at once or through a
 * calculation queue table. Enqueueing merges all overlapping queue rows for the employment into
 * one row, widening its range and moving its expiry earlier. EnsureCalcQueue takes the row with
 * the earliest expiry, deletes it and recalculates with invalid workpasses marked. Recalculate
 * runs RecalculateUnlocked inside a transaction, opening one only when none is active.
 * RecalculateUnlocked locks the employment, widens the period around sick absence, workpass and
 * contract boundaries, and runs each contract and schedule period through WorkpassPeriodCalculator
 * while counters, invalid days and the earliest expiry build up on the instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System;
using System.Collections;
using System.Runtime.Serialization;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Logger;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Payroll;
using LanvoTo.Rule.Helpers;
using LanvoTo.Rule.OnCall;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Class for calculating Workpasses based on Times and given Contracts
	/// </summary>
	public partial class WorkpassCalculator
	{
		/// <summary>
		/// Starts at MaxValue; Recalculate only warns when this is null after a run.
		/// </summary>
		private DateTime? _expiresAt = DateTime.MaxValue;

		/// <summary>
		/// Forecast horizon for CheckAndReduceLookAhead: a calculation whose invalid period ends
		/// before now plus this span has its full period cut to end there.
		/// </summary>
		private TimeSpan lookAheadLimit = TimeSpan.FromDays(30);

		/// <summary>
		/// Statistics and the invalid day list are created per instance, so the counters and
		/// invalid days read after Recalculate belong to this run only.
		/// </summary>
		private WorkpassCalculator(int employmentId, ViewPeriod period, RecalculationReason reason, InvalidWorkpassPolicy policy)
		{
			_employmentId = employmentId;
			_invalidPeriod = period;
			_reason = reason;
			_policy = policy;

			_stats = new PointStatistics();
			_invalidDays = new List<DateTime>();
		}

		/// <summary>
		/// _contractId is set only for a contract-save run; RecalculateUnlocked then loads just
		/// that contract instead of all contracts for the employment.
		/// </summary>
		private WorkpassCalculator(int employmentId, ViewPeriod period, RecalculationReason reason, bool isContractSaveRecalulation, int contractId, InvalidWorkpassPolicy policy)
		{
			_employmentId = employmentId;
			_invalidPeriod = period;
			_reason = reason;
			_policy = policy;

			_stats = new PointStatistics();
			_invalidDays = new List<DateTime>();
			_isContractSaveRecalulation = isContractSaveRecalulation;

			if (_isContractSaveRecalulation)
				_contractId = contractId;
		}

        #region Static Members

        /// <summary>
        /// Processes a single queue entry per call and returns false only when the queue is empty,
        /// so a caller can loop until false; a failed calculation still returns true.
        /// </summary>
        public static bool EnsureCalcQueue()
        {
            // Ordering by ExpireAt ascending and taking one row under an update lock picks the
            // most urgent entry; high-priority entries are stamped 20 minutes in the past, so they
            // sort ahead of entries created within that window.
            var employment = QueryContext.Entities.CalcQueue.Load(null, TableLock.UpdLock, s => s.ExpireAt.Ascending(), 1, null).FirstOrNull();
            if (employment == null)
                return false;
            try
            {
                // The row is removed before calculating, and a failed delete is only logged; a
                // calculation that later fails does not put the entry back.
                QueryContext.Entities.CalcQueue.Delete(o => o.Id == employment.Id);
            }
            catch
            {
                log.Warn("EnsureCalcQueue {0}  period {1} > {2}, failed to delete queue!", employment.Oid_EmploymentId, employment.From, employment.To);
            }
            var employmentId = employment.Oid_EmploymentId;
            var period = new ViewPeriod(employment.From, employment.To);
            try
            {
                // Calculation errors are reported through Notify.ResourceError and logged, not
                // rethrown.
                RecalculateEmploymentLowerPriority(employmentId, period);
                Notify.ResourceDeleted(Resource.CalcQueue, employmentId, period);
            }
            catch (Exception ex)
            {
                log.Warn("Calculation error: " + ex);
                Notify.ResourceError(Resource.CalcQueue, employmentId, period, ex);
            }
            return true;
        }

		private static void EnqueueEmploymentRecalculation(int employmentId, ViewPeriod period, bool exceptionOnAttest, bool highPriority)
		{
			// Changed dates that fall on workpasses with an attest ledger that is not Approved
			// abort the whole enqueue with a ResourceLockedException that lists those dates; a
			// workpass counts from its day's start, whatever the time of the change.
			if (exceptionOnAttest && QueryContext.ChangedDates.Any())
			{
				// The lookup stops at today, so only workpasses up to today can block the enqueue;
				// account dates are cut to their day so they match changedDate.Date below.
				var attestedDates = QueryContext.Entities.Workpass.Load(o => o.ResourceMembership.Oid_EmploymentId == employmentId
					& o.AccountDate.InDateTimeRange(period.Start.Date, DateTime.Today)
					& o.AttestLedgerOrNullByWorkPass.Id != null
					& o.AttestLedgerOrNullByWorkPass.Type != AttestDuty.Approved).Select(o => o.AccountDate.Value.Date).ToList();
				if (attestedDates.AnyAndNotNull())
				{
					StringBuilder toReportList = new StringBuilder();
					List<DateTime> toReport = new List<DateTime>();
					// Distinct removes exact duplicates only: two changes at 09:00 and 15:00 on
					// the same attested day are both listed.
					foreach (DateTime changedDate in QueryContext.ChangedDates.Distinct())
					{
						if (attestedDates.Contains(changedDate.Date))
							toReport.Add(changedDate);
					}
					if (toReport.AnyAndNotNull())
					{
						toReportList.AppendLine(@"Attesterade pass:");

						foreach (var item in toReport)
						{
							toReportList.AppendLine(item.ToShortDateString());
						}

						throw new ResourceLockedException(Localization.GetText(Texts.ResourceMembershipHasAttestedWorkpass),
							Localization.GetText(Texts.ResourceMembershipAttestedWorkDayList_1, toReportList));
					}
				}
			}

			// A start of MinValue means no period, so nothing is queued; an end of MinValue is
			// read as open and becomes MaxValue so the overlap query treats it as unbounded.
			if (period.Start == DateTime.MinValue)
				return;

			if (period.End == DateTime.MinValue)
				period.End = DateTime.MaxValue;

            // Set before any queue row is written, and also when the merge below returns without
            // changes.
            queueCalcAdded = true;

            // Overlap test: a queued row 1–10 and a request 8–15 match; a row 11–20 does not match
            // a request 1–10. Rows come sorted by From, so the first is the earliest.
            var queueList = QueryContext.Entities.CalcQueue.Load(
				o => o.Oid_EmploymentId == employmentId & o.From <= period.End & o.To >= period.Start,
				TableLock.UpdLock, s => s.From.Ascending()).ToList();

			if (!queueList.Any())
			{
				var queue = QueryContext.Entities.CalcQueue.New();
				queue.Oid_EmploymentId = employmentId;
				queue.From = period.Start;
				queue.To = period.End;
				// A new high-priority row is backdated 20 minutes so EnsureCalcQueue picks it
				// before normal rows.
				queue.ExpireAt = highPriority ? DateTime.Now.AddMinutes(-20) : DateTime.Now;
				queue.Save();
				Notify.ResourceCreated(Resource.CalcQueue, employmentId, period);
				return;
			}

			// merge period and last queue
			var min = queueList.Select(c => c.From.Value).Min();
			var max = queueList.Select(c => c.To.Value).Max();
			// The earliest expiry among merged rows is kept so merging never delays work already
			// queued.
			var expires = queueList.Select(c => c.ExpireAt).Min();

			// When the rows already span exactly the requested period nothing is saved, so the
			// entry's priority is not raised again.
			if (min == period.NullableStart && max == period.NullableEnd)
				return;

			// Widening to cover both: rows spanning 3–10 and a request 1–8 give min 1 and max 10.
			if (min > period.NullableStart)
				min = period.NullableStart.Value;

			if (max < period.NullableEnd)
				max = period.NullableEnd.Value;

			// The earliest row becomes the merged row with ExpireAt moved 20 minutes before the
			// earliest expiry, so each merging enqueue pulls it further forward; the other rows
			// are deleted. Save and delete failures are only logged.
			bool first = true;
			foreach (var queue in queueList)
			{
				if (first)
				{
					queue.From = min;
					queue.To = max;
					queue.ExpireAt = expires.AddMinutes(-20);
					try
					{
						queue.Save();
					}
					catch
					{
						log.Warn("EnqueueEmploymentRecalculationLowerPriority {0}  period {1} > {2}, failed to higher priority to to multiple request!", employmentId, min, max);
					}
					first = false;
				}
				else
				{
					try
					{
						queue.Delete();
					}
					catch
					{
						log.Warn("EnqueueEmploymentRecalculationLowerPriority {0}  period {1} > {2}, failed to delete queue!", employmentId, min, max);
					}
				}
			}
		}

		/// <summary>
		/// Queue-driven runs always use the Invalidation reason and mark invalid workpasses instead
		/// of failing.
		/// </summary>
		private static void RecalculateEmploymentLowerPriority(int employmentId, ViewPeriod period)
		{
			var calc = new WorkpassCalculator(employmentId, period, RecalculationReason.Invalidation, InvalidWorkpassPolicy.MarkAsInvalid);
			calc.Recalculate();
		}

		/// <summary>
		/// Except for attestation, an employment not at least partly valid in the period is only
		/// logged and skipped. MarkAsInvalid goes through the queue at high priority with the
		/// attest check on; other policies calculate now, and Fail turns any invalid days into a
		/// ResourceLockedException listing them in the UI culture's short date format.
		/// </summary>
		private static void RecalculateEmployment(int employmentId, ViewPeriod period, InvalidWorkpassPolicy policy, RecalculationReason reason)
		{
			if (reason != RecalculationReason.Attestation)
			{
				var employment = QueryContext.Entities.Employment.Load(o => o.Oid_EmploymentId == employmentId & o.PartiallyValidDuring(period)).FirstOrNull();
				if (employment == null)
				{
					// might not throw individual exception for recalculation request, but let them be quiet and just check the logs
					log.Warn("Employment {0} is not valid(emp quit?) in period {1} > {2}, no recalc done.", employmentId, period.Start.ToShortDateString(), period.End.ToShortDateString());
					return;
				}
			}

			if (policy == InvalidWorkpassPolicy.MarkAsInvalid)
			{
				EnqueueEmploymentRecalculation(employmentId, period, true, true);
			}
			else
			{
				WorkpassCalculator calc = new WorkpassCalculator(employmentId, period, reason, policy);
				calc.Recalculate();

				if (calc.HasInvalidDays)
				{
					StringBuilder toReportList = new StringBuilder();
					foreach (var day in calc.InvalidDays)
					{
						var tmp = day.Date;
						toReportList.AppendLine(tmp.ToString(
							CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern));
					}

					if (policy == InvalidWorkpassPolicy.Fail)
						throw new ResourceLockedException(Localization.GetText(Texts.ResourceMembershipHasAttestedWorkpass), Localization.GetText(Texts.ResourceMembershipAttestedWorkDayList_1, toReportList));
				}
			}
		}

		/// <summary>
		/// The contract-save overload skips the employment validity check and never enqueues; it
		/// always calculates at once and throws only under the Fail policy.
		/// </summary>
		private static void RecalculateEmployment(int employmentId, ViewPeriod period, InvalidWorkpassPolicy policy, RecalculationReason reason,
			bool isContractSaveRecalulation, int contractId)
		{
			WorkpassCalculator calc = new WorkpassCalculator(employmentId, period, reason, isContractSaveRecalulation, contractId, policy);
			calc.Recalculate();
			if (calc.HasInvalidDays)
			{
				StringBuilder toReportList = new StringBuilder();
				foreach (var day in calc.InvalidDays)
				{
					var tmp = day.Date;
					toReportList.Append(tmp.ToString(
						CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern));
					toReportList.AppendLine();
				}

				if (policy == InvalidWorkpassPolicy.Fail)
					throw new ResourceLockedException(
						Localization.GetText(Texts.ResourceMembershipHasAttestedWorkpass),
						Localization.GetText(Texts.ResourceMembershipAttestedWorkDayList_1, toReportList));
			}
		}

        #endregion Static Members

        #region Instance Members

        /// <summary>
        /// False when the list is null or empty, so callers need no null check.
        /// </summary>
        public bool HasInvalidDays { get { return _invalidDays != null && _invalidDays.Count > 0; } }
		public IEnumerable<DateTime> InvalidDays { get { return _invalidDays; } }

		/// <summary>
		/// A new transaction is opened and committed only when none is active; using accepts null,
		/// so an outer transaction is left to its owner. If RecalculateUnlocked throws, the opened
		/// transaction is disposed without Commit. Rejected registrations become an
		/// InvalidValueException with localized text, deadlocks are logged and rethrown unchanged,
		/// and other errors are logged with period and reason and rethrown.
		/// </summary>
		private void Recalculate()
		{
			try
			{
				_stats.Start();
				var newTransaction = !(QueryContext.Entities.Database.IsInTransaction);
				ViewPeriod changed = null;
				using (newTransaction ? QueryContext.Entities.Database.BeginTransaction() : null)
				{
					_stats.Record("In");
					changed = RecalculateUnlocked();
					_stats.Record("Out");
					if (newTransaction)
					{
						QueryContext.Entities.Database.Commit();
					}
				}
				_stats.Record("Last");
                // The logged range is the period actually recalculated, or the requested invalid
                // period when RecalculateUnlocked returned null.
                log.Info("Done for employment {0} period[{7:yyyy-MM-dd} - {8:yyyy-MM-dd}]. [ -{1} ={2} ~{3} ±{4} +{5} ] {6}", _employmentId,
					_removed, _equal, _touched, _updated, _added, _stats,
                    changed != null ? changed.NullableStart : _invalidPeriod.NullableStart,
                    changed != null ? changed.NullableEnd : _invalidPeriod.NullableEnd);

				if (_expiresAt == null)
				{
					log.Warn("ExpiresAt undetermined for employment {0}", _employmentId);
				}
			}
			catch (RejectedRegistrationException)
			{
				log.Info("Registration rejected.");
				throw new InvalidValueException(Localization.GetText(Texts.MissingRegistrationReason));
			}
			catch (DeadlockException)
			{
				log.Warn("Calculation has deadlocked.");
				throw;
			}
			catch (Exception)
			{
				log.Warn("Error while calculating employment {0} for period {1}-{2}. Calulaction reason was {3}.",
					_employmentId, _invalidPeriod.NullableStart, _invalidPeriod.NullableEnd, _reason);
				throw;
			}
		}

		/// <summary>
		/// Reduce and re-evaluate lookahead
		/// limit the forecast to x days into the future
		/// </summary>
		private ViewPeriod CheckAndReduceLookAhead(ViewPeriod invalidPeriod, ViewPeriod fullPeriod, DateTime now)
		{
			// Example with now at day 0 and a 30-day limit: an invalid period ending day 10 and a
			// full period ending day 60 give full start to day 30; an invalid period ending day 40
			// leaves the full period as it is. A null invalid period also allows the cut.
			if (ReferenceEquals(invalidPeriod, null)
				|| (invalidPeriod.EndSpecified && invalidPeriod.End < now + lookAheadLimit)) // recalc of time before forecast?
			{
				if (fullPeriod.EndSpecified && fullPeriod.End > now + lookAheadLimit) // query/contract wants forecast?
				{
					return new ViewPeriod(fullPeriod.NullableStart, now + lookAheadLimit);
				}
			}
			return fullPeriod;
		}

		/// <summary>
		/// True when the employment's planned interval period is invalid during the requested
		/// period; an empty result means the plan still holds and RecalculateUnlocked returns
		/// without work.
		/// </summary>
		private bool IsExpiredOrOutsidePeriod()
		{
			var found = QueryContext.Entities.EmploymentOID.LoadDirect(v => v.Id,
				o => o.Id == _employmentId & o.PlannedIntervalPeriodOrNullByOid_EmploymentId.IsInvalidDuring(_invalidPeriod), null, null, null, d => (int)d[0]).ToList();

			return found.Any(); // empty -> plan ok
		}

		private ViewPeriod RecalculateUnlocked()
		{
			// First lock Employment
			_employeeId = QueryContext.Entities.EmploymentOID.LoadByIdForUpdate(_employmentId).EmpId;
			_stats.Record("L");

			// Attestation runs skip the plan check and always recalculate.
			if (_reason != RecalculationReason.Attestation)
			{
				if (!IsExpiredOrOutsidePeriod())
					return null;
			}

			bool deleteAllWorkpasses;
			DateTime? schedPrev;
			// No full period, or one lacking a start or an end, ends the run with null and nothing
			// is saved.
			ViewPeriod period = GetFullCalculationPeriod(_invalidPeriod, out schedPrev, out deleteAllWorkpasses);
			if (period == null)
				return null;

			if (!(period.NullableStart != null && period.NullableEnd != null))
				return null;

			// Copy of the full period before the look-ahead cut; it is cleared when the cut left
			// the end unchanged, so non-null means the forecast was shortened and feeds
			// IsRemoveLookaHeadActive.
			var restoreEnd = new ViewPeriod(period.NullableStart, period.NullableEnd);

			// Reduce to time truly valid - respect viewpoints
			period = CheckAndReduceLookAhead(_invalidPeriod, period, DateTime.Now);
			if (period.End == restoreEnd.End)
				restoreEnd = null;

			DateTime invalidStart, invalidEnd;
			// The requested invalid bounds are used unless all workpasses are to be deleted or no
			// invalid period exists, in which case the whole full period is recalculated.
			if (_invalidPeriod != null && !deleteAllWorkpasses)
			{
				invalidStart = _invalidPeriod.NullableStart.Value;
				invalidEnd = _invalidPeriod.NullableEnd.Value;
			}
			else
			{
				invalidStart = period.NullableStart.Value;
				invalidEnd = period.NullableEnd.Value;
			}

			_resourceMembershipId = QueryContext.Entities.ResourceMembershipOID.LoadSingleOrDefault<int>(v => v.Id, o => o.Oid_EmploymentId == _employmentId & o.ResourceMembershipOrNullByOid_ResourceMembershipId.IsPrimary == true, null);

			// Adjust period to include at least 7 days or whole sick period before or after
			invalidStart = FindPrevPeriodSickAbsenseEvent(period.NullableStart.Value, invalidStart);
			// The end search receives the start already widened by the previous step.
			invalidEnd = FindNextPeriodSickAbsenseEvent(period.NullableEnd.Value, invalidStart, invalidEnd);

			// The start is snapped to a workpass start, with the full period's start as the limit.
			ViewPeriod estimatedRecalculatedViewPeriod =
				new ViewPeriod(SnapToWorkpassStart(period.NullableStart.Value, invalidStart, false), invalidEnd);

			// If contract boundries exists after the extended view
			// snap to that contract end as end of any new workpasses
			{
				// The block scopes border so it does not leak into the rest of the method.
				var border = GetBorder(estimatedRecalculatedViewPeriod.End);
				if (border != null)
				{
					estimatedRecalculatedViewPeriod.End = border.Value;
				}
			}

			// Do not begin into a registration triggered by attestation
			// as it will block us from ending above.
			estimatedRecalculatedViewPeriod.End = SnapToWorkpassEnd(period.NullableEnd.Value, estimatedRecalculatedViewPeriod.End, false);

			// Lowered to the smallest ResultExpiresAt of all period calculators.
			DateTime expiresAt = DateTime.MaxValue;
			LanvoTo.Contracts.AttendanceStatus status = null;
			// One second past the last saved workpass of the previous schedule. Later contracts or
			// schedules ending at or before it are skipped, and those starting on or before its
			// day start at that day: after a save up to 14:00:00 on day 5, a schedule from day 3
			// to day 8 restarts at day 5 00:00.
			DateTime? latestSaveAccumulator = null;

			List<EmploymentContract> contracts;
			// A contract-save run loads only the saved contract; otherwise all contracts for the
			// period pass through AddNullContracts.
			if (_isContractSaveRecalulation)
				contracts = new List<EmploymentContract>(QueryContext.ContractCache.GetContractForEmployment(_employmentId, _contractId, estimatedRecalculatedViewPeriod));
			else
				contracts = new List<EmploymentContract>(this.AddNullContracts(QueryContext.ContractCache.GetContractsForEmployment(_employmentId, estimatedRecalculatedViewPeriod), estimatedRecalculatedViewPeriod));

			foreach (var contract in contracts)
			{
				// e.g. two different requests for same employment and different
				// periods will contain the same contract with different schedules
				object contractSync;
				// A per-contract lock object is created under the dictionary lock, then held for
				// the whole contract, so runs sharing contractLock calculate the same contract one
				// at a time.
				lock (contractLock)
				{
					if (!contractLock.ContainsKey(contract.ContractId))
					{
						contractLock.Add(contract.ContractId, new Object());
					}
					contractSync = contractLock[contract.ContractId];
				}
				lock (contractSync)
				{
					ViewPeriod intersect = estimatedRecalculatedViewPeriod.Intersect(contract.From, contract.To);
					// Adjust intersected period to after any latest save
					if (latestSaveAccumulator != null)
					{
						if (contract.To <= latestSaveAccumulator.Value)
							continue;

						if (contract.From <= latestSaveAccumulator.Value.Date)
							intersect.Start = latestSaveAccumulator.Value.Date;
					}

					// Snap to workpass end.
					if (contract.To <= estimatedRecalculatedViewPeriod.End)
						intersect.End = SnapToWorkpassEndOfDay(
							contract.To,
							contract.Contract != null ? contract.Contract.GetRegistrationOptions().RangeBeforeInterval : TimeSpan.Zero);                    

					_stats.Record("B");
					// Open intersection ends become MinValue and MaxValue for the TimeEntry.
					TimeEntry fullPeriod = new TimeEntry(intersect.NullableStart ?? DateTime.MinValue, intersect.NullableEnd ?? DateTime.MaxValue);

					List<RegularSchedulePeriod> schedulePeriods =
						this.AddNullSchedulePeriods(fullPeriod,
							ContractScheduleProvider.GetRegularSchedules(_employmentId, fullPeriod));

					foreach (RegularSchedulePeriod schedule in schedulePeriods)
					{
						DateTime startDate = schedule.Period.D0;

						// Adjust schedule to after any latest save
						if (latestSaveAccumulator != null)
						{
							if (schedule.Period.D1 <= latestSaveAccumulator.Value)
								continue;

							if (schedule.Period.D0 <= latestSaveAccumulator.Value.Date)
								startDate = latestSaveAccumulator.Value.Date;
						}

						GetExtraAbsenceIntervals(_resourceMembershipId, startDate, contract);
						// Absence state is taken at the schedule's start date; when not sick,
						// continuous absence status is used in its place.
						AbsenceStatus sickStatus = GetSickStatus(_resourceMembershipId, startDate, contract);

						if (!sickStatus.IsSick)
							sickStatus = GetContinuousAbsenceStatus(sickStatus, _resourceMembershipId, startDate, contract);

						// A schedule ending inside the range is snapped to the end of its workpass
						// day, unless it ends exactly at the intersection end, which was already
						// snapped.
						DateTime endDate = schedule.Period.D1;
						if (endDate <= fullPeriod.D1)
							if (schedule.Period.D1 != intersect.End)
								endDate = SnapToWorkpassEndOfDay(endDate,
									contract.Contract != null ? contract.Contract.GetRegistrationOptions().RangeBeforeInterval : TimeSpan.Zero);

						// The scope period ends one second before endDate to make its end
						// inclusive; the look-ahead flag is set only for the schedule ending at
						// the shortened end.
						WorkpassCalculationScope scope =
							new WorkpassCalculationScope
							{
								// Note this period setting is not reflecting the actual scope of the calculation,
								// it is rather based on the contract and schedule periods and the invalid dates on
								// the WorkpassPeriodCalculator which might be within that period
								EmployeeId = this._employeeId,
								EmploymentId = this._employmentId,
								PrimaryResourceMembershipId = _resourceMembershipId,
								Period = new ViewPeriod(startDate, endDate.AddSeconds(-1)),
								ScheduleEndDate = schedule.Period.D1,
								IsRemoveLookaHeadActive = restoreEnd != null && period.End == schedule.Period.D1,
								AbsenceStatus = sickStatus,
								WorkTimeReductionStatus = GetWorkTimeReductionStatus(_resourceMembershipId, startDate, contract),
								Policy = this._policy
							};

						WorkpassPeriodCalculator calc = new WorkpassPeriodCalculator(contract.Contract, scope, dateSetProvider, _stats, Licence, contract.From);
						calc.Calculate();

						// Calculate passes for OnCall if it's a valid day
						// on call will cause recalculation of a week of
						// workpasses as resulting points can propagate

						if (Settings.UseOnCall)
						{
							calc.CalculateOnCall();
						}

						// expiresAt is changed to a lower number by the calculator
						// indicating when time is running out.
						if (calc.ResultExpiresAt < expiresAt)
							expiresAt = calc.ResultExpiresAt;

						// if expiration is tomorrow we should give more informed information (when the cache will become too old)
						var now = DateTime.Now;
						int dif = expiresAt.Day - now.Day;
						if (dif > 1)
						{
							dif -= 1;
							expiresAt = expiresAt.AddDays(-dif);
						}

						// status is the last one on tomorrow that is not empty
						// null values does not reset like finished
						if (calc.AttendanceStatus != null)
						{
							// choose last one in case we have more periods calculated
							if (schedule.Period.D0 < DateTime.Now)
								status = calc.AttendanceStatus;
						}

						// Totals across all contracts and schedules, used by the log line in
						// Recalculate.
						_added += calc.WorkpassesAdded;
						_equal += calc.WorkpassesEqual;
						_touched += calc.WorkpassesTouched;
						_updated += calc.WorkpassesUpdated;
						_removed += calc.WorkpassesRemoved;

						if (calc.HasInvalidDays)
							_invalidDays.AddRange(calc.InvalidDays);

						// The estimated period grows to cover every workpass actually written,
						// from EarliestWorkpass to LatestSave.
						latestSaveAccumulator = calc.LatestSave.AddSeconds(1);
						estimatedRecalculatedViewPeriod = estimatedRecalculatedViewPeriod.Union(calc.EarliestWorkpass, calc.LatestSave);
					}
				}
			}

			// The saved period also includes the full calculation period, while the value returned
			// to Recalculate is only the estimated period.
			ViewPeriod resultPeriod = estimatedRecalculatedViewPeriod.Union(period.Start,
				period.End);

			// This may also throw a deadlock error as it has a for update
			// so it should go with the transaction
			SaveExtendedPeriod(resultPeriod, expiresAt, status);

			return estimatedRecalculatedViewPeriod;
		}
        
        #endregion
    }
}
