using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace Bocif.Resources.Tests
{
	/// <summary>Payroll and import configuration, projects, terminals, rights, search/log/time.</summary>
	[Collection("server")]
	public class ResourceTests
	{
		readonly Server server;
		public ResourceTests(Server server) { this.server = server; }

		[Fact]
		public void Payroll_and_import_system_types_come_from_their_managers_and_systems_are_stored()
		{
			HttpClient http = server.Client();
			Assert.Contains("PAXML Lön", Server.Get("PayrollSystemType").Text);
			Assert.Contains("TextFile Import", Server.Get("ImportSystemType").Text);
			var payroll = new Rest<PayrollSystem>(http, "payrollsystem");
			// With an account code on an account of the time account domain.
			new AccountClient(http).Create(new TimeAccount { Name = "Mertid", Group = "Lön", Domain = AccountDomain.ReservedTimeAccountDomain, Resolution = TimeAccountResolution.Hour, ResolutionSpecified = true });
			payroll.Create(new PayrollSystem { Name = "Lön Norr", Type = "PAXML Lön", IsActive = true, IsActiveSpecified = true, AccountCodes = new[] { new PayrollAccountCode { Code = "331", Unit = PayrollAccountCodeUnit.Hour, UnitSpecified = true,
				Period = PayrollAccountCodePeriod.All, PeriodSpecified = true, Account = new Account { Name = "Mertid", Group = "Lön" } } } });
			PayrollSystem stored = payroll.GetAll("payrollaccountcode/account").Single(p => p.Name == "Lön Norr");
			Assert.Equal("PAXML Lön", stored.Type);
			Assert.Equal("Mertid", stored.AccountCodes.Single(c => c.Code == "331").Account.Name);
			// Changed: renamed and made inactive.
			payroll.Update(new PayrollSystem { Name = "Lön Nord", Type = "PAXML Lön", IsActive = false, IsActiveSpecified = true }, stored.Id[0].Value);
			Assert.False(payroll.GetAll().Single(p => p.Name == "Lön Nord").IsActive);
			var import = new Rest<ImportSystem>(http, "importsystem");
			import.Create(new ImportSystem { Name = "Filimport", Type = "TextFile Import", IsActive = true, IsActiveSpecified = true });
			Assert.Equal("TextFile Import", import.GetAll().Single(p => p.Name == "Filimport").Type);
		}

		[Fact]
		public void Salary_period_is_stored_as_its_calendar_period()
		{
			var periods = new Rest<SalaryPeriod>(server.Client(), "salaryperiod");
			Func<CalendarEventIndexOrder, int, CalendarEvent> month = (order, number) => new CalendarEvent(1, order, new CalendarEventUnit(), new CalendarEventInterval(number, CalendarEventType.Month));
			periods.Create(new SalaryPeriod { Name = "Vårperiod", Period = new CalendarPeriod { Start = month(CalendarEventIndexOrder.FromStart, 3), End = month(CalendarEventIndexOrder.FromEnd, 5) } });
			SalaryPeriod stored = periods.GetAll().Single(p => p.Name == "Vårperiod");
			Assert.Equal(CalendarEventType.Month, stored.Period.Start.Interval.ItemElementName);
			Assert.Equal(new[] { 3, 5 }, new[] { Convert.ToInt32(stored.Period.Start.Interval.Item), Convert.ToInt32(stored.Period.End.Interval.Item) });
		}

		// A change that carries only a new period keeps the stored name.
		[Fact]
		public void Salary_period_keeps_its_name_when_only_its_period_changes()
		{
			var periods = new Rest<SalaryPeriod>(server.Client(), "salaryperiod");
			Func<CalendarEventIndexOrder, int, CalendarEvent> month = (order, number) => new CalendarEvent(1, order, new CalendarEventUnit(), new CalendarEventInterval(number, CalendarEventType.Month));
			periods.Create(new SalaryPeriod { Name = "Höstperiod", Period = new CalendarPeriod { Start = month(CalendarEventIndexOrder.FromStart, 9), End = month(CalendarEventIndexOrder.FromEnd, 11) } });
			Identifier[] ids = periods.GetAll().Single(p => p.Name == "Höstperiod").Id;
			string id = ids[0].Value;
			periods.Update(new SalaryPeriod { Id = ids, Period = new CalendarPeriod { Start = month(CalendarEventIndexOrder.FromStart, 8), End = month(CalendarEventIndexOrder.FromEnd, 11) } }, id);
			SalaryPeriod stored = periods.GetAll().Single(p => p.Id[0].Value == id);
			Assert.Equal("Höstperiod", stored.Name);
			Assert.Equal(8, Convert.ToInt32(stored.Period.Start.Interval.Item));
		}

		// A personnel ledger created without a start date is listed like one with a start date.
		[Fact]
		public void Personnel_ledger_without_a_start_date_is_listed()
		{
			var ledgers = new Rest<PersonnelLedger>(server.Client(), "personnelledger");
			ledgers.Create(new PersonnelLedger { Name = "PL-31", Description = "Kajen", Company = new Company { Id = server.Company } });
			Assert.Contains(ledgers.GetAll(), l => l.Name == "PL-31");
		}

		// Asked for the latest registration of an employee (as the touch client asks), the ledger gives the latest one.
		[Fact]
		public void Latest_personnel_ledger_registration_of_an_employee_is_the_latest()
		{
			new Rest<PersonnelLedger>(server.Client(), "personnelledger").Create(new PersonnelLedger { Name = "PL-32", Description = "Verkstaden", Company = new Company { Id = server.Company } });
			var ledger = new Identifier { Value = server.Data().PersonnelLedger.Load(l => l.Name == "PL-32").Single().Id.Value.ToString() };
			var registrations = new PersonnelLedgerRegistrationClient(server.Client());
			foreach (DateTime time in new[] { new DateTime(2026, 3, 2, 7, 0, 0), new DateTime(2026, 3, 5, 7, 0, 0) })
				registrations.Create(new PersonnelLedgerRegistration { Employee = new Employee { Id = server.Anna }, PersonnelLedgerId = ledger, Time = time, TimeSpecified = true });
			PersonnelLedgerRegistration latest = registrations.GetAll(Server.From2026, null, new Dictionary<string, string> { { "getlatest", "true" }, { "empId", server.Anna[0].Value } }).Single();
			Assert.Equal(new DateTime(2026, 3, 5, 7, 0, 0), latest.Time);
		}

		[Fact]
		public void Payroll_transaction_details_are_stored_and_read_back()
		{
			var transactions = new PayrollTransactionClient(server.Client());
			transactions.Create(new PayrollTransaction { PayrollCreated = new DateTime(2026, 12, 1, 8, 0, 0), From = new DateTime(2026, 11, 1), To = new DateTime(2026, 12, 1),
				Details = new[] { new PayrollTransactionDetails { EmployeeId = server.Anna[0], OrganizationalUnitId = server.Lager[0], AccountId = new Identifier { Value = "7" }, Amount = "PT7H30M", WageType = "310",
					From = new DateTime(2026, 11, 3), To = new DateTime(2026, 11, 4) } } });
			PayrollTransaction stored = transactions.GetAll(new ViewPeriod(new DateTime(2026, 1, 1), new DateTime(2027, 1, 1))).Single(t => t.From == new DateTime(2026, 11, 1));
			PayrollTransactionDetails details = stored.Details.Single();
			Assert.Equal("310", details.WageType);
			Assert.Equal("PT7H30M", details.Amount);
			Assert.Equal(server.Anna[0].Value, details.EmployeeId.Value);
		}

		[Fact]
		public void Project_tree_with_activities_is_stored_under_its_unit()
		{
			HttpClient http = server.Client();
			var items = new ActivityItemClient(http);
			items.Create(new ActivityItem { Name = "Rivning", StartTime = new DateTime(2026, 1, 1), StartTimeSpecified = true, EndTime = new DateTime(2027, 12, 31), EndTimeSpecified = true });
			items.Create(new ActivityItem { Name = "Målning", StartTime = new DateTime(2026, 1, 1), StartTimeSpecified = true, EndTime = new DateTime(2027, 12, 31), EndTimeSpecified = true });
			Func<string, Activity> activity = name => new Activity { ActivityItem = new ActivityItem { Id = items.GetAll().Single(i => i.Name == name).Id, Name = name } };
			var projects = new ProjectClient(http);
			projects.Create(new Project { Name = "Ombyggnad", OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				RootActivity = new Activity { Project = new Project { Name = "Ombyggnad" }, SubActivities = new[] { activity("Rivning"), activity("Målning") } } });
			// Activities come with the project when its unit is included too.
			Project stored = projects.GetAll("activity|organizationalunit").Single(p => p.Name == "Ombyggnad");
			Assert.Equal("Lager", stored.OrganizationalUnit.Name);
			Activity root = stored.Activities.Single();
			Assert.Equal(new[] { "Målning", "Rivning" }, root.SubActivities.Select(a => a.Name).OrderBy(n => n).ToArray());
			Assert.All(root.SubActivities, a => Assert.Equal(root.Id[0].Value, a.ParentActivity.Id[0].Value));

			// Progress reported on an activity by an employee for a day.
			var progress = new ActivityProgressClient(http);
			progress.Create(new ActivityProgress { Item = new Activity { Id = root.SubActivities.Single(a => a.Name == "Rivning").Id }, ResourceMembership = new ResourceMembership { Id = Server.Id(server.AnnaResource) },
				StartOrTime = new DateTime(2026, 12, 2, 8, 0, 0), End = new DateTime(2026, 12, 2, 10, 0, 0), EndSpecified = true, IsManualTransaction = true, IsManualTransactionSpecified = true, TimeAmount = "PT2H" });
			ActivityProgress listed = new ResourceMembershipClient(http).Get(server.AnnaResource.ToString(), new ViewPeriod(new DateTime(2026, 12, 1), new DateTime(2026, 12, 8)), "activityprogress").ActivityProgresses.Single();
			Assert.Equal(new DateTime(2026, 12, 2, 8, 0, 0), listed.StartOrTime);
			Assert.Equal("PT2H", listed.TimeAmount);
		}

		[Fact]
		public void Activity_progress_naming_a_project_by_terminal_code_is_registered_on_its_root_activity()
		{
			HttpClient http = server.Client();
			var items = new ActivityItemClient(http);
			items.Create(new ActivityItem { Name = "Slipning", TerminalCode = "Re1", StartTime = new DateTime(2026, 1, 1), StartTimeSpecified = true, EndTime = new DateTime(2027, 12, 31), EndTimeSpecified = true });
			var projects = new ProjectClient(http);
			projects.Create(new Project { Name = "Renovering", TerminalCode = "Re", OrganizationalUnit = new OrganizationalUnit { Id = server.Lager }, RootActivity = new Activity { Project = new Project { Name = "Renovering" },
				SubActivities = new[] { new Activity { ActivityItem = new ActivityItem { Id = items.GetAll().Single(i => i.Name == "Slipning").Id, Name = "Slipning" } } } } });
			Activity root = projects.GetAll("activity").Single(p => p.Name == "Renovering").Activities.Single();
			int bo = int.Parse(server.Bo[0].Value);
			int resource = server.Data().ResourceMembershipOID.LoadSingleOrNull(o => o.Oid_EmploymentOrNull.EmpId == bo).Id.Value;
			DateTime start = new DateTime(2026, 10, 5, 8, 0, 0);
			// An activity without id or item stands for its project, here named by the project's terminal code only.
			new ActivityProgressClient(http).Create(new ActivityProgress { Item = new Activity { Project = new Project { TerminalCode = "Re" } }, ResourceMembership = new ResourceMembership { Id = Server.Id(resource) }, StartOrTime = start });
			Assert.Equal(int.Parse(root.Id[0].Value), server.Data().ProjectReporting.LoadSingleOrNull(o => o.ResourceMembershipOId == resource & o.From == start).ActivityId);
		}

		// The project statistics of a unit list the employee of the unit who reported progress on an activity.
		[Fact]
		public void Project_statistics_of_a_unit_list_its_employee_reporting_progress()
		{
			HttpClient http = server.Client();
			var items = new ActivityItemClient(http);
			items.Create(new ActivityItem { Name = "Lastning", StartTime = new DateTime(2026, 1, 1), StartTimeSpecified = true, EndTime = new DateTime(2027, 12, 31), EndTimeSpecified = true });
			var projects = new ProjectClient(http);
			projects.Create(new Project { Name = "Flytt", OrganizationalUnit = new OrganizationalUnit { Id = server.Lager }, RootActivity = new Activity { Project = new Project { Name = "Flytt" },
				SubActivities = new[] { new Activity { ActivityItem = new ActivityItem { Id = items.GetAll().Single(i => i.Name == "Lastning").Id, Name = "Lastning" } } } } });
			string loading = projects.GetAll("activity").Single(p => p.Name == "Flytt").Activities.Single().SubActivities.Single().Id[0].Value;
			int bo = int.Parse(server.Bo[0].Value);
			int resource = server.Data().ResourceMembershipOID.LoadSingleOrNull(o => o.Oid_EmploymentOrNull.EmpId == bo).Id.Value;
			new ActivityProgressClient(http).Create(new ActivityProgress { Item = new Activity { Id = Server.Id(int.Parse(loading)) }, ResourceMembership = new ResourceMembership { Id = Server.Id(resource) },
				StartOrTime = new DateTime(2026, 11, 3, 8, 0, 0), End = new DateTime(2026, 11, 3, 10, 0, 0), EndSpecified = true, IsManualTransaction = true, IsManualTransactionSpecified = true, TimeAmount = "PT2H" });
			Project statistics = projects.GetAll(new ViewPeriod(new DateTime(2026, 11, 1), new DateTime(2026, 12, 1)), "activity/activityprogress/resourcemembership/employment/employee", null,
				new Dictionary<string, string> { { "isStatisticsQuery", "true" }, { "sortOnOuIds", server.Lager[0].Value } }).Single(p => p.Name == "Flytt");
			Activity reported = statistics.Activities.Single().SubActivities.Single(a => a.Id[0].Value == loading);
			Assert.Equal(server.Bo[0].Value, reported.Employees.Single().Employee.Id[0].Value);
		}

		[Fact]
		public void Calc_engines_are_listed_without_their_interval_type_references()
		{
			Server.Reply reply = Server.Get("CalcEngine");
			Assert.Equal(HttpStatusCode.OK, reply.Status);
			Assert.Contains("CalcEngine", reply.Text);
		}

		[Fact]
		public void Terminal_is_stored_with_its_serial_number()
		{
			// Anna may register on the unit's terminals (with her card, seeded).
			new Rest<Permission>(server.Client(), "permission").Create(new Permission { Item = new Employee { Id = server.Anna }, OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				Rights = new RightsGroup { Name = "Terminal", Granted = new[] { RightsAttribute.Terminal_Register } } });
			var terminals = new Rest<TimeRTerminal>(server.Client(), "terminal");
			terminals.Create(new TimeRTerminal { OrganizationalUnit = new OrganizationalUnit { Id = server.Lager }, TerminalNumber = 7, TerminalNumberSpecified = true,
				SerialNumber = 40711, SerialNumberSpecified = true, TerminalType = "TimeR", Description = "Entrén", TimeZone = new TimeRTimeZone { Name = "Stockholm", TimeZone = "W. Europe Standard Time" } });
			// Found by its serial number ("#<serial>"), with its time zone, the default base settings and the allowed employees by contract.
			TimeRTerminal stored = terminals.Get("#40711", "terminaltimezone|terminalcontractgroup/contract");
			Assert.Equal("Entrén", stored.Description);
			Assert.Equal("Stockholm", stored.TimeZone.Name);
			Assert.Equal(20000, stored.BaseParameters.HeartBeatTime);
			TerminalContractGroup group = stored.ContractGroups.Single();
			Assert.Equal("Basavtal", group.Contract.Name);
			Assert.Equal("C1001", group.Resources.Single().Employment.Employee.Identification);
		}

		[Fact]
		public void Cost_centre_registration_without_a_time_starts_at_the_current_time_of_a_request_zone_in_summer_time()
		{
			// A zone that keeps summer time today, while the server's zone (UTC here) has none.
			TimeZoneInfo zone = new[] { "Europe/Stockholm", "Australia/Sydney" }.Select(TimeZoneInfo.FindSystemTimeZoneById).First(z => z.IsDaylightSavingTime(DateTime.UtcNow));
			var request = (HttpWebRequest)WebRequest.Create(Server.Prefix + "costcentreregistration");
			request.Method = "POST";
			request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Server.User + ":" + Server.Password));
			request.Headers["TimeZone-Id"] = zone.Id;
			request.ContentType = "application/xml; charset=utf-8";
			byte[] body = System.Text.Encoding.UTF8.GetBytes("<CostCentreRegistration xmlns=\"http://www.lanvoto.se/2008/webTime\"><Employee><Id>" + server.Bo[0].Value + "</Id></Employee></CostCentreRegistration>");
			using (System.IO.Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
			using (request.GetResponse()) { }
			DateTime expected = TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone);
			int bo = int.Parse(server.Bo[0].Value);
			DateTime stored = server.Data().CostCentreRegistration.Load(c => c.EmpId == bo).Single().Time;
			Assert.True(Math.Abs((stored - expected).TotalMinutes) < 2, stored + " is not the time in " + zone.Id + ", " + expected);
		}

		[Fact]
		public void Role_assigned_on_a_unit_answers_the_permission_check_for_its_rights_only()
		{
			HttpClient http = server.Client();
			new Rest<Permission>(http, "permission").Create(new Permission { Item = new Employee { Id = server.Anna }, OrganizationalUnit = new OrganizationalUnit { Id = server.Lager },
				Rights = new RightsGroup { Name = "Läsare", Granted = new[] { RightsAttribute.Employee_Read } } });
			Assert.Contains(new Rest<RightsGroup>(http, "rightsgroup").GetAll(), g => g.Name == "Läsare");
			var arguments = new Dictionary<string, string> { { "employeeid", server.Bo[0].Value }, { "attributes", "Employee_Read,Employee_Delete" } };
			PermissionCheck[] checks = new PermissionCheckClient(new HttpClient(new Uri(Server.Prefix), "anna", "anna-pw")).GetAll(null, null, arguments);
			Assert.True(checks.Single(c => c.RightsAttribute == RightsAttribute.Employee_Read).HasPermission);
			Assert.False(checks.Single(c => c.RightsAttribute == RightsAttribute.Employee_Delete).HasPermission);
		}

		[Fact]
		public void Server_time_event_log_and_search_answer()
		{
			Assert.Contains("<ServerTime><Time>" + DateTime.UtcNow.ToString("yyyy-MM-dd"), Server.Get("ServerTime").Text);
			Assert.Contains("Berg", Server.Get("EventLog?t=20260101-20270101").Text);
			Assert.Contains("<Name>Lager</Name>", Server.Get("Search/Lager").Text);
			Assert.Contains("<LastName>Berg</LastName>", Server.Get("Search/Berg").Text);
		}
	}
}
