/*
 * Builds a report of employees whose attendance time is greater than the time booked on projects
 * in the report period. GetReportData fills the page header, then calls GetData for the resource
 * memberships and GetDiffStatus for each one. GetDiffStatus adds up attendance and project time
 * across the workdays. Only employees with a positive difference become table rows. If no employee
 * has one, the report shows a single text item instead of the table. The ids in the layout XML
 * must match the ids that GetReportData passes to the report data.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Component;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    ///  Ger en rapport på skillnad mellan projekt och närvaro under perioden.
    /// </summary>
    public class ProjectVsAttendanceReportPerPeriod : HeaderedReportGenerator
    {
        public ProjectVsAttendanceReportPerPeriod(string parameter)
            : base(parameter)
        {
        }

        protected override string LayoutDocumentXml
        {
            get
            {
                // The four column widths line up with the four values in each row: employee name,
                // then attendance, project time and difference, with the three durations
                // right-aligned. PageHeader, Details and errorText are the ids that GetReportData
                // fills.
                return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>                  
                    <Item id='PageHeader'>
                      <Item id='Company' type='Header' />
                      <Item id='Name' type='Header' />                      
                      <Item id='Period' type='Header' />
                    </Item>                                       
                    <Item id='Details' type='Table' alternateRowColor='true'>
                      <Column Width='115'/>
                      <Column Width='20' Align='Right'/>
                      <Column Width='20' Align='Right'/>
                      <Column Width='20' Align='Right'/>
                    </Item>
                    <Item id='errorText' type='Text'/>                      
                </ReportLayout>
                ";
            }
        }

        public override string ReportName
        {
            get
            {
                return "Skillnad mellan projekt och närvaro";
            }
        }

        public List<ResourceMembership> GetData()
        {
            // The parameter is added to the shared query context before the selection call. The
            // pipe-separated path strings name the employee and the account, activity item and
            // project data that the per-workday sums later read.
            QueryContext.Parameters.Add("ignoreBalance", "true");
            var resources = Selection.GetResourceMemberships("employment/employee"
                                                            + "|workday/workdayinterval/accounttransaction/account/accountdomain"
                                                            + "|workday/workdayinterval/accounttransaction/activity/activityitem"
                                                            + "|workday/workdayinterval/accounttransaction/activity/project");
            return resources.ToList();
        }

        public override Component.Reports.XmlReportData GetReportData()
        {
            var reportData = new LanvoTo.Component.Reports.XmlReportData();

            var header = new Component.Reports.XmlPageHeader("PageHeader");
            header.AddHeader(new Component.Reports.XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            header.AddHeader(new Component.Reports.XmlReportHeader { Id = "Name", Value = ReportName });
            header.AddHeader(new Component.Reports.XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod) });
            reportData.AddPageHeader(header);

            var resources = GetData();
            var rows = new List<Component.Reports.XmlReportTableRow>();
            // Rows are sorted by the formatted employee name, which is the same string shown in
            // the first column.
            foreach (var resource in resources.OrderBy((a, b) => a.Employment.Employee.Name.Format().CompareTo(b.Employment.Employee.Name.Format())))
            {
                var status = GetDiffStatus(resource);
                // Employees whose attendance equals or is less than their project time are left
                // out, so the report never shows a zero or negative difference.
                if (status.HasDifference)
                    rows.Add(new Component.Reports.XmlReportTableRow
                    {
                        column = new string[] {resource.Employment.Employee.Name.Format(),
                                   status.Attendance.FormatWithZero(Selection.DurationFormat),
                                   status.ProjectTime.FormatWithZero(Selection.DurationFormat),
                                   status.Difference.FormatWithZero(Selection.DurationFormat)}
                    });
            }

            // With no qualifying employee the Details table is not added at all, so the output
            // contains either the table or the errorText message.
            if (!rows.Any())
            {
                reportData.AddText("errorText", "Hittade inga diffar i systemet.");
            }
            else
            {
                reportData.AddTable(new Component.Reports.XmlReportTable("Details", new[] { "Anställd","Närvaro", "Projekt","Skillnad"  })
                {
                    Row = rows.ToArray()
                });
            }

            return reportData;
        }

        private class DiffStatus
        {
            public DiffStatus()
            {
                Attendance = new TimeSpan();
                ProjectTime = new TimeSpan();
            }

            public TimeSpan Attendance { get; set; }
            public TimeSpan ProjectTime { get; set; }
            /// <summary>
            /// Attendance minus project time. For example, 8h attendance and 6h project time give
            /// 2h, while 6h and 8h give a negative −2h.
            /// </summary>
            public TimeSpan Difference { get { return Attendance.Subtract(ProjectTime); } }
            /// <summary>
            /// Only a strictly positive difference counts, so the −2h case gives false.
            /// </summary>
            public bool HasDifference { get { return Difference.TotalMinutes > 0; } }
        }

        private DiffStatus GetDiffStatus(ResourceMembership resource)
        {
            var status = new DiffStatus();
            // Workdays with no account transactions in any interval are skipped. Both sums are
            // built over the same remaining days.
            foreach (var workday in resource.Workdays.Where(o => o.WorkdayIntervals.SelectMany(i => i.AccountTransactions).Any()))
            {
                status.Attendance = status.Attendance.Add(GetAttendance(workday));
                status.ProjectTime = status.ProjectTime.Add(GetProjectTime(workday));
            }
            return status;
        }

        private TimeSpan GetProjectTime(Workday workday)
        {
            // A transaction counts as project time only if its activity is set and is marked as a
            // project. Transactions without an activity are ignored here.
            var transactions = workday.WorkdayIntervals.SelectMany(o => o.AccountTransactions.Where(t => t.Activity != null && t.Activity.IsProject));
            return transactions.Select(o => o.AmountTS()).Sum();
        }

        private TimeSpan GetAttendance(Workday workday)
        {
            // Attendance counts only transactions whose account's standard type is WorkAccount599,
            // no matter which activity or project they belong to.
            var transactions = workday.WorkdayIntervals.SelectMany(o => o.AccountTransactions.Where(t => t.GetAccount().StandardType == StandardAccountType.WorkAccount599));
            return transactions.Select(o => o.AmountTS()).Sum();
        }
    }
}
