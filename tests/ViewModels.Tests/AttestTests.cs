/*
 * Builds workday intervals, keyed by resource, with approval and optional attest administration.
 * It then checks AdministrationViewModel's status summary: one entry per administration level
 * present, the combined fulfillment, the order of the per-interval entries and the request built
 * to toggle one interval's attest. All intervals share one base time and one unit, whose id is
 * "3".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace ViewModels.Tests
{
    public class AttestTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2, 8, 0, 0);
        static readonly OrganizationalUnit Unit = new OrganizationalUnit { Id = new[] { new Identifier { Value = "3" } }, Name = "Lager", Path = new[] { "Lager" } };

        /// <summary>
        /// The day argument offsets the base time. A null attested leaves Attest null, so that
        /// interval has no attest level at all. Attests are marked changeable, but approvals never
        /// set CanChangeFulfillment.
        /// </summary>
        static KeyValuePair<int, WorkdayInterval> Interval(int resource, int day, bool approved, bool? attested)
        {
            var admin = new WorkdayIntervalAdministration
            {
                Approval = new WorkdayIntervalApproval { IsFulfilled = approved, IsFulfilledSpecified = true },
                Attest = attested == null ? null : new[] { new WorkdayIntervalAttest { OrganizationalUnit = Unit, IsFulfilled = attested.Value, IsFulfilledSpecified = true, CanChangeFulfillment = true, CanChangeFulfillmentSpecified = true } }
            };
            return new KeyValuePair<int, WorkdayInterval>(resource, new WorkdayInterval { Time = Day.AddDays(day), TimeSpecified = true, Administration = admin });
        }

        [Fact]
        public void AttestStatePerIntervalAndItsToggleRequest()
        {
            // All three intervals are approved, so Approval is Fulfilled. Of the two intervals
            // that carry an attest, one is attested, so Attest is Partial. Resource 9 has no
            // attest and does not count toward it.
            var intervals = new[] { Interval(7, 0, true, true), Interval(7, 1, true, false), Interval(9, 0, true, null) };
            var parent = new ViewModel();
            var levels = AdministrationLevels.FromWorkdayAdministration(parent, intervals.Select(i => i.Value.Administration));

            var status = new AdministrationViewModel(parent, intervals, levels, false, true).Status.ToList();

            Assert.Equal(new[] { AdministrationType.Approval, AdministrationType.Attest }, status.Select(s => s.Type).ToArray());
            Assert.Equal(Fulfillment.Fulfilled, status[0].Fulfillment);
            Assert.Equal(Fulfillment.Partial, status[1].Fulfillment);
            // Fulfilled first: the attested day, then the open one.
            var attests = status[1].Fullfillments.ToList();
            Assert.Equal(new[] { true, false }, attests.Select(a => a.IsFulfilled).ToArray());

            // Toggling the open attest (attests[1]) builds a request for resource 7 with that
            // single interval, its attest set to fulfilled and still tied to unit "3".
            var request = AdministrationViewModel.GetResourceWorkdayIntervalsFromFulfillment(attests[1]).Single();
            Assert.Equal("7", request.Id.Single().Value);
            var attest = request.Workdays.Single().WorkdayIntervals.Single().Administration.Attest.Single();
            Assert.True(attest.IsFulfilled);
            Assert.Equal("3", attest.OrganizationalUnit.Id.Single().Value);
        }

        [Fact]
        public void FulfillmentCountsOnlyIntervalsCarryingTheLevel()
        {
            var parent = new ViewModel();
            // A summary with no entries reports None rather than Unfulfilled.
            var none = new AdministrationFulfillmentWorkdayIntervalSummaryViewModel(parent, new AdministrationFulfillmentViewModel[0], false, true);
            Assert.Equal(Fulfillment.None, none.Fulfillment);

            // These intervals are unapproved and carry no attest, so only the approval level
            // exists and it is Unfulfilled.
            var intervals = new[] { Interval(7, 0, false, null), Interval(7, 1, false, null) };
            var levels = AdministrationLevels.FromWorkdayAdministration(parent, intervals.Select(i => i.Value.Administration));
            Assert.Empty(levels.Attest);
            var status = new AdministrationViewModel(parent, intervals, levels, false, true).Status.Single();
            Assert.Equal(Fulfillment.Unfulfilled, status.Fulfillment);
            // Approvals the server does not let this user change are left out of the list.
            Assert.Empty(status.Fullfillments);
        }
    }
}
