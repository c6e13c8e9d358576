using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using ResultingInterval = LanvoTo.Contracts.ResultingInterval;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Loads an employee's shifts for a view period once, then serves per-shift results from
    /// in-memory indexes, so reading WorkpassResults issues no further queries.
    /// </summary>
    public class WorkpassState
    {
        private readonly ListDictionary<long, LanvoTo.Contracts.Registration> registrationIndex;
        private readonly ListDictionary<long, LanvoTo.Contracts.AccountTransaction> manualTransactionIndex;
        private readonly ListDictionary<int, ResultingInterval> resultingIntervalIndex;
        private readonly ListDictionary<int, LanvoTo.Contracts.AccountTransaction> accountTransactionIndex;

        private readonly IEnumerable<Workpass> workpasses;



        public WorkpassState(
            int employmentId,
            List<LanvoTo.Contracts.Registration> registrations,
            List<LanvoTo.Contracts.AccountTransaction> manualTransactions, 
            ViewPeriod period,
            ViewPeriod periodDays, 
            bool isReduceLookAhead, 
            bool onCallWorkpasses)
        {
            PRITANEX.Shared.Orm.Predicate<Workpass.Operands> workpassFilter;
            PRITANEX.Shared.Orm.Predicate<ResultingIntervals.Operands> resultingIntervalFilter;
            PRITANEX.Shared.Orm.Predicate<AccountLedger.Operands> accountTransactionFilter;

            // Registrations without a shift are keyed under long.MaxValue, which no shift Id
            // matches, so they never appear in any result. A null list leaves the index null.
            registrationIndex = registrations?.Index(r => r.WorkpassId ?? long.MaxValue);
            manualTransactionIndex = manualTransactions?.Index(m => m.WorkpassId ?? long.MaxValue);

            // Shifts are filtered by periodDays, while intervals and postings below are filtered
            // by period, so the two sets can cover different date ranges.
            workpassFilter = o => o.AccountDate.InDateTimeRangeEndInclusive(periodDays)
                        & o.ResourceMembership.Oid_EmploymentId == employmentId
                        & (onCallWorkpasses ? o.Type == WorkpassType.OnCall : o.Type != WorkpassType.OnCall);
            
            resultingIntervalFilter = o => o.WorkPassOrNull.AccountDate.InDateTimeRangeEndInclusive(period)
                        & o.WorkPassOrNull.ResourceMembership.Oid_EmploymentId == employmentId;

            accountTransactionFilter = o => o.WorkPassOrNull.AccountDate.InDateTimeRangeEndInclusive(period)
                        & o.WorkPassOrNull.ResourceMembership.Oid_EmploymentId == employmentId;

            // Reduced look-ahead drops the upper bound of the range, so every shift on or after
            // period.Start is loaded, not just those inside the period.
            if (isReduceLookAhead)
            {
                workpassFilter = o =>
                    o.AccountDate >= period.Start
                     & o.ResourceMembership.Oid_EmploymentId == employmentId
                     & (onCallWorkpasses ? o.Type == WorkpassType.OnCall : o.Type != WorkpassType.OnCall);

                resultingIntervalFilter = o =>
                    o.WorkPassOrNull.AccountDate >= period.Start
                    & o.WorkPassOrNull.ResourceMembership.Oid_EmploymentId == employmentId;

                accountTransactionFilter = o =>
                        o.WorkPassOrNull.AccountDate >= period.Start
                        & o.WorkPassOrNull.ResourceMembership.Oid_EmploymentId == employmentId;
            }
            
            
            
            // Materialized at once so that every enumeration of Workpasses and WorkpassResults
            // sees the same shifts without running the query again.
            workpasses = QueryContext.Entities.Workpass.Load(workpassFilter).ToList();

            resultingIntervalIndex = QueryContext.Entities.ResultingIntervals
                .Load(resultingIntervalFilter)
                .Index(k => k.WorkPassId, r => new ResultingInterval
                {
                    Start = r.From,
                    End = r.To,
                    Length = r.Length,
                    IntervalSubTypeId = r.IntervalSubTypeId,
                    IntervalStandardTypeId = r.DefaultIntervalSubTypeId
                });

            // Column order in the projection fixes the indexes used below: d[0] shift, d[1]
            // account, d[2] time, d[3] amount, d[4] unit, d[5] activity.
            accountTransactionIndex = QueryContext.Entities.AccountLedger.Load(
                    v => v.WorkPassId | v.AccountId | v.TransactionTime | v.Amount | v.Account.Unit | v.ActivityId,
                    accountTransactionFilter,
                    sort: null,
                    take: null,
                    loadOptimization: null,
                    typeFactory: d =>
                    {
                        int workpassId = (int) d[0];
                        LanvoTo.Contracts.AccountTransaction accountTransaction = new LanvoTo.Contracts.AccountTransaction
                        {
                            AccountId = (int) d[1]
                            , Time = (DateTime) d[2]
                            , UnitAmount = (AccountUnit) d[4] != AccountUnit.TimePeriod 
                                ? null 
                                : (int?) d[3]
                            , TimeAmount = (AccountUnit) d[4] == AccountUnit.TimePeriod 
                                ? new TimeSpan?() 
                                : TimeSpan.FromSeconds((int) d[3])
                            , ActivityId = (int?) d[5]
                        };

                        return new KeyValuePair<int, LanvoTo.Contracts.AccountTransaction>(workpassId, accountTransaction);

                    })
                .Index(a => a.Key, a => a.Value);
        }



        public IEnumerable<Workpass> Workpasses
        {
            get { return workpasses; }
        }

        /// <summary>
        /// Each enumeration builds new WorkpassResult objects from the indexes; a shift with
        /// nothing indexed for a collection gets whatever GetValueOrNull returns for a missing key.
        /// </summary>
        public IEnumerable<WorkpassResult> WorkpassResults
        {
            get { return workpasses.Select(w => GetWorkpassResult(w)); }
        }


        private WorkpassResult GetWorkpassResult(Workpass workpass)
        {
            var result = new WorkpassResult
            {
                Id = workpass.Id,
                Workpass = WorkpassKeyComparer.GetKeyFromEntity(workpass),
                Registrations = registrationIndex.GetValueOrNull(workpass.Id),
                ManualTransactions = manualTransactionIndex.GetValueOrNull(workpass.Id),
                ResultingIntervals = resultingIntervalIndex.GetValueOrNull(workpass.Id),
                ResultingTransactions = accountTransactionIndex.GetValueOrNull(workpass.Id)
            };

            return result;
        }

        private List<ResultingInterval> GetResultingIntervals(Workpass workpass)
        {
            return workpass
                .ResultingIntervalsByWorkPass
                .Select(r => new ResultingInterval
                {
                    Start = r.From
                    , End = r.To
                    , Length = r.Length
                    , IntervalSubTypeId = r.IntervalSubTypeId
                    , IntervalStandardTypeId = r.DefaultIntervalSubTypeId
                }).ToList();
        }

        /// <summary>
        /// Same unit rule as the projection in the constructor, but it reads the shift's navigation
        /// property and sets no ActivityId.
        /// </summary>
        private List<LanvoTo.Contracts.AccountTransaction> GetAccountTransactions(Workpass workpass)
        {
            return workpass
                .AccountLedgerByWorkPass
                .Select(l => new LanvoTo.Contracts.AccountTransaction
                {
                    AccountId = l.AccountId.Value
                    , Time = l.TransactionTime
                    , UnitAmount = l.Account.Unit != AccountUnit.TimePeriod 
                        ? null 
                        : (int?) l.Amount
                    , TimeAmount = l.Account.Unit == AccountUnit.TimePeriod 
                        ? new TimeSpan?() 
                        : TimeSpan.FromSeconds(l.Amount)
                }).ToList();
        }
    }
}
