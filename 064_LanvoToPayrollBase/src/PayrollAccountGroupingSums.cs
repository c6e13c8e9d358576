using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using AccountTransaction = LanvoTo.WebTime.Bocif.AccountTransaction;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// The running group of one pay type's transactions over one or more days: the summed
    /// amount, the days and times it spans, the scheduled work time of those days and the
    /// share of the schedule it covers. The payroll writers format one record from it.
    /// </summary>
    public class PayrollAccountGroupingSums
    {
        public PayrollAccountGroupingState state = PayrollAccountGroupingState.empty;

        public PayrollAccountCode AccountCode;
        public StandardAccountType AccountStandardType;
        public PayrollAccountValue AccountValue;
        /// <summary>Scheduled work time of the days in the group.</summary>
        public TimeSpan SchemaWorkTime;
        public DateTime AccountStartDate;
        public DateTime AccountLastDate;
        public TimeSpan AccountStartTime;
        public TimeSpan AccountLastTime;
        /// <summary>Number of days that added to the group.</summary>
        public int AccountDays;
        /// <summary>Last day whose schedule time was added.</summary>
        public DateTime SchemaLastDate;
        /// <summary>Start of the first and end of the last scheduled work interval in the group.</summary>
        public DateTime scheduleStart;
        public DateTime scheduleEnd;
        public DateTime AbsenceStart;
        public DateTime AbsenceEnd;
        /// <summary>Share of the schedule the group's days hold (0..1); valid when every day had a schedule and the same share.</summary>
        public double? percent;
        public bool percentValid;
        /// <summary>Share of the schedule on the last day added.</summary>
        public double lastDayPercent;

        private TimeSpan dayValue;

        public PayrollAccountGroupingSums()
        {
            Clear();
        }

        public PayrollAccountGroupingSums(PayrollAccountGroupingSums ag)
        {
            state = ag.state;
            AccountCode = ag.AccountCode;
            AccountStandardType = ag.AccountStandardType;
            AccountValue = ag.AccountValue;
            SchemaWorkTime = ag.SchemaWorkTime;
            AccountStartDate = ag.AccountStartDate;
            AccountLastDate = ag.AccountLastDate;
            AccountStartTime = ag.AccountStartTime;
            AccountLastTime = ag.AccountLastTime;
            AccountDays = ag.AccountDays;
            SchemaLastDate = ag.SchemaLastDate;
            scheduleStart = ag.scheduleStart;
            scheduleEnd = ag.scheduleEnd;
            AbsenceStart = ag.AbsenceStart;
            AbsenceEnd = ag.AbsenceEnd;
            percent = ag.percent;
            percentValid = ag.percentValid;
            lastDayPercent = ag.lastDayPercent;
            dayValue = ag.dayValue;
        }

        public void Clear()
        {
            state = PayrollAccountGroupingState.empty;
            AccountCode = null;
            AccountStandardType = StandardAccountType.Unknown;
            AccountValue = new PayrollAccountValue();
            SchemaWorkTime = TimeSpan.Zero;
            AccountStartDate = DateTime.MinValue;
            AccountLastDate = DateTime.MinValue;
            AccountStartTime = TimeSpan.Zero;
            AccountLastTime = TimeSpan.Zero;
            AccountDays = 0;
            SchemaLastDate = DateTime.MinValue;
            scheduleStart = DateTime.MinValue;
            scheduleEnd = DateTime.MinValue;
            AbsenceStart = DateTime.MinValue;
            AbsenceEnd = DateTime.MinValue;
            percent = null;
            percentValid = false;
            lastDayPercent = 0;
            dayValue = TimeSpan.Zero;
        }

        /// <summary>
        /// Scheduled work time of the day: the summed length (or span) of its planned attendance
        /// intervals (the day's schedule as 038 hands it over with the workday). nowork is set to the number
        /// of the day's planned intervals that are not attendance.
        /// </summary>
        public static TimeSpan GetSchemaWorkTime(Workday wd, ref int nowork)
        {
            TimeSpan sum = TimeSpan.Zero;
            nowork = 0;
            foreach (ScheduleInterval si in ScheduleIntervals(wd))
            {
                if (si.StandardType == ScheduleStandardIntervalType.Attendence)
                    sum += si.LengthTS ?? si.End - si.Start;
                else
                    nowork++;
            }
            return sum;
        }

        private static IEnumerable<ScheduleInterval> ScheduleIntervals(Workday wd)
        {
            if (wd == null || wd.Schedule == null)
                yield break;
            foreach (ScheduleInterval si in wd.Schedule)
                yield return si;
        }

        /// <summary>
        /// True when the group has a share of the schedule and minutes of scheduleMinutes give
        /// the same share (to a hundredth of a percent).
        /// </summary>
        public bool SamePercent(double minutes, double scheduleMinutes)
        {
            if (!percentValid || !percent.HasValue || scheduleMinutes == 0)
                return false;
            return Math.Abs(minutes / scheduleMinutes - percent.Value) < 0.0001;
        }

        /// <summary>
        /// Adds one transaction of the workday to the group. The first transaction opens the
        /// group; a new date adds the day's schedule time and counts the day.
        /// </summary>
        public void Add(Workday wd, PayrollAccountCode payrollAccountCode, AccountTransaction transaction, Dictionary<KeyIntervalReason, int> accountToIntervalMap)
        {
            TimeSpan amount = TimeSpan.Zero;
            int units = 0;
            if (transaction is UnitAccountTransaction)
                units = ((UnitAccountTransaction)transaction).Amount;
            else
                amount = transaction.AmountTS();
            TimeSpan from = transaction.TransactionTime.TimeOfDay;
            TimeSpan to = transaction.AccountLastTime();

            if (state == PayrollAccountGroupingState.empty)
            {
                AccountCode = payrollAccountCode;
                AccountStandardType = transaction.StandardType();
                AccountStartDate = wd.Date;
                AccountStartTime = from;
                AbsenceStart = wd.Date.Date + from;
                state = PayrollAccountGroupingState.adding;
            }

            bool newDay = AccountDays == 0 || wd.Date.Date != AccountLastDate.Date;
            if (newDay)
            {
                int nowork = 0;
                TimeSpan schema = GetSchemaWorkTime(wd, ref nowork);
                SchemaWorkTime += schema;
                SchemaLastDate = wd.Date;
                AccountDays++;
                dayValue = TimeSpan.Zero;
                foreach (ScheduleInterval si in ScheduleIntervals(wd))
                {
                    if (si.StandardType != ScheduleStandardIntervalType.Attendence)
                        continue;
                    if (scheduleStart == DateTime.MinValue || si.Start < scheduleStart)
                        scheduleStart = si.Start;
                    if (si.End > scheduleEnd)
                        scheduleEnd = si.End;
                }
            }
            dayValue += amount;
            AccountValue = AccountValue.Add(amount, units != 0 ? units : (newDay && amount != TimeSpan.Zero ? 1 : 0));
            AccountLastDate = wd.Date;
            AccountLastTime = to;
            AbsenceEnd = wd.Date.Date + to;

            // The share of the day's schedule; the group keeps one share while every day has
            // the same one.
            int nw = 0;
            TimeSpan daySchema = GetSchemaWorkTime(wd, ref nw);
            if (daySchema != TimeSpan.Zero)
            {
                lastDayPercent = dayValue.Duration().TotalMinutes / daySchema.TotalMinutes;
                if (AccountDays == 1)
                {
                    percent = lastDayPercent;
                    percentValid = true;
                }
                else if (!percent.HasValue || Math.Abs(percent.Value - lastDayPercent) >= 0.0001)
                {
                    percentValid = false;
                }
            }
            else
            {
                lastDayPercent = 0;
                percentValid = false;
            }
        }
    }

    /// <summary>
    /// Orders groups by start date and start time.
    /// </summary>
    public class PayrollAccountGroupingSumsComparer : IComparer<PayrollAccountGroupingSums>
    {
        public static readonly PayrollAccountGroupingSumsComparer Instance = new PayrollAccountGroupingSumsComparer();

        public int Compare(PayrollAccountGroupingSums x, PayrollAccountGroupingSums y)
        {
            int c = x.AccountStartDate.Date.CompareTo(y.AccountStartDate.Date);
            return c != 0 ? c : x.AccountStartTime.CompareTo(y.AccountStartTime);
        }
    }
}
