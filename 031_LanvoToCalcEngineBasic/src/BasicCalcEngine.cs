/*
 * Turns resulting schedule intervals and plain time amounts into account transactions for project
 * accounts. The constructor loads the configuration, falling back to defaults, and builds a lookup
 * from mapped interval subtype id to its account reference and factor. Calculate cuts the span of
 * an activity progress into segments at every interval boundary inside it. It then records which
 * interval subtypes cover each segment and hands each segment to UpdateInterval. UpdateInterval
 * and CalculateTimeAmount both resolve a reference string to account ids through the supplied
 * dictionary. They add one transaction per account, holding the time multiplied by the configured
 * factor.
 */
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.CalcEngine.Base;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using ActivityProgress = LanvoTo.Contracts.ActivityProgress;
using AccountTransaction = LanvoTo.Contracts.AccountTransaction;

namespace LanvoTo.CalcEngine.Basic
{
  public class BasicCalcEngine : CalcEngineBase, ICalcEngine
  {
    /// <summary>
    /// One logger shared by all engine instances.
    /// </summary>
    static Log log = LogHandler.CreateLogger("BasicCalcEngine");
    BasicCalcEngineConfiguration configuration;

    /// <summary>
    /// Keyed by the subtype id after it has gone through the reference map, so the keys match the
    /// subtype ids that the provider's resulting intervals carry.
    /// </summary>
    Dictionary<int, BasicCalcEngineScheduelInterval2AccountReference> schedule2AccountReference = new Dictionary<int, BasicCalcEngineScheduelInterval2AccountReference>();

    public BasicCalcEngine(CalcEngineConfig config, LocalizedTextCache textCache) :
      base(config, textCache)
    {
      // Configuration problems never stop construction: any exception during deserialization
      // leaves the engine running on the default configuration.
      try
      {
        this.configuration = DeSerialize<BasicCalcEngineConfiguration>(this.config.Config);
      }
      catch (ArgumentNullException ex)
      {
        // An ArgumentNullException is logged at info level only, while any other deserialization
        // failure is logged as a warning.
        log.Info("Using default parameters for BasicCalcEngine.", ex.Message);
        this.configuration = BasicCalcEngineConfiguration.Default;
      }
      catch (Exception ex)
      {
        log.Warn("Using default parameters for BasicCalcEngine. Not possible to Deserialize configuration.", ex.Message);
        this.configuration = BasicCalcEngineConfiguration.Default;
      }

      // The reference maps come from the engine config and translate the configured subtype ids
      // into the ids used at run time.
      ReferenceMapCollection referenceMaps = ReferenceMapCollection.Create(this.config.References);

      // The default configuration leaves this list null as well; it is normalised to empty the same way.
      if (this.configuration.scheduleInterval2AccountReference == null)
        this.configuration.scheduleInterval2AccountReference = new BasicCalcEngineScheduelInterval2AccountReference[] { };

      // Add throws on a duplicate key, so two entries whose ids map to the same value make
      // construction fail; a null mapped id fails on Value.
      foreach(BasicCalcEngineScheduelInterval2AccountReference sr in this.configuration.scheduleInterval2AccountReference)
      {
        sr.IntervalSubTypeId = referenceMaps.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, sr.IntervalSubTypeId);
        this.schedule2AccountReference.Add(sr.IntervalSubTypeId.Value, sr);
      }

      if (this.configuration.timeAmountReferences == null)
        this.configuration.timeAmountReferences = new BasicCalcEngineTimeAmountReference[] { } ;
    }


    /// <summary>
    /// Each time amount reference adds the full time amount times its factor to every account
    /// listed under its reference. Example: 2 h with factors 0.5 and 1.0 on two references naming
    /// the same account gives one transaction of 3 h.
    /// </summary>
    public void CalculateTimeAmount(IContractWorkpassProvider provider, ActivityProgressTimeAmount activityProgressTimeAmount, Dictionary<string, List<int>> accountReferenceDictionary)
    {
      var transactions = new Dictionary<int, AccountTransaction>();

      int? activityId = activityProgressTimeAmount.ActivityId;
      DateTime time = activityProgressTimeAmount.From;
      TimeSpan timeAmount = activityProgressTimeAmount.TimeAmount;

      // The initial 1 is always overwritten inside the loop before it is used.
      decimal factor = new decimal(1);

      foreach (var referenceFactor in configuration.timeAmountReferences)
      {
        var accountRef = referenceFactor.reference;
        factor = referenceFactor.factor;

        if (accountReferenceDictionary.ContainsKey(accountRef))
        {
          var accountList = accountReferenceDictionary[accountRef];

          foreach (var account in accountList)
          {
            // Transactions are point-in-time, with Time and EndTime both set to From, and one is
            // created per account however many references hit it.
            if (!transactions.ContainsKey(account))
              transactions.Add(account, new ProjectAccountTransaction { AccountId = account, IsManual = false, ResourceMembershipId = null, Time = time, EndTime = time, TimeAmount = TimeSpan.Zero, ActivityId = activityId });

            // The factor is applied in decimal and converted back to a double for the seconds
            // count; references missing from the dictionary are skipped silently.
            transactions[account].TimeAmount = transactions[account].TimeAmount + TimeSpan.FromSeconds((double)((decimal)timeAmount.TotalSeconds * factor));
          }
        }
      }

      foreach (AccountTransaction t in transactions.Values)
        provider.AddAccountTransaction(t);
    }


    /// <summary>
    /// To must have a value, otherwise Value throws. Example: from 08:00 to 12:00 with one interval
    /// of subtype 5 from 09:00 to 10:00 gives the keys 08, 09 and 10. Only the segment from 09 to
    /// 10 is covered, so its list gets 5 and only that hour is booked.
    /// </summary>
    public void Calculate(IContractWorkpassProvider provider, ActivityProgress activityProgress,
    Dictionary<string, List<int>> accountReferenceDictionary)
    {
      DateTime from = activityProgress.From;
      DateTime to = activityProgress.To.Value;
      int? activityId = activityProgress.ActivityId;

      Dictionary<DateTime, List<int>> intervalList = new Dictionary<DateTime, List<int>>();

      // The start is always a key, so at least one segment, running from `from` to `to`, exists
      // even with no intervals.
      intervalList.Add(from, new List<int>());

      foreach (var resultInterval in provider.ResultingIntervals().OrderBy((a, b) => a.Start.CompareTo(b.Start)))
      {
        // Only boundaries strictly inside (from, to) become keys; the ContainsKey check keeps
        // shared boundaries from being added twice.
        if (from < resultInterval.Start && resultInterval.Start < to && !intervalList.ContainsKey(resultInterval.Start))
          intervalList.Add(resultInterval.Start, new List<int>());

        if (from < resultInterval.End && resultInterval.End < to && !intervalList.ContainsKey(resultInterval.End))
          intervalList.Add(resultInterval.End, new List<int>());
      }

      // A segment belongs to an interval when the interval fully contains it; the subtype is
      // stored under the segment's start key.
      foreach (var resultInterval in provider.ResultingIntervals().OrderBy((a, b) => a.Start.CompareTo(b.Start)))
      {
        DateTime? stime = null;
        foreach (var time in intervalList.Keys.OrderBy((a, b) => a.CompareTo(b)))
        {
          if (stime != null && resultInterval.Start <= stime.Value && time <= resultInterval.End)
          {
            intervalList[stime.Value].Add(resultInterval.IntervalSubTypeId);
          }
          stime = time;
        }

        // The last key has no following key, so its segment ends at `to` and is tested separately.
        if (stime != null && resultInterval.Start <= stime.Value && to <= resultInterval.End)
        {
          intervalList[stime.Value].Add(resultInterval.IntervalSubTypeId);
        }
      }

      {
        DateTime? stime = null;
        // Segments are walked in time order and each pair of neighbouring keys is passed on as
        // start and end.
        foreach (var time in intervalList.Keys.OrderBy((a, b) => a.CompareTo(b)))
        {
          if (stime != null)
          {
            UpdateInterval(provider, stime.Value, time, activityId, intervalList, accountReferenceDictionary);
          }
          stime = time;
        }

        if (stime != null)
        {
          UpdateInterval(provider, stime.Value, to, activityId, intervalList, accountReferenceDictionary);
        }
      }
    }

    /// <summary>
    /// Segment length times the factor is added per account, summing over every covering subtype
    /// that maps to that account. Subtypes without a mapping, with an empty reference, or with a
    /// reference unknown to the dictionary add nothing.
    /// </summary>
    private void UpdateInterval(IContractWorkpassProvider provider, DateTime d0, DateTime d1, int? activityId, Dictionary<DateTime, List<int>> intervalList,
    Dictionary<string, List<int>> accountReferenceDictionary)
    {
      TimeSpan ts = d1.Subtract(d0);

      var transactions = new Dictionary<int, AccountTransaction>();

      foreach (var scheduleIntervalSubType in intervalList[d0])
      {
        if (schedule2AccountReference.ContainsKey(scheduleIntervalSubType) && !string.IsNullOrEmpty(schedule2AccountReference[scheduleIntervalSubType].accountReference)
          && accountReferenceDictionary.ContainsKey(schedule2AccountReference[scheduleIntervalSubType].accountReference))
        {
          var accountList = accountReferenceDictionary[schedule2AccountReference[scheduleIntervalSubType].accountReference];
          var factor = schedule2AccountReference[scheduleIntervalSubType].factor;

          foreach (var accountId in accountList)
          {
            if (!transactions.ContainsKey(accountId))
              transactions.Add(accountId, new ProjectAccountTransaction { AccountId = accountId, IsManual = false, ResourceMembershipId = null, Time = d0, EndTime = d1, TimeAmount = TimeSpan.Zero, ActivityId = activityId });

            transactions[accountId].TimeAmount = transactions[accountId].TimeAmount + TimeSpan.FromSeconds((double)((decimal)ts.TotalSeconds * factor));
          }
        }
      }

      foreach (AccountTransaction t in transactions.Values)
        provider.AddAccountTransaction(t);
    }


    #region ICalcEngine Members

    /// <summary>
    /// The explicit interface member forwards straight to the base class implementation.
    /// </summary>
    void ICalcEngine.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> standardIntervalMap)
    {
      base.SetStandardIntervalMap(standardIntervalMap);
    }

    #endregion
  }


  /// <summary>
  /// The public field names are the names the editor's field descriptions refer to, so renaming one
  /// breaks the editor binding.
  /// </summary>
  public class BasicCalcEngineConfiguration
  {
    public int dummyId;
    public string Description;
    public BasicCalcEngineScheduelInterval2AccountReference[] scheduleInterval2AccountReference;
    public BasicCalcEngineTimeAmountReference[] timeAmountReferences;

    /// <summary>
    /// Each read returns a new instance with both lists left null.
    /// </summary>
    static public BasicCalcEngineConfiguration Default
    {
      get
      {
        var ret = new BasicCalcEngineConfiguration()
        {
          Description = "I tabellen nedan anges de resulterande-schemaintervall som skall räkna upp \r\nprojektkonton.\r\nKopplingen till projektkonto sker via fältet referns."                    
        };

        return ret;
      }
    }

  }

  /// <summary>
  /// IntervalSubTypeId holds the configured id until the engine constructor replaces it in place
  /// with the mapped id.
  /// </summary>
  public class BasicCalcEngineScheduelInterval2AccountReference
  {
    public int dummyId;
    public int? IntervalSubTypeId;
    public decimal factor;
    public string accountReference;

  }

  public class BasicCalcEngineTimeAmountReference
  {
    public int dummyId;
    public decimal factor;
    public string reference;
  }
}
