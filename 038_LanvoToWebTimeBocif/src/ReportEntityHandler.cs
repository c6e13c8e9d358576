/*
 * Turns a report query into a generated report file. A static table maps each report name to a
 * factory that takes the raw parameter string. GetQuery looks up the filter's name and, when it is
 * found, stores the created generator on a ReportEntityQuery. When that query is enumerated, it
 * checks the generator's rights and produces a single Report: either the generator's own XML bytes
 * or a PDF rendered from its report data and layout. An unknown name or a failed rights check
 * yields no results.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using LanvoTo.Bocif;
using LanvoTo.Component.Reports;
using LanvoTo.Contracts;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class ReportEntityHandler : EntityHandler<object, Report, ReportFilter>
    {
        /// <summary>
        /// The table is filled once by the static constructor and only read afterwards; keys use
        /// the default case-sensitive string comparer, so the filter name must match the lower-case
        /// keys exactly.
        /// </summary>
        static Dictionary<string, Func<string, IReportGenerator>> reportGenerators = new Dictionary<string, Func<string, IReportGenerator>>();

        static ReportEntityHandler()
        {
            // Each key must be unique, because a duplicate Add throws inside the static
            // constructor and makes the whole type unusable.
            reportGenerators.Add("unitabsence", (p) => { return new OrganizationalUnitAbsenceReportGenerator(p); });
            reportGenerators.Add("unitattendence", (p) => { return new OrganizationalUnitAttendenceReportGenerator(p); });
            reportGenerators.Add("unitovertime", (p) => { return new OrganizationalUnitOvertimeReportGenerator(p); });
            reportGenerators.Add("unittotals", (p) => { return new OrganizationalUnitTotalsReportGenerator(p); });
            reportGenerators.Add("unittimebank", (p) => { return new OrganizationalUnitTimeBankReportGenerator(p); });
            reportGenerators.Add("unitflexitime", (p) => { return new OrganizationalUnitFlexitimeReportGenerator(p); });
            reportGenerators.Add("resourcetime", (p) => { return new ResourceTimeRegisterReportGenerator(p); });
            reportGenerators.Add("resourcealerts", (p) => { return new ResourceAlertReportGenerator(p); });
            reportGenerators.Add("unitdoctorsnote", (p) => { return new OrganizationalUnitDoctorsNoteReportGenerator(p); });
            reportGenerators.Add("costcentresummary", (p) => { return new CostCentreSummaryReport(p); });
            reportGenerators.Add("costcentredetails", (p) => { return new CostCentreDetailsReport(p); });
            reportGenerators.Add("resourcecostcentre", (p) => { return new ResourceCostCentreReport(p); });
            reportGenerators.Add("rightsgroup", (p) => { return new RightsGroupReportGenerator(p); });
            reportGenerators.Add("payrolltransaction", (p) => { return new PayrollTransactionReportGenerator(p); });
            reportGenerators.Add("scheduledtimedetails", (p) => { return new ScheduledTimeDetailsReportGenerator(p); });
            reportGenerators.Add("scheduledtimeoverview", (p) => { return new ScheduledTimeOverviewReportGenerator(p); });
            reportGenerators.Add("projectemployeereport", (p) => { return new ProjectEmployeeReport(p); });
            reportGenerators.Add("projectaccountreport", (p) => { return new ProjectAccountReport(p); });
            reportGenerators.Add("selectedprojectreport", (p) => { return new SelectedProjectReport(p); });
            reportGenerators.Add("multipleprojectreport", (p) => { return new MultipleProjectReport(p); });
            reportGenerators.Add("activitytotalsreport", (p) => { return new ActivityTotalsReport(p); });
            reportGenerators.Add("projectvsattendancereportperday", (p) => { return new ProjectVsAttendanceReportPerDay(p); });
            reportGenerators.Add("projectvsattendancereportperperiod", (p) => { return new ProjectVsAttendanceReportPerPeriod(p); });
            reportGenerators.Add("workdaynote", (p) => { return new WorkdayNoteReportGenerator(p); });
            reportGenerators.Add("selectedpersonnelledgerreport", (p) => { return new SelectedPersonnelLedgerReport(p); });
            reportGenerators.Add("selectedpersonnelledgerreportxml", (p) => { return new SelectedPersonnelLedgerReportXML(p); });
            reportGenerators.Add("othersrightssummary", (p) => { return new OthersRightsGenerator(p); });
        }

        public override EntityQuery GetQuery()
        {
            var query = new ReportEntityQuery();
            // A missing or unregistered name leaves Generator null, which the query later turns
            // into an empty result rather than an error.
            if (Filter.Name.HasValue && reportGenerators.ContainsKey(Filter.Name.Value))
                query.Generator = reportGenerators[Filter.Name.Value](Filter.Parameter.Value);
            return query;
        }

        public class ReportEntityQuery : EntityQuery
        {
            public IReportGenerator Generator { get; set; }

            protected override IEnumerable<KeyValuePair<object, Report>> GetResultsInternal()
            {
                // Because this is an iterator, the body runs only when the results are enumerated,
                // so the rights check and report generation happen then, not in GetQuery.
                if (Generator != null && Generator.TryAssertRight())
                {
                    // XML reports take their bytes straight from GetXMLData and are named after
                    // GetFileName plus a timestamp down to seconds, ending in .xml.
                    if (Generator.IsXMLReport())
                    {
                        Report report = new Report();
                        report.Data = Generator.GetXMLData();
                        report.Name = string.Format("{0}_{1:yyyy_MM_dd_HHmmss}.xml", Generator.GetFileName(), DateTime.Now);
                        yield return QueryResult(null, report);
                    }
                    else
                    {
                        Report report = new Report();
                        // PDF reports get a fixed name prefix plus a timestamp; the content comes
                        // from rendering GetReportData against GetLayoutDocument.
                        report.Name = string.Format("webTime_Report_{0:yyyyMMdd_HHmmss}.pdf", DateTime.Now);
                        report.Data = LanvoTo.Component.Reports.ReportHelper.GenerateReport(Generator.GetReportData(), Generator.GetLayoutDocument());
                        yield return QueryResult(null, report);
                    }
                }
            }
        }
    }
}
