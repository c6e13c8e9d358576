/*
 * Works out and stores the period that a workpass calculation covers for one employment.
 * GetFullCalculationPeriod widens a requested period with the stored PlannedIntervalPeriod row and
 * the earliest employment start. SaveExtendedPeriod writes the result back to that same row,
 * clearing its last-registration fields and state and copying attendance status through
 * SetAttendanceStatus. SnapToWorkpassEndOfDay and MoveToIntersectingEnd move a boundary so that it
 * does not cut through an existing workpass. Every query is keyed on the instance's employee,
 * employment or resource-membership id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRITANEX.Collections;
using PRITANEX.Shared.Converters;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using PRITANEX.Logger;

using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Payroll;
using LanvoTo.Rule.Helpers;
using LanvoTo.Rule.OnCall;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.WorkTimeReduction;
using LanvoTo.Component.Reports;

using WorkpassStatus = LanvoTo.Entities.WorkpassStatus;
using RegistrationDirection = LanvoTo.Entities.RegistrationDirection;

namespace LanvoTo.WebTime.Bocif
{
  public partial class WorkpassCalculator
  {
    private static Log log = LogHandler.CreateLogger("calc");
    private static CachedDatabaseNamedDateSetProvider dateSetProvider = new CachedDatabaseNamedDateSetProvider();
    /// <summary>
    /// These lock objects sit in static dictionaries keyed by int, so every WorkpassCalculator
    /// instance in the process shares the same entries.
    /// </summary>
    private static Dictionary<int, object> contractLock = new Dictionary<int, object>();
    private static Dictionary<int, object> employeeLock = new Dictionary<int, object>();
    /// <summary>
    /// The queue lock and its flag are static, so all instances share one flag.
    /// </summary>
    private static object queueCalcLock = new object();
    private static bool queueCalcAdded = false;

    /// <summary>
    /// Pushes periodEnd forward to cover trailing activity of the latest closed attendance workpass
    /// whose account date is before periodEnd. If there is no such workpass, periodEnd is returned
    /// unchanged.
    /// </summary>
    private DateTime SnapToWorkpassEndOfDay(DateTime periodEnd, TimeSpan span)
    {
      var lastWorkpass = QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == this._resourceMembershipId
                                                              && o.Type == WorkpassType.Attendance
                                                              && o.RangeEnd != null
                                                              && o.AccountDate < periodEnd, s => s.RangeEnd.Descending()).FirstOrNull();
      if (lastWorkpass == null)
        return periodEnd;

      // Latest registration in [periodEnd, periodEnd + span) that belongs to that workpass, has no
      // workpass, or has a workpass whose account date equals its range end. Winter-time and
      // summer-time clock marks are excluded.
      var regEnd = QueryContext.Entities.Registration.LoadDirect(v => v.Time,
                                                           o => o.Time >= periodEnd &&
                                                                o.EmpId == this._employeeId &&
                                                                (o.WorkPassId == lastWorkpass.Id || o.WorkPassId == null || o.WorkPassOrNull.AccountDate == o.WorkPassOrNull.RangeEnd) &&
                                                                o.Time < periodEnd + span &&
                                                                (o.Direction != RegistrationDirection.ClockMarkWinterTimeSwitch && o.Direction != RegistrationDirection.ClockMarkSummerTimeSwitch), s => s.Time.Descending(), 1, null, d => (DateTime?)d[0]).FirstOrNull();

      // Unlike the registration query, this one has no upper bound through span.
      var transEnd = QueryContext.Entities.AccountTransaction.LoadDirect(v => v.TransactionTime,
                                                                   o => o.TransactionTime >= periodEnd &&
                                                                        o.WorkPassId == lastWorkpass.Id, s => s.TransactionTime.Descending(), 1, null, d => (DateTime?)d[0]).FirstOrNull();

      // The transaction is applied first. For example, periodEnd 00:00 with the last transaction
      // at 00:30 gives 00:30:02.
      if (transEnd != null)
        periodEnd = transEnd.Value.AddSeconds(2);

      // A registration only moves the end if it is not earlier than the value after the
      // transaction step. A registration at 01:00 gives 01:00:01, but one at 00:30:01 leaves
      // 00:30:02.
      if (regEnd != null && regEnd.Value >= periodEnd)
        periodEnd = regEnd.Value.AddSeconds(1);

      return periodEnd;
    }

    /// <summary>
    /// Finds the non-deleted attendance or absence workpass that straddles date, meaning its
    /// account date is before date and its range end is after it. If there are several, the one
    /// ending latest wins, and the result is one second past its end. For example, 00:00 inside a
    /// workpass running 22:00 to 06:00 gives 06:00:01.
    /// </summary>
    private DateTime MoveToIntersectingEnd(DateTime date)
    {
      var intersecting = QueryContext.Entities.Workpass.Load(t => t.ResourceMembershipId == this._resourceMembershipId &&
        (t.Type == WorkpassType.Absence || t.Type == WorkpassType.Attendance) && t.RangeEnd > date && t.AccountDate != null && t.AccountDate < date && t.Status != WorkpassStatus.Deleted, s => s.RangeEnd.Descending()).FirstOrNull();

      if (intersecting != null)
        return intersecting.RangeEnd.Value.AddSeconds(1);
      else
        return date;
    }

    private ViewPeriod GetFullCalculationPeriod(ViewPeriod period, out DateTime? expiredAt, out bool isNew)
    {
      // At most one stored period row exists per employment. isNew reports that none exists yet.
      var serializedPeriod = QueryContext.Entities.PlannedIntervalPeriod.LoadSingleOrNull(o => o.Oid_EmploymentId == _employmentId);
      isNew = serializedPeriod == null;

      expiredAt = null;
      if (serializedPeriod != null)
        expiredAt = serializedPeriod.ExpiresAt;

      // Earliest From across the Employment rows for this employment, or null when there are none.
      var employmentPeriodStart = QueryContext.Entities.LoadSingleOrDefault<DateTime?>(LanvoTo.Entities.Employment.Op.From.Min(), LanvoTo.Entities.Employment.Op.Oid_EmploymentId == _employmentId, d => (DateTime?)new NullableDateTimeConverter().ConvertFromEntity(d[0]));

      if (serializedPeriod == null && period == null)
        return null;

      // With no stored row, the employment start is used only when the requested period has an
      // end. Otherwise the period passes through unchanged.
      if (serializedPeriod == null)
      {
        if (employmentPeriodStart != null)
          if (period.NullableEnd != null)
            return period.Union(employmentPeriodStart.Value, period.NullableEnd.Value);
        return period;
      }

      if (period == null)
        return new ViewPeriod(serializedPeriod.From, serializedPeriod.To);

      // Fills the caller's period object in place, so the caller sees the stored start and end
      // wherever its own were missing.
      if (!period.NullableStart.HasValue)
        period.NullableStart = serializedPeriod.From;
      if (!period.NullableEnd.HasValue)
        period.NullableEnd = serializedPeriod.To;

      return period.Union(serializedPeriod.From, serializedPeriod.To);
    }

    private void SaveExtendedPeriod(ViewPeriod period, DateTime? expiresAt, LanvoTo.Contracts.AttendanceStatus attendanceStatus)
    {
      // The row is loaded for update, and it is created when missing, so a later
      // GetFullCalculationPeriod finds it.
      var serializedPeriod = QueryContext.Entities.PlannedIntervalPeriod.LoadSingleOrNullForUpdate(o => o.Oid_EmploymentId == _employmentId);

      if (serializedPeriod == null)
      {
        serializedPeriod = QueryContext.Entities.PlannedIntervalPeriod.New();
        serializedPeriod.Oid_EmploymentId = _employmentId;
      }

      serializedPeriod.From = period.Start;
      serializedPeriod.To = period.End;
      // DateTime.MaxValue is stored as null, the same as no expiry.
      serializedPeriod.ExpiresAt = (expiresAt == null || expiresAt == DateTime.MaxValue) ? null : expiresAt;

      // Overwriting the period clears the last registration and any saved state.
      serializedPeriod.LastRegistrationDirection = 0;
      serializedPeriod.LastRegistrationTime = null;

      serializedPeriod.State = null;

      SetAttendanceStatus(serializedPeriod, attendanceStatus);

      serializedPeriod.Save();
    }

    /// <summary>
    /// A null status resets all five attendance columns to 0 or null. Otherwise the availability
    /// enums are stored as ints together with their interval ids and the expected change time.
    /// </summary>
    private void SetAttendanceStatus(PlannedIntervalPeriod serializedPeriod, LanvoTo.Contracts.AttendanceStatus status)
    {
      if (status == null)
      {
        serializedPeriod.CurrentAttendanceStatus = 0;
        serializedPeriod.CurrentAttendanceIntervalId = null;
        serializedPeriod.ExpectedAttendanceChange = null;
        serializedPeriod.ExpectedAttendanceStatus = 0;
        serializedPeriod.ExpectedAttendanceIntervalId = null;

        return;
      }

      serializedPeriod.CurrentAttendanceStatus = (int)status.Availability;
      serializedPeriod.CurrentAttendanceIntervalId = status.IntervalSubtypeId;
      serializedPeriod.ExpectedAttendanceChange = status.ExpectedChange;
      serializedPeriod.ExpectedAttendanceStatus = (int)status.ExpectedAvailability;
      serializedPeriod.ExpectedAttendanceIntervalId = status.ExpectedIntervalSubTypeId;
    }
  }
}
