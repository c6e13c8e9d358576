/*
 * Builds two table reports, one for time bank accounts and one for flexitime accounts, showing
 * each selected resource's summed balance per account. Both classes take the same path. GetData
 * fetches resource memberships with their account balances and employees. GenerateReportData keeps
 * only memberships that hold at least one balance of the wanted standard account type. GetBalances
 * then turns each membership's balances into an account cell and a total cell. The classes differ
 * only in that account type, the localized report name and the period shown in the header, where
 * the flexitime report leaves the start open.
 */
namespace LanvoTo.WebTime.Bocif
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    using PRITANEX.Collections;

    using LanvoTo;
    using LanvoTo.Component.Reports;
    using LanvoTo.Transformations;

    using PRITANEX.Localization;
    using System.Text;

    #endregion

    /// <summary>
    /// Implements a report that lists the current settings of the time balance 
    /// for each resource in the organization.
    /// </summary>
    public class OrganizationalUnitTimeBankReportGenerator : HeaderedReportGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationalUnitTimeBankReportGenerator"/> class.
        /// </summary>
        /// <param name="parameter">The parameter. Unused.</param>
        public OrganizationalUnitTimeBankReportGenerator(string parameter) : base(parameter) { }

        /// <summary>
        /// The four columns, the last one right-aligned, match the four header texts given in
        /// GenerateReportData. The table id 'Resources' must match the id passed to XmlReportTable.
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
                    <Column Width='35' />
                    <Column Width='70' />
                    <Column Width='50' />
                    <Column Width='20' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
            }
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public override string ReportName
        {
            get
            {
                return Localization.GetText(Texts.Report_TimeBankReport);
            }
        }

        public override ViewPeriod ReportPeriod
        {
            get
            {
                // The header shows the query's view period unchanged.
                return QueryContext.ViewPeriod;
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public override object GetData()
        {
            // The path string lists accountbalance and employment/employee, which are the
            // relations GenerateReportData later reads from each membership.
            return Selection.GetResourceMemberships("accountbalance|employment/employee");
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            // The cast requires data to be a sequence of ResourceMembership. Memberships without
            // any time bank balance produce no row, so GetBalances always gets at least one
            // matching balance here.
            var selectedResources = from r in ((IEnumerable<ResourceMembership>)data)
                                    where r.AccountBalance.OfType<TimeAccountBalance>().Any(t => t.Account.StandardType == StandardAccountType.TimeBankTimeAccount)
                                    select r;

            report.AddTable(new XmlReportTable("Resources", new[] {
                                                    Localization.GetText(Texts.Report_Employeeno_Short),
                                                    Localization.GetText(Texts.Report_Name),
                                                    Localization.GetText(Texts.Report_Account),
                                                    Localization.GetText(Texts.Report_AccountTotal) })
            {
                // Each row joins the employee number and formatted name with the two strings from
                // GetBalances, giving the four cells the layout expects. When a resource has
                // several accounts, they appear on separate lines in the same order in the account
                // cell and the total cell.
                Row = selectedResources.Select(a => new XmlReportTableRow() { column = new[] { a.Employment.Employee.EmployeeNumber, a.Employment.Employee.Name.Format() }.Append(GetBalances(a.AccountBalance)).ToArray() }).ToList()
                                                                         .ToArray()
            });
        }

        /// <summary>
        /// Returns two strings: account short names and their summed balances, one account per
        /// line. Balances are sorted with CompareTimeAccount and merged while consecutive entries
        /// share an internal account id, so an account is summed into one line only when the sort
        /// places its entries next to each other. Example: A with Balance PT2H and BalanceForward
        /// PT1H, then A with PT30M and PT0S, then B with PT4H gives accounts A and B with totals of
        /// 3h30m and 4h, formatted with Selection.DurationFormat.
        /// </summary>
        private string[] GetBalances(AccountBalance[] balances)
        {
            StringBuilder account = new StringBuilder();
            StringBuilder total = new StringBuilder();

            TimeSpan balance = TimeSpan.Zero;
            TimeAccount previousAccount = null;

            foreach (TimeAccountBalance b in balances.OfType<TimeAccountBalance>().Where(b => b.Account.StandardType == StandardAccountType.TimeBankTimeAccount).OrderBy((a, b) => a.Account.CompareTimeAccount(b.Account)))
            {
                // On the first entry there is no previous account to write out.
                if (previousAccount != null)
                {
                    // A change of internal id closes the previous group: its name and sum are
                    // written and the running sum is reset before the new account's amounts are
                    // added.
                    if (previousAccount.Id.ToInternalId().Value != b.Account.Id.ToInternalId().Value)
                    {
                        account.AppendLine(previousAccount.FormatShortName());
                        total.AppendLine(balance.FormatWithZero(Selection.DurationFormat));
                        balance = TimeSpan.Zero;
                    }
                }

                // Balance and BalanceForward are XML duration strings, and both count toward the
                // account's total.
                balance += XmlConvert.ToTimeSpan(b.Balance) + XmlConvert.ToTimeSpan(b.BalanceForward);
                previousAccount = b.Account;
            }

            // The loop writes a group only when the next account starts, so the last group is
            // written here. With no matching balances nothing is appended, and two empty strings
            // are returned.
            if (previousAccount != null)
            {
                account.AppendLine(previousAccount.FormatShortName());
                total.AppendLine(balance.FormatWithZero(Selection.DurationFormat));
            }

            // AppendLine leaves a line break after the last entry, so TrimNewLine is applied to
            // both builders before they become cell text.
            return new[] { account.TrimNewLine().ToString(), total.TrimNewLine().ToString() };
        }
    }

    /// <summary>
    /// Mirrors the time bank report above but selects FlexitimeAccount balances, with its own
    /// report name and an open-started period.
    /// </summary>
    public class OrganizationalUnitFlexitimeReportGenerator : HeaderedReportGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationalUnitFlexitimeReportGenerator"/> class.
        /// </summary>
        /// <param name="parameter">The parameter. Unused.</param>
        public OrganizationalUnitFlexitimeReportGenerator(string parameter) : base(parameter) { }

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
                    <Column Width='35' />
                    <Column Width='70' />
                    <Column Width='50' />
                    <Column Width='20' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
            }
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public override string ReportName
        {
            get
            {
                return Localization.GetText(Texts.Report_FlexitimeReport);
            }
        }

        public override ViewPeriod ReportPeriod
        {
            get
            {
                // The start is left null and only the end of the view period is kept, so the
                // header shows the period up to the query's end.
                return new ViewPeriod(null, QueryContext.ViewPeriod.NullableEnd);
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public override object GetData()
        {
            return Selection.GetResourceMemberships("accountbalance|employment/employee");
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            // Only memberships with at least one flexitime balance get a row.
            var selectedResources = from r in ((IEnumerable<ResourceMembership>)data)
                                    where r.AccountBalance.OfType<TimeAccountBalance>().Any(t => t.Account.StandardType == StandardAccountType.FlexitimeAccount)
                                    select r;

            report.AddTable(new XmlReportTable("Resources", new[] {
                                                    Localization.GetText(Texts.Report_Employeeno_Short),
                                                    Localization.GetText(Texts.Report_Name),
                                                    Localization.GetText(Texts.Report_Account),
                                                    Localization.GetText(Texts.Report_AccountTotal) })
            {
                Row = selectedResources.Select(a => new XmlReportTableRow() { column = new[] { a.Employment.Employee.EmployeeNumber, a.Employment.Employee.Name.Format() }.Append(GetBalances(a.AccountBalance)).ToArray() }).ToList()
                                                                         .ToArray()
            });
        }

        private string[] GetBalances(AccountBalance[] balances)
        {
            StringBuilder account = new StringBuilder();
            StringBuilder total = new StringBuilder();

            TimeSpan balance = TimeSpan.Zero;
            TimeAccount previousAccount = null;

            // Uses the same grouping as the time bank GetBalances: balances are sorted by
            // CompareTimeAccount and merged while consecutive entries share an internal id.
            foreach (TimeAccountBalance b in balances.OfType<TimeAccountBalance>().Where(b => b.Account.StandardType == StandardAccountType.FlexitimeAccount).OrderBy((a, b) => a.Account.CompareTimeAccount(b.Account)))
            {
                if (previousAccount != null)
                {
                    if (previousAccount.Id.ToInternalId().Value != b.Account.Id.ToInternalId().Value)
                    {
                        account.AppendLine(previousAccount.FormatShortName());
                        total.AppendLine(balance.FormatWithZero(Selection.DurationFormat));
                        balance = TimeSpan.Zero;
                    }
                }

                // Adding BalanceForward first gives the same sum as the time bank version's order.
                balance += XmlConvert.ToTimeSpan(b.BalanceForward) + XmlConvert.ToTimeSpan(b.Balance);
                previousAccount = b.Account;
            }

            // Writes the final group, which the loop itself never writes out.
            if (previousAccount != null)
            {
                account.AppendLine(previousAccount.FormatShortName());
                total.AppendLine(balance.FormatWithZero(Selection.DurationFormat));
            }

            return new[] { account.TrimNewLine().ToString(), total.TrimNewLine().ToString() };
        }
    }
}
