using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Server.Jobs;
using Xunit;
using Bocif = LanvoTo.WebTime.Bocif;

namespace Import.Server.Tests
{
    [Collection("Import jobs")]
    public class TextFileImportServerTests
    {
        readonly ImportJobServer m_fixture;
        readonly JobServer m_server;
        public TextFileImportServerTests(ImportJobServer fixture) { m_fixture = fixture; m_server = fixture.Server; }

        // A dropped file imports employee 100's schedule and a manual transaction through 038, is archived, and
        // the line of an unknown employee is reported and skipped; a balance row then sets Flex to the value given.
        [Fact]
        public void DroppedFileImportsScheduleTransactionAndBalanceForNamedEmployees()
        {
            m_fixture.Import("0,webTime", "1,20260302,20260302", "2,20260302,100,0800,1700,08:00,1", "4,20260302,100,Flex,01:30", "2,20260302,999,0800,1600,08:00,1");
            Assert.False(File.Exists(Path.Combine(m_fixture.Folder, "import.txt")));
            Assert.Single(Directory.GetFiles(Path.Combine(m_fixture.Folder, "archive")));
            Assert.Contains("Textfil: Error updating employee [999,", m_server.Output);
            Assert.DoesNotContain("Error updating employee [100,", m_server.Output);

            m_server.SignIn("service", "secret");
            var employees = m_server.Get<Bocif.IBocifService<Bocif.Employee>>("LanvoTo.zalnebex.se/Bocif/Services/IEmployeeService");
            var day = new Bocif.ViewPeriod(new DateTime(2026, 3, 2), new DateTime(2026, 3, 3));
            Bocif.Employee anna = employees.Get(Bocif.OrganizationIdentifier.Default, m_fixture.Anna.Id.ToString(), day, "employment/resourcemembership/plannedschedule/scheduleintervaltype|employment/resourcemembership/plannedschedule/plannedscheduledetails|employment/resourcemembership/workday/manualaccounttransaction");
            var attendance = (Bocif.HourlySchedule)anna.Employments[0].ResourceMemberships[0].PlannedSchedule.Attendance.Item;
            Assert.Equal(new[] { "08:00-12:00 Arbete - Normal", "12:00-13:00 Break", "13:00-17:00 Arbete - Normal" },
                attendance.Intervals.Select(i => i.Start.ToString("HH:mm") + "-" + i.End.ToString("HH:mm") + " " + (i.Item is Bocif.ScheduleIntervalType ? ((Bocif.ScheduleIntervalType)i.Item).Category + " - " + ((Bocif.ScheduleIntervalType)i.Item).Name : i.Item.ToString())).OrderBy(s => s));
            var manual = (Bocif.TimeAccountTransaction)anna.Employments[0].ResourceMemberships[0].Workdays.SelectMany(w => w.ManualTransactions).Single();
            Assert.Equal(TimeSpan.FromMinutes(90), XmlConvert.ToTimeSpan(manual.Amount));
            Assert.Equal("Flex", manual.Account.Name);

            Thread.Sleep(1100); // the archive name carries the time to the second
            // The balance row posts the difference to the Flex balance 038 reports; the calculation that books balances
            // is licence-guarded, so without a licence the balance stays 00:00 and the whole 00:30 target is
            // posted.
            m_fixture.Import("0,webTime", "1,20260303,20260303", "5,20260303,100,Flex,00:30");
            anna = employees.Get(Bocif.OrganizationIdentifier.Default, m_fixture.Anna.Id.ToString(), new Bocif.ViewPeriod(new DateTime(2026, 3, 2), new DateTime(2026, 3, 4)), "employment/resourcemembership/workday/manualaccounttransaction");
            Assert.Equal(new[] { TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(90) },
                anna.Employments[0].ResourceMemberships[0].Workdays.SelectMany(w => w.ManualTransactions).Select(t => XmlConvert.ToTimeSpan(((Bocif.TimeAccountTransaction)t).Amount)).OrderBy(t => t));
        }
    }
}
