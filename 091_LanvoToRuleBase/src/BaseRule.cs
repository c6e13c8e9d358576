/*
 * Supplies the default behaviour for schedule and attendance rules. Most evaluation hooks are
 * virtual and hand back their input unchanged, an empty collection or null, so a derived rule
 * overrides only the steps it acts on. The constructor builds a sub-type-to-standard-type map from
 * the rule's interval configuration, and the query helpers read that same configuration, filtered
 * by the rule's own interval group. Shorter overloads of Evaluate and EvaluateAbsence forward down
 * a chain that ends in the overload taking an object helper, so overriding that one overload
 * covers each caller of the shown forwarding overloads. GetScheduleStandardIntervalTypeId returns
 * null until SetStandardIntervalMap has supplied a map.
 */
using LanvoTo.Contracts;
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.DateSet;
using PRITANEX.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PRITANEX.Localization;
using Registration = LanvoTo.Contracts.Registration;
using ScheduleIntervalType = LanvoTo.Contracts.ScheduleIntervalType;
using AttendanceStatus = LanvoTo.Contracts.AttendanceStatus;

namespace LanvoTo.Rule.Base
{
    //don't implement IRule since only some methods should be implemented
    public class BaseRule
    {
        /// <summary>
        /// Source of the interval configurations, the rule identifier (Uri) and the contract used
        /// for absence lookups.
        /// </summary>
        protected RuleConfig config;
        /// <summary>
        /// Null when the rule is built through the two-argument constructor.
        /// </summary>
        protected LocalizedTextCache localizedTextCache;
        /// <summary>
        /// Keyed by IntervalSubTypeId, with the configured standard type id (possibly null) as
        /// value; when several configurations share a sub type, the first one wins.
        /// </summary>
        protected Dictionary<int, int?> interval2Default;
        protected IntervalGroup IntervalGroup { get; set; }
        /// <summary>
        /// Set once the absence list has been filled from the contract, so the contract is queried
        /// at most once per rule instance.
        /// </summary>
        private bool absenceListInitialized;
        /// <summary>
        /// Sub-type ids of the contract's absence intervals; stays empty until IsAbsence runs with
        /// a contract present.
        /// </summary>
        private List<int> absenceList = new List<int>();

        /// <summary>
        /// Convenience form for rules that need no localized texts; the cache is passed on as null.
        /// </summary>
        protected BaseRule(IntervalGroup intervalGroup, RuleConfig config)
            : this(intervalGroup, config, null)
        {
        }

        protected BaseRule(IntervalGroup intervalGroup, RuleConfig config, LocalizedTextCache localizedTextCache)
        {
            IntervalGroup = intervalGroup;
            this.config = config;
            this.localizedTextCache = localizedTextCache;

            this.interval2Default = new Dictionary<int, int?>();
            // Both config and its RuleIntervalConfigs are dereferenced here, so neither may be
            // null when a rule is constructed.
            foreach (RuleIntervalConfig intConfig in this.config.RuleIntervalConfigs)
            {
                // The check keeps Add from throwing on repeated sub types. For example,
                // configurations (sub 5, std 10) then (sub 5, std 20) leave the map as 5 -> 10.
                if (!this.interval2Default.ContainsKey(intConfig.IntervalSubTypeId))
                {
                    this.interval2Default.Add(intConfig.IntervalSubTypeId, intConfig.IntervalStandardTypeId);
                }
            }
        }

        // means the interval type belongs to the absence group of the contract
        protected bool IsAbsence(int? scheduleStandardIntervalType)
        {
            // Without a contract there is no absence group to consult, so every type counts as not
            // being an absence.
            if (config.Contract != null)
            {
                lock (absenceList)
                {
                    // The list is filled once and reused afterwards, so later changes to the
                    // contract's intervals are not seen by this instance.
                    if (!absenceListInitialized)
                    {
                        // Initializes the absence list and sets it to a distinct list
                        absenceListInitialized = true;
                        // Only the sub-type ids of the contract's absence-group intervals are
                        // kept, with duplicates removed.
                        absenceList = config.Contract.GetIntervalsForGroup(IntervalGroup.Absence).Select(s => s.IntervalSubTypeId).Distinct().ToList();
                    }
                }

                // The argument is matched against sub-type ids, and a null argument always yields
                // false.
                return scheduleStandardIntervalType.HasValue && absenceList.Contains(scheduleStandardIntervalType.Value);
            }
            return false;
        }

        /// <summary>
        /// True only when the provider has produced no resulting intervals, has at least one
        /// registration, and every registration is marked deleted.
        /// </summary>
        protected bool HasOnlyDeletedRegistrations(IContractWorkpassProvider provider)
        {
            // Any resulting interval means the day was evaluated, so the answer is false before
            // registrations are looked at.
            if (provider.ResultingIntervals().Any()) { return false; }
            var registrations = provider.GetRegistrations();
            // No registrations at all counts as false, not as "only deleted".
            if (registrations == null || !registrations.Any()) { return false; }

            var foundNotDeleted = false;
            // The loop stops at the first live registration. For example, [deleted, deleted] gives
            // true, while [deleted, live] stops on the second entry and gives false.
            foreach (var registration in registrations)
            {
                if (!registration.IsDeleted)
                {
                    foundNotDeleted = true;
                    break;
                }
            }

            return !foundNotDeleted;
        }

        /// <summary>
        /// The rule's identifier is the Uri from its configuration.
        /// </summary>
        public string GetId()
        {
            return config.Uri;
        }

        /// <summary>
        /// The dictionary is stored as given, so later changes the caller makes to it are visible
        /// to this rule.
        /// </summary>
        public void SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map)
        {
            this.standardIntervalIdMap = map;
        }

        /// <summary>
        /// Maps standard interval kinds to their ids; null until SetStandardIntervalMap is called.
        /// </summary>
        protected Dictionary<ScheduleStandardIntervalType, int> standardIntervalIdMap;

        /// <summary>
        /// Returns null both when no map has been set and when the map has no entry for the
        /// requested kind.
        /// </summary>
        protected int? GetScheduleStandardIntervalTypeId(ScheduleStandardIntervalType standardIntervalType)
        {
            if (object.ReferenceEquals(standardIntervalIdMap, null))
            {
                return null;
            }


            if (standardIntervalIdMap.ContainsKey(standardIntervalType))
            {
                return standardIntervalIdMap[standardIntervalType];
            }
            return null;
        }

        /// <summary>
        /// Default for the planned-schedule hooks: the effective schedule list comes back as the
        /// same instance, unchanged.
        /// </summary>
        public virtual List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            return effectiveSchedule;
        }

        /// <summary>
        /// Same default as above; the helper is ignored.
        /// </summary>
        public virtual List<EffectiveScheduleInterval> GetEffectiveSchedule(object helper, IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        { 
            return effectiveSchedule;
        }

        /// <summary>
        /// Same default, for a planned schedule given as a work-day collection.
        /// </summary>
        public virtual List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            return effectiveSchedule;
        }

        /// <summary>
        /// Same default; both the helper and the planned schedule are ignored.
        /// </summary>
        public virtual List<EffectiveScheduleInterval> GetEffectiveSchedule(object helper, IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            return effectiveSchedule;
        }

        /// <summary>
        /// Method form of the IntervalGroup property, which GetIntervalsForGroup compares against.
        /// </summary>
        public IntervalGroup GetIntervalGroup()
        {
            return IntervalGroup;
        }


        /// <summary>
        /// Returns the configuration's own array, so any change a caller makes to its elements
        /// reaches the rule's configuration.
        /// </summary>
        public virtual RuleIntervalConfig[] GetIntervals()
        {
            return this.config.RuleIntervalConfigs;
        }
        /// <summary>
        /// No extra interval configurations by default; a fresh empty array comes back on each
        /// call.
        /// </summary>
        public virtual RuleIntervalConfigExtra[] GetIntervalsExtra()
        { 
            return new RuleIntervalConfigExtra[0];
        }
        /// <summary>
        /// Collects one entry per configuration whose ReasonId equals reasonId, in configuration
        /// order. An empty array means no configuration carries that reason.
        /// </summary>
        public virtual ScheduleIntervalType[] GetIntervalFromReason(int reasonId)
        {

            var intervalList = new List<ScheduleIntervalType>();
            foreach (RuleIntervalConfig intervalConfig in this.config.RuleIntervalConfigs)
            { 
                // Configurations without a reason never match.
                if ((intervalConfig.ReasonId != null) && (intervalConfig.ReasonId == reasonId))
                {
                    // A missing standard type is reported as -1. For example, (sub 7, std null,
                    // reason 3) asked for reason 3 yields {7, -1}.
                    intervalList.Add( 
                        new ScheduleIntervalType() {  
                            IntervalSubTypeId=intervalConfig.IntervalSubTypeId, 
                            IntervalStandardTypeId = intervalConfig.IntervalStandardTypeId.HasValue ? intervalConfig.IntervalStandardTypeId.Value : -1
                            }
                        );
                }
            }

            return intervalList.ToArray();

        }

        /// <summary>
        /// Builds sub-type/standard-type pairs, using -1 for a missing standard type, from every
        /// configuration when the group is this rule's own group.
        /// </summary>
        public virtual ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group)
        {
            FieldAccess<ScheduleIntervalType> fieldAccess = delegate(RuleIntervalConfig cfg) { return new ScheduleIntervalType() {  IntervalSubTypeId = cfg.IntervalSubTypeId, IntervalStandardTypeId = cfg.IntervalStandardTypeId.HasValue ? cfg.IntervalStandardTypeId.Value : -1 }; };
            return GetIntervalsForGroup<ScheduleIntervalType>(group, fieldAccess);
        }

        /// <summary>
        /// Same selection, but only the standard type ids, with -1 where none is configured.
        /// </summary>
        public virtual int[] GetStandardIntervalsForGroup(IntervalGroup group)
        {
            FieldAccess<int> fieldAccess = delegate(RuleIntervalConfig cfg)
            {
                return cfg.IntervalStandardTypeId ?? -1;
            };

            return GetIntervalsForGroup(group, fieldAccess);
        }


        /// <summary>
        /// Passes a predicate that accepts every configuration, so the group check is the only
        /// filter.
        /// </summary>
        protected T[] GetIntervalsForGroup<T>(IntervalGroup group, FieldAccess<T> fieldAccess)
        {
            return GetIntervalsForGroup(group, fieldAccess, delegate(RuleIntervalConfig rule) { return true; });
        }

        /// <summary>
        /// Returns an empty array for any group other than the rule's own. Otherwise the predicate
        /// selects configurations and the accessor projects them, in configuration order.
        /// </summary>
        protected T[] GetIntervalsForGroup<T>(IntervalGroup group, FieldAccess<T> fieldAccess, FieldPredicate fieldPredicate)
        {
            List<T> res = new List<T>();

            // A rule speaks only for the single interval group it was constructed with.
            if (group == GetIntervalGroup())
            {
                foreach (RuleIntervalConfig cfg in config.RuleIntervalConfigs)
                {
                    if (fieldPredicate(cfg))
                    {
                        res.Add(fieldAccess(cfg));
                    }
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// Reads an XML configuration string into T with XmlSerializer; a null string throws at
        /// TrimStart.
        /// </summary>
        protected T DeSerialize<T>(string xmlConfig)
        {
            // XmlReader rejects an XML declaration that has whitespace before it, so leading
            // blanks and line breaks are removed first.
            xmlConfig = xmlConfig.TrimStart(new char[] { ' ', '\n', '\r', '\t' });
            StringReader sw = new StringReader(xmlConfig);
            // DTD processing is prohibited, so a document containing a DTD throws. With no
            // resolver, no external resources are loaded.
            XmlReader xmlReader = XmlReader.Create(sw, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(xmlReader);
        }

        /// <summary>
        /// Should not modify any states in the rule
        /// </summary>
        public virtual void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            return;
        }

        /// <summary>
        /// Default is a no-op; the absence status argument is ignored.
        /// </summary>
        public virtual void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period, Object absenceStatus)
        {
            return;
        }


        /// <summary>
        /// The default clears the caller's attendance status to null; registrations and intervals
        /// are left untouched.
        /// </summary>
        public virtual void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period, DateTime currentTime, ref AttendanceStatus attendanceStatus)
        {
            attendanceStatus = null;
            return;
        }


        /// <summary>
        /// Forwards to the one-argument form with no previous helper.
        /// </summary>
        public virtual object CreateRuleHelper()
        {
            return CreateRuleHelper(null);
        }
        
        /// <summary>
        /// No helper state by default; the null result is what the helper-taking overloads receive.
        /// </summary>
        public virtual object CreateRuleHelper(object helper)
        {
            return null;
        }

        /// <summary>
        /// Forwards with a null first argument. Overload resolution binds that null to the IWorkDay
        /// form, as IWorkDay is more specific than object, and that form then calls the helper
        /// form.
        /// </summary>
        public virtual List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals,
                                                        List<Registration> registrations,
                                                        List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                        TimeCollection period)
        {
            return Evaluate(null, resultingIntervals, registrations, effectiveScheduleIntervals, period);
        }

        public virtual List<ResultingInterval> Evaluate(IWorkDay workDay, List<ResultingInterval> resultingIntervals,
                                                        List<Registration> registrations,
                                                        List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                        TimeCollection period)
        {
            // The typed local forces the call to bind to the object-helper overload; the work day
            // is not passed on.
            Object helper = null;
            return Evaluate(helper, resultingIntervals, registrations, effectiveScheduleIntervals, period);
        }

        /// <summary>
        /// Default end of the Evaluate chain: the incoming resulting intervals come back unchanged
        /// as the same list.
        /// </summary>
        public virtual List<ResultingInterval> Evaluate(Object helper, List<ResultingInterval> resultingIntervals,
                                                        List<Registration> registrations,
                                                        List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                        TimeCollection period)
        {
            return resultingIntervals;
        }

        /// <summary>
        /// Default returns the input list; both helpers and the warning text are ignored.
        /// </summary>
        public virtual List<ResultingInterval> Evaluate(Object helper, Object extraHelper, List<ResultingInterval> resultingIntervals,
                                                        List<Registration> registrations,
                                                        List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                        TimeCollection period, WarningText warningText)
        {
            return resultingIntervals;
        }

        /// <summary>
        /// Null means this rule produces no account transaction.
        /// </summary>
        public virtual AccountTransactionWithOptIntervals Evaluate(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, // IDictionary with key = AccountContractId
                                                     int? resourceMembershipId, DateTime accountTime)
        {
            return null;
        }

        /// <summary>
        /// Default leaves the transaction dictionary unchanged.
        /// </summary>
        public virtual void Evaluate(List<int?> registrationReasons, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions,
                                                    int? resourceMembershipId, DateTime accountTime)
        {
            return;
        }

        /// <summary>
        /// Default leaves the transaction dictionary unchanged.
        /// </summary>
        public virtual void Evaluate(Object helper, IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay, DateTime accountTime, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, TimeCollection period)
        {
            return;
        }

        /// <summary>
        /// No transfers or limit corrections by default; a new empty list is returned.
        /// </summary>
        public virtual List<AccountTransactionWithOptIntervals> VerifyAccountLimitAndTransfer(IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay,
                                                                                              IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId,
                                                                                              DateTime accountTime)
        {
            return new List<AccountTransactionWithOptIntervals>(0);
        }

        /// <summary>
        /// Returns a new empty collection, so by default the rule contributes no extra attendance.
        /// </summary>
        public virtual TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return new TimeCollection();
        }

        /// <summary>
        /// No overtime intervals by default, and the ref argument is left as passed.
        /// </summary>
        public virtual List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            return new List<ResultingInterval>();
        }

        /// <summary>
        /// Same default as above; the absence and attendance intervals are ignored.
        /// </summary>
        public virtual List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            return new List<ResultingInterval>();
        }

        /// <summary>
        /// Same default; none of the inputs are read.
        /// </summary>
        public virtual List<ResultingInterval> PostEvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<ResultingInterval> overtimeIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            return new List<ResultingInterval>();
        }


        /// <summary>
        /// Returns a new empty collection, so by default the rule reports no absence time.
        /// </summary>
        public virtual TimeCollection GetAbsence(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return new TimeCollection();
        }
        /// <summary>
        /// Returns a new empty collection, so by default the rule reports no planned attendance.
        /// </summary>
        public virtual TimeCollection GetPlannedAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return new TimeCollection();
        }

        /// <summary>
        /// Returns a new empty collection, so by default the rule reports no attendance still to
        /// plan.
        /// </summary>
        public virtual TimeCollection GetAttendanceToPlan(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return new TimeCollection();
        }

        public virtual List<ResultingInterval> EvaluateAbsence(IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan,
                                                               TimeCollection plannedAttendance,
                                                               List<Registration> registrations,
                                                               List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                               TimeCollection period)
        {
            // The null binds to the List<ResultingInterval> overload, being more specific than
            // object, which in turn calls the object-helper overload.
            return EvaluateAbsence(null, workDay, ref absence, attendanceAccordingToPlan, plannedAttendance, registrations, effectiveScheduleIntervals, period);
        }

        public virtual List<ResultingInterval> EvaluateAbsence(List<ResultingInterval> resultingIntervals0, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan,
                                                               TimeCollection plannedAttendance,
                                                               List<Registration> registrations,
                                                               List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                               TimeCollection period)
        {
            // resultingIntervals0 is discarded. The cast makes the null bind to the object-helper
            // overload and not recurse into this one.
            return EvaluateAbsence((object)null, workDay, ref absence, attendanceAccordingToPlan, plannedAttendance, registrations, effectiveScheduleIntervals, period);
        }

        /// <summary>
        /// The planned and registration variants both fall through to the same helper overload
        /// unless overridden separately.
        /// </summary>
        public virtual List<ResultingInterval> EvaluateAbsencePlanned(object helper, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan,
            TimeCollection plannedAttendance,
            List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            TimeCollection period)
        {
            return EvaluateAbsence(helper, workDay, ref absence, attendanceAccordingToPlan, plannedAttendance, registrations, effectiveScheduleIntervals, period);
        }
        public virtual List<ResultingInterval> EvaluateAbsenceRegistration(object helper, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan,
            TimeCollection plannedAttendance,
            List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            TimeCollection period)
        {
            return EvaluateAbsence(helper, workDay, ref absence, attendanceAccordingToPlan, plannedAttendance, registrations, effectiveScheduleIntervals, period);
        }

        /// <summary>
        /// End of the EvaluateAbsence chain; returns a new empty list and leaves absence unchanged.
        /// </summary>
        public virtual List<ResultingInterval> EvaluateAbsence(object helper, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan,
                                                               TimeCollection plannedAttendance,
                                                               List<Registration> registrations,
                                                               List<EffectiveScheduleInterval> effectiveScheduleIntervals,
                                                               TimeCollection period)
        {
            return new List<ResultingInterval>();
        }

        /// <summary>
        /// No validation by default; the intervals are not inspected.
        /// </summary>
        public virtual void Validate(IWorkDay workDay, List<ResultingInterval> resultingIntervals)
        {
        }



        /// <summary>
        /// Selects intervals whose sub type equals the given id; a null id selects nothing and
        /// yields an empty collection.
        /// </summary>
        protected TimeCollection GetIntervals(List<ResultingInterval> resultingIntervals, int? searchedSubTypeId)
        {
            return GetIntervals(resultingIntervals, delegate(ResultingInterval r)
            {
                return r.IntervalSubTypeId == searchedSubTypeId && searchedSubTypeId != null;
            });
        }
        /// <summary>
        /// Adds one TimeEntry spanning Start to End for each interval the predicate accepts, in
        /// input order.
        /// </summary>
        public TimeCollection GetIntervals(List<ResultingInterval> resultingIntervals, IntervalPredicate predicate)
        {
            TimeCollection list = new TimeCollection();

            foreach (ResultingInterval interval in resultingIntervals)
            {
                if (predicate(interval))
                {
                    list.Add(new TimeEntry(interval.Start, interval.End));
                }
            }

            return list;
        }



        /// <summary>
        /// Pairs registrations in list order as start and end times, without looking at their kind
        /// or deleted flag. For example, [r0, r1, r2, r3, r4] yields (r0, r1) and (r2, r3), and the
        /// unpaired r4 is dropped.
        /// </summary>
        protected TimeCollection RegistrationAttendance(List<Registration> registrations)
        {
            TimeCollection list = new TimeCollection();

            IEnumerator<Registration> enu = registrations.GetEnumerator();

            while (enu.MoveNext())
            {
                Registration r1 = enu.Current;

                // Consumes the next registration as the end of the pair; when none remains, the
                // start is left without an entry.
                if (enu.MoveNext())
                {
                    Registration r2 = enu.Current;

                    list.Add(new TimeEntry(r1.Time, r2.Time));
                }

            }

            return list;
        }

        /// <summary>
        /// Default ordering value of 0 for all rules that do not override it.
        /// </summary>
        public virtual int GetOrder()
        {
            return 0;
        }

        /// <summary>
        /// Null by default, meaning the rule creates no additional workpass providers.
        /// </summary>
        public virtual List<IContractWorkpassProvider> PostWorkpassCreator(object helper, IWorkDayCollection workDayCollection, IContractWorkpasProviderCollection contractWorkpassCollection,
            IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, object extraHelper)
        {
            return null;
        }

        #region Specific for accounts
        // Transform from Account to Resulting Interval
        public virtual List<ResultingInterval> TransferAccountToResultingInterval(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions)
        {
            // No account transaction is turned into an interval by default; an empty list is
            // returned.
            return new List<ResultingInterval>(0);
        }
        #endregion
    }
}
