/*
 * Builds account balances for the resource in the current query context from account ledger
 * entries, and turns them into time or unit balance results. GetQuery picks a ledger filter from
 * the resource membership, employment, organizational unit (single or tree), employee filter, or
 * none. It calls the matching WorkpassCalculator.EnsurePeriod method for the view period and hands
 * three queries to AccountBalanceEntityQuery. Two ledger sums are grouped by account, membership
 * and the unit of the membership valid at each entry's time: one runs from an open start to the
 * view end, the other covers the view period only. GetResultsInternal matches them by AccountKey,
 * checks view rights and splits each total into Balance and BalanceForward.
 */
using LanvoTo.WebTime.Bocif;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Collections.Generic;
using System;
using PRITANEX.Shared.Orm;
using LanvoTo.Contracts;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif {
	/// <summary>
	/// Handler for AccountBalanceEntity results; all its queries read the shared QueryContext and
	/// ResourceContext.
	/// </summary>
	public class AccountBalanceEntityHandler : ManagedEntityHandler<AccountBalanceEntity, AccountBalance, ResourceFilter> {
		
		/// <summary>
		/// Only the first branch whose condition holds sets the filters, so a membership id wins
		/// over an employment id, which wins over the unit and employee filters.
		/// </summary>
		public override EntityHandler<AccountBalanceEntity, AccountBalance, ResourceFilter>.EntityQuery GetQuery() {

			// Narrows the entry's membership to rows valid at its TransactionTime: From is
			// inclusive and To exclusive, and a null on either side leaves that side open. An
			// entry made exactly at To is not matched.
			Func<AccountLedger.Operands, LanvoTo.Entities.ResourceMembership.Operands> getResourceMembership =
				o => o.ResourceMembershipOrNull.ResourceMembershipOrNullByOid_ResourceMembershipId.WithFilter(r =>
					(r.From.IsNull() | r.From <= o.TransactionTime) &
					(r.To.IsNull() | r.To > o.TransactionTime));

			// The ids of the TimeBank and FlexTime standard types let the unit branches pick those
			// two account kinds by DefaultAccountTypeId.
			var standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>();
			var timeBankId = standardTypes.GetId(StandardAccountType.TimeBank);
			var flexTimeId = standardTypes.GetId(StandardAccountType.FlexTime);

			// The default returns null, so the last branch adds no resource condition to the
			// ledger queries.
			Func<AccountLedger.Operands, PRITANEX.Shared.Orm.Operator> accountFilter = o => null;
			// Both subtotal predicates stay null outside the two unit branches; GetTotalsQuery
			// then runs a single query with accountFilter.
			Func<AccountLedger.Operands, PRITANEX.Shared.Orm.Operator> subTotalsExceptionPredicate = null;
			Func<AccountLedger.Operands, PRITANEX.Shared.Orm.Operator> subTotalsPredicate = null;

			// The grouping and value lists share their first three columns, so the rows read as
			// d[0] AccountId, d[1] ResourceMembershipId, d[2] unit id and d[3] the summed Amount.
			EntityValues<AccountLedger.Operands> groupOrganizationalUnit = g => g.AccountId | g.ResourceMembershipId | getResourceMembership(g).Oid_OUId;
			EntityValues<AccountLedger.Operands> valueOrganizationalUnit = v => v.AccountId | v.ResourceMembershipId | getResourceMembership(v).Oid_OUId | v.Amount.Sum();

			if (ResourceContext.ResourceMembershipId.HasValue) {
				WorkpassCalculator.EnsurePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, QueryContext.ViewPeriod);

				accountFilter = o => o.ResourceMembershipId == ResourceContext.ResourceMembershipId.Value;
			} else if (ResourceContext.EmploymentId.HasValue) {
				WorkpassCalculator.EnsurePeriodForEmployment(ResourceContext.EmploymentId.Value, QueryContext.ViewPeriod);

				accountFilter = o => o.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value;
			} else if (ResourceContext.OrganizationalUnitId.HasValue && (!ResourceContext.IsFullOrganizationalUnitTreeQuery ||
				QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint.Count() == 1)) {
				// Reached when the context names a unit and either the query is not for the full
				// tree or the tree's DescendantHint holds exactly one unit; in both cases only
				// ResourceContext.OrganizationalUnitId is used.
				WorkpassCalculator.EnsurePeriodForOrganizationalUnit(ResourceContext.OrganizationalUnitId.Value, QueryContext.ViewPeriod);

				// This filter keeps the validity condition for every account type and feeds only
				// the in-period query.
				accountFilter = o => getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod) & getResourceMembership(o).Oid_OUId == ResourceContext.OrganizationalUnitId.Value;
				// Non-time-bank, non-flex-time accounts also need a membership valid during the
				// view period; the two kinds are added by subTotalsPredicate.
				subTotalsExceptionPredicate = o => getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod) & getResourceMembership(o).Oid_OUId == ResourceContext.OrganizationalUnitId.Value &
					o.Account.DefaultAccountTypeId != timeBankId & o.Account.DefaultAccountTypeId != flexTimeId;
				// Time-bank and flex-time accounts are taken without the validity condition,
				// so their totals are not narrowed to memberships valid in the view period.
				subTotalsPredicate = o => getResourceMembership(o).Oid_OUId == ResourceContext.OrganizationalUnitId.Value & (o.Account.DefaultAccountTypeId == timeBankId | o.Account.DefaultAccountTypeId == flexTimeId);
			} else if (ResourceContext.OrganizationalUnitId.HasValue && ResourceContext.IsFullOrganizationalUnitTreeQuery ) {
				// Same split as the single-unit branch, but the unit must be in the DescendantHint
				// of the organizational unit filter.
				QueryContext.Authorization.PreloadAllRights();

				WorkpassCalculator.EnsurePeriodForOrganizationalUnitDescendants(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint, QueryContext.ViewPeriod);

				accountFilter = o => getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod) & getResourceMembership(o).Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint);
				subTotalsExceptionPredicate = o => getResourceMembership(o).PartiallyValidDuring(QueryContext.ViewPeriod) & getResourceMembership(o).Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint) &
					o.Account.DefaultAccountTypeId != timeBankId & o.Account.DefaultAccountTypeId != flexTimeId;
				subTotalsPredicate = o => getResourceMembership(o).Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint) & (o.Account.DefaultAccountTypeId == timeBankId | o.Account.DefaultAccountTypeId == flexTimeId);
			} else if (QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).HasValue) {
				// Takes the employment id behind the first employee that matches the employee
				// filter as int?, or null when none matches.
				var employmentOId = QueryContext.Entities.EmployeeOID.LoadDirect(e => e.EmploymentOIDOrNullByEmpId.Id, 
					o => QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).Apply(o), null, 1, null, d => (int?)d[0]).FirstOrNull();
			
				if (employmentOId.HasValue) {
					WorkpassCalculator.EnsurePeriodForEmployment(employmentOId.Value, QueryContext.ViewPeriod);

					accountFilter = o => o.ResourceMembershipOrNull.Oid_EmploymentId == employmentOId.Value;
				} else {
					// When no employment is found, the employee has no balances: accountFilter
					// takes a condition that no entry meets.
					WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod);

					accountFilter = o => o.ResourceMembershipId.IsNull() & o.ResourceMembershipId.IsNotNull();
				}
			} else {
				// No resource filter applies, so ledger entries of every membership are read and
				// rights are left to GetResultsInternal.
				QueryContext.Authorization.PreloadAllRights();

				WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod);
			}

			// Totals use the predicate without time-bank and flex-time accounts when one was set,
			// plus subTotalsPredicate; the in-period query always uses accountFilter.
			return new AccountBalanceEntityQuery {
				PeriodBalanceQuery = GetPeriodBalanceQuery(valueOrganizationalUnit, accountFilter, groupOrganizationalUnit),
				Accounts = GetAccountQuery(),
				Query = GetTotalsQuery(valueOrganizationalUnit, subTotalsExceptionPredicate ?? accountFilter, subTotalsPredicate, groupOrganizationalUnit),
			};
		}

		/// <summary>
		/// Reads every account; the column order of the projection must match the d[0] to d[5]
		/// casts below.
		/// </summary>
		private static IEnumerable<AccountInfoRow> GetAccountQuery() {

			return QueryContext.Entities.Account.Load(v => ((EntityOperands)v).Id|v.Name|v.AccountGroup.Name|v.Unit|v.DefaultAccountTypeId|v.IsPrivileged,
				null, null, null, typeFactory: d => new AccountInfoRow {
					Id = (int)d[0],
					Name = (string)d[1],
					GroupName = (string)d[2],
					Unit = (AccountUnit)d[3],
					StandardType = (Nullable<int>)d[4],
					IsPrivileged = (bool)d[5],
                });

		}

		/// <summary>
		/// Holds the three query results that GetResultsInternal joins into one result per
		/// AccountKey.
		/// </summary>
		public class AccountBalanceEntityQuery : EntityQuery {
			public IEnumerable<AccountBalanceRow> PeriodBalanceQuery { get; set; }
			public IEnumerable<AccountBalanceRow> Query { get; set; }
			public IEnumerable<AccountInfoRow> Accounts { get; set; }

			/// <summary>
			/// For a total T and in-period sum P, Balance is P and BalanceForward is T minus P;
			/// when periodBalance is null, Balance is T and BalanceForward is 0. Time accounts
			/// treat the numbers as seconds written as XML durations: T=10800 and P=3600 give
			/// Balance "PT1H" and BalanceForward "PT2H".
			/// </summary>
			protected override IEnumerable<KeyValuePair<AccountBalanceEntity, AccountBalance>> GetResultsInternal() {
				var standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>();

				// Keyed by AccountKey so each total row finds the in-period sum for the same
				// account, membership and unit.
				var periodBalance = PeriodBalanceQuery.IndexDistinct(b => b.Key, v => v.Balance);
				var accounts = Accounts.IndexDistinct(a => a.Id);

				// One row is kept per key; it needs ViewIn on its membership, and a privileged
				// account also needs ViewPrivilegedIn.
				return Query.Distinct(b => b.Key).

					Where(a => Authorization.TryAssertResourceMembershipRight(a.ResourceMembershipId, RightsAttribute.ViewIn) &&
						(!accounts[a.AccountId].IsPrivileged || Authorization.TryAssertResourceMembershipRight(a.ResourceMembershipId, RightsAttribute.ViewPrivilegedIn))).

					Select(a => new { Account = accounts[a.AccountId], Balance = a }).

					Select(a => QueryResult(new AccountBalanceEntity {
						// Can't do database mapping here since balance must be for entire period while AccountLedger data must be queried over full timeperiod
						ResourceMembershipId = a.Balance.ResourceMembershipId,
						AccountId = a.Account.Id,
						OrganizationalUnitId = a.Balance.OrganizationalUnitId,
					}, a.Account.Unit != AccountUnit.AmountWithDecimals ? new TimeAccountBalance {
						Account = new TimeAccount {
							Id = a.Account.Id.ToIdentifierArray(),
							Name = a.Account.Name,
							Group = a.Account.GroupName,
							Resolution = a.Account.Unit == AccountUnit.Hours ? TimeAccountResolution.Hours : TimeAccountResolution.Minutes,
							ResolutionSpecified = true,
                            StandardType = a.Account.StandardType.HasValue ? standardTypes.GetValue(a.Account.StandardType.Value) : StandardAccountType.None,
							StandardTypeSpecified = true,
							IsPrivileged = a.Account.IsPrivileged,
							IsPrivilegedSpecified = true,
						},
                        Balance = System.Xml.XmlConvert.ToString(TimeSpan.FromSeconds((double)(periodBalance != null ? periodBalance.GetValueOrNull(a.Balance.Key) : a.Balance.Balance))),
                        BalanceForward = System.Xml.XmlConvert.ToString(TimeSpan.FromSeconds((double)(periodBalance != null ? a.Balance.Balance - periodBalance.GetValueOrNull(a.Balance.Key) : 0))),
						OrganizationalUnit = new OrganizationalUnit {
							Id = a.Balance.OrganizationalUnitId.ToIdentifierArray()
						},
					} : (AccountBalance)new UnitAccountBalance {
						// Accounts with unit AmountWithDecimals keep Balance and BalanceForward as
						// plain numbers instead of durations.
						Account = new UnitAccount {
							Id = a.Account.Id.ToIdentifierArray(),
							Name = a.Account.Name,
							Group = a.Account.GroupName,
							StandardType = a.Account.StandardType.HasValue ? standardTypes.GetValue(a.Account.StandardType.Value) : StandardAccountType.None,
							StandardTypeSpecified = true,
							IsPrivileged = a.Account.IsPrivileged,
							IsPrivilegedSpecified = true,
						},
						Balance = periodBalance != null ? periodBalance.GetValueOrNull(a.Balance.Key) : a.Balance.Balance,
						BalanceForward = periodBalance != null ? a.Balance.Balance - periodBalance.GetValueOrNull(a.Balance.Key) : 0,
						OrganizationalUnit = new OrganizationalUnit {
							Id = a.Balance.OrganizationalUnitId.ToIdentifierArray()
						},
					}));
			}
		}

		/// <summary>
		/// One account's row from GetAccountQuery; StandardType holds the raw type id, which
		/// GetResultsInternal maps with the enum cache or to None.
		/// </summary>
		public class AccountInfoRow {
			public int Id { get; set; }
			public string Name { get; set; }
			public string GroupName { get; set; }
			public AccountUnit Unit { get; set; }
			public int? StandardType { get; set; }
			public bool IsPrivileged { get; set; }
		}

		/// <summary>
		/// One grouped ledger sum; a null id or sum is stored as -1 by IntNullCheck.
		/// </summary>
		public class AccountBalanceRow {
			public int AccountId { get; set; }
			public int ResourceMembershipId { get; set; }
			public int OrganizationalUnitId { get; set; }
			public int Balance { get; set; }

			/// <summary>
			/// Built anew on each read from the three ids; Balance is not part of it.
			/// </summary>
			public AccountKey Key {
				get {
					return new AccountKey { AccountId = this.AccountId, ResourceId = this.ResourceMembershipId, OrganizationalUnitId = this.OrganizationalUnitId };
				}
			}
		}

		/// <summary>
		/// Composite key over membership, account and unit; Equals and GetHashCode use the same
		/// three fields, so equal keys hash alike.
		/// </summary>
		public struct AccountKey {
			public int ResourceId;
			public int AccountId;
			public int OrganizationalUnitId;

			public override bool Equals(object obj) {
				return obj is AccountKey && ((AccountKey)obj).ResourceId == ResourceId && ((AccountKey)obj).AccountId == AccountId && ((AccountKey)obj).OrganizationalUnitId == OrganizationalUnitId;
			}

			/// <summary>
			/// Each step multiplies by a constant plus one field; in an unchecked context the
			/// products wrap around instead of throwing.
			/// </summary>
			public override int GetHashCode() {
				var hashCode = -1047578147;
				hashCode *= -1521134295 + ResourceId;
				hashCode *= -1521134295 + AccountId;
				hashCode *= -1521134295 + OrganizationalUnitId;
				return hashCode;
			}
		}

		/// <summary>
		/// Sums ledger entries from an open start up to the end of the view period, so each row is
		/// the full total up to that end.
		/// </summary>
		private IEnumerable<AccountBalanceRow> GetTotalsQuery(EntityValues<AccountLedger.Operands> value, Func<AccountLedger.Operands, Operator> predicate, Func<AccountLedger.Operands, Operator> predicateTimeBank, EntityValues<AccountLedger.Operands> grouping) {
			// The BalanceForward should be the sum of all ledger entries up until the end of the query period. The balance should be the BalanceForward from the entirety of the query interval
			var query = QueryContext.Entities.AccountLedger.Load(value,
				o => (predicate?.Invoke(o)) & o.TransactionTime.InDateTimeRange(new ViewPeriod(null, QueryContext.ViewPeriod.NullableEnd)), null, grouping, d => new AccountBalanceRow
				{
					AccountId = IntNullCheck(d[0]),
					ResourceMembershipId = IntNullCheck(d[1]),
					OrganizationalUnitId = IntNullCheck(d[2]),
					Balance = IntNullCheck(d[3])
				});
			// Without a time-bank predicate only the first query is returned.
			if (predicateTimeBank == null)
				return query;
			var queryTimeBank = QueryContext.Entities.AccountLedger.Load(value,
				o => (predicateTimeBank?.Invoke(o)) & o.TransactionTime.InDateTimeRange(new ViewPeriod(null, QueryContext.ViewPeriod.NullableEnd)), null, grouping, d => new AccountBalanceRow 
				{
					AccountId = IntNullCheck(d[0]),
					ResourceMembershipId = IntNullCheck(d[1]),
					OrganizationalUnitId = IntNullCheck(d[2]),
					Balance = IntNullCheck(d[3])
				});
			// The two queries split accounts by type id, so a given AccountId comes from only one
			// of them.
			return query.Append(queryTimeBank);
		}

		/// <summary>
		/// Maps null, such as an entry with no valid membership, to -1, so such rows still group
		/// and match by key.
		/// </summary>
		private int IntNullCheck(object o) { 
			if (o == null) {
				return -1; //"filler" value since we can't compare nulls
			}

			return (int)o;
		}

		/// <summary>
		/// Sums ledger entries inside the view period only, grouped like the totals, so its keys
		/// line up with theirs.
		/// </summary>
		private IEnumerable<AccountBalanceRow> GetPeriodBalanceQuery(EntityValues<AccountLedger.Operands> value, Func<AccountLedger.Operands, Operator> predicate, EntityValues<AccountLedger.Operands> grouping) {
			// With no start, the view period covers the same range as the totals, so no separate
			// sum is needed.
			if (QueryContext.ViewPeriod.NullableStart == null) {
				return null;
			}

			// The BalanceForward for a unit account should be the sum of all entries in the period of the account ledger for the unit account balance entity
			return QueryContext.Entities.AccountLedger.Load(value,
				o => (predicate?.Invoke(o)) & (o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod)), null, grouping, d => new AccountBalanceRow
				{
					AccountId = IntNullCheck(d[0]),
					ResourceMembershipId = IntNullCheck(d[1]),
					OrganizationalUnitId = IntNullCheck(d[2]),
					Balance = IntNullCheck(d[3])
				});
		}
	}
}
