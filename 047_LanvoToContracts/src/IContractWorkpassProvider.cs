/*
 * Declares the per-workpass unit that contracts calculate on, and the factory that builds it. A
 * provider exposes its source data (schedule intervals, registrations, manual transactions,
 * activity progress) and its time bounds, and it collects results: resulting intervals, account
 * transactions, status and violation details. Most members only read or append, so the provider
 * holds the running state that successive contract steps build up.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;

namespace LanvoTo.Contracts {
    public interface IContractWorkpassProvider : IWorkPass {

        EffectiveScheduleInterval[] GetScheduleIntervals(DateTime from, DateTime to);

        void AddScheduleInterval(EffectiveScheduleInterval scheduleInterval);

        Registration[] GetRegistrations();

        AccountTransaction[] GetManualTransactions();

        ActivityProgress[] GetActivityProgressTimeAmount();

        DateSet GetDateSet(int dateSetId);

        /// <summary>
        /// The only time property with a setter; Interval&lt;T&gt;.TransactionTime and AccountTime
        /// read it through a wrapped provider.
        /// </summary>
        DateTime AccountTime {
            get;
            set;
        }

        DateTime From {
            get;
        }

        DateTime To {
            get;
        }

        DateTime RangeEnd {
            get;
        }

        DateTime RangeStart {
            get;
        }

        DateTime AttendanceStart {
            get;
        }

        /// <summary>
        /// IContractWorkpassProviderComparer sorts on this first and on From second.
        /// </summary>
        int ResourceMemberShipId {
            get;
        }

        void AddResultingInterval(ResultingInterval interval);

        IEnumerable<ResultingInterval> ResultingIntervals();

        IEnumerable<EffectiveScheduleInterval> EffectiveSchedule();

        void AddAccountTransaction(AccountTransaction transaction);

        void RemoveAccountTransaction(AccountTransaction transaction);

        TimeSpan GetAccumulatedAmount(AccountTransaction transcation);

        TimeSpan GetAccumulatedAmount(int accountId);

        AccountBalance GetBalance(int accountId);

        void SetStatus(WorkpassStatus status);

        WorkpassStatus GetStatus();

        void SetViolationType(ViolationType violationType);

        void SetViolationDescription(string text);

        void SetViolationLevel(ViolationLevel level);

        void SetRegistrationDirection(DateTime registrationTime, RegistrationDirection direction);

        /// <summary>
        /// Returns a nullable span, so callers must handle null; the overload with rangeBefore and
        /// rangeAfter takes the same kinds of spans as RegistrationOptions.RangeBeforeInterval and
        /// RangeAfterInterval.
        /// </summary>
        TimeSpan? GetIntervalDistance(DateTime registrationTime);

        TimeSpan? GetIntervalDistance(DateTime registrationTime, TimeSpan rangeBefore, TimeSpan rangeAfter);

        void AddRegistration(Registration registration);

        bool IsWithinRegistrationDistance(DateTime registrationTime, TimeSpan registrationRange);

        void AddManualTransaction(AccountTransaction transaction);

        void AddProjectActivityProgressTimeAmount(ActivityProgress activityProgress);

        bool IsIntersecting(DateTime activityProgressTime);

        bool IsFromBorderInterval{
            get;
        }

        bool IsFromManualTransaction {
            get;
        }

        /// <summary>
        /// Unlike the other flags this one is settable, and Interval&lt;T&gt;.IsEmptyWorkday reads
        /// it.
        /// </summary>
        bool IsEmptyWorkday {
            get;
            set;
        }

        bool IsOnCall {
            get;
        }

        bool IsFromPlannedInterval {
            get;
        }

        bool IsFromRegistration {
            get;
        }

        bool IsAttestedDay(DateTime date);

        List<AccountTransaction> ResultingTransactions {
            get;
        }

    }

    /// <summary>
    /// Seven overloads build a provider from a schedule interval (optionally flagged as border), a
    /// registration, a manual transaction, or an account date, the last optionally with a deviant
    /// resource membership id or an empty-workday flag.
    /// </summary>
    public interface IContractWorkpassProviderCreator {

        IContractWorkpassProvider CreateContractWorkpassProvider(EffectiveScheduleInterval interval);

        IContractWorkpassProvider CreateContractWorkpassProvider(bool isBorderInterval, EffectiveScheduleInterval interval);

        IContractWorkpassProvider CreateContractWorkpassProvider(Registration registration);

        IContractWorkpassProvider CreateContractWorkpassProvider(AccountTransaction transaction);

        IContractWorkpassProvider CreateContractWorkpassProvider(DateTime accountDate);

        IContractWorkpassProvider CreateContractWorkpassProvider(DateTime accountDate, int deviantResourceMembershipId);

        IContractWorkpassProvider CreateContractWorkpassProvider(DateTime accountDate, bool isEmptyWorkday);
    }
}
