/*
 * Defines the queries that sick-absence rules call: planned schedule periods before or after a
 * moment, resulting intervals over a range (optionally reversed or without registrations), and the
 * waiting time for a day.
 */
using System; 
using System.Linq;
using System.Collections.Generic;
using LanvoTo;
using LanvoTo.Rule.Helpers;
using LanvoTo.Contracts;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using PRITANEX.Collections;
using PRITANEX.Logger;
using LanvoTo.WebTime;

namespace LanvoTo.Rule.Absence.Sick
{
    public interface IAbsenceQueries
    {
        WebTime.Bocif.ViewPeriod PrevPlannedScheduleInterval(DateTime from);
        WebTime.Bocif.ViewPeriod NextPlannedScheduleInterval(DateTime from);
        List<ResultingInterval> GetPeriodResultingIntervals(DateTime from, DateTime to, Boolean reversed, Boolean excludeWithRegistrations);
        TimeSpan GetWaitingTime(DateTime day);
    }
}
