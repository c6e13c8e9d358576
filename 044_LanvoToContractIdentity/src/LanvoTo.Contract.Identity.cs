/*
 * Turns planned schedule intervals into an effective schedule, turns each workday's registrations
 * and schedule into resulting intervals and account transactions, adds generated sick workpasses,
 * and moves account time to workpasses of other cost centres. Configuration is deserialized once
 * in the constructor and read by every calculation. Rules are fetched from the base class by
 * IntervalGroup and run in a fixed order, each receiving the list returned by the one before.
 * CalculateWorkpass sends each workday to one of three calculators, which share the lazily built
 * sub-type to standard-type map and the per-employment last-calculated date. CostCentreCalculation
 * works on already calculated workpasses and may save or delete cost centre registrations.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Contracts;

namespace LanvoTo.Contract.Identity
{
    /// <summary>
    /// Construction never stops on unreadable configuration here: it falls back to
    /// IdentityContractConfiguration.Default and logs which case happened.
    /// </summary>
    public class IdentityContract : LanvoTo.Contract.Base.ContractBase, IContract
    {
        #region private members
        /// <summary>
        /// Added to DateTime.Now in CalculateWorkpass to form the look-ahead window: an upcoming
        /// workpass must end before now plus these four days to set expiresAt, and the same sum is
        /// the fallback expiry when it is earlier than the calculation end.
        /// </summary>
        private TimeSpan _extraDaysToCalculateExpiresAt = TimeSpan.FromDays(4);
        /// <summary>
        /// Fallback expiry offset used by CalculateWorkpass when no workpass is found and now plus
        /// four days is not before the requested end; for example, now at 10:00 gives an expiry of
        /// 22:00.
        /// </summary>
        private TimeSpan _extraHoursWhenNextAttendanceNotFound = TimeSpan.FromHours(12);

        /// <summary>
        /// Set in the constructor, from the deserialized contract config or, on any failure, from
        /// the default; the option methods, the tolerance snapping and GetProjectAccounts all read
        /// it.
        /// </summary>
        private IdentityContractConfiguration _configuration;
        /// <summary>
        /// Employment id mapped to the account date of the last workday whose AttendanceFlexTime
        /// rules ran; CalculateWorkpass removes the entry before and after its loop, so a value
        /// only lives for one call.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, DateTime> _previousCalculatedDate = new Dictionary<int, DateTime>();
        /// <summary>
        /// Sub-type id mapped to standard type id, null until InitializeInterval2Standard fills it
        /// from the base class; every method that indexes it calls that method first, since
        /// indexing a null dictionary would throw.
        /// </summary>
        private System.Collections.Generic.IDictionary<int, int?> _intervalSubType2StandardIntervalType;
        #endregion

        #region private members
        /// <summary>
        /// Keyed by the remapped account id and filled only by ReMapReferences, where the first
        /// configured entry for an account wins. CostCentreCalculation moves transactions only on
        /// these accounts.
        /// </summary>
        private Dictionary<int, DifferentCostCenterAccount> _accountsWithdifferentCostCenter = new Dictionary<int, DifferentCostCenterAccount>();
        /// <summary>
        /// Replaced in the constructor by the result of CurrentAccountDomainsWithConceptLevel, so
        /// the empty initial dictionary only exists until construction finishes.
        /// </summary>
        private Dictionary<int, LanvoTo.WebTime.Bocif.AccountDomain> _accountDomains = new Dictionary<int, LanvoTo.WebTime.Bocif.AccountDomain>();
        #endregion

        #region Life cycle
        /// <summary>
        /// Shared by all instances; used in the constructor to report which configuration fallback
        /// was taken.
        /// </summary>
        static PRITANEX.Logger.Log _log = PRITANEX.Logger.LogHandler.CreateLogger("IdentityContract");
        public IdentityContract(ContractConfig config, List<IRule> rules, PRITANEX.Localization.LocalizedTextCache textCache)
            : base(config, rules, textCache)
        {
			// ReMapReferences runs inside this try, so an exception from it also lands in the
			// handlers below and replaces the whole configuration with the default, while entries
			// it already added to _accountsWithdifferentCostCenter stay.
			try
			{
				// config.Config is the serialized configuration held by the base class; the
				// deserialized object is then rewritten in place by ReMapReferences.
				_configuration = DeSerialize<IdentityContractConfiguration>(this.config.Config);
				ReMapReferences();
			}
			catch(ArgumentNullException ane)
			{
				// An ArgumentNullException is logged at info level as the no-configuration case;
				// any other failure is logged as a warning. Both end with the same default
				// configuration, on which ReMapReferences is not run.
				_log.Info("Using default parameters for IdentityContract.", ane.Message);
				_configuration = IdentityContractConfiguration.Default;
			}
			catch(Exception exception)
			{
				_log.Warn("Using default parameters for IdentityContract. Not possible to Deserialize configuration.", exception.Message);
				_configuration = IdentityContractConfiguration.Default;
			}

            // Runs after the configuration step whatever its outcome, overwriting the field
            // initializer's empty dictionary.
            _accountDomains = LanvoTo.WebTime.Bocif.CurrentAccountDomainsWithConceptLevelHelper.CurrentAccountDomainsWithConceptLevel();
        }

        /// <summary>
        /// Returns the account ids of the configured account list as left by ReMapReferences;
        /// entries whose accountId is null are left out, and a missing list gives an empty array
        /// rather than null.
        /// </summary>
        public int[] GetProjectAccounts()
        {
            if (_configuration.accountList == null)
            {
                return new int[] { };
            }
            else
            {
                return _configuration.accountList.Where(p => p.accountId.HasValue).Select(p => p.accountId.Value).ToList().ToArray();
            }
        }

        /// <summary>
        /// Returns the keys of _accountsWithdifferentCostCenter, the accounts CostCentreCalculation
        /// may move; empty when ReMapReferences added nothing.
        /// </summary>
        public int[] GetCostCentreAccounts()
        {
            return _accountsWithdifferentCostCenter.Select(p => p.Key).ToList().ToArray();
        }
        #endregion

        /// <summary>
        /// Resolves account and costcenter reference
        /// </summary>
        private void ReMapReferences()
        {
            // Builds the lookup from config.References; both loops below rewrite accountId in
            // place with GetMapFk on the AccountMap, so afterwards the configuration holds
            // whatever GetMapFk returned for each id.
            var referenceMap = LanvoTo.Items.Rubberband.ReferenceMapCollection.Create(config.References);
            if (!ReferenceEquals(_configuration.differentCostCenterAccounts, null))
            {
                foreach (var differentCostCenterAccount in _configuration.differentCostCenterAccounts)
                {
                    differentCostCenterAccount.accountId = referenceMap.GetMapFk(LanvoTo.Items.Rubberband.ReferenceMapCollection.AccountMap, differentCostCenterAccount.accountId);

                    // Only entries that still have an id after mapping are indexed; a duplicate id
                    // keeps the first entry and ignores later ones without any message.
                    if (differentCostCenterAccount.accountId.HasValue)
                    {
                        if (!_accountsWithdifferentCostCenter.ContainsKey(differentCostCenterAccount.accountId.Value))
                        {
                            _accountsWithdifferentCostCenter.Add(differentCostCenterAccount.accountId.Value, differentCostCenterAccount);
                        }
                    }
                }
            }

            if (!ReferenceEquals(_configuration.accountList, null))
            {
                foreach (var accountProject in _configuration.accountList)
                {
                    // Project accounts are only rewritten here, not indexed; GetProjectAccounts
                    // reads them later.
                    accountProject.accountId = referenceMap.GetMapFk(LanvoTo.Items.Rubberband.ReferenceMapCollection.AccountMap, accountProject.accountId);
                }
            }
        }

        /// <summary>
        /// Builds the effective schedule for from..to: planned intervals are sorted into buckets by
        /// the rules' interval types, the workday-defining ones become workdays, the rules
        /// transform the running list in a fixed order, and the result is tagged with standard
        /// types and sorted by start.
        /// </summary>
        public override EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider scheduleProvider, DateTime from, DateTime to)
        {
            // effectiveIntervals is to be calculated within this method
            var effectiveIntervals = new List<EffectiveScheduleInterval>();
            // Passes a NamedDateSetHelper over the current schedule provider to the
            // DateSetHelperSingleton on every call, before any interval is fetched or any rule is
            // evaluated.
            PRITANEX.Shared.DateSet.DateSetHelperSingleton.Create(new LanvoTo.Contract.Base.NamedDateSetHelper(scheduleProvider));

            // Fetch all standard-interval types
            var standardIntervalTypes = GetIntervalTypes(IntervalGroup.PlannedAttendance);

            // Avoid making calulations if no standard-intervals exist
            if (ReferenceEquals(standardIntervalTypes, null)) return effectiveIntervals.ToArray();
            // With no planned-attendance types there is nothing to classify, so an empty array is
            // returned before the schedule provider is queried.
            if (standardIntervalTypes.Count == 0) return effectiveIntervals.ToArray();


            // The options widen the fetch by ExtendFrom and ExtendTo, both fixed at 20 hours in
            // GetWorkDayOptions, so intervals up to 20 hours outside from..to are fetched too.
            var options = GetWorkDayOptions();

            var plannedIntervals = scheduleProvider.GetPlannedIntervals(from, options.ExtendFrom, to, options.ExtendTo);

            // Only the end is extended here; from stays as given so the AccountDate filter below
            // still drops workdays that begin before the requested start. Example: to at 00:00
            // becomes 20:00 the same day.
            to = to.Add(options.ExtendTo);

            // Four buckets: workday-defining intervals, intervals in none of the rule groups
            // (passed through unchanged to the result), attendance-group intervals handed to the
            // attendance rule, and on-call intervals handed to the on-call rule.
            var intervalsForPlannedIntervals = new List<IWorkPass>(plannedIntervals.Count);
            var intervalsForPayrollCalC = new List<EffectiveScheduleInterval>();
            var intervalsForBreakInterval = new List<EffectiveScheduleInterval>();
            var itervalsForMissingIntervals = new List<EffectiveScheduleInterval>();

            // Rules that will be executed in this method, gives effective intervals
            var planningIntervalRule = base.GetRule(IntervalGroup.PlannedAttendance).FirstOrNull(); // Planned intervals

            // Get all parameters that defines the "workday" with intervals
            var intervalsForGroup = new Dictionary<int, int>();
            // Reused for each rule's types in turn; intervalsForGroup collects the sub-types of
            // both the planned-attendance and the break rule, so an interval of either kind
            // defines a workday.
            ScheduleIntervalType[] scheduleIntervalTypes;
            if (!ReferenceEquals(planningIntervalRule, null))
            {
                scheduleIntervalTypes = planningIntervalRule.GetIntervalsForGroup(IntervalGroup.PlannedAttendance);
                foreach (var stype in scheduleIntervalTypes)
                {
                    if (!intervalsForGroup.ContainsKey(stype.IntervalSubTypeId))
                        intervalsForGroup.Add(stype.IntervalSubTypeId, stype.IntervalSubTypeId);
                }
            }

            // More than one break rule is a configuration error that stops the whole calculation
            // with a localized message; the other groups simply take their first rule.
            if (base.GetRule(IntervalGroup.BreakInterval).Count() > 1)
            {
                throw new LanvoTo.Contracts.RuleConfigurationException(this.localizedTextCache.GetText("RunTimeText_OnlyOneBreakRuleIsSupported"));
            }
            var breakIntervalRule = base.GetRule(IntervalGroup.BreakInterval).FirstOrNull();
            if (!ReferenceEquals(breakIntervalRule, null))
            {
                scheduleIntervalTypes = breakIntervalRule.GetIntervalsForGroup(IntervalGroup.BreakInterval);
                foreach (var stype in scheduleIntervalTypes)
                {
                    if (!intervalsForGroup.ContainsKey(stype.IntervalSubTypeId))
                        intervalsForGroup.Add(stype.IntervalSubTypeId, stype.IntervalSubTypeId);
                }
            }

            // The first Attendance rule; its sub-types are kept out of the payroll bucket, and its
            // intervals go to its own GetEffectiveSchedule overload instead of the workday
            // collection.
            var absenceInterval = base.GetRule(IntervalGroup.Attendance).FirstOrNull();
            var absIntervalsForGroup = new Dictionary<int, int>();
            if (!ReferenceEquals(absenceInterval, null))
            {
                scheduleIntervalTypes = absenceInterval.GetIntervalsForGroup(IntervalGroup.Attendance);
                foreach (var stype in scheduleIntervalTypes)
                {
                    if (!absIntervalsForGroup.ContainsKey(stype.IntervalSubTypeId))
                        absIntervalsForGroup.Add(stype.IntervalSubTypeId, stype.IntervalSubTypeId);
                }
            }

            // Sub-types of the first OnCallIntervals rule; intervals of these types are collected
            // for the rule of the same group applied later as ruleLockOfTime.
            var missingIntervalRule = base.GetRule(IntervalGroup.OnCallIntervals).FirstOrNull();
            var missingIontervalsForGroup = new Dictionary<int, int>();
            if (!ReferenceEquals(missingIntervalRule, null))
            {
                scheduleIntervalTypes = missingIntervalRule.GetIntervalsForGroup(IntervalGroup.OnCallIntervals);
                foreach (var stype in scheduleIntervalTypes)
                {
                    if (!missingIontervalsForGroup.ContainsKey(stype.IntervalSubTypeId))
                        missingIontervalsForGroup.Add(stype.IntervalSubTypeId, stype.IntervalSubTypeId);
                }
            }

            foreach (var plannedInterval in plannedIntervals)
            {
                // An interval whose standard type is in the planned-attendance map gets its
                // sub-type replaced before classification, so the group checks below and the
                // second loop see the mapped sub-type.
                if (plannedInterval.IntervalStandardTypeId != null)
                {
                    if (standardIntervalTypes.ContainsKey(plannedInterval.IntervalStandardTypeId.Value))
                    {
                        plannedInterval.IntervalSubTypeId = standardIntervalTypes[plannedInterval.IntervalStandardTypeId.Value];
                    }
                }

                // The else-if order sets precedence: a sub-type of the planned or break groups is
                // never treated as on-call, an on-call sub-type never reaches payroll, and
                // anything in none of the three groups goes to payroll untouched.
                if (intervalsForGroup.ContainsKey(plannedInterval.IntervalSubTypeId))
                {
                    intervalsForPlannedIntervals.Add(plannedInterval);      // Intervals that defines the "workday"
                }
                else if (missingIontervalsForGroup.ContainsKey(plannedInterval.IntervalSubTypeId))
                {
                    itervalsForMissingIntervals.Add(plannedInterval);
                }
                else if (!absIntervalsForGroup.ContainsKey(plannedInterval.IntervalSubTypeId))
                {
                    intervalsForPayrollCalC.Add(plannedInterval);           // Intervals that should be handled for PayrollCalculations
                }
            }

            // A separate pass, so attendance-group intervals are collected even when their
            // sub-type also belongs to the planned or break groups and was therefore put in the
            // workday bucket above.
            foreach (var plannedInterval in plannedIntervals)
            {
                if (absIntervalsForGroup.ContainsKey(plannedInterval.IntervalSubTypeId))
                {
                    intervalsForBreakInterval.Add(plannedInterval);
                }
            }

            // Built from the workday-defining intervals only, with a fresh WorkDayOptions and the
            // extended end; workdays whose AccountDate is before from are skipped, which drops
            // those formed only from the 20-hour lead-in.
            var workDayCollection = new LanvoTo.Contract.Base.CreateWorkDayCollection(GetWorkDayOptions(), intervalsForPlannedIntervals, from, to);
            foreach (var workday in workDayCollection.WorkDayList())
            {
                if (workday.AccountDate.CompareTo(from) >= 0)
                {
                    foreach (var intv in workday.List<EffectiveScheduleInterval>())
                    {
                        effectiveIntervals.Add(intv);
                    }
                }
            }

            // Fixed order: planned-attendance, break, attendance, employment schedule,
            // missing-interval, then on-call. Each call receives the list produced by the previous
            // one, so reordering changes the result. Only the attendance and on-call rules get
            // their own pre-sorted interval lists instead of the workday collection.
            if (!ReferenceEquals(planningIntervalRule, null))
            {
                effectiveIntervals = planningIntervalRule.GetEffectiveSchedule(workDayCollection, effectiveIntervals, from, to);
            }
            if (!ReferenceEquals(breakIntervalRule, null))
            {
                effectiveIntervals = breakIntervalRule.GetEffectiveSchedule(workDayCollection, effectiveIntervals, from, to);
            }
            if (!ReferenceEquals(absenceInterval, null))
            {
                // ToList passes a new list object, so the rule cannot add to or remove from
                // intervalsForBreakInterval itself.
                effectiveIntervals = absenceInterval.GetEffectiveSchedule(
                    intervalsForBreakInterval.ToList(),
                    effectiveIntervals,
                    from, to);
            }
            var timeTableRuleGetEffectiveSchedule = base.GetRule(IntervalGroup.EmploymentSchedule).FirstOrNull();

            if (!ReferenceEquals(timeTableRuleGetEffectiveSchedule, null))
            {
                effectiveIntervals = timeTableRuleGetEffectiveSchedule.GetEffectiveSchedule(workDayCollection, effectiveIntervals, from, to);
            }

            // more effective intervals depending on other rules
            var extraAndMissingRuleGetEffectiveSchedule = base.GetRule(IntervalGroup.MissingInterval).FirstOrNull();
            if (!ReferenceEquals(extraAndMissingRuleGetEffectiveSchedule, null))
            {
                effectiveIntervals = extraAndMissingRuleGetEffectiveSchedule.GetEffectiveSchedule(workDayCollection, effectiveIntervals, from, to);
            }

            var ruleLockOfTime = base.GetRule(IntervalGroup.OnCallIntervals).FirstOrNull();
            if (!ReferenceEquals(ruleLockOfTime, null))
            {
                effectiveIntervals = ruleLockOfTime.GetEffectiveSchedule(itervalsForMissingIntervals, effectiveIntervals, from, to);
            }

            // Every remaining rule of the contract runs once, after the specialised ones; the
            // reference checks skip the rules already applied above so none of them runs twice.
            foreach (var rule in rules)
            {
                if (ReferenceEquals(rule, planningIntervalRule))
                    continue;
                if (ReferenceEquals(rule, breakIntervalRule))
                    continue;
                if (ReferenceEquals(rule, absenceInterval))
                    continue;
                if (ReferenceEquals(rule, timeTableRuleGetEffectiveSchedule))
                    continue;
                if (ReferenceEquals(rule, extraAndMissingRuleGetEffectiveSchedule))
                {
                    continue;
                }
                if (ReferenceEquals(rule, ruleLockOfTime))
                {
                    continue;
                }

                effectiveIntervals = rule.GetEffectiveSchedule(
                    workDayCollection,
                    effectiveIntervals,
                    from, to);
            }

            // Payroll-only intervals are appended after all rules, so no rule sees or changes
            // them, though they still get the standard-type tagging below.
            foreach (var plannedInterval in intervalsForPayrollCalC)
            {
                effectiveIntervals.Add(plannedInterval);
            }

            // Each interval with a known sub-type gets its mapped standard type; for an unknown
            // sub-type an existing standard type is cleared unless it is the EmptyWorkDay type.
            // Example: a sub-type missing from the map that carries the Manual standard type ends
            // with a null standard type.
            InitializeInterval2Standard();
            foreach (var interval in effectiveIntervals)
            {
                if (_intervalSubType2StandardIntervalType.ContainsKey(interval.IntervalSubTypeId))
                {
                    interval.IntervalStandardTypeId = _intervalSubType2StandardIntervalType[interval.IntervalSubTypeId];
                }
                else
                {
                    if (interval.IntervalStandardTypeId != null)
                    {
                        if (interval.IntervalStandardTypeId != GetScheduleStandardIntervalTypeId(WebTime.Bocif.ScheduleStandardIntervalType.EmptyWorkDay))
                        {
                            interval.IntervalStandardTypeId = null;
                        }
                    }
                }
            }

            // Sort returned array
            effectiveIntervals.Sort(delegate(EffectiveScheduleInterval a, EffectiveScheduleInterval b) { return a.Start.CompareTo(b.Start); });
            // Sorted by start only; List.Sort is not stable, so intervals with equal starts have
            // no guaranteed relative order.
            return effectiveIntervals.ToArray();
        }

        /// <summary>
        /// Fills the sub-type map from the base class on first use and never refreshes it for the
        /// life of this instance; it must run before any method indexes
        /// _intervalSubType2StandardIntervalType.
        /// </summary>
        private void InitializeInterval2Standard()
        {
            if (ReferenceEquals(_intervalSubType2StandardIntervalType, null))
            {
                _intervalSubType2StandardIntervalType = base.GetIntervalStandardTypes();
            }
        }

        /// <summary>
        /// Each duration is parsed with XmlConvert.ToTimeSpan, so the configuration stores them as
        /// xs:duration text such as PT15M; a malformed value throws FormatException on this call
        /// rather than at construction.
        /// </summary>
        public override RegistrationOptions GetRegistrationOptions()
        {
            return new RegistrationOptions()
            {
                MinimumTimeBetweenRegistrations = System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationOptions.MinimumTimeBetweenRegistrations),
                RangeBeforeInterval = System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationOptions.RangeBeforeInterval),
                RangeAfterInterval = System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationOptions.RangeAfterInterval),
                RangeAfterRegistration = System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationOptions.RangeAfterRegistration),
                ActivateCalcFromFirstWP = _configuration.RegistrationOptions.ActivateCalcFromFirstWP
            };
        }

        /// <summary>
        /// Only the four limits come from the configuration; ExtendFrom and ExtendTo are fixed at
        /// 20 hours. A new object is built and all strings are parsed again on every call.
        /// </summary>
        public override WorkDayOptions GetWorkDayOptions()
        {
            return new WorkDayOptions()
            {
                MaxFreePeriodDuringWorkDay = System.Xml.XmlConvert.ToTimeSpan(_configuration.WorkDayOptions.MaxFreePeriodDuringWorkDay),
                MaxWorkDayLength = System.Xml.XmlConvert.ToTimeSpan(_configuration.WorkDayOptions.MaxWorkDayLength),
                MinDailyRestingPeriod = System.Xml.XmlConvert.ToTimeSpan(_configuration.WorkDayOptions.MinDailyRestingPeriod),
                MinWeeklyRestPeriod = System.Xml.XmlConvert.ToTimeSpan(_configuration.WorkDayOptions.MinWeeklyRestPeriod),
                ExtendFrom = TimeSpan.FromHours(20),
                ExtendTo = TimeSpan.FromHours(20)
            };
        }

        /// <summary>
        /// Calculate the Salary Period for a given transaction.
        /// </summary>
        public AccountPeriod GetAccountPeriodForTransaction(int accountId, DateTime transactionTime)
        {
            // With a salary period, the period is found by enumerating it over the zero-length
            // span at transactionTime and taking the first entry, whose D0 and D1 become Start and
            // End.
            if (config.SalaryPeriod != null)
            {
                var timeEntry = config.SalaryPeriod.Enumerate(new PRITANEX.Shared.DateSet.TimeCollection(transactionTime, transactionTime), false, true).List[0];
                return new AccountPeriod()
                {
                    Start = timeEntry.D0,
                    End = timeEntry.D1
                };
            }
            else
            {
                // Without a salary period the calendar month is used, End being the first day of
                // the next month. Example: a transaction on 15 December of year Y gives Start 1
                // December Y and End 1 January Y+1 through the Month == 12 branches. accountId is
                // not read in either case.
                return new AccountPeriod()
                {
                    Start = new DateTime(transactionTime.Year, transactionTime.Month, 1),
                    End = new DateTime((transactionTime.Month == 12) ? transactionTime.Year + 1 : transactionTime.Year,
                        (transactionTime.Month == 12) ? 1 : transactionTime.Month + 1, 1),
                };
            }
        }

        #region Calculation
        /// <summary>
        /// Delegates to the base workday builder with this contract's WorkDayOptions; createEmpty
        /// and forceEmptyLastDay are passed through unchanged.
        /// </summary>
        public IWorkDayCollection CreateWorkDayCollection(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, bool createEmpty, bool forceEmptyLastDay)
        {
            var ret = new LanvoTo.Contract.Base.CreateWorkDayCollection(GetWorkDayOptions(), contractWorkpassCollection, providerCreator, from, to, createEmpty, forceEmptyLastDay);
            return ret;
        }

        /// <summary>
        /// Calculates every workday of the collection, then sets expiresAt to the next time the
        /// result may change. attendanceStatus is passed by ref only to the full calculator, where
        /// the presence-status rule may update it.
        /// </summary>
        public void CalculateWorkpass(
            List<object> helpers,
            IContractWorkpasProviderCollection contractWorkpassCollection,
            IWorkDayCollection workDayCollection,
            DateTime from, DateTime to,
            out DateTime? expiresAt,
            ref AttendanceStatus attendanceStatus,
            int employmentId)
        {
            // Clearing the entry first means the first workday calculated for this employment in
            // this call always runs its AttendanceFlexTime rules, whatever date an earlier call
            // left behind.
            if (_previousCalculatedDate.ContainsKey(employmentId))
            {
                _previousCalculatedDate.Remove(employmentId);
            }

            // AccountTime is stamped on every workpass of every day before any day is calculated,
            // because all three calculators read workpass.AccountTime for transactions and rules.
            foreach (var workDay in workDayCollection.WorkDayList())
            {
                foreach (var contractWorkpass in workDay.List<IContractWorkpassProvider>())
                {
                    contractWorkpass.AccountTime = workDay.AccountDate;
                }
            }

            foreach (var workDay in workDayCollection.WorkDayList())
            {
                // Forced calculation takes precedence over every other test. A day that is empty
                // or has only manual transactions goes to the empty calculator unless it holds a
                // border-interval workpass; such a day falls through to the full calculator.
                if (workDay.HasForcedCalculation)
                {
                    CalculateOnCallWorkDay(helpers, workDay, employmentId);
                    continue;
                }

                if (workDay.IsEmpty || workDay.HasOnlyManualTransactions)
                {
                    if (!workDay.HasBorderIntervalWorkPass)
                    {
                        CalculateEmptyWorkDay(helpers, workDay, employmentId);
                        continue;
                    }
                }

                CalculateWorkDay(helpers, workDay, ref attendanceStatus, employmentId);
            }
            // Removed again so the per-employment date does not carry into the next call.
            _previousCalculatedDate.Remove(employmentId);

            // Set expire time on our result, see if we have next workpass
            expiresAt = null;
            // now is read once after calculation, and shortExpiry bounds the look-ahead to four
            // days.
            DateTime now = DateTime.Now;
            DateTime shortExpiry = now + _extraDaysToCalculateExpiresAt;

            var workpasses = contractWorkpassCollection.Items.OfType<IContractWorkpassProvider>().ToList();
            // Candidates are workpasses running at now, or starting at or after now and ending
            // inside the four-day window without being empty workdays; they are taken in start
            // order and the first one decides.
            foreach (var workpass in workpasses
                .Where(wp => (wp.Start <= now && now < wp.End)
                    || (now <= wp.Start && wp.End < shortExpiry && !wp.IsEmptyWorkday))
                .Select(wp => wp)
                .OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList())
            {
                // A running workpass gives its End, an upcoming one its Start. Example: now 10:00
                // with a workpass 08:00–16:00 gives 16:00; with nothing running and the next
                // workpass starting tomorrow at 07:00, the result is tomorrow 07:00.
                if (workpass.Start <= now && now < workpass.End)
                {
                    expiresAt = workpass.End;
                    break;
                }

                if (now < workpass.Start)
                {
                    expiresAt = workpass.Start;
                    break;
                }
            }

            // Without a candidate, the four-day point is used when it is before the calculation
            // end, otherwise now plus 12 hours.
            if (!expiresAt.HasValue)
            {
                if (shortExpiry < to)
                {
                    expiresAt = shortExpiry;
                }
                else
                {
                    expiresAt = now.Add(_extraHoursWhenNextAttendanceNotFound);
                }
            }
        }

        /// <summary>
        /// Full calculation of one workday: registrations are copied and snapped by tolerance, the
        /// day span is derived, registration and attendance rules produce resulting intervals,
        /// payroll rules run only once the day can be settled, and the intervals become account
        /// transactions that pass several rule groups before being added to the first workpass.
        /// </summary>
        private void CalculateWorkDay(List<object> helpers, IWorkDay workDay, ref AttendanceStatus attendanceStatus, int employmentId)
        {
            // Without helpers nothing is calculated and no status is set on the workday.
            if (helpers == null || !helpers.Any())
                return;

            // Each helper is the first object of its type in the list, or null when none is
            // present.
            var sickStatus = (LanvoTo.Rule.Helpers.AbsenceStatus)helpers.Where(o => !(o as LanvoTo.Rule.Helpers.AbsenceStatus == null)).FirstOrNull();
            LanvoTo.Rule.Helpers.WorkTimeReductionStatus workTimeReductionStatus = (LanvoTo.Rule.Helpers.WorkTimeReductionStatus)helpers.Where(o => !(o as LanvoTo.Rule.Helpers.WorkTimeReductionStatus == null)).FirstOrNull();
            var sickQueries = (LanvoTo.Rule.Absence.Sick.IAbsenceQueries)helpers.Where(o => !(o as LanvoTo.Rule.Absence.Sick.IAbsenceQueries == null)).FirstOrNull();

            DateTime now = DateTime.Now;

            // The first workpass carries all results and transactions of the day; a workday
            // without one is treated as unsupported. The day's end is the latest End over all its
            // workpasses.
            var workpass = workDay.GetFirstOrNull<IContractWorkpassProvider>();
            if (workpass == null)
                throw new NotSupportedException();

            DateTime workpassEnd = workDay.List<IContractWorkpassProvider>().Select(w => w.End).Max();
            // Registrations are copied into new Registration objects, so the tolerance snapping
            // and the pre-processing rules below change the copies' times, not the objects
            // returned by GetRegistrations.
            List<Registration> tempRegistrations = GetRegistrations(workDay).Select(r => new Registration()
            {
                Direction = r.Direction,
                IsDeleted = r.IsDeleted,
                ReasonId = r.ReasonId,
                RegistrationId = r.RegistrationId,
                Time = r.Time,
                WorkpassId = r.WorkpassId
            }).ToList();

            if (_configuration.RegistrationToleranceInterval.IsActive)
            {
                // Snapping uses the Manual-type effective intervals whose start falls on the
                // account date's day of year; the first is the planned start and the last, or the
                // same one when there is only one, the planned end.
                var actualWorkingIntervals = workpass.EffectiveSchedule()
                    .Where(o => o.Start.DayOfYear == workDay.AccountDate.DayOfYear && o.IntervalStandardTypeId == GetScheduleStandardIntervalTypeId(WebTime.Bocif.ScheduleStandardIntervalType.Manual)).ToList();

                if (tempRegistrations.Any() && actualWorkingIntervals.Any())
                {
                    var sollStart = actualWorkingIntervals[0];
                    var sollEnd = actualWorkingIntervals.Count > 1
                                            ? actualWorkingIntervals[actualWorkingIntervals.Count - 1]
                                            : sollStart;
                    // Each registration is checked against the start and then the end, with the
                    // minus tolerance applying before a boundary and the plus tolerance after.
                    // Example: start 08:00 and T0.minus PT5M turn a stamp at 07:57 into 08:00,
                    // while 07:50 stays. The end checks use the time left by the start checks.
                    foreach (var tempRegistration in tempRegistrations)
                    {
                        if (tempRegistration.Time < sollStart.Start)
                        {
                            var diff = sollStart.Start - tempRegistration.Time;
                            if (diff <= System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationToleranceInterval.T0.minus))
                                tempRegistration.Time = sollStart.Start;
                        }
                        if (tempRegistration.Time > sollStart.Start)
                        {
                            var diff = tempRegistration.Time - sollStart.Start;
                            if (diff <= System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationToleranceInterval.T0.plus))
                                tempRegistration.Time = sollStart.Start;
                        }

                        // Same for the end with T1. Example: end 16:00 and T1.plus PT10M turn a
                        // 16:08 stamp into 16:00.
                        if (tempRegistration.Time < sollEnd.End)
                        {
                            var diff = sollEnd.End - tempRegistration.Time;
                            if (diff <= System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationToleranceInterval.T1.minus))
                                tempRegistration.Time = sollEnd.End;
                        }

                        if (tempRegistration.Time > sollEnd.End)
                        {
                            var diff = tempRegistration.Time - sollEnd.End;
                            if (diff <= System.Xml.XmlConvert.ToTimeSpan(_configuration.RegistrationToleranceInterval.T1.plus))
                                tempRegistration.Time = sollEnd.End;
                        }
                    }
                }
            }

            DateTime? workDayStart = null;
            DateTime? workDayEnd = null;
            Registration registrationFirst = null;
            Registration registrationLast = null;

            // First and last registration are taken by list position, not by time; the last is
            // only set with two or more registrations, so a single stamp can widen the start but
            // never the end.
            if (tempRegistrations.Count > 0)
            {
                registrationFirst = tempRegistrations.FirstOrNull();
            }

            if (tempRegistrations.Count > 1)
            {
                registrationLast = tempRegistrations[tempRegistrations.Count - 1];
            }

            if (registrationFirst != null)
                workDayStart = registrationFirst.Time;
            // The day spans from the earlier of the first stamp and the workpass start to the
            // later of the last stamp and the latest workpass end. Example: workpass 08:00–17:00
            // with stamps 07:40 and 16:30 gives 07:40–17:00.
            if (!workDayStart.HasValue || workDayStart.Value > workpass.Start)
                workDayStart = workpass.Start;

            if (registrationLast != null)
                workDayEnd = registrationLast.Time;
            if (!workDayEnd.HasValue || workDayEnd.Value < workpassEnd)
                workDayEnd = workpassEnd;

            var workDayPeriod = new PRITANEX.Shared.DateSet.TimeCollection(workDayStart.Value, workDayEnd.Value);

            List<EffectiveScheduleInterval> effectiveScheduleIntervals = new List<EffectiveScheduleInterval>();
            int? resourceMembershipId = null;
            // Schedule intervals are taken over the widened span; the first non-null
            // ResourceMembershipId found becomes the membership of every transaction created for
            // this day.
            foreach (var intv in workpass.GetScheduleIntervals(workDayStart.Value, workDayEnd.Value))
            {
                if (resourceMembershipId == null)
                {
                    if (intv.ResourceMembershipId != null)
                        resourceMembershipId = intv.ResourceMembershipId;
                }

                effectiveScheduleIntervals.Add(intv);
            }

            // Receives the workday, not the copied list, and runs before any rule sees the stamps.
            SetRegistrationDirection(workDay);

            var resultingIntervals = new List<ResultingInterval>();
            InitializeInterval2Standard();

            try
            {
                // Stamps near now without a reason code are rejected (101) before anything else sees them.
                var forceReasonCodeRule = base.GetRule(IntervalGroup.Registration).FirstOrNull();
                // The first Registration-group rule pre-processes the copied stamps on every call;
                // the rounding rule below only runs once now is past the day's end.
                if (forceReasonCodeRule != null)
                    forceReasonCodeRule.PreProcessRegistrations(tempRegistrations, effectiveScheduleIntervals, workDayPeriod);

                var registrationRoundingRule = base.GetRule(IntervalGroup.RegistrationRounding).FirstOrNull();
                if (registrationRoundingRule != null && now > workDayEnd)
                {
                    registrationRoundingRule.PreProcessRegistrations(tempRegistrations, effectiveScheduleIntervals, workDayPeriod);
                }

                var breakRule = base.GetRule(IntervalGroup.BreakInterval).FirstOrNull();
                // The break rule runs when the day has ended or stamps exist; it pre-processes the
                // stamps and produces the first resulting intervals. A RuleConfigurationException
                // from any of these three rules marks the day as an error and ends its
                // calculation.
                if (breakRule != null && (now > workDayEnd || tempRegistrations.Count > 0))
                {
                    breakRule.PreProcessRegistrations(tempRegistrations, effectiveScheduleIntervals, workDayPeriod);
                    resultingIntervals = breakRule.Evaluate(workDay, resultingIntervals, tempRegistrations, effectiveScheduleIntervals, workDayPeriod);
                }
            }
            catch (RuleConfigurationException exception)
            {
                workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Error, exception.Message);
                return;
            }

            // Default Rule, get intervals that should be calculated
            var attendanceRule = base.GetRule(IntervalGroup.PlannedAttendance).FirstOrNull();
            // Without a PlannedAttendance rule the day gets an error status with a fixed text and
            // nothing is stored.
            if (attendanceRule == null)
            {
                workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Error, "Avtalet kräver en närvaroregel.");
                return;
            }
            // Receives the break rule's intervals, or an empty list, and returns the list every
            // later step builds on.
            resultingIntervals = attendanceRule.Evaluate(resultingIntervals, tempRegistrations, effectiveScheduleIntervals, null);

            // When IsValid rejects the stamps, the error is only set while now is outside the day
            // span; the Future status below can be set on the same day after it.
            if (!IsValid(tempRegistrations) && (now < workDayStart || workDayEnd < now))
            {
                workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Error, "Minst en stämpling saknas.");
            }

            if (now < workDayEnd)
            {
                workDay.SetStatus(WorkpassStatus.Future, ViolationLevel.Undefined, "Framtiden");
            }

            var presenceStatusRule = base.GetRule(IntervalGroup.PresenceStatus).FirstOrNull();
            if (!ReferenceEquals(presenceStatusRule, null))
            {
                // May update attendanceStatus through ref; it runs whether or not the stamps are
                // valid.
                presenceStatusRule.PreProcessRegistrations(tempRegistrations, effectiveScheduleIntervals, workDayPeriod, now, ref attendanceStatus);
            }

            // Settling needs valid stamps and either a finished day, or stamps with now before the
            // day starts. Example: day 08:00–17:00 and now 12:00 make this false, so no absence,
            // payroll or validation rules run, yet the intervals found so far are still stored
            // below.
            if (IsValid(tempRegistrations)
                && (now > workDayEnd || (tempRegistrations.Count > 0 && (now < workDayStart || workDayEnd < now))))
            {
                try
                {
                    // Absence first, then extra attendance, both appending to resultingIntervals
                    // in place so payroll, fixed overtime, work-time reduction and validation see
                    // their additions. A RuleConfigurationException here marks the day as an error
                    // but does not return, so intervals and transactions are still stored.
                    HandleAbsence(sickStatus, sickQueries, workDay, workDayPeriod, effectiveScheduleIntervals, tempRegistrations, resultingIntervals);
                    HandleExtraAttendance(workDayPeriod, effectiveScheduleIntervals, tempRegistrations, resultingIntervals);

                    foreach (var rule in base.GetRuleOrdered(IntervalGroup.Payroll))
                    {
                        if (rule != null)
                            resultingIntervals = rule.Evaluate(resultingIntervals, tempRegistrations, effectiveScheduleIntervals, null);
                    }

                    foreach (var rule in base.GetRuleOrdered(IntervalGroup.FixedOverTime))
                    {
                        resultingIntervals = rule.Evaluate(resultingIntervals, tempRegistrations, effectiveScheduleIntervals, workDayPeriod);
                    }

                    var workTimeReductionRule = base.GetRule(IntervalGroup.WorkTimeReductionCalculation).FirstOrNull();
                    if (workTimeReductionRule != null)
                    {
                        // The work-time reduction helper is passed as a plain object and is null
                        // when no such helper was supplied.
                        resultingIntervals = workTimeReductionRule.Evaluate((object)workTimeReductionStatus, resultingIntervals, tempRegistrations, effectiveScheduleIntervals, workDayPeriod);
                    }

                    var validationRule = base.GetRule(IntervalGroup.Validation).FirstOrNull();
                    if (validationRule != null)
                    {
                        validationRule.Validate(workDay, resultingIntervals);
                    }
                }
                catch (RuleConfigurationException exception)
                {
                    workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Error, exception.Message);
                }
            }

            try
            {
                // Every resulting interval needs a mapped standard type; the first one without
                // gives an error status and ends the day, after the intervals before it were
                // already added to the workpass and before any transaction is built.
                foreach (var interval in resultingIntervals)
                {
                    if (!_intervalSubType2StandardIntervalType.ContainsKey(interval.IntervalSubTypeId))
                    {
                        throw new LanvoTo.Contracts.RuleConfigurationException(this.localizedTextCache.GetText("RunTimeText_AssignmentOfAccountToScheduleIntervalMissing"));
                    }
                    interval.IntervalStandardTypeId = _intervalSubType2StandardIntervalType[interval.IntervalSubTypeId];
                    workpass.AddResultingInterval(interval);
                }
            }
            catch (RuleConfigurationException exception)
            {
                workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Error, exception.Message);
                return;
            }

            // Intervals are summed per account: a key in the account config adds operand 1 to one
            // time transaction per mapped account, and a key in the extra config adds a count of 1
            // at the interval start to a unit transaction. Example: two intervals whose keys map
            // to account 300 give a single time transaction holding both operands.
            var ruleNumberConfigAccounts = base.GetRuleIntervalConfig();
            var ruleNumberConfigExtras = base.GetRuleIntervalConfigExtra();
            IDictionary<int, AccountTransactionWithOptIntervals> resultingTransactions = new Dictionary<int, AccountTransactionWithOptIntervals>();
            foreach (var key in resultingIntervals)
            {
                if (ruleNumberConfigAccounts.ContainsKey(key.Key))
                {
                    AccountTransactionWithOptIntervals ait;
                    if (resultingTransactions.TryGetValue(ruleNumberConfigAccounts[key.Key].AccountId, out ait))
                    {
                        ait.Add(key.GetOperand(1));
                    }
                    else
                    {
                        ait = AccountTransactionWithOptIntervals.CreateTimeAccount(ruleNumberConfigAccounts[key.Key].AccountId, resourceMembershipId, workpass.AccountTime);
                        ait.Add(key.GetOperand(1));
                        resultingTransactions.Add(ruleNumberConfigAccounts[key.Key].AccountId, ait);
                    }
                }

                if (ruleNumberConfigExtras.ContainsKey(key.Key))
                {
                    AccountTransactionWithOptIntervals ait;
                    if (!resultingTransactions.TryGetValue(ruleNumberConfigExtras[key.Key].AccountId, out ait))
                    {
                        ait = AccountTransactionWithOptIntervals.CreateUnitAccount(ruleNumberConfigExtras[key.Key].AccountId, resourceMembershipId, workpass.AccountTime);
                        resultingTransactions.Add(ruleNumberConfigExtras[key.Key].AccountId, ait);
                    }
                    ait.IncrementIfUnitAmount(key.Start, 1);
                }
            }
            // AttendanceFlexTime rules run once per distinct account date within a
            // CalculateWorkpass call: the first day adds the employment's entry, later days run
            // the rules only when year, month or day differs and then store the new date. A second
            // workday with the same date skips them.
            if (!_previousCalculatedDate.ContainsKey(employmentId))
            {
                foreach (var rule in base.GetRuleOrdered(IntervalGroup.AttendanceFlexTime))
                {
                    if (!ReferenceEquals(rule, null))
                        rule.Evaluate(null, workpass, workDay, workpass.AccountTime, resultingTransactions, resourceMembershipId, workDayPeriod);
                }
                _previousCalculatedDate.Add(employmentId, workDay.AccountDate);
            }
            else if (_previousCalculatedDate.ContainsKey(employmentId))
            {
                if ((_previousCalculatedDate[employmentId].Year != workDay.AccountDate.Year)
                    || (_previousCalculatedDate[employmentId].Month != workDay.AccountDate.Month)
                    || (_previousCalculatedDate[employmentId].Day != workDay.AccountDate.Day))
                {
                    foreach (var rule in base.GetRuleOrdered(IntervalGroup.AttendanceFlexTime))
                    {
                        if (!ReferenceEquals(rule, null))
                            rule.Evaluate(null, workpass, workDay, workpass.AccountTime, resultingTransactions, resourceMembershipId, workDayPeriod);
                    }
                    _previousCalculatedDate[employmentId] = workDay.AccountDate;
                }
            }
            // Add any manual transactions
            foreach (var ct in workDay.List<IContractWorkpassProvider>())
            {
                foreach (var at in ct.GetManualTransactions())
                {
                    if (!resultingTransactions.TryGetValue(at.AccountId, out AccountTransactionWithOptIntervals ait))
                    {
                        resultingTransactions.Add(at.AccountId, new AccountTransactionWithOptIntervals(at));
                    }
                    else
                    {
                        ait.Add(at);
                    }
                }
            }

            // Each round-off rule returns one transaction; it is merged into an existing account
            // and only added as a new account when its time amount is non-zero. The Presence and
            // AccountFilter merges below follow the same rule.
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.EvaluateRoundOffTimeOnAccounts))
            {
                var resultingTransaction = rule.Evaluate(resultingTransactions, resourceMembershipId, workpass.AccountTime);
                if (resultingTransactions.ContainsKey(resultingTransaction.AccountId))
                {
                    resultingTransactions[resultingTransaction.AccountId].Add(resultingTransaction);
                }
                else
                {
                    if (resultingTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                    {
                        resultingTransactions.Add(resultingTransaction.AccountId, resultingTransaction);
                    }
                }
            }

            foreach (var rule in base.GetRuleOrdered(IntervalGroup.Presence))
            {
                // Presence rules receive the current dictionary and return further transactions,
                // which are merged like the round-off results.
                List<AccountTransactionWithOptIntervals> lwp = rule.VerifyAccountLimitAndTransfer(workpass, workDay, resultingTransactions, resourceMembershipId, workpass.AccountTime);
                foreach (var accountTransaction in lwp)
                {
                    if (resultingTransactions.ContainsKey(accountTransaction.AccountId))
                    {
                        resultingTransactions[accountTransaction.AccountId].Add(accountTransaction);
                    }
                    else
                    {
                        if (accountTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                        {
                            resultingTransactions.Add(accountTransaction.AccountId, accountTransaction);
                        }
                    }
                }

            }

            // Reason ids come from all copied stamps that carry one, duplicates included; nothing
            // is taken from the AbsenceReason rules' return values.
            var reasonIds = tempRegistrations.Where(r => r.ReasonId.HasValue).Select(r => r.ReasonId).ToList();

            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AbsenceReason))
            {
                rule.Evaluate(reasonIds, resultingTransactions, resourceMembershipId, workpass.AccountTime);
            }

            // handle account filter and account transfer between workpasses
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AccountFilter))
            {
                // The account filter runs after the reason rules, so it sees their effect on the
                // dictionary.
                var accountTransactions = rule.VerifyAccountLimitAndTransfer(workpass, workDay, resultingTransactions, resourceMembershipId, workpass.AccountTime);
                foreach (var accountTransaction in accountTransactions)
                {
                    if (resultingTransactions.ContainsKey(accountTransaction.AccountId))
                    {
                        resultingTransactions[accountTransaction.AccountId].Add(accountTransaction);
                    }
                    else
                    {
                        if (accountTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                        {
                            resultingTransactions.Add(accountTransaction.AccountId, accountTransaction);
                        }
                    }
                }
            }

            var workReductionHelperRule = base.GetRule(IntervalGroup.Tid).FirstOrNull();
            if (workReductionHelperRule != null)
            {
                // The Tid rule turns the final transactions into extra resulting intervals on the
                // workpass; the transactions themselves are added after that.
                List<ResultingInterval> roundOffResultingIntervals = workReductionHelperRule.TransferAccountToResultingInterval(resultingTransactions);
                foreach (var interval in roundOffResultingIntervals)
                {
                    workpass.AddResultingInterval(interval);
                }
            }

            foreach (var accountTransaction in resultingTransactions.Values)
            {
                workpass.AddAccountTransaction(accountTransaction);
            }
        }

        /// <summary>
        /// Calculation for a day without calculable stamps: no registration or interval rules run,
        /// only the flex, round-off, reason, account-filter, sick-helper and Tid steps over the
        /// manual transactions.
        /// </summary>
        private void CalculateEmptyWorkDay(List<object> helpers, IWorkDay workDay, int employmentId)
        {
            var sickStatus = (LanvoTo.Rule.Helpers.AbsenceStatus)helpers.Where(o => !(o as LanvoTo.Rule.Helpers.AbsenceStatus == null)).FirstOrNull();

            DateTime now = DateTime.Now;

            var workpass = workDay.GetFirstOrNull<IContractWorkpassProvider>();
            if (workpass == null)
                throw new NotSupportedException();

            var workpassEnd = workDay.List<IContractWorkpassProvider>().Select(w => w.End).Max();
            // Membership comes from the workpass unless its first schedule interval names one; the
            // loop only looks at that first interval and stops.
            int? resourceMembershipId = workpass.ResourceMemberShipId;
            foreach (var intv in workpass.GetScheduleIntervals(workpass.Start, workpassEnd))
            {
                if (intv.ResourceMembershipId.HasValue)
                {
                    resourceMembershipId = intv.ResourceMembershipId;
                }
                break;
            }

            // The day span is the first workpass's Start to the latest End, without widening by
            // stamps.
            var workDayPeriod = new PRITANEX.Shared.DateSet.TimeCollection(workpass.Start, workpassEnd);

            IDictionary<int, AccountTransactionWithOptIntervals> resultingTransactions = new Dictionary<int, AccountTransactionWithOptIntervals>();

            // The future status is the only status set here, and the flex rules below run even for
            // a day that has not ended.
            if (now < workpassEnd)
            {
                workDay.SetStatus(WorkpassStatus.Future, ViolationLevel.Undefined, "Framtiden");
            }
            // Same once-per-account-date rule as in CalculateWorkDay, sharing the same
            // _previousCalculatedDate entry, so a full and an empty workday on one date run the
            // flex rules only once.
            if (!_previousCalculatedDate.ContainsKey(employmentId))
            {
                foreach (var rule in base.GetRuleOrdered(IntervalGroup.AttendanceFlexTime))
                {
                    if (!ReferenceEquals(rule, null))
                        rule.Evaluate(null, workpass, workDay, workpass.AccountTime, resultingTransactions, resourceMembershipId, workDayPeriod);
                }
                _previousCalculatedDate.Add(employmentId, workDay.AccountDate);
            }
            else if (_previousCalculatedDate.ContainsKey(employmentId))
            {
                if ((_previousCalculatedDate[employmentId].Year != workDay.AccountDate.Year)
                    || (_previousCalculatedDate[employmentId].Month != workDay.AccountDate.Month)
                    || (_previousCalculatedDate[employmentId].Day != workDay.AccountDate.Day))
                {
                    foreach (var rule in base.GetRuleOrdered(IntervalGroup.AttendanceFlexTime))
                    {
                        if (!ReferenceEquals(rule, null))
                            rule.Evaluate(null, workpass, workDay, workpass.AccountTime, resultingTransactions, resourceMembershipId, workDayPeriod);
                    }
                    _previousCalculatedDate[employmentId] = workDay.AccountDate;
                }
            }
            // Add any manual transactions
            foreach (var ct in workDay.List<IContractWorkpassProvider>())
            {
                foreach (var at in ct.GetManualTransactions())
                {
                    if (!resultingTransactions.TryGetValue(at.AccountId, out AccountTransactionWithOptIntervals ait))
                    {
                        resultingTransactions.Add(at.AccountId, new AccountTransactionWithOptIntervals(at));
                    }
                    else
                    {
                        ait.Add(at);
                    }
                }
            }

            foreach (var rule in base.GetRuleOrdered(IntervalGroup.EvaluateRoundOffTimeOnAccounts))
            {
                var resultingTransaction = rule.Evaluate(resultingTransactions, resourceMembershipId, workpass.AccountTime);
                if (resultingTransactions.ContainsKey(resultingTransaction.AccountId))
                {
                    resultingTransactions[resultingTransaction.AccountId].Add(resultingTransaction);
                }
                else
                {
                    if (resultingTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                    {
                        resultingTransactions.Add(resultingTransaction.AccountId, resultingTransaction);
                    }
                }
            }

            // No registrations are read here, so AbsenceReason rules always get an empty list.
            var reasonIds = new List<int?>();
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AbsenceReason))
            {
                rule.Evaluate(reasonIds, resultingTransactions, resourceMembershipId, workpass.AccountTime);
            }

            // Presence rules are not run for empty days; the account filter follows right after
            // the reason rules.
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AccountFilter))
            {
                var accountTransactions = rule.VerifyAccountLimitAndTransfer(workpass, workDay, resultingTransactions, resourceMembershipId, workpass.AccountTime);
                foreach (var accountTransaction in accountTransactions)
                {
                    if (resultingTransactions.ContainsKey(accountTransaction.AccountId))
                    {
                        resultingTransactions[accountTransaction.AccountId].Add(accountTransaction);
                    }
                    else if (accountTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                    {
                        resultingTransactions.Add(accountTransaction.AccountId, accountTransaction);
                    }
                }
            }

            // absence post calcs
            var ruleSick = base.GetRule(IntervalGroup.SickHelper).FirstOrNull();
            // The SickHelper rule runs after the account filter on the transactions built so far;
            // the full calculator uses this group inside HandleAbsence instead.
            if (!ReferenceEquals(ruleSick, null))
            {
                ruleSick.Evaluate(sickStatus, workpass, workDay, workpass.AccountTime, resultingTransactions, resourceMembershipId, workDayPeriod);
            }

            var roundOffEvaluateRule = base.GetRule(IntervalGroup.Tid).FirstOrNull();
            if (roundOffEvaluateRule != null)
            {
                // As in the full calculator, the Tid rule converts transactions to resulting
                // intervals before the transactions are added.
                List<ResultingInterval> roundOffResultingIntervals = roundOffEvaluateRule.TransferAccountToResultingInterval(resultingTransactions);
                foreach (var interval in roundOffResultingIntervals)
                {
                    workpass.AddResultingInterval(interval);
                }
            }

            foreach (var accountTransaction in resultingTransactions.Values)
            {
                workpass.AddAccountTransaction(accountTransaction);
            }
        }

        /// <summary>
        /// Calculation for a forced workday: intervals come only from the first OnCallIntervals
        /// rule, evaluated without registrations and only once now is past the day's end. No manual
        /// transactions, flex or sick steps are part of this path.
        /// </summary>
        private void CalculateOnCallWorkDay(List<object> helpers, IWorkDay workDay, int employmentId)
        {
            DateTime now = DateTime.Now;

            var workpass = workDay.GetFirstOrNull<IContractWorkpassProvider>();
            if (workpass == null)
                throw new NotSupportedException();

            var workpassStart = workpass.Start;
            var workDayEnd = workDay.List<IContractWorkpassProvider>().Select(w => w.End).Max();

            List<EffectiveScheduleInterval> effectiveScheduleIntervals = new List<EffectiveScheduleInterval>();
            int? resourceMembershipId = null;
            foreach (var intv in workpass.GetScheduleIntervals(workpassStart, workDayEnd))
            {
                if (resourceMembershipId == null)
                {
                    if (intv.ResourceMembershipId != null)
                        resourceMembershipId = intv.ResourceMembershipId;
                }

                effectiveScheduleIntervals.Add(intv);
            }

            // Called as in the full calculator, although the on-call rule is given no
            // registrations.
            SetRegistrationDirection(workDay);

            var resultingIntervals = new List<ResultingInterval>();
            InitializeInterval2Standard();

            if (now < workDayEnd)
            {
                workDay.SetStatus(WorkpassStatus.Future, ViolationLevel.Undefined, "Framtiden");
            }

            LanvoTo.Contracts.IRule onCallRule = base.GetRule(IntervalGroup.OnCallIntervals).FirstOrNull();
            // Before the day ends no intervals are produced and the transaction steps below start
            // from an empty dictionary.
            if (onCallRule != null && now > workDayEnd)
            {
                resultingIntervals = onCallRule.Evaluate(resultingIntervals, null, effectiveScheduleIntervals, null);
            }

            try
            {
                foreach (var interval in resultingIntervals)
                {
                    if (!_intervalSubType2StandardIntervalType.ContainsKey(interval.IntervalSubTypeId))
                    {
                        throw new LanvoTo.Contracts.RuleConfigurationException(this.localizedTextCache.GetText("RunTimeText_AssignmentOfAccountToScheduleIntervalMissing"));
                    }
                    interval.IntervalStandardTypeId = _intervalSubType2StandardIntervalType[interval.IntervalSubTypeId];
                    workpass.AddResultingInterval(interval);
                }
            }
            catch (RuleConfigurationException exception)
            {
                // A missing mapping gives the error status with an Undefined violation level,
                // where CalculateWorkDay uses the Error level.
                workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Undefined, exception.Message);
                return;
            }

            // Same grouping into time and unit transactions as in CalculateWorkDay, with one
            // transaction per account id.
            var ruleNumberConfigAccounts = base.GetRuleIntervalConfig();
            var ruleNumberConfigExtras = base.GetRuleIntervalConfigExtra();
            IDictionary<int, AccountTransactionWithOptIntervals> resultingTransactions = new Dictionary<int, AccountTransactionWithOptIntervals>();
            foreach (var key in resultingIntervals)
            {
                if (ruleNumberConfigAccounts.ContainsKey(key.Key))
                {
                    AccountTransactionWithOptIntervals ait;
                    if (resultingTransactions.TryGetValue(ruleNumberConfigAccounts[key.Key].AccountId, out ait))
                    {
                        ait.Add(key.GetOperand(1));
                    }
                    else
                    {
                        ait = AccountTransactionWithOptIntervals.CreateTimeAccount(ruleNumberConfigAccounts[key.Key].AccountId, resourceMembershipId, workpass.AccountTime);
                        ait.Add(key.GetOperand(1));
                        resultingTransactions.Add(ruleNumberConfigAccounts[key.Key].AccountId, ait);
                    }
                }

                if (ruleNumberConfigExtras.ContainsKey(key.Key))
                {
                    AccountTransactionWithOptIntervals ait;
                    if (!resultingTransactions.TryGetValue(ruleNumberConfigExtras[key.Key].AccountId, out ait))
                    {
                        ait = AccountTransactionWithOptIntervals.CreateUnitAccount(ruleNumberConfigExtras[key.Key].AccountId, resourceMembershipId, workpass.AccountTime);
                        resultingTransactions.Add(ruleNumberConfigExtras[key.Key].AccountId, ait);
                    }
                    ait.IncrementIfUnitAmount(key.Start, 1);
                }
            }

            // Round-off, presence, reason, account-filter and Tid steps follow with the same merge
            // rule as the full calculator: new accounts only when their amount is non-zero.
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.EvaluateRoundOffTimeOnAccounts))
            {
                var resultingTransaction = rule.Evaluate(resultingTransactions, resourceMembershipId, workpass.AccountTime);
                if (resultingTransactions.ContainsKey(resultingTransaction.AccountId))
                {
                    resultingTransactions[resultingTransaction.AccountId].Add(resultingTransaction);
                }
                else
                {
                    if (resultingTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                    {
                        resultingTransactions.Add(resultingTransaction.AccountId, resultingTransaction);
                    }
                }
            }

            foreach (var rule in base.GetRuleOrdered(IntervalGroup.Presence))
            {
                var accountTransactions = rule.VerifyAccountLimitAndTransfer(workpass, workDay, resultingTransactions, resourceMembershipId, workpass.AccountTime);
                foreach (var accountTransaction in accountTransactions)
                {
                    if (resultingTransactions.ContainsKey(accountTransaction.AccountId))
                    {
                        resultingTransactions[accountTransaction.AccountId].Add(accountTransaction);
                    }
                    else
                    {
                        if (accountTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                        {
                            resultingTransactions.Add(accountTransaction.AccountId, accountTransaction);
                        }
                    }
                }
            }

            // Always empty here because no registrations are read.
            var reasonIds = new List<int?>();
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AbsenceReason))
            {
                rule.Evaluate(reasonIds, resultingTransactions, resourceMembershipId, workpass.AccountTime);
            }

            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AccountFilter))
            {
                var accountTransactions = rule.VerifyAccountLimitAndTransfer(workpass, workDay, resultingTransactions, resourceMembershipId, workpass.AccountTime);
                foreach (var accountTransaction in accountTransactions)
                {
                    if (resultingTransactions.ContainsKey(accountTransaction.AccountId))
                    {
                        resultingTransactions[accountTransaction.AccountId].Add(accountTransaction);
                    }
                    else if (accountTransaction.TimeAmount.Value.CompareTo(TimeSpan.Zero) != 0)
                    {
                        resultingTransactions.Add(accountTransaction.AccountId, accountTransaction);
                    }
                }
            }

            var roundOffEvaluateRule = base.GetRule(IntervalGroup.Tid).FirstOrNull();
            if (roundOffEvaluateRule != null)
            {
                List<ResultingInterval> roundOffResultingIntervals = roundOffEvaluateRule.TransferAccountToResultingInterval(resultingTransactions);
                foreach (var interval in roundOffResultingIntervals)
                {
                    workpass.AddResultingInterval(interval);
                }
            }

            // Transactions are added last in all three calculators, after any Tid-generated
            // intervals.
            foreach (var accountTransaction in resultingTransactions.Values)
            {
                workpass.AddAccountTransaction(accountTransaction);
            }
        }

        /// <summary>
        /// Runs the absence part of a settled day with the first Flex rule and the first Attendance
        /// rule; which of them exist decides which evaluations run. New intervals are appended to
        /// the caller's resultingIntervals list.
        /// </summary>
        private void HandleAbsence(
            LanvoTo.Rule.Helpers.AbsenceStatus sickStatus,
            LanvoTo.Rule.Absence.Sick.IAbsenceQueries sickQueries,
            IWorkDay workDay,
            PRITANEX.Shared.DateSet.TimeCollection workDayPeriod,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            List<Registration> resultingRegistrations,
            List<ResultingInterval> resultingIntervals)
        {
            var absenceRule = base.GetRule(IntervalGroup.Flex).FirstOrNull();
            var attendanceRule = base.GetRule(IntervalGroup.Attendance).FirstOrNull();

            PRITANEX.Shared.DateSet.TimeCollection absencePeriod, attendanceToPlan, plannedAttendance;
            List<ResultingInterval> absenceIntervals, plannedIntervals, attendanceIntervals;

            // With both rules, the periods come from the attendance rule and evaluation runs
            // planned, then flex absence, then absence registration. absencePeriod is passed by
            // ref, so what one call assigns is what the next receives, and the call order matters.
            // Intervals are appended as absence, planned, registration.
            if (!ReferenceEquals(absenceRule, null) && !ReferenceEquals(attendanceRule, null))
            {
                absencePeriod = attendanceRule.GetAbsence(resultingIntervals, workDayPeriod);
                attendanceToPlan = attendanceRule.GetAttendanceToPlan(resultingIntervals, workDayPeriod);
                plannedAttendance = attendanceRule.GetPlannedAttendance(resultingIntervals, workDayPeriod);

                plannedIntervals = attendanceRule.EvaluateAbsencePlanned(sickStatus, workDay, ref absencePeriod, attendanceToPlan, plannedAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                absenceIntervals = absenceRule.EvaluateAbsence(resultingIntervals, workDay, ref absencePeriod, attendanceToPlan, plannedAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                attendanceIntervals = attendanceRule.EvaluateAbsenceRegistration(sickStatus, workDay, ref absencePeriod, attendanceToPlan, plannedAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);

                resultingIntervals.AddRange(absenceIntervals);
                resultingIntervals.AddRange(plannedIntervals);
                resultingIntervals.AddRange(attendanceIntervals);
            }
            else if (!ReferenceEquals(absenceRule, null))
            {
                // Flex rule only: it supplies the periods itself and only its absence evaluation
                // runs.
                absencePeriod = absenceRule.GetAbsence(resultingIntervals, workDayPeriod);
                attendanceToPlan = absenceRule.GetAttendanceToPlan(resultingIntervals, workDayPeriod);
                plannedAttendance = absenceRule.GetPlannedAttendance(resultingIntervals, workDayPeriod);

                absenceIntervals = absenceRule.EvaluateAbsence(resultingIntervals, workDay, ref absencePeriod, attendanceToPlan, plannedAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                resultingIntervals.AddRange(absenceIntervals);
            }
            else if (!ReferenceEquals(attendanceRule, null))
            {
                // Attendance rule only: the planned and registration evaluations run with no flex
                // step between them.
                absencePeriod = attendanceRule.GetAbsence(resultingIntervals, workDayPeriod);
                attendanceToPlan = attendanceRule.GetAttendanceToPlan(resultingIntervals, workDayPeriod);
                plannedAttendance = attendanceRule.GetPlannedAttendance(resultingIntervals, workDayPeriod);

                plannedIntervals = attendanceRule.EvaluateAbsencePlanned(sickStatus, workDay, ref absencePeriod, attendanceToPlan, plannedAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                attendanceIntervals = attendanceRule.EvaluateAbsenceRegistration(sickStatus, workDay, ref absencePeriod, attendanceToPlan, plannedAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);

                resultingIntervals.AddRange(plannedIntervals);
                resultingIntervals.AddRange(attendanceIntervals);
            }

            // Runs whichever branch was taken, but not for a day whose workpasses are only border
            // intervals; a non-empty warning text marks the day done with an Error violation
            // level.
            var sikaHelper = base.GetRule(IntervalGroup.SickHelper).FirstOrNull();
            if (!ReferenceEquals(sikaHelper, null))
            {
                // Only evaluate if workpass contains anything else but border intervals
                if (!workDay.HasOnlyBorderIntervalWorkPass)
                {
                    WarningText warningText = new WarningText();
                    resultingIntervals = sikaHelper.Evaluate(sickStatus, sickQueries, resultingIntervals, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod, warningText);
                    sikaHelper.Validate(workDay, resultingIntervals);
                    if (!warningText.IsEmpty)
                    {
                        workDay.SetStatus(WorkpassStatus.Done, ViolationLevel.Error, warningText.Text);
                    }
                }
            }

            // The attendance rule validates last, after any sick-helper results.
            if (!ReferenceEquals(attendanceRule, null))
            {
                attendanceRule.Validate(workDay, resultingIntervals);
            }
        }

        /// <summary>
        /// Adds extra-attendance intervals for a settled day. The extra span comes from the first
        /// available of the Flex, MissingInterval and EmploymentSchedule rules in that order; with
        /// none of them the method returns at once.
        /// </summary>
        private void HandleExtraAttendance(
            PRITANEX.Shared.DateSet.TimeCollection workDayPeriod,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            List<Registration> resultingRegistrations,
            List<ResultingInterval> resultingIntervals)
        {
            var absenceRule = base.GetRule(IntervalGroup.Flex).FirstOrNull();
            var attendanceRule = base.GetRule(IntervalGroup.MissingInterval).FirstOrNull();
            var absenceHelperRule = base.GetRule(IntervalGroup.EmploymentSchedule).FirstOrNull();

            PRITANEX.Shared.DateSet.TimeCollection extraAttendance = null;

            if (!ReferenceEquals(absenceRule, null))
            {
                extraAttendance = absenceRule.GetExtraAttendance(resultingIntervals, workDayPeriod);
            }
            else if (!ReferenceEquals(attendanceRule, null))
            {
                extraAttendance = attendanceRule.GetExtraAttendance(resultingIntervals, workDayPeriod);
            }
            else if (!ReferenceEquals(absenceHelperRule, null))
            {
                extraAttendance = absenceHelperRule.GetExtraAttendance(resultingIntervals, workDayPeriod);
            }
            else
            {
                return;
            }

            List<ResultingInterval> extraIntervals = new List<ResultingInterval>();
            List<ResultingInterval> postExtraIntervals1 = new List<ResultingInterval>();
            List<ResultingInterval> postExtraIntervals2 = new List<ResultingInterval>();

            if (!ReferenceEquals(absenceRule, null))
            {
                // Only the Flex rule evaluates at this step; without it extraIntervals stays empty
                // and the AddRange adds nothing.
                extraIntervals = absenceRule.EvaluateExtraAttendance(ref extraAttendance, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
            }
            resultingIntervals.AddRange(extraIntervals);

            // Ordered AttributExtraTime rules rewrite the list between the flex and
            // employment-schedule steps, and the Interval2Lunch rules do the same before the
            // missing-interval step.
            foreach (var rule in base.GetRuleOrdered(IntervalGroup.AttributExtraTime))
            {
                resultingIntervals = rule.Evaluate(resultingIntervals, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
            }

            if (!ReferenceEquals(absenceHelperRule, null))
            {
                // extraAttendance is passed by ref through each EvaluateExtraAttendance call, so
                // each later rule works on what the earlier one left.
                postExtraIntervals1 = absenceHelperRule.EvaluateExtraAttendance(ref extraAttendance, resultingIntervals,
                    resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
            }
            resultingIntervals.AddRange(postExtraIntervals1);

            foreach (var rule in base.GetRuleOrdered(IntervalGroup.Interval2Lunch))
            {
                resultingIntervals = rule.Evaluate(resultingIntervals, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
            }

            if (!ReferenceEquals(attendanceRule, null))
            {
                // The missing-interval rule's intervals are given to the MinimumBreak rule, whose
                // output is added, then post-processed by the same missing-interval rule, whose
                // result is added too.
                postExtraIntervals2 = attendanceRule.EvaluateExtraAttendance(ref extraAttendance, resultingIntervals, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                var flexWorkFreeRule = base.GetRule(IntervalGroup.MinimumBreak).FirstOrNull();
                if (!ReferenceEquals(flexWorkFreeRule, null))
                {
                    List<ResultingInterval> postExtraIntervals3 = flexWorkFreeRule.Evaluate(postExtraIntervals2, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                    resultingIntervals.AddRange(postExtraIntervals3);
                }
                postExtraIntervals2 = attendanceRule.PostEvaluateExtraAttendance(ref extraAttendance, resultingIntervals, postExtraIntervals2, resultingRegistrations, effectiveScheduleIntervals, workDayPeriod);
                resultingIntervals.AddRange(postExtraIntervals2);
            }
        }
        #endregion

        #region Workpass Creator
        /// <summary>
        /// After workpasses are created, the first Attendance rule and then the SickHelper rule
        /// generate sick workpasses; each gets time transactions from its resulting intervals, and
        /// all are added to the collection. Without an Attendance rule nothing is generated, even
        /// when a SickHelper rule exists.
        /// </summary>
        public override void PostWorkpassCreator(
            List<object> helpers,
            IContractWorkpasProviderCollection contractWorkpassCollection,
            IContractWorkpassProviderCreator providerCreator,
            IWorkDayCollection workDayCollection,
            DateTime from, DateTime to)
        {
            var sickStatus = (LanvoTo.Rule.Helpers.AbsenceStatus)helpers.Where(o => !(o as LanvoTo.Rule.Helpers.AbsenceStatus == null)).FirstOrNull();
            var sickQueries = (LanvoTo.Rule.Absence.Sick.IAbsenceQueries)helpers.Where(o => !(o as LanvoTo.Rule.Absence.Sick.IAbsenceQueries == null)).FirstOrNull();

            var ruleNumberConfigAccounts = base.GetRuleIntervalConfig();
            // The sub-type map must be filled before the loop below indexes it.
            InitializeInterval2Standard();

            var attendanceRule = base.GetRule(IntervalGroup.Attendance).FirstOrNull();
            if (!ReferenceEquals(attendanceRule, null))
            {
                List<IContractWorkpassProvider> resultingSickWorkpasses = attendanceRule.PostWorkpassCreator(sickStatus, workDayCollection, contractWorkpassCollection, providerCreator, from, to, sickQueries);

                var sickHelperRule = base.GetRule(IntervalGroup.SickHelper).FirstOrNull();
                if (!ReferenceEquals(sickHelperRule, null))
                {
                    var sickHelperWorkpasses = sickHelperRule.PostWorkpassCreator(sickStatus, workDayCollection, contractWorkpassCollection, providerCreator, from, to, sickQueries);
                    resultingSickWorkpasses.AddRange(sickHelperWorkpasses);
                }

                // Transactions are grouped per mapped account with the collection's resource
                // membership and the workpass's own AccountTime; extra unit accounts are not built
                // here.
                foreach (var cwp in resultingSickWorkpasses)
                {
                    IDictionary<int, AccountTransactionWithOptIntervals> resultingTransactions = new Dictionary<int, AccountTransactionWithOptIntervals>();
                    foreach (var key in cwp.ResultingIntervals())
                    {
                        // A missing mapping marks only this workpass as an error and skips that
                        // interval; the other intervals and the transactions built so far are
                        // still used.
                        try
                        {
                            if (!_intervalSubType2StandardIntervalType.ContainsKey(key.IntervalSubTypeId))
                            {
                                throw new LanvoTo.Contracts.RuleConfigurationException(this.localizedTextCache.GetText("RunTimeText_AssignmentOfAccountToScheduleIntervalMissing"));
                            }
                            key.IntervalStandardTypeId = _intervalSubType2StandardIntervalType[key.IntervalSubTypeId];

                            if (ruleNumberConfigAccounts.ContainsKey(key.Key))
                            {
                                AccountTransactionWithOptIntervals ait;
                                if (!resultingTransactions.TryGetValue(ruleNumberConfigAccounts[key.Key].AccountId, out ait))
                                {
                                    ait = AccountTransactionWithOptIntervals.CreateTimeAccount(ruleNumberConfigAccounts[key.Key].AccountId, contractWorkpassCollection.ResourceMembershipId, cwp.AccountTime);
                                    resultingTransactions.Add(ruleNumberConfigAccounts[key.Key].AccountId, ait);
                                }
                                ait.Add(key.GetOperand(1));
                            }
                        }
                        catch (LanvoTo.Contracts.RuleConfigurationException)
                        {
                            cwp.SetStatus(WorkpassStatus.Error);
                        }
                    }

                    foreach (var at in resultingTransactions.Values)
                    {
                        cwp.AddAccountTransaction(at);
                    }
                }

                // Added to the collection only after their transactions are attached.
                contractWorkpassCollection.AddRange(resultingSickWorkpasses);
            }
        }
        #endregion

        #region Pay Roll Calculation

        /// <summary>
        /// A time span from d0 to d1 with the resource membership that owns it, built by
        /// CostCentreCalculation; a null membership is treated there as an invalid cost centre.
        /// </summary>
        public class ResourceMemberTimeInterval
        {
            public ResourceMemberTimeInterval()
            {

            }
            public ResourceMemberTimeInterval(DateTime d0, DateTime d1, int? resourceMemberShipId)
            {
                this.d0 = d0;
                this.d1 = d1;
                this.resourceMemberShipId = resourceMemberShipId;
            }

            public int? resourceMemberShipId = null;

            public DateTime d0;
            public DateTime d1;
        }

        /// <summary>
        /// Moves account time on the configured cost-centre accounts to generated workpasses of
        /// other resource memberships according to the cost centre registrations, and returns the
        /// generated workpasses. Registrations it saves or deletes for the return-home logic are
        /// also added to or removed from costCentreRegistrations, so later providers in the loop
        /// see them.
        /// </summary>
        public override List<IContractWorkpassProvider> CostCentreCalculation(
            List<object> helpers,
            List<IContractWorkpassProvider> contractWorkpassList,
            IContractWorkpasProviderCollection contractWorkpassCollection,
            IContractWorkpassProviderCreator providerCreator,
            List<CostCentreRegistration> costCentreRegistrations,
            DateTime from, DateTime to)
        {
            var workPassList = new List<IContractWorkpassProvider>();
            // The first CostCentreHelper among the helpers drives the enabled check and the
            // return-home logic.
            var costCentreHelper = (LanvoTo.Rule.Helpers.CostCentreHelper)helpers.Where(o => (!(o as LanvoTo.Rule.Helpers.CostCentreHelper == null))).FirstOrNull();
            // Border-interval and manual-transaction workpasses are skipped, as are days with cost
            // centres disabled, future workpasses and workpasses without transactions on the
            // configured accounts.
            foreach (var provider in contractWorkpassList.Where(wp => !wp.IsFromBorderInterval && !wp.IsFromManualTransaction))
            {
                if (!costCentreHelper.IsCostCentreEnabled(provider.AccountTime))
                {
                    continue;
                }

                if (provider.GetStatus() == WorkpassStatus.Future || provider.ResultingTransactions == null || !provider.ResultingTransactions.Any())
                {
                    continue;
                }

                var accountTrans = provider.ResultingTransactions.Where(a => _accountsWithdifferentCostCenter.ContainsKey(a.AccountId)).ToList();
                if (!accountTrans.Any())
                {
                    continue;
                }

                // One generated workpass per foreign membership for this provider, reused across
                // all its pieces.
                var resourceMemberShipMap = new Dictionary<int, IContractWorkpassProvider>();

                // The provider's time starts at the earliest of its AccountTime, its first
                // non-deleted registration and its first manual transaction. Example: AccountTime
                // 06:00 and a first stamp at 05:45 give 05:45.
                DateTime? startTime = provider.AccountTime;
                var regs = provider.GetRegistrations().Where(o => !o.IsDeleted).ToList();
                Registration firstReg = regs.OrderBy((a, b) => a.Time.CompareTo(b.Time)).FirstOrNull();
                if (firstReg != null)
                {
                    startTime = firstReg.Time < startTime ? firstReg.Time : startTime.Value;
                }

                var transList = provider.GetManualTransactions().ToList();
                AccountTransaction firstTrans = transList.OrderBy((a, b) => a.Time.CompareTo(b.Time)).FirstOrNull();
                if (firstTrans != null)
                {
                    startTime = firstTrans.Time < startTime ? firstTrans.Time : startTime.Value;
                }

                // The cost centre in force at that start is the latest registration strictly
                // before it; with none, or one without membership, the collection's own membership
                // is assumed at the provider's AccountTime.
                var currentCostCentreRegistrations = costCentreRegistrations.Where(r => r.Time < startTime.Value).OrderBy((a, b) => b.Time.CompareTo(a.Time)).FirstOrNull();
                if (currentCostCentreRegistrations == null || currentCostCentreRegistrations.ResourceMembershipId == null)
                {
                    currentCostCentreRegistrations = new CostCentreRegistration { ResourceMembershipId = contractWorkpassCollection.ResourceMembershipId, Time = provider.AccountTime };
                }

                // Registrations from the start up to, but not including, RangeEnd split the day;
                // with none, the whole day belongs to the current cost centre.
                var linkedCCReg = costCentreRegistrations.Where(r => (startTime.Value <= r.Time) && (r.Time < provider.RangeEnd)).OrderBy((a, b) => a.Time.CompareTo(b.Time)).ToList();
                if (linkedCCReg == null || !linkedCCReg.Any())
                {
                    // A workpass for the current membership is created and returned here; the
                    // configured transactions move to it only when that membership differs from
                    // the collection's own, and are then removed from the original.
                    var generatedProvider = providerCreator.CreateContractWorkpassProvider(provider.AccountTime, currentCostCentreRegistrations.ResourceMembershipId.Value);
                    workPassList.Add(generatedProvider);
                    foreach (var tran in accountTrans)
                    {
                        if (currentCostCentreRegistrations.ResourceMembershipId != contractWorkpassCollection.ResourceMembershipId)
                        {
                            var accountTrans1 = new AccountTransactionWithOptIntervals(tran);
                            accountTrans1.ResourceMembershipId = currentCostCentreRegistrations.ResourceMembershipId.Value;
                            generatedProvider.AddAccountTransaction(accountTrans1);
                            provider.RemoveAccountTransaction(tran);
                        }
                    }
                }
                else
                {
                    var providerEnd = new DateTime?(provider.RangeEnd);
                    CostCentreRegistration last = null;
                    List<ResourceMemberTimeInterval> resourceMemberTimeIntervalList = new List<ResourceMemberTimeInterval>();
                    // Splits the span into consecutive pieces: start to the first registration
                    // under the current membership (skipped when they coincide), each registration
                    // to the next under the earlier one's membership, and the last to RangeEnd.
                    // Example: start 07:00, registrations at 10:00 for A and 13:00 for B, current
                    // H, RangeEnd 18:00 give H 07:00–10:00, A 10:00–13:00, B 13:00–18:00.
                    foreach (var r in linkedCCReg)
                    {
                        if (startTime.HasValue)
                        {
                            if (startTime.Value < r.Time)
                            {
                                resourceMemberTimeIntervalList.Add(new ResourceMemberTimeInterval() { d0 = startTime.Value, d1 = r.Time, resourceMemberShipId = currentCostCentreRegistrations.ResourceMembershipId });
                            }
                            startTime = null;
                        }
                        else
                        {
                            resourceMemberTimeIntervalList.Add(new ResourceMemberTimeInterval() { d0 = last.Time, d1 = r.Time, resourceMemberShipId = last.ResourceMembershipId });
                        }
                        last = r;
                    }
                    if (startTime.HasValue)
                    {
                        resourceMemberTimeIntervalList.Add(new ResourceMemberTimeInterval() { d0 = startTime.Value, d1 = providerEnd.Value, resourceMemberShipId = currentCostCentreRegistrations.ResourceMembershipId });
                        startTime = null;
                        providerEnd = null;

                    }
                    else if (!ReferenceEquals(last, null))
                    {
                        resourceMemberTimeIntervalList.Add(new ResourceMemberTimeInterval() { d0 = last.Time, d1 = providerEnd.Value, resourceMemberShipId = last.ResourceMembershipId });
                        startTime = null;
                        providerEnd = null;
                    }

                    // Pieces on the collection's own membership stay; a piece without membership
                    // marks the provider done with a fixed violation description and moves
                    // nothing.
                    foreach (var resourceMemberTimeInterval in resourceMemberTimeIntervalList)
                    {
                        if (resourceMemberTimeInterval.resourceMemberShipId == contractWorkpassCollection.ResourceMembershipId)
                        {
                            continue;
                        }

                        if (!resourceMemberTimeInterval.resourceMemberShipId.HasValue)
                        {
                            provider.SetStatus(WorkpassStatus.Done);
                            provider.SetViolationLevel(ViolationLevel.Undefined);
                            provider.SetViolationDescription("Ogiltligt kostnadsställe");
                            continue;
                        }

                        // For each configured transaction the part intersecting the piece goes to
                        // the membership's generated workpass, and the original is removed and
                        // re-added with that part subtracted. Example: a transaction 08:00–16:00
                        // and piece A 10:00–13:00 move 10:00–13:00 to A's workpass.
                        foreach (AccountTransactionWithOptIntervals tran in accountTrans)
                        {
                            var interval = tran.Intersect(new PRITANEX.Shared.DateSet.TimeEntry(resourceMemberTimeInterval.d0, resourceMemberTimeInterval.d1));
                            if (!ReferenceEquals(interval, null))
                            {
                                IContractWorkpassProvider workpassProvider2;
                                if (!resourceMemberShipMap.TryGetValue(resourceMemberTimeInterval.resourceMemberShipId.Value, out workpassProvider2))
                                {
                                    workpassProvider2 = providerCreator.CreateContractWorkpassProvider(provider.AccountTime, resourceMemberTimeInterval.resourceMemberShipId.Value);
                                    resourceMemberShipMap.Add(resourceMemberTimeInterval.resourceMemberShipId.Value, workpassProvider2);
                                    workPassList.Add(workpassProvider2);
                                }
                                workpassProvider2.AddAccountTransaction(interval);

                                provider.RemoveAccountTransaction(tran);
                                tran.Add(interval.Multiply(-1));
                                provider.AddAccountTransaction(tran);

                                // The membership is set on the intersected part after it was
                                // handed to the generated workpass.
                                interval.ResourceMembershipId = resourceMemberTimeInterval.resourceMemberShipId.Value;
                            }
                        }
                    }
                }

                // Return-home without auto registration only acts when the last non-deleted stamp
                // is an assumed check-out, or a check-out with now at or past the provider's End.
                if (costCentreHelper.AutoReturnToCostCentreHome(provider.AccountTime) && !costCentreHelper.IsAutoRegistrationActive)
                {
                    if (provider.GetRegistrations().Any(o => !o.IsDeleted))
                    {
                        var regList2 = provider.GetRegistrations().Where(o => !o.IsDeleted);

                        // get last registration
                        var regLast = regList2.HavingMaxOrDefault((a, b) => a.Time.CompareTo(b.Time));
                        if (regLast.AssumedDirection == LanvoTo.Contracts.RegistrationDirection.Check_out
                            || (regLast.Direction == LanvoTo.Contracts.RegistrationDirection.Check_out && DateTime.Now >= provider.End))
                        {
                            // If the last cost centre registration before RangeEnd is away from
                            // home, a home registration at RangeEnd is saved unless one at that
                            // exact time exists; if it is already home, a registration at exactly
                            // RangeEnd is deleted from the store and from the list.
                            var tempCostCentreRegistrationList = costCentreRegistrations.Where(o => o.Time < provider.RangeEnd);
                            var costLast = tempCostCentreRegistrationList.HavingMaxOrDefault((a, b) => a.Time.CompareTo(b.Time));
                            if (costLast != null && costLast.ResourceMembershipId != costCentreHelper.HomeCostCentreId)
                            {
                                if (!costCentreRegistrations.Any(o => o.Time.CompareTo(provider.RangeEnd) == 0))
                                {
                                    var newCCReg = LanvoTo.WebTime.Bocif.QueryContext.Entities.CostCentreRegistration.New();
                                    newCCReg.Time = provider.RangeEnd;
                                    newCCReg.ResourceMembershipId = costCentreHelper.HomeCostCentreId;
                                    newCCReg.EmpId = costCentreHelper.EmployeeId;
                                    newCCReg.Save();

                                    var ccr = new CostCentreRegistration { Time = newCCReg.Time, ResourceMembershipId = newCCReg.ResourceMembershipId };
                                    costCentreRegistrations.Add(ccr);
                                }
                            }
                            else if (costLast != null && costLast.ResourceMembershipId == costCentreHelper.HomeCostCentreId)
                            {
                                if (costCentreRegistrations.Any(o => o.Time.CompareTo(provider.RangeEnd) == 0)) // check that current cc reg exists for this employee with the same time
                                {
                                    var unusedCcReg = costCentreRegistrations.First(o => o.Time.CompareTo(provider.RangeEnd) == 0);

                                    LanvoTo.WebTime.Bocif.QueryContext.Entities.CostCentreRegistration.Delete(o =>
                                        o.ResourceMembershipId == unusedCcReg.ResourceMembershipId
                                        & o.Time == unusedCcReg.Time);
                                    costCentreRegistrations.Remove(unusedCcReg);
                                }
                            }
                        }
                    }
                }
                else if (costCentreHelper.AutoReturnToCostCentreHome(provider.AccountTime) && costCentreHelper.IsAutoRegistrationActive)
                {
                    // With auto registration active only the end of the workpass matters, not the
                    // stamp direction; the save and delete steps are the same as above.
                    if (DateTime.Now >= provider.End)
                    {
                        var tempCostCentreRegistrationList = costCentreRegistrations.Where(o => o.Time < provider.RangeEnd);
                        var costLast = tempCostCentreRegistrationList.HavingMaxOrDefault((a, b) => a.Time.CompareTo(b.Time));
                        if (costLast != null && costLast.ResourceMembershipId != costCentreHelper.HomeCostCentreId)
                        {
                            if (!costCentreRegistrations.Any(o => o.Time.CompareTo(provider.RangeEnd) == 0))
                            {
                                var newCCReg = LanvoTo.WebTime.Bocif.QueryContext.Entities.CostCentreRegistration.New();
                                newCCReg.Time = provider.RangeEnd;
                                newCCReg.ResourceMembershipId = costCentreHelper.HomeCostCentreId;
                                newCCReg.EmpId = costCentreHelper.EmployeeId;
                                newCCReg.Save();

                                var ccr = new CostCentreRegistration { Time = newCCReg.Time, ResourceMembershipId = newCCReg.ResourceMembershipId };
                                costCentreRegistrations.Add(ccr);
                            }
                        }
                        else if (costLast != null && costLast.ResourceMembershipId == costCentreHelper.HomeCostCentreId)
                        {
                            if (costCentreRegistrations.Any(o => o.Time.CompareTo(provider.RangeEnd) == 0)) // check that current cc reg exists for this employee with the same time
                            {
                                var unusedCcReg = costCentreRegistrations.First(o => o.Time.CompareTo(provider.RangeEnd) == 0);

                                LanvoTo.WebTime.Bocif.QueryContext.Entities.CostCentreRegistration.Delete(o =>
                                    o.ResourceMembershipId == unusedCcReg.ResourceMembershipId
                                    & o.Time == unusedCcReg.Time);
                                costCentreRegistrations.Remove(unusedCcReg);
                            }
                        }
                    }
                }
            }

            // Only the generated workpasses are returned; the original providers were changed in
            // place.
            return workPassList;
        }

        #endregion

        #region IContract Members

        string IContract.GetId()
        {
            // The IContract members are explicit implementations that forward to the base class
            // with the same arguments.
            return base.GetId();
        }

        RuleGroup[] IContract.GetCompatibleRules()
        {
            return base.GetCompatibleRules();
        }

        IRule[] IContract.GetRule(IntervalGroup group)
        {
            return base.GetRule(group);
        }

        ScheduleIntervalType[] IContract.GetIntervalsForGroup(IntervalGroup group)
        {
            return base.GetIntervalsForGroup(group);
        }

        int[] IContract.GetStandardIntervalsForGroup(IntervalGroup group)
        {
            return base.GetStandardIntervalsForGroup(group);
        }

        int[] IContract.GetManualTransactionAccounts()
        {
            return base.GetManualTransactionAccounts();
        }

        void IContract.SetStandardIntervalMap(Dictionary<LanvoTo.WebTime.Bocif.ScheduleStandardIntervalType, int> map)
        {
            base.SetStandardIntervalMap(map);
        }

        #endregion
    }
}
