/*
 * Builds a per-employee report of the workdays on which attendance exceeds the time booked on
 * projects. GetReportData loads resource memberships for the selection and asks GetWorkDayDiff for
 * the qualifying days. It writes one table per employee with four rows per day: date, attendance,
 * project time and their difference. Attendance and project time are separate sums over the same
 * day's account transactions. Table ids are numbered to match the Details_* pattern in the
 * layout's Project repeater, and errorText is filled when no table was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using PRITANEX.Collections;
using PRITANEX.License;
using PRITANEX.Localization;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ProjectVsAttendanceReportPerDay : HeaderedReportGenerator
    {
        public ProjectVsAttendanceReportPerDay(string parameter)
            : base(parameter)
        { 
        }

        protected override string LayoutDocumentXml
        {
            get
            {
                // The item ids here must match those written by GetReportData: the three header
                // ids, Details_ plus a number for each employee table, and errorText. The first
                // column holds labels and the second holds right-aligned durations.
                return
                @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>                  
                    <Item id='PageHeader'>
                      <Item id='Company' type='Header' />
                      <Item id='Name' type='Header' />                      
                      <Item id='Period' type='Header' />
                    </Item>
                    <Item id='Project' type='Repeater'>                   
                        <Item id='Details_*' type='Table' alternateRowColor='true'>
                          <Column Width='155'/>
                          <Column Width='20' Align='Right'/>
                        </Item>
                    </Item>
                    <Item id='errorText' type='Text'/> 
                </ReportLayout>
                ";
            }
        }

        public override string ReportName
        {
            get { return "Skillnad mellan projekt och närvaro"; }
        }

        public List<ResourceMembership> GetData()
        {
            // The ignoreBalance flag is added to the shared query context before the memberships
            // are loaded; the pipe-separated path names the employee, account and activity
            // relations that the methods below read.
            QueryContext.Parameters.Add("ignoreBalance", "true");
            return Selection.GetResourceMemberships("employment/employee|workday/workdayinterval/accounttransaction/account/accountdomain|workday/workdayinterval/accounttransaction/activity/activityitem|workday/workdayinterval/accounttransaction/activity/project").ToList();
        }

        class WorkDayDiff
        {
            public DateTime Date { get; set; }
            public TimeSpan Attendance { get; set; }
            public TimeSpan ProjectTime { get; set; }
        }
        
        /// <summary>
        /// The header is built here rather than by the base, and its Name entry is just ReportName,
        /// so the selection description is not appended to the title.
        /// </summary>
        public override XmlReportData GetReportData()
        {
            XmlReportData rep = new XmlReportData();
            XmlPageHeader header = new XmlPageHeader("PageHeader");
            header.AddHeader(new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            header.AddHeader(new XmlReportHeader { Id = "Name", Value = ReportName });
            header.AddHeader(new XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod) });
            rep.AddPageHeader(header);

            var data = GetData();
            // The counter is incremented only when a table is added, so employees without
            // qualifying days leave no gaps: the tables become Details_1, Details_2 and so on.
            var repIndex = 1;
            foreach (var resource in data)
            {
                List<XmlReportTableRow> dataRow = new List<XmlReportTableRow>();
                // Days are sorted by ascending date through the comparison delegate before their
                // rows are written.
                var workDayDiff = GetWorkDayDiff(resource).OrderBy((a, b)=>a.Date.CompareTo(b.Date));
                if (workDayDiff.Any())
                {
                    foreach (var day in workDayDiff)
                    {
                        dataRow.Add(new XmlReportTableRow { column = new string[] { "[italic,bold]" + day.Date.ToString("yyyy-MM-dd"), "" } });
                        dataRow.Add(new XmlReportTableRow { column = new string[] { "    Närvaro", day.Attendance.FormatWithZero(Selection.DurationFormat) } });
                        dataRow.Add(new XmlReportTableRow { column = new string[] { "    Projekt", day.ProjectTime.FormatWithZero(Selection.DurationFormat) } });
                        // The difference row repeats the subtraction done in GetWorkDayDiff, so it
                        // is positive here, because only days with a positive difference are
                        // returned.
                        dataRow.Add(new XmlReportTableRow { column = new string[] { "[italic,underline]Skillnad", "[italic,underline]" + (day.Attendance - day.ProjectTime).FormatWithZero(Selection.DurationFormat) } });
                    }
                    rep.AddTable(new XmlReportTable("Details_" + repIndex, new string[] { resource.Employment.Employee.Name.Format(), Localization.GetText(Texts.Report_Hours) })
                    {
                        Row = dataRow.ToArray(),
                    });
                    repIndex++;
                }
            }
            // Without any employee table the report would be empty, so a fixed message goes into
            // the layout's errorText item instead.
            if(rep.TableData.Any() == false)
                rep.AddText("errorText", "Hittade inga diffar i systemet.");
            return rep;
        }

        private List<WorkDayDiff> GetWorkDayDiff(ResourceMembership resource)
        {
            List<WorkDayDiff> result = new List<WorkDayDiff>();
            // Workdays with no account transactions in any interval are skipped entirely.
            foreach (var day in resource.Workdays.Where(o => o.WorkdayIntervals.SelectMany(i => i.AccountTransactions).Any()))
            {
                var attendance = GetAttendance(day);
                var projectTime = GetProjectTime(day);
                var diff = attendance.Subtract(projectTime);
               
                // Only days where attendance is strictly greater than project time are kept. For
                // example, 8 hours of attendance against 7.5 hours of projects gives 30 minutes
                // and is listed, while equal times, or more project time than attendance, are
                // dropped.
                if (diff.TotalMinutes > 0)
                {
                    result.Add(new WorkDayDiff
                    {
                        Date = day.Date,
                        Attendance = GetAttendance(day),
                        ProjectTime = GetProjectTime(day),
                    });
                }
            }
            return result;
        }

        private TimeSpan GetProjectTime(Workday workday)
        {
            // Project time counts only transactions whose activity exists and is marked as a
            // project; transactions without an activity are ignored.
            var projctTransactions = workday.WorkdayIntervals.SelectMany(o => o.AccountTransactions.Where(t => t.Activity != null && t.Activity.IsProject));
            return projctTransactions.Select(o => o.AmountTS()).Sum();
        }

        private TimeSpan GetAttendance(Workday workday)
        {
            // Attendance is the sum of transactions on the work account of standard type
            // WorkAccount599, as in the period report.
            var attendance = workday.WorkdayIntervals.SelectMany(o => o.AccountTransactions.Where(t => t.GetAccount().StandardType == StandardAccountType.WorkAccount599));
            return attendance.Select(o => o.AmountTS()).Sum();
        }
    }
}
