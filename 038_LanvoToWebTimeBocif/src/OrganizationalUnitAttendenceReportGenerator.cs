/*
 * Builds an attendance report that lists, per employee, planned attendance time, reported time and
 * the number of days with reported time, followed by a totals row. GetData loads resource
 * memberships together with their workdays, intervals, account transactions and accounts. It
 * either loads them straight from the selection or runs a second query keyed on the employment ids
 * of the selected memberships. GenerateReportData then folds secondary memberships into the
 * primary membership of the same employment and drops memberships without workdays. It sorts the
 * rest by the selection and writes one row per membership into the table the layout names
 * Resources.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{    
    public class OrganizationalUnitAttendenceReportGenerator : HeaderedReportGenerator
    {        
        /// <summary>
        /// The Resources table id must match the name given to the XmlReportTable below, and its
        /// five columns line up with the five header texts and the five cells of each row, the last
        /// three being the right-aligned figures.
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
                    <Column Width='25' />
                    <Column Width='70' />
                    <Column Width='30' Align='Right'/>
                    <Column Width='25' Align='Right'/>
                    <Column Width='25' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
            }
        }

        public OrganizationalUnitAttendenceReportGenerator(string parameter) : base(parameter) { }

        public override string ReportName
        {
            get { return Localization.GetText(Texts.Report_AttendenceReport); }
        }

        public override object GetData()
        {
            // Added before either branch, so the parameter is present both for the direct load and
            // for the query committed later.
            QueryContext.Parameters.Add("ignoreBalance", "true");

            // For an employment selection the memberships are loaded in one call, with the whole
            // path down to the transaction accounts the report reads.
            if (Selection.Type == ReportResourceType.Employment)
            {
                return Selection.GetResourceMemberships("employment/employee|workday/workdayinterval/accounttransaction/account", true);
            }

            var memberships = Selection.GetResourceMemberships("employment/employee", true).ToList();
            // With no memberships there are no employment ids for the parameter, so an empty list
            // is returned and the report gets only its sum row.
            if (!memberships.Any())
            {
                return new List<ResourceMembership>();
            }

            var employments = memberships.Select(o => o.Employment).ToList();

            // Builds a comma-separated list of internal ids; the trailing comma is trimmed when
            // the parameter is added, so ids 4 and 9 give "4,9".
            string ids = "";

            foreach (Employment employment in employments)
            {
                ids += employment.Id.ToInternalIdentifier().Value + ",";
            }

            QueryContext.Parameters.Add("internalemploymentid", ids.TrimEnd(','));


            // The path asks for the employee and, through each employment's memberships, their
            // workdays down to the transaction accounts that GenerateReportData and the predicates
            // at the end read.
            QueryContext.ViewFilter.Current
                        .AddNext<EmploymentOID, Employment, IdentifierResourceFilter>(Resource.Employment)
                        .AddFromString(
                                       "employee|resourcemembership/employment/employee|resourcemembership/workday/workdayinterval/accounttransaction/account"
                                      );

            var query = QueryContext.ViewFilter.TryGetQuery<EmploymentOID, Employment, IdentifierResourceFilter>(Resource.Employment);
            {
                // The query runs on Commit, so its results are read only after this call.
                QueryContext.Commit();//Execute query

                var employmentsResult = query.GetResourcesOrNull().ToList();

                // Flattens the memberships of every loaded employment into one sequence;
                // non-primary ones among them are folded in later by MergeTransactions.
                return employmentsResult.SelectMany(o => o.ResourceMemberships);
            }
        }

        List<ResourceMembership> MergeTransactions(IEnumerable<ResourceMembership> resources)
        {
            // When every membership is primary there is nothing to merge, and the input is
            // returned without the memberships that have no employment.
            if (resources.Any(o => o.IsPrimary == false) == false)
                return resources.Where(o => o.Employment != null).ToList();
            // Memberships are matched by the internal id of their employment; secondaries whose
            // employment has no primary membership in the input are not returned.
            var primaryResources = resources.Where(o => o.Employment != null && o.IsPrimary).ToList();
            var secundaryResources = resources.Where(o => o.Employment != null && o.IsPrimary == false).ToList();
            foreach (var primaryResource in primaryResources)
            {
                if (secundaryResources.Any(o => o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value))
                {
                    var workdays = secundaryResources.Where(o => o.Workdays != null && o.Workdays.Any() && o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value).SelectMany(o => o.Workdays).ToList();
                    // For example, if the primary has a workday on the 1st and a secondary has
                    // workdays on the 1st and the 2nd, the secondary's intervals for the 1st are
                    // appended to the primary's, and the workday for the 2nd is added whole.
                    foreach (var workday in workdays)
                    {
                        // A secondary date with no primary workday is added to the primary as it
                        // is.
                        var primaryWorkday = primaryResource.Workdays.Where(o => o.Date == workday.Date).FirstOrNull();
                        if (primaryWorkday == null)
                        {
                            primaryResource.Workdays = primaryResource.Workdays.Append(workday).ToList().ToArray();
                            continue;
                        }
                        // Intervals are concatenated, not merged by time, so every transaction of
                        // both memberships is kept and counted.
                        var intervals = primaryWorkday.WorkdayIntervals.ToList();
                        intervals.AddRange(workday.WorkdayIntervals);
                        primaryWorkday.WorkdayIntervals = intervals.ToArray();
                    }
                }
            }               
            // The workdays are changed on the primary objects themselves, so the primary
            // memberships in the input see the same changes.
            return primaryResources;
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            // The data is the membership sequence returned by GetData.
            var resources = MergeTransactions((IEnumerable<ResourceMembership>)data);
            
            // Only memberships with at least one workday get a row; table is a deferred query,
            // evaluated again when the sum row reads it.
            var table = Selection.Sort(resources.Where(w => w.Workdays.Count() > 0))
                                        .Select(r => new
                                        {
                                            EmployeeNumber = r.Employment.Employee.EmployeeNumber,
                                            Name = r.Employment.Employee.Name.Format(),
                                            Transactions = r.Workdays.SelectMany(wd => wd.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>())).ToList()
                                        });

            XmlReportTable resourcesTable = new XmlReportTable("Resources", new[] { Localization.GetText(Texts.Report_Employeeno_Short), Localization.GetText(Texts.Report_Name),
                                Localization.GetText(Texts.Report_PlannedAttendence), Localization.GetText(Texts.Report_TimeAttending), Localization.GetText(Texts.Report_DaysAttended) })
            {
                // A final sum row totals both durations across all employee rows; its number and
                // days cells are left empty.
                Row = (from e in table
                       select new XmlReportTableRow()
                       {
                           // Planned and reported time sum AmountTS over Attendance and Time
                           // accounts respectively; days attended counts distinct dates of Time
                           // transactions, so two on one date and one on the next give 2.
                           column = new[] {
                                                    e.EmployeeNumber,
                                                    e.Name,
                                                    e.Transactions.Where(IsPlannedTime).Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat),
                                                    e.Transactions.Where(IsReportedTime).Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat),
                                                    e.Transactions.Where(IsAttendedDay).Index(t => t.TransactionTime.Date).Keys.Count.ToString()
                                                        }
                       }).Append(new XmlReportTableRow()
                       {
                           column = new[] {
                                                            string.Empty,
                                                            Localization.GetText(Texts.Report_Sum),
                                                            table.SelectMany(e => e.Transactions).Where(IsPlannedTime).Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat),
                                                            table.SelectMany(e => e.Transactions).Where(IsReportedTime).Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat),
                                                            string.Empty}
                       }).ToList().ToArray()
            };

            report.AddTable(resourcesTable);
        }

        /// <summary>
        /// The account's standard type decides which column a transaction feeds; IsReportedTime and
        /// IsAttendedDay test the same type, so they select exactly the same transactions.
        /// </summary>
        private static bool IsPlannedTime(TimeAccountTransaction t) { return t.Account.StandardType == StandardAccountType.Attendance; }
        private static bool IsReportedTime(TimeAccountTransaction t) { return t.Account.StandardType == StandardAccountType.Time; }
        private static bool IsAttendedDay(TimeAccountTransaction t) { return t.Account.StandardType == StandardAccountType.Time; }

    }
    
}
