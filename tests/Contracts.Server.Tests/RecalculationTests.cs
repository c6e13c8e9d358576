using System;
using System.Linq;
using System.Threading;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using Contract = LanvoTo.WebTime.Bocif.Contract;
using ViewPeriod = LanvoTo.WebTime.Bocif.ViewPeriod;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Contracts.Server.Tests
{
    public class RecalculationTests : IClassFixture<ContractServer>
    {
        readonly LanvoToDataContext c;
        readonly ShippedServer m_server;
        public RecalculationTests(ContractServer fixture) { m_server = fixture.Server; c = new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString()); }

        // At its first start the eager calculation service (038) seeds the standard named periods; the ones named
        // for a year are stored deleted.
        [Fact]
        public void FirstStartSeedsTheStandardNamedPeriods()
        {
            NamedDateSet[] sets = new NamedDateSet[0];
            for (int i = 0; i < 300 && sets.Count(s => s.Name.EndsWith("2049")) <= 5; i++, Thread.Sleep(100))
                sets = c.NamedDateSet.Load().ToArray();
            Assert.True(sets.Count(s => s.Name.EndsWith("2049")) > 5);
            Assert.All(sets.Where(s => s.Name.EndsWith("2049")), s => Assert.True(s.IsDeleted));
        }

        // The employee's weekly schedule changed over 038's planned schedule service (to 08:00-16:00) puts the days of the
        // employment under it on the calc queue, and the day is calculated again on the new plan.
        [Fact]
        public void ChangedScheduleRecalculatesItsDays()
        {
            var w = new Workday(m_server);
            int attendance, according;
            int identity = w.Identity(out attendance, out according);
            // The contract plans a weekly schedule's intervals (of their standard type) as the planned subtype.
            var weekly = c.RalnerelIntervalRule.New();
            weekly.RalnerelInstanceId = identity;
            weekly.IntervalSubTypeId = w.Planned;
            weekly.AccountId = w.Account;
            weekly.DefaultIntervalSubTypeId = w.Standard("WeeklySchedule");
            weekly.Save();
            var day = new DateTime(2024, 3, 21);
            w.Hire(day.AddHours(8), day.AddHours(17)).Calculate(day);
            Assert.Equal(new[] { according + " 08:00-17:00 9" }, w.Results(day, according));
            TsMasterConfig.ServiceUser.Create(c, "System", "tssystem", "tssystem");
            int week = c.ResourceMembership.LoadSingleOrNull(o => o.Id == w.Membership).ScheduleIdRegularId.Value;
            Func<int, WeeklyScheduleEntry> entry = d => new WeeklyScheduleEntry { Item = d, Attendance = new WeeklyScheduleEntryInterval { Start = new DateTime(1, 1, 1, 8, 0, 0), End = new DateTime(1, 1, 1, 16, 0, 0) } };
            // The employment's own queue entry (storing it) may still be calculated after the day's.
            for (int i = 0; i < 100 && c.CalcQueue.Load().Any(); i++) Thread.Sleep(100);
            Thread.Sleep(1000);
            int done = w.Calculations;
            m_server.Get<IPlannedScheduleService>(PlannedScheduleService.ServiceUri).UpdatePlannedSchedule(OrganizationIdentifier.Default,
                new WeeklySchedule { Id = new[] { new Identifier { Value = week.ToString() } }, Name = "Vecka", Entries = Enumerable.Range(1, 5).Select(entry).ToArray() }, new ViewPeriod(day, day.AddDays(1)));
            w.WaitCalculated(done);
            Assert.Equal(new[] { according + " 08:00-16:00 8" }, w.Results(day, according));
        }

        // A contract stored again over 038's contract service under another name is invalidated, and the days of its
        // employment are queued and calculated again.
        [Fact]
        public void ChangedContractRecalculatesItsEmployments()
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            var day = new DateTime(2024, 3, 21);
            w.Hire(day.AddHours(8), day.AddHours(17)).Calculate(day);
            // The test process signs in as the master's tssystem; as an employee login with the administrators' rights group
            // (122) it may update contracts.
            TsMasterConfig.ServiceUser.Create(c, "System", "tssystem", "tssystem");
            var contracts = m_server.Get<IContractService>(ContractService.ServiceUri);
            var period = new ViewPeriod(day, day.AddDays(1));
            Contract contract = contracts.GetContracts(OrganizationIdentifier.Default, null, period).Single(k => k.Id[0].Value == w.Contract.Id.ToString());
            contract.Name += " (ändrat)";
            int done = w.Calculations;
            contracts.UpdateContract(OrganizationIdentifier.Default, contract, period);
            w.WaitCalculated(done);
            Assert.Contains("Contract id " + w.Contract.Id + " invalidated.", m_server.Output);
            Assert.Equal(contract.Name, c.Contract.LoadSingleOrNull(o => o.Id == w.Contract.Id.Value).Name);
        }
    }
}
