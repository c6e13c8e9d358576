/*
 * Builds resource memberships in memory, raises them as an OrganizationalunitResourcesChanged
 * broadcast, and reads back the plan's staffing spans for one day. Member and Planned build
 * single-workday memberships whose intervals are given as hours on the fixed Day. Each test checks
 * how the spans are split, who is counted and what population each span gets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The schedule plan's staffing diagram, fed by the employee list's broadcast of the
    /// unit's memberships.
    /// </summary>
    public class SchedulePlanTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        /// <summary>
        /// The identifier and the employee number are both taken from employeeId, so the employees
        /// in a span can be checked by number.
        /// </summary>
        static ResourceMembership Member(int employeeId, bool primary, params ScheduleInterval[] schedule)
        {
            return new ResourceMembership
            {
                IsPrimary = primary,
                Employment = new Employment { Employee = new Employee { Id = new[] { new Identifier { Value = employeeId.ToString() } }, EmployeeNumber = employeeId.ToString() } },
                Workdays = new[] { new Workday { Schedule = schedule } }
            };
        }

        /// <summary>
        /// Hours are offsets from Day. The type defaults to planned attendance; a test passes Break
        /// to add a break inside a planned interval.
        /// </summary>
        static ScheduleInterval Planned(int fromHour, int toHour, ScheduleStandardIntervalType type = ScheduleStandardIntervalType.PlannedAttendence)
        {
            return new ScheduleInterval { Start = Day.AddHours(fromHour), End = Day.AddHours(toHour), StandardType = type };
        }

        [Fact]
        public void StaffingDiagram_CountsThePrimaryStaffPlannedInEachSpan()
        {
            var plan = new OrganizationSchedulePlanViewModel(null);
            // Employee 1 is planned 8–16 with a break 10–12, employee 2 is planned 12–20, and
            // employee 3 is a non-primary member planned 9–10.
            ViewState.RaiseOnChanged(this, new OrganizationalunitResourcesChanged
            {
                Resources = new List<ResourceMembership>
                {
                    Member(1, true, Planned(8, 16), Planned(10, 12, ScheduleStandardIntervalType.Break)),
                    Member(2, true, Planned(12, 20)),
                    Member(3, false, Planned(9, 10))
                }
            });
            var spans = plan.GetIntervalsForDate(Day, Day.AddDays(1)).ToList();
            // The expected spans are 8–12, 12–16 and 16–20. Neither the break nor the non-primary
            // member's 9–10 adds a boundary, so only primary planned attendance splits the day.
            Assert.Equal(new[] { 8, 12, 16 }, spans.Select(s => s.Start.Hour));
            Assert.Equal(new[] { 12, 16, 20 }, spans.Select(s => s.End.Hour));
            // The middle span has both primary employees and the outer spans have one each, so the
            // day's highest population is 2.
            Assert.Equal(new[] { 1, 2, 1 }, spans.Select(s => s.Population));
            Assert.Equal(new[] { "1", "2" }, spans[1].Employees.Select(e => e.EmployeeNumber));
            Assert.Equal(2, plan.HighestViewPeriodPopulation);
        }

        [Fact]
        public void StaffingDiagram_LeavesGapsWithoutStaffOut()
        {
            // Nobody is planned between 8 and 18.
            var plan = new OrganizationSchedulePlanViewModel(null);
            ViewState.RaiseOnChanged(this, new OrganizationalunitResourcesChanged
            {
                Resources = new List<ResourceMembership> { Member(1, true, Planned(6, 8)), Member(2, true, Planned(18, 22)) }
            });
            var spans = plan.GetIntervalsForDate(Day, Day.AddDays(1)).ToList();
            // Only two spans are expected, so the empty 8–18 gap gets no span with population
            // zero.
            Assert.Equal(new[] { 6, 18 }, spans.Select(s => s.Start.Hour));
            Assert.All(spans, s => Assert.Equal(1, s.Population));
        }
    }
}
