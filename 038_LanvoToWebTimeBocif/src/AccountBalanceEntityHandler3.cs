/*
 * Computes each resource membership's account balances for the view period in the query context.
 * GetQuery narrows the query to one membership, one organizational unit or one employee's
 * employment, and ensures workpass calculation for that scope. It then builds two balance row
 * queries with GetBalanceAt: one at the view start, which becomes the balance forward, and one at
 * the view end. AccountBalanceEntityQuery joins these rows to the loaded accounts, keeps only rows
 * the caller may read, and subtracts the forward balance from the end balance to give the balance
 * within the period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Transformations;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Entity handler that produces AccountBalance results keyed by AccountBalanceEntity, filtered
    /// by a ResourceFilter.
    /// </summary>
    public class AccountBalanceEntityHandler3 : ManagedEntityHandler<AccountBalanceEntity, AccountBalance, ResourceFilter>
    {
        /// <summary>
        /// The scope branches are checked in order: an explicit membership wins over an
        /// organizational unit, which wins over an employee filter. A full organizational unit tree
        /// query skips the unit branch.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            // Prepare

            Func<LanvoTo.Entities.AccountPeriod.Operands, Operator> predicate = o => null;

            // Get accounts that have account posts valid during the view period. These accounts are displayed with a
            // zero balance if their balance is zero.

            if (ResourceContext.ResourceMembershipId.HasValue)
            {
                // Ensures the workpass calculation covers the view period for this membership
                // before any balance is read.
                WorkpassCalculator.EnsurePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, QueryContext.ViewPeriod);

                predicate = o => o.ResourceMembershipId == ResourceContext.ResourceMembershipId.Value;
            }
            else if (ResourceContext.OrganizationalUnitId.HasValue && !ResourceContext.IsFullOrganizationalUnitTreeQuery)
            {
                WorkpassCalculator.EnsurePeriodForOrganizationalUnit(ResourceContext.OrganizationalUnitId.Value, QueryContext.ViewPeriod);

                // Matches account periods whose membership is partly valid in the view period and
                // belongs to the requested unit.
                predicate = o => o.ResourceMembershipOrNull.ResourceMembershipByOid_ResourceMembershipId.PartiallyValidDuring(QueryContext.ViewPeriod) &
                    o.ResourceMembershipOrNull.ResourceMembershipByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value;
            }
            else if (QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).HasValue)
            {
                // Loads at most one employment id from the employee matching the view filter;
                // FirstOrNull gives null when nothing matches.
                var employmentId = QueryContext.Entities.EmployeeOID.LoadDirect<int?>(e => e.EmploymentOIDOrNullByEmpId.Id,
                    o => QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).Apply(o),
                    null, 1, null, d => (int?)d[0]).FirstOrNull();
                if (employmentId != null)
                {
                    WorkpassCalculator.EnsurePeriodForEmployment(employmentId.Value, QueryContext.ViewPeriod);

                    predicate = o => o.ResourceMembershipOrNull.Oid_EmploymentId == employmentId.Value;
                }
                else
                {
                    // No employment was found, so the predicate keeps its default null operator
                    // and no resource restriction is added.
                    WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod, false);
                }
            }
            else
            {
                WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod, false);
            }

            // Return
            return new AccountBalanceEntityQuery()
            {
                AccountQuery = Resource.Account.GetQuery(),
                // Balance forward
                BalanceForwardQuery = QueryContext.ViewPeriod.NullableStart.HasValue ? GetBalanceAt(predicate, QueryContext.ViewPeriod.NullableStart) : null,
                // Balance
                BalanceQuery = GetBalanceAt(predicate, QueryContext.ViewPeriod.NullableEnd)
            };
        }

        /// <summary>
        /// Balance rows for every account period that is the latest one starting on or before date.
        /// Each row is read at that period's latest ledger entry on or before date. A null date
        /// leaves out every date bound.
        /// </summary>
        private static IEnumerable<AccountBalanceRow> GetBalanceAt(Func<LanvoTo.Entities.AccountPeriod.Operands, Operator> predicate, DateTime? date)
        {
            // Later filters must correlate with this operand, so they are built from the same
            // instance.
            LanvoTo.Entities.AccountPeriod.Operands ap = LanvoTo.Entities.AccountPeriod.Op;

            // If an account period is valid both before and after a given transaction time then we should not include 
            // the time period

            LanvoTo.Entities.AccountPeriod.Operands before = new LanvoTo.Entities.AccountPeriod.Operands((PropertyOperand)null, ap, true).WithFilter(f => f.AccountId == ap.AccountId &
                f.ResourceMembershipId == ap.ResourceMembershipId & ap.From < f.From & (date == null ? (Operator)null : f.From <= date.Value));

            // The last ledger entry shall be within the transaction time of the view filter

            AccountLedger.Operands last = ap.AccountLedgerOrNullByAccountPeriod.WithFilter(f => date == null ? (Operator)null : f.TransactionTime <= date.Value);

            // Requiring no ledgerAfter entry, meaning no entry later than last up to date, pins
            // last to the latest entry on or before date.
            AccountLedger.Operands ledgerAfter = ap.AccountLedgerOrNullByAccountPeriod.WithFilter(f => last.TransactionTime < f.TransactionTime &
                (date == null ? (Operator)null : f.TransactionTime <= date.Value));

            // Return
            return QueryContext.Entities.Load(ap.ResourceMembershipId | ap.AccountId | ap.BalanceIn | last.Sum | last.Amount,
                (date == null ? (Operator)null : ap.From <= date.Value) & before.Id.IsNull() & ledgerAfter.Id.IsNull() &
                predicate(ap), d =>
            {
                // Null columns count as zero. For example, BalanceIn 3600, Sum 1800 and Amount 600
                // give a Balance of 6000.
                return new AccountBalanceRow
                {
                    ResourceMembershipId = (int)d[0],
                    AccountId = (int)d[1],
                    Balance = ((long?)d[2] ?? 0) + ((long?)d[3] ?? 0) + ((int?)d[4] ?? 0)
                };
            });
        }

        /// <summary>
        /// Holds the prepared queries and combines their results when the query is run.
        /// </summary>
        public class AccountBalanceEntityQuery : EntityQuery
        {
            public IEnumerable<AccountBalanceRow> BalanceQuery { get; set; }
            public IEnumerable<AccountBalanceRow> BalanceForwardQuery { get; set; }
            public EntityHandler<LanvoTo.Entities.Account, Account, NameIdResourceFilter>.EntityQuery AccountQuery { get; set; }

            /// <summary>
            /// Rows whose account is not among the AccountQuery results are dropped.
            /// </summary>
            protected override IEnumerable<KeyValuePair<AccountBalanceEntity, AccountBalance>> GetResultsInternal()
            {
                EnumCache.Get<StandardAccountTypeEnumHandler>(true);
                // Load accounts

                var accounts = AccountQuery.GetIndexedDistinctResults(a => a.Id.Value);

                // Forward balances are indexed by membership and account, so each end row can find
                // its matching start row.
                var balanceForward = BalanceForwardQuery.IndexDistinct(b => b.Key, b => b.Balance);

                // Read rights are checked per membership before the rows are joined to accounts.
                return BalanceQuery.Where(a => Authorization.TryAssertResourceMembershipRight(a.ResourceMembershipId, RightsAttribute.Read))
                    .Select(a => new { Row = a, Account = accounts.GetValueOrNull(a.AccountId) })
                    .Where(a => a.Account != null)
                    .Select(a =>
                {
                    var bi = new AccountBalanceEntity()
                    {
                        ResourceMembershipId = a.Row.ResourceMembershipId
                    };

                    AccountBalance balance;

                    // Any account that is not a UnitAccount is cast to TimeAccount. Its seconds
                    // are written as XML durations; for example, an end balance of 7200 with a
                    // forward balance of 3600 gives Balance PT1H and BalanceForward PT1H.
                    if (!(a.Account is UnitAccount))
                    {
                        balance = new TimeAccountBalance()
                        {
                            Account = (TimeAccount)a.Account,
                            Balance = XmlConvert.ToString(TimeSpan.FromSeconds(a.Row.Balance - balanceForward.GetValueOrNull(a.Row.Key))),
                            BalanceForward = XmlConvert.ToString(TimeSpan.FromSeconds(balanceForward.GetValueOrNull(a.Row.Key)))
                        };
                    }
                    else
                    {
                        // Unit balances keep the raw numbers, using the same end minus forward
                        // subtraction.
                        balance = new UnitAccountBalance()
                        {
                            Account = (UnitAccount)a.Account,
                            Balance = a.Row.Balance - balanceForward.GetValueOrNull(a.Row.Key),
                            BalanceForward = balanceForward.GetValueOrNull(a.Row.Key)
                        };
                    }

                    return QueryResult(bi, balance);
                });
            }
        }

        /// <summary>
        /// Key pairing a resource membership with an account, used to match balance rows between
        /// the start and end queries.
        /// </summary>
        public struct AccountKey
        {
            public int ResourceId;
            public int AccountId;

            public override bool Equals(object obj)
            {
                // Two keys are equal only when both ResourceId and AccountId match.
                return obj is AccountKey && ((AccountKey)obj).ResourceId == ResourceId && ((AccountKey)obj).AccountId == AccountId;
            }

            public override int GetHashCode()
            {
                // The hash is built from both fields, so equal keys always give equal hashes.
                int hashCode = -1047578147;
                hashCode *= -1521134295 + ResourceId;
                hashCode *= -1521134295 + AccountId;
                return hashCode;
            }
        }

        /// <summary>
        /// One balance result from GetBalanceAt, in the seconds or units stored in the ledger.
        /// </summary>
        public class AccountBalanceRow
        {
            public int AccountId
            {
                get;
                set;
            }

            public int ResourceMembershipId
            {
                get;
                set;
            }

            /// <summary>
            /// Sum of the period's incoming balance and the ledger values at the chosen date.
            /// </summary>
            public long Balance
            {
                get;
                set;
            }

            /// <summary>
            /// Builds a fresh key on every call from the membership and account ids.
            /// </summary>
            public AccountKey Key
            {
                get
                {
                    return new AccountKey
                    {
                        AccountId = AccountId,
                        ResourceId = ResourceMembershipId
                    };
                }
            }
        }
    }
}
