/*
 * Drives TextFileImportTask directly against two FakeBocifService instances. Run writes the given
 * rows to in/import.txt under a fresh temp folder and executes one incremental import with "Arbete
 * - Normal" as the attendance type and "Rast - rast" as the break. The import moves the file to
 * archive, saves changed employees through employees.Update and saves memberships with posted
 * manual transactions through memberships.Update. The tests then inspect those records for
 * schedule rows with a break, night shifts, transaction and balance rows, a malformed row and a
 * file without a period row. One test builds a TextFileImport to check that a 60-day poll interval
 * can be scheduled.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using LanvoTo.Import.TextFile;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace Import.Tests
{
	/// <summary>056: a CSV file dropped in the folder is archived and imported for the named employees.</summary>
	public class TextFileImportTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "textimport-" + Guid.NewGuid().ToString("N"));
		readonly FakeBocifService<Employee> employees = new FakeBocifService<Employee>();
		readonly FakeBocifService<ResourceMembership> memberships = new FakeBocifService<ResourceMembership>();
		/// <summary>
		/// Static and shared so Assert.Same can check that a posted transaction uses this very
		/// account from the contract.
		/// </summary>
		static readonly TimeAccount flex = new TimeAccount { Id = new[] { new Identifier { Value = "31" } }, Name = "Flex" };

		public TextFileImportTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "in"));
			Directory.CreateDirectory(Path.Combine(dir, "archive"));
			// Employee 100 (internal id 1): attendance types "Arbete - Normal", no absence yet, a Flex balance of 05:30.
			var employee = new Employee
			{
				Id = new[] { new Identifier { Value = "1" } },
				EmployeeNumber = "100",
				Created = new DateTime(2020, 1, 1), Deleted = DateTime.MaxValue,
				Employments = new[] { new Employment {
					Id = new[] { new Identifier { Value = "2" } },
					Contract = new Contract { ManualTransactionAccountGroups = new[] { new AccountGroup { Items = new Account[] { flex } } } },
					PlannedSchedule = new EmploymentPlannedSchedule { Absence = new ScheduleCollection { Item = new HourlySchedule { IntervalTypes = new[] { new ScheduleIntervalType { Id = new[] { new Identifier { Value = "9" } }, Category = "Frånvaro", Name = "Semester", Type = ScheduleStandardIntervalType.Vacation, TypeSpecified = true } }, Intervals = new HourlyScheduleInterval[0] } } },
					ResourceMemberships = new[] { new ResourceMembership {
						Id = new[] { new Identifier { Value = "3" } },
						IsPrimary = true,
						Workdays = new[] { new Workday { ManualTransactions = new AccountTransaction[0] } },
						PlannedSchedule = new ResourcePlannedSchedule { Attendance = new ScheduleCollection { Item = new HourlySchedule { IntervalTypes = new[] { new ScheduleIntervalType { Id = new[] { new Identifier { Value = "8" } }, Category = "Arbete", Name = "Normal" } } } } } } } } },
			};
			// Both the employee-number lookup "@100" and the string form of the employee's
			// Identifier return the same object.
			employees.OnGet = id => id == "@100" || id == employee.Id[0].ToString() ? employee : null;
			// Every membership lookup ignores the id and returns a new membership with a Flex
			// balance of PT5H30M, 330 minutes. This is the current balance that balance rows are
			// measured against.
			memberships.OnGet = id => new ResourceMembership { AccountBalance = new AccountBalance[] { new TimeAccountBalance { Account = flex, Balance = "PT5H30M" } } };
		}

		public void Dispose() { Directory.Delete(dir, true); }

		void Run(params string[] lines)
		{
			File.WriteAllLines(Path.Combine(dir, "in", "import.txt"), lines);
			// The tests read results right after this call, so the rows have been processed by the
			// time Execute returns.
			new TextFileImportTask("test", Path.Combine(dir, "in"), "import.txt", Path.Combine(dir, "archive"), "Arbete - Normal", "Rast - rast",
				DateTime.MinValue, TimeSpan.MaxValue, SyncType.Incremental, employees, memberships).Execute();
		}

		[Fact]
		public void DroppedFileImportsScheduleTransactionAndBalanceAndIsArchived()
		{
			Run("0,webTime",
				"1,20260302,20260302",
				"2,20260302,100,0800,1700,08:00,1",
				"4,20260302,100,Flex,01:30",
				"2,20260302,999,0800,1600,08:00,1");

			// The file is gone from the in folder, and exactly one archived name ends in
			// import.txt.
			Assert.False(File.Exists(Path.Combine(dir, "in", "import.txt")));
			Assert.Single(Directory.GetFiles(Path.Combine(dir, "archive"), "*import.txt"));
			// The schedule for 100: 08-12 and 13-17 "Arbete - Normal" around a one-hour break; 999 is skipped.
			var saved = Assert.Single(employees.Updated);
			var attendance = (HourlySchedule)saved.Employments[0].ResourceMemberships[0].PlannedSchedule.Attendance.Item;
			Assert.Equal(new[] { "12:00-13:00 Break", "08:00-12:00 8", "13:00-17:00 8" },
				attendance.Intervals.Select(i => string.Format("{0:HH:mm}-{1:HH:mm} {2}", i.Start, i.End, i.Item is ScheduleIntervalType ? ((ScheduleIntervalType)i.Item).Id[0].Value : i.Item.ToString())));
			// The transaction row "Flex,01:30" becomes exactly one manual transaction of 90
			// minutes on the saved membership.
			var manual = (TimeAccountTransaction)Assert.Single(Assert.Single(memberships.Updated).Workdays[0].ManualTransactions);
			Assert.Equal(TimeSpan.FromMinutes(90), XmlConvert.ToTimeSpan(manual.Amount));
			Assert.Same(flex, manual.Account);

			// A balance row sets the Flex balance (05:30) to 02:00 by posting the difference.
			memberships.Updated.Clear();
			System.Threading.Thread.Sleep(1100); // the archive name carries the time to the second
			Run("0,webTime", "1,20260303,20260303", "5,20260303,100,Flex,02:00");
			var adjust = (TimeAccountTransaction)Assert.Single(Assert.Single(memberships.Updated).Workdays[0].ManualTransactions);
			// The balance is 05:30 (330 minutes) and the target is 02:00 (120 minutes), so the
			// posted difference is 120 - 330 = -210 minutes.
			Assert.Equal(TimeSpan.FromMinutes(-210), XmlConvert.ToTimeSpan(adjust.Amount));
		}

		[Fact]
		public void NightShiftEndsOnTheNextDay()
		{
			// The end 0600 is earlier than the start 2200, so the shift is expected to end on the
			// following day.
			Run("0,webTime", "1,20260302,20260302", "2,20260302,100,2200,0600,08:00,1");
			var attendance = (HourlySchedule)Assert.Single(employees.Updated).Employments[0].ResourceMemberships[0].PlannedSchedule.Attendance.Item;
			var shift = Assert.Single(attendance.Intervals);
			Assert.Equal(new DateTime(2026, 3, 2, 22, 0, 0), shift.Start);
			Assert.Equal(new DateTime(2026, 3, 3, 6, 0, 0), shift.End);
		}

		[Fact]
		public void BalanceRowOnAZeroBalancePostsTheWholeTarget()
		{
			// With a zero balance the difference is 120 - 0 = 120 minutes, so the whole two-hour
			// target is posted.
			memberships.OnGet = id => new ResourceMembership { AccountBalance = new AccountBalance[] { new TimeAccountBalance { Account = flex, Balance = "PT0S" } } };
			Run("0,webTime", "1,20260303,20260303", "5,20260303,100,Flex,02:00");
			var adjust = (TimeAccountTransaction)Assert.Single(Assert.Single(memberships.Updated).Workdays[0].ManualTransactions);
			Assert.Equal(TimeSpan.FromHours(2), XmlConvert.ToTimeSpan(adjust.Amount));
		}

		// Polled every 60 days, the first run lies beyond the timer's range of about 49 days.
		[Fact]
		public void ImportPolledEverySixtyDaysIsScheduled()
		{
			// P60D is 60 days, which is 5,184,000,000 milliseconds.
			var config = new TextFileImportConfiguration { FilePath = Path.Combine(dir, "in"), FileName = "import.txt", PollInterval = "P60D", PollStart = DateTime.Now, PollStartSpecified = true };
			// The other arguments are null and the resolver returns no services, so only
			// construction and StopSchedule run. The test passes if neither throws.
			new TextFileImport(null, 1, "test", config, null, new NoServices()).StopSchedule();
		}

		class NoServices : IBocifServiceResolver
		{
			/// <summary>
			/// Every service type resolves to null.
			/// </summary>
			public IBocifService<T> GetService<T>() { return null; }
		}

		[Fact]
		public void MalformedTransactionRowStopsTheWholeFile()
		{
			// "1:30" is not HH:MM; the row throws and nothing of the file is imported, though it is archived.
			Run("0,webTime", "1,20260302,20260302", "2,20260302,100,0800,1700,08:00,1", "4,20260302,100,Flex,1:30");
			Assert.Empty(employees.Updated);
			Assert.Empty(memberships.Updated);
			// The file is archived even though none of its rows were saved.
			Assert.Single(Directory.GetFiles(Path.Combine(dir, "archive")));
		}

		[Fact]
		public void FileWithoutPeriodRowImportsNothing()
		{
			// With no "0" header row and no "1" period row, the schedule row for employee 100
			// leads to no update.
			Run("2,20260302,100,0800,1700,08:00,1");
			Assert.Empty(employees.Updated);
		}
	}
}
