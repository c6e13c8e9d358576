/*
 * Builds a per-employee scheduled time report from the selected resource memberships, grouped by
 * employment. Each group yields a page header, a table with one row per workday and a summary
 * table, and the layout repeats these with a page break between employees. For each employee,
 * absence intervals are first split into one entry per calendar day. Then each workday's work
 * intervals, or its absence intervals if it has no work, are merged into one span. A span starting
 * on a date that has an absence entry becomes an absence row; any other becomes a work row, and
 * the summary totals both kinds separately.
 */
using System;
using LanvoTo.Transformations;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using PRITANEX.Collections;
using LanvoTo.Import;
using LanvoTo.Payroll;
using System.Data;
using System.Text;
using PRITANEX.License;

namespace LanvoTo.WebTime.Bocif
{
	public class ScheduledTimeDetailsReportGenerator : HeaderedReportGenerator
	{
		#region Report

		public ScheduledTimeDetailsReportGenerator(string parameter)
			: base(parameter)
		{
		}

		protected override string LayoutDocumentXml
		{
			get
			{
				// Each id ending in _* matches the numbered ids built in GetReportData, and the
				// Repeater emits header, day table, summary and page break once per employee. The
				// six day-table columns and two summary columns must match the cell counts built
				// there.
				return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='Report' type='Repeater'>
                    <Item id='PageHeader_*'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                    </Item>
                  <Item id='Scheduledays_*' type='Table'>                                    
                    <Column Width='25' />
                    <Column Width='25' />
                    <Column Width='25' Align='Right'/>
                    <Column Width='25' Align='Right'/>
                    <Column Width='25' Align='Right' />
                    <Column Width='50' />
                  </Item>
                  <Item id='Summary_*' type='Table'>
                    <Column Width='60' />
                    <Column Width='15' Align='Right' />
                  </Item>
                 <Item id='PageBreak'/>
                </Item>
                </ReportLayout>
                ";
			}
		}

		public override string ReportName
		{
			get { return Localization.GetText(Texts.Report_ScheduledTimeDetailReport); }
		}

		public override object GetData()
		{
			// The path names the related data loaded with each membership; GetReportData reads
			// Employment.Employee, Workdays and their Schedule from it.
			return Selection.GetResourceMemberships("employment/employee||workday/scheduleinterval", true);
		}

		public override string GetReportTitle(object data)
		{
			// Expects a ResourceMembership with Employment and Employee set; any other object
			// leaves resource null and the next line throws.
			var resource = data as ResourceMembership;

			return this.ReportName + " " + Localization.GetText(Texts.Report_For) +" "+resource.Employment.Employee.Name.Format() + " - " 
				+ resource.Employment.Employee.EmployeeNumber;
		}

		public override XmlReportData GetReportData()
		{
			var resources = (IEnumerable<ResourceMembership>)GetData();
			// Memberships without employment are dropped, and the rest are grouped by internal
			// employment id, so an employee with several memberships gets one page.
			var indexed = resources.Where(r => r.Employment != null).Index(r => r.Employment.Id.ToInternalId());

			var data = new XmlReportData();
			// Numbers each employee's header and tables, starting at 1, so their ids are unique
			// and match the layout wildcards.
			var count = 1;

			// Groups are ordered by comparing the first membership of each with the selection's
			// sort rule.
			foreach (var group in indexed
				.OrderBy((a, b) => Selection.SortComparison(a.Value.First(), b.Value.First())))
			{
				var header = new XmlPageHeader("PageHeader_" + count);
				// The company name comes from the licensed customer and is the same on every page.
				header.AddHeader(new XmlReportHeader() { Id = "Company", Value = PRITANEX.License.LicenseRuntimeCaller.LicensedCustomer.CustomerName });
				header.AddHeader(new XmlReportHeader() { Id = "Name",
					Value = this.GetReportTitle(group.Value.First())
				}); 
				header.AddHeader(new XmlReportHeader()
					{
						Id = "Period",
						Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod)
					});
				data.AddPageHeader(header);

				var planInterval = new List<SchedulePlanInterval>();
				var scheduleDays = new List<ScheduleDay>();

				#region  day shifting
				// Gathers every absence-type interval from all workdays of this employee's
				// memberships; only these are split into days.
				var listOfScheduleTime = resources.Where(a => a.Employment != null && a.Employment.Id.ToInternalId() == group.Key).SelectMany(r => r.Workdays)
					.SelectMany(r => r.Schedule.EmptyIfNull()).Where(r => ReportHelper.IsAbsenceType(r.StandardType)).ToList();

				foreach (var schtime in listOfScheduleTime)
				{
					// An interval within one date gives one entry whose Start and End are both
					// that date at midnight.
					if (schtime.Start.Date == schtime.End.Date)
					{
						ScheduleDay sd = new ScheduleDay();
						sd.Start = schtime.Start.Date;
						sd.End = schtime.End.Date;
						sd.ScheduleType = schtime.StandardType;
						scheduleDays.Add(sd);
					}
					else
					{
						// A multi-day interval gives one whole-date entry for each date before its
						// end date. For example, Mon 22:00 to Wed 06:00 gives Mon and Tue here,
						// and the check below adds Wed ending at 06:00.
						DateTime loopStart = schtime.Start.Date;
						while (schtime.End.Date > loopStart)
						{
							ScheduleDay sd = new ScheduleDay();
							sd.Start = loopStart;
							sd.End = loopStart;
							sd.ScheduleType = schtime.StandardType;
							scheduleDays.Add(sd);
							loopStart = loopStart.AddDays(1);
						}
						// Adds the end date only when the interval runs past its midnight, so an
						// end at exactly 00:00 adds no entry for that date.
						if (schtime.End.Date == loopStart && schtime.End > loopStart)
						{
							ScheduleDay sd = new ScheduleDay();
							sd.Start = loopStart;
							sd.End = schtime.End;
							sd.ScheduleType = schtime.StandardType;
							scheduleDays.Add(sd);

						}
					}
				}

				#endregion  day shifting

				// A workday of a date planned only for other employees has no Schedule and adds no row.
				foreach (var workday in resources.Where(a => a.Employment != null && a.Employment.Id.ToInternalId() == group.Key).SelectMany(r => r.Workdays).Where(w => w.Schedule != null).ToList())
				{
					var innerAbsenceIntervalDetected = false;
					var absenceStart = DateTime.MinValue;
					var absenceEnd = DateTime.MinValue;
					var absenceLength = 0.0;
					// Stays at the default value if a workday has an empty Schedule.
					var scheduleStart = workday.Schedule.Select(s => s.Start).FirstOrDefault();
					var scheduleTypes = ScheduleStandardIntervalType.Attendence;

					// Work intervals are collected, or the absence intervals of a day planned as
					// absence only. The first sets the start and the type, each later one moves the
					// end, and every one adds its hours to the length. Gaps between them are not
					// counted, so 08-12 and 13-17 give the span 08:00-17:00 with a length of 8.
					var absenceOnly = !workday.Schedule.Any(s => s.StandardType == ScheduleStandardIntervalType.Attendence);
					foreach (var interval in workday.Schedule)
					{
						if (interval.StandardType == ScheduleStandardIntervalType.Attendence || (absenceOnly && ReportHelper.IsAbsenceType(interval.StandardType)))
						{
							if (innerAbsenceIntervalDetected == true)
							{
								absenceEnd = interval.End;
								absenceLength += (interval.End - interval.Start).TotalHours;
							}
							else
							{
								absenceStart = interval.Start;
								absenceEnd = interval.End;
								absenceLength += (interval.End - interval.Start).TotalHours;
								scheduleTypes = interval.StandardType;
								innerAbsenceIntervalDetected = true;

							}
						}
					}
					// A workday with no Work or absence interval leaves both values at MinValue
					// and adds no row.
					if (absenceStart != DateTime.MinValue || absenceEnd != DateTime.MinValue)
					{
						// Looks for an absence entry on the span's start date; scheduleDays holds
						// every absence day of this employee, not only those of this workday.
						var tempscheduleDays = scheduleDays.Where(a => a.Start.Date == absenceStart.Date).ToList();
						if (tempscheduleDays.AnyAndNotNull())
						{
							var planInt = new SchedulePlanInterval();
							// The row keeps the span's times but takes its date from the entry,
							// and its type from the first matching entry. So a workday with work
							// intervals still becomes an absence row when an absence day falls on
							// its start date.
							planInt.Start = tempscheduleDays.First().Start.Date.Add(absenceStart.TimeOfDay);
							planInt.End = (tempscheduleDays.First().End.Date).Add(absenceEnd.TimeOfDay);
							planInt.Length = absenceLength;
							planInt.IsAbsence = true;
							planInt.ScheduleType = tempscheduleDays.First().ScheduleType;
							planInterval.Add(planInt);
						}
						else
						{
							// Reached only when no absence entry shares the start date, so the
							// span came from work intervals; it becomes a work row typed by its
							// first interval.
							planInterval.Add(new SchedulePlanInterval()
							{
								Start = absenceStart,
								End = absenceEnd,
								Length = absenceLength,
								IsAbsence = false,
								ScheduleType = scheduleTypes
							});
						}
					}
				}
				var scheduledays = new XmlReportTable("Scheduledays_" + count, new[]{
					Localization.GetText(Texts.Report_Weekday),
					Localization.GetText(Texts.Report_Date), 
					Localization.GetText(Texts.Report_From_F),
					Localization.GetText(Texts.Report_To),
					Localization.GetText(Texts.Report_PlannedTime),
					Localization.GetText(Texts.Report_Absence)
				});

				// Absence rows show weekday, date and the absence type text; work rows show
				// weekday, date, start, end and length in the selection's duration format. Weekday
				// and date follow the current culture.
				scheduledays.Row = planInterval.Select(sd => new XmlReportTableRow()
				{
					column = new string[]{
					sd.Start.ToString("dddd"),
					sd.Start.Date.ToShortDateString(),
					sd.IsAbsence ?  string.Empty : sd.Start.FormatTimeOfDay(),
					sd.IsAbsence ? string.Empty : sd.End.FormatTimeOfDay(),
					sd.IsAbsence ? string.Empty : TimeSpan.FromHours(sd.Length).Format(Selection.DurationFormat).ToString(),
					sd.IsAbsence ? ReportHelper.GetScheduleIntervalText(sd.ScheduleType) : string.Empty 
				}

				}).ToList().ToArray();
				data.AddTable(scheduledays);

				var summary = new XmlReportTable("Summary_" + count, new[]{
					Localization.GetText(Texts.Report_Account),
					Localization.GetText(Texts.Report_Time), 
				});

				// The summary is one row whose two cells each hold two lines, labels in the first
				// and totals in the second, so the lines pair up.
				summary.Row = new[]{
					new XmlReportTableRow()
					{
						column = SumPlannedTime(planInterval.ToList(), Selection.DurationFormat) 
					}
				};
				data.AddTable(summary);
				count++;
			}
			return data;
		}

		private string[] SumPlannedTime(IEnumerable<SchedulePlanInterval> intervals, ReportDurationFormat durationFormat)
		{
			var timeDurationWork = TimeSpan.Zero;
			var timeDurationPlannedAbsense = TimeSpan.Zero;
			var plannedTextColumn = new StringBuilder();
			var valueTextColumn = new StringBuilder();

			// Absence rows still add their Length, the summed hours of their absence intervals,
			// though the table hides it. For example, an 8-hour work row and a 4-hour absence row
			// give totals of 8 and 4 before formatting.
			foreach (var interval in intervals)
			{
				if (interval.IsAbsence)
				{
					timeDurationPlannedAbsense += TimeSpan.FromHours(interval.Length);
				}
				else
				{
					timeDurationWork += TimeSpan.FromHours(interval.Length);
				}
			}
			plannedTextColumn.AppendLine(Localization.GetText(Texts.Report_PlannedAttendence_Total));
			valueTextColumn.AppendLine(timeDurationWork.Format(durationFormat));
			plannedTextColumn.AppendLine(Localization.GetText(Texts.Report_PlannedAbsence_Total));
			valueTextColumn.AppendLine(timeDurationPlannedAbsense.Format(durationFormat));

			return new string[] { plannedTextColumn.TrimNewLine().ToString(), valueTextColumn.TrimNewLine().ToString() };
		}
		#endregion Report
	}
}
