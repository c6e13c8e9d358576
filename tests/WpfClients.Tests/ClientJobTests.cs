using System;
using System.Collections.Generic;
using System.Linq;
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
			for (int i = 0; i < 300 && !done(); i++)
				Thread.Sleep(100);
			Assert.True(done());
		}

		[Fact]
		public void Recalculator_puts_each_selected_employee_with_recalculate_for_the_range_and_retries_a_failure()
		{
			var server = new BocifStandIn(10370);
			server.Failures["/6?"] = 1;
			BocifModel.Create(new BocifModelSettings { IdentificationType = IdentificationType.BasicAuthentication, Username = "anna", Password = "secret", Uri = server.BaseUri });
			var employees = new List<RecalculatorEmployee> { new RecalculatorEmployee { Id = 5, Name = "A" }, new RecalculatorEmployee { Id = 6, Name = "B" } };
			var calculated = new List<int>();
			var handler = new RecalculatorHandler(employees, new ViewPeriod(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)));
			handler.EmployeeCalculated += (s, e) => { lock (calculated) calculated.Add(e.Employee.Id); };
			handler.Start();
			Wait(() => { lock (calculated) return calculated.Count == 2; });

			Assert.Equal(new[] { 5, 6 }, calculated);
			var puts = server.Requests.Where(r => r.StartsWith("PUT ")).ToList();
			// the second employee's first call failed and was sent again
			Assert.Equal(new[] { "5", "6", "6" }.Select(id => "PUT employee;recalculate=true/" + id + "?t=20240301-20240331"), puts);
		}

		[Fact]
		public void Regomatic_sweeps_registrations_in_then_out_and_counts_successes_and_failures()
		{
			var server = new BocifStandIn(10371);
			Func<string, Employee> employee = n => new Employee { Id = new[] { new Identifier { Value = n } }, Name = new EmployeeName("F" + n, "", "L" + n), Employments = new[] { new Employment() } };
			server.Answers["employee"] = new[] { employee("1"), employee("2"), new Employee { Id = new[] { new Identifier { Value = "3" } }, Name = new EmployeeName("F3", "", "L3") } };
			// employee 2's registrations are refused
			server.Refuse = (path, r) => r is Registration && ((Registration)r).Employee.Id[0].Value == "2";

			var registrator = new Registrator { Uri = server.BaseUri.ToString(), Username = "anna", Password = "secret", ThreadCount = 1, Delay = TimeSpan.FromMilliseconds(1), Jitter = TimeSpan.Zero, StartDate = new DateTime(2024, 3, 4) };
			registrator.LoadEmployeesCommand.Execute(null);
			Wait(() => registrator.Employees.Count == 2);
			registrator.StartRegisteringCommand.Execute(null);
			Wait(() => server.Received.Count >= 4);
			registrator.StopRegisteringCommand.Execute(null);
			Thread.Sleep(100);

			var times = server.Received.Cast<Registration>().Take(4).Select(r => r.Employee.Id[0].Value + " " + r.Time.ToString("dd HH:mm")).ToList();
			Assert.Equal(new[] { "1 04 08:00", "1 04 17:00", "1 05 08:00", "1 05 17:00" }, times);
			Assert.True(registrator.FailedRegistrations >= 3);
			Assert.True(registrator.SuccededRegistrations >= 4);
			Assert.Equal(registrator.SuccededRegistrations + registrator.FailedRegistrations, registrator.TotalRegistrations);
		}
	}
}
