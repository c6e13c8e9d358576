namespace LanvoTo.WebTime.Bocif
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Component.Reports;

    using PRITANEX.Collections;
    using Transformations;

    /// <summary>
    /// Report that shows a list of absences for a unit within a period.
    /// </summary>
    public class OrganizationalUnitAbsenceReportGenerator : HeaderedReportGenerator
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationalUnitAbsenceReportGenerator class.
        /// </summary>
        /// <param name="parameter">The parameter to the report.</param>
        public OrganizationalUnitAbsenceReportGenerator(string parameter)
            : base(parameter)
        {
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public override string ReportName
        {
            get
            {
                return Localization.GetText(Texts.Report_AbsenceReport);
            }
        }

        /// <summary>
        /// Column widths must match the cell counts built below: five for Resources (number, name,
        /// date, account, time) and two for Summary.
        /// </summary>
        protected override string LayoutDocumentXml
        {
            get
            {
                return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='PageHeader'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                  </Item>
                  <Item id='Resources' type='Table'>
                    <Column Width='20' />
                    <Column Width='60' />
                    <Column Width='20' />
                    <Column Width='60' />
                    <Column Width='15' Align='Right' />
                  </Item>
                  <Item id='Summary' type='Table'>
                    <Column Width='60' />
                    <Column Width='15' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
            }
        }

        /// <summary>
        /// Gets all data for the report.
        /// </summary>
        /// <returns>Data for report.</returns>
        public override object GetData()
        {
            // Avoid recalculation of balance.
            QueryContext.Parameters.Add("ignoreBalance", "true");

            // The path string selects which related data is loaded with each membership;
            // GenerateReportData reads employee, workdays, intervals, transactions and accounts
            // from it.
            return this.Selection.GetResourceMemberships(
                  "employment/employee|workday/workdayinterval/accounttransaction/account");
        }

        /// <summary>
        /// Generate report data.
        /// </summary>
        /// <param name="report">The report object.</param>
        /// <param name="data">The data needed for the report data.</param>
        public override void GenerateReportData(XmlReportData report, object data)
        {
            // The cast assumes GetData supplied this object; any other type throws
            // InvalidCastException here.
            IEnumerable<ResourceMembership> memberships = (IEnumerable<ResourceMembership>)data;
            // The projection is deferred, so it runs again for each table below; Transactions is
            // materialized with ToList so Count works and each employee's list is built once per
            // enumeration. Only time-account transactions on absence accounts with a non-zero
            // amount are kept.
            var empTransactions = memberships.Select(
                r => new
                    {
                        EmployeeNumber = r.Employment.Employee.EmployeeNumber,
                        Name = r.Employment.Employee.Name.Format(),
                        Transactions = r.Workdays
                            .SelectMany(wd => wd.WorkdayIntervals
                                                .SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>()
                                                .Where(at => ((TimeAccount)at.Account).StandardType == StandardAccountType.Absence
                                                    && at.AmountTS != TimeSpan.Zero)))
                            .ToList()
                    });

            report.AddTable(new XmlReportTable(
                "Resources",
                new string[] { Localization.GetText(Texts.Report_Employeeno_Short), Localization.GetText(Texts.Report_Name), Localization.GetText(Texts.Report_Date), Localization.GetText(Texts.Report_Account), Localization.GetText(Texts.Report_Time) })
            {
                // Each employee becomes a single row: number and name, then three cells whose
                // lines line up by index, one line per transaction. An employee with three
                // absences gives one row with three-line date, account and time cells.
                Row = empTransactions.
                      Where(e => e.Transactions.Count > 0). // Skip employees without absences in period
                      Select(e => new XmlReportTableRow()
                                    {
                                        column = new string[] { e.EmployeeNumber, e.Name }
                                                 .Append(GroupTransactions(e.Transactions, this.Selection.DurationFormat))
                                                 .ToList()
                                                 .ToArray()
                                    })
                      .ToList()
                      .ToArray()
            });

            // Built from the same filtered transactions as the detail table, so employees without
            // absences add nothing to the summary.
            var ts = empTransactions.SelectMany(e => e.Transactions);
            report.AddTable(new XmlReportTable(
               "Summary",
               new string[] { Localization.GetText(Texts.Report_Account), Localization.GetText(Texts.Report_Time) })
            {
                // The summary is one row whose cells hold one line per account plus a final total
                // line.
                Row = new XmlReportTableRow[] { 
                new XmlReportTableRow(){column = SumTransactions(ts, this.Selection.DurationFormat) }
                }
            });
        }

        /// <summary>
        /// Takes a list of transactions and returns a grouped string array, listing date, name and duration.
        /// </summary>
        /// <param name="transactions">List of transactions.</param>
        /// <param name="durationFormat">Duration Format.</param>
        /// <returns>String array containing structured strings of all transactions.</returns>
        private static string[] GroupTransactions(IEnumerable<TimeAccountTransaction> transactions, ReportDurationFormat durationFormat)
        {
            StringBuilder dateStr = new StringBuilder();
            StringBuilder nameStr = new StringBuilder();
            StringBuilder durationStr = new StringBuilder();
            // Sorted by transaction time so dates read chronologically; the three builders must be
            // appended together to keep their lines aligned.
            List<TimeAccountTransaction> orderedTransactions = transactions.OrderBy((a, b) => a.TransactionTime.CompareTo(b.TransactionTime));
            foreach (TimeAccountTransaction tt in orderedTransactions)
            {
                dateStr.AppendLine(tt.TransactionTime.ToShortDateString());
                nameStr.AppendLine(tt.Account.FormatShortName());
                durationStr.AppendLine(tt.AmountTS.Format(durationFormat));
            }

            // TrimNewLine drops the trailing line break so the cell has no empty last line; with
            // no transactions every cell is an empty string.
            return new string[] { dateStr.TrimNewLine().ToString(), nameStr.TrimNewLine().ToString(), durationStr.TrimNewLine().ToString() };
        }

        /// <summary>
        /// Takes a list of transactions and returns a grouped string array, listing account names and summarized durations.
        /// </summary>
        /// <param name="transactions">List of transactions.</param>
        /// <param name="durationFormat">Duration Format.</param>
        /// <returns>String array with containing structured strings of all sums of absences from transactions.</returns>
        private static string[] SumTransactions(IEnumerable<TimeAccountTransaction> transactions, ReportDurationFormat durationFormat)
        {
            // Accounts are matched by internal id rather than by reference, so transactions
            // carrying different TimeAccount instances for the same account land under one key.
            DelegateEqualityComparer<TimeAccount> comparer = new DelegateEqualityComparer<TimeAccount>(
                (a, b) => a.Id.ToInternalId().Value == b.Id.ToInternalId().Value, a => a.Id.ToInternalId().Value);
            
            // We'll use the dict to be able to sum up the transactions of specific accounts
            ListDictionary<TimeAccount, TimeAccountTransaction> dict = transactions.Index(t => t.Account, comparer);

            StringBuilder acct = new StringBuilder();
            StringBuilder dur = new StringBuilder();
            TimeSpan sum = TimeSpan.Zero;
            // Accounts are ordered with ReportHelper.CompareTimeAccount for display; the summary
            // order does not depend on transaction order.
            var timeAccounts = dict.Keys.OrderBy((a, b) => ReportHelper.CompareTimeAccount(a, b));
            foreach (TimeAccount timeAccount in timeAccounts)
            {
                acct.AppendLine(timeAccount.FormatShortName());
                // Per-account total, e.g. 2h 30m and 1h give 3h 30m; it is also added to the grand
                // total.
                TimeSpan localSum = dict[timeAccount].Select(a => a.AmountTS).Sum();
                sum += localSum;
                dur.AppendLine(localSum.Format(durationFormat));
            }

            // Add summed total.
            acct.AppendLine(Localization.GetText(Texts.Report_Sum));
            // The grand total line is always added, so with no transactions the summary shows only
            // the sum label and a zero duration.
            dur.AppendLine(sum.Format(durationFormat));
            return new string[] { acct.TrimNewLine().ToString(), dur.TrimNewLine().ToString() };
        }
    }
}
