/*
 * Builds a time report of project account bookings, with one section per resource membership.
 * GetData loads the memberships together with their employee, workdays, account transactions and
 * activity progress, and GetReportData turns each one into a page header and three tables. The
 * tables are a per-day detail table, a table of accounts grouped by the set of accounts booked
 * together, and an overall totals table. The detail rows come from GetStandardSum,
 * GetActivityProgress and GetAccountTransactions. The two totals tables are built by
 * GetGroupTotals and GetTotals, which lay their entries out two per row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Component.Reports;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
  /// <summary>
  /// Report generator whose layout, data query, title and table contents are all defined here; the
  /// base class receives the constructor parameter unchanged.
  /// </summary>
  public class ResourceProjectAccountDetailsReport : HeaderedReportGenerator
  {
    public ResourceProjectAccountDetailsReport(string parameter)
      : base(parameter)
    {
    }

    protected override string LayoutDocumentXml
    {
      get
      {
        // Each id ending in '_*' stands for the numbered ids that GetReportData creates for every
        // membership, such as Resources_1 and Resources_2. The Resources table has seven columns
        // and each totals table has four, so the rows built below must keep exactly those counts.
        return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='Report' type='Repeater'>
                    <Item id='PageHeader_*'>
                      <Item id='Company' type='Header' />
                      <Item id='Name' type='Header' />
                      <Item id='Period' type='Header' />
                    </Item>
                    <Item id='Resources_*' type='Table'>
                      <Column Width='22' />
                      <Column Width='12' Align='Right' />
                      <Column Width='12' Align='Right' />
                      <Column Width='12' Align='Right' />
                      <Column Width='49' Align='Left' />
                      <Column Width='56' Align='Left' />
                      <Column Width='12' Align='Right' />
                    </Item>
                    <Item id='GroupTotals_*' type='Table'>
                      <Column Width='70' />
                      <Column Width='17.5' Align='Right' />
                      <Column Width='70' />
                      <Column Width='17.5' Align='Right' />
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
      }
    }

    public override string ReportName
    {
      get { return Localization.GetText(Texts.Report_ProjectAccountDetailsReport); }
    }

    public override object GetData()
    {
      // Added to the shared query context before the membership query runs, so that the query is
      // built with this parameter present.
      QueryContext.Parameters.Add("ignoreBalance", "true");

      // The pipe-separated paths name the related data loaded with each membership. The employee
      // supplies the report title, account transactions supply account, domain, activity and
      // project, and activity progress supplies the start times and amounts read by the helpers
      // below.
      return Selection.GetResourceMemberships("employment/employee" +
        "|workday/workdayinterval/accounttransaction/account/accountdomain" +
        "|workday/workdayinterval/accounttransaction/activity/activityitem" +
        "|workday/workdayinterval/accounttransaction/activity/project" +
        "|workday/activityprogress/activity/activityitem" +
        "|workday/activityprogress/activity/project"
      );
    }

    /// <summary>
    /// Expects a ResourceMembership and produces a title such as "&lt;report name&gt; &lt;for&gt;
    /// &lt;formatted name&gt; - &lt;employee number&gt;".
    /// </summary>
    public override string GetReportTitle(object data)
    {
      var ms = data as ResourceMembership;
      return
        Localization.GetText(Texts.Report_ProjectAccountDetailsReport)
          + " " + Localization.GetText(Texts.Report_For) + " "
          + ReportExtensions.Format(ms.Employment.Employee.Name)
          + " - " + ms.Employment.Employee.EmployeeNumber;
    }

    public override XmlReportData GetReportData()
    {
      // The cast relies on GetData returning a sequence of memberships.
      var mss = (IEnumerable<ResourceMembership>)GetData();
      var data = new XmlReportData();

      // Starts at 1 and increases once per membership, so every section gets its own suffix, such
      // as PageHeader_1 and Resources_1.
      var mi = 1;

      foreach (var ms in mss)
      {
        var ph = new XmlPageHeader("PageHeader_" + mi);
        ph.AddHeader(new XmlReportHeader()
        {
          Id = "Company",
          Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName,
        });
        ph.AddHeader(new XmlReportHeader()
        {
          Id = "Name",
          Value = GetReportTitle(ms),
        });
        ph.AddHeader(new XmlReportHeader()
        {
          Id = "Period",
          Value =
            Localization.GetText(Texts.Report_PeriodPrefix) + " "
              + FormatPeriod(ReportPeriod)
        });

        data.AddPageHeader(ph);

        data.AddTable(new XmlReportTable("Resources_" + mi, new[]
          {
            Localization.GetText(Texts.Report_Date),
            Localization.GetText(Texts.Report_Result),
            Localization.GetText(Texts.Report_Time),
            Localization.GetText(Texts.Report_Hours),
            Localization.GetText(Texts.Report_Activity),
            Localization.GetText(Texts.Report_Account),
            Localization.GetText(Texts.Report_Hours)
          }
        )
        {
          // One row per workday. The cells are the date with its weekday name and the flex-time
          // sum, followed by three activity-progress cells and two account-transaction cells,
          // which gives the seven columns the layout declares.
          Row = (ms.Workdays.Select(wd => new XmlReportTableRow()
          {
            column = new[] {
              wd.Date.ToString("yyyy-MM-dd ddd", CultureInfo.CurrentUICulture),
              GetStandardSum(wd, StandardAccountType.FlexTimeAccount)
                .FormatWithZero(Selection.DurationFormat)
            }
            .Append(GetActivityProgress(wd, Selection.DurationFormat))
            .Append(GetAccountTransactions(wd, Selection.DurationFormat))
            .ToList().ToArray()
          })).ToList().ToArray()
        });

        data.AddTable(new XmlReportTable("GroupTotals_" + mi, new[]
          {
            Localization.GetText(Texts.Report_Account),
            Localization.GetText(Texts.Report_AccountTotal),
            Localization.GetText(Texts.Report_Account),
            Localization.GetText(Texts.Report_AccountTotal)
          }
        )
        {
          // The workdays are materialised into an array once per table, so each helper can
          // enumerate them several times.
          Row = GetGroupTotals(ms.Workdays.ToArray()).Select(c => new XmlReportTableRow { column = c })
            .ToList().ToArray(),
        });

        data.AddTable(new XmlReportTable("Totals_" + mi, new[]
        {
          Localization.GetText(Texts.Report_Account),
          Localization.GetText(Texts.Report_AccountTotal),
          Localization.GetText(Texts.Report_Account),
          Localization.GetText(Texts.Report_AccountTotal)
        })
        {
          Row = GetTotals(ms.Workdays.ToArray()).Select(c => new XmlReportTableRow { column = c })
            .ToList().ToArray(),
        });

        mi++;
      }

      return data;
    }

    /// <summary>
    /// Builds the totals table where one table a placed next to the other.
    /// </summary>
    IEnumerable<string[]> GetTotals(Workday[] workdays)
    {
      // Only TimeAccountTransaction entries count. The first totals row uses all of them, while
      // the per-account rows use only those that have an activity.
      var transactions = workdays
        .SelectMany(wd => wd.WorkdayIntervals)
        .SelectMany(wi => wi.AccountTransactions)
        .OfType<TimeAccountTransaction>();

      var projectTransactions = transactions
        .Where(t => t.Activity != null).ToList();

      // Groups the project transactions by account, using the report's account comparer, so each
      // distinct account becomes one key with its transactions as the value.
      var projectAccountIndex =
        projectTransactions
          .Index(t => t.Account, ReportHelper.TimeAccountEqualityComparer);

      // The accounts are sorted and then split so that the first (n + 1) / 2 fill the left pair of
      // columns and the rest fill the right pair. With 5 accounts, accounts 1 to 3 go left and 4
      // to 5 go right, so the first row pairs account 1 with account 4. When b is null, the
      // right-hand cells are left empty.
      var accounts = projectAccountIndex.Keys
           .OrderBy(ReportHelper.CompareTimeAccount)
           .Select(a => new
             {
               Name = a.FormatNameWithDomain(),
               Sum = projectAccountIndex[a].Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat),
             }).ToList();

      // add first totals row
      var rows = new[]
      {
        new[] 
        {
          Localization.GetText(Texts.Report_Attendence_Header),
          transactions
            .Where(t => t.Account.StandardType == StandardAccountType.FlexTimeAccount)
            .Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat),
          Localization.GetText(Texts.Report_AttendedDays_Header),
          workdays.Where(wd => wd.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>())
            .Any(t => t.Account.StandardType == StandardAccountType.FlexTimeAccount))
            .Count().ToString()
        }
      };

      // add every two totals rows
      return rows.Append(
        accounts.Take((accounts.Count + 1)/2).Zip(
        accounts.Skip((accounts.Count + 1)/2),
        (a, b) => new[] { a.Name, a.Sum, b != null ? b.Name : string.Empty, b != null ? b.Sum : string.Empty }));
    }

    /// <summary>
    /// Builds the group totals table where one table a placed next to the other.
    /// </summary>
    IEnumerable<string[]> GetGroupTotals(Workday[] workdays)
    {
      // Keeps only transactions that have an activity, as GetTotals does for its per-account rows.
      var transactions = workdays
        .SelectMany(wd => wd.WorkdayIntervals)
        .SelectMany(wi => wi.AccountTransactions)
        .OfType<TimeAccountTransaction>()
        .Where(t => t.Activity != null);

      // Transactions are grouped by transaction time, and those time groups are then grouped by
      // the set of account ids they touch. For example, a booking at 08:00 on accounts {A, B} and
      // one at 13:00 on {B, A} end up in one group. Each group yields a single cell pair: the
      // account names and their summed amounts, each joined with line breaks. Groups are ordered
      // by their earliest time and then paired two per row, split in the same way as in GetTotals.
      var projectMaxTransactions = transactions
        .Where(t => t.AccountId() != null)
        .OrderBy((a, b) => ReportHelper.CompareTimeAccount(a.Account, b.Account))
        .Index(t => t.TransactionTime)
        .Index(
          ts => (IEnumerable<int>)ts.Value.Select(t => t.AccountId().Value).ToList(),
          ts => new
          {
            Time = ts.Key,
            Transactions = ts.Value
          },
          new TimeAccountSetComparer())
        .Select(g => new
          {
            Accounts = g.Key.Select(aid =>
              new
                {
                  Id = aid,
                  Account = g.Value.SelectMany(t => t.Transactions)
                    .Where(t => t.AccountId().Value == aid).First().Account
                })
              .ToList(),
            Sums = g.Value.SelectMany(t => t.Transactions),
            FirstTransaction = g.Value.Select(t => t.Time).Min(),
          })
        .OrderBy((a, b) => a.FirstTransaction.CompareTo(b.FirstTransaction))
        .Select(g => g.Accounts.Select(a =>
          new
            {
              Name = a.Account.FormatNameWithDomain(),
              Sum = g.Sums.Where(t => t.AccountId().Value == a.Id).Select(t => t.AmountTS)
                .Sum().FormatWithZero(Selection.DurationFormat),
            }))
        .Select(fg => new
          {
            Name = string.Join("\r\n", fg.Select(fga => fga.Name).ToList().ToArray()),
            Sum = string.Join("\r\n", fg.Select(fga => fga.Sum).ToList().ToArray())
          })
        .ToList();

      // add every two totals rows
      return projectMaxTransactions.Take((projectMaxTransactions.Count + 1)/2).Zip(
        projectMaxTransactions.Skip((projectMaxTransactions.Count + 1)/2),
        (a, b) => new[] { a.Name, a.Sum, b != null ? b.Name : string.Empty, b != null ? b.Sum : string.Empty });
    }

    /// <summary>
    /// Used as the key comparer when grouping transaction times by their account ids, so times that
    /// booked the same accounts in a different order share a group.
    /// </summary>
    public class TimeAccountSetComparer : IEqualityComparer<IEnumerable<int>>
    {
      /// <summary>
      /// Two id lists count as equal when every id in x also occurs in y and every id in y also
      /// occurs in x. Order and repeated ids are ignored.
      /// </summary>
      public bool Equals(IEnumerable<int> x, IEnumerable<int> y)
      {
        return x.All(i => y.Any(j => i == j)) && y.All(i => x.Any(j => i == j));
      }

      public int GetHashCode(IEnumerable<int> obj)
      {
        // XOR of the distinct ids, so the hash does not depend on order: {3, 5} and {5, 3} both
        // give 6. An id that appears twice counts once.
        var hash = 0;
        foreach (var item in new HashSet<int>(obj))
        {
          hash ^= item;
        }

        return hash;
      }
    }

    /// <summary>
    /// Returns three cells whose lines line up: start time, amount and activity name. Every
    /// progress entry adds exactly one line to each builder, keeping line k of each cell on the
    /// same entry.
    /// </summary>
    static string[] GetActivityProgress(Workday wd, ReportDurationFormat durationFormat)
    {
      var startOrTime = new StringBuilder();
      var amount = new StringBuilder();
      var activity = new StringBuilder();
      // A null ActivityProgress is treated as empty, which yields three empty cells.
      foreach (var ap in wd.ActivityProgress.EmptyIfNull())
      {
        // An entry with a time amount shows the amount and leaves the start cell blank. Otherwise
        // it shows its start or time and leaves the amount blank.
        var isTimeAmount = ap.TimeAmount != null;
        var isNoActivity = ap.Item == null; // -> no activity on workday/activityProgress/activity/activityitem.
        var isPlanned = !isNoActivity && !(ap.Item is Activity); // -> not an Activity.

        startOrTime.AppendLine(isTimeAmount ? string.Empty : ap.StartOrTime.FormatTimeOfDay());
        // XmlConvert parses the amount as an XML duration, for example "PT1H30M" becomes 1 hour 30
        // minutes.
        amount.AppendLine(isTimeAmount ? XmlConvert.ToTimeSpan(ap.TimeAmount).FormatWithZero(durationFormat) : string.Empty);
        if (isPlanned)
        {
          activity.AppendLine(Localization.GetText(Texts.Report_PlannedActivity));
        }
        else if (isNoActivity)
        {
          activity.AppendLine(Localization.GetText(Texts.Report_NoActivity));
        }
        else
        {
          activity.AppendLine(((Activity)ap.Item).FormatName());
        }
      }

      return new[]
      {
        startOrTime.TrimNewLine().ToString(),
        amount.TrimNewLine().ToString(),
        activity.TrimNewLine().ToString(),
      };
    }

    /// <summary>
    /// Returns two aligned cells, account lines and sum lines. Transactions are grouped per workday
    /// in the same way as in GetGroupTotals, but each group is listed separately.
    /// </summary>
    static string[] GetAccountTransactions(Workday wd, ReportDurationFormat durationFormat)
    {
      var accounts = new StringBuilder();
      var sums = new StringBuilder();

      var groupedTransactions = wd.WorkdayIntervals
         .EmptyIfNull()
         .SelectMany(wi => wi.AccountTransactions)
         .OfType<TimeAccountTransaction>()
         .Where(t => t.Activity != null && t.AccountId() != null)
         .OrderBy((a, b) => ReportHelper.CompareTimeAccount(a.Account, b.Account))
         .Index(t => t.TransactionTime)
         .Index<IEnumerable<int>, KeyValuePair<DateTime, List<TimeAccountTransaction>>>(
           ts => ts.Value.Select(t => t.AccountId().Value).ToList(),
           new TimeAccountSetComparer());
      // Groups are listed in order of the time of their first time entry.
      foreach (var g in groupedTransactions.OrderBy((a, b) => a.Value.FirstOrNull().Key.CompareTo(b.Value.FirstOrNull().Key)))
      {
        // The header line names the activity of the first transaction in the group's first time
        // entry.
        accounts.AppendLine(g.Value.FirstOrNull().Value.FirstOrNull().Activity.FormatName() + ":");
        // The blank sum line keeps the sums aligned with the activity header line.
        sums.AppendLine();
        // Accounts are listed as they appear in the first time entry. Each sum, however, covers
        // every time entry in the group, so with A booked 1:00 at 08:00 and 2:00 at 13:00, A shows
        // 3:00.
        foreach (var account in g.Value.FirstOrNull().Value)
        {
          accounts.AppendLine("  " + account.Account.FormatNameWithDomain());

          Func<TimeAccountTransaction, bool> a1 =
            t => ReportHelper.CompareTimeAccount(t.Account, account.Account) == 0;
          sums.AppendLine(g.Value.SelectMany(a => a.Value).Where(a1)
            .Select(t => t.AmountTS).Sum().FormatWithZero(durationFormat));
        }
      }

      return new[]
      {
        accounts.TrimNewLine().ToString(),
        sums.TrimNewLine().ToString()
      };
    }

    /// <summary>
    /// Adds up the amounts of all time transactions on accounts of the given standard type for one
    /// workday. The detail table uses it for the flex-time column.
    /// </summary>
    static TimeSpan GetStandardSum(Workday wd, StandardAccountType type)
    {
      return wd.WorkdayIntervals
        .SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>())
        .Where(t => t.Account.StandardType == type)
        .Select(t => t.AmountTS)
        .Sum();
    }
  }
}
