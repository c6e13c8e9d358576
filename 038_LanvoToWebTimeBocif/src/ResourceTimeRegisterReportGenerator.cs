/*
 * Builds a time register report with one page per employment. GetReportData loads memberships
 * through GetData and uses MergeTransactions to fold the workday intervals of non-primary
 * memberships into the primary membership of the same employment. For each employment it then
 * emits a page header, a day-by-day table and a totals table, numbered by a shared counter so
 * their ids fit the starred patterns in LayoutDocumentXml. Each workday row takes its entry and
 * exit times from GetRegistrations and its per-account amounts from GetTransactions. GetTotals
 * turns all of a page's workday intervals into summary figures and a two-column account list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRITANEX.Collections;
using PRITANEX.License;
using PRITANEX.Localization;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using LanvoTo.Component.Reports;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Report generator that turns a selection of employments into XmlReportData pages; the
    /// selection, query context and report period come from the base class.
    /// </summary>
    public class ResourceTimeRegisterReportGenerator : HeaderedReportGenerator
    {
        public ResourceTimeRegisterReportGenerator(String parameter)
            : base(parameter) { }

        /// <summary>
        /// Each repeated block holds a page header, an eight-column day table, a four-column totals
        /// table and a page break. GetReportData fills the starred ids with the page number, such
        /// as PageHeader_1 and Resources_1.
        /// </summary>
        protected override string LayoutDocumentXml { get { return 
            @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='Report' type='Repeater'>
                    <Item id='PageHeader_*'>
                      <Item id='Company' type='Header' />
                      <Item id='Name' type='Header' />
                      <Item id='Period' type='Header' />
                    </Item>
                    <Item id='Resources_*' type='Table'>
                      <Column Width='23' />
                      <Column Width='12' Align='Right' />
                      <Column Width='12' Align='Right' />
                      <Column Width='12' Align='Right' />
                      <Column Width='30' Align='Left' />
                      <Column Width='30' Align='Left' />
                      <Column Width='44' Align='Left' />
                      <Column Width='12' Align='Right' />
                    </Item>
                    <Item id='Totals_*' type='Table'>
                      <Column Width='70' />
                      <Column Width='17.5' Align='Right' />
                      <Column Width='70' />
                      <Column Width='17.5' Align='Right' />
                    </Item>
                    <Item id='PageBreak'/>
                  </Item>
                </ReportLayout>
                ";
            } }

        public override string ReportName
        {
            get { return Localization.GetText(Texts.Report_TimeRegisterReport); }
        }

        /// <summary>
        /// Returns an enumerable of ResourceMembership whose employee, accounts and registration
        /// reasons are loaded along the include paths, so the rest of the report can read them.
        /// </summary>
        public override object GetData()
        {
            // When the selection is already employments, its memberships can be loaded directly
            // with the full include paths.
            if (Selection.Type == ReportResourceType.Employment)
            {
                return Selection.GetResourceMemberships("employment/employee|" +
                "workday/workdayinterval/accounttransaction/account|" +
                "workday/workdayinterval/registration/registrationreason");
            }
            else
            {
                // For other selection types, only the employments are resolved first; they are
                // then reloaded as employment resources with the full include paths.
                var resourceMemberships =  Selection.GetResourceMemberships("employment/employee").ToList();

                // With no memberships the method returns early, so no empty id parameter or query
                // is built.
                if (!resourceMemberships.Any())
                    return new List<ResourceMembership>();

                var employments = resourceMemberships.Select(o => o.Employment).ToList();

                // Builds a comma-separated list of internal employment ids, e.g. ids 12 and 40
                // give "12,40," before the trailing comma is trimmed.
                var resourceIds = string.Empty;
                foreach (Employment employment in employments)
                {
                    resourceIds += employment.Id.ToInternalIdentifier().Value + ",";
                }
                QueryContext.Parameters.Add("internalemploymentid", resourceIds.TrimEnd(','));

                // The include paths are prefixed with resourcemembership/ because here they are
                // resolved from the employment resource, not from the membership.
                QueryContext.ViewFilter.Current
                    .AddNext(Resource.Employment)
                    .AddFromString("resourcemembership/employment/employee|" +
                      "resourcemembership/workday/workdayinterval/accounttransaction/account|" +
                      "resourcemembership/workday/workdayinterval/registration/registrationreason");
                var employmentQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Employment);
                // The query is taken from the filter before Commit, and its resources are read
                // only after Commit.
                QueryContext.Commit();

                var employmentResources = employmentQuery.GetResourcesOrNull().ToList();

                // Flattens every membership of every returned employment, so primary and
                // non-primary memberships are both handed on to MergeTransactions.
                return employmentResources.SelectMany(o => o.ResourceMemberships);
            }
        }

        /// <summary>
        /// Expects a ResourceMembership with Employment and Employee loaded; any other object makes
        /// the as-cast yield null and the member access throw.
        /// </summary>
        public override string GetReportTitle(object data)
        {
            var rm = data as ResourceMembership;
            return Localization.GetText(Texts.Report_TimeRegisterReport) + " " +
                Localization.GetText(Texts.Report_For) + " " + 
                rm.Employment.Employee.Name.Format() + " - " + 
                rm.Employment.Employee.EmployeeNumber;
        }

        /// <summary>
        /// If every membership is primary, the input is returned unchanged, including entries whose
        /// Employment is null. Otherwise, the intervals of the non-primary memberships are appended
        /// to the primary membership's workday on the same date, matched by internal employment id,
        /// and only primary memberships are returned.
        /// </summary>
        private List<ResourceMembership> MergeTransactions(IEnumerable<ResourceMembership> resources)
        {
            //return original if only contains primary memberships.
            if (!resources.Any(o => !o.IsPrimary))
                return resources.ToList();

            // Memberships without an Employment are dropped from both lists, since they cannot be
            // matched by id.
            var primaryResources = resources.Where(o => ((o.Employment) != null) && o.IsPrimary).ToList();

            var additionalResources = resources.Where(o => ((o.Employment) != null) && !o.IsPrimary).ToList();

            foreach (var primaryResource in primaryResources)
            {
                // Skips primary memberships that have no non-primary counterpart, leaving their
                // workdays untouched.
                if (additionalResources.Any(o => o.Employment.Id.ToInternalId().Value ==
                                                primaryResource.Employment.Id.ToInternalId().Value))
                {
                    // Collects the workdays of every matching non-primary membership; memberships
                    // with null or empty Workdays add nothing.
                    var additionalWorkdays =
                        additionalResources
                            .Where(o => (o.Workdays != null) && o.Workdays.Any() && 
                                        o.Employment.Id.ToInternalId().Value == primaryResource.Employment.Id.ToInternalId().Value)
                            .SelectMany(o => o.Workdays).ToList();

                    foreach (var workday in additionalWorkdays)
                    {
                        // First throws if the primary membership has no workday on that date, so
                        // each extra workday's date must already exist on the primary side.
                        var workdayIntervals = primaryResource.Workdays.Where(o => o.Date == workday.Date).First().WorkdayIntervals.ToList();
                        workdayIntervals.AddRange(workday.WorkdayIntervals);

                        // The merged list is written back as a new array, which changes the
                        // primary membership's workday in place.
                        primaryResource.Workdays.Where(o => o.Date == workday.Date).First().WorkdayIntervals = workdayIntervals.ToArray();
                    }
                }
            }

            return primaryResources;
        }

        public override XmlReportData GetReportData()
        {
            // One entry per internal employment id; only primary memberships with an Employment
            // take part.
            var resources = MergeTransactions((IEnumerable<ResourceMembership>)GetData());
            var resourceDict = resources.Where(r => r.IsPrimary && r.Employment!=null).IndexDistinct(null, r => r.Employment.Id.ToInternalId().Value, r => r);

            var data = new XmlReportData();
            // Page counter starting at 1; it numbers the header and both tables of the same page
            // so they share one suffix.
            var y = 1;
            // Pages follow the order defined by Selection.SortComparison on the memberships.
            foreach (var rm in resourceDict.OrderBy((a, b) => Selection.SortComparison(a.Value, b.Value)))
            {
                var ph = new XmlPageHeader("PageHeader_" + y);
                ph.AddHeader(new XmlReportHeader
                {
                    Id = "Company",
                    Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName
                });
                ph.AddHeader(new XmlReportHeader
                {
                    Id = "Name",
                    Value = GetReportTitle(rm.Value)
                });
                ph.AddHeader(new XmlReportHeader
                {
                    Id = "Period",
                    Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod),
                });
                data.AddPageHeader(ph);
                // Starts one day before the period, so the first loop step lands on the start
                // date.
                DateTime date = ReportPeriod.Start.AddDays(-1);
                var list = new List<XmlReportTableRow>();

                var sortedWds = rm.Value.Workdays.OrderBy((a, b) => a.Date.CompareTo(b.Date)).ToList();
                // Groups the workdays by date for the totals table at the end of the page.
                var wdsDays = sortedWds.Index(wd => wd.Date).ToList();
                foreach (var wd in sortedWds)
                {
                    // Emits zero rows until date is the day before this workday. Example: date is
                    // day 0 and the workday is on day 3, so rows are added for days 1 and 2 and
                    // the loop stops with date on day 2.
                    while (wd.Date.Date.AddDays(-1) != date.Date)
                    {
                        date = date.AddDays(1);
                        // A blank-dated row marks the start of each week, except when the Monday
                        // is the first day of the period.
                        if (date.Date.DayOfWeek == DayOfWeek.Monday && date.Date != ReportPeriod.Start.Date)
                            // ugly dirty, often encountered hack
                            list.Add(new XmlReportTableRow
                            {
                                column = new[]{
                                    string.Empty,
                                    System.TimeSpan.Zero.Format(Selection.DurationFormat),
                                    System.TimeSpan.Zero.Format(Selection.DurationFormat),
                                    System.TimeSpan.Zero.Format(Selection.DurationFormat)
                                }
                            });

                        // A filler row for a day without a workday has only four cells, so the
                        // entry, exit and account columns stay empty.
                        list.Add(new XmlReportTableRow
                        {
                            column = new[]{
                                date.Date.ToString("yyyy-MM-dd ddd"),
                                System.TimeSpan.Zero.FormatWithZero( Selection.DurationFormat),
                                System.TimeSpan.Zero.FormatWithZero( Selection.DurationFormat),
                                System.TimeSpan.Zero.Format( Selection.DurationFormat)
                            }
                        });
                    }

                    // On leaving the loop, date is the day before this workday, so the workday's
                    // own row is written here and date moves onto it.
                    if (wd.Date.Date.AddDays(-1) == date.Date)
                    {
                        date = wd.Date;

                        if (date.Date.DayOfWeek == DayOfWeek.Monday && date.Date != ReportPeriod.Start.Date)
                            // ugly dirty, often encountered hack
                            list.Add(new XmlReportTableRow
                            {
                                column = new[]{
                                    string.Empty,
                                    System.TimeSpan.Zero.Format( Selection.DurationFormat),
                                    System.TimeSpan.Zero.Format( Selection.DurationFormat),
                                    System.TimeSpan.Zero.Format( Selection.DurationFormat)
                                }
                            });
                        // Eight cells in layout order: date, scheduled time, presence balance and
                        // flexitime, then two cells from GetRegistrations and two from
                        // GetTransactions.
                        list.Add(new XmlReportTableRow
                        {
                            column = new[]{
                                wd.Date.ToString("yyyy-MM-dd ddd"),
                                wd.WorkdayIntervals
                                    .GetStandardSum(StandardAccountType.ScheduleTime)
                                    .FormatWithZero( Selection.DurationFormat),
                                wd.WorkdayIntervals
                                    .GetStandardSum(StandardAccountType.PresenceBalance)
                                    .FormatWithZero( Selection.DurationFormat),
                                wd.WorkdayIntervals
                                    .GetStandardSum(StandardAccountType.BalanceForwardFlexitime)
                                    .Format( Selection.DurationFormat)
                            }
                            .Append(GetRegistrations(wd.WorkdayIntervals))
                            .Append(GetTransactions(wd.WorkdayIntervals, Selection.DurationFormat))
                            .ToList()
                            .ToArray()
                        });
                    }
                }
                // Fills the rest of the period with zero rows up to the day before
                // ReportPeriod.End. Example: if End is day 8, the last row is day 7.
                while (date.Date < ReportPeriod.End.AddDays(-1).Date)
                {
                    date = date.AddDays(1);
                    if (date.Date.DayOfWeek == DayOfWeek.Monday && date.Date != ReportPeriod.Start.Date)
                        // ugly dirty, often encountered hack
                        list.Add(new XmlReportTableRow
                        {
                            column = new[]{
                                string.Empty,
                                System.TimeSpan.Zero.Format( Selection.DurationFormat),
                                System.TimeSpan.Zero.Format( Selection.DurationFormat),
                                System.TimeSpan.Zero.Format( Selection.DurationFormat)
                            }
                        });

                    list.Add(new XmlReportTableRow
                    {
                        column = new[]{
                            date.Date.ToString("yyyy-MM-dd ddd"),
                            System.TimeSpan.Zero.FormatWithZero( Selection.DurationFormat),
                            System.TimeSpan.Zero.FormatWithZero( Selection.DurationFormat),
                            System.TimeSpan.Zero.Format( Selection.DurationFormat)
                        }
                    });
                }
                // Header texts for the eight columns that Resources_* declares in the layout.
                data.AddTable(new XmlReportTable("Resources_" + y, new[]{
                    Localization.GetText(Texts.Report_Date),
                    Localization.GetText(Texts.Report_Planned_Short),
                    Localization.GetText(Texts.Report_Result),
                    Localization.GetText(Texts.Report_Flexitime),
                    Localization.GetText(Texts.Report_Entry),
                    Localization.GetText(Texts.Report_Exit),
                    Localization.GetText(Texts.Report_Account),
                    Localization.GetText(Texts.Report_AccountTotal)
                })
                {
                    Row = list.ToArray()
                });
                data.AddTable(new XmlReportTable("Totals_" + y, new[]{
                    Localization.GetText(Texts.Report_Account),
                    Localization.GetText(Texts.Report_AccountTotal),
                    Localization.GetText(Texts.Report_Account),
                    Localization.GetText(Texts.Report_AccountTotal)
                })
                {
                    // Totals use every interval of every workday on this page, after merging.
                    Row = GetTotals(wdsDays.SelectMany(w => w.Value.SelectMany(wdi => wdi.WorkdayIntervals)))
                        .Select(c => new XmlReportTableRow { column = c })
                        .ToList()
                        .ToArray()
                });
                y++;
            }
            return data;
        }
        
        /// <summary>
        /// Returns two header rows of four cells, followed by rows that each hold two account name
        /// and sum pairs.
        /// </summary>
        private IEnumerable<string[]> GetTotals(IEnumerable<WorkdayInterval> wdis)
        {
            // BalanceForwardPresence transactions are left out of every total below.
            var timeTransactions = wdis.SelectMany(wi => wi.AccountTransactions).OfType<TimeAccountTransaction>()
                .Where(t => t.Account.StandardType != StandardAccountType.BalanceForwardPresence)
                .ToList();
            var unitTransaction = wdis.SelectMany(wi => wi.AccountTransactions).OfType<UnitAccountTransaction>().ToList();
            var timeAccountIndex = timeTransactions.Index(t => t.Account, ReportHelper.TimeAccountEqualityComparer);
            var unitAccountIndex = unitTransaction.Index(t => t.Account, ReportHelper.UnitAccountEqualityComparer);
            // Time accounts, except Attendance, come first with their summed durations, followed
            // by unit accounts with their summed amounts; each group is sorted by its own
            // ReportHelper comparer.
            var pairs = timeAccountIndex.Keys.OrderBy(ReportHelper.CompareTimeAccount)
                .Where(t => t.StandardType != StandardAccountType.Attendance)
                .Select(a => new { Name = a.FormatName(), Sum = timeAccountIndex[a].Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat) })
                .Append(unitAccountIndex.Keys.OrderBy(ReportHelper.CompareUnitAccount)
                    .Select(a => new { Name = a.FormatName(), Sum = unitAccountIndex[a].Select(t => t.Amount).Sum().ToString() }))
                .ToList();

            var attendenceHeaderValue = timeTransactions
                .Where(t => t.Account.StandardType == StandardAccountType.PresenceBalance)
                .Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat);
            // Sorting by the negated comparison puts the newest flexitime transaction first;
            // FirstOrNull yields null when there is none.
            var flexAmountTimeAccountTransaction = timeTransactions
                .Where(t => t.Account.StandardType == StandardAccountType.BalanceForwardFlexitime)
                .OrderBy((a, b) => -a.TransactionTime.CompareTo(b.TransactionTime)).FirstOrNull();
            // The flexitime figure adds the period's carried-forward balance, the transaction's
            // carried-forward balance and its amount; with no transaction it shows zero.
            var flexHeaderValue = flexAmountTimeAccountTransaction != null
                ? (flexAmountTimeAccountTransaction.Period.BalanceForwardTS +
                flexAmountTimeAccountTransaction.BalanceForwardTS +
                flexAmountTimeAccountTransaction.AmountTS)
                .FormatWithZero(Selection.DurationFormat)
                : TimeSpan.Zero.FormatWithZero(Selection.DurationFormat);

            var plannedPresenceHeaderValue = timeTransactions
                .Where(t => t.Account.StandardType == StandardAccountType.ScheduleTime)
                .Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat);
            // Counts calendar dates, taken from the interval times, on which any interval has a
            // presence balance transaction.
            var attendedCountHeaderValue = wdis.Index(wdi => wdi.Time.Date).Where(wd => wd.Value
                .Any(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>()
                    .Any(at => at.Account.StandardType == StandardAccountType.PresenceBalance))).Count().ToString();

            var header = new[] { new[] {
                Localization.GetText(Texts.Report_Attendence_Header),
                attendenceHeaderValue,
                Localization.GetText(Texts.Report_Flexitime_Header),
                flexHeaderValue }, new[] {
                Localization.GetText(Texts.Report_PlannedAttendence_Header),
                plannedPresenceHeaderValue,
                Localization.GetText(Texts.Report_AttendedDays_Header),
                attendedCountHeaderValue }};
            // The first half of the pairs, rounded up, fills the left columns and the rest fills
            // the right columns. Example: 5 accounts give 3 on the left and 2 on the right. A null
            // right partner leaves its two cells empty.
            return header.Append(pairs.Take((pairs.Count + 1) / 2).Zip(pairs.Skip((pairs.Count + 1) / 2), (a,b) => new[] { a.Name, a.Sum, b == null ? string.Empty : b.Name, b == null ? string.Empty : b.Sum}));
        }

        /// <summary>
        /// Builds the entry and exit cells as parallel lines, so each exit time sits opposite its
        /// entry. Example: Present 08:00, Present 12:30, Leave 17:00 puts 08:00 and 12:30 in the
        /// entry cell, and a blank line then 17:00 in the exit cell.
        /// </summary>
        private static String[] GetRegistrations(IEnumerable<WorkdayInterval> wdis)
        {
            var entryAccumulator = new StringBuilder();
            var exitAccumulator = new StringBuilder();
            bool isEntry = true;

            // Deleted registrations are skipped, and the rest are handled in time order.
            foreach (var r in wdis.SelectMany(wi => wi.Registrations).Where(r => !r.IsDeleted).OrderBy((a, b) => a.Time.CompareTo(b.Time)))
            {
                // isEntry false means the last line went to the entry column; a second entry in a
                // row adds a blank exit line to keep the columns aligned.
                if (r.Type == RegistrationType.Breakdown || r.Type == RegistrationType.Present)
                {
                    //inkommande
                    if (!isEntry)
                        exitAccumulator.AppendLine();
                    WriteRegistration(entryAccumulator, r);
                    isEntry = false;
                }
                else if (r.Type == RegistrationType.Breakup || r.Type == RegistrationType.Leave)
                {
                    //utgående
                    if (isEntry)
                        entryAccumulator.AppendLine();
                    WriteRegistration(exitAccumulator, r);
                    isEntry = true;

                }
                else
                {
                    // Registrations of other types go to whichever column is expected next, and
                    // the expectation then flips.
                    if (isEntry)
                    {
                        WriteRegistration(entryAccumulator, r);
                    }
                    else
                    {
                        WriteRegistration(exitAccumulator, r);
                    }

                    isEntry = !isEntry;
                }
            }

            // TrimNewLine is applied to both cells before they are returned.
            return new[]{ entryAccumulator.TrimNewLine().ToString(), exitAccumulator.TrimNewLine().ToString() };
        }

        /// <summary>
        /// Writes the time of day, followed by the reason text when a reason is set. Each
        /// registration ends with a newline, which keeps the two cells aligned line by line.
        /// </summary>
        private static void WriteRegistration(StringBuilder sb, Registration r)
        {
            if (r.Reason == null)
                sb.AppendLine(r.Time.FormatTimeOfDay());
            else sb.AppendLine(string.Format("{0} {1}", r.Time.FormatTimeOfDay(), r.Reason.Text));
        }

        /// <summary>
        /// Returns the account names and their summed durations as two parallel multi-line cells.
        /// </summary>
        private static String[] GetTransactions(IEnumerable<WorkdayInterval> wdis, ReportDurationFormat durationFormat)
        {
            // Leaves out the standard accounts that the day row or the totals header already show,
            // grouped by account with ReportHelper's comparer.
            var transactionIndex = wdis.SelectMany(wi => wi.AccountTransactions).OfType<TimeAccountTransaction>()
                .Where(a => a.Account.StandardType != StandardAccountType.PresenceBalance &&
                            a.Account.StandardType != StandardAccountType.ScheduleTime &&
                            a.Account.StandardType != StandardAccountType.BalanceForwardFlexitime &&
                            a.Account.StandardType != StandardAccountType.BalanceForwardPresence &&
                            a.Account.StandardType != StandardAccountType.Attendance &&
                            a.Account.StandardType != StandardAccountType.AttendDays)
                .Index(a => a.Account, ReportHelper.TimeAccountEqualityComparer);
            var acc = new StringBuilder();
            var sum = new StringBuilder();
            // Names and sums are appended in the same order, so the nth name lines up with the nth
            // sum.
            foreach (var a in transactionIndex.Keys.OrderBy(ReportHelper.CompareTimeAccount))
            {
                acc.AppendLine(a.FormatName());
                sum.AppendLine(transactionIndex[a].Select(t => t.AmountTS).Sum().FormatWithZero(durationFormat));
            }
            return new[] {acc.TrimNewLine().ToString(), sum.TrimNewLine().ToString()};
        }
    }
}
