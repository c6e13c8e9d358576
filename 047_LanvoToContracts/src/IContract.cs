/*
 * Declares what a contract implementation must supply: rule and interval lookups per group,
 * account lists, registration and workday options, and the steps that turn schedules,
 * registrations and transactions into calculated workpasses. The steps share an
 * IContractWorkpasProviderCollection and an IContractWorkpassProviderCreator. PostWorkpassCreator
 * and CalculateWorkpass take an IWorkDayCollection, such as the one CreateWorkDayCollection
 * returns, so one must exist before they are called.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Contracts {
    public interface IContract {

        string GetId();
        RuleGroup[] GetCompatibleRules();
        IRule[] GetRule(IntervalGroup group);
        ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group);
        int[] GetStandardIntervalsForGroup(IntervalGroup group);
        int[] GetManualTransactionAccounts();
        int[] GetProjectAccounts();
        int[] GetCostCentreAccounts();
        RegistrationOptions GetRegistrationOptions();
        WorkDayOptions GetWorkDayOptions();
        /// <summary>
        /// Returns the AccountPeriod for accountId at transactionTime; since AccountPeriod.End is
        /// nullable, callers must handle a period with no end.
        /// </summary>
        AccountPeriod GetAccountPeriodForTransaction(int accountId, DateTime transactionTime);
        EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider schduleProvider, DateTime from, DateTime to);
        /// <summary>
        /// expiresAt is out, so every implementation must assign it before returning;
        /// attendanceStatus is ref, so an implementation may replace the caller's object, not only
        /// change its fields.
        /// </summary>
        void CalculateWorkpass(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IWorkDayCollection workdayCollection, DateTime from, DateTime to, out DateTime? expiresAt, ref AttendanceStatus attendanceStatus, int employmentId);
        void SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> map);

        void CreateWorkpassProviders(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, List<EffectiveScheduleInterval> intervals, List<Registration> registrations, List<AccountTransaction> manualTransactions, WebTime.Bocif.ViewPeriod savePeriod, bool oncallWorkpass);
        IWorkDayCollection CreateWorkDayCollection(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, bool createEmpty, bool forceEmptyLastDay);
        void PostWorkpassCreator(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, IWorkDayCollection workdayCollection, DateTime from, DateTime to);
        List<IContractWorkpassProvider> CostCentreCalculation(List<object> helpers, List<IContractWorkpassProvider> contractWorkpassList, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, List<CostCentreRegistration> costCentreRegistrations, DateTime from, DateTime to);
    }

}
