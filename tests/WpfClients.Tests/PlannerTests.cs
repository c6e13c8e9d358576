using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using master;
using Planner;
using PRITANEX.Shared.Orm;
using Xunit;

namespace WpfClients.Tests
{
	/// <summary>
	/// 021 (Planner) against the server host from the shipped configuration on the SQL Server stand-in, with this
	/// assembly's licence runtime (LicenseStandIn) in place of the licensing entry, and the service user 122 creates.
	/// </summary>
	public class PlannerTests
	{
		static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++)
				Thread.Sleep(100);
			Assert.True(done());
		}

		[Fact]
		public void Hourly_schedule_wraps_its_intervals()
		{
			var day = new DateTime(2024, 3, 10, 8, 0, 0);
			var schedule = new HourlySchedule(null, new[] { new HourlyScheduleInterval(day, day.AddHours(8), null, new ScheduleIntervalType { Id = 5.ToIdentifierArray(), Name = "Flex", Category = "Flex" }) });
			var interval = new HourlyScheduleViewModel(null, schedule).Intervals.Single();
			Assert.Equal(new object[] { day, day.AddHours(8), "Flex" }, new object[] { interval.Start, interval.End, interval.Type.Name });
		}

		[Fact]
		public void Planner_signs_in_and_lists_a_units_time_plans()
		{
			// The stand-in and the server run from this assembly's folder, which LanguageClientTests makes the domain's base.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(LanguageClientTests).TypeHandle);
			string dir = AppDomain.CurrentDomain.BaseDirectory, prefix = "http://localhost:10397/webtime/rest/", password = TsMasterConfig.ServiceUser.GeneratePassword();
			using (var standIn = new StandIn())
			{
				TsMasterConfig.ServiceUser.Create(new LanvoTo.Entities.LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString()), "webTime Service", "service", password);
				var serializer = new XmlSerializer(typeof(Hosts));
				Hosts hosts;
				using (var s = File.OpenRead(Path.Combine(dir, "WebTimeServer.xml")))
					hosts = (Hosts)serializer.Deserialize(s);
				hosts.m_databaseConnectionString = standIn.ConnectionString();
				hosts.m_tcpPort = 10396;
				hosts.m_tcpPortSpecified = true;
				hosts.m_httpPort = prefix;
				hosts.m_hostComponents[0].m_component.RemoveAll(c => c.m_fileName == "LanvoTo.Component.Licensing.dll" || c.m_fileName == "LanvoTo.Component.Workpass.dll");
				hosts.m_hostComponents[0].m_component.Insert(0, new XMLComponent { m_enabled = true, m_fileName = "WpfClients.Tests.dll", m_logLevel = Zalnebex.LanvoTo.Component.LogObject.Level.Info, m_parameters = "" });
				using (var s = File.Create(Path.Combine(dir, "planner.xml")))
					serializer.Serialize(s, hosts);
				MainWindowViewModel planner = null;
				var server = Process.Start(new ProcessStartInfo("mono", "WebTimeServer.exe planner.xml") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
				try
				{
					string output = "";
					server.OutputDataReceived += (s, e) => output += e.Data + "\n";
					server.BeginOutputReadLine();
					// As long as the other server tests give the start under load, and with what the server printed when it fails.
					for (int i = 0; i < 900 && !(output.Contains("HTTP Server REST started") || server.HasExited); i++)
						Thread.Sleep(100);
					Assert.True(output.Contains("HTTP Server REST started"), output);

					// A unit, a flex interval type, an employee of the unit, and a plan of this month for her.
					var model = BocifModel.Create(new BocifModelSettings { Uri = new Uri(prefix), Username = "service", Password = password });
					model.OrganizationalUnits.Create(new OrganizationalUnit { Name = "Butik", Subsidiary = new Subsidiary { Name = "AB" } });
					var unit = model.OrganizationalUnits.GetAll().Single(u => u.Name == "Butik");
					model.ScheduleIntervalType.Create(new ScheduleIntervalType { Name = "Flex", Category = "Flex" });
					var flex = model.ScheduleIntervalType.GetAll().Single(t => t.Name == "Flex");
					var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 10, 8, 0, 0);
					model.Employees.Create(new Employee { EmployeeNumber = "21", Name = new EmployeeName { FirstName = "Anna", LastName = "Plan" }, Login = new EmployeeLogin("anna", "anna-pw"),
						Employments = new[] { new Employment { EmploymentNumber = "21", ResourceMemberships = new[] { new ResourceMembership { OrganizationalUnit = new OrganizationalUnit { Id = unit.Id }, IsPrimary = true, IsPrimarySpecified = true, PlannedSchedule = new ResourcePlannedSchedule() } } } } },
						new ViewPeriod(day.AddMonths(-1), null));
					var anna = model.Employees.Get("@21");
					// She makes the plan: its creator is shown with it.
					model = BocifModel.Create(new BocifModelSettings { Uri = new Uri(prefix), Username = "anna", Password = "anna-pw" });
					model.TimePlan.Create(new TimePlan { Name = "Inventering", Start = day, StartSpecified = true, End = day.AddHours(8), EndSpecified = true, Employees = new[] { new Employee { Id = anna.Id } },
						Intervals = new[] { new TimePlanInterval { Start = day, StartSpecified = true, End = day.AddHours(8), EndSpecified = true, Type = new ScheduleIntervalType { Id = flex.Id } } } });
					BocifModel.Clear();

					// The constructor ends loading the unit's employments (GetEmploymentsInUnit), which Mono cannot compile: its
					// MessageBox is WPF's (no PresentationFramework here). The model is whole by then, so it is run on an allocated instance.
					planner = (MainWindowViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainWindowViewModel));
					Assert.IsType<FileNotFoundException>(Record.Exception(() => typeof(MainWindowViewModel).GetConstructor(Type.EmptyTypes).Invoke(planner, null)).InnerException);

					// The sign-in panel's fields and button; the unit tree and the month's plans (with the unit's employee) are listed.
					planner.ServerAddress = prefix;
					planner.UserName = "service";
					planner.Password = password;
					planner.LoginCommand.Execute(null);
					Wait(() => planner.Units != null && !planner.ShowLogin && !planner.IsBusy);
					Assert.False(planner.ShowInfoPopup, planner.InfoPopupText);
					Assert.Contains("Butik", planner.Units.Select(u => u.Name));
					var plan = planner.TimePlans.Single();
					Assert.Equal(new object[] { "Inventering", day, day.AddHours(8), "Flex", "Plan, Anna (21)" }, new object[] { plan.Name, plan.Start, plan.End, plan.Intervals.Single().Type.Name, plan.Employments.Single().Employee.ToString() });
				}
				finally
				{
					if (!server.HasExited) server.Kill();
					server.WaitForExit();
					// The planner's model stays subscribed to the static ModelChanged (the program never clears the model): it lets go here.
					var changed = typeof(BocifModel).GetField("ModelChanged", BindingFlags.Static | BindingFlags.NonPublic);
					if (planner != null)
						changed.SetValue(null, ((Delegate)changed.GetValue(null)).GetInvocationList().Where(d => d.Target != planner).Aggregate((Delegate)null, Delegate.Combine));
					BocifModel.Clear();
				}
			}
		}
	}
}
