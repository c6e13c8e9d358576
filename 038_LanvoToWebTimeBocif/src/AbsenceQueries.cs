/*
 * Answers absence-rule queries for the single employment id given to the constructor, reading
 * entities through QueryContext.Entities. Two methods find the nearest planned interval of the
 * free-day standard subtype before or after a moment. One returns the resulting intervals of an
 * absence workpass within a period. One derives a waiting time from the employment's weekly
 * working hours. When nothing matches, the lookups return null, and the waiting time is zero.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

using LanvoTo.Entities;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
    public class AbsenceQueries : IAbsenceQueries
    {
        private int _employmentId;

        public AbsenceQueries(int emloymentId)
        {
            _employmentId = emloymentId;
        }

        public ViewPeriod PrevPlannedScheduleInterval(DateTime from)
        {
            var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);
            // Sorting by From descending and taking one row yields the latest free-day interval
            // that starts strictly before from.
            var mostRecentPeriod = QueryContext.Entities.PlannedIntervals.Load(
                o => o.Oid_EmploymentId == _employmentId
                    & o.From < from
                    & o.DefaultIntervalSubTypeId == standardTypes.GetId(ScheduleStandardIntervalType.FreeDay),
                new Sort<PlannedIntervals.Operands>(o => o.From.Descending()), 1, null).FirstOrNull();

            if (mostRecentPeriod == null) return null;

            return new ViewPeriod(mostRecentPeriod.From, mostRecentPeriod.To);
        }

        public ViewPeriod NextPlannedScheduleInterval(DateTime from)
        {
            var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);
            // This mirrors the previous lookup: ascending order with a limit of one gives the
            // earliest free-day interval starting strictly after from.
            var mostRecentPeriod = QueryContext.Entities.PlannedIntervals.Load(
                o => o.Oid_EmploymentId == _employmentId
                    & o.From > from
                    & o.DefaultIntervalSubTypeId == standardTypes.GetId(ScheduleStandardIntervalType.FreeDay),
                new Sort<PlannedIntervals.Operands>(o => o.From.Ascending()), 1).FirstOrNull();

            if (mostRecentPeriod == null) return null;

            return new ViewPeriod(mostRecentPeriod.From, mostRecentPeriod.To);
        }

        public List<ResultingInterval> GetPeriodResultingIntervals(DateTime from, DateTime to, bool reversed, bool excludeWithRegistrations)
        {
            var period = new ViewPeriod(from, to);

            PRITANEX.Shared.Orm.Predicate<Workpass.Operands> pred = null;
            // When reversed, workpasses are matched by RangeEnd rather than AccountDate, in both
            // cases with the period end inclusive.
            if (reversed)
            {
                pred = o => o.RangeEnd.InDateTimeRangeEndInclusive(period) & o.ResourceMembership.Oid_EmploymentId == _employmentId & o.Type == WorkpassType.Absence;
            }
            else
            {
                pred = o => o.AccountDate.InDateTimeRangeEndInclusive(period) & o.ResourceMembership.Oid_EmploymentId == _employmentId & o.Type == WorkpassType.Absence;
            }

            var workpassList = QueryContext.Entities.Workpass.Load(pred).ToList();
            if (workpassList.Count > 0)
            {
                if (excludeWithRegistrations)
                {
                    // Only the first loaded workpass is checked, and any non-deleted registration
                    // on it makes the whole result null.
                    var workpass = workpassList[0];
                    if (workpass.RegistrationByWorkPass.Where(o => !o.Deleted).FirstOrNull() != null)
                        return null;
                }

                var returnList = new List<ResultingInterval>();
                // Each resulting interval of that first workpass is copied as start, end and
                // subtype id.
                var rList = workpassList[0].ResultingIntervalsByWorkPass.ToList();
                foreach (var r in rList)
                {
                    var ri = new ResultingInterval();
                    ri.Start = r.From;
                    ri.End = r.To;
                    ri.IntervalSubTypeId = r.IntervalSubTypeId;
                    returnList.Add(ri);
                }
                return returnList;
            }
            // When no absence workpass matches, the result is null rather than an empty list.
            return null;
        }

        public TimeSpan GetWaitingTime(DateTime day)
        {
            // The employment qualifies if it is valid during any part of the span from day to 23
            // hours later.
            var empl = QueryContext.Entities.Employment.Load(o => o.Oid_EmploymentId == _employmentId
                & o.PartiallyValidDuring(new ViewPeriod(day, day.AddHours(23)))).FirstOrNull();

            if (empl == null)
                return TimeSpan.Zero;

            // The weekly hours are divided by five and read as seconds: for example, 144000 gives
            // 28800 seconds, which is eight hours.
            return TimeSpan.FromSeconds(empl.WeeklyWorkingHours / 5);
        }
    }
}
