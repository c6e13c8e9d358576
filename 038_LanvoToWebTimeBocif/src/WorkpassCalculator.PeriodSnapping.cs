/*
 * Moves the start and end of a recalculation period outward so that they fall on whole workpass
 * boundaries for the current employment and resource membership. SnapToWorkpassStart and
 * SnapToWorkpassEnd first jump to the nearest closed workpass (unless shortRange is set). They
 * then loop, stepping past any workpass, registration or manual account transaction that still
 * straddles the boundary, until it passes the full period limit or nothing moves it.
 * GetRegistrationTime and GetManualTransactionTime signal "nothing found" by returning their input
 * date unchanged, and the loops rely on that equality to stop. SnapToWorkpassEnd also records the
 * start of the last workpass it touched in the shared _lastWorkpassStart field.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;
using LanvoTo.Contracts;
using PRITANEX.Shared.Orm;
using PRITANEX.Logger;
using PRITANEX.Collections;

using WorkpassStatus = LanvoTo.Entities.WorkpassStatus;
using RegistrationDirection = LanvoTo.Entities.RegistrationDirection;

namespace LanvoTo.WebTime.Bocif
{
  public partial class WorkpassCalculator
  {
    /// <summary>
    /// Return date of a workpass which first in month passed and is AfterWorkpassAccounting 
    /// i.e. can be confirmed already without leveling
    /// </summary>
    private DateTime? GetBorder(DateTime date)
    {
      // A date in the future cannot have a passed accounting interval yet, so there is no border.
      if (date > DateTime.Now)
        return null;

      // The planned-interval query below filters on the numeric id of the AfterWorkpassAccounting
      // subtype, so the enum value is resolved to that id through the cached handler.
      var boardIntervalTypeHandler = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>();
      var accountingBorderInterval = boardIntervalTypeHandler.GetId(ScheduleStandardIntervalType.AfterWorkpassAccounting);

      // Search for passed workpass accounting in the same month
      var pi = QueryContext.Entities.PlannedIntervals.Load(o => (o.Oid_EmploymentId == _employmentId) & (o.From > date) & (o.DefaultIntervalSubTypeId == accountingBorderInterval), s => s.From.Ascending(),1).FirstOrNull();
      // Only the first accounting interval after date counts, and it must fall in the same
      // calendar month as date. An interval found in the next month means no border for this
      // month.
      if (pi == null || pi.From.Month != date.Month)
        return null;

      // The window starts at midnight of the interval's day, so a workpass accounted earlier that
      // day still matches. Workpasses still ReadyForGathering are ignored, and the earliest
      // matching one wins.
      var result = QueryContext.Entities.Workpass.Load(o => (o.ResourceMembershipId == _resourceMembershipId) & (o.AccountDate >= pi.From.Date) & (o.AccountDate <= pi.To) &
        (o.Status != WorkpassStatus.ReadyForGathering), s => s.AccountDate.Ascending(), 1).FirstOrNull();

      if (result != null)
        return result.AccountDate;

      // The proper accounting is not found, then just return null, that is leveling date
      return null;
    }


    /// <summary>
    /// Looks for one registration within span of date that would leave a workpass cut through the
    /// boundary. It returns a point one second beyond that registration, or date itself when
    /// nothing needs to move.
    /// </summary>
    private DateTime GetRegistrationTime(DateTime date, TimeSpan span, bool isForward)
    {
      // Backward search covers [date - span, date] and forward search covers [date, date + span];
      // both ends are inclusive.
      DateTime start = isForward ? date : (date - span);
      DateTime end = isForward ? (date + span) : date;

      // A registration qualifies if its direction is not the one that closes the boundary (not Out
      // going forward, not In going backward), or if it belongs to a workpass accounted outside
      // the window. Only the nearest one in the search direction is taken.
      var data = QueryContext.Entities.Registration.Load(v => v.Time | v.WorkPassOrNull.AccountDate,
        o => (o.EmpId == _employeeId) & o.Time.InDateTimeRangeEndInclusive(start, end) & ((o.Direction != (isForward ? RegistrationDirection.Out : RegistrationDirection.In)) | 
          (isForward ? (o.WorkPassOrNull.AccountDate < start) : (o.WorkPassOrNull.AccountDate > end))),
        s => isForward ? s.Time.Ascending() : s.Time.Descending(),
        1,
        null,
        d => new KeyValuePair<DateTime?, DateTime?>((DateTime?)d[0], (DateTime?)d[1]))
        .FirstOrNull();

      // No qualifying registration in the window: date is returned unchanged, which callers read
      // as "no move".
      if (data.Key == null)
        return date;

      // The registration has no workpass. The boundary moves past it only when the nearest
      // WorkTime workpass lies on the far side of the registration time.
      if (data.Value == null)
      {
        var workpassStart = GetNearestWorkpass(data.Key.Value, span, isForward);
        if (!isForward)
          return workpassStart >= data.Key.Value ? (data.Key.Value.AddSeconds(-1)) : date;
        else
          return workpassStart <= data.Key.Value ? (data.Key.Value.AddSeconds(1)) : date;
      }
      else
      {
        // For a registration with a workpass, moving forward is needed when the workpass was
        // accounted at or before the registration. Example: registration at 18:00 with the
        // workpass accounted at 08:00 gives 18:00:01.
        if (isForward && (data.Value <= data.Key))
          return data.Key.Value.AddSeconds(1);

        if (!isForward && (data.Value >= data.Key))
          return data.Key.Value.AddSeconds(-1);
      }

      return date;
    }

    /// <summary>
    /// Uses the single manual account transaction on the same calendar day as date to push the
    /// boundary past that transaction's workpass. Like GetRegistrationTime, it returns date
    /// unchanged when nothing is found.
    /// </summary>
    private DateTime GetManualTransactionTime(DateTime date, bool isForward)
    {
      // The window never crosses midnight. Forward runs from date to 23:59:59 of that day;
      // backward runs from 00:00 of that day to date.
      DateTime start = isForward ? date : date.Date;
      DateTime end = isForward ? date.Date.AddDays(1).AddSeconds(-1) : date;
      // Forward picks the latest transaction of the window and backward the earliest, so the step
      // covers every transaction on that side of date in one call.
      var at = QueryContext.Entities.AccountTransaction.Load(v => v.TransactionTime | v.WorkPassOrNull.AccountDate | v.WorkPassOrNull.RangeEnd,
        o => (o.ResourceMembershipId == _resourceMembershipId) & o.TransactionTime.InDateTimeRangeEndInclusive(start, end),
        s => isForward ? s.TransactionTime.Descending() : s.TransactionTime.Ascending(),
        1,
        null,
        d => new
        {
          Time = (DateTime)d[0],
          From = (DateTime?)d[1],
          To = (DateTime?)d[2]
        })
        .FirstOrNull();

      if (at == null)
        return date;

      // Forward returns the later of the workpass RangeEnd and the transaction time plus two
      // seconds. Example: a transaction at 15:00 in a workpass ending 17:00 gives 17:00. Backward
      // returns the earlier of the transaction time and the workpass AccountDate.
      if (isForward)
        return at.To != null ? (at.Time >= at.To ? at.Time.AddSeconds(2) : at.To.Value) : (at.Time.AddSeconds(2));
      else
        return at.From != null ? (at.Time <= at.From ? at.Time : at.From.Value) : (at.Time);
    }

    /// <summary>
    /// Finds the closest WorkTime or AdjustedWorkTime workpass around date: the latest RangeEnd at
    /// or before it and the earliest AccountDate at or after it. Both queries are limited to the
    /// current resource membership.
    /// Returns date itself when both are missing.
    /// </summary>
    private DateTime GetNearestWorkpass(DateTime date, TimeSpan span, bool isForward)
    {
      // Holds the latest RangeEnd at or before date; it stays null when no such workpass exists.
      DateTime? start = null;
      QueryContext.Entities.Workpass.LoadDirect(v => v.RangeEnd,
                                                p => (p.Type == WorkpassType.AdjustedWorkTime | p.Type == WorkpassType.WorkTime) & 
                                                     p.ResourceMembershipId == _resourceMembershipId & p.RangeEnd.IsNotNull() & p.RangeEnd <= date,
                                                s => s.RangeEnd.Descending(),
                                                1,
                                                null,
                                                d => start = (DateTime?)d[0]);

      // Holds the earliest AccountDate at or after date.
      DateTime? end = null;
      QueryContext.Entities.Workpass.LoadDirect(v => v.AccountDate,
                                                p => (p.Type == WorkpassType.AdjustedWorkTime | p.Type == WorkpassType.WorkTime) & 
                                                     p.ResourceMembershipId == _resourceMembershipId & p.AccountDate >= date,
                                                s => s.AccountDate.Ascending(),
                                                1,
                                                null,
                                                d => end = (DateTime?)d[0]);

      // When both exist, the closer one wins and a tie goes to end. Example: date 12:00, start
      // 10:00, end 14:00 gives 14:00.
      if (start != null && end != null)
        return (date - start >= end - date) ? end.Value : start.Value;
      
      if (start != null)
        return start.Value;

      if (end != null)
        return end.Value;

      return date;
    }

    /// <summary>
    /// Returns the snapped start for a period that begins at periodStart. fullPeriodStart is the
    /// lower limit that the loop runs down to, but the result is not clamped to it once the loop
    /// has run.
    /// </summary>
    private DateTime SnapToWorkpassStart(DateTime fullPeriodStart, DateTime periodStart, bool shortRange)
    {
      // The contract valid at periodStart supplies RangeAfterInterval. That interval widens the
      // search backward, since registrations up to that long before the start may still belong to
      // a workpass inside the period.
      var imc = QueryContext.ContractCache.GetContractsForEmployment(_employmentId, new ViewPeriod(periodStart, periodStart.AddSeconds(1))).FirstOrNull();
      var periodRangeStart = periodStart;
      var pInterval = TimeSpan.Zero;
      if (imc != null)
      {
        var contractRo = imc.Contract.GetRegistrationOptions();
        pInterval = contractRo.RangeAfterInterval;
        periodRangeStart = periodStart.Add(-pInterval);
      }

      bool isForward = false;

      // With shortRange set, the jump to the previous closed workpass is skipped and only the loop
      // below runs from periodStart.
      if (!shortRange)
      {
        // Select previous workpass
        var wpp = QueryContext.Entities.Workpass.Load(
          o => o.ResourceMembershipId == _resourceMembershipId &
            (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
            (o.AccountDate < periodRangeStart) &
            o.RangeEnd.IsNotNull() &
            o.Status != WorkpassStatus.ReadyForGathering,
            s => s.RangeEnd.Descending(), 1).FirstOrNull();

        // With no earlier closed workpass, the result is the later of fullPeriodStart and the
        // contract start.
        if (wpp == null)
          return imc != null ? (imc.From < fullPeriodStart ? fullPeriodStart : imc.From) : fullPeriodStart;
        else
        {
          // If a whole day separates the previous workpass's end from the widened start, searching
          // begins at the day after that workpass ended; otherwise it begins at the workpass's own
          // AccountDate.
          var futureSearchStart = wpp.AccountDate.Value;
          if (periodStart > wpp.RangeEnd.Value)
            if (wpp.RangeEnd.Value.Date.AddDays(1) < periodRangeStart)
              futureSearchStart = wpp.RangeEnd.Value.Date.AddDays(1);

          // Workaround - in some cases registration without schema appear in the past and it fail calculation - but there is need to know about locked period
          var futureWorkpass = QueryContext.Entities.Workpass.Load(
                              o => o.ResourceMembershipId == _resourceMembershipId &
                                   (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
                                   (o.AccountDate < futureSearchStart) &
                                   o.RangeEnd.IsNotNull() &
                                   o.Status == WorkpassStatus.ReadyForGathering,
                                   s => s.AccountDate.Ascending(), 1).FirstOrNull();

          // A ReadyForGathering workpass before the search start pulls periodStart back to its
          // AccountDate and is logged as a warning.
          if (futureWorkpass != null)
          {
            periodStart = futureWorkpass.AccountDate.Value;
            log.Warn("Future workpass was found in a calculated period. Emp:" + _employmentId + " workpass period:" + futureWorkpass.AccountDate + ":" + futureWorkpass.RangeEnd);
          }
          else
          {
            // The full-day gap means nothing can link the previous workpass to this period, so the
            // day after it ended is returned directly.
            if (periodStart > wpp.RangeEnd.Value && wpp.RangeEnd.Value.Date.AddDays(1) < periodRangeStart)
              return wpp.RangeEnd.Value.Date.AddDays(1);

            periodStart = wpp.AccountDate.Value;
          }
        }
      }

      // On the first pass the search block is skipped, so only the same-day check runs against the
      // start chosen above.
      bool firstStep = true;

      while (periodStart > fullPeriodStart)
      {
        if (!firstStep)
        {
          //Select prevous workpass except workpass which fit to schema in this time  
          var wp = QueryContext.Entities.Workpass.Load(
            o => o.ResourceMembershipId == _resourceMembershipId &
              (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
              o.RangeEnd.IsNotNull() &
              (o.RangeEnd > periodStart) &
              (o.AccountDate < periodStart)
           , s => s.AccountDate.Ascending())
           .FirstOrNull();

          // A workpass that straddles periodStart forces the start back to its AccountDate. The
          // earliest such AccountDate is taken.
          if (wp != null)
          {
            periodStart = wp.AccountDate.Value;
            isForward = false;
          }
          else
          {
            // If no contract was found at the original start, one is looked up at the current
            // position; without one there is no interval to search with, so the loop stops.
            if (imc == null) // Try to determine imc for registration period
            {
              imc = QueryContext.ContractCache.GetContractsForEmployment(_employmentId, new ViewPeriod(periodStart, periodStart.AddSeconds(1))).FirstOrNull();
              if (imc == null)
                break;

              pInterval = imc.Contract.GetRegistrationOptions().RangeAfterInterval;
            }

            // A registration is tried first, then a manual transaction; if neither moves
            // periodStart, the loop ends.
            DateTime tempDate = GetRegistrationTime(periodStart, pInterval, isForward);
            if (tempDate != periodStart)
              periodStart = tempDate;
            else
            {
              tempDate = GetManualTransactionTime(periodStart, false);
              if (tempDate != periodStart)
              {
                periodStart = tempDate;
                isForward = false;
              }
              else if (!firstStep)
                break;
            }
          }
        }

        firstStep = false;

        //Search workpass back with same day -- because workpass start moment is exculuding
        var wp2 = QueryContext.Entities.Workpass.Load(
          o => o.ResourceMembershipId == _resourceMembershipId &
            (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
            o.RangeEnd.IsNotNull() &
            (o.AccountDate < periodStart) &
            (o.AccountDate >= periodStart.Date),
           s => s.AccountDate.Ascending())
          .FirstOrNull();

        // A workpass accounted earlier on the same calendar day also pulls the start back, because
        // the workpass start moment is exclusive.
        if (wp2 != null && (periodStart > wp2.AccountDate))
        {
          periodStart = wp2.AccountDate.Value;
          isForward = false;
        }
      } // while

      return periodStart;
    }

    /// <summary>
    /// Mirrors SnapToWorkpassStart going forward, using RangeBeforeInterval, RangeEnd values and
    /// fullPeriodEnd as the upper limit. The contract is looked up only once here, so without one
    /// the interval stays zero.
    /// </summary>
    private DateTime SnapToWorkpassEnd(DateTime fullPeriodEnd, DateTime periodEnd, bool shortRange)
    {
      var imc = QueryContext.ContractCache.GetContractsForEmployment(_employmentId, new ViewPeriod(periodEnd, periodEnd.AddSeconds(1))).FirstOrNull();
      var periodRangeEnd = periodEnd;
      var nInterval = TimeSpan.Zero;
      if (imc != null)
      {
        var contractRo = imc.Contract.GetRegistrationOptions();
        nInterval = contractRo.RangeBeforeInterval;
        periodRangeEnd = periodEnd.Add(nInterval);
      }

      // Defaults to the widened end, and is updated each time a workpass start is crossed on the
      // way forward.
      _lastWorkpassStart = periodRangeEnd;

      if (!shortRange)
      {
        // Finds the earliest-accounted closed workpass, not ReadyForGathering, that ends after the
        // widened end. With none, the full period end is returned.
        var wpn = QueryContext.Entities.Workpass.Load(
          o => o.ResourceMembershipId == _resourceMembershipId &
            (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
            (o.AccountDate.IsNotNull()) &
            (o.RangeEnd > periodRangeEnd) &
            o.Status != WorkpassStatus.ReadyForGathering,
           s => s.AccountDate.Ascending(), 1).FirstOrNull();

        if (wpn == null)
          return fullPeriodEnd;
        else
        {
          // If that workpass starts after periodEnd, the end moves to its start, but only when the
          // workpass's day begins before the widened end. If periodEnd is already inside it, the
          // end moves to its RangeEnd.
          if (periodEnd < wpn.AccountDate.Value)
          {
            if (wpn.AccountDate.Value.Date < periodRangeEnd)
            {
              periodEnd = wpn.AccountDate.Value;
              _lastWorkpassStart = periodEnd;
            }
          }
          else
            periodEnd = wpn.RangeEnd.Value;
        }
      }

      bool firstStep = true;

      while (periodEnd < fullPeriodEnd)
      {
        if (!firstStep)
        {
          // Select next workpass without schema in this time
          var wp = QueryContext.Entities.Workpass.Load(
                  o => o.ResourceMembershipId == _resourceMembershipId &
                    (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
                    (o.RangeEnd.IsNotNull()) &
                    (o.RangeEnd > periodEnd) &
                    (o.AccountDate.IsNotNull()) &
                    (o.AccountDate < periodEnd),
                   s => s.RangeEnd.Descending())
                  .FirstOrNull();

          // A workpass that straddles periodEnd moves the end to the latest such RangeEnd;
          // otherwise a registration, then a manual transaction, is tried before the loop stops.
          if (wp != null)
            periodEnd = wp.RangeEnd.Value;
          else
          {
            DateTime tempDate = GetRegistrationTime(periodEnd, nInterval, true);
            if (tempDate != periodEnd)
              periodEnd = tempDate;
            else
            {
              tempDate = GetManualTransactionTime(periodEnd, true);
              if (tempDate != periodEnd)
                periodEnd = tempDate;
              else if (!firstStep)
                break;
            }
          }
        }

        firstStep = false;

        // Search workpass with same day -- because workpass start moment is exculuding
        var npz = QueryContext.Entities.Workpass.Load(
          o => o.ResourceMembershipId == _resourceMembershipId &
            (o.Type == WorkpassType.WorkTime | o.Type == WorkpassType.AdjustedWorkTime) &
            (o.RangeEnd.IsNotNull()) &
            o.RangeEnd.IsNotNull() &
            (o.AccountDate < periodEnd.Date.AddDays(1)) &
            (o.AccountDate >= periodEnd.Date),
          s => s.AccountDate.Descending()).FirstOrNull();

        if (npz != null)
        {
          // The latest workpass accounted on periodEnd's calendar day is recorded as the last
          // workpass start, even when it does not extend the end.
          _lastWorkpassStart = npz.AccountDate.Value;

          if (periodEnd < npz.RangeEnd.Value)
          {
            periodEnd = npz.RangeEnd.Value;

            // A zero-length workpass gets one extra second, so the end lies strictly after its
            // exclusive start moment.
            if (npz.RangeEnd.Value == npz.AccountDate.Value)
              periodEnd = periodEnd.AddSeconds(1);
          }
        }
      } // while

      return periodEnd;
    }
  }
}
