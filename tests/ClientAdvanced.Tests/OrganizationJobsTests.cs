using System;
using System.IO;
using System.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using Xunit;
using Activity = LanvoTo.WebTime.Bocif.Activity;
using Project = LanvoTo.WebTime.Bocif.Project;
using DayInterval = LanvoTo.Client.Advanced.DayInterval;
using ReportHelper = LanvoTo.Client.Advanced.ReportHelper;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The organization views' attestants, correction painting and inquiries, project correction, shared schedules and
    /// the employee list's reports, against the licensed server: one employee (with a login) of an attest unit, hired once,
    /// whose contract's absence rule offers vacation.
    /// </summary>
    [Collection("Signed in")]
    public class OrganizationJobsTests : IClassFixture<LicensedServer>
    {
        static readonly DateTime Day = new DateTime(2026, 3, 9);
        static string s_unit, s_employee, s_employment, s_membership;
        readonly LicensedServer server;

        public OrganizationJobsTests(LicensedServer server)
        {
            this.server = server;
            SignIn("service", server.Password);
            if (s_employee == null)
                Hire();
        }

        static void SignIn(string user, string password)
        {
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = user, Password = password });
        }

        static void Hire()
        {
            BocifModel.Current.GetOrganizationalUnitService().CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Nord", IsAttestUnit = true, IsAttestUnitSpecified = true, Subsidiary = new Subsidiary { Name = "N AB" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            OrganizationalUnit unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now).Single(u => u.Name == "Nord");
            s_unit = unit.Id.ToInternalIdentifier().Value;
            BocifModel.Current.Contracts.Create(new Contract { Name = "Nord", Type = "Basavtal", Rules = new[] { new ContractRule { Name = "Frånvaro", Type = "regel för Frånvaro", IsActive = true, IsActiveSpecified = true,
                Options = "<AbsenceRuleConfiguration><Header><IntervalSubTypeIdImproperAbsence>1</IntervalSubTypeIdImproperAbsence></Header></AbsenceRuleConfiguration>",
                References = new ContractReferenceCollection { ScheduleIntervalTypeReferences = new[] { new ScheduleIntervalTypeReference(1, true, new ScheduleIntervalType { Name = "Otillåten frånvaro", Category = "Frånvaro" }) } },
                RuleInterval = new[] { new ContractRuleInterval { ScheduleInterval = new ScheduleIntervalType { Name = "Semester", Category = "Frånvaro" }, ScheduleStandardInterval = ScheduleStandardIntervalType.Vacation, ScheduleStandardIntervalSpecified = true,
                    Item = new TimeAccount { Name = "Semester", Group = "Frånvaro", Domain = "Frånvaro", Resolution = TimeAccountResolution.Interval, ResolutionSpecified = true } } } } } });
            BocifModel.Current.Employees.Create(new Employee
            {
                EmployeeNumber = "901",
                Name = new EmployeeName { FirstName = "Inga", LastName = "Nord" },
                Login = new EmployeeLogin("inga", "Inga-901"),
                Employments = new[] { new Employment { EmploymentNumber = "901", Contract = new Contract { Id = BocifModel.Current.Contracts.GetAll().Single(c => c.Name == "Nord").Id },
                    ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.Id }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule(),
                        PersonalRights = new PersonalRights { Item = new RightsGroup { Name = "Personlig", Granted = (RightsAttribute[])Enum.GetValues(typeof(RightsAttribute)) } } } } } }
            }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            Employee employee = BocifModel.Current.Employees.Get("@901", ViewPeriod.Now, "employment/resourcemembership");
            s_employee = employee.Id.ToInternalIdentifier().Value;
            s_employment = employee.Employments[0].Id.ToInternalIdentifier().Value;
            s_membership = employee.Employments[0].ResourceMemberships[0].Id.ToInternalIdentifier().Value;
        }

        static ViewPeriod DayPeriod(DateTime day)
        {
            return new ViewPeriod(day, day.AddDays(1));
        }

        // The employment's hourly planned absence over the day, as the correction view reads it.
        static HourlySchedule Absence(DateTime day)
        {
            return (HourlySchedule)BocifModel.Current.Employments.Get(s_employment, DayPeriod(day), "plannedschedule/scheduleintervaltype+plannedscheduledetails").PlannedSchedule.Absence.Item;
        }

        // Attestants: the unit detail, told of the selected unit, loads it with its attest memberships and lists them.
        [Fact]
        public void UnitDetail_ListsTheUnitsAttestants()
        {
            BocifModel.Current.GetOrganizationalUnitService().CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Attest", Subsidiary = new Subsidiary { Name = "A AB", Orgnr = "556000-0000" },
                Administration = new[] { new AdministrationMembership { Employee = new Employee { Id = new[] { new Identifier { Value = s_employee } } }, Duty = AdministrationDuty.Attestant, DutySpecified = true, IsDeputy = true, IsDeputySpecified = true } } },
                new ViewPeriod(new DateTime(2026, 1, 1), null));
            int id = int.Parse(BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now).Single(u => u.Name == "Attest").Id.ToInternalIdentifier().Value);

            var detail = new OrganizationDetailViewModel(null);
            ViewState.RaiseOnChanged(this, new SelectedOrganizationalUnit { Id = id });
            LicensedServerTests.Wait(detail);
            OrganizationalUnitAdministrationMemberViewModel attestant = Assert.Single(detail.Attestants);
            Assert.Equal(new[] { "Nord, Inga", "901" }, new[] { attestant.EmployeeFullName, attestant.EmployeeNumber });
            Assert.True(attestant.IsDeputy);
        }

        // Correction painting (OrganizationCorrectionViewModel and its type selector hold WPF types): a drag from 10:00 back to
        // 08:00 in absence mode gives the interval OnTimeSelectionFinished makes of the first absence type, saved as the
        // correction save sends the employment's absence; the day then plans it.
        [Fact]
        public void PaintedAbsenceRange_IsStoredForTheDay()
        {
            var range = new TimePainterRange(Day.AddHours(10), Day.AddHours(8));
            var painted = new HourlyScheduleInterval { Start = range.Earliest, End = range.Latest, Item = Absence(Day).IntervalTypes.First() };
            BocifModel.Current.Employments.Update(new Employment { Id = new[] { new Identifier { Value = s_employment } },
                PlannedSchedule = new EmploymentPlannedSchedule { Absence = new ScheduleCollection(new HourlySchedule { Intervals = new[] { painted } }) } }, s_employment, DayPeriod(Day));

            HourlyScheduleInterval stored = Assert.Single(Absence(Day).Intervals);
            Assert.Equal(new[] { Day.AddHours(8), Day.AddHours(10) }, new[] { stored.Start, stored.End });
            Assert.Equal(Absence(Day).IntervalTypes.First().Name, ((ScheduleIntervalType)stored.Item).Name);
        }

        // Inquiries: her inquiry, read from the day as the correction view reads it, approved by her through 121's inquiry
        // model, becomes planned absence and is no longer an inquiry.
        [Fact]
        public void Inquiry_Approved_IsPlannedAbsence()
        {
            DateTime day = Day.AddDays(1);
            ScheduleIntervalType vacation = Absence(day).IntervalTypes.Single(t => t.Name == "Semester");
            BocifModel.Current.ScheduleInterval.Create(new ScheduleInterval { Start = day.AddHours(13), End = day.AddHours(15), StandardType = ScheduleStandardIntervalType.Inquiry, Type = new ScheduleIntervalType { Id = vacation.Id },
                EmploymentId = new Identifier { Value = s_employment }, ResourceMembershipId = new Identifier { Value = s_membership } });
            Func<ScheduleInterval[]> inquiries = () => BocifModel.Current.Employments.Get(s_employment, DayPeriod(day), "resourcemembership/workday/scheduleinterval+workdaynote")
                .ResourceMemberships.SelectMany(r => r.Workdays).SelectMany(w => w.Schedule ?? new ScheduleInterval[0]).Where(i => i.StandardType == ScheduleStandardIntervalType.Inquiry).ToArray();

            SignIn("inga", "Inga-901");
            GlobalViewModel.Init();
            var inquiry = new InquiryCorrectionPlannedIntervalViewModel(null, Assert.Single(inquiries()), int.Parse(s_employee), int.Parse(s_employment));
            inquiry.ApproveInquiryCommand.Execute(null);
            LicensedServerTests.Wait(inquiry);

            SignIn("service", server.Password);
            Assert.Empty(inquiries());
            HourlyScheduleInterval approved = Assert.Single(Absence(day).Intervals);
            Assert.Equal(new[] { day.AddHours(13), day.AddHours(15) }, new[] { approved.Start, approved.End });
        }

        // Planned intervals: an interval whose type is changed over the schedule interval resource is read back, from the
        // day, with the new type. A calculation of the employment that another test queued, running meanwhile, ends by storing
        // the intervals it read at its start, so that the interval or its change may be gone: it is then made again on the
        // reloaded day, as the server's conflict message asks.
        [Fact]
        public void ScheduleInterval_TypeChanged_IsReadBackWithTheNewType()
        {
            DateTime day = Day.AddDays(3);
            ScheduleIntervalType vacation = Absence(day).IntervalTypes.Single(t => t.Name == "Semester");
            ScheduleIntervalType other = BocifModel.Current.ScheduleIntervalType.GetAll().First(t => t.Id[0].Value != vacation.Id[0].Value);
            Func<ScheduleInterval> stored = () => BocifModel.Current.Employments.Get(s_employment, DayPeriod(day), "resourcemembership/workday/scheduleinterval")
                .ResourceMemberships.SelectMany(r => r.Workdays).SelectMany(w => w.Schedule ?? new ScheduleInterval[0]).SingleOrDefault(i => i.Start == day.AddHours(9));

            ScheduleInterval interval = null;
            for (int attempt = 0; attempt < 6 && (interval == null || interval.Type.Id[0].Value != other.Id[0].Value); attempt++, interval = stored())
            {
                if (interval == null)
                    BocifModel.Current.ScheduleInterval.Create(new ScheduleInterval { Start = day.AddHours(9), End = day.AddHours(11), StandardType = ScheduleStandardIntervalType.Absence, Type = new ScheduleIntervalType { Id = vacation.Id },
                        EmploymentId = new Identifier { Value = s_employment }, ResourceMembershipId = new Identifier { Value = s_membership } });
                else
                    try
                    {
                        BocifModel.Current.ScheduleInterval.Update(new ScheduleInterval { Id = interval.Id, Start = day.AddHours(9), End = day.AddHours(11), StandardType = ScheduleStandardIntervalType.Absence, Type = new ScheduleIntervalType { Id = other.Id } }, interval.Id.Value);
                    }
                    catch (BocifRequestException)
                    {
                    }
            }
            Assert.Equal(other.Id[0].Value, interval.Type.Id[0].Value);
        }

        // Project correction (OrganizationProjectCorrectionViewModel holds WPF types): a manual transaction as a day's
        // transaction button makes it (at the day's start, IsManualTransaction), given an hour on the project's activity and
        // created on the primary membership as the new row's save sends it, is read back by the correction view's
        // query as the day's manual transaction, which the project correction lists apart from its registrations.
        [Fact]
        public void ProjectCorrectionTransaction_IsCreatedOnTheDay()
        {
            DateTime day = Day.AddDays(2);
            BocifModel.Current.Project.Create(new Project { Name = "Väg", TerminalCode = "81", OrganizationalUnit = new OrganizationalUnit { Id = new[] { new Identifier { Value = s_unit } } } });
            string project = BocifModel.Current.OrganizationalUnits.Get(s_unit, ViewPeriod.Now, "project").Projects.Single(p => p.Name == "Väg").Id.ToInternalInt().ToString();
            BocifModel.Current.ActivityProgress.Create(new ActivityProgress { StartOrTime = day, IsManualTransaction = true, IsManualTransactionSpecified = true, TimeAmount = "PT1H",
                Item = new Activity { Id = BocifModel.Current.Project.Get(project, "activity/project").Activities.Single().Id }, ResourceMembership = new ResourceMembership { Id = new[] { new Identifier { Value = s_membership } } } });

            ActivityProgress stored = Assert.Single(BocifModel.Current.Employments.Get(s_employment, DayPeriod(day), TimeCorrectionTests.ViewQuery).ResourceMemberships
                .SelectMany(r => r.Workdays).SelectMany(w => w.ActivityProgress ?? new ActivityProgress[0]));
            Assert.True(stored.IsManualTransaction);
            Assert.Equal(day, stored.StartOrTime);
            Assert.Equal("Väg", ((Activity)stored.Item).Project.Name);
        }

        // Shared schedules (WeeklyScheduleViewModel and its rows hold WPF types): a row for Monday (day set 1, the first a new
        // row gets), with its times, saved as OnSave sends the schedule, is the shared schedule's entry on the server.
        [Fact]
        public void SharedScheduleRow_AddedAndSaved_IsTheSchedulesEntry()
        {
            var schedule = new WeeklySchedule { Name = "Dagtid", IsShared = true, IsSharedSpecified = true, RegisterBreaks = false, RegisterBreaksSpecified = true,
                Entries = new[] { new WeeklyScheduleEntry { Item = 1, Attendance = ((DayInterval?)DayInterval.FromStartEnd(TimeSpan.FromHours(8), TimeSpan.FromHours(17))).ToWeeklyInterval(),
                    AmBreak = ((DayInterval?)null).ToWeeklyInterval(), LunchBreak = ((DayInterval?)DayInterval.FromStartEnd(TimeSpan.FromHours(12), TimeSpan.FromHours(13))).ToWeeklyInterval(), PmBreak = ((DayInterval?)null).ToWeeklyInterval() } } };
            BocifModel.Current.GetPlannedScheduleService().CreatePlannedSchedule(OrganizationIdentifier.Default, schedule, ViewPeriod.Now);

            WeeklyScheduleEntry entry = Assert.Single(BocifModel.Current.GetPlannedScheduleService().GetPlannedSchedulesWithInclude(OrganizationIdentifier.Default, (Identifier[])null, "plannedscheduledetails", ViewPeriod.Now)
                .OfType<WeeklySchedule>().Single(s => s.Name == "Dagtid").Entries);
            Assert.Equal(1, entry.Item);
            Assert.Equal(TimeSpan.FromHours(17), entry.Attendance.ToDayInterval().Value.End);
            Assert.Equal(TimeSpan.FromHours(12), entry.LunchBreak.ToDayInterval().Value.Start);
        }

        // Employee-list reports: the unit's absence report as OnShowReport asks for it (unit, duration format), saved as the PDF
        // the viewer is started on.
        [Fact]
        public void EmployeeListUnitReport_Renders()
        {
            Report report = BocifModel.Current.GetReportService().GetReport(OrganizationIdentifier.Default, "unitabsence", "ou=" + s_unit + ";df=min", new ViewPeriod(Day, Day.AddDays(7)));
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(ReportHelper.SaveReport(report)), 0, 4));
        }
    }
}
