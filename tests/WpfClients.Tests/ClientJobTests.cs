using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using Recalculator;
using Regomatic;
using Xunit;

namespace WpfClients.Tests
{
	/// <summary>
	/// The WPF programs' jobs from their view models and handlers (no window) to their REST calls,
	/// against 029's REST server with a recording handler on ports 10370-10379.
	/// </summary>
	public class ClientJobTests
	{
		static void Wait(Func<bool> done)
		{
			// Polls every 100 ms for at most 300 tries, about 30 seconds, then asserts once more
			// so that a timeout fails the test.
			for (int i = 0; i < 300 && !done(); i++)
				Thread.Sleep(100);
			Assert.True(done());
		}

		[Fact]
		public void Recalculator_puts_each_selected_employee_with_recalculate_for_the_range_and_retries_a_failure()
		{
			var server = new BocifStandIn(10370);
			// The key "/6?" matches only employee 6's path, and a count of 1 makes its first PUT
			// fail once.
			server.Failures["/6?"] = 1;
			BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.BasicAuthentication, Username = "anna", Password = "secret", Uri = server.BaseUri });
			var employees = new List<RecalculatorEmployee> { new RecalculatorEmployee { Id = 5, Name = "A" }, new RecalculatorEmployee { Id = 6, Name = "B" } };
			var calculated = new List<int>();
			// The view period shows up in each PUT's query as t=start-end, with both dates in
			// yyyyMMdd form.
			var handler = new RecalculatorHandler(employees, new ViewPeriod(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)));
			handler.EmployeeCalculated += (s, e) => { lock (calculated) calculated.Add(e.Employee.Id); };
			handler.Start();
			Wait(() => { lock (calculated) return calculated.Count == 2; });

			// Both employees are reported in list order, even though employee 6's first call
			// failed.
			Assert.Equal(new[] { 5, 6 }, calculated);
			var puts = server.Requests.Where(r => r.StartsWith("PUT ")).ToList();
			// the second employee's first call failed and was sent again
			Assert.Equal(new[] { "5", "6", "6" }.Select(id => "PUT employee;recalculate=true/" + id + "?t=20240301-20240331"), puts);
		}

		[Fact]
		public void Recalculator_goes_on_with_the_next_employee_when_one_fails_every_attempt()
		{
			var server = new BocifStandIn(10376);
			// Five failures are set for employee 5; the test expects it never to be reported while
			// employee 6 still is.
			server.Failures["/5?"] = 5;
			BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.BasicAuthentication, Username = "anna", Password = "secret", Uri = server.BaseUri });
			var employees = new List<RecalculatorEmployee> { new RecalculatorEmployee { Id = 5, Name = "A" }, new RecalculatorEmployee { Id = 6, Name = "B" } };
			var calculated = new List<int>();
			var handler = new RecalculatorHandler(employees, new ViewPeriod(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)));
			handler.EmployeeCalculated += (s, e) => { lock (calculated) calculated.Add(e.Employee.Id); };
			handler.Start();
			Wait(() => { lock (calculated) return calculated.Count == 1; });

			Assert.Equal(new[] { 6 }, calculated);
		}

		[Fact]
		public void Regomatic_sweeps_registrations_in_then_out_and_counts_successes_and_failures()
		{
			var server = new BocifStandIn(10371);
			// Employees 1 and 2 have an employment and employee 3 has none, and the wait below
			// expects only two employees to load.
			Func<string, Employee> employee = n => new Employee { Id = new[] { new Identifier { Value = n } }, Name = new EmployeeName("F" + n, "", "L" + n), Employments = new[] { new Employment() } };
			server.Answers["employee"] = new[] { employee("1"), employee("2"), new Employee { Id = new[] { new Identifier { Value = "3" } }, Name = new EmployeeName("F3", "", "L3") } };
			// employee 2's registrations are refused
			server.Refuse = (path, r) => r is Registration && ((Registration)r).Employee.Id[0].Value == "2";

			// With one thread, a 1 ms delay and no jitter, the sweep runs quickly and, as asserted
			// below, in time order from the start date.
			var registrator = new Registrator { Uri = server.BaseUri.ToString(), Username = "anna", Password = "secret", ThreadCount = 1, Delay = TimeSpan.FromMilliseconds(1), Jitter = TimeSpan.Zero, StartDate = new DateTime(2024, 3, 4) };
			registrator.LoadEmployeesCommand.Execute(null);
			Wait(() => registrator.Employees.Count == 2);
			registrator.StartRegisteringCommand.Execute(null);
			// Refused registrations are never stored, so the first four received are expected to
			// be employee 1's entry at 08:00 and exit at 17:00 on two consecutive days.
			Wait(() => server.Received.Count >= 4);
			registrator.StopRegisteringCommand.Execute(null);
			// The pause gives calls already sent time to be counted before the totals are checked.
			Thread.Sleep(100);

			var times = server.Received.Cast<Registration>().Take(4).Select(r => r.Employee.Id[0].Value + " " + r.Time.ToString("dd HH:mm")).ToList();
			Assert.Equal(new[] { "1 04 08:00", "1 04 17:00", "1 05 08:00", "1 05 17:00" }, times);
			// Counts are only lower bounds because registering may run past the four awaited, but
			// the total must still equal successes plus failures.
			Assert.True(registrator.FailedRegistrations >= 3);
			Assert.True(registrator.SuccededRegistrations >= 4);
			Assert.Equal(registrator.SuccededRegistrations + registrator.FailedRegistrations, registrator.TotalRegistrations);
		}
	}
}

namespace WpfClients.Tests
{
	/// <summary>
	/// 025 (SimTime): its view models are internal to the program, so they are reached by reflection.
	/// </summary>
	public class SimTimeJobTests
	{
		/// <summary>
		/// Get, Set and Run reach properties of any visibility by reflection, so the internal view
		/// models can be driven without referring to their types.
		/// </summary>
		static object Get(object o, string name) { return o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o, null); }
		static void Set(object o, string name, object value) { o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value, null); }
		static void Run(object o, string command) { ((System.Windows.Input.ICommand)Get(o, command)).Execute(null); }

		static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 300 && !done(); i++)
				Thread.Sleep(100);
			Assert.True(done());
		}

		[Fact]
		public void SimTime_creates_test_employees_and_registers_them_on_their_schedule()
		{
			var server = new BocifStandIn(10372);
			Func<string, Identifier[]> id = v => new[] { new Identifier { Value = v } };
			// The server holds one existing employee plus a unit, a contract and a weekly schedule
			// with distinct ids 10, 20 and 30, so the references of the created employees can be
			// checked.
			server.Answers["employee"] = new[] { new Employee { Id = id("1"), EmployeeNumber = "1", Created = new DateTime(2020, 1, 1) } };
			server.Answers["organizationalunit"] = new[] { new OrganizationalUnit { Id = id("10"), Name = "Unit", Path = new string[0], SubUnits = new OrganizationalUnit[0] } };
			server.Answers["contract"] = new[] { new Contract { Id = id("20"), Name = "Contract" } };
			server.Answers["plannedschedule"] = new PlannedSchedule[] { new WeeklySchedule { Id = id("30"), Name = "Week" } };

			// The internal view model is built through reflection with a single null constructor
			// argument.
			var simulation = Activator.CreateInstance(Assembly.Load("SimTime").GetType("SimTime.ViewModels.SimulationViewModel"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null);
			var login = Get(simulation, "LoginViewModel");
			Set(login, "ServerUri", server.BaseUri.ToString());
			Set(login, "Username", "anna");
			Set(login, "Password", "secret");
			Run(login, "ConnectCommand");
			// Connecting completes in the background, so the test waits for the group view model
			// and then for its three lists.
			Wait(() => Get(simulation, "EmployeeGroupViewModel") != null);
			var groups = Get(simulation, "EmployeeGroupViewModel");
			Wait(() => Get(groups, "Contracts") != null && Get(groups, "Schedules") != null && Get(groups, "OrganizationalUnits") != null);
			Assert.Equal("Online", Get(login, "Status"));
			Set(groups, "SelectedContract", ((System.Collections.IEnumerable)Get(groups, "Contracts")).Cast<object>().Single());
			Set(groups, "SelectedSchedule", ((System.Collections.IEnumerable)Get(groups, "Schedules")).Cast<object>().Single());
			Set(groups, "NumberOfEmployees", 2);
			Run(groups, "CreateEmployeeGroupCommand");

			// two employees created, each employed on the contract with the weekly schedule in the unit
			var created = server.Received.OfType<Employee>().ToList();
			Assert.Equal(2, created.Count);
			Assert.All(created, e => Assert.Equal("20", e.Employments[0].Contract.Id[0].Value));
			Assert.All(created, e => Assert.Equal("30", ((WeeklySchedule)e.Employments[0].ResourceMemberships[0].PlannedSchedule.Attendance.Item).Id[0].Value));
			Assert.All(created, e => Assert.Equal("10", e.Employments[0].ResourceMemberships[0].OrganizationalUnit.Id[0].Value));

			// the session: the listed groups' employees (the server's N/A group holds employee 1) stamp in at their first
			// scheduled start and out at the last end; a membership of no listed employee stamps nothing
			var day = new DateTime(2024, 3, 4);
			Func<string, string, ResourceMembership> membership = (empId, number) => new ResourceMembership
			{
				Employment = new Employment { Employee = new Employee { Id = id(empId), EmployeeNumber = number } },
				Workdays = new[] { new Workday { Date = day, Schedule = new[] { new ScheduleInterval { Start = day.AddHours(8), End = day.AddHours(12) }, new ScheduleInterval { Start = day.AddHours(13), End = day.AddHours(17) } } } }
			};
			// The created employees' memberships carry their employee numbers under ids 41 and 42,
			// and those ids are what their stamps report; membership 9 matches no listed employee.
			server.Answers["resourcemembership"] = new[] { membership("1", "1"), membership("9", "9"), membership("41", created[0].EmployeeNumber), membership("42", created[1].EmployeeNumber) };
			// A zero random offset places the stamps exactly at the first scheduled start, 08:00,
			// and the last end, 17:00.
			Set(Get(simulation, "SimulationSettingsViewModel"), "RandomRegistrationOffset", 0);
			Set(simulation, "SimulationDate", day);
			Run(simulation, "RunSimulationCommand");
			// Six stamps are expected: an entry and an exit for each of employees 1, 41 and 42.
			Wait(() => (int)Get(simulation, "SucceededRegistrations") == 6);

			// Sorting the "id type time" strings makes the check independent of the order in which
			// registrations arrived.
			var stamps = server.Received.OfType<Registration>().Select(r => r.Employee.Id[0].Value + " " + r.Type + " " + r.Time.ToString("HH:mm")).OrderBy(s => s);
			Assert.Equal(new[] { "1 Entry 08:00", "1 Exit 17:00", "41 Entry 08:00", "41 Exit 17:00", "42 Entry 08:00", "42 Exit 17:00" }, stamps);
			Assert.Equal(0, (int)Get(simulation, "FailedRegistrations"));
		}
	}
}
