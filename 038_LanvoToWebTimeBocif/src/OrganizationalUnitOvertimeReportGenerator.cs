/*
 * Builds a report of week overtime per employee. GetData loads resource memberships with their
 * workdays, intervals, account transactions and accounts. For an employment selection it loads
 * them directly; otherwise it runs a second query keyed on the selected employment ids.
 * GenerateReportData then merges secondary memberships into primaries and keeps the week overtime
 * time transactions. It fills the five-column table declared in LayoutDocumentXml with one row per
 * employee who has such transactions, plus a totals row. GroupTransactions turns a set of
 * transactions into the account, time and total cells of a row.
 */
using System;
using LanvoTo.Transformations;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using System.Text;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitOvertimeReportGenerator : HeaderedReportGenerator
    {
        public OrganizationalUnitOvertimeReportGenerator(string parameter)
            : base(parameter)
        {
        }

        /// <summary>
        /// The five Column entries line up with the five headers added in GenerateReportData; the
        /// two right-aligned ones hold the per-account times and the total.
        /// </summary>
        protected override string LayoutDocumentXml
        {
            get
            {
                return
                @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='PageHeader'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                  </Item>
                  <Item id='Resources' type='Table'>
                    <Column Width='20' />
                    <Column Width='60' />
                    <Column Width='65' />
                    <Column Width='15' Align='Right' />
                    <Column Width='15' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
            }
        }

        public override string ReportName
        {
            get
            {
                return Localization.GetText(Texts.Report_OvertimeReport);
            }
        }

        public override object GetData()
        {
            QueryContext.Parameters.Add("ignoreBalance", "true");
            if (Selection.Type == ReportResourceType.Employment)
            {
                return Selection.GetResourceMemberships("employment/employee|workday/workdayinterval/accounttransaction/account", true);
            }
            // Here the selected memberships only serve to find the employments; their transactions
            // come from the second query below.
            var resources = Selection.GetResourceMemberships("employment/employee", true).ToList();
            // Returning early keeps an empty id list from being set as the query parameter.
            if (!resources.Any())
            {
                return new List<ResourceMembership>();
            }

            var employments = resources.Select(o => o.Employment).ToList();
            var empvars = "";
            // Builds a comma-separated list of internal ids: for ids 5 and 9 the loop yields
            // "5,9," and TrimEnd leaves "5,9".
            foreach (var emp in employments)
            {
                empvars = empvars + emp.Id.ToInternalIdentifier().Value + ",";
            }
            QueryContext.Parameters.Add("internalemploymentid", empvars.TrimEnd(','));

            QueryContext.ViewFilter.Current.AddNext(Resource.Employment).AddFromString("employee|resourcemembership/employment/employee|resourcemembership/workday/workdayinterval/accounttransaction/account");
            var resourcesWithTransactions = QueryContext.ViewFilter.TryGetQuery(Resource.Employment);
            QueryContext.Commit();
            var temp = resourcesWithTransactions.GetResourcesOrNull().ToList();
            // Flattens each employment's memberships into one sequence, the same element type the
            // employment branch returns.
            return temp.SelectMany(o => o.ResourceMemberships);
        }

        /// <summary>
        /// Folds the workdays of secondary memberships into the primary membership of the same
        /// employment, dropping memberships without an employment.
        /// </summary>
        private List<ResourceMembership> MergeTransactions(IEnumerable<ResourceMembership> resources)
        {
            // With no secondary memberships the input is returned without the memberships that
            // have no employment.
            if(!resources.Any(o => !o.IsPrimary)) return resources.Where(o => o.Employment != null).ToList();

            var primaries = resources.Where(o => o.Employment != null && o.IsPrimary).ToList();
            var secondaries = resources.Where(o => o.Employment != null && !o.IsPrimary).ToList();

            foreach (var primaryResource in primaries)
            {
                // Matching is by internal id value, not object identity, so separate membership
                // objects of one employment are still merged.
                if (secondaries.Any(o => o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value))
                {
                    var secondaryWorkdays =
                        secondaries.Where(
                            o => o.Workdays != null && o.Workdays.Any() && o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value)
                            .SelectMany(o => o.Workdays)
                            .ToList();

                    foreach (var workday in secondaryWorkdays)
                    {
                        // On a date where the primary has no workday, the secondary workday is
                        // added to the primary as it is.
                        var primaryWorkday = primaryResource.Workdays.FirstOrDefault(o => o.Date == workday.Date);
                        if (primaryWorkday == null)
                        {
                            // Workdays is replaced by a new array with the secondary workday
                            // appended.
                            primaryResource.Workdays = primaryResource.Workdays.Concat(new[] { workday }).ToArray();
                            continue;
                        }
                        // On a shared date the intervals of both workdays are concatenated, so the
                        // primary workday carries both sets of transactions.
                        var workdayIntervals = primaryWorkday.WorkdayIntervals.ToList();
                        workdayIntervals.AddRange(workday.WorkdayIntervals);
                        primaryWorkday.WorkdayIntervals = workdayIntervals.ToArray();
                    }
                }
            }
            // Only primaries are returned, changed in place; a secondary whose employment matches
            // no primary does not appear in the result.
            return primaries;
        }

        public override void GenerateReportData(LanvoTo.Component.Reports.XmlReportData report, object data)
        {
            var resources = MergeTransactions((IEnumerable<ResourceMembership>)data);

            // Keeps only time account transactions on week overtime accounts, gathered across
            // every workday and interval of a membership.
            var employeeTransactions = resources.Select(r => new {
                r.Employment.Employee.EmployeeNumber,
                Name = r.Employment.Employee.Name.Format(),
                Transactions = r.Workdays.SelectMany(wd => wd.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>().Where(at => at.Account.StandardType == StandardAccountType.WeekOvertime))).ToList()
            });
            report.AddTable(new LanvoTo.Component.Reports.XmlReportTable("Resources", new[] {
                Localization.GetText(Texts.Report_Employeeno_Short), 
                Localization.GetText(Texts.Report_Name), 
                Localization.GetText(Texts.Report_Account),  
                Localization.GetText(Texts.Report_Time), 
                Localization.GetText(Texts.Report_Total)}) { 
                    // Employees without such transactions get no row; the totals row is appended
                    // in every case and sums the transactions of all employees.
                    Row = employeeTransactions.Where(e => e.Transactions.Count > 0).Select(e => new LanvoTo.Component.Reports.XmlReportTableRow { 
                        column = new[] {e.EmployeeNumber, e.Name}.Append(GroupTransactions(e.Transactions, Selection.DurationFormat)).ToList().ToArray()
                   }).Append(new LanvoTo.Component.Reports.XmlReportTableRow {
                        column = new[] { string.Empty, Localization.GetText(Texts.Report_Total) + ":"}.Append(GroupTransactions(employeeTransactions.SelectMany(t => t.Transactions), Selection.DurationFormat)).ToList().ToArray()
                    }).ToArray()
                }
            );
        }

        /// <summary>
        /// Returns account names, per-account times and the overall time as three cells. For
        /// example, account A with 1h and 2h and account B with 0.5h give names "A" and "B" on two
        /// lines, times 3h and 0.5h on two lines, and a total of 3.5h, each time written in the
        /// chosen duration format.
        /// </summary>
        static string[] GroupTransactions(IEnumerable<TimeAccountTransaction> transactions, ReportDurationFormat durationFormat)
        {
            // Groups transactions by account using the time account comparer, so accounts it deems
            // equal share one entry.
            var accountTransactions = transactions.Index(t => t.Account, ReportHelper.TimeAccountEqualityComparer);
            var accountNames = new StringBuilder();
            var amounts = new StringBuilder();
            foreach (var account in accountTransactions.Keys.OrderBy(ReportHelper.CompareTimeAccount))
            {
                accountNames.AppendLine(ReportExtensions.FormatShortName(account));
                amounts.AppendLine(accountTransactions[account].Select(t => t.AmountTS).Sum().Format(durationFormat));
            }
            // The trailing newline is trimmed so no cell ends with an empty line; the third cell
            // sums all transactions regardless of account.
            return new[] { accountNames.TrimNewLine().ToString(), amounts.TrimNewLine().ToString(), transactions.Select(t => t.AmountTS).Sum().Format(durationFormat) };
        }
    }
}
