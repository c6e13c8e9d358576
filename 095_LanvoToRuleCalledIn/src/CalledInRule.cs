/*
 * Turns called-in time into extra compensation intervals for a schedule evaluation. The
 * constructor deserializes the rule configuration and translates its stored ids through the
 * reference map. It then builds three lookup tables: the called-in registration reasons, and two
 * maps from an overtime interval subtype to a compensation subtype. Evaluate merges the intervals
 * that carry a called-in reason into blocks. For each block far enough from planned attendance, it
 * emits a top-up interval, a unit-compensation interval, or both, while GetIntervalsExtra exposes
 * the unit-compensation mappings to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using System.Xml;

namespace LanvoTo.Rule.CalledIn
{
  public class CalledInRule : BaseRule, IRule
  {
    #region Members

    protected CalledInRuleConfiguration configuration;

    protected CalledInRuleConfigurationHeader Header { get; set; }

    /// <summary>
    /// Used as a set: each configured reason id maps to itself, and Evaluate only tests membership.
    /// </summary>
    private Dictionary<int?, int?> calledInReasons;
    private Dictionary<int?, int?> overTime2Extra;
    private Dictionary<int?, int?> overTime2UnitCompensation;
    /// <summary>
    /// Both spans are parsed once in the constructor from XML duration strings in the header.
    /// </summary>
    private TimeSpan minimumCompensation;
    private TimeSpan minimumDistanceToPlannedInterval;

    #endregion

    #region Constructor

    public CalledInRule(RuleConfig config, LocalizedTextCache textCache) :
      base(IntervalGroup.CalledIn, config, textCache)
    {
      configuration = base.DeSerialize<CalledInRuleConfiguration>(this.config.Config);
      // Must run before the lookup tables are built below, because they are keyed by the remapped
      // ids rather than the stored ones.
      ReMapReferences();

      Header = configuration.Header;

      // XmlConvert.ToTimeSpan expects an XML Schema duration such as PT3H and throws
      // FormatException for any other text, so a malformed header stops the rule from being
      // constructed.
      this.minimumCompensation = XmlConvert.ToTimeSpan(Header.minimumCompensationXmlCoded);
      this.minimumDistanceToPlannedInterval = XmlConvert.ToTimeSpan(Header. minimumDistanceToPlannedAttendanceXmlCoded);

      // Entries without a reason id are skipped, and a repeated id is added once.
      calledInReasons = new Dictionary<int?, int?>();
      if (!ReferenceEquals(null, configuration.registrationReasons))
        foreach (CalledInRuleRegistrationReason reasons in configuration.registrationReasons)
          if (reasons.reasonId.HasValue && !calledInReasons.ContainsKey(reasons.reasonId.Value))
            calledInReasons.Add(reasons.reasonId, reasons.reasonId);

      // For a repeated overtime subtype the first mapping wins, and mappings lacking either
      // subtype are ignored; the unit-compensation table below is built the same way.
      overTime2Extra = new Dictionary<int?, int?>();
      if (!ReferenceEquals(null, configuration.intervalMap))
        foreach (CalledInRuleMap map in configuration.intervalMap)
          if (map.intervalSubTypeIdOvertime.HasValue && map.intervalSubtypeIdExtra.HasValue && !overTime2Extra.ContainsKey(map.intervalSubTypeIdOvertime))
            overTime2Extra.Add(map.intervalSubTypeIdOvertime, map.intervalSubtypeIdExtra);

      overTime2UnitCompensation = new Dictionary<int?, int?>();
      if (!ReferenceEquals(null, this.configuration.unitCompensationMap))
        foreach (CalledInUnitCompensationMap map in configuration.unitCompensationMap)
          if (map.intervalSubTypeIdOvertime.HasValue && map.intervalSubtypeIdExtra.HasValue && !overTime2UnitCompensation.ContainsKey(map.intervalSubTypeIdOvertime))
            overTime2UnitCompensation.Add(map.intervalSubTypeIdOvertime, map.intervalSubtypeIdExtra);

    }

    /// <summary>
    /// Replaces each configured id in place with the id the reference map gives for it, using the
    /// map that matches its kind: interval subtypes, registration reasons or accounts.
    /// </summary>
    protected void ReMapReferences()
    {
      var rMap = ReferenceMapCollection.Create(this.config.References);

      this.configuration.Header.IntervalSubTypeIdPlannedAttendance = rMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);

      if (!ReferenceEquals(null, configuration.registrationReasons))
        foreach (CalledInRuleRegistrationReason r in configuration.registrationReasons)
          r.reasonId = rMap.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, r.reasonId);

      if (!ReferenceEquals(null, configuration.intervalMap))
        foreach (CalledInRuleMap map in configuration.intervalMap)
        {
          map.intervalSubtypeIdExtra = rMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, map.intervalSubtypeIdExtra);
          map.intervalSubTypeIdOvertime = rMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, map.intervalSubTypeIdOvertime);
        }

      if (!ReferenceEquals(null, configuration.unitCompensationMap))
        foreach (CalledInUnitCompensationMap map in configuration.unitCompensationMap)
        {
          map.intervalSubTypeIdOvertime = rMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, map.intervalSubTypeIdOvertime);
          map.intervalSubtypeIdExtra = rMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, map.intervalSubtypeIdExtra);
          map.accountIdUnit = rMap.GetMapFk(ReferenceMapCollection.AccountMap, map.accountIdUnit);
          map.reasonId = rMap.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, map.reasonId);
        }
    }

    /// <summary>
    /// Returns one entry per unit-compensation mapping that has both an account and an extra
    /// subtype; the array is empty when either the mappings or the reason list is missing.
    /// </summary>
    public override RuleIntervalConfigExtra[] GetIntervalsExtra()
    {
      var list = new List<RuleIntervalConfigExtra>();
      if (!ReferenceEquals(null, this.configuration.unitCompensationMap)
         && !ReferenceEquals(null, this.configuration.registrationReasons))
      {
        foreach (var map in this.configuration.unitCompensationMap)
        {
          if (map.accountIdUnit.HasValue && map.intervalSubtypeIdExtra.HasValue)
          {
            list.Add(new RuleIntervalConfigExtra
            {
              AccountId = map.accountIdUnit.Value,
              IntervalSubTypeId = map.intervalSubtypeIdExtra.Value,
              ScheduleStandardIntervalType = map.ScheduleStandardInterval,
              ReasonId = map.reasonId
            });
          }
        }
      }

      return list.ToArray();
    }
    #endregion

    #region Business
    /// <summary>
    /// Returns only newly created intervals and never copies the input intervals into the result;
    /// registrations, effective schedule intervals and period are not read here.
    /// </summary>
    public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
    {
      var result = new List<ResultingInterval>();

      // Called-in time is every input interval whose reason is one of the configured called-in
      // reasons.
      var extraInterval = resultingIntervals
        .Where(r => r.ReasonId.HasValue && this.calledInReasons.ContainsKey(r.ReasonId))
        .ToList();

      // Planned attendance is every interval that has a standard type and whose subtype equals the
      // configured planned-attendance subtype; none match when that subtype is not configured.
      var workTimes = resultingIntervals
        .Where(r => r.IntervalStandardTypeId.HasValue && this.Header.IntervalSubTypeIdPlannedAttendance.HasValue && r.IntervalSubTypeId == this.Header.IntervalSubTypeIdPlannedAttendance.Value)
        .Select(r => new TimeEntry(r.Start, r.End))
        .ToList();

      // The called-in intervals are merged into blocks by TimeCollection.Merge, and compensation
      // is then judged once per block.
      TimeCollection workTimeCollection = new TimeCollection(extraInterval.Select(r => new TimeEntry(r.Start, r.End)).ToList().ToArray()).Merge();
      foreach (var overtimeEntry in workTimeCollection.List)
      {
        // Picks the planned entry whose distance to either end of the block is smallest, compared
        // as absolute seconds.
        var closestPlannedEntry = workTimes.Select(e => new
        {
          Distance = Math.Min(e.Distance(overtimeEntry.D0).Duration().TotalSeconds, e.Distance(overtimeEntry.D1).Duration().TotalSeconds),
          PlannedEntry = e
        })
        .OrderBy(a => a.Distance)
        .Select(u => u.PlannedEntry)
        .FirstOrNull();

        var calledInIntervals = extraInterval.Where(r => overtimeEntry.D0 <= r.Start && r.End <= overtimeEntry.D1).OrderBy(a => a.Start).ToList();
        // Compensation is given only when the block lies at least the configured minimum distance
        // from the nearest planned attendance.
        if (this.minimumDistanceToPlannedInterval <= closestPlannedEntry.Distance(overtimeEntry.D0, overtimeEntry.D1))
        {
          // The latest-starting called-in interval inside the block supplies the subtype and
          // reason for both outputs.
          var artificialTimeInterval = calledInIntervals[calledInIntervals.Count - 1];
          // The top-up length is the minimum compensation minus the block length. With a 3 hour
          // minimum and a 1 hour block, a 2 hour interval is added starting where the block ends;
          // a block of 3 hours or more gets no top-up.
          var compensation = this.minimumCompensation - overtimeEntry.D1.Subtract(overtimeEntry.D0);
          if (compensation.TotalSeconds > 0 && this.overTime2Extra.ContainsKey(artificialTimeInterval.IntervalSubTypeId))
          {
            var subType = this.overTime2Extra[artificialTimeInterval.IntervalSubTypeId];
            if (subType.HasValue)
            {
              result.Add(new ResultingInterval
              {
                Start = overtimeEntry.D1,
                Length = compensation,
                End = overtimeEntry.D1.Add(compensation),
                IntervalStandardTypeId = null,
                ReasonId = artificialTimeInterval.ReasonId,
                IntervalSubTypeId = this.overTime2Extra[artificialTimeInterval.IntervalSubTypeId].Value
              });
            }
          }
          // Independently of the top-up, a mapped subtype yields an interval that covers the whole
          // block with the unit-compensation subtype.
          if (this.overTime2UnitCompensation.ContainsKey(artificialTimeInterval.IntervalSubTypeId))
          {
            var subType = this.overTime2UnitCompensation[artificialTimeInterval.IntervalSubTypeId];
            if (subType.HasValue)
            {
              result.Add(new ResultingInterval
              {
                Start = overtimeEntry.D0,
                End = overtimeEntry.D1,
                ReasonId = artificialTimeInterval.ReasonId,
                Length = overtimeEntry.D1.Subtract(overtimeEntry.D0),
                IntervalSubTypeId = this.overTime2UnitCompensation[artificialTimeInterval.IntervalSubTypeId].Value,
                IntervalStandardTypeId = null
              });
            }
          }
        }
      }

      return result;
    }
    #endregion
  }
}
