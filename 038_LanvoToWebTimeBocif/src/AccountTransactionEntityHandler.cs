/*
 * Reads account ledger rows as time or unit account transactions, and creates and deletes ledger
 * rows for a workday interval. GetQuery picks a ledger filter from the resource context. It sets
 * up a load of the ledger rows in the view period and, unless the "ignoreBalance" parameter is
 * "true", a per account and membership sum of amounts dated before the period start. It also
 * attaches the related account, activity and membership queries from the view filter. When results
 * are enumerated, rows are filtered by rights, ordered by transaction time, given an opening
 * balance and running sum, and converted to transaction objects. Writes go through
 * CreateAccountTransaction, which ties each new row to a default account period that is looked up
 * or created once per pair and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web;
using PRITANEX.Collections;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using TS = LanvoTo.Transformations.IdentifierTransformations;
using PRITANEX.Localization;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Maps AccountLedger entities to AccountTransaction objects: reads go through the query object
    /// that GetQuery builds, writes through CreateEntity, and deletes through DeleteEntities.
    /// </summary>
    public class AccountTransactionEntityHandler : ManagedEntityHandler<AccountLedger, AccountTransaction, ResourceFilter>
    {
        /// <summary>
        /// One ledger row as loaded, plus the period and balance values that FillAccountPeriod adds
        /// to it afterwards.
        /// </summary>
        public class AccountLedgerResult
        {
            public int Id;
            public DateTime TransactionTime;
            public DateTime? TransactionEndTime;
            /// <summary>
            /// Running total of Amount for the same account key over the rows before this one in
            /// the result, not counting this row; it is set by FillAccountPeriod and not loaded
            /// from storage.
            /// </summary>
            public long Sum;
            /// <summary>
            /// Seconds for time accounts and a plain count for unit accounts, matching the
            /// conversions used when reading and when creating transactions.
            /// </summary>
            public int Amount;
            public int? WorkPassId;
            public int? ActivityId;
            public int ResourceMembershipId;

            /// <summary>
            /// View period bounds copied onto every row; From falls back to DateTime.MinValue, and
            /// To stays null for an open end, which later becomes DateTime.MaxValue with
            /// EndSpecified false.
            /// </summary>
            public DateTime From;
            public DateTime? To;
            public int AccountId;

            /// <summary>
            /// Sum of this account key's amounts dated before the view period start, or 0 when the
            /// balance load is skipped or has no row for the key.
            /// </summary>
            public long BalanceIn;
            public bool IsManual;

            /// <summary>
            /// Pairs the account with the resource membership; this key indexes both the loaded
            /// balances and the running sums in FillAccountPeriod.
            /// </summary>
            public AccountBalanceEntityHandler.AccountKey AccountKey { get { return new AccountBalanceEntityHandler.AccountKey { AccountId = AccountId, ResourceId = ResourceMembershipId }; } }

            /// <summary>
            /// Builds a fresh ledger entity that carries only Id, WorkPassId and ActivityId; it is
            /// the entity half of each result pair, not a copy holding every loaded value.
            /// </summary>
            public AccountLedger LedgerEntry
            {
                get
                {
                    var entry = QueryContext.Entities.AccountLedger.New();
                    entry.SetValue(AccountLedger.Op.Id.PropertyIndex, Id);
                    entry.SetValue(AccountLedger.Op.WorkPassId.PropertyIndex, WorkPassId);
                    entry.SetValue(AccountLedger.Op.ActivityId.PropertyIndex, ActivityId);
                    return entry;
                }
            }

            /// <summary>
            /// The operand order fixes the indexes read by GetResults: Id is d[0], TransactionTime
            /// d[1], and so on up to IsManual at d[8]. Adding or reordering an operand needs the
            /// same change there. Sum, BalanceIn, From and To are not part of this load.
            /// </summary>
            public static EntityValues<AccountLedger.Operands> GetValues =
                v => v.Id |
                    v.TransactionTime |
                    v.Amount |
                    v.WorkPassId |
                    v.ActivityId |
                    v.ResourceMembershipId |
                    v.AccountId |
                    v.TransactionEndTime |
                    v.IsManual;

            /// <summary>
            /// Casts each loaded value by position; WorkPassId, ActivityId and TransactionEndTime
            /// use nullable casts because those values can be empty.
            /// </summary>
            public static TypeFactory<AccountLedgerResult> GetResults =
                d => new AccountLedgerResult
                {
                    Id = (int)d[0],
                    TransactionTime = (DateTime)d[1],
                    Amount = (int)d[2],
                    WorkPassId = (int?)d[3],
                    ActivityId = (int?)d[4],
                    ResourceMembershipId = (int)d[5],
                    AccountId = (int)d[6],
                    TransactionEndTime = (DateTime?)d[7],
                    IsManual = (bool)d[8]
                };
        }

        /// <summary>
        /// Holds the ledger and balance loads and the optional related queries set by GetQuery, and
        /// joins them only when results are enumerated.
        /// </summary>
        public class AccountTransactionEntityQuery : EntityQuery
        {
            public IEnumerable<AccountLedgerResult> Query { get; set; }
            /// <summary>
            /// Null when balances are ignored; every BalanceIn is then 0.
            /// </summary>
            public IEnumerable<AccountBalanceEntityHandler.AccountBalanceRow> BalanceQuery { get; set; }

            /// <summary>
            /// These three are null when the view filter has no query for that resource. A missing
            /// account query makes every row a time transaction with no Account, and a missing
            /// activity query gives activities that carry only an id.
            /// </summary>
            public EntityHandler<LanvoTo.Entities.Account, Account, NameIdResourceFilter>.EntityQuery AccountQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Activity, Activity, IdentifierResourceFilter>.EntityQuery ActivityQuery { get; set; }
            public EntityHandler<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>.EntityQuery ResourceQuery { get; set; }

            protected override IEnumerable<KeyValuePair<AccountLedger, AccountTransaction>> GetResultsInternal()
            {
                // Collapses rows that share a ledger id into one.
                var transactions = Query.Distinct(t => t.Id);
                // Turns the summed balance rows into a lookup from account key to the summed
                // amount.
                var balances = BalanceQuery.IndexDistinct(a => a.Key, v => v.Balance);
                var accounts = AccountQuery.GetIndexedDistinctResultsOrNull<int, LanvoTo.Entities.Account, Account, NameIdResourceFilter>(a => a.Id.Value);

                // Sub activities are flattened into the same index, so a ledger row can resolve an
                // activity at any depth of the tree by its internal id.
                var activities = ActivityQuery == null ? null : ActivityQuery.GetResources().Flatten(a => a.SubActivities).IndexDistinct(a => TS.ToInternalId(a.Id).Value);
                var resources = ResourceQuery.GetIndexedDistinctResultsOrNull<int, ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(o => o.Id.Value);

                // With a full report query and the global right over the view period, every row
                // passes. Otherwise each row needs ReadUnapproved on its membership, and also
                // ReadPrivilegedUnapproved unless account results exist and show the account as
                // not privileged.
                var getAllWorkpasses = QueryContext.IsFullReportQuery &&
                    Authorization.TryAssertGlobalRightDuring(
                        RightsAttribute.ReadOthersValidTransactionsLocal,
                        QueryContext.ViewPeriod);

                // When account results exist, rows whose account is absent from them are dropped.
                // This also keeps the accounts[t.AccountId] lookups further down from missing.
                var filteredTransactions =
                        transactions
                            .Where(t => (accounts == null || accounts.ContainsKey(t.AccountId)) &&
                            (getAllWorkpasses ||
                            (Authorization.TryAssertResourceMembershipRight(t.ResourceMembershipId, RightsAttribute.ReadUnapproved) &&
                            ((accounts != null && !accounts[t.AccountId].IsPrivileged) || Authorization.TryAssertResourceMembershipRight(t.ResourceMembershipId, RightsAttribute.ReadPrivilegedUnapproved)))))
                            .OrderBy((a, b) => a.TransactionTime.CompareTo(b.TransactionTime));
                // Sorting must come first, because FillAccountPeriod builds running sums in the
                // order rows arrive; ordered by transaction time, each Sum covers the earlier
                // transactions.
                var filled = FillAccountPeriod(filteredTransactions, balances);

                // The whole chain is lazy, so the loads, rights checks and sums run only when the
                // caller enumerates the result.
                return filled.Select(t =>
                {
                    var entity = t.LedgerEntry;
                    AccountTransaction obj;
                    // Any account that is not a UnitAccount, or unknown without account results, is built as a time account.
                    if (accounts == null || !(accounts[t.AccountId] is UnitAccount))
                    {
                        // We assume it's a time account.
                        obj = new TimeAccountTransaction
                            {
                                IsManual = t.IsManual,
                                IsManualSpecified = true,
                                Period =
                                    new TimeAccountPeriod
                                        {
                                            Start = t.From,
                                            End = t.To ?? DateTime.MaxValue,
                                            EndSpecified = t.To != null,
                                            BalanceForward = XmlConvert.ToString(TimeSpan.FromSeconds(t.BalanceIn)),
                                        },
                                BalanceForward = XmlConvert.ToString(TimeSpan.FromSeconds(t.Sum)),
                                Amount = XmlConvert.ToString(TimeSpan.FromSeconds(t.Amount)),
                                TransactionTime = t.TransactionTime,
                                TransactionEndTime = t.TransactionEndTime.HasValue ? t.TransactionEndTime.Value : DateTime.MinValue,
                                TransactionEndTimeSpecified = t.TransactionEndTime.HasValue,
                                Activity =
                                    t.ActivityId == null
                                        ? null
                                        : activities != null
                                            ? activities.GetValueOrNull(t.ActivityId)
                                            : new Activity { Id = TS.ToIdentifierArray(t.ActivityId) },
                                Account = accounts == null ? null : (TimeAccount)accounts.GetValueOrNull(t.AccountId),
                                ResourceMembership = resources.GetValueOrNull(t.ResourceMembershipId)
                            };
                    }
                    else
                    {
                        // We assume it's a unit account.
                        obj = new UnitAccountTransaction
                            {
                                IsManual = t.IsManual,
                                IsManualSpecified = true,
                                Period =
                                    new UnitAccountPeriod
                                        {
                                            Start = t.From,
                                            End = t.To ?? DateTime.MaxValue,
                                            EndSpecified = t.To != null,
                                            BalanceForward = t.BalanceIn
                                        },
                                BalanceForward = t.Sum,
                                BalanceForwardSpecified = true,
                                Amount = t.Amount,
                                TransactionTime = t.TransactionTime,
                                TransactionEndTime = t.TransactionEndTime.HasValue ? t.TransactionEndTime.Value : DateTime.MinValue,
                                TransactionEndTimeSpecified = t.TransactionEndTime.HasValue,
                                Activity =
                                    t.ActivityId == null
                                        ? null
                                        : activities != null
                                            ? activities.GetValueOrNull(t.ActivityId)
                                            : new Activity { Id = TS.ToIdentifierArray(t.ActivityId) },
                                Account = accounts == null ? null : (UnitAccount)accounts.GetValueOrNull(t.AccountId),
                                ResourceMembership = resources.GetValueOrNull(t.ResourceMembershipId)
                            };
                    }


                    return QueryResult(entity, obj);
                });
            }

            /// <summary>
            /// Fill in account period values and balance.
            /// </summary>
            private IEnumerable<AccountLedgerResult> FillAccountPeriod(IEnumerable<AccountLedgerResult> result, Dictionary<AccountBalanceEntityHandler.AccountKey, int> balances)
            {
                // Running sums are per account key, so transactions of different accounts or
                // memberships never add into each other.
                var sums = new Dictionary<AccountBalanceEntityHandler.AccountKey, int>();
                var sum = 0;
                var balance = 0;

                foreach (var row in result)
                {
                    // Every row gets the same period bounds, taken from the view period.
                    row.From = QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue;
                    row.To = QueryContext.ViewPeriod.NullableEnd;

                    var key = row.AccountKey;
                    // When balances is null, balance is never assigned and keeps its initial 0.
                    if (balances != null)
                    {
                        // TryGetValue resets balance to 0 for a key with no entry, so a previous
                        // row's balance does not carry over to another key.
                        balances.TryGetValue(key, out balance);
                    }
                    // Likewise sum becomes 0 for the first row of a key.
                    sums.TryGetValue(key, out sum);

                    row.BalanceIn = balance;
                    row.Sum = sum;

                    // Example for key A with amounts 10 and then 20: the first row gets Sum 0, the
                    // second gets Sum 10, and sums[A] ends at 30.
                    sums[key] = sum + row.Amount;

                    // Rows are filled one at a time as the consumer reads them, so the sums depend
                    // on that single pass in sorted order.
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Builds the deferred query. The first context id that is set chooses the ledger filter,
        /// in this order: membership, employment, workday interval, then a single organizational
        /// unit.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            var accountQuery = new AccountTransactionEntityQuery();
            PRITANEX.Shared.Orm.Predicate<AccountLedger.Operands> predicate = null;
            // Passed as withValues to the balance loads. In the organizational unit case it also
            // carries the membership's own id path, which that predicate reaches.
            var transactionValues = new EntityValues<AccountLedger.Operands>(g => g.AccountId | g.ResourceMembershipId);
            if (ResourceContext.ResourceMembershipId != null)
            {
                predicate = o => o.ResourceMembershipId == ResourceContext.ResourceMembershipId;
            }
            else if (ResourceContext.EmploymentId != null)
            {
                predicate = o => o.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value;
            }
            else if (ResourceContext.WorkdayIntervalId != null)
            {
                throw new NotImplementedException();
            }
            else if (ResourceContext.OrganizationalUnitId != null && !ResourceContext.IsFullOrganizationalUnitTreeQuery)
            {
                // For a single organizational unit, the entry's membership must be partly valid
                // in the view period and belong to that unit.
                predicate =
                    o =>
                        o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.PartiallyValidDuring(QueryContext.ViewPeriod) &
                        o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value;
                    // Replaces the default values so that the joined membership id travels with
                    // the balance load, matching the path used by the predicate above.
                    transactionValues = new EntityValues<AccountLedger.Operands>(g => g.AccountId | g.ResourceMembershipId | g.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.Id);            
            }

            // A statistics query keeps only rows that have an activity, both in the period load
            // and in the balance load.
            if (QueryContext.Parameters != null &&
                QueryContext.Parameters.ContainsKey("isStatisticsQuery") &&
                QueryContext.Parameters["isStatisticsQuery"] == "true")
            {
                // Loads the ledger rows of the view period with the operands that
                // AccountLedgerResult.GetResults reads by position.
                accountQuery.Query = QueryContext.Entities.AccountLedger.Load(AccountLedgerResult.GetValues, o => predicate?.Invoke(o) & o.ActivityId != null & o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod), ordering: null, take: default(int?), withValues: null, factory: AccountLedgerResult.GetResults);
                if (QueryContext.Parameters != null &&
                    QueryContext.Parameters.ContainsKey("ignoreBalance") &&
                    QueryContext.Parameters["ignoreBalance"] == "true")
                {
                    // With "ignoreBalance" set to "true", no earlier amounts are summed and every
                    // opening balance is 0.
                    accountQuery.BalanceQuery = null;
                }
                else
                {
                    // Sums Amount per account and membership over the range that ends at the view
                    // period start, giving the balance carried into the period.
                    accountQuery.BalanceQuery =
                        QueryContext.Entities.AccountLedger.Load(
                            v => v.AccountId | v.ResourceMembershipId | v.Amount.Sum(),
                            o => predicate?.Invoke(o) & o.ActivityId != null & o.TransactionTime.InDateTimeRange(new ViewPeriod(null, QueryContext.ViewPeriod.NullableStart)),
                            take: default(int?),
                            withValues: transactionValues,
                            factory:
                                d => new AccountBalanceEntityHandler.AccountBalanceRow { AccountId = (int)d[0], ResourceMembershipId = (int)d[1], Balance = (int)d[2] });
                }
            }
            else
            {
                // Same period load as above, but without the activity condition.
                accountQuery.Query = QueryContext.Entities.AccountLedger.Load(AccountLedgerResult.GetValues, o => predicate?.Invoke(o) & o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod), ordering: null, take: default(int?), withValues: null, factory: AccountLedgerResult.GetResults);
                if (QueryContext.Parameters != null &&
                    QueryContext.Parameters.ContainsKey("ignoreBalance") &&
                    QueryContext.Parameters["ignoreBalance"] == "true")
                {
                    accountQuery.BalanceQuery = null;
                }
                else
                {
                    accountQuery.BalanceQuery =
                        QueryContext.Entities.AccountLedger.Load(
                            v => v.AccountId | v.ResourceMembershipId | v.Amount.Sum(),
                            o => predicate?.Invoke(o) & o.TransactionTime.InDateTimeRange(new ViewPeriod(null, QueryContext.ViewPeriod.NullableStart)),
                            take: default(int?),
                            withValues: transactionValues,
                            factory:
                                d => new AccountBalanceEntityHandler.AccountBalanceRow { AccountId = (int)d[0], ResourceMembershipId = (int)d[1], Balance = (int)d[2] });
                }
            }


            // When the next filter level includes an activity handler, that handler is limited to
            // the activities that the ledger rows in the view period refer to.
            if (QueryContext.ViewFilter.Current.Next != null)
            {
                if (QueryContext.ViewFilter.Current.Next.Any(o => o.EntityHandler is ActivityEntityHandler))
                {
                    // Loads the activity id of each ledger row in the period that has one, using
                    // the same predicate as the main load.
                    var activityIds = QueryContext.Entities.AccountLedger.Load(v => v.ActivityId, o => predicate?.Invoke(o) & o.ActivityId != null & o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod), take: default(int?), withValues: g => g.ActivityId, factory: d => (int)d[0]).ToList();
                    var limitActivitiesOnIdsBocifArg = "limitActivitiesOnIds=true";
                    var limitActivitiesOnInclusiveBocifArg = "hasParents=true";
                    var activityIdsBocifArg = "activityIds=";
                    var activityHasIdsBocifArg = "hasIds=";

                    // Example: ids 5 and 7 give "activityIds=,5,7" and "hasIds=true"; no ids leave
                    // "activityIds=" empty and give "hasIds=false".
                    if (activityIds.Any())
                    {
                        for (var i = 0; i < activityIds.Count; i++)
                        {
                            activityIdsBocifArg += ",";
                            activityIdsBocifArg += activityIds[i];
                        }
                        activityHasIdsBocifArg += "true";
                    }
                    else
                    {
                        activityHasIdsBocifArg += "false";
                    }
                    // Only the first activity handler in that level receives the parameters.
                    QueryContext.ViewFilter.Current.Next.Where(
                        o => o.EntityHandler is ActivityEntityHandler).First().EntityHandler.Filter.AddParameters(limitActivitiesOnIdsBocifArg, activityIdsBocifArg, activityHasIdsBocifArg, limitActivitiesOnInclusiveBocifArg);
                }
            }

            // Each TryGetQuery can return null when the view filter has no such resource, which
            // GetResultsInternal checks for accounts and activities.
            accountQuery.AccountQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Account, Account, NameIdResourceFilter>(Resource.Account);
            accountQuery.ActivityQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Activity, Activity, IdentifierResourceFilter>(Resource.Activity);
            accountQuery.ResourceQuery = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);
            return accountQuery;
        }

        /// <summary>
        /// Needs a workday interval in the resource context, and a transaction with its Account
        /// set. The account is created or updated first and its id is used for the ledger row.
        /// </summary>
        protected override AccountLedger CreateEntity(AccountTransaction transaction)
        {
            if (ResourceContext.WorkdayIntervalId == null)
            {
                throw ValueMissingException.ForResource<AccountTransaction>("WorkdayInterval");
            }

            if (transaction is UnitAccountTransaction)
            {
                // Unit amounts are stored as given.
                var unitTransaction = (UnitAccountTransaction)transaction;
                if (unitTransaction.Account == null)
                {
                    throw ValueMissingException.ForResource<UnitAccountTransaction>("Account");
                }
                var accountId = Resource.Account.CreateOrUpdate(unitTransaction.Account);
                var resourceMembershipId = GetResourceMembershipId();
                var workpassId = ResourceContext.WorkdayIntervalId.Value;
                // Activities are never set on transactions created this way.
                int? activityId = null;
                
                return CreateAccountTransaction(
                    resourceMembershipId: resourceMembershipId,
                    workpassId: workpassId,
                    activityId: activityId,
                    accountId: accountId,
                    time: unitTransaction.TransactionTime,
                    endTime: unitTransaction.TransactionEndTimeSpecified ? unitTransaction.TransactionEndTime : (DateTime?)null,
                    amount: unitTransaction.Amount,
                    isManual: transaction.IsManual);
            }
            if (transaction is TimeAccountTransaction)
            {
                var timeTransaction = (TimeAccountTransaction)transaction;
                if (timeTransaction.Account == null)
                {
                    throw ValueMissingException.ForResource<TimeAccountTransaction>("Account");
                }
                var accountId = Resource.Account.CreateOrUpdate(timeTransaction.Account);
                var resourceMembershipId = GetResourceMembershipId();
                // The workday interval becomes the ledger row's WorkPassId, which
                // DeleteWorkpassTransactions later matches on.
                var workpassId = ResourceContext.WorkdayIntervalId.Value;
                var activityId = (int?)null;
                return CreateAccountTransaction(
                    resourceMembershipId: resourceMembershipId,
                    workpassId: workpassId,
                    activityId: activityId,
                    accountId: accountId,
                    time: timeTransaction.TransactionTime,
                    endTime: timeTransaction.TransactionEndTimeSpecified ? timeTransaction.TransactionEndTime : (DateTime?)null,
                    amount: (int)XmlConvert.ToTimeSpan(timeTransaction.Amount).TotalSeconds,
                    isManual: transaction.IsManual);
            }
            // Any transaction that is neither a unit nor a time transaction is rejected with a
            // localized message.
            throw new ArgumentException(Localization.GetText(Texts.UnknownAccountType));
        }

        /// <summary>
        /// Shorthand that forwards with no activity.
        /// </summary>
        public AccountLedger CreateAccountTransaction(
            int resourceMembershipId,
            int workpassId,
            int accountId,
            DateTime time,
            int amount,
            bool isManual)
        {
            return CreateAccountTransaction(
                resourceMembershipId: resourceMembershipId,
                workpassId: workpassId,
                activityId: null,
                accountId: accountId,
                time: time,
                amount: amount,
                isManual: isManual);
        }

        /// <summary>
        /// Shorthand that forwards with no end time.
        /// </summary>
        public AccountLedger CreateAccountTransaction(
            int resourceMembershipId,
            int workpassId,
            int? activityId,
            int accountId,
            DateTime time,
            int amount,
            bool isManual)
        {
            return CreateAccountTransaction(
                resourceMembershipId: resourceMembershipId,
                workpassId: workpassId,
                activityId: activityId,
                accountId: accountId,
                time: time,
                endTime: null,
                amount: amount,
                isManual: isManual);
        }

        /// <summary>
        /// Creates and saves one ledger row. Callers outside CreateEntity can pass an activity and
        /// an end time directly.
        /// </summary>
        public AccountLedger CreateAccountTransaction(
            int resourceMembershipId,
            int workpassId,
            int? activityId,
            int accountId,
            DateTime time,
            DateTime? endTime,
            int amount,
            bool isManual)
        {
            time.ToLocalTime();
            var entity = QueryContext.Entities.AccountLedger.New();
            // Every new row is linked to the default period of its membership and account, which
            // is created on first use.
            entity.AccountPeriodId = GetOrCreateDefaultAccountPeriod(resourceMembershipId, accountId);
            entity.WorkPassId = workpassId;
            entity.ResourceMembershipId = resourceMembershipId;
            entity.ActivityId = activityId;
            entity.IsManual = isManual;
            entity.AccountId = accountId;
            entity.TransactionTime = time;
            if (endTime.HasValue)
            {
                // The end time is assigned only when one is given; otherwise the new entity keeps
                // its default.
                entity.TransactionEndTime = endTime;
            }
            entity.Amount = amount;
            // The stored Sum is 0. The read side does not load it and instead computes running
            // sums in FillAccountPeriod.
            entity.Sum = 0;
            entity.Dirty = false;
            entity.Save();
            return entity;
        }

        /// <summary>
        /// Get or create the default period for an account within a resource membership context.
        /// </summary>
        private int GetOrCreateDefaultAccountPeriod(int resourceMembershipId, int accountId)
        {
            // The cache is scoped to this handler type within the query context. Its key combines
            // "period" with the membership and account ids, so each pair is resolved at most once
            // per context.
            var cache = QueryContext.EntityCache.GetCache<int>(typeof(AccountTransactionEntityHandler));
            var cacheKey = CacheKey("period", resourceMembershipId, accountId);
            int value;
            if (!cache.TryGetValue(cacheKey, out value))
            {
                // Takes the id of the first existing period for the pair, if there is one.
                var id = QueryContext.Entities.AccountPeriod
                    .LoadDirect(v => v.Id, o => o.ResourceMembershipId == resourceMembershipId & o.AccountId == accountId,
                    take: 1, factory: d => (int?)d[0]).FirstOrNull();

                if (id == null)
                {
                    // With no period yet, a new one is created spanning the whole date range with
                    // an opening balance of 0, and its id is used.
                    var period = QueryContext.Entities.AccountPeriod.New();
                    period.ResourceMembershipId = resourceMembershipId;
                    period.AccountId = accountId;
                    period.BalanceIn = 0;
                    period.From = TsDateTime.MinValue;
                    period.To = TsDateTime.MaxValue;
                    period.Save();
                    id = (int)period.Id;
                }
                value = id.Value;
                // Caching the id lets later transactions for the same pair skip both the load and
                // the create.
                cache[cacheKey] = value;
            }
            return value;
        }

        private int GetResourceMembershipId()
        {
            // The membership comes from the ResourceMembership filter when it names one.
            var resourceMembershipId = (int?)QueryContext.ViewFilter.GetFilter<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).Id;
            if (resourceMembershipId == null)
            {
                if (ResourceContext.WorkdayIntervalId == null)
                {
                    throw ValueMissingException.ForResource<AccountTransaction>("WorkdayInterval");
                }
                // Otherwise the membership is read from the Workpass row of the context's workday
                // interval, which must be set.
                resourceMembershipId = QueryContext.Entities.Load<int>(Workpass.Op.ResourceMembershipId, Workpass.Op.Id == ResourceContext.WorkdayIntervalId);
            }
            return resourceMembershipId.Value;
        }

        protected override void DeleteEntities()
        {
            // Deletion is only defined per workday interval, so the context must name one.
            if (ResourceContext.WorkdayIntervalId == null)
            {
                throw ValueMissingException.ForResource<AccountTransaction>("WorkdayInterval");
            }
            DeleteWorkpassTransactions(ResourceContext.WorkdayIntervalId.Value);
        }

        public void DeleteWorkpassTransactions(int workpassId)
        {
            // Removes every ledger row of the workpass, whatever its account, membership or
            // activity.
            QueryContext.Entities.AccountLedger.Delete(o => o.WorkPassId == workpassId);
        }
    }
}
