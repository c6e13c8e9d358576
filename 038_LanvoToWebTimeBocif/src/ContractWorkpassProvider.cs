/*
 * Gathers the inputs of one workpass and the calculator's results for it, then writes them to the
 * database. The inputs are a planned schedule interval, registrations, manual transactions,
 * activity-progress time amounts or just a date. Each constructor sets From, To and WorkpassTime
 * from its seed and builds the attendance type ids; the Add methods grow the input lists. The
 * explicit IContractWorkpassProvider members let the calculation read intervals, registrations and
 * date sets and push back resulting intervals and transactions, which are also forwarded to the
 * balance provider. SaveOrUpdate either creates a new workpass entity with its links or only adds
 * results to CurrentWorkpass.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
	{
	/// <summary>
	/// Used when calculating workpass in middle tier via WorkScheduleServerController.
	/// </summary>
	public class ContractWorkpassProvider : MarshalByRefObject, IContractWorkpassProvider, IWorkPass
		{
		static Log log = LogHandler.CreateLogger("calc");
		/// <summary>
		/// Set only by the interval constructor. Its presence is what IsFromPlannedInterval tests,
		/// and IsFromRegistration is simply its absence, so transaction, activity and date
		/// workpasses also report IsFromRegistration.
		/// </summary>
		EffectiveScheduleInterval mainInterval;
		private bool isBorderInterval;
		private bool isManualTransactionWorkpass;
		private bool isActitivityProgressTimeAmount;
		private bool isEmptyWorkday;
		private List<EffectiveScheduleInterval> intervals;
		private List<EffectiveScheduleInterval> addedIntervals;
		private List<LanvoTo.Contracts.Registration> registrations;
		private List<LanvoTo.Contracts.AccountTransaction> manualTransactions;
		private List<LanvoTo.Contracts.ActivityProgress> activityProgressTimeAmounts;
		/// <summary>
		/// Type ids of presence time, stay and standard presence. AttendanceStart only looks at
		/// resulting intervals whose type id is in this list.
		/// </summary>
		private List<int> attendanceIntervalIds;
		private INamedDateSetProvider dateSetProvider;
		private IAccountBalanceProvider accountBalanceProvider;
		private string violationDescription;
		private LanvoTo.Entities.ViolationType violationType;
		private LanvoTo.Entities.ViolationLevel violationLevel;
		/// <summary>
		/// Calculation outputs, null until the first AddResultingInterval or AddAccountTransaction
		/// call.
		/// </summary>
		private List<ResultingInterval> resultingIntervals;
		private List<LanvoTo.Contracts.AccountTransaction> resultingTransactions;
		private int resourceMembershipId;
		/// <summary>
		/// These empty instances are returned instead of null. emptyManualTransactions is one List
		/// shared by every provider.
		/// </summary>
		private static LanvoTo.Contracts.AccountTransaction[] emptyTransactions = new LanvoTo.Contracts.AccountTransaction[0];
		private static LanvoTo.Contracts.Registration[] emptyRegistrations = new LanvoTo.Contracts.Registration[0];
		private static LanvoTo.Contracts.ActivityProgress[] emptyActivityProgressTimeAmount = new LanvoTo.Contracts.ActivityProgress[0];
		private static List<LanvoTo.Contracts.AccountTransaction> emptyManualTransactions = new List<LanvoTo.Contracts.AccountTransaction>();

		public List<LanvoTo.Contracts.AccountTransaction> ResultingTransactions
			{
			get { return resultingTransactions; }
			}

		/// <summary>
		/// Returns the live list when one exists, otherwise the shared static empty list.
		/// </summary>
		public List<LanvoTo.Contracts.AccountTransaction> ManualTransactions
			{
			get
				{
				if (manualTransactions != null)
					return manualTransactions;
				return emptyManualTransactions;
				}
			}

		public int ResourceMemberShipId
			{
			get { return resourceMembershipId; }
			}

		/// <summary>
		/// From and To bound the workpass, and Start and End are aliases for them. WorkpassTime is
		/// the account date used for balance lookups and saved as AccountDate.
		/// </summary>
		public System.DateTime From { get; private set; }
		public System.DateTime To { get; private set; }
		public System.DateTime WorkpassTime { get; private set; }
		public System.DateTime Start
			{
			get { return From; }
			set { From = value; }
			}

		public System.DateTime End
			{
			get { return To; }
			set { To = value; }
			}

		public WorkpassResult CurrentWorkpass { get; set; }

		/// <summary>
		/// Reads interval.ResourceMembershipId.Value, so the interval must carry a membership id or
		/// Nullable throws. The workpass covers the interval's own Start to End.
		/// </summary>
		public ContractWorkpassProvider(bool isBorderInterval, EffectiveScheduleInterval interval, List<EffectiveScheduleInterval> intervals, List<EffectiveScheduleInterval> addedIntervals, INamedDateSetProvider dateSetProvider, IAccountBalanceProvider accountBalanceProvider)
			{
			this.isBorderInterval = isBorderInterval;
			this.mainInterval = interval;
					
			this.resourceMembershipId = interval.ResourceMembershipId.Value;

			this.From = this.WorkpassTime = interval.Start;
			this.To = interval.End;


			this.intervals = intervals;
			this.addedIntervals = addedIntervals;
			this.dateSetProvider = dateSetProvider;
			this.accountBalanceProvider = accountBalanceProvider;

			ScheduleStandardIntervalTypeEnumHandler intervalTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
			attendanceIntervalIds = new List<int>(){
				intervalTypes.GetId(ScheduleStandardIntervalType.PRESENCETIME),
				intervalTypes.GetId(ScheduleStandardIntervalType.STAY),
				intervalTypes.GetId(ScheduleStandardIntervalType.STANDARDPRESENCE)
			};
			}

		/// <summary>
		/// From and To both start at the registration time. AddRegistration can only push To later,
		/// because mainInterval stays null here.
		/// </summary>
		public ContractWorkpassProvider(LanvoTo.Contracts.Registration registration, List<EffectiveScheduleInterval> intervals, List<EffectiveScheduleInterval> addedIntervals, INamedDateSetProvider dateSetProvider, IAccountBalanceProvider accountBalanceProvider, int resourceMembershipId)
			{
			this.From = this.WorkpassTime = registration.Time;
			this.To = registration.Time;

			AddRegistration(registration);

			this.intervals = intervals;
			this.addedIntervals = addedIntervals;
			this.dateSetProvider = dateSetProvider;
			this.accountBalanceProvider = accountBalanceProvider;
			this.resourceMembershipId = resourceMembershipId;

			ScheduleStandardIntervalTypeEnumHandler intervalTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
			attendanceIntervalIds = new List<int>(){
				intervalTypes.GetId(ScheduleStandardIntervalType.PRESENCETIME),
				intervalTypes.GetId(ScheduleStandardIntervalType.STAY),
				intervalTypes.GetId(ScheduleStandardIntervalType.STANDARDPRESENCE)
			};
			}

		/// <summary>
		/// Zero-length workpass at the transaction time. isManualTransactionWorkpass drives
		/// IsFromManualTransaction and the label used in ToString.
		/// </summary>
		public ContractWorkpassProvider(LanvoTo.Contracts.AccountTransaction transaction, List<EffectiveScheduleInterval> intervals, List<EffectiveScheduleInterval> addedIntervals, INamedDateSetProvider dateSetProvider, IAccountBalanceProvider accountBalanceProvider, int resourceMembershipId)
			{
			this.From = this.WorkpassTime = transaction.Time;
			this.To = transaction.Time;

			AddManualTransaction(transaction);

			this.intervals = intervals;
			this.addedIntervals = addedIntervals;
			this.dateSetProvider = dateSetProvider;
			this.accountBalanceProvider = accountBalanceProvider;
			this.resourceMembershipId = resourceMembershipId;
			this.isManualTransactionWorkpass = true;

			ScheduleStandardIntervalTypeEnumHandler intervalTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
			attendanceIntervalIds = new List<int>(){
				intervalTypes.GetId(ScheduleStandardIntervalType.PRESENCETIME),
				intervalTypes.GetId(ScheduleStandardIntervalType.STAY),
				intervalTypes.GetId(ScheduleStandardIntervalType.STANDARDPRESENCE)
			};
			}

		/// <summary>
		/// Usually an Activity Progress with only TimeAmount defined.
		/// </summary>
		public ContractWorkpassProvider(LanvoTo.Contracts.ActivityProgress activityProgressTimeAmount, List<EffectiveScheduleInterval> intervals, List<EffectiveScheduleInterval> addedIntervals, INamedDateSetProvider dateSetProvider, IAccountBalanceProvider accountBalanceProvider, int resourceMembershipId)
			{
			// Both From and To take the activity progress From, so the workpass has zero length.
			this.From = this.WorkpassTime = activityProgressTimeAmount.From;
			this.To = activityProgressTimeAmount.From;

			AddProjectActivityProgressTimeAmount(activityProgressTimeAmount);

			this.intervals = intervals;
			this.addedIntervals = addedIntervals;
			this.dateSetProvider = dateSetProvider;
			this.accountBalanceProvider = accountBalanceProvider;
			this.resourceMembershipId = resourceMembershipId;
			this.isActitivityProgressTimeAmount = true;

			ScheduleStandardIntervalTypeEnumHandler intervalTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
			attendanceIntervalIds = new List<int>(){
				intervalTypes.GetId(ScheduleStandardIntervalType.PRESENCETIME),
				intervalTypes.GetId(ScheduleStandardIntervalType.STAY),
				intervalTypes.GetId(ScheduleStandardIntervalType.STANDARDPRESENCE)
			};
			}

		/// <summary>
		/// any given date
		/// </summary>
		public ContractWorkpassProvider(System.DateTime accountDate, List<EffectiveScheduleInterval> intervals, List<EffectiveScheduleInterval> addedIntervals, INamedDateSetProvider dateSetProvider, IAccountBalanceProvider accountBalanceProvider, int resourceMembershipId)
			{
			// Seeded by a date alone, with no registration, transaction or interval added.
			this.From = this.WorkpassTime = accountDate;
			this.To = accountDate;

			this.intervals = intervals;
			this.addedIntervals = addedIntervals;
			this.dateSetProvider = dateSetProvider;
			this.accountBalanceProvider = accountBalanceProvider;
			this.resourceMembershipId = resourceMembershipId;

			ScheduleStandardIntervalTypeEnumHandler intervalTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
			attendanceIntervalIds = new List<int>(){
				intervalTypes.GetId(ScheduleStandardIntervalType.PRESENCETIME),
				intervalTypes.GetId(ScheduleStandardIntervalType.STAY),
				intervalTypes.GetId(ScheduleStandardIntervalType.STANDARDPRESENCE)
			};
			}


		/// <summary>
		/// WorkpassProvider used for day that could be empty.
		/// </summary>
		public ContractWorkpassProvider(DateTime workday, bool isEmptyWorkday, int resourceMembershipId, IAccountBalanceProvider accountBalanceProvider, INamedDateSetProvider dateSetProvider)
			{
			// intervals and addedIntervals are not set here and stay null. GetScheduleIntervals
			// therefore returns an empty array and EffectiveSchedule returns null.
			this.From = this.WorkpassTime = workday;
			this.To = workday;


			this.isEmptyWorkday = isEmptyWorkday;
			this.isManualTransactionWorkpass = false;
			this.isBorderInterval = false;
			this.isActitivityProgressTimeAmount = false;

			this.resourceMembershipId = resourceMembershipId;
			this.accountBalanceProvider = accountBalanceProvider;
			this.dateSetProvider = dateSetProvider;

			ScheduleStandardIntervalTypeEnumHandler intervalTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
			attendanceIntervalIds = new List<int>(){
				intervalTypes.GetId(ScheduleStandardIntervalType.PRESENCETIME),
				intervalTypes.GetId(ScheduleStandardIntervalType.STAY),
				intervalTypes.GetId(ScheduleStandardIntervalType.STANDARDPRESENCE)
			};
			}

		public bool IsEmptyWorkday
			{
			get
				{
				return isEmptyWorkday;
				}
			set
				{
				isEmptyWorkday = value;
				}
			}

		/// <summary>
		/// This is true only for workpasses built from a planned interval of the on-call schedule type (OnCallSchedule, the one the period calculator reads on-call entries under).
		/// </summary>
		public bool IsOnCall
			{
			get
				{
				var handler = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);
				return mainInterval != null && mainInterval.IntervalStandardTypeId == handler.GetId(ScheduleStandardIntervalType.OnCallSchedule);
				}
			}

		/// <summary>
		/// Delegates straight to the balance provider, which must be non-null here.
		/// </summary>
		public bool IsAttestedDay(DateTime date)
			{
			return accountBalanceProvider.IsAttestedDay(date);
			}

		public bool IsFromBorderInterval
			{
			get
				{
				return isBorderInterval;
				}
			}

		public bool IsFromManualTransaction
			{
			get
				{
				return isManualTransactionWorkpass;
				}
			}

		public bool IsFromPlannedInterval
			{
			get
				{
				return mainInterval != null;
				}
			}

		public bool IsFromRegistration
			{
			get
				{
				return mainInterval == null;
				}
			}

		public bool IsFromActivityProgress
			{
			get
				{
				return isActitivityProgressTimeAmount;
				}
			}

		/// <summary>
		/// Empty only when nothing extends past the account date (AccountTime equals RangeEnd) and
		/// there are no registrations. For example, an interval workpass 08:00-16:00 has RangeEnd
		/// 16:00, which is not equal to AccountTime 08:00, so it is not empty.
		/// </summary>
		public bool IsEmpty
			{
			get
				{
				if (AccountTime == RangeEnd && (registrations == null || registrations.Count == 0))
					{
					if (resultingTransactions != null && resultingTransactions.Count > 0)
						{
						// If all resulting transactions have a zero amount the day is still counted as an empty day
						if (resultingTransactions.All((at) => { if (at.TimeAmount.HasValue) return at.TimeAmount.Value.Equals(TimeSpan.Zero); return at.UnitAmount.Value == 0; }))
							return true;
						}
					// Reached with no resulting transactions, or with some of non-zero amount. In
					// the latter case the method falls through to false.
					if (resultingTransactions == null || resultingTransactions.Count == 0)
						return true;
					}
				return false;
				}
			}

		/// <summary>
		/// Planned and registration workpasses use the half-open range From to To. With From 08:00
		/// and To 16:00, a time of 08:00 matches but 16:00 does not.
		/// </summary>
		public bool IsIntersecting(DateTime activityProgressTime)
			{
			if (IsFromPlannedInterval || IsFromRegistration)
				{
				if ((From <= activityProgressTime && activityProgressTime < To)) return true;
				}
			else if (IsFromManualTransaction)
				{
				if (From == activityProgressTime) return true;
				}
			else if (IsFromActivityProgress && From == activityProgressTime)
				return true;

			return false;
			}

		/// <summary>
		/// Only planned workpasses get a distance: zero inside From to To, otherwise the gap to the
		/// nearer edge. With 08:00-16:00, a registration at 07:40 gives 20 minutes and one at 16:30
		/// gives 30 minutes.
		/// </summary>
		public TimeSpan? GetIntervalDistance(DateTime registrationTime)
			{
			if (IsFromPlannedInterval)
				{
				if (From <= registrationTime && To > registrationTime)
					return TimeSpan.Zero;
				if (registrationTime < From)
					return From - registrationTime;
				if (registrationTime >= To)
					return registrationTime - To;
				}
			return null;
			}

		/// <summary>
		/// Like the single-argument overload, but null outside the widened window. With 08:00-16:00
		/// and rangeBefore of one hour, 06:59 gives null and 07:10 gives 50 minutes.
		/// </summary>
		public TimeSpan? GetIntervalDistance(DateTime registrationTime, TimeSpan rangeBefore, TimeSpan rangeAfter)
			{
			if (IsFromPlannedInterval && From.Add(-rangeBefore) <= registrationTime && To.Add(rangeAfter) > registrationTime)
				{
				if (From <= registrationTime && To > registrationTime)
					return TimeSpan.Zero;
				if (registrationTime < From)
					return From - registrationTime;
				if (registrationTime >= To)
					return registrationTime - To;
				}
			return null;
			}

		/// <summary>
		/// Measured from From, not To. With From 08:00 and a range of 2 hours, 09:59 matches and
		/// 10:00 does not.
		/// </summary>
		public bool IsWithinRegistrationDistance(System.DateTime registrationTime, TimeSpan registrationRange)
			{
			if (IsFromRegistration)
				{
				if (registrationTime >= From && registrationTime < From.Add(registrationRange))
					{
					return true;
					}
				}

			return false;
			}

		/// <summary>
		/// Stores a copy, so SetRegistrationDirection changes the copy's AssumedDirection and not
		/// the caller's object. Deleted registrations are kept, and Save still links them and
		/// RangeEnd still counts their times.
		/// </summary>
		public void AddRegistration(LanvoTo.Contracts.Registration registration)
			{
			if (registrations == null)
				{
				registrations = new List<LanvoTo.Contracts.Registration>();
				}

			registrations.Add(new LanvoTo.Contracts.Registration {
				Time = registration.Time,
				WorkpassId = registration.WorkpassId,
				Direction = registration.Direction,
				AssumedDirection = registration.AssumedDirection,
				IsDeleted = registration.IsDeleted,
				ReasonId = registration.ReasonId,
				RegistrationId = registration.RegistrationId
			});

			// Only non-deleted registrations on registration workpasses extend To, and To never
			// moves earlier.
			if (!registration.IsDeleted)
				{
				if (IsFromRegistration)
					{
					if (registration.Time > To)
						To = registration.Time;
					}
				}
			}

		/// <summary>
		/// Stores the caller's object itself, unlike AddRegistration.
		/// </summary>
		public void AddManualTransaction(LanvoTo.Contracts.AccountTransaction transaction)
			{
			if (manualTransactions == null)
				manualTransactions = new List<LanvoTo.Contracts.AccountTransaction>();
			manualTransactions.Add(transaction);
			}

		public void AddProjectActivityProgressTimeAmount(LanvoTo.Contracts.ActivityProgress activityProgress)
			{
			if (activityProgressTimeAmounts == null)
				activityProgressTimeAmounts = new List<LanvoTo.Contracts.ActivityProgress>();
			activityProgressTimeAmounts.Add(activityProgress);
			}

		/// <summary>
		/// The overlap test is strict, so an interval that only touches the range, such as
		/// 06:00-08:00 against from 08:00, is left out. Base intervals come first, then added ones.
		/// </summary>
		EffectiveScheduleInterval[] IContractWorkpassProvider.GetScheduleIntervals(System.DateTime from, System.DateTime to)
			{
			var intervalList = new List<EffectiveScheduleInterval>();
			if (intervals != null)
				{
				intervalList.AddRange(intervals.Where(i => i.Start < to && i.End > from));
				intervalList.AddRange(addedIntervals.Where(i => i.Start < to && i.End > from));
				}
			return intervalList.ToArray();
			}

		/// <summary>
		/// Stamps this workpass's membership id onto the interval and appends it to the list given
		/// to the constructor, so the caller's list grows as well.
		/// </summary>
		public void AddScheduleInterval(EffectiveScheduleInterval scheduleInterval)
			{
			scheduleInterval.ResourceMembershipId = resourceMembershipId;
			addedIntervals.Add(scheduleInterval);
			}

		/// <summary>
		/// Returns a new array each call, but its elements are the stored copies themselves.
		/// </summary>
		LanvoTo.Contracts.Registration[] IContractWorkpassProvider.GetRegistrations()
			{
			return registrations == null ? emptyRegistrations : registrations.ToArray();
			}

		LanvoTo.Contracts.AccountTransaction[] IContractWorkpassProvider.GetManualTransactions()
			{
			return manualTransactions == null ? emptyTransactions : manualTransactions.ToArray();
			}

		public LanvoTo.Contracts.ActivityProgress[] GetActivityProgressTimeAmount()
			{
			return activityProgressTimeAmounts == null ? emptyActivityProgressTimeAmount : activityProgressTimeAmounts.ToArray();
			}

		PRITANEX.Shared.DateSet.DateSet IContractWorkpassProvider.GetDateSet(int dateSetId)
			{
			return dateSetProvider.GetDateSet(dateSetId);
			}

		/// <summary>
		/// A missing standard type is set to the UNKNOWN id on the caller's object. Save, Update
		/// and AttendanceStart can then read IntervalStandardTypeId.Value.
		/// </summary>
		void IContractWorkpassProvider.AddResultingInterval(ResultingInterval interval)
			{
			if (resultingIntervals == null)
				resultingIntervals = new List<ResultingInterval>();
			interval.IntervalStandardTypeId = interval.IntervalStandardTypeId ?? EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false).GetId(ScheduleStandardIntervalType.UNKNOWN);
			resultingIntervals.Add(interval);
			}

		/// <summary>
		/// The balance provider is updated only when one is present. Later GetBalance and
		/// GetAccumulatedAmount calls then include this transaction.
		/// </summary>
		void IContractWorkpassProvider.AddAccountTransaction(LanvoTo.Contracts.AccountTransaction transaction)
			{
			if (resultingTransactions == null)
				resultingTransactions = new List<LanvoTo.Contracts.AccountTransaction>();
			resultingTransactions.Add(transaction);

      if (!object.ReferenceEquals(accountBalanceProvider, null))
        accountBalanceProvider.AddTransaction(transaction);
			}

		/// <summary>
		/// The balance changes only when Remove finds the transaction, so removing one that was
		/// never added, or was already removed, leaves the balance alone.
		/// </summary>
		void IContractWorkpassProvider.RemoveAccountTransaction(LanvoTo.Contracts.AccountTransaction transaction)
			{
			// The balance provider is given the amount negated, so it no longer counts the transaction.
			if (resultingTransactions != null && resultingTransactions.Remove(transaction) && !object.ReferenceEquals(accountBalanceProvider, null))
				accountBalanceProvider.AddTransaction(new LanvoTo.Contracts.AccountTransactionWithOptIntervals(transaction).Multiply(-1));
			}

		/// <summary>
		/// Balance at WorkpassTime for the transaction's account. TimeAmount.Value means the
		/// balance must be time-based, or Nullable throws.
		/// </summary>
		public TimeSpan GetAccumulatedAmount(LanvoTo.Contracts.AccountTransaction transcation)
			{
			return accountBalanceProvider.GetBalance(resourceMembershipId, transcation.AccountId, WorkpassTime).TimeAmount.Value;
			}

		public TimeSpan GetAccumulatedAmount(int accountId)
			{
			return accountBalanceProvider.GetBalance(resourceMembershipId, accountId, WorkpassTime).TimeAmount.Value;
			}

		public LanvoTo.Contracts.AccountBalance GetBalance(int accountId)
			{
			return accountBalanceProvider.GetBalance(resourceMembershipId, accountId, WorkpassTime);
			}

		/// <summary>
		/// Precedence: OK overrides anything, IGNORE applies unless already Ok, and ERROR or
		/// WARNING apply only when the status is neither Ok nor Ignore. ERROR then OK ends as Ok,
		/// OK then ERROR stays Ok, and WARNING then ERROR ends as Error.
		/// </summary>
		public void SetStatus(LanvoTo.Contracts.WorkpassStatus status)
			{
			switch (status)
				{
				case LanvoTo.Contracts.WorkpassStatus.OK:
					this.status = LanvoTo.Entities.WorkpassStatus.Ok;
					break;

				case LanvoTo.Contracts.WorkpassStatus.IGNORE:
					if (this.status != LanvoTo.Entities.WorkpassStatus.Ok)
						this.status = LanvoTo.Entities.WorkpassStatus.Ignore;
					break;

				case LanvoTo.Contracts.WorkpassStatus.ERROR:
					if (this.status != LanvoTo.Entities.WorkpassStatus.Ok &&
						this.status != LanvoTo.Entities.WorkpassStatus.Ignore)
						this.status = LanvoTo.Entities.WorkpassStatus.Error;
					break;

				case LanvoTo.Contracts.WorkpassStatus.WARNING:
					if (this.status != LanvoTo.Entities.WorkpassStatus.Ok &&
						this.status != LanvoTo.Entities.WorkpassStatus.Ignore)
						this.status = LanvoTo.Entities.WorkpassStatus.Warning;
					break;

				// A day that has not ended (the contracts' Future) is stored as not completed, as 038 stores a future empty day.
				case LanvoTo.Contracts.WorkpassStatus.Future:
					this.status = LanvoTo.Entities.WorkpassStatus.NotCompleted;
					break;

				default:
					throw new ArgumentException(Localization.GetText(Texts.UnknownWorkpassStatus));
				}
			}

		/// <summary>
		/// Unlike status and level, the last call wins with no precedence.
		/// </summary>
		public void SetViolationType(LanvoTo.Contracts.ViolationType violationType)
			{
			switch (violationType)
				{
				case LanvoTo.Contracts.ViolationType.CONFLICT:
					this.violationType = LanvoTo.Entities.ViolationType.Conflict;
					break;

				case LanvoTo.Contracts.ViolationType.REGISTRATION_DIRECTION:
					this.violationType = LanvoTo.Entities.ViolationType.RegistrationDirection;
					break;

				case LanvoTo.Contracts.ViolationType.RULE_VIOLATION:
					this.violationType = LanvoTo.Entities.ViolationType.RuleViolation;
					break;

				default:
					throw new ArgumentException(Localization.GetText(Texts.UnknownViolationType));
				}
			}

		/// <summary>
		/// Keeps the highest level seen, by enum order. Fox_2 followed by Fox_1 leaves Fox_2. An
		/// unmapped level throws with the unknown-violation-type text.
		/// </summary>
		public void SetViolationLevel(LanvoTo.Contracts.ViolationLevel level)
			{
			LanvoTo.Entities.ViolationLevel entityLevel;
			switch (level)
				{
				case LanvoTo.Contracts.ViolationLevel.Fox_1:
					entityLevel = LanvoTo.Entities.ViolationLevel.Fox_1;
					break;
				case LanvoTo.Contracts.ViolationLevel.Fox_2:
					entityLevel = LanvoTo.Entities.ViolationLevel.Fox_2;
					break;
				case LanvoTo.Contracts.ViolationLevel.Fox_3:
					entityLevel = LanvoTo.Entities.ViolationLevel.Fox_3;
					break;
				default:
					throw new ArgumentException(Localization.GetText(Texts.UnknownViolationType));
				}
			if (entityLevel > violationLevel)
				violationLevel = entityLevel;
			}

		/// <summary>
		/// Expects registrations to have been added. Only the first registration with exactly this
		/// time is checked; if none matches, or its Direction is already defined, the call throws
		/// instead of changing anything.
		/// </summary>
		public void SetRegistrationDirection(System.DateTime registrationTime, LanvoTo.Contracts.RegistrationDirection direction)
			{
			var reg = registrations.Where(r => r.Time == registrationTime).FirstOrNull();
			if (reg != null && reg.Direction == RegistrationDirection.NOT_DEFINED)
				{
				reg.AssumedDirection = direction;
				}
			else
				throw new ArgumentException("Unknown registration time.");
			}

		public LanvoTo.Entities.WorkpassStatus Status
			{
			get { return status; }
			set { status = value; }
			}
		/// <summary>
		/// Starts as Unknown, which GetStatus reports as IGNORE through its default branch.
		/// </summary>
		LanvoTo.Entities.WorkpassStatus status = LanvoTo.Entities.WorkpassStatus.Unknown;

		/// <summary>
		/// The first text is stored as given. Later texts go on a new CRLF line after the existing
		/// lines are re-joined with empty ones dropped. "A" then "B" gives "A\r\nB", and
		/// "A\r\n\r\nB" plus "C" gives "A\r\nB\r\nC".
		/// </summary>
		public void SetViolationDescription(string text)
			{
			if (string.IsNullOrEmpty(violationDescription))
				violationDescription = text;
			else
				{
				string newDescription = string.Empty;
				foreach (var description in violationDescription.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
					{
					newDescription += string.Format("{0}{1}", string.IsNullOrEmpty(newDescription) ? "" : "\r\n", description);
					}
				newDescription += string.Format("{0}{1}", "\r\n", text);
				violationDescription = newDescription;
				}
			}

		public string ViolationDescription
			{
			get { return violationDescription; }
			private set { violationDescription = value; }
			}

		public LanvoTo.Entities.ViolationType ViolationType
			{
			get { return violationType; }
			set { violationType = value; }
			}

		public LanvoTo.Entities.ViolationLevel ViolationLevel
			{
			get { return violationLevel; }
			set { violationLevel = value; }
			}

		/// <summary>
		/// Setting this moves the date used for balances, RangeStart, RangeEnd, IsEmpty and the
		/// saved AccountDate.
		/// </summary>
		public DateTime AccountTime
			{
			get { return WorkpassTime; }
			set { WorkpassTime = value; }
			}

		public int ResourceMembershipId
			{
			get { return resourceMembershipId; }
			}

		/// <summary>
		/// Builds a new, unsaved entity from the current state; Save persists it.
		/// </summary>
		private LanvoTo.Entities.Workpass GetWorkpassEntity()
			{
			LanvoTo.Entities.Workpass workpass = QueryContext.Entities.Workpass.New();
			workpass.ResourceMembershipId = resourceMembershipId;
			workpass.AccountDate = WorkpassTime;
			workpass.RangeEnd = RangeEnd;
			workpass.Status = status;
			workpass.ErrorText = violationDescription;					
			workpass.ViolationType = violationType;
			workpass.ViolationLevel = violationLevel;
			workpass.IsInvalid = false; 
			// IsEmptyWorkday is checked first, so an empty workday is never stored as OnCall even
			// if built from an on-call interval.
			if (IsEmptyWorkday)
				workpass.Type = LanvoTo.Entities.WorkpassType.EmptyWorkday;
			else if (IsOnCall)
				workpass.Type = LanvoTo.Entities.WorkpassType.OnCall;
			else workpass.Type = LanvoTo.Entities.WorkpassType.Ordinary;


			return workpass;
			}

		/// <summary>
		/// Latest of WorkpassTime and all registration, manual transaction, resulting interval end
		/// and resulting transaction times, raised to at least End. With interval 08:00-16:00 and a
		/// resulting interval ending 17:00, the result is 17:00.
		/// </summary>
		public System.DateTime RangeEnd
			{
			get
				{
				var list = new DateTime[0];

				var max = new[] { WorkpassTime }
						.Append(registrations != null ? registrations.Select(r => r.Time) : list)
						.Append(manualTransactions != null ? manualTransactions.Select(m => m.Time) : list)
						.Append(resultingIntervals != null ? resultingIntervals.Select(r => r.End) : list)
						.Append(resultingTransactions != null ? resultingTransactions.Select(t => t.Time) : list)
						.Max();

				return max < End ? End : max;
				}
			}

		/// <summary>
		/// Earliest of the same sources, using resulting interval starts. From is not read
		/// directly, so moving AccountTime can move RangeStart.
		/// </summary>
		public System.DateTime RangeStart
			{
			get
				{
				var list = new DateTime[0];

				return new[] { WorkpassTime }
						.Append(registrations != null ? registrations.Select(r => r.Time) : list)
						.Append(manualTransactions != null ? manualTransactions.Select(m => m.Time) : list)
						.Append(resultingIntervals != null ? resultingIntervals.Select(r => r.Start) : list)
						.Append(resultingTransactions != null ? resultingTransactions.Select(t => t.Time) : list)
						.Min();
				}
			}

		/// <summary>
		/// Earliest start among attendance-type resulting intervals, otherwise WorkpassTime.
		/// Reading IntervalStandardTypeId.Value relies on AddResultingInterval having filled it.
		/// </summary>
		public System.DateTime AttendanceStart
			{
			get
				{
				var list = new DateTime[0];

				if (resultingIntervals != null && resultingIntervals.Any((o) => attendanceIntervalIds.Contains(o.IntervalStandardTypeId.Value)))
					return resultingIntervals.Where((o) => attendanceIntervalIds.Contains(o.IntervalStandardTypeId.Value)).Select((t) => t.Start).Min();

				return new[] { WorkpassTime }.Append(list).Min();
				}
			}

		/// <summary>
		/// Saves WorkpassEntity, Registrations and ManualTransaction entities
		/// </summary>
		public void SaveOrUpdate()
			{
			// A set CurrentWorkpass means the workpass row already exists, so only results are
			// added to it.
			if (CurrentWorkpass != null)
				Update();
			else
				Save();
			}

		/// <summary>
		/// Inserts resulting intervals and transactions under the existing id. Entity fields,
		/// registration links and manual transaction links are not written here.
		/// </summary>
		private void Update()
			{
			if (resultingIntervals != null)
				resultingIntervals.ForEach(i =>
					Resource.ResultingInterval.CreateResultingInterval(CurrentWorkpass.Id.Value, i.Start, i.End, i.Length, i.IntervalSubTypeId, i.IntervalStandardTypeId.Value));
			if (resultingTransactions != null)
				resultingTransactions.ForEach(t =>
					CreateAccountTransaction(CurrentWorkpass.Id.Value, resourceMembershipId, t));
			}

		/// <summary>
		/// The entity is saved first so its Id exists for every link written after it.
		/// Registrations get that id and a resolved direction, and manual transactions are moved to
		/// it by TransactionId. Returns the new id.
		/// </summary>
		public int Save()
			{
			var workpassEntity = GetWorkpassEntity();

			workpassEntity.Save();

			if (registrations != null)
				registrations.ForEach(r =>
					Resource.Registration.UpdateRegistrationWorkpassAndDirection(r.RegistrationId,
						GetDirection(r.Direction, r.AssumedDirection), workpassEntity.Id.Value));

			if (manualTransactions != null)
				manualTransactions.ForEach(m =>
					{
					QueryContext.Entities.AccountTransaction.Update(
							o => o.Id == m.TransactionId.Value,
							s => s.WorkPassId.Assign(workpassEntity.Id.Value));
					});

			if (resultingIntervals != null)
				resultingIntervals.ForEach(i =>
					Resource.ResultingInterval.CreateResultingInterval(workpassEntity.Id.Value, i.Start, i.End, i.Length, i.IntervalSubTypeId, i.IntervalStandardTypeId.Value));

			if (resultingTransactions != null)
				resultingTransactions.ForEach(t =>
					CreateAccountTransaction(workpassEntity.Id.Value, resourceMembershipId, t));

			return workpassEntity.Id.Value;
			}

		/// <summary>
		/// Three cases. Project transactions store their own activity, times and manual flag.
		/// Time-based transactions with at least one opt interval store their time and manual flag
		/// only when an activity is set, otherwise WorkpassTime and false. The rest are stored at
		/// WorkpassTime as not manual.
		/// </summary>
		private void CreateAccountTransaction(int workPassId, int resoureMembershipId, LanvoTo.Contracts.AccountTransaction accountTransation)
			{
			int? activityId;
			if (accountTransation is ProjectAccountTransaction)
				{
				Resource.AccountTransaction.CreateAccountTransaction(
					resourceMembershipId,
					workPassId,
					(accountTransation as ProjectAccountTransaction).ActivityId,
					accountTransation.AccountId,
					accountTransation.Time,
					(accountTransation as ProjectAccountTransaction).EndTime,
					accountTransation.UnitAmount ?? (int)(accountTransation.TimeAmount ?? TimeSpan.Zero).TotalSeconds,
					accountTransation.IsManual);
				}
			else if (accountTransation is AccountTransactionWithOptIntervals
				&& (accountTransation as AccountTransactionWithOptIntervals).OptIntervals.Any())
				{
				// Amounts are whole seconds. 1:30 with no UnitAmount becomes 5400, and the int
				// cast drops fractions, so 1.9 seconds becomes 1.
				if (!accountTransation.IsUnitAmount)
					{
					activityId = (accountTransation as AccountTransactionWithOptIntervals).ActivityId;
					Resource.AccountTransaction.CreateAccountTransaction(
						resourceMembershipId,
						workPassId,
						activityId,
						accountTransation.AccountId,
						activityId.HasValue ? accountTransation.Time : WorkpassTime,
						(int)(accountTransation.TimeAmount ?? TimeSpan.Zero).TotalSeconds,
						activityId.HasValue ? accountTransation.IsManual : false);
					}
				else if (accountTransation.IsUnitAmount && (accountTransation as AccountTransactionWithOptIntervals).OptIntervals.Any())
					{
					throw new NotImplementedException("Unable to save unit account transaction with intervals.");
					}
				}
			else
				{
				// An AccountTransactionWithOptIntervals with no opt intervals also ends up here.
				if (accountTransation != null)
					{
					Resource.AccountTransaction.CreateAccountTransaction(
						resourceMembershipId,
						workPassId,
						(accountTransation is ProjectAccountTransaction) ? (accountTransation as ProjectAccountTransaction).ActivityId : (int?)null,
						accountTransation.AccountId,
						(accountTransation is ProjectAccountTransaction) ? accountTransation.Time : WorkpassTime,
						accountTransation.UnitAmount ?? (int)(accountTransation.TimeAmount ?? TimeSpan.Zero).TotalSeconds, false);
					}
				else
					{
					throw new ArgumentException("Unknown AccountTransaction");
					}
				}
			}

		/// <summary>
		/// NOT_DEFINED resolves through the assumed direction: assumed IN gives AssumedIn, assumed
		/// OUT gives AssumedOut, anything else gives Unknown. A defined IN gives ManualIn, and any
		/// other defined direction gives ManualOut.
		/// </summary>
		private LanvoTo.Entities.RegistrationDirection GetDirection(RegistrationDirection direction, RegistrationDirection assumedDirection)
			{
			if (direction == RegistrationDirection.NOT_DEFINED)
				{
				if (assumedDirection == RegistrationDirection.IN)
					return LanvoTo.Entities.RegistrationDirection.AssumedIn;

				else if (assumedDirection == RegistrationDirection.OUT)
					return LanvoTo.Entities.RegistrationDirection.AssumedOut;

				else return LanvoTo.Entities.RegistrationDirection.Unknown;
				}
			else if (direction == RegistrationDirection.IN)
				return LanvoTo.Entities.RegistrationDirection.ManualIn;
			return LanvoTo.Entities.RegistrationDirection.ManualOut;
			}

		/// <summary>
		/// Only the five lists are merged; bounds, status, violations and schedule intervals are
		/// kept from this provider. Merged transactions are not sent to the balance provider again.
		/// </summary>
		public void MergeWith(ContractWorkpassProvider other)
			{
			MergeList<LanvoTo.Contracts.Registration>(ref registrations, other.registrations);
			MergeList<LanvoTo.Contracts.AccountTransaction>(ref manualTransactions, other.manualTransactions);
			MergeList<ResultingInterval>(ref resultingIntervals, other.resultingIntervals);
			MergeList<LanvoTo.Contracts.AccountTransaction>(ref resultingTransactions, other.resultingTransactions);
			MergeList<LanvoTo.Contracts.ActivityProgress>(ref activityProgressTimeAmounts, other.activityProgressTimeAmounts);
			}

		/// <summary>
		/// Hands out the live lists, which may be null, rather than copies.
		/// </summary>
		public WorkpassResult GetResult()
			{
			return new WorkpassResult
			{
				Workpass = WorkpassKeyComparer.GetKeyFromProvider(this),
				Registrations =  registrations,
				ManualTransactions =  manualTransactions,
				ResultingIntervals = resultingIntervals,
				ResultingTransactions =   resultingTransactions,
				ActivityProgress = activityProgressTimeAmounts
				};
			}

		/// <summary>
		/// The sum of these should be counted as attendance during this workpass.
		/// </summary>
		public IEnumerable<ResultingInterval> ResultingIntervals()
			{
			return resultingIntervals ?? (IEnumerable<ResultingInterval>)new ResultingInterval[0];
			}

		/// <summary>
		/// The combined planned/extended intervals used for the day. 
		/// </summary>
		/// <returns>List of EffectiveScheduleIntervals</returns>
		public IEnumerable<EffectiveScheduleInterval> EffectiveSchedule()
			{
			// Returns the constructor's intervals list without those added through
			// AddScheduleInterval.
			return intervals;
			}

		/// <summary>
		/// When list is null it takes other's List object itself, so both providers then share one
		/// list.
		/// </summary>
		private static void MergeList<T>(ref List<T> list, List<T> other)
			{
			if (other == null)
				return; // No merge needed

			if (list == null)
				{ // Only assign other
				list = other;
				return;
				}
			// Else merge
			list.AddRange(other);
			}

		/// <summary>
		/// The first matching check wins, so a manual-transaction workpass is labelled as such even
		/// though IsFromRegistration is also true for it.
		/// </summary>
		private string Origion
			{
			get
				{
				if (IsFromActivityProgress)
					return "Activityprogress wp";
				if (IsFromManualTransaction)
					return "Manualtransaction wp";
				if (IsFromBorderInterval)
					return "BorderInterval wp";
				if (IsFromPlannedInterval)
					return "Plannedinterval wp";
				if (IsFromRegistration)
					return "Registration wp";

				return "Unknown wp";
				}
			}

		public override string ToString()
			{
			// RangeStart and RangeEnd include results, while Start and End are the workpass's own
			// bounds.
			return string.Format("{0}: {1} - {2} (S:{3} E:{4} WT:{5})", Origion, RangeStart, RangeEnd, Start, End, WorkpassTime);
			}



		/// <summary>
		/// Reverses SetStatus, so Future stored as NotCompleted reads back as Future. NotCalculated
		/// maps to UNKNWON, and Unknown or any unlisted value falls to IGNORE.
		/// </summary>
		public LanvoTo.Contracts.WorkpassStatus GetStatus()
			{
			switch (status)
				{
				case LanvoTo.Entities.WorkpassStatus.NotCalculated:
					return LanvoTo.Contracts.WorkpassStatus.UNKNWON;

				case LanvoTo.Entities.WorkpassStatus.Ok:
					return LanvoTo.Contracts.WorkpassStatus.OK;

				case LanvoTo.Entities.WorkpassStatus.Ignore:
					return LanvoTo.Contracts.WorkpassStatus.IGNORE;

				case LanvoTo.Entities.WorkpassStatus.Error:
					return LanvoTo.Contracts.WorkpassStatus.ERROR;

				case LanvoTo.Entities.WorkpassStatus.Warning:
					return LanvoTo.Contracts.WorkpassStatus.WARNING;

				case LanvoTo.Entities.WorkpassStatus.NotCompleted:
					return LanvoTo.Contracts.WorkpassStatus.Future;

				default:
					return LanvoTo.Contracts.WorkpassStatus.IGNORE;
				}
			}
		}
	}
