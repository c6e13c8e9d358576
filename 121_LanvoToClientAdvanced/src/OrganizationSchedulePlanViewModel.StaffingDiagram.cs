/*
 * Rebuilds the staffing diagram from currentResources. It collects every positive-length
 * planned-attendance interval of resources that have an employee and cuts the timeline at each
 * distinct start and end. For each span between cuts, it counts the distinct employees whose
 * interval covers the whole span. The result replaces allIntervals before AdjustIntervalHeight and
 * OnRefreshDays run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The rest of OrganizationSchedulePlanViewModel: the staffing diagram. Each planned
    /// attendance interval of the unit's primary staff counts one person from its start to its
    /// end; every span between two such moments where someone is planned becomes an interval
    /// with the number and the employees planned.
    /// </summary>
    public partial class OrganizationSchedulePlanViewModel
    {
        public void Reload()
        {
            // Skipped while the parent organization shows another view. A parent of any other type
            // always reloads.
            var organization = ParentModel as OrganizationViewModel;
            if (organization != null && !organization.IsSchedulePlanViewSelected)
                return;

            // Intervals whose End is not after Start are dropped, so zero-length entries add no
            // moments.
            var units = (from resource in currentResources.EmptyIfNull()
                         where resource.Employment != null && resource.Employment.Employee != null
                         from interval in resource.Workdays.EmptyIfNull().SelectMany(wd => wd.Schedule.EmptyIfNull())
                         where interval.StandardType == ScheduleStandardIntervalType.PlannedAttendence && interval.End > interval.Start
                         select new DiagramResourceUnit { Interval = interval, EmployeeId = resource.Employment.Employee.Id.ToInternalInt().Value }).ToList();

            // One Employee object per id, the first one found, used for the Employees lists.
            var employeesById = currentResources.EmptyIfNull()
                .Where(r => r.Employment != null && r.Employment.Employee != null)
                .GroupBy(r => r.Employment.Employee.Id.ToInternalInt().Value)
                .ToDictionary(g => g.Key, g => g.First().Employment.Employee);

            var moments = units.SelectMany(u => new[] { u.Interval.Start, u.Interval.End }).Distinct().OrderBy(t => t).ToList();
            var intervals = new List<OrganizationSchedulePlanInterval>();
            for (var i = 1; i < moments.Count; i++)
            {
                var start = moments[i - 1];
                var end = moments[i];
                // Example: A planned 8–12 and B planned 10–14 give moments 8, 10, 12 and 14, and
                // spans 8–10 with 1, 10–12 with 2 and 12–14 with 1. An employee with two
                // overlapping intervals counts once because the ids are made distinct.
                var planned = units.Where(u => u.Interval.Start <= start && u.Interval.End >= end).Select(u => u.EmployeeId).Distinct().ToList();
                // Spans with nobody planned, such as a gap between shifts, are left out, so the
                // intervals need not be contiguous.
                if (planned.Count == 0)
                    continue;
                intervals.Add(new OrganizationSchedulePlanInterval(this)
                {
                    Start = start,
                    End = end,
                    Length = end - start,
                    Population = planned.Count,
                    IntervalHeight = planned.Count,
                    Employees = planned.Where(employeesById.ContainsKey).Select(id => employeesById[id]).ToList()
                });
            }

            allIntervals = intervals;
            AdjustIntervalHeight();
            OnRefreshDays();
        }
    }
}
