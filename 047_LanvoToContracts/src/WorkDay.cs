/*
 * Declares the contracts of a time-and-attendance rule engine. An IRuleControl builds an IRule
 * from a RuleConfig, and an IRule turns planned schedules, registrations and account transactions
 * into effective schedule intervals, resulting intervals and account postings. Work days
 * (IWorkDay) hold work passes (IWorkPass) that have start and end times, and an IWorkDayCollection
 * hands out those days or passes. The enums give each step a group, direction, state, status or
 * violation level. Most of them carry extra alias names that reuse an earlier member's number, so
 * an alias compares equal to the member it names.
 */
namespace LanvoTo.Contracts {
    using PRITANEX.Shared.DateSet;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The overloads differ in the context they receive: object helpers, a single IWorkDay or a
    /// whole IWorkDayCollection. The helper parameters are typed object, so an implementation can
    /// use members beyond those of object only by casting.
    /// </summary>
    public interface IRule {
        string GetId();
        IntervalGroup GetIntervalGroup();
        /// <summary>
        /// Aliases share values, so passing IntervalGroup.Attendance is the same call as passing
        /// IntervalGroup.Absence, since both are 4.
        /// </summary>
        ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group);
        int[] GetStandardIntervalsForGroup(IntervalGroup group);
        RuleIntervalConfig[] GetIntervals();
        RuleIntervalConfigExtra[] GetIntervalsExtra();

        void SetStandardIntervalMap(Dictionary<LanvoTo.WebTime.Bocif.ScheduleStandardIntervalType, int> map);
        /// <summary>
        /// Each overload takes the effectiveSchedule list and also returns a list. An
        /// implementation may fill the list passed in or return a new one, so a caller that ignores
        /// the return value relies on the first behaviour.
        /// </summary>
        List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to);
        List<EffectiveScheduleInterval> GetEffectiveSchedule(object helper, IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to);
        List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to);
        List<EffectiveScheduleInterval> GetEffectiveSchedule(object helper, IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to);
        /// <summary>
        /// This follows the same pattern as GetEffectiveSchedule: the resultingIntervals list goes
        /// in and a list comes back, and the TimeCollection period is passed alongside.
        /// </summary>
        List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> Evaluate(IWorkDay workDay, List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> Evaluate(object helper, List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> Evaluate(object helper, object extraHelper, List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period, WarningText warningText);
        /// <summary>
        /// Returns a single AccountTransactionWithOptIntervals and takes a dictionary of them keyed
        /// by int. resourceMembershipId is nullable, so a call made without a membership passes
        /// null.
        /// </summary>
        AccountTransactionWithOptIntervals Evaluate(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, DateTime accountTime);
        /// <summary>
        /// This overload returns void and has no ref or out parameter. Its only effect a caller can
        /// see is through the objects passed in, such as the accountTransactions dictionary, or
        /// through state the rule keeps itself.
        /// </summary>
        void Evaluate(List<int?> registrationReasons, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, DateTime accountTime);
        void Evaluate(object helper, IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay, DateTime accountTime, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, TimeCollection period);
        List<AccountTransactionWithOptIntervals> VerifyAccountLimitAndTransfer(IContractWorkpassProvider contractWorkpassProvider, IWorkDay workDay, IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions, int? resourceMembershipId, DateTime accountTime);
        void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        /// <summary>
        /// The ref parameter lets the method overwrite the caller's AttendanceStatus. currentTime
        /// is passed in explicitly, so a fixed time gives repeatable input.
        /// </summary>
        void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period, DateTime currentTime, ref AttendanceStatus attendanceStatus);
        TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period);
        /// <summary>
        /// extraAttendance is passed by ref, so the method may swap the caller's variable for
        /// another collection. After the call, a reference the caller saved earlier may no longer
        /// match the variable.
        /// </summary>
        List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> PostEvaluateExtraAttendance(ref TimeCollection extraAttendance, List<ResultingInterval> absenceAndAttendanceIntervals, List<ResultingInterval> overtimeIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        TimeCollection GetAbsence(List<ResultingInterval> resultingIntervals, TimeCollection period);
        TimeCollection GetPlannedAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period);
        TimeCollection GetAttendanceToPlan(List<ResultingInterval> resultingIntervals, TimeCollection period);
        /// <summary>
        /// Across the EvaluateAbsence variants only absence is passed by ref; the other collections
        /// are passed as ordinary references. The variants differ only in their leading parameter:
        /// none, resultingIntervals0 or helper.
        /// </summary>
        List<ResultingInterval> EvaluateAbsence(IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> EvaluateAbsence(List<ResultingInterval> resultingIntervals0, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> EvaluateAbsence(object helper, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> EvaluateAbsencePlanned(object helper, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        List<ResultingInterval> EvaluateAbsenceRegistration(object helper, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period);
        void Validate(IWorkDay workDay, List<ResultingInterval> resultingIntervals);
        int GetOrder();
        List<IContractWorkpassProvider> PostWorkpassCreator(object helper, IWorkDayCollection workDayCollection, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, object extraHelper);
        List<ResultingInterval> TransferAccountToResultingInterval(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions);
    }

    public interface IRuleControl {
        RuleTypeIdentifier GetIdentifier();
        ContractTypeIdentifier[] Contracts();
        /// <summary>
        /// CreateRule is the only member in this file that yields an IRule. Contracts returns the
        /// supported contract types as an array.
        /// </summary>
        IRule CreateRule(RuleConfig config);
    }

    public interface IWorkDay {
        /// <summary>
        /// IsEmpty and HasForcedCalculation are the only flags with setters. The other six flags
        /// are read-only through this interface.
        /// </summary>
        bool IsEmpty { get; set; }
        bool IsComplete { get; }
        bool IsViolated { get; }
        bool IsPartMissing { get; }
        bool HasBorderIntervalWorkPass { get; }
        bool HasOnlyBorderIntervalWorkPass { get; }
        bool HasForcedCalculation { get; set; }
        bool HasOnlyManualTransactions { get; }

        IEnumerable<T> List<T>() where T : IWorkPass;
        void ToAdd(IWorkPass interval);
        void ToRemove(IWorkPass interval);
        void AfterEnumeration();
        /// <summary>
        /// T is constrained only to the IWorkPass interface, not to class. If a struct implemented
        /// IWorkPass, "OrNull" would mean that struct's default value.
        /// </summary>
        T GetFirstOrNull<T>() where T : IWorkPass;
        T GetLastOrNull<T>() where T : IWorkPass;

        int Count { get; }
        DateTime AccountDate { get; }

        /// <summary>
        /// WorkpassStatus.OK and Approved both equal AttestNotNeeded (4), so passing any of the
        /// three names sets the same status.
        /// </summary>
        void SetStatus(WorkpassStatus status, ViolationLevel violationLevel, string violationDescription);
        void SetViolationStatus(ViolationType violationType, ViolationLevel violationLevel, string violationDescription);
        void SetRegistrationDirection(DateTime registrationTime, RegistrationDirection direction);

    }

    public interface IWorkDayCollection {
        /// <summary>
        /// There are two overloads: one takes a list of sub-type ids and the other takes no filter
        /// argument.
        /// </summary>
        IEnumerable<IWorkDay> WorkDayList(List<int> subTypeIdList);
        IEnumerable<IWorkDay> WorkDayList();
        IEnumerable<T> WorkPassList<T>() where T : IWorkPass;
    }

    public interface IWorkPass {
        /// <summary>
        /// Start and End are both settable, and nothing in this interface requires Start to be no
        /// later than End.
        /// </summary>
        DateTime Start { get; set; }
        DateTime End { get; set; }
    }

    public interface IWorkpassResult {
        /// <summary>
        /// The property has a setter, so the whole list can be replaced and not only modified in
        /// place.
        /// </summary>
        List<ResultingInterval> ResultingIntervals { get; set; }
    }

    /// <summary>
    /// The base members are numbered from 0 (Attendence) to 28 (CostCentreRegistrationRule), with
    /// NoGroup at 27. Every alias below reuses one of these numbers.
    /// </summary>
    public enum IntervalGroup {
        Attendence,
        Flextime,
        Overtime,
        Break,
        Absence,
        Supplemental,
        InconvenientHours,
        PostProcessSickAbsence,
        PartTimeOvertime,
        TimeBank,
        TimeBankFromAccount,
        AccountLimit,
        AccountCoding,
        SchemIntervalOvertimeBorder,
        SchemIntervalPartTimeOvertimeBorder,
        WorkTimeReduction,
        CalledIn,
        CalledInPieceWork,
        ForceReasonCode,
        AutomaticRegistration,
        AutomaticAttest,
        Border,
        AttendanceStatus,
        AccountRounding,
        Account2ResultingInterval,
        TimeGenerating,
        OnCall,
        NoGroup,
        CostCentreRegistrationRule,
        // Names the callers use for the groups above.
        PlannedAttendance = Attendence, MainSchedule = Attendence, Regular = Attendence,
        Flex = Flextime,
        MissingInterval = Overtime,
        BreakInterval = Break, BreakRule = Break, FactualBreak = Break,
        /// <summary>
        /// Here Attendance, NonOvertime and AbsenceDefinition all equal Absence (4). A test for
        /// IntervalGroup.Attendance therefore also matches Absence, and a switch cannot list both
        /// as cases because duplicate constant labels do not compile.
        /// </summary>
        Attendance = Absence, NonOvertime = Absence, AbsenceDefinition = Absence,
        IntervalSupplemental = Supplemental,
        Any = InconvenientHours, Payroll = InconvenientHours,
        AbsenceSick = PostProcessSickAbsence, Sickrule = PostProcessSickAbsence, SickHelper = PostProcessSickAbsence,
        EmploymentSchedule = PartTimeOvertime,
        AfterAllRules = TimeBank, FixedOverTime = TimeBank,
        Time_Spans = TimeBankFromAccount, EvaluateRoundOffTimeOnAccounts = TimeBankFromAccount,
        Transaction = AccountLimit, AccountFilter = AccountLimit,
        AbsenceReason = AccountCoding,
        AfterAllScheduleAndCollisionRules = SchemIntervalOvertimeBorder, Interval2Lunch = SchemIntervalOvertimeBorder,
        AfterAllScheduleAndCollisionRules2 = SchemIntervalPartTimeOvertimeBorder, AttributExtraTime = SchemIntervalPartTimeOvertimeBorder,
        TimeReductions = WorkTimeReduction, WorkTimeReductionCalculation = WorkTimeReduction,
        MinimumBreak = CalledIn,
        CalledInPieceWorkRule = CalledInPieceWork,
        Registration = ForceReasonCode,
        Schedule = AutomaticRegistration, RegistrationRounding = AutomaticRegistration,
        IntervalType_Violation = AutomaticAttest, Validation = AutomaticAttest,
        Inom_Avstamnings_Period = Border,
        PresenceStatus = AttendanceStatus,
        EndFlexTime = AccountRounding, Presence = AccountRounding,
        Tid = Account2ResultingInterval,
        dummy = TimeGenerating, AttendanceFlexTime = TimeGenerating,
        /// <summary>
        /// Work, OnCallIntervals and OnCallCalculationRule all equal OnCall (26). ToString on a
        /// value shared by several names returns one of those names, and the enum gives no rule for
        /// which one.
        /// </summary>
        Work = OnCall, OnCallIntervals = OnCall, OnCallCalculationRule = OnCall
    }

    /// <summary>
    /// Unknown is 0, so it is the value of a default or uninitialized RegistrationDirection, and
    /// Enum.Parse of "Normal" also yields it.
    /// </summary>
    public enum RegistrationDirection {
        Unknown,
        In,
        Out,
        // Normal (and its other names) leaves the direction to be worked out from the order.
        NOT_DEFINED = Unknown, None = Unknown, Normal = Unknown, Arrival = Unknown, Attendance = Unknown,
        IN = In,
        OUT = Out, Check_out = Out,
        // Names the server business layer (038) uses.
        AssumedIn = 3,
        AssumedOut = 4,
        /// <summary>
        /// AssumedIn (3), AssumedOut (4), ManualIn (5) and ManualOut (6) sit above Out (2), so no
        /// alias shares their numbers.
        /// </summary>
        ManualIn = 5,
        ManualOut = 6,
    }

    /// <summary>
    /// The levels are Low 0, Medium 1 and High 2. An ordering test such as level &gt;= Medium
    /// therefore matches both the Warning and Error aliases.
    /// </summary>
    public enum ViolationLevel {
        Low,
        Medium,
        High,
        Fox_1 = Low, Undefined = Low, Normal = Low, Violation_Information = Low,
        Fox_2 = Medium, Warning = Medium,
        Fox_3 = High, Error = High, Invalid = High
    }

    /// <summary>
    /// This enum has no aliases, and None is 0, so None is the default value.
    /// </summary>
    public enum ViolationType {
        None,
        Truancy,
        DoctorsNoteRequired,
        CONFLICT,
        REGISTRATION_DIRECTION,
        RULE_VIOLATION
    }

    /// <summary>
    /// The states run from Created (0) to NoLunchBreak (7). OK is an alias of Complete (6), and
    /// both Create and Unchecked equal Created.
    /// </summary>
    public enum WorkDayState {
        Created,
        MissingStartSuspected,
        MissingEndSuspected,
        ViolationFreePeriod,
        ViolationWorkDayLength,
        ViolationDailyRestingPeriod,
        Complete,
        NoLunchBreak,
        Create = Created, Unchecked = Created,
        IncompleteWorkPassList_FirstMissing = MissingStartSuspected,
        IncompleteWorkPassList_EndMissing = MissingEndSuspected,
        FreeTimeGap = ViolationFreePeriod,
        WorkingDayToLong = ViolationWorkDayLength,
        OK = Complete
    }

    /// <summary>
    /// The statuses run from Estimate (0) to WARNING (5). The default value is Estimate, which is
    /// also named UNKNWON.
    /// </summary>
    public enum WorkpassStatus {
        Estimate,
        Violation,
        NotProcessable,
        Future,
        AttestNotNeeded,
        WARNING,
        // The names the work pass providers map (OK, IGNORE, ERROR, WARNING, UNKNWON) and others.
        UNKNWON = Estimate,
        OK = AttestNotNeeded, Approved = AttestNotNeeded,
        IGNORE = NotProcessable,
        ERROR = Violation, Error = Violation, Unapproved = Violation,
        Done = WARNING, Changed = WARNING, ViolationRule = WARNING,
        // Names the server business layer (038) uses.
        InvalidAttestation = 6,
        NotCompleted = 7,
    }
}
