/*
 * Runs ObbeDorImportTask against ObbeDor.exe, started under mono on a free loopback port and
 * serving the XML file that Shifts writes. The task writes through four FakeBocifService
 * instances: attendance schedules are recorded in employees.Updated and on-call evenings in
 * onCalls.Created. It uses the employee, on-call schedule and organization settings prepared in
 * the constructor. The tests check those records and NewSyncTime, which the next incremental run
 * takes as its lastSync. Dispose kills the process and deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanvoTo.Import.ObbeDorApi;
using LanvoTo.Import.TextFile;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace Import.Tests
{
	/// <summary>057 against the ObbeDor stand-in (stubs/ObbeDor): a full and then a delta synchronisation.</summary>
	public class ObbeDorImportTests : IDisposable
	{
		/// <summary>
		/// Each test instance has its own file. The process is pointed at it with -file, and Shifts
		/// rewrites it between runs.
		/// </summary>
		readonly string file = Path.Combine(Path.GetTempPath(), "obbedor-" + Guid.NewGuid().ToString("N") + ".xml");
		readonly Process process;
		readonly int port;
		readonly FakeBocifService<Employee> employees = new FakeBocifService<Employee>();
		readonly FakeBocifService<PlannedSchedule> schedules = new FakeBocifService<PlannedSchedule>();
		readonly FakeBocifService<OnCall> onCalls = new FakeBocifService<OnCall>();
		readonly FakeBocifService<Organization> organizations = new FakeBocifService<Organization>();
		readonly PlannedSchedule onCallSchedule = new PlannedSchedule { Id = new[] { new Identifier { Value = "40" } }, Name = "Jour - Beredskap" };

		public ObbeDorImportTests()
		{
			// The file is written before the process is started with the file's path.
			Shifts("2026-03-02T08:00:00", "2026-03-02T16:00:00", "2026-03-01T10:00:00");
			// Port 0 lets the operating system pick a free port. The listener is stopped at once
			// to release that port for the process.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} -file \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ObbeDor.exe"), port, file))
				{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			// ReadLine blocks until the process prints its first line, so no request is sent
			// before it reports that it is listening.
			Assert.StartsWith("ObbeDor stand-in listening", process.StandardOutput.ReadLine());

			// Employee 100 with attendance type "Arbete - Normal" on its primary membership and an absence schedule.
			var employee = new Employee
			{
				Id = new[] { new Identifier { Value = "1" } }, EmployeeNumber = "100",
				Created = new DateTime(2020, 1, 1), Deleted = DateTime.MaxValue,
				Employments = new[] { new Employment {
					Id = new[] { new Identifier { Value = "2" } },
					PlannedSchedule = new EmploymentPlannedSchedule { Absence = new ScheduleCollection { Item = new HourlySchedule { IntervalTypes = new ScheduleIntervalType[0] } } },
					ResourceMemberships = new[] { new ResourceMembership {
						Id = new[] { new Identifier { Value = "3" } }, IsPrimary = true,
						PlannedSchedule = new ResourcePlannedSchedule { Attendance = new ScheduleCollection { Item = new HourlySchedule { IntervalTypes = new[] { new ScheduleIntervalType { Id = new[] { new Identifier { Value = "8" } }, Category = "Arbete", Name = "Normal" } } } } } } } } },
			};
			// Only the employee-number lookup "@100" finds the employee. Any other identifier gets
			// null.
			employees.OnGet = id => id == "@100" ? employee : null;
			// The schedule's name equals the Reference of activity 2. The full run is expected to
			// attach this exact object to the on-call entry, which Assert.Same checks.
			schedules.All = new[] { onCallSchedule };
			// The organization has UseOnCall set, and the full run is expected to create an
			// on-call entry.
			organizations.All = new[] { new Organization { Settings = new Settings { ServerSettings = new ServerSettings { UseOnCall = true } } } };
		}

		public void Dispose()
		{
			// The process is killed only if it is still running. WaitForExit ensures it has ended
			// before the file is deleted.
			if (!process.HasExited) process.Kill();
			process.WaitForExit();
			File.Delete(file);
		}

		// Person 10 (employment number 100) works a shift and has an on-call evening; person 11 has no employment number.
		void Shifts(string start, string end, string updated)
		{
			// Only the work shift takes its times and UpdateDate from the parameters. The on-call
			// shift keeps its UpdateDate, so after a rewrite only the work shift is newer than the
			// full run's sync time.
			File.WriteAllText(file, "<ObbeDor IntegrationId='407'>" +
				"<Person Id='10' Name='Anna' EmploymentNumber='100'/><Person Id='11' Name='Utan nummer'/>" +
				"<Activity Id='1' Reference='Arbete - Normal' Type='1' WholeDay='false' IsExportable='true'/>" +
				"<Activity Id='2' Reference='Jour - Beredskap' Type='4' WholeDay='false' IsExportable='true'/>" +
				"<WorkShift PersonId='10' ActivityId='1' Start='" + start + "' End='" + end + "' Day='2026-03-02T00:00:00' Length='8' UpdateDate='" + updated + "'/>" +
				"<WorkShift PersonId='10' ActivityId='2' Start='2026-03-02T18:00:00' End='2026-03-02T22:00:00' Day='2026-03-02T00:00:00' Length='4' UpdateDate='2026-03-01T10:00:00'/>" +
				"</ObbeDor>");
		}

		ObbeDorImportTask Task(DateTime lastSync, SyncType type)
		{
			// 407 matches the IntegrationId in the file. The URL uses the port the process was
			// started on.
			return new ObbeDorImportTask("ObbeDor", "http://localhost:" + port + "/obbedor", 407, lastSync, TimeSpan.MaxValue, type, employees, schedules, onCalls, organizations);
		}

		static string[] Attendance(Employee saved)
		{
			// Formats each attendance interval as "HH:mm-HH:mm id". For example, the work shift
			// gives "08:00-16:00 8", where 8 is the id of the "Arbete - Normal" interval type on
			// the primary membership.
			var schedule = (HourlySchedule)saved.Employments[0].ResourceMemberships[0].PlannedSchedule.Attendance.Item;
			return schedule.Intervals.Select(i => string.Format("{0:HH:mm}-{1:HH:mm} {2}", i.Start, i.End, ((ScheduleIntervalType)i.Item).Id[0].Value)).ToArray();
		}

		[Fact]
		public void FullThenDeltaSynchronisationChangesScheduleAndOnCall()
		{
			// DateTime.MinValue as the last sync, with SyncType.Full, takes every shift in the
			// file.
			var full = Task(DateTime.MinValue, SyncType.Full);
			full.Execute();
			Assert.Equal(new[] { "08:00-16:00 8" }, Attendance(Assert.Single(employees.Updated)));
			var onCall = Assert.Single(onCalls.Created);
			Assert.Equal(new DateTime(2026, 3, 2, 18, 0, 0), onCall.From);
			Assert.Equal(new DateTime(2026, 3, 2, 22, 0, 0), onCall.To);
			Assert.Same(onCallSchedule, onCall.Schedule.Item);
			// NewSyncTime equals the UpdateDate that both shifts in the first file carry.
			Assert.Equal(new DateTime(2026, 3, 1, 10, 0, 0), full.NewSyncTime);

			// ObbeDor moves the shift an hour later; the delta run picks up only what changed since the full run.
			Shifts("2026-03-02T09:00:00", "2026-03-02T17:00:00", "2026-03-05T12:00:00");
			// Cleared so that Assert.Single sees only the update made by the delta run.
			employees.Updated.Clear();
			var delta = Task(full.NewSyncTime, SyncType.Incremental);
			delta.Execute();
			// The shift moved one hour later. The delta run saves it again, and NewSyncTime
			// advances to the moved shift's newer UpdateDate.
			Assert.Equal(new[] { "09:00-17:00 8" }, Attendance(Assert.Single(employees.Updated)));
			Assert.Equal(new DateTime(2026, 3, 5, 12, 0, 0), delta.NewSyncTime);
		}

		[Fact]
		public void DeltaWithoutChangesKeepsTheSyncTime()
		{
			// The last sync is later than every UpdateDate in the file, so nothing counts as
			// changed. NewSyncTime keeps the value that was passed in instead of going back.
			var delta = Task(new DateTime(2026, 3, 4), SyncType.Incremental);
			delta.Execute();
			Assert.Empty(employees.Updated);
			Assert.Equal(new DateTime(2026, 3, 4), delta.NewSyncTime);
		}
	}
}
