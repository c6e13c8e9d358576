/*
 * Produces account balances per account and resource membership for the current view period.
 * GetQuery narrows ledger data to the resource in context: a membership, an organizational unit or
 * its descendants, or an employee's employment. Before querying, it asks WorkpassCalculator to
 * ensure the period for that scope. It then builds two grouped sums that share one predicate: a
 * total up to the period end and, when the period has a start, a sum inside the period.
 * AccountBalanceEntityQuery joins the two by AccountKey when enumerated, splitting each total into
 * the in-period balance and the balance carried forward. Time accounts are emitted as xs:duration
 * strings and unit accounts as plain numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Component.Organization;
using LanvoTo.Component;
using LanvoTo.Entities;
using PRITANEX.Logger;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
  /// <summary>
  /// Turns the grouped ledger sums into AccountBalance results keyed by resource membership,
  /// reading its scope from ResourceContext and QueryContext.
  /// </summary>
  public class AccountBalanceEntityHandler2
    : ManagedEntityHandler<AccountBalanceEntity, AccountBalance, ResourceFilter>
  {
    /// <summary>
    /// The branches are tested in order, so a resource membership in context wins over an
    /// organizational unit, and the employee filter is used only when neither is set. Each branch
    /// ensures the period for its own scope before querying, and the chosen predicate feeds both
    /// sums so they cover the same rows.
    /// </summary>
    public override EntityQuery GetQuery()
    {
      // Kept when no scope branch sets a predicate, so a null operator is passed into both
      // filters.
      Func<LanvoTo.Entities.AccountPeriod.Operands, Operator> predicate = o => null;
      
      if (ResourceContext.ResourceMembershipId.HasValue)
      {
        WorkpassCalculator.EnsurePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, QueryContext.ViewPeriod);
        predicate = o => o.ResourceMembershipId == ResourceContext.ResourceMembershipId.Value;
      }
      else if (ResourceContext.OrganizationalUnitId.HasValue && !ResourceContext.IsFullOrganizationalUnitTreeQuery)
      {
        WorkpassCalculator.EnsurePeriodForOrganizationalUnit(ResourceContext.OrganizationalUnitId.Value, QueryContext.ViewPeriod);
        predicate = o => o.ResourceMembershipOrNull.ResourceMembershipByOid_ResourceMembershipId.PartiallyValidDuring(QueryContext.ViewPeriod)
          & o.ResourceMembershipOrNull.ResourceMembershipByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value;
      }
      else if (ResourceContext.OrganizationalUnitId.HasValue && ResourceContext.IsFullOrganizationalUnitTreeQuery)
      {
        // The DescendantHint of the organizational unit filter supplies the unit ids used both for
        // ensuring the period and for the In filter below.
        WorkpassCalculator.EnsurePeriodForOrganizationalUnitDescendants(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint, QueryContext.ViewPeriod);
        predicate = o => o.ResourceMembershipOrNull.ResourceMembershipByOid_ResourceMembershipId.PartiallyValidDuring(QueryContext.ViewPeriod)
          & o.ResourceMembershipOrNull.ResourceMembershipByOid_ResourceMembershipId.Oid_OUId.In(QueryContext.ViewFilter.GetFilter<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit).DescendantHint);
      }
      else if (QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).HasValue)
      {
        Func<LanvoTo.Entities.AccountPeriod.Operands, Operator> operato = null;
        // Loads at most one row (limit 1) and takes the employment id of the first employee
        // matching the filter, or null when none matches.
        int? employmentId = QueryContext.Entities.EmployeeOID.LoadDirect<int?>(
          e => e.EmploymentOIDOrNullByEmpId.Id,
          new PRITANEX.Shared.Orm.Predicate<EmployeeOID.Operands>(o => QueryContext.ViewFilter.GetFilter<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).Apply(o)),
          null, 1, null, d => (int?)d[0]).FirstOrNull();
        // Without an employment the whole period is ensured instead and the predicate stays the
        // null default.
        if (employmentId.HasValue)
        {
          WorkpassCalculator.EnsurePeriodForEmployment(employmentId.Value, QueryContext.ViewPeriod);
          if (operato == null)
            operato = o => o.ResourceMembershipOrNull.Oid_EmploymentId == employmentId.Value;
          predicate = operato;
        }
        else
          WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod, false);
      }
      else
        WorkpassCalculator.EnsurePeriod(QueryContext.ViewPeriod, false);
      // Both sequences are handed over unevaluated and are only read in GetResultsInternal.
      return new AccountBalanceEntityQuery
      {
        PeriodBalanceQuery = GetPeriodBalanceQuery(predicate),
        Query = GetTotalsQuery(predicate),
      };
    }

    /// <summary>
    /// Sums ledger amounts per account and resource membership for every transaction up to the view
    /// period end, with no lower bound, which gives the closing balance. The column order of the
    /// select must match the indexes read in the row mapper below.
    /// </summary>
    private static IEnumerable<AccountBalanceRow> GetTotalsQuery(Func<LanvoTo.Entities.AccountPeriod.Operands, Operator> predicate)
    {
      var stuff = QueryContext.Entities.Account.Load<AccountBalanceRow>(
        v => v.Id
          | v.Name
          | v.Unit
          | v.DefaultAccountTypeId
          | v.AccountGroupOrNull.Name
          | v.AccountPeriodOrNullByAccount.ResourceMembershipId
          | v.AccountPeriodOrNullByAccount.AccountLedgerOrNullByAccountPeriod.Amount.Sum(),
        o => predicate(o.AccountPeriodOrNullByAccount) & o.AccountPeriodOrNullByAccount.AccountLedgerOrNullByAccountPeriod.TransactionTime.InDateTimeRange(new ViewPeriod(null, QueryContext.ViewPeriod.NullableEnd)),
        null, null,
        g => g.Id
          | g.Name
          | g.Unit
          | g.DefaultAccountTypeId
          | g.AccountGroupOrNull.Name
          | g.AccountPeriodOrNullByAccount.ResourceMembershipId,
        d => new AccountBalanceRow
        {
          AccountId = (int)d[0],
          AccountName = (string)d[1],
          AccountUnit = (AccountUnit)d[2],
          AccountStandardType = (int?)d[3],
          AccountGroupName = (string)d[4],
          ResourceMembershipId = (int)d[5],
          Balance = (int)d[6]
        });
      return stuff;
    }

    private static IEnumerable<AccountBalanceRow> GetPeriodBalanceQuery(Func<LanvoTo.Entities.AccountPeriod.Operands, Operator> predicate)
    {
      // With an open period start there is no separate period sum, so the full total is then
      // reported as the balance.
      if (!QueryContext.ViewPeriod.NullableStart.HasValue)
        return null;
      // Uses the same grouping as the totals but only over transactions inside the view period;
      // only the id, membership and sum are mapped.
      return QueryContext.Entities.Account.Load<AccountBalanceRow>(
        v => v.Id
          | v.AccountPeriodOrNullByAccount.ResourceMembershipId
          | v.AccountPeriodOrNullByAccount.AccountLedgerOrNullByAccountPeriod.Amount.Sum(),
        o => predicate(o.AccountPeriodOrNullByAccount) & o.AccountPeriodOrNullByAccount.AccountLedgerOrNullByAccountPeriod.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod),
        null, null,
        g => g.Id
          | g.AccountPeriodOrNullByAccount.ResourceMembershipId,
        d => new AccountBalanceRow
        {
          AccountId = (int)d[0],
          ResourceMembershipId = (int)d[1],
          Balance = (int)d[2]
        });
    }

    public class AccountBalanceEntityQuery
      : EntityQuery
    {
      public IEnumerable<AccountBalanceRow> PeriodBalanceQuery { get; set; }
      public IEnumerable<AccountBalanceRow> Query { get; set; }
      
      /// <summary>
      /// Rows are filtered lazily, so the read right is checked per resource membership as the
      /// sequence is enumerated and rows without it are dropped. Example: a total of 36000 s with a
      /// period sum of 7200 s gives Balance PT2H and BalanceForward PT8H, the amount before the
      /// period start. Without a period index, the total becomes Balance and BalanceForward is 0.
      /// </summary>
      protected override IEnumerable<KeyValuePair<AccountBalanceEntity, AccountBalance>> GetResultsInternal()
      {
        // Indexes the period sums by AccountKey so each total row can look up its in-period part.
        var periodBalance = PeriodBalanceQuery.IndexDistinct(b => b.Key, v => v.Balance);
        StandardAccountTypeEnumHandler standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>(true);

        return Query.Where(a => Authorization.TryAssertResourceMembershipRight(a.ResourceMembershipId, RightsAttribute.Read)).Select(a =>
          {
            var entity = new AccountBalanceEntity {ResourceMembershipId = a.ResourceMembershipId};
            
            AccountBalance accountBalance;
            // Day accounts get Day resolution and every other non-Unit account gets Hour
            // resolution; both are stored in seconds and rendered as xs:duration strings.
            if (a.AccountUnit != AccountUnit.Unit)
              accountBalance = new TimeAccountBalance
              {
                Account = new TimeAccount
                {
                  Id = a.AccountId.ToIdentifierArray(),
                  Name = a.AccountName,
                  Group = a.AccountGroupName,
                  Resolution =  a.AccountUnit == AccountUnit.Day ? TimeAccountResolution.Day : TimeAccountResolution.Hour,
                  ResolutionSpecified = true,
                  StandardType = a.AccountStandardType.HasValue ? standardTypes.GetValue(a.AccountStandardType.Value) : StandardAccountType.None,
                  StandardTypeSpecified = true,
                },
                Balance = XmlConvert.ToString(TimeSpan.FromSeconds(periodBalance != null ? periodBalance.GetValueOrNull(a.Key) : a.Balance)),
                BalanceForward = XmlConvert.ToString(TimeSpan.FromSeconds(periodBalance != null ? a.Balance - periodBalance.GetValueOrNull(a.Key) : 0)),
              };
            else
              accountBalance = new UnitAccountBalance
              {
                Account = new UnitAccount
                {
                  Id = a.AccountId.ToIdentifierArray(),
                  Name = a.AccountName,
                  Group = a.AccountGroupName,
                  StandardType = a.AccountStandardType.HasValue ? standardTypes.GetValue(a.AccountStandardType.Value) : StandardAccountType.None,
                  StandardTypeSpecified = true,
                },
                Balance = periodBalance != null ? periodBalance.GetValueOrNull(a.Key) : a.Balance,
                BalanceForward = periodBalance != null ? a.Balance - periodBalance.GetValueOrNull(a.Key) : 0,
              };

            return QueryResult(entity, accountBalance);
          });
      }
    }

    /// <summary>
    /// One grouped result row; Balance holds the summed ledger amounts, which are read as seconds
    /// for time accounts.
    /// </summary>
    public class AccountBalanceRow
    {
      public int AccountId { get; set; }
      public string AccountName { get; set; }
      public AccountUnit AccountUnit { get; set; }
      public int? AccountStandardType { get; set; }
      public string AccountGroupName { get; set; }
      public int ResourceMembershipId { get; set; }
      public int Balance { get; set; }

      /// <summary>
      /// Pairs the account with its resource membership, so a period row and a total row for the
      /// same account and membership meet under equal keys.
      /// </summary>
      public AccountKey Key
      {
        get
        {
          return new AccountKey { AccountId = AccountId, ResourceId = ResourceMembershipId };
        }
      }

    }

    /// <summary>
    /// Value key compared on both fields. The hash mixes the same two fields so equal keys hash
    /// alike, and any overflow wraps under the default unchecked arithmetic.
    /// </summary>
    public struct AccountKey
    {
      public int ResourceId;
      public int AccountId;

      public override bool Equals(object obj)
      {
        return obj is AccountKey && ((AccountKey)obj).ResourceId == ResourceId && ((AccountKey)obj).AccountId == AccountId;
      }

      public override int GetHashCode()
      {
        int hash = -1047578147;
        hash *= -1521134295 + ResourceId;
        hash *= -1521134295 + AccountId;
        return hash;
      }
    }
  }
}
