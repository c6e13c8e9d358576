using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using LanvoTo.Entities;
using LanvoTo.Import.ObbeDorApi;
using Server.Jobs;
using TsMasterConfig;
using Xunit;
using Bocif = LanvoTo.WebTime.Bocif;

namespace Import.Server.Tests
{
    // The shipped server with employee 100 (as for the text-file import) and an active ObbeDor import system (057)
    // polling the ObbeDor stand-in (stubs/ObbeDor) every two seconds; the stand-in reads its shifts file on every call.
    // 057 reads the organization, whose licensed customer the licence runtime gives: the test's runtime is licensed.
    // On-call is switched on in the server settings and the shared schedule "Jour - Beredskap" names the on-call activity.
    public class ObbeDorImportServer : IDisposable
    {
        public readonly string File = Path.Combine(Path.GetTempPath(), "obbedorjobs-" + Guid.NewGuid().ToString("N") + ".xml");
        public readonly Process ObbeDor;
        public readonly JobServer Server;
        public Staff.Employee Anna;

        public ObbeDorImportServer()
        {
            Shifts(8, "2026-03-01T10:00:00");
            ObbeDor = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port 10444 -file \"{1}\"", Path.Combine(JobServer.Dir, "ObbeDor.exe"), File))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            Assert.StartsWith("ObbeDor stand-in listening", ObbeDor.StandardOutput.ReadLine());
            Server = new JobServer(10442, 10443, "Import.Server.Tests.dll", c =>
            {
                ServiceUser.Create(c, "webTime Service", "service", "secret");
                Anna = new Staff(c).Add("100", "Anna", "Berg");
                var onCall = c.Schedule.New();
                onCall.Name = "Jour - Beredskap";
                onCall.Valid = new PRITANEX.Shared.DateSet.DateGreg { Start = DateTime.MinValue, End = DateTime.MaxValue };
                onCall.IsShared = true;
                onCall.IsHidden = false;
                onCall.ScheduleModel = ScheduleModel.Hourly;
                onCall.Save();
                var settings = c.Settings.New();
                settings.Name = "ServerSettings";
                settings.SettingsValue = new Bocif.ResourceSerializer().Serialize(new Bocif.ServerSettings { DefaultLanguage = "sv-SE", UseOnCall = true, UseOnCallSpecified = true });
                settings.Save();
                ImportSystem system = c.ImportSystem.New();
                system.Name = "ObbeDor";
                system.Uri = "LanvoTo.zalnebex.se/ObbeDorApiImport";
                var config = new ObbeDorApiConfiguration
                {
                    BaseUri = "http://localhost:10444/obbedor", IntegrationId = 407, IntegrationIdSpecified = true,
                    PollInterval = XmlConvert.ToString(TimeSpan.FromSeconds(2)), PollStart = DateTime.Now, PollStartSpecified = true,
                };
                var w = new StringWriter();
                new XmlSerializer(typeof(ObbeDorApiConfiguration)).Serialize(w, config);
                system.Config = w.ToString();
                system.Active = true;
                system.Save();
            }, licensed: true);
        }

        // Person 10 (employment number 100) works eight hours from the hour given and is on call four hours from two hours after.
        public void Shifts(int hour, string updated)
        {
            Func<int, string> at = h => "2026-03-02T" + h.ToString("00") + ":00:00";
            System.IO.File.WriteAllText(File, "<ObbeDor IntegrationId='407'>" +
                "<Person Id='10' Name='Anna' EmploymentNumber='100'/>" +
                "<Activity Id='1' Reference='Arbete - Normal' Type='1' WholeDay='false' IsExportable='true'/>" +
                "<Activity Id='2' Reference='Jour - Beredskap' Type='4' WholeDay='false' IsExportable='true'/>" +
                "<WorkShift PersonId='10' ActivityId='1' Start='" + at(hour) + "' End='" + at(hour + 8) + "' Day='2026-03-02T00:00:00' Length='8' UpdateDate='" + updated + "'/>" +
                "<WorkShift PersonId='10' ActivityId='2' Start='" + at(hour + 10) + "' End='" + at(hour + 14) + "' Day='2026-03-02T00:00:00' Length='4' UpdateDate='" + updated + "'/>" +
                "</ObbeDor>");
        }

        public void Dispose()
        {
            System.IO.File.WriteAllText(Path.Combine(JobServer.Dir, "obbedor-10442.log"), Server.Output);
            Server.Dispose();
            if (!ObbeDor.HasExited) ObbeDor.Kill();
            ObbeDor.WaitForExit();
            System.IO.File.Delete(File);
        }
    }

    public class ObbeDorImportServerTests : IClassFixture<ObbeDorImportServer>
    {
        readonly ObbeDorImportServer m_fixture;
        readonly JobServer m_server;
        public ObbeDorImportServerTests(ObbeDorImportServer fixture) { m_fixture = fixture; m_server = fixture.Server; }

        // The planned attendance and the on-call periods of 2 March.
        string[] Attendance()
        {
            m_server.SignIn("service", "secret");
            var employees = m_server.Get<Bocif.IBocifService<Bocif.Employee>>("LanvoTo.zalnebex.se/Bocif/Services/IEmployeeService");
            Bocif.Employee anna = employees.Get(Bocif.OrganizationIdentifier.Default, m_fixture.Anna.Id.ToString(), new Bocif.ViewPeriod(new DateTime(2026, 3, 2), new DateTime(2026, 3, 3)),
                "employment/resourcemembership/plannedschedule/scheduleintervaltype|employment/resourcemembership/plannedschedule/plannedscheduledetails|employment/resourcemembership/oncall");
            Bocif.ResourceMembership membership = anna.Employments[0].ResourceMemberships[0];
            var schedule = (Bocif.HourlySchedule)membership.PlannedSchedule.Attendance.Item;
            return schedule.Intervals.Select(i => i.Start.ToString("HH:mm") + "-" + i.End.ToString("HH:mm") + " " + ((Bocif.ScheduleIntervalType)i.Item).Name)
                .Concat((membership.OnCalls ?? new Bocif.OnCall[0]).Select(o => o.From.ToString("HH:mm") + "-" + o.To.ToString("HH:mm") + " on call")).ToArray();
        }

        // The stored ObbeDor import starts with the server, its first (full) run writes employee 100's
        // shift into the planned schedule and the on-call evening through 038, and a later (delta) run takes both moved.
        [Fact]
        public void FullThenDeltaSynchronisationChangeThePlannedScheduleAndOnCall()
        {
            Assert.True(m_server.WaitFor("ObbeDor: Update complete, new sync time is", 120), m_server.Output);
            Assert.Equal(new[] { "08:00-16:00 Normal", "18:00-22:00 on call" }, Attendance());

            m_fixture.Shifts(9, "2026-03-05T12:00:00");
            Assert.True(m_server.WaitFor("ObbeDor: Querying for changes since 20260301 10:00:00", 60), m_server.Output);
            for (int i = 0; i < 100 && Attendance()[0] != "09:00-17:00 Normal"; i++) Thread.Sleep(200);
            Assert.Equal(new[] { "09:00-17:00 Normal", "19:00-23:00 on call" }, Attendance());
            Assert.DoesNotContain("ObbeDor: Error updating employee", m_server.Output);

            // The on-call written again reads back over REST, in the employee's include and by its id.
            var rest = new WebClient { Encoding = Encoding.UTF8 };
            rest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("service:secret"));
            string employee = rest.DownloadString(m_server.Prefix + "Employee/" + m_fixture.Anna.Id + "?t=20260302-20260303&i=Employment/ResourceMembership/OnCall");
            string id = XDocument.Parse(employee).Descendants().Single(e => e.Name.LocalName == "OnCall").Elements().First().Value;
            Assert.Contains("2026-03-02T19:00:00", rest.DownloadString(m_server.Prefix + "OnCall/" + id));
        }
    }
}
