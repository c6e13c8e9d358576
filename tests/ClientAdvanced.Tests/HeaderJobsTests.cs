using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The jobs reached from the window's header and the selector's workspaces (alerts, bulk actions, event log,
    /// seasonal schedules, setup, messages), against the licensed server; two employees hired once in an attest unit.
    /// </summary>
    [Collection("Signed in")]
    public class HeaderJobsTests : IClassFixture<LicensedServer>
    {
        static readonly DateTime Day = new DateTime(2026, 4, 6);
        static Employee[] s_staff;

        public HeaderJobsTests(LicensedServer server)
        {
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "service", Password = server.Password });
            if (s_staff == null)
                s_staff = Hire();
        }

        static Employee[] Hire()
        {
            BocifModel.Current.GetOrganizationalUnitService().CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Larm", IsAttestUnit = true, IsAttestUnitSpecified = true, Subsidiary = new Subsidiary { Name = "L AB" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            int unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now).Single(u => u.Name == "Larm").Id.ToInternalInt().Value;
            BocifModel.Current.Contracts.Create(new Contract { Name = "Larm", Type = "Basavtal" });
            BocifModel.Current.AccountGroups.Create(new AccountGroup { Name = "Manuellt", Domain = "Manuellt" });
            BocifModel.Current.Account.Create(new TimeAccount { Name = "Flex", Group = "Manuellt", Domain = "Manuellt", Resolution = TimeAccountResolution.Interval, ResolutionSpecified = true });
            var contract = new Contract { Id = BocifModel.Current.Contracts.GetAll().Single(c => c.Name == "Larm").Id };
            // Ada signs in (the message control reads her messages).
            BocifModel.Current.Employees.Create(new Employee { EmployeeNumber = "3501", Name = new EmployeeName { FirstName = "Ada", LastName = "Al" }, Login = new EmployeeLogin("ada", "Ada-3501"),
                Employments = new[] { new Employment { EmploymentNumber = "3501", Contract = contract, ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.ToIdentifierArray() }, IsPrimary = true, IsPrimarySpecified = true,
                    PlannedSchedule = new ResourcePlannedSchedule(), PersonalRights = new PersonalRights { Item = new RightsGroup { Name = "Personlig", Granted = (RightsAttribute[])Enum.GetValues(typeof(RightsAttribute)) } } } } } } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            TreeTests.Hire("Bo", "Berg", "3502", unit, contract);
            return new[] { "@3501", "@3502" }.Select(n => BocifModel.Current.Employees.Get(n, ViewPeriod.Now, "employment/resourcemembership")).ToArray();
        }

        static ResourceMembership Membership(Employee employee)
        {
            return employee.Employments[0].ResourceMemberships[0];
        }

        // A registration at 07:00 on the day for the employee, the day recalculated until it is read back.
        static void Calculated(Employee e, DateTime day)
        {
            var period = new ViewPeriod(day, day.AddDays(1));
            string employee = e.Id.ToInternalIdentifier().Value;
            BocifModel.Current.Employees.Update(new Employee { Id = e.Id, Registrations = new[] { new Registration { Time = day.AddHours(7), TimeSpecified = true, Type = RegistrationType.Entry, TypeSpecified = true } } }, employee, period);
            BocifModel.Current.Employees.Update(new Employee { Id = e.Id }, employee, period, new Dictionary<string, string> { { "recalculate", "true" } });
            for (int i = 0; i < 120; i++, Thread.Sleep(500))
                if (BocifModel.Current.ResourceMemberships.Get(Membership(e).Id.ToInternalIdentifier().Value, period, "workday/workdayinterval/registration").Workdays.EmptyIfNull().Any(w => w.WorkdayIntervals != null && w.WorkdayIntervals.Any(x => x.Registrations != null && x.Registrations.Any())))
                    return;
        }

        // The header's alert list (AlertListViewModel holds a WPF window, so its refresh's calls are made here): the salary
        // period's capped alerts hold the day's violation, one row each, whose ids and day are those going to it selects.
        [Fact]
        public void AlertList_HoldsADaysViolation_WithTheIdsGoingToItSelects()
        {
            Calculated(s_staff[0], Day);
            var period = new ViewPeriod(Day, Day.AddDays(1));
            Assert.True(BocifModel.Current.AlertSummary.GetAll(period).First().HasViolation);
            var alert = new WorkdayIntervalViolationAlertViewModel(null, BocifModel.Current.Alerts.GetAll(period).Single());
            Assert.Equal(new object[] { "Al, Ada", Day, Membership(s_staff[0]).Id.ToInternalInt().Value, s_staff[0].Id.ToInternalInt().Value },
                new object[] { alert.Name, alert.Date.Date, alert.ResourceMembershipId, alert.EmployeeId });
        }

        // The alert window groups both employees under one type.
        [Fact]
        public void AlertWindow_ListsTwoEmployeesOfOneType()
        {
            DateTime day = Day.AddDays(1);
            foreach (var employee in s_staff)
                Calculated(employee, day);
            var model = new AlertDialogViewModel(new ViewPeriod(day, day.AddDays(1)));
            Assert.Equal(0, model.TotalCount);
            LicensedServerTests.Wait(model);
            Assert.Equal(new[] { "Al", "Berg" }, model.AlertsByType.Single(t => t.Description == "Saknar attest").Employees.Select(e => e.Employee.Name.LastName).OrderBy(n => n));
        }

        // The alert window told of another period while its first load still runs lists the alerts of the new period.
        [Fact]
        public void AlertWindow_PeriodChangedWhileLoading_ListsTheNewPeriodsAlerts()
        {
            DateTime day = Day.AddDays(4);
            Calculated(s_staff[1], day);
            var model = new AlertDialogViewModel(new ViewPeriod(new DateTime(2025, 6, 2), new DateTime(2025, 6, 3)));
            Assert.Equal(0, model.TotalCount);
            ViewState.RaiseOnChanged(this, new SalaryPeriodInterval { Start = day, End = day.AddDays(1) });
            LicensedServerTests.Wait(model);
            Assert.Contains("Berg", model.AlertsByType.Single(t => t.Description == "Saknar attest").Employees.Select(e => e.Employee.Name.LastName));
        }

        // A bulk manual transaction: the action's accounts (its model), then the update its run sends for each selected employee
        // (BulkActionViewModel, the run's parent, holds a WPF type), books it on both employees' day.
        [Fact]
        public void BulkManualTransaction_ReachesTwoEmployees()
        {
            var action = new ManualTransactionViewModel(null);
            LicensedServerTests.Wait(action);
            SimpleAccountViewModel account = action.Accounts.Single(a => a.Name == "Manuellt - Flex");
            var transaction = new TimeAccountTransaction { Amount = XmlConvert.ToString(action.TimeSpanFromString("2:30")), TransactionTime = Day.AddDays(2).Add(TimeSpan.Parse(action.ActionTime)),
                Account = new TimeAccount { Id = account.Id.ToIdentifierArray() }, IsManual = true, IsManualSpecified = true };
            foreach (var employee in s_staff)
            {
                var selected = new SimpleEmployeeViewModel(employee.Id.ToInternalInt().Value, employee.Employments[0].Id.ToInternalInt().Value, Membership(employee).Id.ToInternalInt().Value, employee.Name.FirstName, employee.EmployeeNumber);
                BocifModel.Current.ResourceMemberships.Update(new ResourceMembership { Id = selected.ResourcemembershipId.ToIdentifierArray(), Workdays = new[] { new Workday { ManualTransactions = new[] { transaction } } } }, selected.ResourcemembershipId.ToString());
            }

            var period = new ViewPeriod(Day.AddDays(2), Day.AddDays(3));
            foreach (var employee in s_staff)
                Assert.Equal("PT2H30M", Assert.IsType<TimeAccountTransaction>(BocifModel.Current.ResourceMemberships.Get(Membership(employee).Id.ToInternalIdentifier().Value, period, "workday/manualaccounttransaction").Workdays.SelectMany(w => w.ManualTransactions.EmptyIfNull()).Single()).Amount);
        }

        // The event log, filtered by employee number, lists that employee's entries (her hire) only.
        [Fact]
        public void EventLog_ListsEntriesFilteredByEmployee()
        {
            var log = new EventLogWindowViewModel(null);
            LicensedServerTests.Wait(log);
            log.FilterEmployeeNumber = "3502";
            log.RefreshCommand.Execute(null);
            LicensedServerTests.Wait(log);
            Assert.NotEmpty(log.EventLogs);
            Assert.All(log.EventLogs, e => Assert.Equal("3502", e.Employee.EmployeeNumber));
        }

        // A seasonal schedule saved as the editor saves it is listed, and the list's delete removes it.
        [Fact]
        public void SeasonalSchedule_IsListedAndDeleted()
        {
            var schedule = new SeasonalScheduleViewModel(null) { Name = "Sommar" };
            BocifModel.Current.PlannedSchedules.Create(schedule.ToSeasonalSchedule(), ViewPeriod.Now, new Dictionary<string, string> { { "allowOverwrite", "false" } });
            var list = new SchedulesListViewModel(null);
            LicensedServerTests.Wait(list);
            int id = list.Schedules.Single(s => s.Value == "Sommar").Key;
            list.DeleteScheduleCommand.Execute(id);
            LicensedServerTests.Wait(list);
            Assert.DoesNotContain(BocifModel.Current.PlannedSchedules.GetAll(), s => s.Name == "Sommar");
        }

        // A contract file opened in setup is imported with its chosen contract.
        [Fact]
        public void Setup_ImportsAContractFile()
        {
            var organization = new Organization
            {
                Schedules = new OrganizationScheduleCollection { NamedPeriods = new NamedPeriod[0], Intervals = new ScheduleIntervalType[0], Items = new PlannedSchedule[] { new SeasonalScheduleViewModel(null) { Name = "Vinter" }.ToSeasonalSchedule() } },
                Accounts = new AccountGroup[0],
                Contracts = new ContractCollection { SalaryPeriods = new SalaryPeriod[0], Contract = new[] { new Contract { Name = "Importerat", Type = "Basavtal", Rules = new ContractRule[0] } } }
            };
            string file = Path.Combine(Path.GetTempPath(), "contract-" + Guid.NewGuid().ToString("N") + ".xml");
            new ResourceSerializer().Serialize(organization, File.Create(file), System.Text.Encoding.UTF8, null);
            var setup = new SetupViewModel(null);
            // The list of contracts to download is not to be had here.
            while (setup.IsBusy)
                Thread.Sleep(100);
            setup.ClearExceptionCommand.Execute(null);
            // What OpenFile does with the file the open dialog gives (it reports a failure in a WPF MessageBox, so it does not load here).
            var imported = new ResourceSerializer().Deserialize<Organization>(XDocument.Load(file).Root.ToString());
            typeof(SetupViewModel).GetField("_importedOrganization", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setup, imported);
            typeof(SetupViewModel).GetMethod("SetupGUI", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(setup, new object[] { imported });
            setup.Contracts.Single().IsSelected = true;
            setup.ImportContractCommand.Execute(null);
            LicensedServerTests.Wait(setup);
            Assert.Contains("- Contract Importerat created", setup.StatusInfo);
            Assert.Contains(BocifModel.Current.Contracts.GetAll(), c => c.Name == "Importerat");
            File.Delete(file);
        }

        // A contract file without planned schedules is imported with its chosen contract too.
        [Fact]
        public void Setup_ImportsAContractFileWithoutPlannedSchedules()
        {
            var imported = new Organization
            {
                Schedules = new OrganizationScheduleCollection { NamedPeriods = new NamedPeriod[0], Intervals = new ScheduleIntervalType[0] },
                Accounts = new AccountGroup[0],
                Contracts = new ContractCollection { SalaryPeriods = new SalaryPeriod[0], Contract = new[] { new Contract { Name = "Utan scheman", Type = "Basavtal", Rules = new ContractRule[0] } } }
            };
            var setup = new SetupViewModel(null);
            while (setup.IsBusy)
                Thread.Sleep(100);
            setup.ClearExceptionCommand.Execute(null);
            typeof(SetupViewModel).GetField("_importedOrganization", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setup, imported);
            typeof(SetupViewModel).GetMethod("SetupGUI", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(setup, new object[] { imported });
            setup.Contracts.Single().IsSelected = true;
            setup.ImportContractCommand.Execute(null);
            LicensedServerTests.Wait(setup);
            Assert.Contains(BocifModel.Current.Contracts.GetAll(), c => c.Name == "Utan scheman");
        }

        // The header's message control is 118's (121 has none of its own), made as the header makes it: the signed-in user's unread
        // messages, and inquiries opened.
        [Fact]
        public void Header_MessageControlIs118s()
        {
            Assert.Null(typeof(SetupViewModel).Assembly.GetType("LanvoTo.Client.Advanced.MessageControlViewModel"));
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "ada", Password = "Ada-3501" });
            var messages = new LanvoTo.WebTime.ViewModels.MessageControlViewModel(null, true);
            LicensedServerTests.Wait(messages);
            Assert.NotNull(messages.Status);
            Assert.Equal(0, messages.UnreadMessages);
            Assert.True(messages.OpenInquiryMessagesCommand.CanExecute(null));
        }

        // The window's footer names the signed-in user's employee.
        [Fact]
        public void Footer_NamesTheSignedInEmployee()
        {
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "ada", Password = "Ada-3501" });
            var footer = new FooterViewModel(null);
            LicensedServerTests.Wait(footer);
            CurrentEmployee.SetCurrentEmployee(null);
            Assert.Equal("Al, Ada", footer.UserName);
        }
    }
}
