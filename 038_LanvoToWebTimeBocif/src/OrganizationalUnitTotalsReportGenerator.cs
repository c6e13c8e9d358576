/*
 * Builds a table of time-account totals for the selected resource memberships, with one row per
 * account and a final sum row. GetData loads the memberships together with their workdays,
 * intervals, transactions and accounts. For a non-employment selection it does this through a
 * query on the employments behind the selected memberships. GenerateReportData casts that result
 * to IEnumerable<ResourceMembership>, folds secondary memberships into the primary membership of
 * the same employment, and keeps only time-account transactions of the eight listed standard
 * types. It then groups them by account and writes each account's total under the column for its
 * standard type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitTotalsReportGenerator : HeaderedReportGenerator
    {
        #region Header xml
        /// <summary>
        /// One 71-wide account column plus eight right-aligned 13-wide columns, matching the nine
        /// headers built in GenerateReportData.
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
                    <Column Width='71' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                    <Column Width='13' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
            }
        }
        #endregion

        public OrganizationalUnitTotalsReportGenerator(string parameter) : base(parameter) { }

        #region ReportGenerator

        public override string ReportName
        {
            get { return Localization.GetText(Texts.Report_UnitTotals); }
        }

        public override object GetData()
        {
            // Added before either branch runs, so both kinds of load are made with this flag.
            QueryContext.Parameters.Add("ignoreBalance", "true");
            // For an employment selection, one call loads the memberships along the whole employee
            // and workday/interval/transaction/account path.
            if (this.Selection.Type == ReportResourceType.Employment)
            {
                return this.Selection.GetResourceMemberships("employment/employee|workday/workdayinterval/accounttransaction/account", true);
            }

            // Otherwise only memberships with their employee are loaded here, just to learn which
            // employments to query.
            var resourceMemberships = this.Selection.GetResourceMemberships("employment/employee", true).ToList();
            // With nothing selected it returns an empty list and builds no employment query.
            if (!resourceMemberships.Any())
            {
                return new List<ResourceMembership>();
            }

            var employmentProxies = resourceMemberships.Select(o => o.Employment).ToList();
            // Internal ids 12 and 34 give "12,34,", which TrimEnd turns into "12,34". An
            // employment shared by several memberships appears once per membership.
            string employmentList = "";
            foreach(var e in employmentProxies)
            {
                employmentList += e.Id.ToInternalIdentifier().Value + ",";
            }
            QueryContext.Parameters.Add("internalemploymentid", employmentList.TrimEnd(','));

            // The employment filter pulls in each employment's memberships with their workdays,
            // intervals, transactions and accounts, which the result below is built from.
            QueryContext.ViewFilter.Current.AddNext<EmploymentOID, Employment, IdentifierResourceFilter>(Resource.Employment)
                .AddFromString("employee|resourcemembership/employment/employee|resourcemembership/workday/workdayinterval/accounttransaction/account");

            var eqt = QueryContext.ViewFilter.TryGetQuery<EmploymentOID, Employment, IdentifierResourceFilter>(Resource.Employment);
            // Commit comes after the filter is set up and before the query's resources are read.
            QueryContext.Commit();
            var employments = eqt.GetResourcesOrNull().ToList();

            // Flattens the memberships of every loaded employment into one sequence.
            return employments.SelectMany(o => o.ResourceMemberships);
        }

        /// <summary>
        /// When there is no secondary membership, all memberships come back unchanged. Otherwise
        /// only primary memberships with an employment are returned, and secondary data is merged
        /// into them in place. Secondary memberships and memberships without an employment are
        /// dropped from the result.
        /// </summary>
        private List<ResourceMembership> MergeTransactions(IEnumerable<ResourceMembership> resources)
        {
            if (!resources.Any(o => !o.IsPrimary))
            {
                return resources.ToList();
            }
            var primaryResources = resources.Where(o => o.Employment != null && o.IsPrimary).ToList();
            var secondaryResources = resources.Where(o => o.Employment != null && !o.IsPrimary).ToList();
            foreach (var primaryResource in primaryResources)
            {
                // Primary and secondary memberships are matched by the value of the employment's
                // internal id.
                if (secondaryResources.Any(o => o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value))
                {
                    // Gathers workdays only from secondaries that have at least one workday.
                    var otherWorkdays = secondaryResources.Where(o => o.Workdays != null && o.Workdays.Any() && o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value).SelectMany(o => o.Workdays).ToList();
                    foreach (var workday in otherWorkdays)
                    {
                        // A secondary workday on a date where the primary has no workday is
                        // added to the primary as it is.
                        var primaryWorkday = primaryResource.Workdays.Where(o => o.Date == workday.Date).FirstOrDefault();
                        if (primaryWorkday == null)
                        {
                            primaryResource.Workdays = primaryResource.Workdays.Concat(new[] { workday }).ToArray();
                            continue;
                        }
                        // When both have a workday on the same date, the secondary's intervals are
                        // appended to the primary's. Their transactions are then counted once,
                        // under the primary.
                        List<WorkdayInterval> wis = primaryWorkday.WorkdayIntervals.ToList();
                        wis.AddRange(workday.WorkdayIntervals);
                        primaryWorkday.WorkdayIntervals = wis.ToArray();
                    }
                }
            }
            return primaryResources;
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            // MergeTransactions runs once here. The flattening and filtering after it is lazy and
            // reruns each time transactions is enumerated: by Index, and again by each of the
            // eight sum-row columns.
            var transactions = MergeTransactions((IEnumerable<ResourceMembership>)data).SelectMany(rm => rm.Workdays.SelectMany(wd => wd.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions))).OfType<TimeAccountTransaction>().Where(t => standardTypes.Any(st => t.Account.StandardType == st));
            // Groups the transactions by account under the report's time-account comparer.
            // accounts[a] then yields one account's transactions.
            var accounts = transactions.Index(t => t.Account, ReportHelper.TimeAccountEqualityComparer);

            var table = new XmlReportTable("Resources", new List<string> { 
                Localization.GetText(Texts.Report_Account), 
                Localization.GetText(Texts.Report_Planned), 
                Localization.GetText(Texts.Report_Attendence),
                Localization.GetText(Texts.Report_Flexitime),
                Localization.GetText(Texts.Report_Overtime),
                Localization.GetText(Texts.Report_Supplement),
                Localization.GetText(Texts.Report_NightAndHoliday),
                Localization.GetText(Texts.Report_Offsite),
                Localization.GetText(Texts.Report_Absence) });
            // Rows follow CompareTimeAccount order. Each account's sum lands only in the column of
            // its own standard type, and GetTotal gives zero for the other seven. For example, a
            // Flex account with 1:30 and 0:45 shows 2:15 under Flexitime. The column order Plan,
            // Time, Flex, Overtime, Extra, ExtraDuty, Absence, AbsenceTime matches the header
            // order.
            table.Row = accounts.Keys.OrderBy(ReportHelper.CompareTimeAccount).Select(a => new XmlReportTableRow
            {
                column = new string[] { 
                    a.FormatName(), 
                    GetTotal(a, accounts[a], StandardAccountType.Plan).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.Time).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.Flex).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.Overtime).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.Extra).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.ExtraDuty).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.Absence).Format(Selection.DurationFormat),
                    GetTotal(a, accounts[a], StandardAccountType.AbsenceTime).Format(Selection.DurationFormat)
                }
            }).Append(new XmlReportTableRow() //Sum row
            {
                column = new string[] { 
                    Localization.GetText(Texts.Report_Sum), 
                    GetTotalOfType(transactions, StandardAccountType.Plan).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.Time).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.Flex).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.Overtime).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.Extra).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.ExtraDuty).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.Absence).FormatWithZero(Selection.DurationFormat),
                    GetTotalOfType(transactions, StandardAccountType.AbsenceTime).FormatWithZero(Selection.DurationFormat) 
                }
            }).ToArray();

            report.AddTable(table);

        }

        /// <summary>
        /// Zero unless the account's standard type is the column's type. Otherwise it is the sum of
        /// the given transactions' AmountTS.
        /// </summary>
        static TimeSpan GetTotal(TimeAccount account, IEnumerable<TimeAccountTransaction> transactions, StandardAccountType type)
        {
            if (account.StandardType != type) return TimeSpan.Zero;
            return transactions.Select(t => t.AmountTS).Sum();
        }
        
        /// <summary>
        /// Column total across all accounts of one standard type, summing the same values that the
        /// per-account rows show.
        /// </summary>
        static TimeSpan GetTotalOfType(IEnumerable<TimeAccountTransaction> transactions, StandardAccountType type)
        {
            return transactions.Where(t => t.Account.StandardType == type).Select(t => t.AmountTS).Sum();
        }
        #endregion

        #region Private constants

        /// <summary>
        /// The eight types that have a column. Transactions on accounts of any other standard type
        /// appear in neither the rows nor the sum row.
        /// </summary>
        static StandardAccountType[] standardTypes = new[] { StandardAccountType.Plan, StandardAccountType.Time, StandardAccountType.Flex, StandardAccountType.Overtime, StandardAccountType.Absence, StandardAccountType.ExtraDuty, StandardAccountType.Extra, StandardAccountType.AbsenceTime };
        #endregion
    }
}
