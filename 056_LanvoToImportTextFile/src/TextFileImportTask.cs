/*
 * Imports a comma-separated text file of schedule rows and time-account transactions into employee
 * records through two Bocif services. Execute starts the chain. The file is moved to an archive
 * location and read, the second stored line gives the period, and rows are sorted by their first
 * field into schedule lines and transaction lists while the employment numbers are collected. Each
 * employee is then fetched, its shifts are converted, split around breaks and built into
 * attendance and absence hourly schedules, and these are saved together with manual account
 * transactions. EnsurePeopleAndPeriod fills the shared fields (lines, period, import type,
 * transaction lists), so it must run before any per-employee step; a failure for one employee is
 * logged and the rest continue.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using System.IO;
using PRITANEX.Logger;
using PRITANEX.Collections;
using LanvoTo.Import;
using System.Xml;
using LanvoTo.Transformations;
using System.Text.RegularExpressions;

namespace LanvoTo.Import.TextFile
{
    public class TextFileImportTask
    {
		private string name;
		/// <summary>
		/// Holds the full path of the import file, built in the constructor from the directory and
		/// the file name.
		/// </summary>
		private string filePath;
		private string fileName;
		/// <summary>
		/// Configured archive directory; ReadFile replaces it with the full path of the archived
		/// file, and that path is the one that gets read.
		/// </summary>
		private string archivePath;
		private IBocifService<Employee> employeeService;
		private IBocifService<ResourceMembership> resourceMembershipService;
		private DateTime lastSyncTime;
		private DateTime newSyncTime;
		private DateTime? syncStart;
		private SyncType type;
		private string scheduleIntervalAttendance;
		private string scheduleIntervalBreak;
		private ImportType importType;
		/// <summary>
		/// Stored lines split on commas, keyed by their order among the non-empty lines, starting
		/// at 0 for the first line.
		/// </summary>
		private Dictionary<int, string[]> importLines;
		private ListDictionary<string, string> employmentNumbers;
		private ViewPeriod period;
		/// <summary>
		/// Type-2 rows with quotes trimmed from their first seven fields; they are filtered per
		/// employee on field 2.
		/// </summary>
		private List<string[]> scheduleLines;
		/// <summary>
		/// Filled while rows are read and, unlike the line collections, created only in the
		/// constructor, so they keep their contents across runs of the same instance.
		/// </summary>
		private List<ImportTimeTransaction> manualTransactions;
		private List<ImportTimeTransaction> defaultValueTransactions;

		/// <summary>
		/// Splits an interval name of the form "Category - Name" at the first hyphen that follows
		/// at least one character: for "Work - Day shift" the category is "Work" and the name is
		/// "Day shift".
		/// </summary>
		private static Regex intervalTypeRegex = new Regex("^(?<category>.+?)\\s*-\\s*(?<name>.+)", RegexOptions.Compiled);
		private static Log log = LogHandler.CreateLogger("import.textfile");

		public TextFileImportTask (string name, string filePath, string fileName, string archivePath, string scheduleIntervalAttendance, string scheduleIntervalBreak, DateTime lastSyncTime, TimeSpan duration, SyncType type, IBocifService<Employee> employeeService, IBocifService<ResourceMembership> resourceMembershipService)
		{
			try{
				this.name = name;
				this.type = type;
				this.filePath = System.IO.Path.Combine(filePath, fileName);
				this.fileName = fileName;
				this.archivePath = archivePath;
				this.scheduleIntervalAttendance = scheduleIntervalAttendance;
				this.scheduleIntervalBreak = scheduleIntervalBreak;
				this.lastSyncTime = lastSyncTime;
				this.employeeService = employeeService;
				this.resourceMembershipService = resourceMembershipService;
				
				// A start date is set only for a full sync with a finite duration; for a duration
				// of two days it is midnight two days before today.
				if (type == SyncType.Full && duration != TimeSpan.MaxValue)				
					this.syncStart = DateTime.Today.Add(-duration);					
				else
					this.syncStart = null;
				
				this.manualTransactions = new List<ImportTimeTransaction>();
				this.defaultValueTransactions = new List<ImportTimeTransaction>();
			}
			catch (Exception ex) {
				log.Warn("{0}: Error in function TextFileImportTask. {1}", name, ex);
			}
		}
		
		public void Execute()
		{
			try {
				PerformFullSynchronization();
			}
			catch(Exception ex) {
				log.Warn("TextFileimport failed with exception: {0}", ex);
			}
		}

		private bool ReadFile() {
			try {
				// A missing file is not an error; the run stops quietly with nothing imported.
				if (!File.Exists(filePath)) {
					return false;
				}

				// Prefixing a timestamp down to the second keeps archived copies of the same file
				// name apart.
				var fileNameArchive = DateTime.Now.ToString("yyyyMMddHHmmss") + fileName;

                if (archivePath == null || archivePath == string.Empty)
                    archivePath = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), ".\\Logs\\" + fileNameArchive));
                else
                	archivePath = Path.Combine(archivePath, fileNameArchive);
                // The file is moved, not copied, before it is read, so a later run will not find
                // it at the import path, and the contents are read from the archive.
                File.Move(filePath, archivePath);
                
				importLines = new Dictionary<int, string[]>();

                var i = 0;
                using (StreamReader sr = new StreamReader(archivePath))
                {
                    var line = sr.ReadLine();
                    // The first line is stored without the empty-line check; an empty file gives a
                    // null line here, Split throws, and the catch returns false.
                    importLines.Add(i++, line.Split(','));

                    while (line != null)
                    {
                        line = sr.ReadLine();
                        // Blank lines are skipped without using a key, so keys count stored lines
                        // rather than file lines.
                        if(line != null && line != String.Empty)
                            importLines.Add(i++, line.Split(','));
                    }
                }
			}
			catch(Exception ex) {
				log.Warn(string.Format("<{0}: Error reading importfile", name), ex);
				return false;
			}

			return true;
		}

        /// <summary>
        /// Removes surrounding double quotes from the first seven fields, writing into the same
        /// array it receives; a row with fewer than seven fields throws IndexOutOfRangeException.
        /// </summary>
        private string[] ParseImportString(string[] line)
        {
            string[] scheduleLine = line;
            scheduleLine[0] = line[0].Trim(new char[] { '"' });
            scheduleLine[1] = line[1].Trim(new char[] { '"' });
            scheduleLine[2] = line[2].Trim(new char[] { '"' });
            scheduleLine[3] = line[3].Trim(new char[] { '"' });
            scheduleLine[4] = line[4].Trim(new char[] { '"' });
            scheduleLine[5] = line[5].Trim(new char[] { '"' });
            scheduleLine[6] = line[6].Trim(new char[] { '"' });

            return scheduleLine;
        }
		
		/// <summary>
		/// Reads the file and fills period, scheduleLines, employmentNumbers, both transaction
		/// lists and importType; false means nothing should be synchronized.
		/// </summary>
		private bool EnsurePeopleAndPeriod()
		{			
			try {
				var from = string.Empty;
				var to = string.Empty;
                scheduleLines = new List<string[]>();
                employmentNumbers = new ListDictionary<string, string>();

                var hasScheduleRows = false;
                var hasTimeTransactionRows = false;

				if (!ReadFile())
					return false;

				string[] fline = new string[50];
				// The stored line with key 1, which is the second non-empty line, supplies the
				// period: fields 1 and 2 are the start and end dates as yyyyMMdd.
				if(importLines.TryGetValue(1, out fline)) {
					from = fline[1];
					to = fline[2];
					var f = ParseStringToDateTime(from);
					var t = ParseStringToDateTime(to);
					this.period = new ViewPeriod (f, t);
				}
				else {
					log.Warn(string.Format("{0}: Error in importfile. Interval date is missing, line 1.", name));
					return false;
				}
				
				foreach(var content in importLines) {

					// Field 0 is compared before any quote trimming, so the record type must be
					// unquoted to match.
					if(content.Value[0] == "2") {
                        var employmentNumber = content.Value[2].ToString();
                        // Quotes are trimmed here so the number matches field 2 after
                        // ParseImportString; type-4 and type-5 rows keep field 2 exactly as read.
                        employmentNumber = employmentNumber.Trim(new char[] { '"' });                        
						employmentNumbers.Add(employmentNumber, employmentNumber);
                        string[] scheduleLine = this.ParseImportString(content.Value);
                        scheduleLines.Add(scheduleLine);
						hasScheduleRows = true;
					}
					
					if(content.Value[0] == "4") {
						// A bad row throws FormatException out of the loop, and the catch below
						// turns it into a false result for the whole file.
						TryParseManualTransaction(content.Value, content.Key);
						var employmentNumber = content.Value[2];
						employmentNumbers.Add(employmentNumber, employmentNumber);
						hasTimeTransactionRows = true;
					}

					if(content.Value[0] == "5") {
						TryParseDefaultValueTransaction(content.Value, content.Key);
						var employmentNumber = content.Value[2];
						employmentNumbers.Add(employmentNumber, employmentNumber);
						hasTimeTransactionRows = true;
					}

				}
				
				// With neither row kind present, no employment numbers were collected, so the
				// synchronization loop has nothing to process and importType is not set here.
				if(hasScheduleRows && hasTimeTransactionRows != false)
					importType = ImportType.All;
				else if(hasScheduleRows) {					
					importType = ImportType.ScheduleOnly;
				}
				else if(hasTimeTransactionRows) {					
					importType = ImportType.TimeTransactionOnly;
				}
			}
			catch(Exception ex) {
				log.Warn(string.Format("{0}: Error in textfileImport function: EnsurePeopleAndPeriod().", name), ex);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Expects field 1 as yyyyMMdd, field 2 as the employee number, field 3 as the account name
		/// and field 4 as the amount in [-]HH:mm; any parse error is rethrown with the row's key.
		/// </summary>
		private void TryParseManualTransaction(string[] txtRow, int rowNumber) {			
			try {
				var date = ParseStringToDateTime(txtRow[1]);
				var employeeNumber = txtRow[2];
				var accountName = txtRow[3];
				var amount = StringToTimeSpan(txtRow[4]);					
				manualTransactions.Add(new ImportTimeTransaction(date, employeeNumber, accountName, amount));
			}
			catch(Exception ex) {
				throw new FormatException("Bad format on time transaction. Row: " + rowNumber, ex);
			}		
		}

		/// <summary>
		/// Same layout as TryParseManualTransaction; here the amount is the target balance that
		/// SaveDefaultValueTransactions adjusts towards.
		/// </summary>
		private void TryParseDefaultValueTransaction(string[] txtRow, int rowNumber) {			
			try {
				var date = ParseStringToDateTime(txtRow[1]);
				var employeeNumber = txtRow[2];
				var accountName = txtRow[3];
				var amount = StringToTimeSpan(txtRow[4]);					
				defaultValueTransactions.Add(new ImportTimeTransaction(date, employeeNumber, accountName, amount));
			}
			catch(Exception ex) {
				throw new FormatException("Bad format on time transaction. Row: " + rowNumber, ex);
			}		
		}

		/// <summary>
		/// Reads characters 0–3 as the year, 4–5 as the month and 6–7 as the day; anything after
		/// the eighth character is ignored, and shorter or non-numeric input throws.
		/// </summary>
		private DateTime ParseStringToDateTime(string date)
		{
			var time = new DateTime(Int32.Parse(date.Substring(0,4)), Int32.Parse(date.Substring(4,2)), Int32.Parse(date.Substring(6, 2)));
			return time;
		}
		
		/// <summary>
		/// Hours come from the two characters after an optional minus sign and minutes from the two
		/// after the separator, whose character is not checked: "-01:30" gives minus 1 h 30 min and
		/// "08:15" gives 8 h 15 min.
		/// </summary>
		private TimeSpan StringToTimeSpan(string time)
		{
			TimeSpan t;
			if(time[0] == '-'){
				t = new TimeSpan(Convert.ToInt32(time.Substring(1, 2)), Convert.ToInt32(time.Substring(4, 2)), 0);
				t = t.Negate();			
			}
			else{
				t = new TimeSpan(Convert.ToInt32(time.Substring(0, 2)), Convert.ToInt32(time.Substring(3, 2)), 0);
			}
			return t;
		}

		private void PerformFullSynchronization ()
		{
            if (!EnsurePeopleAndPeriod())
                return;

            // Moving the end one day later makes the last file date fully covered; the completion
            // log subtracts the day again to show the dates as given.
            period.End = period.End.AddDays(1);

			foreach (var item in employmentNumbers) {
				// Each employee is wrapped separately, so a failing lookup or update is logged and
				// the remaining employees are still processed.
				try {
					SynchronizeEmployeeForPeriod (item.Key, period);
				}
				catch (Exception ex) {
					log.Warn(string.Format("{0}: Error updating employee {1}.", name, item), ex);
				}
			}
			log.Info("{0}: Update completed. Period: {1} - {2}.", name, period.Start, period.End.AddDays(-1));
		}
		
		/// <summary>
		/// What is fetched and saved depends on importType; only the schedule branches first narrow
		/// the range to the employee's Created–Deleted span.
		/// </summary>
		private void SynchronizeEmployeeForPeriod(string employmentNumber, ViewPeriod range)
		{
			Employee emp;
			switch(importType) {
				
				case ImportType.All:
					
					emp = GetEmployeeWithScheduleAndWorkday(employmentNumber, range);

					range = IntersectWithEmploymentPeriod(range, emp);

                    List<string[]> employeeScheduleLines = new List<string[]>();
                    foreach (string[] row in scheduleLines)
                    {
                        // Rows for other employees are left out; matching uses the quote-trimmed
                        // field 2.
                        if (row[2] == employmentNumber)
                        {
                            employeeScheduleLines.Add(row);
                        }
                    }

                    var importWorkShifts = SplitIntersectingShifts(ConvertAndSortWorkshifts(employeeScheduleLines));
                    var attendanceSchedule = GetUpdatedAttendanceSchedule(emp, range, importWorkShifts);
					var absenceSchedule = GetUpdatedAbsenceSchedule(emp, range, importWorkShifts);

                    SaveEmployeWithSchedules(emp, attendanceSchedule, absenceSchedule, range);
					// Transactions are saved with this branch's narrowed range, while the
					// TimeTransactionOnly branch passes the full period.
					SaveTimeTransactions(emp, range);

					break;
					
				case ImportType.ScheduleOnly:					

					emp = GetEmployeeWithSchedule(employmentNumber, range);
					range = IntersectWithEmploymentPeriod(range, emp);

                    List<string[]> scheduleLinesEmploymentNumber = new List<string[]>();
                    foreach (string[] row in scheduleLines)
                    {
                        if (row[2] == employmentNumber)
                        {
                            scheduleLinesEmploymentNumber.Add(row);
                        }
                    }

                    var splitIntersectingShifts = SplitIntersectingShifts(ConvertAndSortWorkshifts(scheduleLinesEmploymentNumber));
                    var updatedAttendanceSchedule = GetUpdatedAttendanceSchedule(emp, range, splitIntersectingShifts);
					var updatedAbsenceSchedule = GetUpdatedAbsenceSchedule(emp, range, splitIntersectingShifts);

                    SaveEmployeWithSchedules(emp, updatedAttendanceSchedule, updatedAbsenceSchedule, range);
					break;

				case ImportType.TimeTransactionOnly:
					
					emp = GetEmployeeWithWorkday(employmentNumber, range);

					SaveTimeTransactions(emp, range);
					break;

				default:
					
                    emp = null;
					break;
			}
			
			// The default branch also reaches this message, since it sets emp to null.
			if(emp == null) {
				log.Info("{0}: Could not find exported person with EmploymentNumber {1} in webTime", name, employmentNumber);
			}
		}

		/// <summary>
		/// Cuts attendance shifts around breaks lying strictly inside them and returns the breaks
		/// plus the pieces. Example: attendance 08:00–17:00 with a break 12:00–12:30 gives
		/// 08:00–12:00 (length 4 h) and 12:30–17:00 (length 4 h 30 min).
		/// </summary>
		private List<ImportWorkShift> SplitIntersectingShifts(IEnumerable<ImportWorkShift> shifts)
		{
			var res = new List<ImportWorkShift>();

			var byEmpNo = new Dictionary<string, List<ImportWorkShift>>();
			foreach (var s in shifts) {
				if(byEmpNo.ContainsKey(s.EmpNo)) {
					byEmpNo[s.EmpNo].Add(s);
				} else {
					byEmpNo.Add(s.EmpNo, new List<ImportWorkShift>{ s });
				}
			}

			// Shifts are handled per employee number; when an employee has no breaks, its shifts
			// pass through in their original order.
			foreach (var empShifts in byEmpNo.Values) {

				var breaks = empShifts.Where(o => o.StandardType == ScheduleStandardIntervalType.Break).ToList();
				
				if (breaks == null || !breaks.Any()) {
					res.AddRange(empShifts);
					continue;
				}

				// Once breaks exist, only breaks and attendance shifts are kept, and the breaks
				// come first in the result rather than in time order.
				res.AddRange(breaks);
				var attendanceShifts = empShifts.Where(o => o.StandardType == ScheduleStandardIntervalType.Attendence).ToList();
				foreach (var attendanceShift in attendanceShifts) {
					// Strict comparisons leave out breaks that touch either edge of the shift or
					// extend past it, so those breaks do not cut the shift.
					var intersectingBreaks = breaks.Where(o => o.Start > attendanceShift.Start && o.End < attendanceShift.End).OrderBy((a, b) => a.Start.CompareTo(b.Start));
					if (intersectingBreaks == null || !intersectingBreaks.Any()) {
						res.Add(attendanceShift);
						continue;
					}

					// This is the same object as attendanceShift, so moving its start changes the
					// original shift.
					var remainingShift = attendanceShift;
					foreach (ImportWorkShift intersection in intersectingBreaks) {
						// The piece before the break takes the shift's employee, day and interval
						// name, and its length is the gap up to the break start.
						res.Add(ImportWorkShift.Create(remainingShift.EmpNo, remainingShift.Start, intersection.Start, intersection.Start - remainingShift.Start, remainingShift.Day, false, remainingShift.ScheduleInterval));

						remainingShift.Start = intersection.End;
						// Length is recomputed only while the remainder still has a positive
						// duration.
						if (remainingShift.End > remainingShift.Start) {
							remainingShift.Length = remainingShift.End - remainingShift.Start;
						}
					}
					res.Add(remainingShift);
				}
			}

			return res;
		}
		
		/// <summary>
		/// Default-value transactions take precedence: when any exist in the file, for any
		/// employee, the manual ones are not saved for anyone.
		/// </summary>
		private void SaveTimeTransactions(Employee employee, ViewPeriod range)
        {
            if (defaultValueTransactions.Count > 0)
                this.SaveDefaultValueTransactions(employee, range);
            else if (manualTransactions.Count > 0)
				this.SaveManualTransactions(employee, range);
        }

		/// <summary>
		/// For each imported row of this employee, posts a transaction that moves the account's
		/// current balance to the imported value. All of them go, together with the existing
		/// workday transactions, in one update of the primary resource membership.
		/// </summary>
		private void SaveDefaultValueTransactions(Employee employee, ViewPeriod range)
		{
            var imports = defaultValueTransactions.Where(o => o.EmployeeNumber == employee.EmployeeNumber).ToList();
			var resourceMember = employee.Employments.First().ResourceMemberships.First(o => o.IsPrimary);
			// Balances are read over ViewPeriod.UntilNow through a separate request, not over the
			// import range.
			var accountBalances = GetAccountBalancesForEmployee(employee, ViewPeriod.UntilNow).ToList();
			var manualTransactions = resourceMember.Workdays.SelectMany(o => o.ManualTransactions).ToList();
			
			var idAdd = 1;
			foreach (var transaction in imports)
			{
                // Each transaction is moved later by 10 minutes per position (10, 20, 30…) plus
                // the current clock second, so rows on the same date get distinct times; the
                // shared ImportTimeTransaction object is changed in place.
                transaction.Date = transaction.Date.AddMinutes(idAdd * 10).AddSeconds(DateTime.Now.Second);
                var contract = employee.Employments.First().Contract;
                var accounts = contract.ManualTransactionAccountGroups.SelectMany(o => o.Items);
                // The account is matched by exact name among the items of the contract's manual
                // transaction account groups.
                var account = accounts.Where(a => a.Name == transaction.AccountName).FirstOrNull();
                // Balances are matched to the account by comparing the internal ids of each
                // object's first Id entry.
                var balances = accountBalances.Where(o => IdentifierTransformations.ToInternalId(((TimeAccountBalance)o).Account.Id[0]) == IdentifierTransformations.ToInternalId(account.Id[0])).Select(o => o as TimeAccountBalance).ToList();
				
				TimeSpan adjustTime = new TimeSpan();

                var currentValue = TimeSpan.Zero;
                foreach (var balance in balances)
                {
                    currentValue = currentValue.Add(XmlConvert.ToTimeSpan(balance.Balance));
                }

                if (currentValue.TotalMinutes < 0)
                {
                    // The amount is the target minus the current balance: with balances summing to
                    // 5 h and an imported 2 h, adjustTime is −3 h, which brings the account to 2
                    // h.
                    adjustTime = currentValue.Negate() + transaction.Time;
                }
                else
                {
                    adjustTime = currentValue.Negate() + transaction.Time;
                }
				
				manualTransactions.Add(new TimeAccountTransaction
				{
					Amount = XmlConvert.ToString(adjustTime),
					TransactionTime = transaction.Date,
					Account = (TimeAccount)account,
					IsManual = true,
					IsManualSpecified = true
				});
				idAdd++;
			}
			// The update object carries only the Id and a single Workday holding the existing plus
			// the new transactions.
			var resourceMembership = new ResourceMembership
			{
				Id = resourceMember.Id,
				Workdays = new[] 
				{
					new Workday 
					{
						ManualTransactions = manualTransactions.ToArray()
					}		
				}
			};

			resourceMembershipService.Update(OrganizationIdentifier.Default, resourceMembership, null, range);
		}

		/// <summary>
		/// Posts each imported amount as given, without reading balances; the local list named
		/// manualTransactions shadows the field, hence this.manualTransactions for the import rows.
		/// </summary>
		private void SaveManualTransactions(Employee employee, ViewPeriod range)
		{
            var imports = this.manualTransactions.Where(o => o.EmployeeNumber == employee.EmployeeNumber).ToList();
			var resourceMember = employee.Employments.First().ResourceMemberships.First(o => o.IsPrimary);
			var manualTransactions = resourceMember.Workdays.SelectMany(o => o.ManualTransactions).ToList();
			
			var idAdd = 1;
			foreach (var transaction in imports)
			{
                // Same time spreading as in SaveDefaultValueTransactions: 10 minutes per position
                // plus the current second.
                transaction.Date = transaction.Date.AddMinutes(idAdd * 10).AddSeconds(DateTime.Now.Second);
                var contract = employee.Employments.First().Contract;
                var accounts = contract.ManualTransactionAccountGroups.SelectMany(o => o.Items);
                var account = accounts.Where(a => a.Name == transaction.AccountName).FirstOrNull();

				manualTransactions.Add(new TimeAccountTransaction {
					Amount = XmlConvert.ToString(transaction.Time),
					TransactionTime = transaction.Date,
					Account = (TimeAccount)account,
					IsManual = true,
					IsManualSpecified = true
                });
				idAdd++;
			}
			
			var resourceMembership = new ResourceMembership
			{
				Id = resourceMember.Id,
				Workdays = new[] 
				{
					new Workday 
					{
						ManualTransactions = manualTransactions.ToArray()
					}		
				}
			};

			resourceMembershipService.Update(OrganizationIdentifier.Default, resourceMembership, null, range);
		}

		/// <summary>
		/// Builds a minimal Employee holding only ids and the new schedules. Absence goes on the
		/// first employment, attendance goes only on primary resource memberships, and non-primary
		/// ones are sent with no planned schedule. Nothing is sent when both schedules are null.
		/// </summary>
		private void SaveEmployeWithSchedules(Employee employee, HourlySchedule attendance, HourlySchedule absence, ViewPeriod period)
        {
			if (attendance == null && absence == null)
				return;
			
			var emp = new Employee
			{
				Id = employee.Id,
				Employments = new[]
				{
					new Employment
					{
						Id = employee.Employments.First().Id,
						PlannedSchedule = new EmploymentPlannedSchedule 
						{
							Absence = (absence != null ? new ScheduleCollection { Item = absence } : null),
						},
						ResourceMemberships = employee.Employments.First().ResourceMemberships.Select(r => new ResourceMembership
						{
							Id = r.Id,
							PlannedSchedule = !r.IsPrimary ? null : new ResourcePlannedSchedule
							{
								Attendance = attendance != null ? new ScheduleCollection { Item = attendance } : null
							}
						}).ToList().ToArray()
					}
				}
			};

			this.employeeService.Update(OrganizationIdentifier.Default, emp, null, period);
		}

        private static ViewPeriod IntersectWithEmploymentPeriod(ViewPeriod period, Employee employee)
        {
            return period.Intersect(employee.Created, employee.Deleted);
        }

        /// <summary>
        /// Walks the first employment and then its first resource membership, which need not be the
        /// primary one. It returns null at the first missing part, including a schedule without
        /// IntervalTypes, because BuildHourlySchedule needs those types.
        /// </summary>
        private static HourlySchedule GetAttendanceScheduleFromEmployee(Employee employee)
        {
            var employment = employee.Employments.FirstOrNull();
            if (employment == null)
                return null;

            var resource = employment.ResourceMemberships.FirstOrNull();
            if (resource == null)
                return null;

            if (resource.PlannedSchedule == null || resource.PlannedSchedule.Attendance == null || resource.PlannedSchedule.Attendance.Item == null)
                return null;

            var plannedSchedule = resource.PlannedSchedule.Attendance.Item as HourlySchedule;
            if (plannedSchedule == null || plannedSchedule.IntervalTypes == null)
                return null;

            return plannedSchedule;
        }

        /// <summary>
        /// Reads the absence schedule held directly on the first employment, with the same null
        /// rules as the attendance lookup.
        /// </summary>
        private static HourlySchedule GetAbsenceScheduleFromEmployee(Employee employee)
        {
            var employment = employee.Employments.FirstOrNull();
            if (employment == null)
                return null;

            if (employment.PlannedSchedule == null || employment.PlannedSchedule.Absence == null || employment.PlannedSchedule.Absence.Item == null)
                return null;

            var plannedSchedule = employment.PlannedSchedule.Absence.Item as HourlySchedule;
            if (plannedSchedule == null || plannedSchedule.IntervalTypes == null)
                return null;

            return plannedSchedule;
        }

		/// <summary>
		/// Requires both existing schedules. The attendance types decide which named intervals are
		/// valid, and the absence types feed the whole-day absence check. Standard-type shifts such
		/// as breaks are allowed, and adjacent intervals are merged.
		/// </summary>
		private HourlySchedule GetUpdatedAttendanceSchedule(Employee employee, ViewPeriod range, List<ImportWorkShift> shifts)
        {            
			var origAttendanceSchedule = GetAttendanceScheduleFromEmployee(employee);
			var origAbsenceSchedule = GetAbsenceScheduleFromEmployee(employee);

            return origAttendanceSchedule == null || origAbsenceSchedule == null ? null : BuildHourlySchedule(shifts, origAttendanceSchedule.IntervalTypes, origAbsenceSchedule.IntervalTypes, true, true, range);
        }

		/// <summary>
		/// Builds only from shifts whose parsed type is one of the absence schedule's interval
		/// types, with no standard types and no merging. It then appends the existing intervals
		/// that reference an interval type; existing standard-type intervals are not carried over.
		/// </summary>
		private HourlySchedule GetUpdatedAbsenceSchedule(Employee employee, ViewPeriod range, List<ImportWorkShift> shifts)
        {           
			var origSchedule = GetAbsenceScheduleFromEmployee(employee);
			if (origSchedule == null)
				return null;

			var validIntervals = origSchedule.Intervals.EmptyIfNull().Where(i => i.Item is ScheduleIntervalType);
			
            var sched = BuildHourlySchedule(shifts, origSchedule.IntervalTypes, null, false, false, range);

            sched.Intervals = sched.Intervals.Append(validIntervals).ToList().ToArray();			
			return sched;
        }
		
        /// <summary>
        /// Keeps a shift that is attendance for a known whole-day absence, a standard-type shift
        /// allowed here, or a shift named with a type found in typeIndex. Named shifts get the
        /// stored type's Id and the others get their standard type. The query is lazy and runs at
        /// the final ToList, after which only intervals overlapping range remain.
        /// </summary>
        private HourlySchedule BuildHourlySchedule(List<ImportWorkShift> shifts, IEnumerable<ScheduleIntervalType> validIntervalTypes, IEnumerable<ScheduleIntervalType> absenceTypes, bool isAttendanceSchedule, bool mergeAdjacent, ViewPeriod range)
        {
			var typeIndex = this.GetIntervalTypeIndex(validIntervalTypes);
			var absenceTypeIndex = GetIntervalTypeIndex(absenceTypes);

            var parsedShifts = shifts
                .Select(s => new { Shift = s, IntervalType = ParseIntervalType(s.ScheduleInterval) })
                .ToList();

            var intervals =
                from s in parsedShifts
                where
                    IsAttendanceForAbsence(s.Shift, absenceTypeIndex)
                    || HasStandardType(s.Shift, isAttendanceSchedule)
                    || HasValidReferenceType(typeIndex, s.IntervalType)
                select new HourlyScheduleInterval
                {
                    Start = s.Shift.Start,
                    End = s.Shift.End,
                    Item = s.Shift.ScheduleInterval != null ? new ScheduleIntervalType { Id = typeIndex[s.IntervalType].Id } : (object)s.Shift.StandardType.Value,
                    Length = s.Shift.Length.HasValue ? XmlConvert.ToString(s.Shift.Length.Value) : null
                };

            return new HourlySchedule
            {
                Intervals = (mergeAdjacent ? MergeAdjacentIntervals(intervals) : intervals)
                    .Where(i => IsPartiallyValidDuring(i, range))
                    .ToList()
                    .ToArray(),
            };
        }

        /// <summary>
        /// Overlap test with open ends treated as unbounded: with a period ending at midnight, an
        /// interval from 23:00 to 07:00 across that midnight is kept because it starts before the
        /// end.
        /// </summary>
        private static bool IsPartiallyValidDuring(HourlyScheduleInterval interval, ViewPeriod period)
        {
            var start = period.NullableStart ?? DateTime.MinValue;
            var end = period.NullableEnd ?? DateTime.MaxValue;

            return interval.End > start && interval.Start < end;
        }

        private static bool HasStandardType(ImportWorkShift s, bool isAllowed)
        {
            // Shifts linked to a whole-day absence are left to IsAttendanceForAbsence instead.
            return s.WholeDayAbsenceShift == null && isAllowed && s.StandardType.HasValue;
        }

        private static bool HasValidReferenceType(IDictionary<ScheduleIntervalType, ScheduleIntervalType> typeIndex, ScheduleIntervalType t)
        {
            return t != null && typeIndex.ContainsKey(t);
        }

        /// <summary>
        /// True only when the linked whole-day absence shift names a type found in the absence
        /// index whose stored Type is set and is one of the four absence kinds.
        /// </summary>
        private static bool IsAttendanceForAbsence(ImportWorkShift s, IDictionary<ScheduleIntervalType, ScheduleIntervalType> absenceTypeIndex)
        {
            if (absenceTypeIndex == null || s.WholeDayAbsenceShift == null)
                return false;

            var type = ParseIntervalType(s.WholeDayAbsenceShift.ScheduleInterval);
            if (type == null)
                return false;

            ScheduleIntervalType storedType;
            if (!absenceTypeIndex.TryGetValue(type, out storedType))
                return false;

            return storedType.TypeSpecified && IsAbsenceType(storedType.Type);
        }

        private static bool IsAbsenceType(ScheduleStandardIntervalType t)
        {
            switch (t)
            {
                case ScheduleStandardIntervalType.LeaveOfAbsence:
                case ScheduleStandardIntervalType.Vacation:
                case ScheduleStandardIntervalType.SickLeave:
                case ScheduleStandardIntervalType.Absence:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Merges consecutive typed intervals with the same type Id where one ends exactly where
        /// the next starts, summing their lengths: 08:00–12:00 (4 h) and 12:00–13:00 (1 h) become
        /// 08:00–13:00 (5 h). It does not sort, so only neighbours in the given order can merge.
        /// </summary>
        private IEnumerable<HourlyScheduleInterval> MergeAdjacentIntervals(IEnumerable<HourlyScheduleInterval> intervals)
        {
            Func<string, TimeSpan> parseLength = s => string.IsNullOrEmpty(s) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(s);

            HourlyScheduleInterval current = null;
            foreach (var i in intervals)
            {
                // Such items are yielded at once, ahead of any typed interval still pending in
                // current.
                if (!(i.Item is ScheduleIntervalType))
                {
                    yield return i; // Standard types are passed through unmerged
                    continue;
                }

                var next = i;
                if (current != null)
                {
                    if (current.GetIntervalTypeId() != next.GetIntervalTypeId() || current.End != next.Start)
                    {
                        yield return current;
                    }
                    else
                    {
                        // The pending interval is changed in place and kept open for further
                        // merging.
                        current.End = next.End;
                        var len = parseLength(current.Length) + parseLength(next.Length);
                        // A zero sum, as when both lengths are missing, leaves the existing Length
                        // untouched.
                        if (len != TimeSpan.Zero)
                            current.Length = XmlConvert.ToString(len);
                        continue;
                    }
                }
                current = next;
            }

            if (current != null)
                yield return current;
        }
		
		/// <summary>
		/// Looks the employee up directly by "@" plus the employment number, while the two lookups
		/// below go through GetEmployeeId first.
		/// </summary>
		private Employee GetEmployeeWithSchedule (string empno, ViewPeriod period)
		{
			return employeeService.Get(OrganizationIdentifier.Default, "@" + empno, period, "employment/plannedschedule/scheduleintervaltype|employment/plannedschedule/plannedscheduledetails|employment/resourcemembership/organizationalunit|employment/resourcemembership/plannedschedule/scheduleintervaltype");
		}

		private Employee GetEmployeeWithWorkday(string empno, ViewPeriod period) 
		{
			return employeeService.Get(OrganizationIdentifier.Default, GetEmployeeId(empno).ToString(), period, "employment/resourcemembership/workday/manualaccounttransaction|employment/resourcemembership/accountbalance|employment/contract/accountgroup/account");
		}

		private Employee GetEmployeeWithScheduleAndWorkday(string empno, ViewPeriod period)
		{
			return employeeService.Get(OrganizationIdentifier.Default, GetEmployeeId(empno).ToString(), period, "employment/plannedschedule/scheduleintervaltype|employment/plannedschedule/plannedscheduledetails|employment/resourcemembership/plannedschedule/scheduleintervaltype|employment/resourcemembership/workday/manualaccounttransaction|employment/resourcemembership/accountbalance|employment/resourcemembership/organizationalunit|employment/contract/accountgroup/account");
		}
		
		/// <summary>
		/// Resolves the employment number at ViewPeriod.Now with no expansion and returns the
		/// internal form of the employee's Id.
		/// </summary>
		private Identifier GetEmployeeId (string employeeNumber)
		{
			return employeeService.Get(OrganizationIdentifier.Default, "@" + employeeNumber, ViewPeriod.Now, null).Id.ToInternalIdentifier();
		}

		private AccountBalance[] GetAccountBalancesForEmployee(Employee emp, ViewPeriod period)
		{            
			// Uses the primary resource membership of the first employment.
			var resourceId = emp.Employments.First().ResourceMemberships.Where(o => o.IsPrimary).First().Id.ToInternalIdentifier();
			return resourceMembershipService.Get(OrganizationIdentifier.Default, resourceId.ToString(), period, "accountbalance").AccountBalance;
		}

		/// <summary>
		/// Keys compare Category and Name case-insensitively, and the stored value is the type
		/// itself, so a parsed type without an Id finds the stored one. A later duplicate replaces
		/// an earlier one. Null input gives null, which turns off the absence check.
		/// </summary>
		private Dictionary<ScheduleIntervalType, ScheduleIntervalType> GetIntervalTypeIndex(IEnumerable<ScheduleIntervalType> intervalTypes)
		{
			if (intervalTypes == null)
				return null;

			var comparer = StringComparer.InvariantCultureIgnoreCase;
			var index = new Dictionary<ScheduleIntervalType, ScheduleIntervalType>(
				new DelegateEqualityComparer<ScheduleIntervalType>(
					(a, b) => comparer.Compare(a.Name, b.Name) == 0 && comparer.Compare(a.Category, b.Category) == 0,
					s => comparer.GetHashCode(s.Name) ^ comparer.GetHashCode(s.Category)));
			
			foreach (var type in intervalTypes)
				index[type] = type;

			return index;
		}

		private IEnumerable<ImportWorkShift> ConvertAndSortWorkshifts(List<string[]> scheduleLine)
		{
			// Each line gives zero to three shifts, which are then ordered by start.
			return scheduleLine.SelectMany(ConvertWorkshift).OrderBy((a, b) => a.Start.CompareTo(b.Start));
		}
		
		/// <summary>
		/// Fields: 1 date as yyyyMMdd, 2 employment number, 3 start as HHmm, 4 end as HHmm, 5
		/// length as HH:mm, 6 type. As an iterator, it runs only when enumerated, and a bad date
		/// throws only then.
		/// </summary>
		private IEnumerable<ImportWorkShift> ConvertWorkshift(string[] line)
		{		
			var strDate = line[1];
			var strEmpNo = line[2];
			var strStart = line[3];
			var strEnd = line[4];
			var strLength = line[5];
			var strType = line[6];
			
			var date = ParseStringToDateTime(strDate);
			
			var startTime = TimeSpan.Zero;
			var endTime = TimeSpan.Zero;
			var length = TimeSpan.Zero;
			
			// A row lacking start, end or length yields nothing; a value of another width leaves
			// that part at zero.
			if(strStart != null && strStart.Equals(string.Empty) == false && strEnd != null && strEnd.Equals(string.Empty) == false && strLength != null && strLength.Equals(string.Empty) == false) {
				if(strStart.Length == 4)
					startTime = new TimeSpan(int.Parse(strStart.Substring(0,2)), int.Parse(strStart.Substring(2,2)), 0);

				if(strEnd.Length == 4)
					endTime = new TimeSpan(int.Parse(strEnd.Substring(0,2)), int.Parse(strEnd.Substring(2,2)), 0);

				if(strLength.Length == 5)
					length = new TimeSpan(int.Parse(strLength.Substring(0,2)), int.Parse(strLength.Substring(3,2)), 0);

				var start = date + startTime;
				// End is taken on the same date as the start, or on the next date when the end
				// time is earlier than the start time, as for a shift past midnight.
				var end = date + endTime;
				if (end < start)
					end = end.AddDays(1);
				switch(strType) {
					case "1":
						if(string.IsNullOrEmpty(scheduleIntervalAttendance)) {
							log.Warn("{0}: ScheduleInterval is missing for import type: {1}. Date: {2}, EmpNo: {3}.", name, strType, strDate, strEmpNo);
							break;
						}
						// A span longer than the paid length is split into work, break and work,
						// with the break in the middle. Example: 08:00–17:00 with length 08:00
						// gives 08:00–12:00, a break from 12:00–13:00, and 13:00–17:00.
						if (end - start > length)
						{
							var workLength = length;
							var breakLength = (end - start) - workLength;
							var workIntervalsLength = TimeSpan.FromMinutes(workLength.TotalMinutes / 2);
							// Half of an odd number of minutes has 30 seconds; the first piece
							// loses them and the second gains them, so the boundaries fall on
							// whole minutes. 08:00–17:00 with length 07:45 gives 08:00–11:52, a
							// break from 11:52–13:07, and 13:07–17:00.
							var diffSeconds = workIntervalsLength.Seconds;
							var firstShiftEnd = start.Add(workIntervalsLength.Subtract(TimeSpan.FromSeconds(diffSeconds)));
							var secondShiftStart = end.Subtract(workIntervalsLength.Add(TimeSpan.FromSeconds(diffSeconds)));
							yield return ImportWorkShift.Create(strEmpNo, start, firstShiftEnd,workIntervalsLength , start, false, scheduleIntervalAttendance);
							yield return ImportWorkShift.CreateBreak(strEmpNo, firstShiftEnd, firstShiftEnd.Add(breakLength),breakLength , start);
							yield return ImportWorkShift.Create(strEmpNo, secondShiftStart, end,  workIntervalsLength, start, false, scheduleIntervalAttendance);
							break;
						}
						else
							yield return ImportWorkShift.Create(strEmpNo, start, end, length, start, false, scheduleIntervalAttendance);
						break;
					// Absence rows (type 2) and supplement rows (type 4) are only logged; any
					// other unknown type yields nothing and logs nothing.
					case "2":
						log.Warn("{0}: Import function is not yet supporting absence. Type: {1}. Date: {2}, EmpNo: {3}.", name, strType, strDate, strEmpNo);
						break;
					case "3":
						// The configured break name is only checked for presence; breaks carry no
						// interval name, only the Break standard type.
						if(string.IsNullOrEmpty(scheduleIntervalBreak)) {
							log.Warn("{0}: ScheduleInterval is missing for import type: {1}. Date: {2}, EmpNo: {3}.", name, strType, strDate, strEmpNo);
							break;
						}
						yield return ImportWorkShift.CreateBreak(strEmpNo, start, end, length, start);
						break;
					case "4":
						log.Warn("{0}: Import function is not yet supporting supplement. Type: {1}. Date: {2}, EmpNo: {3}.", name, strType, strDate, strEmpNo);
						break;
				}
			}
		}
		
		/// <summary>
		/// Returns null for empty input, no match or an empty part; the result has Category and
		/// Name trimmed and no Id.
		/// </summary>
		private static ScheduleIntervalType ParseIntervalType(string intervalType)
		{
			if (string.IsNullOrEmpty(intervalType))
				return null;

			var m = intervalTypeRegex.Match(intervalType);
			if(m != null && m.Success) {
				var category = m.Groups["category"].Value;
				var name = m.Groups["name"].Value;
				if (string.IsNullOrEmpty(category))
					return null;
				if (string.IsNullOrEmpty(name))
					return null;
				return new ScheduleIntervalType
				{
					Category = category.Trim(),
					Name = name.Trim()
				};
			}
			return null;
		}
		
		/// <summary>
		/// One shift or break from the file: StandardType marks it as attendance or break, and for
		/// attendance ScheduleInterval holds the configured "Category - Name" text.
		/// </summary>
		private class ImportWorkShift
        {
			public static ImportWorkShift Create(string empNo, DateTime start, DateTime end, TimeSpan? length, DateTime day, bool isWholeDay, string scheduleInterval)
            {
				// A whole-day shift runs from the day itself to one day after end.
				if (isWholeDay)
					return new ImportWorkShift { EmpNo = empNo, Start = day, End = end.AddDays(1), Length = length, Day = day, IsWholeDay = true, ScheduleInterval = scheduleInterval, StandardType = ScheduleStandardIntervalType.Attendence };
				else
					return new ImportWorkShift { EmpNo = empNo, Start = start, End = end, Length = length, Day = day, IsWholeDay = false, ScheduleInterval = scheduleInterval, StandardType = ScheduleStandardIntervalType.Attendence };
            }

			public static ImportWorkShift CreateBreak(string empNo, DateTime start, DateTime end, TimeSpan? length, DateTime day)
            {
				return new ImportWorkShift { EmpNo = empNo, Start = start, End = end, Length = length, Day = day, StandardType = ScheduleStandardIntervalType.Break };
            }

			public string EmpNo { get; set; }
			
            public DateTime Day { get; set; }

            public bool IsWholeDay { get; set; }

            public DateTime Start { get; set; }

            public DateTime End { get; set; }

            public TimeSpan? Length { get; set; }

            public string ScheduleInterval { get; set; }

            public ImportWorkShift WholeDayAbsenceShift { get; set; }

            public ScheduleStandardIntervalType? StandardType { get; set; }

            public override string ToString()
            {
                return string.Format("{0:yyyyMMdd HH:mm} - {1:yyyyMMdd HH:mm}, {2}, Day: {3:yyyyMMdd}, IsWholeDay: {4}", Start, End, ScheduleInterval, Day, IsWholeDay);
            }
        }
		
		public DateTime NewSyncTime {
			get {
				return this.newSyncTime;
			}
		}
	}
}
