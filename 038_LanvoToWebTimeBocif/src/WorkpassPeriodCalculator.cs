/*
 * Recalculates the workpasses of one employment over a finite period and writes only the
 * differences to the database. Calculate reads the effective schedule without on-call intervals,
 * adds placeholder workday rows for empty days and flags attested days, loads registrations and
 * manual transactions, and lets the contract build providers and work days and run its rules. The
 * providers are then merged, optionally given project and cost centre transactions, filtered, and
 * diff-saved as planned intervals and workpasses. CalculateOnCall runs the same pipeline for break
 * and on-call intervals and saves only the on-call results. The dictionaries _attestedDays and
 * _intersectingDays are filled by CreateAttestAndEmptyDays and then GetManualTransactions, and
 * DiffSaveNew reads them to refuse overwriting changed results on attested days, which it reports
 * through InvalidDays.
 */
namespace LanvoTo.WebTime.Bocif
{
    using System;
    using System.Globalization;
    using PRITANEX.Collections;
    using PRITANEX.Logger;
    using PRITANEX.Shared.Orm;
    using LanvoTo.Contracts;
    using Rule.Helpers;
    using entities = LanvoTo.Entities;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Calculates workpasses for a period.
    /// Will update account balance.
    /// </summary>
    /// <remarks>
    ///     Will update the account provider.
    /// </remarks>
    public class WorkpassPeriodCalculator
    {
        /// <summary>
        /// Copies the scope values into fields and replaces a null contract with NullContract, so
        /// every later _contract call has a target. The constructor already queries the database
        /// through GetCurrentAttendanceStatus, so it needs a usable QueryContext. EarliestWorkpass
        /// is fixed here as the period start; DateTime is a value type, so the later widening of
        /// _period in CalculateOnCall does not change it.
        /// </summary>
        public WorkpassPeriodCalculator(IContract contract,
            WorkpassCalculationScope scope,
            INamedDateSetProvider dateSetProvider,
            PointStatistics stats,
            OrganizationLicensing licence,
            DateTime contractStart)
        {
            _contract = contract ?? new NullContract();
            _registrationOptions = _contract.GetRegistrationOptions();
            _workDayOptions = _contract.GetWorkDayOptions();

            _employmentId = scope.EmploymentId;
            _employeeId = scope.EmployeeId;
            _primaryResourceMembershipId = scope.PrimaryResourceMembershipId;
            _period = scope.Period;
            _minWorkpassTime = scope.Period.Start;
            _scheduleEndDate = scope.ScheduleEndDate;
            _policy = scope.Policy;

            _dateSetProvider = dateSetProvider;
            _stats = stats;
            _isRemoveLookaHeadActive = scope.IsRemoveLookaHeadActive;
            _licence = licence;
            _contractStart = contractStart;

            _sickStatus = scope.AbsenceStatus;
            _workTimeReductionStatus = scope.WorkTimeReductionStatus;
            // AbsenceQueries is bound to the employment and reaches the contract only inside the
            // calculationData list built in Calculate.
            _sickQueries = new AbsenceQueries(_employmentId);
            // Null when the employment has no PlannedIntervalPeriod row; CalculateWorkpass
            // receives this field by ref and may replace it.
            _attendanceStatus = GetCurrentAttendanceStatus(_employmentId);
            _costCentreHelper = new CostCentreHelper();

        }

        /// <summary>
        /// True only after DiffSaveNew has checked at least one attested day and found a changed
        /// result; before any save _invalidDays is null and this returns false.
        /// </summary>
        public bool HasInvalidDays
        {
            get { return _invalidDays != null && _invalidDays.Count > 0; }
        }

        /// <summary>
        /// May be null, since the list is created only when DiffSaveNew runs with entries in
        /// _attestedDays. Days linked through _intersectingDays to an invalid day are included as
        /// well.
        /// </summary>
        public IEnumerable<DateTime> InvalidDays
        {
            get { return _invalidDays; }
        }

        /// <summary>
        /// Runs the full recalculation for _period. The order of steps matters:
        /// CreateAttestAndEmptyDays must create _attestedDays and _intersectingDays before
        /// GetManualTransactions adds to them and before AccountBalanceProvider receives
        /// _attestedDays, and the contract must have filled the provider collection before it is
        /// merged, filtered and saved. Each _stats.Record call marks a checkpoint, so the recorded
        /// markers show how far a run got.
        /// </summary>
        public void Calculate()
        {
            _stats.Record("C-IN");

            // Both ends must be set, because every query and loop below uses the concrete start
            // and end values.
            if (!_period.NullableStart.HasValue || !_period.NullableEnd.HasValue)
            {
                throw new InvalidOperationException("Calculation period cannot be infinite.");
            }

            #region Schedule

            var standardIntervalType = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);

            var onCallId = standardIntervalType.GetId(ScheduleStandardIntervalType.OnCallSchedule);

            var provider = new ContractScheduleProvider(_employmentId, _primaryResourceMembershipId, _dateSetProvider, _stats);
            // The schedule is read only up to the earlier of _scheduleEndDate and the period end;
            // for a period ending 31 Mar with a schedule end of 20 Mar, intervals are fetched up
            // to 20 Mar. On-call intervals are dropped here because CalculateOnCall handles them,
            // and Distinct with EffectiveScheduleIntervalComparer removes intervals that the
            // comparer treats as equal.
            var es = _contract.GetEffectiveSchedule(provider, _period.NullableStart.Value
                , (_scheduleEndDate < _period.NullableEnd.Value ? _scheduleEndDate : _period.NullableEnd.Value))
                .Where(o => o.IntervalStandardTypeId != onCallId).Distinct(EffectiveScheduleIntervalComparer.Instance)
                .ToList();

            _stats.Record("NES");


            #endregion

            #region Attested days and empty workdays

            // Must run first: it creates _attestedDays and _intersectingDays, which
            // GetManualTransactions reads and extends and which AccountBalanceProvider and
            // DiffSaveNew receive. It may also insert placeholder WorkDay rows and flag workpasses
            // before anything else is loaded.
            CreateAttestAndEmptyDays(_primaryResourceMembershipId, _period);

            _stats.Record("CED");

            #endregion

            #region LanvoTo.Contracts.Registration and manual balance transactions

            // Registrations in the period, or from the period start onward when remove-lookahead
            // is active, minus a leading run already attached to workpasses dated before the
            // period.
            var registrations = GetRegistrations();

            _stats.Record("R");

            // Besides loading the manual transactions, this links days whose transaction and
            // workpass dates differ in _intersectingDays and marks such workpasses when only one
            // of the two days is attested.
            var manualTransactions = GetManualTransactions();

            _stats.Record("MT");

            #endregion

            _accountBalanceProvider = new AccountBalanceProvider(_employmentId, _period, _attestedDays);

            _stats.Record("AB");

            // True when a stored WorkPass or WorkDay row of the primary membership has an account
            // date strictly between the period end and the next midnight; with an end of 31 Mar
            // 18:00 the window is 18:00 to 1 Apr 00:00. The negated value becomes the last
            // argument of CreateWorkDayCollection.
            var onCall = QueryContext.Entities.Workpass.Load(ed => ed.ResourceMembershipId == _primaryResourceMembershipId && (ed.Type == entities.WorkpassType.WorkPass || ed.Type == entities.WorkpassType.WorkDay)
                && ed.AccountDate > _period.End && ed.AccountDate < _period.End.AddDays(1d).Date).Any();

            // Filled by the provider collection during calculation; its intervals are appended to
            // the schedule intervals that DiffSaveInterval saves.
            var progress = new List<EffectiveScheduleInterval>();

            // The same collection is passed in both provider roles of the contract calls below, so
            // everything the contract creates ends up in workpassProviders.List.
            var workpassProviders = new ContractWorkpassProviderCollection(_primaryResourceMembershipId, es, progress, _dateSetProvider, _accountBalanceProvider);

            // The final false selects the regular pipeline; CalculateOnCall passes true and no
            // registrations or transactions.
            _contract.CreateWorkpassProviders(workpassProviders,
                workpassProviders,
                es,
                registrations,
                manualTransactions,
                _period,
                false);

            // Work days cover the whole period; the last flag is false when a workpass already
            // exists just after the period end, as found by the query above.
            var workDays = _contract.CreateWorkDayCollection(workpassProviders,
                workpassProviders,
                _period.Start,
                _period.End,
                true,
                !onCall);

            _stats.Record("WP");

            // An untyped list handed unchanged to CalculateWorkpass, PostWorkpassCreator and
            // CostCentreCalculation; the contract side reads these four objects out of it.
            var calculationData = new List<object>()
            {
                _sickStatus,
                _workTimeReductionStatus,
                _sickQueries,
                _costCentreHelper
            };
            DateTime? savedTo = null;
            LanvoTo.Contracts.AttendanceStatus attendanceStatus = null;

            // savedTo, when the contract sets it, becomes ResultExpiresAt; _attendanceStatus is
            // passed by ref so the contract can replace the status read in the constructor.
            _contract.CalculateWorkpass(calculationData, workpassProviders, workDays, _period.Start, _period.End, out savedTo, ref _attendanceStatus, _employmentId);

            _stats.Record("CALC");

            _contract.PostWorkpassCreator(calculationData, workpassProviders, workpassProviders, workDays, _period.Start, _period.End);

            _stats.Record("PCALC");

            // Providers with the same merge key are folded into one before any project or cost
            // centre transactions are added.
            var providers = MergeWorkpasses(workpassProviders.List);

            // Project reporting applies only when the licence both specifies and enables it.
            if (_licence.ProjectReportingSpecified && _licence.ProjectReporting)
            {
                // The newest duration-type progress that started before the period. It is dropped
                // when its To lies before the period start, while an open progress (To null) makes
                // the lifted comparison false and is kept, so its time can continue into this
                // period.
                var lastActivity = GetLastActivityProgress();

                if (lastActivity != null && lastActivity.To < _period.Start)
                {
                    lastActivity = null;
                }

                var activityReportingAndProgress = GetActivityProgress();

                if (activityReportingAndProgress.Any())
                {
                    _stats.Record("C");

                    foreach (var activityProgress in activityReportingAndProgress)
                    {
                        // A time-amount entry that starts on second zero is moved one second
                        // later, for example 08:00:00 becomes 08:00:01.
                        if (activityProgress.From.Second == 0 && activityProgress is ActivityProgressTimeAmount)
                        {
                            activityProgress.From = activityProgress.From.AddSeconds(1D);
                        }
                    }

                    // Uses the merged providers and the same collection, which creates new
                    // providers for time-amount entries.
                    this.ProjectActivityCalcAutomatic(activityReportingAndProgress, providers, workpassProviders, lastActivity, _period.Start);

                    _stats.Record("P");
                }
                else
                {
                    // Without any progress inside the period, a duration progress still running
                    // from before the period is credited alone, serving as both the list and the
                    // last entry.
                    if (lastActivity != null)
                    {
                        _stats.Record("C");

                        if (lastActivity.From.Second == 0 && lastActivity is ActivityProgressTimeAmount)
                        {
                            lastActivity.From = lastActivity.From.AddSeconds(1D);
                        }

                        this.ProjectActivityCalcAutomatic(new List<LanvoTo.Contracts.ActivityProgress> { lastActivity }, providers, workpassProviders, lastActivity, _period.Start);

                        _stats.Record("P");
                    }
                    else
                    {
                        _stats.Record("P");
                    }
                }

                // ProjectActivityCalcAutomatic appends providers to the list, so it is merged
                // again.
                providers = this.MergeWorkpasses(providers);
            }


            if (_licence.CostCentreReportingSpecified && _licence.CostCentreReporting)
            {
                // The helper must have the employment history, employee and home membership set
                // before IsCostCentreEnabled is asked about the period.
                _costCentreHelper.EmploymentHistory =
                    QueryContext.Entities.Employment.Load(o => o.Oid_EmploymentId == _employmentId).ToList();
                _costCentreHelper.EmployeeId = _employeeId;
                _costCentreHelper.HomeCostCentreId = _primaryResourceMembershipId;
                if (_costCentreHelper.IsCostCentreEnabled(_period))
                {
                    // Automatic cost centre registration is active exactly when the contract has
                    // at least one CostCentreRegistrationRule.
                    var rule = _contract.GetRule(IntervalGroup.CostCentreRegistrationRule).FirstOrNull();
                    if (rule == null)
                    {
                        _costCentreHelper.IsAutoRegistrationActive = false;
                    }
                    else
                    {
                        _costCentreHelper.IsAutoRegistrationActive = true;
                    }


                    var costCentreRegistrations = this.GetCostCentreRegistrations();
                    if (costCentreRegistrations != null && costCentreRegistrations.Any())
                    {
                        // The contract works on interfaces; its results are cast back to
                        // ContractWorkpassProvider, so a returned provider of any other type
                        // throws InvalidCastException here. The new providers are appended and
                        // then merged with the existing ones below.
                        var costCentreWorkpassProviders = _contract.CostCentreCalculation(calculationData, providers.Select(w => (IContractWorkpassProvider)w).ToList(),
                                   workpassProviders, workpassProviders,
                                   costCentreRegistrations, _period.Start, _period.End);
                        var costCentreProviders = costCentreWorkpassProviders.Select(w => (ContractWorkpassProvider)w).ToList();
                        providers.AddRange(costCentreProviders);

                        _stats.Record("CC");
                    }
                }

                providers = this.MergeWorkpasses(providers);
            }

            // The stored state for the period, the before side of the diff in DiffSaveNew; the
            // last argument is false here and true in CalculateOnCall.
            var currentState = new WorkpassState(_employmentId, registrations, manualTransactions, _period, _period, _isRemoveLookaHeadActive, false);

            _stats.Record("LS");

            // Keeps providers that account before the period end and are non-empty, empty workdays
            // or from border intervals. The ascending AccountTime order matters, because
            // GetSavePeriod reads the last element as the latest provider.
            var providersToSave = providers.Where(wp => wp.AccountTime < _period.End && (!wp.IsEmpty || wp.IsEmptyWorkday || wp.IsFromBorderInterval)).OrderBy((a, b) => a.AccountTime.CompareTo(b.AccountTime)).ToList();

            #region Fill empty workdays

            // An empty workday without transactions is dropped when another, non-empty provider
            // has a WorkpassTime on the same date; for example an empty workday accounted on 5 Mar
            // goes when a workpass starting 5 Mar 07:00 exists. The loop walks the separate list
            // empty, so removing from providersToSave does not disturb it.
            var empty = providersToSave.Where(wp => wp.IsEmptyWorkday && wp.ResultingTransactions == null).ToList();

            for (var i = 0; i < empty.Count(); i++)
            {
                if (providersToSave.Any(wp => wp.WorkpassTime.Date == empty[i].AccountTime.Date && !wp.IsEmptyWorkday))
                {
                    providersToSave.Remove(empty[i]);
                }
            }
            #endregion

            // The save range may end after the period, at the RangeEnd of the last provider.
            _savePeriod = GetSavePeriod(providersToSave, _period);

            // Copies of the schedule intervals that overlap the save range, plus the progress
            // intervals produced during calculation, form the target state for planned intervals.
            var updated = IntervalsToSave(es, _savePeriod);

            updated.AddRange(progress);

            // false selects all stored planned intervals except on-call and inquiry ones.
            DiffSaveInterval(updated, _savePeriod, false);
            _stats.Record("ES");

            // Under the Rescalculate policy DiffSaveNew may return before adding, removing or
            // updating any workpass when attested days changed; the planned intervals saved just
            // above stay written, and callers see the days through HasInvalidDays and InvalidDays.
            DiffSaveNew(currentState, providersToSave);

            _stats.Record("S");

            // Without a savedTo from the contract the result never expires.
            this._expiresAt = savedTo ?? DateTime.MaxValue;
            _attendanceStatus = attendanceStatus ?? _attendanceStatus;
        }

        /// <summary>
        /// Recalculates only on-call results. It widens _period in place to whole days, so 3 Mar
        /// 10:00 to 5 Mar 15:00 becomes 3 Mar 00:00 to 6 Mar 00:00 with endPoint 5 Mar 23:59:59,
        /// and later sets the end to endPoint; the properties and any later call on this instance
        /// see that changed period.
        /// </summary>
        public void CalculateOnCall()
        {
            if (!_period.NullableStart.HasValue || !_period.NullableEnd.HasValue)
            {
                throw new InvalidOperationException("Calculation period cannot be infinite.");
            }

            _period.Start = _period.Start.Date;
            _period.End = _period.End.AddDays(1d).Date;

            var endPoint = _period.End.AddSeconds(-1d);
            var standardIntervalType = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);

            var breakId = standardIntervalType.GetId(ScheduleStandardIntervalType.Break);
            var onCallId = standardIntervalType.GetId(ScheduleStandardIntervalType.OnCallSchedule);

            var provider = new ContractScheduleProvider(_employmentId, _primaryResourceMembershipId, _dateSetProvider, _stats);
            // Breaks are kept next to on-call intervals for the calculation, but only on-call
            // intervals are saved further down.
            var es = _contract.GetEffectiveSchedule(provider, _period.NullableStart.Value, _period.NullableEnd.Value)
                .Where(o => o.IntervalStandardTypeId == breakId || o.IntervalStandardTypeId == onCallId)
                .Distinct(EffectiveScheduleIntervalComparer.Instance, DumpEffectiveScheduleInterval)
                .ToList();

            _accountBalanceProvider = new AccountBalanceProvider(_employmentId, _period, _attestedDays);

            var progress = new List<EffectiveScheduleInterval>();

            var workpassProviders = new ContractWorkpassProviderCollection(_primaryResourceMembershipId, es, progress, _dateSetProvider, _accountBalanceProvider);

            // No registrations or manual transactions take part, and true selects the on-call
            // variant of provider creation.
            _contract.CreateWorkpassProviders(workpassProviders,
                workpassProviders,
                es,
                null,
                null, _period,
                true);

            // Work days run to endPoint, one second before the widened end.
            var workDays = _contract.CreateWorkDayCollection(workpassProviders,
                workpassProviders,
                _period.Start,
                endPoint,
                false,
                false);

            var providers = workpassProviders.List;
            var onCallProvidersCount = providers.Where(o => o.IsOnCall).Count();

            // The contract calculation and merge run only when at least one provider is on-call;
            // without one, nothing passes the on-call filter below and the diff can only remove
            // stored rows.
            if (onCallProvidersCount > 0)
            {
                // The first OnCallCalculationRule must be an OnCallRule: for any other type the as
                // cast yields null and the call below throws. The rule receives the resulting
                // intervals already stored for the employment's workpasses in the period, or from
                // its start onward with remove-lookahead.
                var onCallRule = _contract.GetRule(IntervalGroup.OnCallCalculationRule).FirstOrNull();
                if (onCallRule != null)
                {
                    PRITANEX.Shared.Orm.Predicate<entities.ResultingIntervals.Operands> exPred = o => o.WorkPassOrNull.AccountDate.InDateTimeRangeEndInclusive(_period) && o.WorkPassOrNull.ResourceMembership.Oid_EmploymentId == _employmentId;
                    if (_isRemoveLookaHeadActive) //Remove lookahead will affect onCalldays, so filter on Start of period
                    {
                        exPred = o => o.WorkPassOrNull.AccountDate >= _period.Start && o.WorkPassOrNull.ResourceMembership.Oid_EmploymentId == _employmentId;
                    }

                    var resultingIntervals = new List<ResultingInterval>();
                    // Each stored row maps its DefaultIntervalSubTypeId to IntervalStandardTypeId
                    // and keeps From, To, Length and the subtype.
                    resultingIntervals = QueryContext.Entities.ResultingIntervals.Load(exPred)
                        .Select(r => new ResultingInterval()
                        {
                            Start = r.From,
                            End = r.To,
                            Length = r.Length,
                            IntervalSubTypeId = r.IntervalSubTypeId,
                            IntervalStandardTypeId = r.DefaultIntervalSubTypeId
                        }).ToList();


                    (onCallRule as LanvoTo.Rule.OnCall.OnCallRule).SetPeriodResultingIntervals(resultingIntervals);
                }

                DateTime? savedTo = null;

                // Calculation data is null here, and the calculation runs to endPoint.
                _contract.CalculateWorkpass(null, workpassProviders, workDays, _period.Start, endPoint, out savedTo, ref _attendanceStatus, _employmentId);

                providers = MergeWorkpasses(providers);
            }

            // From here the stored state, the save filter and the save range use the end one
            // second before midnight.
            _period.End = endPoint;

            var currentState = new WorkpassState(_employmentId, null, null, _period, _period, _isRemoveLookaHeadActive, true);

            // With nothing stored for the period and no on-call provider there is nothing to diff,
            // so neither planned intervals nor workpasses are touched.
            if (!currentState.Workpasses.Any() && !providers.Any(o => o.IsOnCall))
            {
                return;
            }

            // Only on-call providers are saved, sorted by AccountTime for GetSavePeriod.
            var providersToSave = providers.Where(wp => wp.AccountTime < _period.End && wp.IsOnCall).OrderBy((a, b) => a.AccountTime.CompareTo(b.AccountTime)).ToList();

            _savePeriod = GetSavePeriod(providersToSave, _period);

            // Only on-call intervals are written; the breaks served the calculation alone.
            var updated = IntervalsToSave(es.Where(o => o.IntervalStandardTypeId == onCallId).ToList(), _savePeriod);

            updated.AddRange(progress);

            // true limits the diff to stored on-call intervals.
            DiffSaveInterval(updated, _savePeriod, true);

            DiffSaveNew(currentState, providersToSave);
        }

        /// <summary>
        /// Adds project account transactions in two passes. First, each time-amount progress gets a
        /// new provider from the collection with one transaction carrying its own TimeAmount.
        /// Second, for each day with providers that hold project transactions, duration entries are
        /// walked in list order: each is credited from its From until the next entry's From or its
        /// own To, whichever is earlier, and the final one up to its To or open-ended.
        /// AddProjectDurationTransactions limits the credit to the providers' project intervals.
        /// </summary>
        private void ProjectActivityCalcAutomatic(List<LanvoTo.Contracts.ActivityProgress> activityReportingAndProgress, List<ContractWorkpassProvider> workpassProviders, IContractWorkpassProviderCreator providerCreator, LanvoTo.Contracts.ActivityProgress lastActivity, DateTime periodStart)
        {
            if (activityReportingAndProgress.Count == 0 && lastActivity == null)
            {
                return;
            }

            // With no project accounts there is nothing to credit. With exactly one, projectId is
            // that account; with several it stays 0, which below means any of them.
            var projectIds = this._contract.GetProjectAccounts();
            var projectId = 0;
            if (projectIds.Count() == 0)
            {
                return;
            }

            if (projectIds.Count() == 1)
            {
                projectId = projectIds[0];
            }

            // Groups by accounting date the providers not built from manual transactions that
            // already carry a transaction on a project account.
            Dictionary<DateTime, List<IContractWorkpassProvider>> workpassProvidersDictionary = null;
            if (projectId == 0)
            {
                workpassProvidersDictionary = workpassProviders
                    .Where(w => w != null && !w.IsFromManualTransaction && w.ResultingTransactions != null && w.ResultingTransactions.Any(t => projectIds.Any(c => c == t.AccountId)))
                    .Select(r => new KeyValuePair<DateTime, IContractWorkpassProvider>(r.AccountTime.Date, r))
                    .Index(k => k.Key, k => k.Value);
            }
            else
            {
                workpassProvidersDictionary = workpassProviders
                    .Where(w => w != null && !w.IsFromManualTransaction && w.ResultingTransactions != null && w.ResultingTransactions.Any(t => t.AccountId == projectId))
                    .Select(r => new KeyValuePair<DateTime, IContractWorkpassProvider>(r.AccountTime.Date, r))
                    .Index(k => k.Key, k => k.Value);
            }

            // activityProgressLast is the entry whose time is being credited; i is where the next
            // day's scan resumes in the list.
            var activityProgressLast = lastActivity;
            int k1 = 0;
            int i = 0;

            foreach (var progress in activityReportingAndProgress.ToList())
            {
                //----------Time-----------
                if (progress is ActivityProgressTimeAmount)
                {

                    if (progress.From.Second == 0)
                    {
                        progress.From.AddSeconds(1D);
                    }

                    // providerCreator must be a ContractWorkpassProviderCollection for this cast.
                    // The new provider joins the list passed in, and its transaction uses the
                    // entry's From as both start and end, which AddProjectTransaction raises to
                    // the provider's AttendanceStart when that is later.
                    IContractWorkpassProvider contractWorkpassProvider = ((ContractWorkpassProviderCollection)providerCreator).CreateContractWorkpassProvider(
                        (ActivityProgressTimeAmount)progress);

                    workpassProviders.Add((ContractWorkpassProvider)contractWorkpassProvider);
                    AddProjectTransaction(
                        progress,
                        contractWorkpassProvider,
                        progress.From,
                        progress.From,
                        ((ActivityProgressTimeAmount)progress).TimeAmount,
                        false);

                    continue;
                }
            }

            // For each day, entries are read from index i. With no earlier entry and A (08:00 to
            // 10:00) and B (12:00, open) on 5 Mar: A only becomes the last entry; at B, start is
            // A.From 08:00 and end is the earlier of A.To and B.From, 10:00, so A gets 08:00 to
            // 10:00; after the list ends, B gets 12:00 to DateTime.MaxValue, which the project
            // intervals then clip.
            foreach (var date in workpassProvidersDictionary)
            {
                k1 = i;

                // Scanning stops at the first entry that starts after the next midnight or whose
                // credited range would end after it; i is then set to that index, so the next day
                // continues there with the same last entry.
                for (; k1 < activityReportingAndProgress.Count(); k1++)
                {
                    var prog = activityReportingAndProgress[k1];

                    //---------------------------Use duration in workpass-----------------------
                    if (prog is ActivityProgressUseDurationFromWorkPass)
                    {
                        // If the last entry ended before this day starts, credit begins at the
                        // current entry's From instead of the last entry's From.
                        var start = activityProgressLast != null ? (activityProgressLast.To < date.Key ? prog.From : activityProgressLast.From) : prog.From;
                        var end = activityProgressLast != null ? (activityProgressLast.To < prog.From ? activityProgressLast.To.Value : prog.From) : prog.From;

                        if (start > date.Key.AddDays(1))
                        {
                            break;
                        }

                        // Only a non-empty range that reaches into this day is credited.
                        if (start < end && end > date.Key)
                        {
                            this.AddProjectDurationTransactions(activityProgressLast, date.Value, start, end, projectId);
                        }

                        if (end > date.Key.AddDays(1))
                        {
                            break;
                        }

                        activityProgressLast = prog;
                        continue;
                    }
                    else if (!(prog is ActivityProgressTimeAmount))
                    {
                        // Time-amount entries fall through without changing activityProgressLast;
                        // any other progress type stops the calculation.
                        throw new NotSupportedException("This project type are not supported at this moment!");
                    }
                }

                i = k1;

                // Once the whole list is consumed, the last entry is credited on this day from its
                // From to its To, or to DateTime.MaxValue when open, unless it starts after the
                // next midnight, is empty or ends by this day's start.
                if (activityProgressLast != null && i == activityReportingAndProgress.Count())
                {
                    var start1 = activityProgressLast.From;
                    var end1 = activityProgressLast.To != null ? activityProgressLast.To.Value : DateTime.MaxValue;

                    if (start1 > date.Key.AddDays(1) || start1 >= end1 || end1 <= date.Key)
                    {
                        continue;
                    }

                    AddProjectDurationTransactions(activityProgressLast, date.Value, start1, end1, projectId);
                }
            }
        }

        /// <summary>
        /// Works out how much of start to end is covered by the providers' project intervals. It
        /// gathers the OptIntervals of transactions on projectId, or on any project account when
        /// projectId is 0; each must be an AccountTransactionWithOptIntervals, or the as cast
        /// yields null and SelectMany throws. Overlaps add for a positive Factor and subtract
        /// otherwise: 08:00 to 10:00 against 07:00 to 09:00 at factor 1 and 09:30 to 12:00 at
        /// factor -1 gives 1h minus 30m, 30 minutes.
        /// </summary>
        private void AddProjectDurationTransactions(LanvoTo.Contracts.ActivityProgress activityProgress, List<IContractWorkpassProvider> providers, DateTime start, DateTime end, int projectId)
        {
            ResultingIntervalOperand[] transactionResultingIntervalOperands;
            if (projectId != 0)
            {
                transactionResultingIntervalOperands = providers.SelectMany(r => r.ResultingTransactions).Where(t => t.AccountId == projectId).Select(at => at as AccountTransactionWithOptIntervals).SelectMany(o => o.OptIntervals).ToList().ToArray();
            }
            else
            {
                var projectIds = this._contract.GetProjectAccounts();
                transactionResultingIntervalOperands = providers.SelectMany(r => r.ResultingTransactions).Where(t => projectIds.Any(c => c == t.AccountId)).Select(at => at as AccountTransactionWithOptIntervals).SelectMany(o => o.OptIntervals).ToList().ToArray();
            }
            TimeSpan timeAmount = TimeSpan.Zero;

            for (int i = 0; i < transactionResultingIntervalOperands.Count(); i++)
            {
                var start_temp = start;
                var end_temp = end;
                // Operands entirely outside the range are skipped; one that only touches it,
                // ending exactly at start, gives a zero overlap.
                if (transactionResultingIntervalOperands[i].Start > end || transactionResultingIntervalOperands[i].End < start)
                {
                    continue;
                }

                // Clips the range to the operand on both sides before measuring the overlap.
                if (start < transactionResultingIntervalOperands[i].Start)
                {
                    start_temp = transactionResultingIntervalOperands[i].Start;
                }

                if (end > transactionResultingIntervalOperands[i].End)
                {
                    end_temp = transactionResultingIntervalOperands[i].End;
                }

                timeAmount += transactionResultingIntervalOperands[i].Factor > 0 ? end_temp - start_temp : -(end_temp - start_temp);
            }

            // A zero net amount, including full cancellation between positive and negative
            // operands, adds no transaction.
            if (timeAmount == TimeSpan.Zero)
            {
                return;
            }

            // The transaction goes to the first provider of the day; AddProjectTransaction ignores
            // the start passed here and recomputes it.
            AddProjectTransaction(activityProgress, providers.First(), start, end, timeAmount, isDuration: true);
        }

        /// <summary>
        /// Adds one transaction per account along the activity's parent chain to provider, each
        /// chain name mapped to an Activity-type account with that name. Duration transactions are
        /// opt-interval time accounts that get start to end as an operand; other transactions are
        /// ProjectAccountTransaction rows marked manual, whose amounts are summed when two chain
        /// entries map to the same account.
        /// </summary>
        private void AddProjectTransaction(
            LanvoTo.Contracts.ActivityProgress activityProgress,
            IContractWorkpassProvider provider,
            DateTime start,
            DateTime end,
            TimeSpan? span,
            bool isDuration,
            int? count = null)
        {
            var accounts = new Dictionary<int, LanvoTo.Contracts.AccountTransaction>();
            var activities = new Dictionary<int, string>();

            // The start argument is replaced by the later of provider.AttendanceStart and the
            // progress's From.
            if (provider.AttendanceStart > activityProgress.From)
            {
                start = provider.AttendanceStart;
            }
            else
            {
                start = activityProgress.From;
            }

            int id = 0;

            // Throws ArgumentException when the progress has no activity.
            if (!activityProgress.ActivityId.HasValue)
            {
                throw new ArgumentException("Det finns ingen aktivitet som hör ihop med projektet.");
            }

            id = activityProgress.ActivityId.Value;

            string projectName = null;
            // Walks from the activity to its parent activities. Where no further activity row is
            // found, the project name is used for the last id. Each name must match an account of
            // the Activity type the project tree gives its accounts, otherwise an exception is thrown.
            while (id > 0)
            {
                // The projection puts ParentActivityId into Id, so id moves to the parent on each
                // pass; Dictionary.Add throws on a repeated id, so a cycle in the parent chain
                // ends in an exception.
                ActivityName activity = QueryContext.Entities.Activity.Load<ActivityName>(
                    new EntityValues<entities.Activity.Operands>(
                        v => v.ParentActivityId | v.ActivityItem.Name),
                        a => a.Id == id,
                        null,
                        1,
                          null,
                        d => new ActivityName() { Id = (int)d[0], Name = (string)d[1], projectName = null })
                        .FirstOrNull();
                if (activity == null)
                {
                    projectName = QueryContext.Entities.Activity.Load(
                        new EntityValues<entities.Activity.Operands>(
                            v => v.Project.Name),
                        a => a.Id == id,
                        null,
                        1,
                        null,
                        d => (string)d[0]).FirstOrNull();
                    activities.Add(id, projectName);
                    break;
                }
                else
                {
                    activities.Add(id, activity.Name);
                    id = activity.Id;
                }
            }

            // lenght starts at the chain length and drops by one per entry, so it equals
            // activities.Count only for the first entry enumerated.
            int lenght = activities.Count;
            foreach (var act in activities)
            {
                var accountEntity = QueryContext.Entities.Account.Load(
                        o => o.DefaultAccountTypeId == EnumCache.Get<StandardAccountTypeEnumHandler>(false).GetId(StandardAccountType.Activity) && o.Name == act.Value).FirstOrNull();
                if (accountEntity == null)
                {
                    throw new ArgumentException("Det finns inget konto som hör ihop med aktivitet/projekt " + act.Value);
                }

                if (!accounts.ContainsKey(accountEntity.Id.Value))
                {
                    if (isDuration)
                    {
                        accounts.Add(accountEntity.Id.Value, AccountTransactionWithOptIntervals.CreateTimeAccount(accountEntity.Id.Value, activityId: act.Key, time: start));
                    }
                    else
                    {
                        // For time-amount or unit transactions a new account entry is created when
                        // a span is given or for the first entry enumerated; otherwise that
                        // account is not booked.
                        if (span != null || lenght == activities.Count)
                        {
                            accounts.Add(accountEntity.Id.Value, new ProjectAccountTransaction()
                            {
                                AccountId = accountEntity.Id.Value,
                                TimeAmount = span,
                                UnitAmount = count,
                                ActivityId = act.Key,
                                Time = start,
                                IsManual = true
                            });
                        }
                    }
                }
                else
                {
                    // When a later chain entry maps to an account already booked, its count, or
                    // else its span, is added to that account's amount and the entry stays manual.
                    if (!isDuration)
                    {
                        if (count != null)
                        {
                            accounts[accountEntity.Id.Value].UnitAmount = accounts[accountEntity.Id.Value].UnitAmount + (int?)count;
                        }
                        else
                        {
                            accounts[accountEntity.Id.Value].TimeAmount = accounts[accountEntity.Id.Value].TimeAmount + (TimeSpan?)span;

                        }

                        accounts[(int)accountEntity.Id.Value].IsManual = true;
                    }
                }

                // Each duration account, new or already booked by an earlier chain entry, gets the
                // credited range as one operand with factor 1 and the given span as its length.
                if (isDuration)
                {
                    ((AccountTransactionWithOptIntervals)accounts[(int)accountEntity.Id.Value]).Add(
                        new ResultingIntervalOperand()
                        {
                            Start = start,
                            End = end,
                            Factor = 1,
                            Length = span
                        });
                }

                lenght--;
            }

            // Transactions are attached only after the whole chain resolved, so a missing activity
            // or account throws before the provider is changed.
            foreach (var accountTransaction in accounts.Values)
            {
                provider.AddAccountTransaction(accountTransaction);
            }
        }

        /// <summary>
        /// Attaches each time-amount progress to the first provider whose AccountTime falls on the
        /// same calendar day as the progress's From, or lets the collection create and add a new
        /// provider for it.
        /// </summary>
        private void ProjectCreateWorkpassProviders(ContractWorkpassProviderCollection workpassProviderCollection, List<LanvoTo.Contracts.ActivityProgress> activityReportingAndProgress)
        {
            var activityReportingAndProgress1 = activityReportingAndProgress.Where(p => p is ActivityProgressTimeAmount).ToList();
            foreach (ActivityProgressTimeAmount activityProgressTimeAmount in activityReportingAndProgress1)
            {
                var workpassProvider = workpassProviderCollection.Items.Where(o => IsTheSameDay(o.AccountTime, activityProgressTimeAmount.From)).FirstOrNull();

                if (workpassProvider != null)
                {
                    workpassProvider.AddProjectActivityProgressTimeAmount(activityProgressTimeAmount);
                }
                else
                {
                    workpassProviderCollection.Add(workpassProviderCollection.CreateContractWorkpassProvider(activityProgressTimeAmount));
                }
            }
        }
        /// <summary>
        /// Same calendar date by year and day of year; 5 Mar 00:00 and 5 Mar 23:59 match, 5 Mar and
        /// 6 Mar do not.
        /// </summary>
        private bool IsTheSameDay(DateTime date1, DateTime date2)
        {
             return date1.Year == date2.Year && date1.DayOfYear == date2.DayOfYear;
        }

        /// <summary>
        /// Returns new interval objects for the intervals that overlap providerPeriod with strict
        /// comparisons, so an interval ending exactly at the period start is left out. The copies
        /// carry only the listed properties.
        /// </summary>
        private List<EffectiveScheduleInterval> IntervalsToSave(List<EffectiveScheduleInterval> updated, ViewPeriod providerPeriod)
        {
            var filteredIntervals = updated.Where(es => es.End > providerPeriod.Start && es.Start < providerPeriod.End).ToList();
            return filteredIntervals.Select(es => new EffectiveScheduleInterval
            {
                End = es.End,
                Start = es.Start,
                Length = es.Length,
                IntervalStandardTypeId = es.IntervalStandardTypeId,
                IntervalSubTypeId = es.IntervalSubTypeId,
                IsInvoluntarySwap = es.IsInvoluntarySwap,
                IsSwap = es.IsSwap,
                ResourceMembershipId = es.ResourceMembershipId,
            }).ToList();
        }

        /// <summary>
        /// Brings the stored planned intervals of the employment in line with updated. Stored rows
        /// are loaded for update; intervals the comparer finds only in the store are deleted, ones
        /// found only in updated are inserted, and equal ones are left as they are.
        /// </summary>
        private void DiffSaveInterval(List<EffectiveScheduleInterval> updated, ViewPeriod providerPeriod, bool onCallOnly)
        {
            var standardIntervalType = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);

            Func<entities.PlannedIntervals, EffectiveScheduleInterval> selector = i => new EffectiveScheduleInterval
            {
                ResourceMembershipId = i.ResourceMembershipId,
                IntervalSubTypeId = i.IntervalSubTypeId,
                IntervalStandardTypeId = i.DefaultIntervalSubTypeId,
                Start = i.From,
                End = i.To,
                Length = i.Length,
                IsSwap = i.IsSwap,
                IsInvoluntarySwap = i.IsInvoluntary
            };

            var onCallId = standardIntervalType.GetId(ScheduleStandardIntervalType.OnCallSchedule);
            var inquiryId = standardIntervalType.GetId(ScheduleStandardIntervalType.Inquiry);
            PRITANEX.Shared.Orm.Predicate<entities.PlannedIntervals.Operands> exPlan = null;

            // The on-call branch takes only on-call intervals and the other branch everything but
            // on-call and inquiry intervals, so each run leaves the other's intervals alone and
            // inquiry intervals are never touched here. With remove-lookahead the range becomes
            // everything from its start onward.
            if (onCallOnly)
            {
                exPlan = o => o.Oid_EmploymentId == _employmentId && o.From.InDateTimeRange(providerPeriod) && o.DefaultIntervalSubTypeId == onCallId;
                if (_isRemoveLookaHeadActive)
                {
                    exPlan = o => o.Oid_EmploymentId == _employmentId && o.From >= providerPeriod.Start && o.DefaultIntervalSubTypeId == onCallId;
                }
            }
            else
            {
                exPlan = o => o.Oid_EmploymentId == _employmentId && o.From.InDateTimeRange(providerPeriod) && o.DefaultIntervalSubTypeId != onCallId && o.DefaultIntervalSubTypeId != inquiryId;
                if (_isRemoveLookaHeadActive)
                {
                    exPlan = o => o.Oid_EmploymentId == _employmentId && o.From >= providerPeriod.Start && o.DefaultIntervalSubTypeId != onCallId && o.DefaultIntervalSubTypeId != inquiryId;
                }
            }

            var currentIntervals = QueryContext.Entities.PlannedIntervals
                .LoadForUpdate(exPlan)
                .ToList();

            _stats.Record("LES");

            // Target intervals starting before the range start are not compared, matching the
            // stored side, which holds only intervals starting in or after the range start.
            var comparer = SetComparer.Create(currentIntervals,
                updated.Where(e => e.Start >= providerPeriod.Start),
                selector,
                o => o,
                EffectiveScheduleIntervalComparer.Instance,
                DuplicatePolicy.Last);

            // Lock all plans for update.

            foreach (var removed in comparer.Removed)
            {
                removed.Delete();
            }

            foreach (var added in comparer.Added)
            {
                var newPlan = QueryContext.Entities.PlannedIntervals.New();
                newPlan.Oid_EmploymentId = _employmentId;
                newPlan.ResourceMembershipId = added.ResourceMembershipId;
                newPlan.IntervalSubTypeId = added.IntervalSubTypeId;
                // An interval without a standard type is stored as WorkingTime.
                newPlan.DefaultIntervalSubTypeId = added.IntervalStandardTypeId ?? standardIntervalType.GetId(ScheduleStandardIntervalType.WorkingTime);
                newPlan.From = added.Start;
                // DateTime.MaxValue is stored as the entity's own maximum timestamp.
                newPlan.To = added.End == DateTime.MaxValue ? entities.TsDateTime.MaxValue : added.End;
                newPlan.IsSwap = added.IsSwap;
                newPlan.IsInvoluntary = added.IsInvoluntarySwap;
                newPlan.Length = added.Length;
                newPlan.Save();
            }
        }

        private void DumpEffectiveScheduleInterval(EffectiveScheduleInterval d)
        {
        }

        /// <summary>
        /// Gets all active cost centre registrations that intersects the calculation period.
        /// </summary>
        /// <returns></returns>
        private List<LanvoTo.Contracts.CostCentreRegistration> GetCostCentreRegistrations()
        {
            // The range starts at the period start unless an earlier registration exists.
            ViewPeriod searchRange = new ViewPeriod(this._period.NullableStart, this._period.NullableEnd);

            var latest = QueryContext.Entities.CostCentreRegistration.Load(
                              o =>
                                  o.EmpId == this._employeeId
                                  &&
                                  o.Time < this._period.Start
                                  ,
                              s => s.Time.Descending(), 1).FirstOrNull();

            // Moves the range start to one minute before the newest registration preceding the
            // period, so that registration is included; one at 28 Feb 22:00 for a period from 1
            // Mar gives a start of 28 Feb 21:59.
            if (latest != null)
            {
                searchRange.Start = latest.Time.Subtract(TimeSpan.FromMinutes(1D));
            }

            // Results are ordered by time, with the range end included.
            var cc =
                QueryContext.Entities.CostCentreRegistration.Load(
                    o =>
                        o.EmpId == this._employeeId
                        &&
                        o.Time.InDateTimeRangeEndInclusive(searchRange)
                    ,
                    s => s.Time.Ascending())
                    .Select(a => new LanvoTo.Contracts.CostCentreRegistration()
                    {
                        ResourceMembershipId = a.ResourceMembershipId,
                        Time = a.Time
                    })
                    .ToList();

            return cc;
        }

        /// <summary>
        /// Loads the period's project progress entries that have an activity and no unit amounts,
        /// ordered by From; ProjectActivityCalcAutomatic relies on this order when it credits each
        /// entry up to the next one's From.
        /// </summary>
        private List<LanvoTo.Contracts.ActivityProgress> GetActivityProgress()
        {
            ViewPeriod searchRange = new ViewPeriod(this._period.NullableStart, this._period.NullableEnd);
            // Drops the whole seconds of the start, so an entry at 08:15:00 is found for a period
            // starting 08:15:42.
            searchRange.Start = searchRange.Start.AddSeconds(-searchRange.Start.Second);

            var activityProgress =
                QueryContext.Entities.ProjectReporting.Load(
                    o =>
                        o.ResourceMembershipOId == this._primaryResourceMembershipId
                        && o.ActivityId != null
                        && o.UnitAmount == null
                        && o.SecondUnitAmount == null
                        && o.From.InDateTimeRangeEndInclusive(searchRange)
                    ,
                    s => s.From.Ascending())
                    .Select(a => this.Create(a))
                    .ToList();

            return activityProgress;
        }

        /// <summary>
        /// Returns the newest entry with an activity and neither time nor unit amount that starts
        /// before the period, or null; Create therefore always turns it into a duration progress.
        /// </summary>
        private LanvoTo.Contracts.ActivityProgress GetLastActivityProgress()
        {
            ViewPeriod searchRange = new ViewPeriod(this._period.NullableStart, this._period.NullableEnd);

            var activityProgress =
                    QueryContext.Entities.ProjectReporting.Load(
                        o =>
                            o.ResourceMembershipOId == this._primaryResourceMembershipId
                            && o.ActivityId != null
                            && o.TimeAmount == null
                            && o.UnitAmount == null
                            && o.From < this._period.Start
                        ,
                        s => s.From.Descending(), 1)
                        .Select(a => this.Create(a))
                        .FirstOrNull();

            return activityProgress;
        }

        /// <summary>
        /// Entries with a TimeAmount become time-amount progress; all others become progress that
        /// takes its duration from the workpass. The entity must have an Id.
        /// </summary>
        private LanvoTo.Contracts.ActivityProgress Create(entities.ProjectReporting entity)
        {
            if (entity.TimeAmount != null)
            {
                return new ActivityProgressTimeAmount
                {
                    activityProgessId = entity.Id.Value,
                    ActivityId = entity.ActivityId,
                    From = entity.From,
                    To = entity.To,
                    TimeAmount = entity.TimeAmount.Value,
                    IsDeleted = false
                };
            }
            else
            {
                return new ActivityProgressUseDurationFromWorkPass()
                {
                    activityProgessId = entity.Id.Value,
                    ActivityId = entity.ActivityId,
                    From = entity.From,
                    To = entity.To,
                    IsDeleted = false
                };
            }
        }

        /// <summary>
        /// Loads the employee's registrations under an exclusive table lock, ordered by time, then
        /// drops the leading ones that belong to a workpass of the primary membership dated before
        /// the period.
        /// </summary>
        private List<LanvoTo.Contracts.Registration> GetRegistrations()
        {
            ViewPeriod searchRange = new ViewPeriod(this._period.NullableStart, this._period.NullableEnd);

            PRITANEX.Shared.Orm.Predicate<entities.Registration.Operands> exRegistrationPred = o => o.EmpId == this._employeeId
               && o.Time.InDateTimeRangeEndInclusive(searchRange);
            if (_isRemoveLookaHeadActive)
            {
                exRegistrationPred = o => o.EmpId == this._employeeId
                   && o.Time >= searchRange.Start;
            }

            // Manual In and Out fill Direction, assumed In and Out fill AssumedDirection, and each
            // of these properties is None otherwise.
            var manualRegistrations =
                QueryContext.Entities.Registration.Load(
                    exRegistrationPred,
                    TableLock.ExclusiveLock,
                    s => s.Time.Ascending())
                    .Select(r => new LanvoTo.Contracts.Registration()
                    {
                        RegistrationId = r.Id.Value,
                        IsDeleted = r.Deleted,
                        Time = r.Time,
                        ReasonId = r.ReasonId,
                        Direction = r.Direction == entities.RegistrationDirection.ManualIn ? RegistrationDirection.In : (r.Direction == entities.RegistrationDirection.ManualOut ? RegistrationDirection.Out : RegistrationDirection.None),
                        AssumedDirection = r.Direction == entities.RegistrationDirection.AssumedIn ? RegistrationDirection.In : (r.Direction == entities.RegistrationDirection.AssumedOut ? RegistrationDirection.Out : RegistrationDirection.None),
                        WorkpassId = r.WorkPassId,
                    })
                    .ToList();

            var forget = new List<LanvoTo.Contracts.Registration>();

            // Walks in time order and stops at the first registration whose workpass is dated on
            // or after the period start; a registration without such a workpass neither stops the
            // walk nor is removed. For a period from 1 Mar, a 00:30 registration attached to a
            // workpass dated 28 Feb is removed.
            foreach (var registration in manualRegistrations)
            {
                var workpass = QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == this._primaryResourceMembershipId &&
                    o.Id == registration.WorkpassId).FirstOrNull();
                if (workpass != null)
                {
                    if (!(workpass.AccountDate < _period.NullableStart.Value))
                    {
                        break;
                    }

                    forget.Add(registration);
                }
            }
            // Removal happens after the walk because a list cannot change while foreach enumerates
            // it.
            foreach (var item in forget)
            {
                manualRegistrations.Remove(item);
            }
            return manualRegistrations;
        }

        /// <summary>
        /// Loads manual account transactions of the primary membership and checks each one whose
        /// workpass is dated on another calendar day. Such a pair of days is linked in
        /// _intersectingDays, and when only one of the two is attested both are treated as attested
        /// and the workpass is marked InvalidAttestation right away.
        /// </summary>
        private List<LanvoTo.Contracts.AccountTransaction> GetManualTransactions()
        {
            ViewPeriod searchRange = new ViewPeriod(this._period.NullableStart, this._period.NullableEnd);
            PRITANEX.Shared.Orm.Predicate<entities.AccountTransaction.Operands> exTransactionPred = o => o.ResourceMembershipId == this._primaryResourceMembershipId
               && o.TransactionTime.InDateTimeRangeEndInclusive(searchRange);
            if (_isRemoveLookaHeadActive)
            {
                exTransactionPred = o => o.ResourceMembershipId == this._primaryResourceMembershipId
                   && o.TransactionTime >= searchRange.Start;
            }

            // Amounts on unit accounts become UnitAmount; all others are seconds, so 5400 becomes
            // a TimeAmount of 1h30m.
            var transactions = QueryContext.Entities.AccountTransaction.Load(exTransactionPred,
                    s => s.TransactionTime.Ascending(),
                    i => i.Account)
                    .Select(a => new LanvoTo.Contracts.AccountTransaction()
                    {
                        ResourceMembershipId = a.ResourceMembershipId,
                        TransactionId = a.Id.Value,
                        AccountId = a.AccountId,
                        IsManual = true,
                        Time = a.TransactionTime,
                        UnitAmount = a.Account.Unit == entities.AccountUnit.Unit ? (int?)a.Amount : null,
                        TimeAmount = a.Account.Unit == entities.AccountUnit.Unit ? null : (TimeSpan?)TimeSpan.FromSeconds(a.Amount),
                        WorkpassId = a.WorkPassId
                    })
                    .ToList();

            foreach (var accountTransaction in transactions)
            {
                // Finds the transaction's workpass only if its account date is before the
                // transaction's date or on or after the next midnight; a transaction at 1 Mar
                // 23:30 on a workpass dated 2 Mar matches.
                var wp = QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == this._primaryResourceMembershipId && o.Id == accountTransaction.WorkpassId && (o.AccountDate < accountTransaction.Time.Date || o.AccountDate >= accountTransaction.Time.AddDays(1D).Date)).FirstOrNull();
                if (wp != null)
                {
                    // The first link recorded for a transaction date wins.
                    if (!this._intersectingDays.ContainsKey(accountTransaction.Time.Date))
                    {
                        this._intersectingDays.Add(accountTransaction.Time.Date, wp.AccountDate.Value.Date);
                    }

                    if (this._attestedDays.ContainsKey(accountTransaction.Time.Date))
                    {
                        // A workpass day without an entry is given the opposite flag, so the
                        // comparison below always marks the pair.
                        if (!this._attestedDays.ContainsKey(wp.AccountDate.Value.Date))
                        {
                            this._attestedDays.Add(wp.AccountDate.Value.Date, !this._attestedDays[accountTransaction.Time.Date]);
                        }

                        // Both days become attested, so DiffSaveNew checks both, and the workpass
                        // status and error text are written at once; an existing
                        // InvalidAttestation keeps its text with the new line appended once.
                        if (this._attestedDays[wp.AccountDate.Value.Date] != this._attestedDays[accountTransaction.Time.Date])
                        {
                            string desc = string.Format("Den här arbetsdagen har beroende på {0:yyyymmdd} och kan inte sparas om attesteringar finns på någon av dagarna.", accountTransaction.Time.Date.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern));

                            _attestedDays[wp.AccountDate.Value.Date] = true;
                            _attestedDays[accountTransaction.Time.Date] = true;

                            if (wp.Status != entities.WorkpassStatus.InvalidAttestation)
                            {
                                wp.Status = entities.WorkpassStatus.InvalidAttestation;
                                wp.ErrorText = desc;
                            }
                            else
                            {
                                wp.ErrorText = this.ConcatViolationDescription(wp.ErrorText, desc);
                            }

                            var setters = new List<Setter<entities.Workpass.Operands>>(2);

                            setters.Add(s => s.Status.Assign(wp.Status));
                            setters.Add(s => s.ErrorText.Assign(wp.ErrorText));

                            QueryContext.Entities.Workpass.Update(o => o.Id == wp.Id.Value, setters.ToArray());
                        }
                    }
                }
            }

            return transactions;
        }

        /// <summary>
        /// Builds the status from the first PlannedIntervalPeriod row of the employment, with the
        /// time of the newest registration found for it or a fixed default date when none exists;
        /// null without such a row. The stored status values are cast straight to Availability.
        /// </summary>
        private LanvoTo.Contracts.AttendanceStatus GetCurrentAttendanceStatus(int employmentId)
        {
              var status = QueryContext.Entities.PlannedIntervalPeriod.Load(o => o.Oid_EmploymentId == employmentId);
              var pi = status.FirstOrNull();
              if (pi != null)
              {
                  var lastWorkPass = QueryContext.Entities.Registration.Load(o => o.Emp.EmploymentOIDByEmpId.Id == employmentId, 
                      s => s.Time.Descending(), 1).FirstOrNull();
                  var attendanceStatus = new LanvoTo.Contracts.AttendanceStatus()
                  {
                      Availability = (LanvoTo.Contracts.Availability)pi.CurrentAttendanceStatus,
                      IntervalSubtypeId = pi.CurrentAttendanceIntervalId,
                      ExpectedAvailability = (LanvoTo.Contracts.Availability)pi.ExpectedAttendanceStatus,
                      ExpectedChange = pi.ExpectedAttendanceChange,
                      ExpectedIntervalSubTypeId = pi.ExpectedAttendanceIntervalId,
                      LastRegistrationDate = lastWorkPass != null ? lastWorkPass.Time : new DateTime(2000, 01, 01)
                  };
                  return attendanceStatus;
              }
              return null;
        }

        /// <summary>
        /// Loaded from EnumCache on first use and kept for the instance.
        /// </summary>
        private ScheduleStandardIntervalTypeEnumHandler StandardIntervalType
        {
            get
            {
                if (object.ReferenceEquals(this.standardIntervalType, null))
                {
                    this.standardIntervalType = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);
                }

                return this.standardIntervalType;
            }
        }

        private int GetStandardIntervalTypeId(ScheduleStandardIntervalType standardIntervalType)
        {
            return this.StandardIntervalType.GetId(standardIntervalType);
        }

        /// <summary>
        /// Returns the ids of AdditionalTime and Break, in that order.
        /// </summary>
        private List<int> GetStandardIntervalTypeIds()
        {
            var data = new List<int>();

            var standardIntervalType = this.StandardIntervalType;

            data.Add(standardIntervalType.GetId(ScheduleStandardIntervalType.AdditionalTime));
            data.Add(standardIntervalType.GetId(ScheduleStandardIntervalType.Break));

            return data;
        }

        /// <summary>
        /// Folds providers with the same merge key into the first one seen, which MergeWith changes
        /// in place; the others are left out of the result. Callers sort afterwards where order
        /// matters.
        /// </summary>
        private List<ContractWorkpassProvider> MergeWorkpasses(List<ContractWorkpassProvider> providers)
        {
            var data = new Dictionary<WorkpassKey, ContractWorkpassProvider>(WorkpassKeyComparer.MergeInstance);
            ContractWorkpassProvider existingProvider;
            WorkpassKey key;

            foreach (var contractWorkpassProvider in providers)
            {
                key = WorkpassKeyComparer.GetMergeKeyFromProvider(contractWorkpassProvider);

                if (data.TryGetValue(key, out existingProvider))
                {
                    existingProvider.MergeWith(contractWorkpassProvider);
                }
                else
                {
                    data.Add(key, contractWorkpassProvider);
                }
            }

            return data.Values.ToList();
        }

        /// <summary>
        /// Gets the save period.
        /// </summary>
        /// <param name="providersToSave">The providers to save.</param>
        /// <param name="calcPeriod">The calc period.</param>
        /// <returns>Returns a view period record</returns>
        private ViewPeriod GetSavePeriod(List<ContractWorkpassProvider> providersToSave, ViewPeriod calcPeriod)
        {
            // Starts with the calculation end and moves to the RangeEnd of the last provider when
            // that is later. The list must be sorted by AccountTime, since the last provider is
            // taken as the latest, not the one with the largest RangeEnd. With an end of 31 Mar
            // 00:00 and a last RangeEnd of 31 Mar 06:00, the range ends at 06:00; with an empty
            // list it ends at 31 Mar 00:00.
            DateTime savePeriodEnd = calcPeriod.End;
            if (providersToSave.Count > 0)
            {
                var lastProvider = providersToSave[providersToSave.Count - 1];
                if (lastProvider.RangeEnd > savePeriodEnd)
                {
                    savePeriodEnd = lastProvider.RangeEnd;
                }
            }

            var ret = new ViewPeriod()
            {
                Start = calcPeriod.Start,
                StartSpecified = calcPeriod.StartSpecified,
                End = savePeriodEnd,
                EndSpecified = true,
            };
            return ret;
        }

        /// <summary>
        /// Sets the Time of each calculated resulting transaction to its provider's Start; project
        /// transactions, opt-interval transactions and any equal to one of the provider's manual
        /// transactions keep their time.
        /// </summary>
        private void SetResultingTransactionTime(List<ContractWorkpassProvider> providersToSave)
        {
            foreach (var provider in providersToSave)
            {
                if (provider.ResultingTransactions != null)
                {
                    var resultingTransactionsManual = provider.ResultingTransactions.Where(rt => !(rt is ProjectAccountTransaction) && !(rt is AccountTransactionWithOptIntervals) && !provider.ManualTransactions.Any(m => m.Equals(rt))).ToList();
                    resultingTransactionsManual.ForEach(rt => rt.Time = provider.Start);
                }
            }
        }

        /// <summary>
        /// Saves the result to database.
        /// </summary>
        /// <param name="currentState">Current state represented by a list of workpasses for a period.</param>
        /// <param name="providersToSave">List of workpasses models to save.</param>
        private bool DiffSaveNew(WorkpassState currentState, List<ContractWorkpassProvider> providersToSave)
        {
            // Runs first, so the comparison and the saved results see the adjusted times.
            SetResultingTransactionTime(providersToSave);

            // Becomes true when at least one day in the range is attested; only then are invalid
            // days skipped while saving.
            var attestedDays = false;

            if (_attestedDays.Any())
            {
                _stats.Record("DS_AT_IN");

                var startDay = _period.Start;
                var endDay = _period.End;
                // The loop below runs from 0 to days.Days inclusive and indexes _attestedDays[day]
                // directly, so every date from _period.Start.Date through _period.End.Date must
                // have an entry; CreateAttestAndEmptyDays adds one per day over that same range.
                // Example: Start 1 Mar 08:00 and End 3 Mar 00:00 give days.Days = 2, so the loop
                // checks 1, 2 and 3 Mar.
                var days = endDay.Date - startDay.Date;
                var day = startDay.Date;
                _invalidDays = new List<DateTime>();
                // Transactions with an ActivityId, which the project step sets, are left out on
                // both sides, so project time alone never makes an attested day invalid. Current
                // results are keyed by WorkpassTime date, stored ones by account date.
                var currentWorkpassTransactions = providersToSave.Where(w => w != null && w.ResultingTransactions != null).Select(r => new KeyValuePair<DateTime, List<LanvoTo.Contracts.AccountTransaction>>(r.WorkpassTime.Date, r.ResultingTransactions.Where(t => t.ActivityId == null).ToList())).Index(k => k.Key, k => k.Value);

                var previousWorkpassTransactions = currentState.WorkpassResults.Where(w => w != null && w.ResultingTransactions != null).Select(r => new KeyValuePair<DateTime, List<LanvoTo.Contracts.AccountTransaction>>(r.Workpass.AccountDate.Date, r.ResultingTransactions.Where(t => t.ActivityId == null).ToList())).Index(k => k.Key, k => k.Value);
                for (int i = 0; i <= days.Days; i++)
                {
                    if (this._attestedDays[day])
                    {
                        attestedDays = true;
                        // The lists grouped under the day, or empty when the day has none.
                        var currentTransaction = currentWorkpassTransactions.GetArrayOrEmpty(day);
                        var previousTransaction = previousWorkpassTransactions.GetArrayOrEmpty(day);
                        var accountsCurrent = new Dictionary<int, long>();
                        var accountsPrevious = new Dictionary<int, long>();

                        // Sums per account, time in whole seconds and units as counts; two time
                        // transactions of 30 and 15 minutes on one account give 2700.
                        for (var k = 0; k < currentTransaction.Count(); k++)
                        {
                            var currentTransactions = currentTransaction[k];

                            for (var l = 0; l < currentTransactions.Count(); l++)
                            {
                                if (accountsCurrent.ContainsKey(currentTransactions[l].AccountId))
                                {
                                    accountsCurrent[currentTransactions[l].AccountId] = accountsCurrent[currentTransactions[l].AccountId] + (!currentTransactions[l].IsUnitAmount ? (long)currentTransactions[l].TimeAmount.Value.TotalSeconds : currentTransactions[l].UnitAmount.Value);
                                }
                                else
                                {
                                    accountsCurrent.Add(currentTransactions[l].AccountId, (!currentTransactions[l].IsUnitAmount ? (long)currentTransactions[l].TimeAmount.Value.TotalSeconds : currentTransactions[l].UnitAmount.Value));
                                }
                            }
                        }

                        for (var k = 0; k < previousTransaction.Count(); k++)
                        {
                            var currentTransactions = previousTransaction[k];

                            for (var l = 0; l < currentTransactions.Count(); l++)
                            {
                                if (accountsPrevious.ContainsKey(currentTransactions[l].AccountId))
                                {
                                    accountsPrevious[currentTransactions[l].AccountId] = accountsPrevious[currentTransactions[l].AccountId] + (!currentTransactions[l].IsUnitAmount ? (long)currentTransactions[l].TimeAmount.Value.TotalSeconds : currentTransactions[l].UnitAmount.Value);
                                }
                                else
                                {
                                    accountsPrevious.Add(currentTransactions[l].AccountId, (!currentTransactions[l].IsUnitAmount ? (long)currentTransactions[l].TimeAmount.Value.TotalSeconds : currentTransactions[l].UnitAmount.Value));
                                }
                            }
                        }

                        // A day with no transactions on either side stays valid; the day is
                        // advanced here because continue skips the step at the loop end.
                        if (accountsCurrent.Count() == 0 && accountsPrevious.Count() == 0)
                        {
                            day = day.AddDays(1D);
                            continue;
                        }

                        // A different number of accounts makes the day invalid.
                        if (accountsCurrent.Count() != accountsPrevious.Count())
                        {
                            this._invalidDays.Add(day);
                        }
                        else
                        {
                            var hasInvalidDifferance = false;
                            foreach (var acc in accountsCurrent)
                            {
                                if (!accountsPrevious.ContainsKey(acc.Key))
                                {
                                    hasInvalidDifferance = true;
                                    break;
                                }

                                if (accountsPrevious[acc.Key] != acc.Value)
                                {
                                    var diff = accountsPrevious[acc.Key] - acc.Value;
                                    // A difference of up to 60 per account is tolerated, seconds
                                    // for time and units for counts: stored 3600 against new 3630
                                    // passes, against 3700 it does not.
                                    if (diff > 60 || diff < -60)
                                    {
                                        hasInvalidDifferance = true;
                                        break;
                                    }
                                }
                            }

                            if (hasInvalidDifferance)
                            {
                                this._invalidDays.Add(day);
                            }
                        }
                    }

                    day = day.AddDays(1D);
                }

                // Each changed attested day is logged as a warning.
                if (this._invalidDays.Count() > 0)
                {
                    foreach (var invalidDay in this._invalidDays)
                    {
                        var dayInvalid = invalidDay.Date;
                        _log.Warn("Attested day:{0} result has changed", dayInvalid.ToString(CultureInfo.CurrentUICulture));
                    }

                    // Spreads invalidity through the day pairs in _intersectingDays until a pass
                    // adds nothing, so a whole chain becomes invalid: with links 2 Mar to 1 Mar
                    // and 3 Mar to 2 Mar and 1 Mar invalid, 2 Mar and then 3 Mar follow.
                    bool added = true;
                    while (added)
                    {
                        added = false;
                        foreach (var interSectingDay in this._intersectingDays)
                        {
                            if (this._invalidDays.Contains(interSectingDay.Key))
                            {
                                if (!this._invalidDays.Contains(interSectingDay.Value))
                                {
                                    added = true;
                                    this._invalidDays.Add(interSectingDay.Value);
                                }
                            }
                            else if (this._invalidDays.Contains(interSectingDay.Value))
                            {
                                if (!this._invalidDays.Contains(interSectingDay.Key))
                                {
                                    added = true;
                                    this._invalidDays.Add(interSectingDay.Key);
                                }
                            }
                        }
                    }

                    // Under Rescalculate false is returned before the diff; under other policies
                    // saving goes on and the invalid days are skipped below.
                    if (this._policy == InvalidWorkpassPolicy.Rescalculate)
                    {
                        return false;
                    }
                }
            }

            _stats.Record("D");
            // Partitions the stored results and the new providers' results into Added, Removed and
            // Equal using WorkpassResultComparer.
            SetComparer<WorkpassResult, ContractWorkpassProvider, WorkpassResult> setter = SetComparer.Create(
                    currentState.WorkpassResults,
                    providersToSave,
                    c => c,
                    u => u.GetResult(),
                    WorkpassResultComparer.Instance,
                    DuplicatePolicy.Last);

            _stats.Record("<S");

            // Added workpasses are saved before removed ones are deleted. That order matters:
            // DeleteWorkPass removes the attest rows of old workpasses, and attestations are
            // copied from those rows here.
            foreach (var addedWorkpass in setter.Added)
            {
                if (attestedDays)
                {
                    // New results on an invalid day are not saved, so the stored ones stay.
                    if (_invalidDays.Contains(addedWorkpass.WorkpassTime.Date))
                    {
                        continue;
                    }
                }

                var workpassEntityId = addedWorkpass.Save();

                if (attestedDays)
                {
                    if (_attestedDays.ContainsKey(addedWorkpass.WorkpassTime.Date))
                    {
                        // Attestations carry over only if every stored workpass of the day has an
                        // attest row, and only for a type and unit pair found as often as there
                        // are workpasses; with two stored workpasses each attested with type T at
                        // unit 4, the pair occurs twice and is copied once to the new row, with
                        // the current time and not as deputy.
                        var workpassIds = currentState.Workpasses.Where(w => w.AccountDate.Value.Date == addedWorkpass.WorkpassTime.Date).Select(d => d.Id.Value).ToList();
                        var attestLedger = this.GetAttestedTypes(workpassIds);
                        var attestCount = workpassIds.Count();

                        if (attestCount == attestLedger.Select(a => a.workpassId).Distinct().Count())
                        {
                            var attestTypeOUIds = attestLedger.Select(a => new AttestTypeOUId()
                            {
                                OUId = a.OUId,
                                Type = a.type
                            }).Distinct(AttestTypeOUIdComparer.Instance).ToList();

                            foreach (var type in attestTypeOUIds)
                            {
                                if (attestLedger.Where(a => a.type == type.Type && a.OUId == type.OUId).Count() == attestCount)
                                {
                                    var attest = attestLedger.Where(at => at.type == type.Type && at.OUId == type.OUId).Select(at => at).First();
                                    var attestEntity = QueryContext.Entities.AttestLedger.New();
                                    attestEntity.WorkPassId = workpassEntityId;
                                    attestEntity.Type = attest.type;
                                    attestEntity.TransactionTime = DateTime.Now;
                                    attestEntity.Oid_EmpIdAttestantId = attest.empAttestId;
                                    attestEntity.Oid_OUId = attest.OUId;
                                    attestEntity.IsDeputy = false;
                                    attestEntity.Save();
                                }
                            }
                        }
                    }
                }
            }

            _stats.Record("<A");

            // On an invalid day a stored workpass is kept and flagged invalid instead of deleted;
            // elsewhere it is deleted with its dependent rows.
            foreach (var removedWorkpass in setter.Removed)
            {
                if (attestedDays)
                {
                    if (_invalidDays.Contains(removedWorkpass.Workpass.AccountDate.Date))
                    {
                        if (!removedWorkpass.Workpass.IsInvalid)
                        {
                            QueryContext.Entities.Workpass.Update(o => o.Id == removedWorkpass.Id.Value, s => s.IsInvalid.Assign(true));
                        }

                        continue;
                    }
                }

                this.DeleteWorkPass(removedWorkpass);
            }

            _stats.Record("<R");

            // Equal results keep their row: on an invalid day it is only flagged, otherwise the
            // invalid flag is cleared and status and error text are updated where they differ.
            // _touched counts rows actually updated.
            foreach (var equalWorkpass in setter.Equal)
            {
                if (attestedDays)
                {
                    if (_invalidDays.Contains(equalWorkpass.Current.Workpass.AccountDate.Date))
                    {
                        if (!equalWorkpass.Current.Workpass.IsInvalid)
                        {
                            QueryContext.Entities.Workpass.Update(o => o.Id == equalWorkpass.Current.Id.Value, s => s.IsInvalid.Assign(true));
                        }

                        continue;
                    }
                }

                var updateSetters = new List<Setter<entities.Workpass.Operands>>(3);

                if (equalWorkpass.Current.Workpass.IsInvalid)
                {
                    updateSetters.Add(s => s.IsInvalid.Assign(false));
                }

                if (equalWorkpass.Current.Workpass.Status != equalWorkpass.Updated.Status)
                {
                    updateSetters.Add(s => s.Status.Assign(equalWorkpass.Updated.Status));
                    updateSetters.Add(s => s.ErrorText.Assign(equalWorkpass.Updated.ViolationDescription));
                }
                else if (equalWorkpass.Current.Workpass.ErrorText != equalWorkpass.Updated.ViolationDescription)
                {
                    updateSetters.Add(s => s.ErrorText.Assign(equalWorkpass.Updated.ViolationDescription));
                }

                if (updateSetters.Count > 0)
                {
                    _touched++;
                    QueryContext.Entities.Workpass.Update(o => o.Id == equalWorkpass.Current.Id.Value, updateSetters.ToArray());
                }
            }

            _stats.Record("<E");

            // The counts cover every partitioned result, including those skipped on invalid days.
            _removed = setter.Removed.Count();
            _added = setter.Added.Count();
            _equal = setter.Equal.Count();

            // Any added or removed workpass deletes the zero-length account periods of the
            // membership that start after the period start.
            if (setter.Removed.Any() || setter.Added.Any())
            {
                QueryContext.Entities.AccountPeriod.Delete(o => o.From == o.To && o.ResourceMembershipId == this._primaryResourceMembershipId && o.From > this._period.Start);
            }

            _updated = 0;

            return true;
        }

        /// <summary>
        /// Compiled in only for DEBUG builds; calls are removed otherwise. Pairs each removed
        /// result that has registrations or transactions with an added one sharing its first
        /// registration or first transaction id.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpDifference(IEnumerable<WorkpassResult> removed, IEnumerable<WorkpassResult> added)
        {
            if (removed != null && added != null)
            {
                if (removed.Any(_ => true))
                {
                    var workpassList = added.ToList();
                    var foundDifferences = removed.Where(r => (r.Registrations != null && r.Registrations.Count > 0) || (r.ManualTransactions != null && r.ManualTransactions.Count > 0)).Select(r => new
                    {
                        Removed = r,
                        Added = workpassList.Where(a => (a.Registrations != null && r.Registrations != null && a.Registrations.Any(ar => ar.RegistrationId == r.Registrations.FirstOrNull().RegistrationId)) ||
                            (a.ManualTransactions != null && r.ManualTransactions != null && a.ManualTransactions.Any(am => am.TransactionId == r.ManualTransactions.FirstOrNull().TransactionId)))
                            .FirstOrNull()
                    }).Where(p => p.Added != null);

                    foreach (var asd in foundDifferences)
                    {
                        this.DumpDifference(asd.Added, asd.Removed);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the five equality checks between two results into locals and returns nothing.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpDifference(WorkpassResult a, WorkpassResult b)
        {
            var equal = WorkpassKeyComparer.Instance.Equals(a.Workpass, b.Workpass);
            var equal1 = WorkpassResult.Equals(a.Registrations, b.Registrations);
            var equal2 = WorkpassResult.Equals(a.ManualTransactions, b.ManualTransactions);
            var equal3 = WorkpassResult.Equals(a.ResultingIntervals, b.ResultingIntervals);
            var equal4 = WorkpassResult.Equals(a.ResultingTransactions, b.ResultingTransactions);
        }

        /// <summary>
        /// Returns an empty list without a query when there are no ids. The projected columns are
        /// read by position, so d[0] to d[4] follow the order given in EntityValues.
        /// </summary>
        private List<AttestLedger> GetAttestedTypes(List<int> workpasses)
        {
            if (!workpasses.Any())
            {
                return new List<AttestLedger>();
            }

            return QueryContext.Entities.AttestLedger.Load<AttestLedger>(
                new EntityValues<entities.AttestLedger.Operands>(
                    v => v.WorkPassId | v.Oid_EmpIdAttestantId | v.Oid_OUId | v.Type | v.TransactionTime | v.WorkPass.AccountDate),
                    ex => ex.WorkPassId.In(workpasses) && ex.WorkPass.Id == ex.WorkPassId,
                    null,
                    null,
                    null,
                    d => new AttestLedger { workpassId = (int)d[0], empAttestId = (int)d[1], OUId = (int)d[2], type = (entities.AttestDuty)d[3], time = (DateTime)d[4] })
                    .ToList();
        }
        /// <summary>
        /// Removes the attest and account ledger rows and resulting intervals of the workpass,
        /// detaches its registrations and account transactions by clearing their WorkPassId so they
        /// remain, and deletes the workpass last, after the rows pointing at it.
        /// </summary>
        private void DeleteWorkPass(WorkpassResult workpass)
        {
            QueryContext.Entities.AttestLedger.Delete(o => o.WorkPassId == workpass.Id.Value);
            QueryContext.Entities.Registration.Update(o => o.WorkPassId == workpass.Id.Value, s => s.WorkPassId.Assign(null));
            QueryContext.Entities.AccountTransaction.Update(o => o.WorkPassId == workpass.Id.Value, s => s.WorkPassId.Assign(null));
            QueryContext.Entities.ResultingIntervals.Delete(o => o.WorkPassId == workpass.Id.Value);
            QueryContext.Entities.AccountLedger.Delete(o => o.WorkPassId == workpass.Id.Value);
            QueryContext.Entities.Workpass.Delete(o => o.Id == workpass.Id.Value);
        }

        public LanvoTo.Contracts.AttendanceStatus AttendanceStatus
        {
            get { return _attendanceStatus; }
        }

        /// <summary>
        /// DateTime.MaxValue after Calculate when the contract gave no expiry.
        /// </summary>
        public DateTime ResultExpiresAt
        {
            get { return this._expiresAt; }
        }

        public DateTime EarliestWorkpass
        {
            get { return this._minWorkpassTime; }
        }

        public DateTime ScheduleEndDate
        {
            get { return this._scheduleEndDate; }
        }

        /// <summary>
        /// End of the range last saved, which can lie after the period end.
        /// </summary>
        public DateTime LatestSave
        {
            get { return this._savePeriod.End; }
        }

        public int WorkpassesAdded
        {
            get { return this._added; }
        }

        public int WorkpassesEqual
        {
            get { return this._equal; }
        }

        public int WorkpassesTouched
        {
            get { return this._touched; }
        }

        public int WorkpassesUpdated
        {
            get { return this._updated; }
        }

        public int WorkpassesRemoved
        {
            get { return this._removed; }
        }

        /// <summary>
        /// Returns textNew when text is empty, and text unchanged when it already contains textNew.
        /// Otherwise the old lines are rejoined with CRLF without empty ones and textNew is
        /// appended: A, an empty line and B, plus C, give A, B and C on three lines.
        /// </summary>
        private string ConcatViolationDescription(string text, string textNew)
        {
            if (string.IsNullOrEmpty(text))
            {
                return textNew;
            }

            if (text.Contains(textNew))
            {
                return text;
            }

            string desc = string.Empty;
            foreach (var d in text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                desc += string.Format("{0}{1}", string.IsNullOrEmpty(desc) ? "" : "\r\n", d);
            }

            desc += string.Format("{0}{1}", "\r\n", textNew);
            return desc;
        }

        /// <summary>
        /// Prepares attestation data and fills gaps. For every date from the period start date
        /// through the period end it stores in _attestedDays whether the day's workpasses carry an
        /// attestation other than Approver, and it links days with workpasses crossing midnight in
        /// _intersectingDays. Empty days collected before a workpass day that follows an earlier
        /// workpass day become WorkDay rows; empty days after the last workpass day only get a
        /// false flag.
        /// </summary>
        private void CreateAttestAndEmptyDays(int id, ViewPeriod period)
        {
            try
            {
                // Workpasses of the membership with a RangeEnd, except WorkSummary rows, grouped
                // by account date.
                var workPasses = QueryContext.Entities.Workpass.Load(ed => ed.AccountDate.InDateTimeRangeEndInclusive(period.Start.Date, period.End) && ed.RangeEnd.IsNotNull() && ed.ResourceMembershipId == id && ed.Type != entities.WorkpassType.WorkSummary, s => s.AccountDate.Ascending()).Index(wp => wp.AccountDate.Value.Date, w => w);

                _attestedDays = new Dictionary<DateTime, bool>();
                _intersectingDays = new Dictionary<DateTime, DateTime>();
                var emptyDays = new List<DateTime>();

                var endDays = new List<DateTime>();
                var day = period.Start.Date;
                DateTime? prev = null;
                while (day <= period.End)
                {
                    if (!workPasses.ContainsKey(day))
                    {
                        emptyDays.Add(day);
                        _attestedDays.Add(day, false);
                    }
                    else
                    {
                        var attestLedger = this.GetAttestedTypes(workPasses[day].Select(d => d.Id.Value).ToList());
                        // Workpasses that end on a later date but before the period end; the
                        // latest such RangeEnd of the day is kept for the second loop.
                        var containsEndDays = workPasses[day].Where(wp => wp.AccountDate.Value.Date != wp.RangeEnd.Value.Date && wp.RangeEnd.Value < period.End).ToList();

                        var lastRangeEnd = containsEndDays.Select(wp => wp.RangeEnd).OrderBy((a, b) => b.Value.CompareTo(a.Value)).FirstOrNull();

                        if (lastRangeEnd != null)
                        {
                            endDays.Add((DateTime)lastRangeEnd);
                        }

                        _attestedDays.Add(day, attestLedger.Any(a => a.type != entities.AttestDuty.Approver));

                        // prev is set once a workpass day has been seen, so the collected empty
                        // days are created when a later workpass day is reached.
                        if (emptyDays.Any() && prev != null)
                        {
                            attestLedger.AddRange(GetAttestedTypes(workPasses[(DateTime)prev].Select(d => d.Id.Value).ToList()));
                            // attestCount is the number of workpasses of both bordering days; a
                            // type and unit pair is copied to each new row only when it occurs
                            // that many times in their combined attest rows.
                            var attestCount = workPasses[day].Select(d => d.Id.Value).Count();
                            attestCount += workPasses[(DateTime)prev].Select(d => d.Id.Value).Count();
                            var attestTypeOUIds = attestLedger.Select(a => new AttestTypeOUId()
                            {
                                OUId = a.OUId,
                                Type = a.type
                            }).Distinct(AttestTypeOUIdComparer.Instance).ToList();

                            foreach (var emptyDay in emptyDays)
                            {
                                var workpass = QueryContext.Entities.Workpass.New();
                                workpass.ResourceMembershipId = id;
                                workpass.AccountDate = emptyDay;
                                workpass.RangeEnd = emptyDay;
                                // A placeholder in the future is NotCompleted, otherwise OK, with
                                // no violation.
                                workpass.Status = emptyDay > DateTime.Now ? entities.WorkpassStatus.NotCompleted : entities.WorkpassStatus.OK;
                                workpass.ErrorText = null;
                                workpass.ViolationType = 0;
                                workpass.ViolationLevel = 0;
                                workpass.IsInvalid = false;
                                workpass.Type = entities.WorkpassType.WorkDay;

                                workpass.Save();
                                foreach (var type in attestTypeOUIds)
                                {
                                    if (attestLedger.Where(a => a.type == type.Type && a.OUId == type.OUId).Count() == attestCount)
                                    {
                                        var attest = attestLedger.Where(at => at.type == type.Type && at.OUId == type.OUId).Select(at => at).First();
                                        var attestEntity = QueryContext.Entities.AttestLedger.New();
                                        attestEntity.WorkPassId = workpass.Id.Value;
                                        attestEntity.Type = attest.type;
                                        attestEntity.TransactionTime = DateTime.Now;
                                        attestEntity.Oid_EmpIdAttestantId = attest.empAttestId;
                                        attestEntity.Oid_OUId = attest.OUId;
                                        attestEntity.IsDeputy = false;
                                        attestEntity.Save();
                                    }
                                }
                            }

                            emptyDays.Clear();
                        }

                        prev = day;
                    }

                    day = day.AddDays(1d);
                }

                // For each recorded end time, when that day and the one before both have
                // workpasses and a workpass on that day has an AccountDate before the end time and
                // a RangeEnd other than its AccountDate, the day is linked to the day before.
                for (int i = 0; i < endDays.Count; ++i)
                {
                    day = endDays[i];
                    if (workPasses.ContainsKey(day.Date))
                    {
                        if (workPasses.ContainsKey(day.AddDays(-1).Date))
                        {
                            var wp = workPasses[day.Date];
                            if (wp.Any(w => w.AccountDate.Value < day && (w.AccountDate != w.RangeEnd)))
                            {
                                if (!_intersectingDays.ContainsKey(day.Date))
                                {
                                    this._intersectingDays.Add(day.Date, day.AddDays(-1).Date);
                                    // If only one of the two days is attested, both become
                                    // attested and a workpass of the earlier day whose RangeEnd
                                    // equals this time is marked InvalidAttestation, its text
                                    // appended when it already was.
                                    if (_attestedDays[day.Date] != _attestedDays[day.AddDays(-1).Date])
                                    {
                                        string desc = string.Format("Den här arbetsdagen har beroende på {0:yyyymmdd} och kan inte sparas om attesteringar finns på någon av dagarna.", day.Date.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern));

                                        _attestedDays[day.Date] = true;
                                        _attestedDays[day.AddDays(-1).Date] = true;
                                        var wpe = workPasses[day.AddDays(-1).Date].Where(w => w.RangeEnd.Value == day);
                                        var workpass = wpe.OrderBy((a, b) => a.AccountDate.Value.CompareTo(a.AccountDate.Value)).FirstOrNull();

                                        if (workpass.Status != entities.WorkpassStatus.InvalidAttestation)
                                        {
                                            workpass.Status = entities.WorkpassStatus.InvalidAttestation;
                                            workpass.ErrorText = desc;
                                        }
                                        else
                                        {
                                            workpass.ErrorText = this.ConcatViolationDescription(workpass.ErrorText, desc);
                                        }

                                        var setters = new List<Setter<entities.Workpass.Operands>>(2);
                                        setters.Add(s => s.Status.Assign(workpass.Status));
                                        setters.Add(s => s.ErrorText.Assign(workpass.ErrorText));
                                        QueryContext.Entities.Workpass.Update(o => o.Id == workpass.Id.Value, setters.ToArray());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Logger for the warnings about attested days whose results changed.
        /// </summary>
        private static Log _log = LogHandler.CreateLogger("calc");

        #region Member Variables

        private INamedDateSetProvider _dateSetProvider;

        /// <summary>
        /// Created per calculation from the period and _attestedDays.
        /// </summary>
        private IAccountBalanceProvider _accountBalanceProvider;

        private IContract _contract;
        private RegistrationOptions _registrationOptions;
        private WorkDayOptions _workDayOptions;

        private int _employmentId;
        private int _employeeId;
        private int _primaryResourceMembershipId;

        /// <summary>
        /// CalculateOnCall changes this period in place.
        /// </summary>
        private ViewPeriod _period;

        /// <summary>
        /// Set by GetSavePeriod during a run and read by LatestSave.
        /// </summary>
        private ViewPeriod _savePeriod;

        private PointStatistics _stats;

        private DateTime _expiresAt;

        private DateTime _minWorkpassTime;

        private DateTime _scheduleEndDate;

        /// <summary>
        /// Counts set by DiffSaveNew and exposed through the Workpasses properties.
        /// </summary>
        private int _added = 0;
        private int _equal = 0;
        private int _touched = 0;
        private int _updated = 0;
        private int _removed = 0;

        /// <summary>
        /// Per-run attestation state: _attestedDays maps each date to whether it counts as
        /// attested, _intersectingDays maps a day to the other day it depends on, and _invalidDays
        /// lists attested days whose result changed.
        /// </summary>
        private List<DateTime> _invalidDays = null;
        private Dictionary<DateTime, bool> _attestedDays = null;
        private Dictionary<DateTime, DateTime> _intersectingDays = null;

        private LanvoTo.Contracts.AttendanceStatus _attendanceStatus;
        /// <summary>
        /// When true, several queries take everything from the period start onward instead of the
        /// period range.
        /// </summary>
        private bool _isRemoveLookaHeadActive;
        private OrganizationLicensing _licence;
        private DateTime _contractStart;
        private AbsenceStatus _sickStatus;
        private WorkTimeReductionStatus _workTimeReductionStatus;
        private AbsenceQueries _sickQueries;
        private CostCentreHelper _costCentreHelper;
        /// <summary>
        /// Decides whether DiffSaveNew stops on invalid days (Rescalculate) or saves around them.
        /// </summary>
        private InvalidWorkpassPolicy _policy;
        #endregion
        #region Additional
        private ScheduleStandardIntervalTypeEnumHandler standardIntervalType;
        #endregion
    }
}
