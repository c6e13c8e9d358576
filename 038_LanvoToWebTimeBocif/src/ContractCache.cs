/*
 * Builds and caches contract objects by id, plus the contract and rule type lists and the standard
 * interval map they share. A contract is built by loading its entity and related rows into a
 * ContractConfig, which the contract manager service turns into an IContract. Built contracts live
 * in a static dictionary shared by all contexts, guarded by a lock. The ContractCache instance of
 * the current query context keeps its own map of contracts invalidated in that context, and
 * GetContract checks it first, so a context sees its own changes. The shared entry is removed only
 * after that context commits. Employment queries load contract rows, merge spans of the same
 * contract and resolve each span to a cached contract.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;

using LanvoTo.Contracts;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class ContractCache
    {
        private static Log log = LogHandler.CreateLogger("query.contract");
        /// <summary>
        /// Service address passed to QueryContext.GetService each time a contract manager is
        /// needed.
        /// </summary>
        private static string contractManagerUri = "LanvoTo.zalnebex.se/Contracts/Manager";
        /// <summary>
        /// Filled once by InitializeTypeCache and returned as is by GetContractTypes; null until a
        /// ContractCache has been constructed.
        /// </summary>
        private static List<ContractTypeIdentifier> contractTypes;
        private static List<RuleTypeIdentifier> ruleTypes;
        /// <summary>
        /// Built lazily by GetStandardIntervalTypes, and the same dictionary is handed to every
        /// created contract.
        /// </summary>
        private static Dictionary<ScheduleStandardIntervalType, int> standardTypes;

        /// <summary>
        /// Static cache shared across all contexts and sessions; read and written only under
        /// contractInstanceLock.
        /// </summary>
        private static Dictionary<int, IContract> contractInstances = new Dictionary<int, IContract>();
        /// <summary>
        /// Per-instance, created on first InvalidateContract; a null value means the contract must
        /// be rebuilt for this context on next use.
        /// </summary>
        private Dictionary<int, IContract> updatedContracts;

        private static object contractInstanceLock = new object();
        /// <summary>
        /// Volatile so the unlocked first check sees the write made under the lock; it is set only
        /// after both lists are assigned.
        /// </summary>
        private static volatile bool areContractTypesLoaded = false;
        private static object contractTypeLock = new object();
        private static object standardTypeLock = new object();


        #region Get data
        private static IContractManager GetContractManager()
        {
            return QueryContext.GetService<IContractManager>(contractManagerUri);
        }
        /// <summary>
        /// Double-checked locking: the outer check avoids the lock once loaded, and the inner check
        /// stops a second thread that waited on the lock from loading again. If a manager call
        /// throws, the flag stays false and the next constructor tries again.
        /// </summary>
        private static void InitializeTypeCache()
        {
            if (!areContractTypesLoaded)
            {
                lock (contractTypeLock)
                {
                    if (!areContractTypesLoaded)
                    {
                        contractTypes = new List<ContractTypeIdentifier>(GetContractManager().GetContractTypes());
                        ruleTypes = new List<RuleTypeIdentifier>(GetContractManager().GetRuleTypes());
                        areContractTypesLoaded = true;
                    }
                }
            }
        }
        #endregion

        #region Create contracts
        private static ContractConfig GetContractConfiguration(int contractId)
        {
            // The include expression loads rule instances, their interval rules and the salary
            // period together with the contract, so the mapping below works on loaded data.
            LanvoTo.Entities.Contract contract = QueryContext.Entities.Contract.LoadById(contractId, true, i => i.RalnerelInstanceOrNullByContract & i.RalnerelInstanceOrNullByContract.RalnerelIntervalRuleOrNullByRalnerelInstance & i.SalaryPeriodOrNull);
            // Only active rule instances become RuleConfigs. A contract without a salary period
            // gives a null SalaryPeriod, and each reference list becomes an array, empty when
            // there are no rows.
            return new ContractConfig
            {
                Name = contract.Name,
                Uri = contract.UriConfig,
                Config = contract.Config,
                SalaryPeriod = contract.SalaryPeriod != null ? contract.SalaryPeriod.DateSet : null,
                References = new ContractReferenceConfig
                {
                    NamedPeriods = contract.Contract2NamedDateSetByContract
                        .Select(r => new ContractReference { Id = r.DatesetId, Value = r.Value }).ToList().ToArray(),
                    ScheduleIntervals = contract.Contract2IntervalSubTypeByContract
                        .Select(r => new ContractReference { Id = r.IntervalSubTypeId, Value = r.Value }).ToList().ToArray(),
                    Accounts = contract.Contract2AccountByContract
                        .Select(r => new ContractReference { Id = r.AccountId, Value = r.Value }).ToList().ToArray(),
                    RegistrationReasons = contract.Contract2RegistrationReasonByContract
                        .Select(r => new ContractReference { Id = r.ReasonId, Value = r.Value }).ToList().ToArray(),
                },
                RuleConfigs = contract.RalnerelInstanceByContract.Where(i => i.IsActive)
                    .Select(i => new RuleConfig
                    {
                        Uri = i.UriConfig,
                        Config = i.Config,
                        References = new ContractReferenceConfig
                        {
                            NamedPeriods = i.RalnerelInstance2NamedDateSetByRalnerelInstance
                                .Select(r => new ContractReference { Id = r.DatesetId, Value = r.Value }).ToList().ToArray(),
                            ScheduleIntervals = i.RalnerelInstance2IntervalSubTypeByRalnerelInstance
                                .Select(r => new ContractReference { Id = r.IntervalSubTypeId, Value = r.Value }).ToList().ToArray(),
                            Accounts = i.RalnerelInstance2AccountByRalnerelInstance
                                .Select(r => new ContractReference { Id = r.AccountId, Value = r.Value }).ToList().ToArray(),
                            RegistrationReasons = i.RalnerelInstance2RegistrationReasonByRalnerelInstance
                                .Select(r => new ContractReference { Id = r.ReasonId, Value = r.Value }).ToList().ToArray(),
                        },
                        RuleIntervalConfigs = i.RalnerelIntervalRuleByRalnerelInstance
                            .Select(r => new RuleIntervalConfig
                            {
                                AccountId = r.AccountId,
                                IntervalSubTypeId = r.IntervalSubTypeId,
                                ReasonId = r.ReasonId,
                                IntervalStandardTypeId = r.DefaultIntervalSubTypeId,
                            }).ToList().ToArray(),
                    }).ToList().ToArray(),
            };
        }
        private static Dictionary<ScheduleStandardIntervalType, int> GetStandardIntervalTypes()
        {
            // The lock is taken on every call, not only the first, so no caller can see
            // standardTypes while it is being assigned.
            lock (standardTypeLock)
            {
                if (standardTypes == null)
                {
                    standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true).Values.IndexDistinct(k => k.Key, v => v.Value);
                }
            }
            return standardTypes;
        }
        /// <summary>
        /// Hits the database and the contract manager each time; callers cache the result
        /// themselves.
        /// </summary>
        private static IContract CreateContract(int contractId)
        {
            ContractConfig config = GetContractConfiguration(contractId);
            IContract newContract = GetContractManager().GetContract(config);
            newContract.SetStandardIntervalMap(GetStandardIntervalTypes());
            log.Info("Created contract {0}", config.Name);
            return newContract;
        }
        public static IContract GetContract(int contractId)
        {
            // The cache of the current query context, which may differ from the instance this
            // static method is reached through.
            var con = QueryContext.ContractCache;
            IContract contract;
            // Contracts invalidated in this context are served only from this context's map, so
            // the stale shared copy is never returned here. A rebuilt contract is stored only in
            // that map, not in contractInstances.
            if (con.updatedContracts != null && con.updatedContracts.TryGetValue(contractId, out contract))
            {
                //  Don't lock here since this lock is global and we don't want to block other sessions
                //  This will require a second lock at most
                if (contract == null)
                    contract = con.updatedContracts[contractId] = CreateContract(contractId);
                return contract;
            }

            // Shared cache lookup; the lock is released before building, so a slow build does not
            // block other contract lookups.
            lock (contractInstanceLock)
            {
                if (contractInstances.TryGetValue(contractId, out contract))
                    return contract;
            }
            // Two threads missing the same id may both build it; the last write wins and each
            // caller returns the contract it built.
            contract = CreateContract(contractId);
            lock (contractInstanceLock)
            {
                contractInstances[contractId] = contract;
            }
            return contract; 
        }

        #endregion

        /// <summary>
        /// Runs after commit, so later contexts rebuild from committed data; it logs only when an
        /// entry was actually removed.
        /// </summary>
        private static void FlushCachedContract(int contractId)
        {
            lock (contractInstanceLock)
            {
                if (contractInstances.Remove(contractId))
                {
                    log.Info("Contract id {0} flushed.", contractId);
                }
            }
        }
       
        /// <summary>
        /// Each construction ensures the static type lists are loaded, so GetContractTypes and
        /// GetRuleTypes return data on any instance.
        /// </summary>
        public ContractCache()
        {
            InitializeTypeCache();
        }

        /// <summary>
        /// Marks the contract as changed for this context only and registers removal of the shared
        /// copy after commit. Calling it again for the same id resets the entry to null, so a
        /// contract rebuilt earlier in this context is rebuilt again on next use.
        /// </summary>
        public void InvalidateContract(int contractId)
        {
            if (updatedContracts == null)
                updatedContracts = new Dictionary<int, IContract>();
            if (!updatedContracts.ContainsKey(contractId))
                log.Info("Contract id {0} invalidated.", contractId);
            updatedContracts[contractId] = null;
            // Clears data derived from the contract in WorkpassCalculator as well.
            WorkpassCalculator.InvalidateContract(contractId);

            //  Remove contract from cache after commit
            QueryContext.PostActions.AddPostCommit(() => FlushCachedContract(contractId), "Flush_Contract_" + contractId);
        }

        #region Contract Types
        public IEnumerable<ContractTypeIdentifier> GetContractTypes()
        {
            return contractTypes;
        }
        public IEnumerable<RuleTypeIdentifier> GetRuleTypes()
        {
            return ruleTypes;
        }
        #endregion

        #region Contract for employment
        /// <summary>
        /// The Select is lazy: GetContract runs for each merged span every time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<EmploymentContract> GetContractsForEmployment(int employmentId, ViewPeriod period)
        {
            return GetEmploymentContractIds(employmentId, period)
                .Select(c => new EmploymentContract { Contract = GetContract(c.ContractId), From = c.From, To = c.To, ContractId = c.ContractId });
        }

        /// <summary>
        /// Unlike GetContractsForEmployment, only spans of the given contract are returned, each
        /// still resolved through GetContract.
        /// </summary>
        public IEnumerable<EmploymentContract> GetContractForEmployment(int employmentId, int contractId, ViewPeriod period)
        {
            return GetEmploymentContractId(employmentId, contractId, period)
                .Select(c => new EmploymentContract { Contract = GetContract(c.ContractId), From = c.From, To = c.To, ContractId = c.ContractId });
        }

        public IEnumerable<EmploymentContract> GetContractsForResourceMembership(int resourceMembershipId, ViewPeriod period)
        {
            return GetResourceMembershipContractIds(resourceMembershipId, period)
                .Select(c => new EmploymentContract { Contract = GetContract(c.ContractId), From = c.From, To = c.To, ContractId = c.ContractId });
        }

        /// <summary>
        /// Get contract data of an employment for one contract within the view period, sorted by from date.
        /// </summary>
        /// <param name="employmentId"> Employment id </param>
        /// <param name="contractId"> Contract id </param>
        /// <param name="period"> View period </param>
        /// <returns> Enumeration of contract id, start date and end date. Start dates are equal to the employment contract start or DateTime.MinValue.
        /// End date is DateTime.MaxValue if the employment contract is still valid. </returns>
        private IEnumerable<ContractLifetime> GetEmploymentContractId(int employmentId, int contractId, ViewPeriod period)
        {
            // All rows of the employment are loaded and merged, and then only the spans of this
            // contract are kept, so another contract in between keeps the spans separate.
            return FilterByContract(MergeLifetimes(QueryContext.Entities.Employment.Load(v => v.ContractId | v.From | v.To,
                o => o.Oid_EmploymentId == employmentId & o.PartiallyValidDuring(period),
                s => s.From.Ascending(),
                c => new ContractLifetime { ContractId = (int)c[0], From = (DateTime?)c[1] ?? DateTime.MinValue, To = (DateTime?)c[2] ?? DateTime.MaxValue })), contractId);
        }
        /// <summary>
        /// Lazy filter that keeps input order and yields nothing when no span matches.
        /// </summary>
        private static IEnumerable<ContractLifetime> FilterByContract(IEnumerable<ContractLifetime> lifetimes, int contractId)
        {
            foreach (var lifetime in lifetimes)
            {
                if (lifetime.ContractId == contractId)
                    yield return lifetime;
            }
        }
        /// <summary>
        /// Rows overlapping the view period, with a null From mapped to DateTime.MinValue and a
        /// null To to DateTime.MaxValue, then merged by MergeLifetimes.
        /// </summary>
        private IEnumerable<ContractLifetime> GetEmploymentContractIds(int employmentId, ViewPeriod period)
        {
            return MergeLifetimes(QueryContext.Entities.Employment.Load(v => v.ContractId | v.From | v.To,
                o => o.Oid_EmploymentId == employmentId & o.PartiallyValidDuring(period),
                s => s.From.Ascending(),
                c => new ContractLifetime { ContractId = (int)c[0], From = (DateTime?)c[1] ?? DateTime.MinValue, To = (DateTime?)c[2] ?? DateTime.MaxValue }));
        }


        /// <summary>
        /// Same as GetEmploymentContractIds, but the employment rows are reached through the
        /// resource membership with the given id.
        /// </summary>
        private IEnumerable<ContractLifetime> GetResourceMembershipContractIds(int resourceId, ViewPeriod period)
        {
            return MergeLifetimes(QueryContext.Entities.ResourceMembershipOID.Load(
                v => v.Oid_EmploymentOrNull.EmploymentByOid_EmploymentId.ContractId |
                     v.Oid_EmploymentOrNull.EmploymentByOid_EmploymentId.From |
                     v.Oid_EmploymentOrNull.EmploymentByOid_EmploymentId.To,
                o => o.Id == resourceId &
                     o.Oid_EmploymentOrNull.EmploymentByOid_EmploymentId.PartiallyValidDuring(period),
                s => s.Oid_EmploymentOrNull.EmploymentByOid_EmploymentId.From.Ascending(),
                c => new ContractLifetime { ContractId = (int)c[0], From = (DateTime?)c[1] ?? DateTime.MinValue, To = (DateTime?)c[2] ?? DateTime.MaxValue }));
        }
 
        private class ContractLifetime
        {
            /// <summary> Id is specified as int because one contract represents all versions, thus the aggregation loses the object identity </summary>
            public int ContractId { get; set; }
            /// <summary>
            /// DateTime.MinValue when the row has no start date, and DateTime.MaxValue for To when
            /// it has no end date.
            /// </summary>
            public DateTime From { get; set; }
            public DateTime To { get; set; }
        }

        /// <summary> Merge consecutive lifetimes of the same contract, ordered by from date </summary>
        private static IEnumerable<ContractLifetime> MergeLifetimes(IEnumerable<ContractLifetime> contracts)
        {
            // Holds the span being built; it is yielded only when a row of another contract
            // arrives or the input ends.
            ContractLifetime previous = null;
            // Rows are sorted by From again here, so the result does not depend on the order of
            // the input.
            foreach (var version in contracts.OrderBy((a, b) => a.From.CompareTo(b.From)))
            {
                if (previous == null)
                {
                    previous = version;
                    continue;
                }

                // Rows next to each other in sort order are merged whether or not their dates
                // touch. Example: A Jan–Mar, A Apr–Jun, B Jul–Sep, A Oct–open gives A Jan–Jun, B
                // Jul–Sep, A Oct–MaxValue.
                if (previous.ContractId == version.ContractId)
                {
                    // The merged span takes the To of the later row, and the input object held in
                    // previous is changed in place.
                    previous.To = version.To;
                    continue;
                }

                yield return previous;
                previous = version;
            }
            // Yields the last span; empty input yields nothing because previous is still null.
            if (previous != null)
                yield return previous;
        }
        #endregion
    }
}
