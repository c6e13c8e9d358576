using System;
using System.Linq;
using LanvoTo.Contract.Identity;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Contracts.Server.Tests
{
    // After the contract's phases the server's calculation (038 WorkpassPeriodCalculator) books reported activity time
    // on the project accounts and moves the time of the accounts 044 books on deviating cost centres to the stamped one.
    public class ProjectTimeTests : IClassFixture<ContractServer>
    {
        readonly ShippedServer m_server;
        public ProjectTimeTests(ContractServer fixture) { m_server = fixture.Server; }

        // The Identity contract whose configuration lists the account the attendance (103) books on, as a project account or
        // as one booked on the stamped cost centre; the employee stamped 08:00-17:00 on the day, with what the seed stores, calculated.
        Workday Day(DateTime day, bool project, Action<Workday> seed, out int attendanceAccount)
        {
            var w = new Workday(m_server) { CostCentres = !project, Seed = seed };
            int account = attendanceAccount = w.NewAccount("Arbetstid " + day.Day);
            var reference = w.c.Contract2Account.New();
            reference.ContractId = w.Contract.Id.Value;
            reference.AccountId = account;
            reference.Value = account;
            reference.Save();
            var config = IdentityContractConfiguration.Default;
            if (project)
                config.accountList = new[] { new ProjectAccount { accountId = account } };
            else
                config.differentCostCenterAccounts = new[] { new DifferentCostCenterAccount { accountId = account } };
            w.Contract.Config = Workday.Xml(config);
            w.Contract.Save();
            int attendance = w.SubType("Närvaro"), according = w.SubType("Närvaro enligt plan");
            w.BookedOn[attendance] = account;
            w.Rule("Identity", "<IdentityRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>" + w.Planned + "</IntervalSubTypeIdPlannedAttendance><IntervalSubTypeIdAttendance>" + attendance +
                "</IntervalSubTypeIdAttendance><IntervalSubTypeIdAttendanceAccordingToPlan>" + according + "</IntervalSubTypeIdAttendanceAccordingToPlan></Header></IdentityRuleConfiguration>", w.Planned, attendance, according);
            w.Hire(day.AddHours(8), day.AddHours(17)).Calculate(day);
            return w;
        }

        double Booked(DateTime day, int account, PRITANEX.Shared.Orm.Predicate<AccountLedger.Operands> where)
        {
            return new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString()).AccountLedger.Load(o => o.AccountId == account & o.TransactionTime >= day & o.TransactionTime < day.AddDays(1) & where(o))
                .Sum(t => t.Amount) / 3600.0;
        }

        // An activity of a project (its root activity stands for the project) reported 09:00-12:00 on the day is booked for the
        // part it overlaps the attendance on the project account, on the accounts of the activity and of the project, each
        // an activity account as 038's project tree creates it (named after the activity).
        [Fact]
        public void ActivityReportedOnACalculatedDayIsBookedOnItsProjectAccounts()
        {
            var day = new DateTime(2024, 3, 18);
            int attendance, root = 0, activity = 0, montage = 0, takbyte = 0, projectId = 0;
            Day(day, true, w =>
            {
                var c = w.c;
                var project = c.Project.New();
                project.Name = "Takbyte";
                project.Details = new LanvoTo.WebTime.Bocif.ResourceSerializer().Serialize(new LanvoTo.WebTime.Bocif.ProjectProperties()); // as 038 stores a project
                project.Status = ProjectStatus.Active;
                project.OUOId = w.Unit;
                project.Save();
                projectId = project.Id.Value;
                root = Activity(c, project.Id.Value, null, null);
                var item = c.ActivityItem.New();
                item.Oid_EmpIdOperatorId = w.Employee;
                item.Name = "Montage";
                item.UseLevel = false;
                item.AccountType = ActivityAccountType.Hours;
                item.CreatedTime = day;
                item.Save();
                activity = Activity(c, project.Id.Value, root, item.Id);
                var type = c.DefaultAccountType.LoadSingleOrNull(o => o.Name == "Activity");
                if (type == null)
                {
                    type = c.DefaultAccountType.New();
                    type.Name = "Activity";
                    type.Save();
                }
                montage = w.NewAccount("Montage");
                takbyte = w.NewAccount("Takbyte");
                c.Account.Update(o => o.Id == montage | o.Id == takbyte, v => v.DefaultAccountTypeId.Assign(type.Id.Value));
                var progress = c.ProjectReporting.New();
                progress.ResourceMembershipOId = w.MembershipOid;
                progress.ActivityId = activity;
                progress.From = day.AddHours(9);
                progress.To = day.AddHours(12);
                progress.IsManualTransaction = false;
                progress.Save();
            }, out attendance);
            Assert.Equal(3, Booked(day, montage, o => o.ActivityId == activity));
            Assert.Equal(3, Booked(day, takbyte, o => o.ActivityId == root));
            Assert.Equal(9, Booked(day, attendance, o => o.ActivityId.IsNull()));
            // The selected project report (GET /Report over REST, as tssystem with the administrators' rights group, 122) prints them.
            TsMasterConfig.ServiceUser.Create(new LanvoToDataContext(new MsSqlDatabase(), m_server.Database.ConnectionString()), "System", "tssystem", "tssystem");
            var web = new System.Net.WebClient();
            web.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("tssystem:tssystem"));
            string text = string.Join(" ", Reports.Tests.PdfText.Pages(web.DownloadData(m_server.Rest + "Report/selectedprojectreport;proj=" + projectId + "?t=20240318-20240319&f=pdf")).SelectMany(p => p));
            Assert.Contains("Takbyte Hr Montage 3:00", text);
            Assert.Contains("Anna 3:00 Total 3:00", text);
        }

        // The employee stamps a cost centre (a membership of another unit) at 13:00: the attendance after it is booked there,
        // the rest stays on the home membership.
        [Fact]
        public void StampedCostCentreGetsTheTimeAfterTheStamp()
        {
            var day = new DateTime(2024, 3, 19);
            int attendance, other = 0;
            var home = Day(day, false, w =>
            {
                var c = w.c;
                var unit = c.OUOID.New();
                unit.Save();
                var membershipOid = c.ResourceMembershipOID.New();
                membershipOid.Oid_EmploymentId = w.EmploymentOid;
                membershipOid.Save();
                other = membershipOid.Id.Value;
                var membership = c.ResourceMembership.New();
                membership.Oid_ResourceMembershipId = other;
                membership.Oid_OUId = unit.Id.Value;
                membership.IsPrimary = false;
                membership.IsAttestDelegated = false;
                membership.IsPayrollDelegated = false;
                membership.IsOnCallEnabled = false;
                membership.Save();
                var stamp = c.CostCentreRegistration.New();
                stamp.EmpId = w.Employee;
                stamp.Time = day.AddHours(13);
                stamp.ResourceMembershipId = other;
                stamp.Save();
            }, out attendance).MembershipOid;
            Assert.Equal(4, Booked(day, attendance, o => o.ResourceMembershipId == other));
            Assert.Equal(5, Booked(day, attendance, o => o.ResourceMembershipId == home));
        }

        static int Activity(LanvoToDataContext c, int project, int? parent, int? item)
        {
            var a = c.Activity.New();
            a.ProjectId = project;
            a.ParentActivityId = parent;
            a.ActivityItemId = item;
            a.Position = 0;
            a.Priority = 0;
            a.ScheduleOptions = 0;
            a.Length = TimeSpan.Zero;
            a.ScheduleModel = ActivitySchedulingModel.None;
            a.CompletionCondition = ActivityCompletionCondition.None;
            a.Status = ActivityStatus.Active;
            a.ActivityType = ActivityType.Activity;
            a.CreatedTime = DateTime.Now;
            a.Save();
            return a.Id.Value;
        }
    }
}
