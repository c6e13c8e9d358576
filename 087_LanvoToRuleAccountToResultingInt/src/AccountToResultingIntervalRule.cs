/*
 * Applies the account-to-interval mapping at run time. The constructor deserializes the
 * configuration and replaces each row's stored account and interval type ids with the values found
 * through the config's references. TransferAccountToResultingInterval then emits one
 * ResultingInterval for each optional interval of each mapped account. The standard type id is
 * looked up in standardIntervalIdMap, which SetStandardIntervalMap fills, so that map should be
 * set before the transfer runs.
 */
using System.Collections.Generic;

using PRITANEX.Localization;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;

/*-------------------------------------------------------------------------------------------------*
 *
 * 020_Regel för koppling av resultatkonto till resulterande schemaintervall
 * -------------------------------------------------------------------------
 * Allmäntyrande omkonteringsregel, 
 * och i sammanhanget barn till tid skapad intervall för koppling från konto.
 *
------------------------------------------------------------------------------------------------*/

namespace LanvoTo.Rule.AccountToResultingInterval
{
  /// <summary>
  /// Belongs to the Tid interval group, passed to the base constructor.
  /// </summary>
  public class AccountToResultingIntervalRule : BaseRule, IRule
  {
    /// <summary>
    /// Its map rows hold the translated ids after the constructor runs, not the ids as they were
    /// stored.
    /// </summary>
    AccountToResultingIntervalConfiguration configuration;

    // ------------------------------------------------------------------------
    public AccountToResultingIntervalRule(RuleConfig config, LocalizedTextCache textCache)
      : base(IntervalGroup.Tid, config, textCache)
    {
      // Avserialiserar konfigurationen.
      configuration = DeSerialize<AccountToResultingIntervalConfiguration>(this.config.Config);

      // Each id is overwritten in place with what GetMapFk returns for the matching reference map.
      // The loop requires configuration.map to be non-null; the editor's defaults create an empty
      // array.
      ReferenceMapCollection rmc = ReferenceMapCollection.Create(this.config.References);

      foreach (AccountToResultingIntervalMap map in configuration.map)
      {
        map.accountId = rmc.GetMapFk(ReferenceMapCollection.AccountMap, map.accountId);
        map.IntervalSubTypeId = rmc.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, map.IntervalSubTypeId);
      }
    }
    // ------------------------------------------------------------------------
    // Utför överföringen av resultatkonton till schemaintervall.
    // ------------------------------------------------------------------------
    public override List<ResultingInterval> TransferAccountToResultingInterval(IDictionary<int, AccountTransactionWithOptIntervals> accountTransactions)
    {
      // Output follows the order of the map rows and then the order of each account's optional
      // intervals. Two rows for the same account emit its intervals twice. Example: rows for
      // accounts 5 and 7, where only account 5 has a transaction with two optional intervals, give
      // two results.
      List<ResultingInterval> ret = new List<ResultingInterval>();

      foreach (AccountToResultingIntervalMap map in configuration.map)
      {
        // A row is skipped when either id is null or when no transaction exists for its account.
        if (map.accountId.HasValue && map.IntervalSubTypeId.HasValue && accountTransactions.ContainsKey(map.accountId.Value))
        {
          AccountTransactionWithOptIntervals acct = accountTransactions[map.accountId.Value];

          // Start, End and Length are copied unchanged. The standard type id becomes null when the
          // row's enum value is missing from standardIntervalIdMap.
          foreach (ResultingIntervalOperand rio in acct.OptIntervals)
          {
            ret.Add(new ResultingInterval()
            {
              IntervalSubTypeId = map.IntervalSubTypeId.Value,
              IntervalStandardTypeId = standardIntervalIdMap.ContainsKey(map.standardIntervalType) ? (int?) standardIntervalIdMap[map.standardIntervalType] : null,
              Start = rio.Start,
              End = rio.End,
              Length = rio.Length
            });
          }
        }
      }

      return ret;
    }

    #region "IRule Members"

    /// <summary>
    /// The explicit IRule members below forward to the base implementations.
    /// </summary>
    string IRule.GetId()
    {
      return GetId();
    }

    IntervalGroup IRule.GetIntervalGroup()
    {
      return GetIntervalGroup();
    }

    /// <summary>
    /// Stores the map that the transfer reads for IntervalStandardTypeId.
    /// </summary>
    void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map)
    {
      SetStandardIntervalMap(map);
    }

    #endregion
  }
}
