using System;
using LanvoTo.Entities;
using LanvoTo.Rule.OnCall;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using Xunit;
using Bocif = LanvoTo.WebTime.Bocif;

namespace Contracts.Server.Tests
{
    // A server of its own whose stored server setting UseOnCall is on before its first calculation (038 reads it once).
    public class OnCallServer : IDisposable
    {
        public readonly ShippedServer Server = new ShippedServer(11700, db =>
        {
            var settings = new LanvoToDataContext(new MsSqlDatabase(), db.ConnectionString()).Settings.New();
            settings.Name = "ServerSettings";
            settings.SettingsValue = new Bocif.ResourceSerializer().Serialize(new Bocif.ServerSettings { DefaultLanguage = "sv-SE", UseOnCall = true, UseOnCallSpecified = true });
            settings.Save();
        });
        public void Dispose() { Server.Dispose(); }
    }

    // 104: the on-call entries of a day's schedule take 038's on-call calculation, and the on-call rule turns them into
    // the day's on-call intervals, booked on the account of their subtype.
    public class OnCallTests : IClassFixture<OnCallServer>
    {
        readonly ShippedServer m_server;
        public OnCallTests(OnCallServer fixture) { m_server = fixture.Server; }

        [Fact]
        public void OnCallScheduleGivesTheDaysOnCallIntervals()
        {
            var w = new Workday(m_server);
            int attendance, according;
            w.Identity(out attendance, out according);
            int onCall = w.SubType("Beredskap"), account = w.NewAccount("Beredskap");
            w.StandardOf[onCall] = "OnCallSchedule"; // the contract maps the entries of the subtype to the on-call standard type
            w.BookedOn[onCall] = account;
            w.Plan(onCall, new DateSetAnd(new DateSetDuringExclusive(new DateSetAnd(new DHour("17"), new HMin("0")), new DateSetAnd(new DHour("22"), new HMin("0"))), new WDay("mo,tu,we,th,fr")));
            w.Rule("OnCall", Workday.Xml(new OnCallRuleConfiguration { Header = new OnCallRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = w.Planned },
                Intervals = new[] { new OnCallRuleInterval { IntervalSubTypeId = onCall } } }), w.Planned, onCall);
            var day = new DateTime(2024, 4, 1);
            w.Hire(day.AddHours(8), day.AddHours(17));
            m_server.WaitFor("Done for employment " + w.EmploymentOid + " period[2024-01-01");
            w.Calculate(day);
            Assert.Equal(new[] { onCall + " 17:00-22:00 5" }, w.Results(day, onCall));
            Assert.Equal(5, w.Booked(day, account));
        }
    }
}
