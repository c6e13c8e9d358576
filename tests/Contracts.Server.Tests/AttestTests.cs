using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using PRITANEX.Shared.Orm;
using Xunit;
using Employee = LanvoTo.WebTime.Bocif.Employee;
using OrganizationalUnit = LanvoTo.WebTime.Bocif.OrganizationalUnit;
using Registration = LanvoTo.WebTime.Bocif.Registration;
using ResourceMembership = LanvoTo.WebTime.Bocif.ResourceMembership;
using ViewPeriod = LanvoTo.WebTime.Bocif.ViewPeriod;

namespace Contracts.Server.Tests
{
    public class AttestTests : IClassFixture<ContractServer>
    {
        readonly LanvoToDataContext c;
        readonly ShippedServer m_server;
        public AttestTests(ContractServer fixture) { m_server = fixture.Server; c = new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString()); }

        static Identifier[] Id(int id) { return new[] { new Identifier { Value = id.ToString() } }; }

        // A day stamped in only breaks the Identity contract (a stamp missing); the alerts list it as a violation and as
        // missing attest; over 038's administration service it is approved and attested by its unit; a stamp stored on it then
        // is refused as locked, and the attested day is no longer listed as missing attest.
        [Fact]
        public void ViolatingDayIsApprovedAttestedAndThenLocked()
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            var day = new DateTime(2024, 3, 20);
            w.Hire(day.AddHours(8)).Calculate(day);
            TsMasterConfig.ServiceUser.Create(c, "System", "tssystem", "tssystem");
            Workpass pass = c.Workpass.Load(o => o.AccountDate >= day & o.AccountDate < day.AddDays(1)).Single();
            Assert.Equal(WorkpassStatus.Violations, pass.Status);
            int unit = c.ResourceMembership.LoadSingleOrNull(o => o.Oid_ResourceMembershipId == pass.ResourceMembershipId).Oid_OUId;
            var period = new ViewPeriod(day, day.AddDays(1));
            var alerts = new AlertClient(new HttpClient(new Uri(m_server.Rest), "tssystem", "tssystem"));
            Func<string[]> listed = () => alerts.GetAll(period, null, new Dictionary<string, string> { { "include", "attest" } }).Select(a => a.WorkdayInterval.ViolationDescription).OrderBy(t => t).ToArray();
            Assert.Equal(new[] { "Minst en stämpling saknas.", "Saknar attest" }, listed());

            var administration = m_server.Get<IWorkdayIntervalAdministrationService>(WorkdayIntervalAdministrationService.ServiceUri);
            var resource = new ResourceMembership { Id = Id(pass.ResourceMembershipId) };
            var attest = new[] { new WorkdayIntervalAttest { OrganizationalUnit = new OrganizationalUnit { Id = Id(unit) }, IsFulfilled = true, IsFulfilledSpecified = true } };
            // Attest asks for the approval first.
            Assert.Throws<ArgumentException>(() => administration.UpdateWorkdayIntervalAdministration(OrganizationIdentifier.Default,
                new WorkdayIntervalAdministration { Resource = resource, WorkdayIntervalTime = pass.AccountDate.Value, WorkdayIntervalTimeSpecified = true, Attest = attest }, period));
            administration.UpdateWorkdayIntervalAdministration(OrganizationIdentifier.Default, new WorkdayIntervalAdministration { Resource = resource, WorkdayIntervalTime = pass.AccountDate.Value,
                WorkdayIntervalTimeSpecified = true, Approval = new WorkdayIntervalApproval { IsFulfilled = true, IsFulfilledSpecified = true }, Attest = attest }, period);
            Assert.Equal(new[] { AttestDuty.Attest, AttestDuty.Approval }, c.AttestLedger.Load(o => o.WorkPassId == pass.Id.Value).Select(l => l.Type).OrderBy(t => t).ToArray());
            Assert.Equal(new[] { "Minst en stämpling saknas." }, listed());

            var registrations = m_server.Get<IRegistrationService>(RegistrationService.ServiceUri);
            Assert.Throws<ResourceLockedException>(() => registrations.CreateRegistration(OrganizationIdentifier.Default, null,
                new Registration { Time = day.AddHours(17), TimeSpecified = true, Employee = new Employee { Id = Id(w.Employee) } }, period));
        }

        // A day stamped in only awaits its approval: the administration summary of its membership (121's employee list and
        // unit tree) counts it as unapproved and approvable. (Employed in April only, away from the day above.)
        [Fact]
        public void ViolatingDayIsCountedUnapprovedInTheSummary()
        {
            var w = new Workday(m_server) { From = new DateTime(2024, 4, 1), To = new DateTime(2024, 4, 30) };
            int attendance, according;
            w.Identity(out attendance, out according);
            var day = new DateTime(2024, 4, 10);
            w.Hire(day.AddHours(8)).Calculate(day);
            TsMasterConfig.ServiceUser.Create(c, "System", "tssystem", "tssystem");
            Workpass pass = c.Workpass.Load(o => o.ResourceMembershipId == w.MembershipOid & o.AccountDate >= day & o.AccountDate < day.AddDays(1)).Single();
            Assert.Equal(WorkpassStatus.Violations, pass.Status);
            var summary = new HttpClient(new Uri(m_server.Rest), "tssystem", "tssystem").Get<ResourceMembership>(new Uri("ResourceMembership/" + pass.ResourceMembershipId
                + "?t=20240410-20240411&i=WorkdayIntervalAdministrationSummary", UriKind.Relative)).WorkdayAdministrationSummary.Approval;
            Assert.Equal(new[] { 0, 1, 1 }, new[] { summary.Approved, summary.Unapproved, summary.Approvable });
        }
    }
}
