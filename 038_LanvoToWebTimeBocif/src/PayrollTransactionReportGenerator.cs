/*
 * Builds a report listing the detail lines of one payroll transaction, with one table for each
 * organizational unit. GetData runs four queries in turn through the shared QueryContext:
 * accounts, employees, organizational units, and finally the transaction whose id came from the
 * constructor. It then joins each detail line's account, employee and unit ids to the loaded
 * objects. GetReportData adds the page headers and hands that joined data to GenerateReportData,
 * which groups the lines by unit into tables. The table ids and column count must match the layout
 * returned by LayoutDocumentXml.
 */
using PRITANEX.Localization;
using PRITANEX.License;
using PRITANEX.Logger;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvoTo.Bocif.Server;
using LanvoTo.Component.Reports;
using PRITANEX.Shared.DateSet;
using PRITANEX.Collections;
using LanvoTo.Entities;
using LanvoTo.Payroll;
using LanvoTo.Rule.Helpers;
using LanvoTo.Component;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class PayrollTransactionReportGenerator : HeaderedReportGenerator
    {
        #region Privates

        /// <summary>
        /// Id of the single payroll transaction to report, used in GetData's transaction filter.
        /// </summary>
        private int _transactionId;

        #endregion

        #region Constructor

        public PayrollTransactionReportGenerator(string parameter)
           
        {
            // Convert.ToInt32 throws FormatException for non-numeric text and yields 0 for a null
            // string.
            _transactionId = Convert.ToInt32(parameter);
        }

        #endregion

        #region ReportGenerator Overrides

        public override object GetData()
        {
            // Each query follows the same order: add a filter step, take the query handle, then
            // Commit. The handle's resources are read only after Commit has run, so reading them
            // earlier would find nothing loaded.
            QueryContext.ViewFilter.Current.AddNext<Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup).AddFromString("account");
            var accountQuery = QueryContext.ViewFilter.TryGetQuery<Entities.AccountGroup, AccountGroup, IdentifierResourceFilter>(Resource.AccountGroup);
            QueryContext.Commit();
            // Accounts come nested in account groups, so the items of all groups are flattened
            // into one list for lookup by id.
            var accounts = accountQuery.GetResourcesOrNull().SelectMany(o => o.Items).ToList();

            QueryContext.ViewFilter.Current.AddNext<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            var employeeQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            QueryContext.Commit();
            var employees = employeeQuery.GetResourcesOrNull().ToList();

            QueryContext.ViewFilter.Current.AddNext<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);
            var orgUnitQuery = QueryContext.ViewFilter.TryGetQuery<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>(Resource.OrganizationalUnit);
            QueryContext.Commit();
            // Flatten walks SubUnits, so details booked on nested units can be matched as well as
            // top-level ones.
            var organizationalunits = orgUnitQuery.GetResourcesOrNull().Flatten(o => o.SubUnits).ToList();

            // The filter limits this query to the transaction with _transactionId, so
            // GetFirstResourceOrNull picks that one.
            QueryContext.ViewFilter.Current.AddNext<Entities.PayrollTransaction, PayrollTransaction, IdentifierResourceFilter>(
                Resource.PayrollTransaction,
                new ResourceFilter<IdentifierResourceFilter>(f => f.Id == _transactionId));
            var payrollTransaction = QueryContext.ViewFilter.TryGetQuery<Entities.PayrollTransaction, PayrollTransaction, IdentifierResourceFilter>(Resource.PayrollTransaction);
            QueryContext.Commit();

            var transaction = payrollTransaction.GetFirstResourceOrNull();

            // Each detail's ids are compared by internal identifier value against the loaded
            // lists. FirstOrNull leaves Account, Employee or OrganizationalUnit null when no match
            // exists, for example when an employee is outside the current view.
            var data = new ExtendedPayrollTransaction()
            {
                From = transaction.From,
                To = transaction.To,
                PayrollCreated = transaction.PayrollCreated,
                Details = transaction.Details
                .Select(o => new PayrollTransactionExtendedDetails()
                    {
                        Account = accounts.Where(a => a.Id.ToInternalIdentifier().Value == o.AccountId.Value).FirstOrNull(),
                        Amount = o.Amount,
                        Employee = employees.Where(a => a.Id.ToInternalIdentifier().Value == o.EmployeeId.Value).FirstOrNull(),
                        From = o.From,
                        To = o.To,
                        OrganizationalUnit = organizationalunits.Where(a => a.Id.ToInternalIdentifier().Value == o.OrganizationalUnitId.Value).FirstOrNull(),
                        Unit = o.Unit,
                        WageType = o.WageType
                    }).ToList()
            };

            return data;
        }

        private class ExtendedPayrollTransaction
        {
            public DateTime PayrollCreated;
            public DateTime From;
            public DateTime To;
            public List<PayrollTransactionExtendedDetails> Details;
        }

        private class PayrollTransactionExtendedDetails
        {
            public Employee Employee;
            public OrganizationalUnit OrganizationalUnit;
            public Account Account;
            public string Amount;
            public PayrollAccountCodeUnit Unit;
            public DateTime From;
            public DateTime To;
            public string WageType;
        }

        /// <summary>
        /// PageHeader holds the three header ids set in GetReportData. The Repeater's 'Resources_*'
        /// table pattern matches the Resources_1, Resources_2 ... ids created in
        /// GenerateReportData. Its seven Column widths line up with the seven table columns.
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
                  <Item id='PayrollTransaction' type='Repeater'>
                    <Item id='Resources_*' type='Table'>
                      <Column Width='40' />
                      <Column Width='20' /> 
                      <Column Width='20' />
                      <Column Width='20' />
                      <Column Width='40' />
                      <Column Width='20' /> 
                      <Column Width='10' />                      
                    </Item>
                  </Item>
                </ReportLayout>
                ";
            }
        }

        public override string ReportName { get { return "Lönetransaktioner"; } }

        public override XmlReportData GetReportData()
        {
            var data = (ExtendedPayrollTransaction)GetData();

            XmlReportData report = new XmlReportData();
            XmlPageHeader pageHeader = new XmlPageHeader("PageHeader");
            pageHeader.AddHeader(new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            pageHeader.AddHeader(new XmlReportHeader { Id = "Name", Value = GetReportTitle(data) });
            // The To date is shown one day earlier, so it is read as an exclusive end. A To on the
            // first of a month prints as the last day of the previous month.
            pageHeader.AddHeader(new XmlReportHeader { Id = "Period", Value = "Period " + data.From.ToShortDateString() + " till " + data.To.Subtract(new TimeSpan(1, 0, 0, 0)).ToShortDateString() });
            report.AddPageHeader(pageHeader);

            GenerateReportData(report, data);

            return report;
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            var payrollTransaction = (ExtendedPayrollTransaction)data;
            List<OrganizationalUnit> organizationalUnits = new List<OrganizationalUnit>();
            foreach (var details in payrollTransaction.Details)
            {
                // Contains uses the equality of OrganizationalUnit to build a list of units, each
                // listed once, in the order they first appear.
                if (!organizationalUnits.Contains(details.OrganizationalUnit))
                {
                    organizationalUnits.Add(details.OrganizationalUnit);
                }
            }

            int number = 1;
            // Units are sorted by name, and number counts up from 1, so tables appear
            // alphabetically as Resources_1, Resources_2 and so on.
            foreach (var ou in organizationalUnits.OrderBy((a, b) => a.Name.CompareTo(b.Name)))
            {
                XmlReportTable table = new XmlReportTable(string.Format("Resources_{0}", number), new[]
                    {
                        ou.Name,
                        "Anst #",
                        "Från",
                        "Till",                    
                        "Konto",
                        "Löneart",
                        "Antal"
                    });
                List<XmlReportTableRow> rows = new List<XmlReportTableRow>();
                // Lines are assigned to the current unit by comparing internal identifiers rather
                // than object references.
                foreach (var detail in payrollTransaction.Details.Where(o => o.OrganizationalUnit.Id.ToInternalIdentifier() == ou.Id.ToInternalIdentifier()))
                {
                    // Lines without a matched employee produce no row. A unit whose lines all lack
                    // an employee still gets a table with only its header.
                    if (detail.Employee != null)
                    {
                        // Column order is name, employee number, from, to, account name, wage type
                        // and amount, matching the seven header labels above.
                        rows.Add(new XmlReportTableRow()
                                {
                                    column = new[]
                                            {
                                                detail.Employee.Name.Format()
                                            }
                                            .Append(detail.Employee.EmployeeNumber)                                        
                                            .Append(detail.From.ToShortDateString())
                                            .Append(detail.To.ToShortDateString())
                                            .Append(detail.Account.Name)
                                            .Append(detail.WageType)
                                            .Append(detail.Amount)
                                            .ToList()
                                            .ToArray()
                            });
                    }
                }

                table.Row = rows.ToArray();

                report.AddTable(table);
                number++;
            }
        }

        private string GetUnitPath(OrganizationalUnit ou)
        {
            // Joins the unit's Path with hyphens and appends its own name. A Path of A and B with
            // name C gives "A-B-C".
            return ou.Path.JoinString("-") + "-" + ou.Name;
        }

        private string FormatPermissions(IEnumerable<Permission> permissions)
        {
            // An empty sequence returns the empty string.
            string value = "";
            foreach (var p in permissions)
            {
                if (p.IsGlobal)
                {
                    // A global permission returns "Global" at once, and any paths gathered before
                    // it are dropped.
                    return "Global";
                }

                // Every path, including the last, is followed by a comma and a newline.
                value += GetUnitPath(p.OrganizationalUnit) + "," + Environment.NewLine;
            }
            return value;
        }

        #endregion
    }
}
