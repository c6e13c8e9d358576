/*
 * Builds a table of each employee's planned working hours or absence for every day of the report
 * period, in blocks of up to seven days. GetReportData loads resource memberships and groups them
 * by employment. For each employee it reduces default-employment intervals to the earliest start
 * and latest end per day, and marks days covered by absence intervals. These per-employee day
 * lists go into empScheduleDays, so GetReportData must fill it before GetPlannedTime reads it.
 * Each block then gets a date header row, one row per employee and an empty spacer row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Bocif;
using LanvoTo.Component;
using LanvoTo.Component.Reports;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif {
	public class ScheduledTimeOverviewReportGenerator : HeaderedReportGenerator {
        /// <summary>
        /// Maps an employee group's first membership to one ScheduleDay per report day, in day
        /// order. GetPlannedTime reads it by position, so entry i belongs to the i-th element of
        /// Days.
        /// </summary>
        readonly Dictionary<ResourceMembership, List<ScheduleDay>> empScheduleDays = new Dictionary<ResourceMembership, List<ScheduleDay>>();

        public ScheduledTimeOverviewReportGenerator(string parameter) : base(parameter) {
        }

        protected override string LayoutDocumentXml {
            get {
                // The nine table columns match the nine cells of each row: employee number, name
                // and seven days. The header items Company, Name and Period match the header ids
                // added in GetReportData, and the _* items take the ids built there from
                // pageHeaderIndex.
                return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='Report' type='Repeater'>
                    <Item id='PageHeader_*'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                    </Item>                
                  <Item id='Scheduledays_*' type='Table'>
                    <Column Width='20' />                                    
                    <Column Width='36' />
                    <Column Width='17' Align='Right'/>
                    <Column Width='17' Align='Right'/>
                    <Column Width='17' Align='Right'/>
                    <Column Width='17' Align='Right' />
                    <Column Width='17' Align='Right'/>
                    <Column Width='17' Align='Right'/>
                    <Column Width='17' Align='Right'/>
                  </Item>                 
                 <Item id='PageBreak'/>
                </Item>
                </ReportLayout>
                ";
            }
        }

        public override string ReportName {
            get { return Localization.GetText(Texts.Report_ScheduledTimeOverviewReport); }
        }

        public override object GetData() {
            return Selection.GetResourceMemberships("employment/employee||workday/scheduleinterval");
        }
		/// <summary>
		/// Generates the report's days.
		/// </summary>
		/// <value>
		/// The days.
		/// </value>
		public IEnumerable<DateTime> Days {
            get {
                // The end date is excluded: a period from the 1st to the 15th gives 14 days. Times
                // of day on the period bounds are dropped.
                for (DateTime current = ReportPeriod.Start.Date; current < ReportPeriod.End.Date; current = current.AddDays(1)) {
                    yield return current;
                }
            }
        }

        public override XmlReportData GetReportData() {

            var data = GetData();

            // Keeps primary memberships and those with at least one workday. Memberships without
            // an employment are then left out of the grouping by employment internal id.
            var rms = ((IEnumerable<ResourceMembership>)data).Where(r => r.IsPrimary || r.Workdays.Count() > 0).ToList();

            var employees = rms.Where(r => r.Employment != null).Index(r => r.Employment.Id.ToInternalId());

            XmlReportData reportData = new XmlReportData();

            if (rms.Count == 0) {
                return reportData;
            }

            int pageHeaderIndex = 1;
            XmlPageHeader pageHeader = new XmlPageHeader("PageHeader_" + pageHeaderIndex);
            pageHeader.AddHeader(new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            // The title comes from the first membership; an empty selection has already returned
            // an empty report.
            pageHeader.AddHeader(new XmlReportHeader { Id = "Name", Value = GetReportTitle((rms as IEnumerable<ResourceMembership>).First()) });
            pageHeader.AddHeader(new XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod) });

            reportData.AddPageHeader(pageHeader);

            // The column titles are the weekday names of the seven days from the period start, so
            // Days must hold at least one day. Later blocks start seven days on, so they share
            // these weekday names.
            XmlReportTable table = new XmlReportTable("Scheduledays_" + pageHeaderIndex, new string[] { Localization.GetText(Texts.Report_Employeeno_Short),
                                                            Localization.GetText(Texts.Report_Name),
                                                            Days.First().ToString("dddd"),
                                                            Days.First().AddDays(1).ToString("dddd"),
                                                            Days.First().AddDays(2).ToString("dddd"),
                                                            Days.First().AddDays(3).ToString("dddd"),
                                                            Days.First().AddDays(4).ToString("dddd"),
                                                            Days.First().AddDays(5).ToString("dddd"),
                                                            Days.First().AddDays(6).ToString("dddd") });

            // Groups are ordered by the selection's comparison of their first memberships.
            foreach (var e in employees.OrderBy((a, b) => Selection.SortComparison.Invoke((a.Value as IEnumerable<ResourceMembership>).First(), (b.Value as IEnumerable<ResourceMembership>).First()))) {
                // A deferred query that turns each membership with an employment into its
                // default-employment intervals. It is filtered by employment id only when it is
                // read inside the day loop.
                var resourceMemberships = from s in rms.Where(r => r.Employment != null)
                                          select new {
                                              employmentId = s.Employment.Id.ToInternalId(),
                                              employeeNumber = s.Employment.Employee.EmployeeNumber,
                                              name = s.Employment.Employee.Name.Format(),
                                              scheduleIntervals =
                               (from st in s.Workdays.SelectMany(w => w.Schedule)
                                where st.StandardType == ScheduleStandardIntervalType.DefaultEmployment
                                select new SchedulePlanInterval {
                                    EmployeeNumber = s.Employment.Employee.EmployeeNumber,
                                    Name = s.Employment.Employee.Name.Format(),
                                    ScheduleType = st.StandardType,
                                    Start = st.Start,
                                    End = st.End,
                                    Length = (st.End - st.Start).TotalHours
                                }).ToList()
                                          };

                // This employee's intervals whose type ReportHelper.IsAbsenceType counts as
                // absence.
                var workdays = rms.Where(a => a.Employment != null && a.Employment.Id.ToInternalId() == e.Key)
                    .SelectMany(r => r.Workdays)
                    .SelectMany(r => r.Schedule).Where(r => ReportHelper.IsAbsenceType(r.StandardType))
                    .ToList();

                List<ScheduleDay> absenceDays = new List<ScheduleDay>();

                foreach (var interval in workdays) {
                    // Absence intervals are split into one entry per day. Monday 22:00 to
                    // Wednesday 06:00 adds Monday and Tuesday in the loop, then Wednesday with End
                    // 06:00. An interval ending exactly at Wednesday midnight adds no Wednesday
                    // entry.
                    if (interval.Start.Date == interval.End.Date) {
                        absenceDays.Add(new ScheduleDay() {
                            Start = interval.Start.Date,
                            End = interval.End.Date,
                            ScheduleType = interval.StandardType,
                        });
                    } else {
                        var date = interval.Start.Date;

                        while (interval.End.Date > date) {
                            absenceDays.Add(new ScheduleDay() {
                                Start = date,
                                End = date,
                                ScheduleType = interval.StandardType
                            });
                            date = date.AddDays(1);
                        }

                        if (interval.End.Date == date && interval.End > date) {
                            absenceDays.Add(new ScheduleDay() {
                                Start = date,
                                End = interval.End,
                                ScheduleType = interval.StandardType
                            });
                        }
                    }
                }

                List<ScheduleDay> tmpList = new List<ScheduleDay>();

                // The group's first membership is the dictionary key and the source of number and
                // name. GetPlannedTime is called with the same first membership.
                var firstMembership = e.Value.First();
                var membership = firstMembership as ResourceMembership;

                foreach (DateTime day in Days) {
                    // Finds the earliest start and latest end among intervals starting on this
                    // day. An interval running past midnight keeps its end on the next day.
                    DateTime min = DateTime.MaxValue;
                    DateTime max = DateTime.MinValue;

                    var tmptmpscheduleIntervals = resourceMemberships.Where(s => s.employmentId == e.Key).SelectMany(s => s.scheduleIntervals);

                    foreach (SchedulePlanInterval tmp in tmptmpscheduleIntervals) {
                        if (tmp.Start.Date == day.Date) {
                            if (tmp.Start < min) {
                                min = tmp.Start;
                            }

                            if (tmp.End > max) {
                                max = tmp.End;
                            }
                        }
                    }

                    // With no interval on this day, min and max become midnight of the day, which
                    // GetFormattedDay shows as an empty cell.
                    if (min == DateTime.MaxValue && max == DateTime.MinValue) {
                        min = max = day;
                    }

                    // An absence on the same date turns the day into an absence entry. It takes
                    // the first matching absence's type, keeps the planned times of day and leaves
                    // the employee fields unset.
                    var absencedayslist = absenceDays.Where(a => a.Start.Date == min.Date).ToList();

                    if (absencedayslist.AnyAndNotNull()) {
                        tmpList.Add(new ScheduleDay() {
                            Start = absencedayslist.First().Start.Date.Add(min.TimeOfDay),
                            End = absencedayslist.First().End.Date.Add(max.TimeOfDay),
                            IsAbsence = true,
                            ScheduleType = absencedayslist.First().ScheduleType
                        });
                    } else {
                        tmpList.Add(new ScheduleDay() {
                            EmployeeNumber = membership.Employment.Employee.EmployeeNumber.ToString(),
                            EmploymentId = e.Key,
                            Name = membership.Employment.Employee.Name.Format().ToString(),
                            Start = min,
                            End = max,
                            IsAbsence = false
                        });
                    }
                }

                // Each day added exactly one entry, so list positions line up with Days.
                empScheduleDays.Add(membership, tmpList);
            }
			// Spread over several pages

			var numberOfDays = Days.Count();
			
			// With 10 days, start 0 (10 left, more than 7) moves to 7, then 3 left sets start to
			// 10 and ends the loop. Exactly 7 days give one block.
			for (int start = 0; start < numberOfDays; ) {

				table.AddRow(GetHeaderRow(start));

				// Same ordering as the computation above, so the rows of every block follow the
				// selection's sort.
				foreach (var employee in employees.OrderBy(
						(a, b) => Selection.SortComparison((a.Value as IEnumerable<ResourceMembership>).First(), (b.Value as IEnumerable<ResourceMembership>).First()))) {

					XmlReportTableRow reportTableRow = new XmlReportTableRow();

					var firstMembership = employee.Value.First();
					var emp = firstMembership as ResourceMembership;

					// GetPlannedTime returns null for a membership missing from empScheduleDays.
					reportTableRow.column = GetPlannedTime(emp, start);
					table.AddRow(reportTableRow);
				}

				XmlReportTableRow space = new XmlReportTableRow();
				StringBuilder spaceBuilder = new StringBuilder();

				// A single empty cell that separates the blocks.
				space.column = new string[] { spaceBuilder.TrimNewLine().ToString() };
				table.AddRow(space);

				if ((numberOfDays - start) > 7) {
					start += 7;
				} else {
					start = numberOfDays;
				}
			}

			reportData.AddTable(table);

			return reportData;
		}

        /// <summary>
        /// Two blank cells sit above number and name, then come the short dates of up to seven days
        /// from start.
        /// </summary>
        private XmlReportTableRow GetHeaderRow(int start) {

            List<DateTime> days = Days.Select(t => t.Date).ToList();
            
			XmlReportTableRow tablerow = new XmlReportTableRow();

			tablerow.AddColumn(String.Empty);
			tablerow.AddColumn(String.Empty);

			for (int i = start; i < Days.Count(); i++) {
                if (i - start >= 7) {
                    break;
                }
                
                tablerow.AddColumn(days[i].Date.ToShortDateString());
			}

			return tablerow;
		}

        /// <summary>
        /// An absence shows the text for its interval type. A start at midnight, meaning no planned
        /// time, shows empty; otherwise the cell reads like "08:00 - 16:30".
        /// </summary>
        private string GetFormattedDay(ScheduleDay day) {
            if (day.IsAbsence) {
                return ReportHelper.GetScheduleIntervalText(day.ScheduleType);
            }

            if (day.Start.TimeOfDay == TimeSpan.Zero) {
                return String.Empty;
            }

            return day.Start.FormatTimeOfDay() + " - " + day.End.FormatTimeOfDay();
        }

        /// <summary>
        /// Cell 0 is the employee number, left blank unless the selection shows employment numbers,
        /// and cell 1 is the formatted name. Cells 2 to 8 take day entries from position index
        /// onward; cells left over when the list runs out stay null. Index 7 with 10 days fills
        /// cells 2–4 from entries 7–9.
        /// </summary>
        private string[] GetPlannedTime(ResourceMembership e, int index) {
            string[] formattedLogTime = new string[9];

            formattedLogTime[0] = Selection.ShowEmploymentNumbers ? e.Employment.Employee.EmployeeNumber : "";
            formattedLogTime[1] = e.Employment.Employee.Name.Format();

            List<ScheduleDay> scheduledayList = new List<ScheduleDay>();
            if (!empScheduleDays.TryGetValue(e, out scheduledayList)) {
                return null;
            }
            
            for (int i = 2; i < 9; i++) {

                if (index >= scheduledayList.Count()) {
                    break;
                }

                formattedLogTime[i] = GetFormattedDay(scheduledayList[index++]);
            }

            return formattedLogTime;
        }

    }

    /// <summary>
    /// Contains rows with employee scheduletime per day.
    /// </summary>
	public class ScheduleDay {
		/// <summary>
		/// EmploymentId, EmployeeNumber and Name are set only on entries that are not absences.
		/// </summary>
		public int? EmploymentId;
		public string EmployeeNumber;
		public string Name;
		public DateTime Start;
		public DateTime End;
        public ScheduleStandardIntervalType ScheduleType;
        public bool IsAbsence;
	}

    /// <summary>
    /// Length is the interval's duration in hours: 08:00 to 16:30 gives 8.5.
    /// </summary>
    public class SchedulePlanInterval {
        public string EmployeeNumber;
        public string Name;
        public ScheduleStandardIntervalType ScheduleType;
        public DateTime Start;
        public DateTime End;
        public double Length;
        public bool IsAbsence;
    }
}
