/*
 * Builds a per-date project time report for the employees of a selection, using the layout given
 * as XML. GetReportData loads resource memberships with their workdays, keeps the workdays that
 * hold activity transactions, orders them by date and fills a page header, a resources table and a
 * totals table. BuildContent writes one row per date, with employee, project, activity and hour
 * lines joined by newlines, and adds every listed transaction to the projectReportAccounts field
 * as it goes. GetTotals then groups that field by project name into ProjectTotals and lays the
 * sums out two projects per row under an attendance row, so it must run after BuildContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
  public class ProjectEmployeesReport : HeaderedReportGenerator
  {
    /// <summary>
    /// Groups the collected project accounts by formatted project name. Each key maps to a list,
    /// and Add with a single account starts a new key, as GetTotals uses it through TryGetValue and
    /// enumeration.
    /// </summary>
    private ListDictionary
      <string, ProjectReportAccount> ProjectTotals =
        new ListDictionary
          <string, ProjectReportAccount>();

    /// <summary>
    /// Holds one entry per project transaction shown in the resources table. BuildContent appends
    /// to it and GetTotals reads it, so this field carries data between those two calls.
    /// </summary>
    private List<ProjectReportAccount>
      projectReportAccounts = new List<ProjectReportAccount>();

    public ProjectEmployeesReport(string parameter) : base(parameter) { }
    /// <summary>
    /// The ids PageHeader_*, Resources_* and Totals_* match PageHeader_1, Resources_1 and Totals_1
    /// in GetReportData. The five and four Column widths match the five and four header texts given
    /// to those tables.
    /// </summary>
    protected override string LayoutDocumentXml
    {
      get
      {
        return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='Report' type='Repeater'>
                    <Item id='PageHeader_*'>
                      <Item id='Company' type='Header' />
                      <Item id='Name' type='Header' />
                      <Item id='Period' type='Header' />
                    </Item>
                    <Item id='Resources_*' type='Table'>
                      <Column Width='25' />            
                      <Column Width='40' Align='Left' />      
                      <Column Width='47.5' Align='Left' />
                      <Column Width='47.5' Align='Left' />                     
                      <Column Width='15' Align='Left' />                     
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
      get
      {
        return "Projektrapport för anställda";
      }
    }

    public override object GetData()
    {
      // Adds the ignoreBalance query parameter before loading. It then requests resource
      // memberships together with the related data named by the pipe-separated paths, which later
      // steps read: employee, workdays, intervals, transactions, accounts, activities and
      // projects.
      QueryContext.Parameters.Add("ignoreBalance", "true");
      return Selection.GetResourceMemberships("employment/employee|workday/workdayinterval/accounttransaction/account/accountdomain|workday/workdayinterval/accounttransaction/activity/activityitem|workday/workdayinterval/accounttransaction/activity/project");
    }

    public override string GetReportTitle(object data)
    {
      ResourceMembership resourceMembership = data as ResourceMembership;
      // With a null argument, or one that is not a membership, the name part is an empty string,
      // so the title ends with the localized prefix and a space.
      return Localization.GetText(Texts.Report_ProjectAccountDetailsReport) + " " + Localization.GetText(Texts.Report_For) + " " + (resourceMembership != null ? resourceMembership.OrganizationalUnit.Name : string.Empty);
    }

    public override XmlReportData GetReportData()
    {
      IEnumerable<ResourceMembership> data = (IEnumerable<ResourceMembership>)this.GetData();
      List<WorkdayReportItem> lst = new List<WorkdayReportItem>();
      foreach (ResourceMembership resource in data)
      {
            // Keeps a workday if any of its intervals has any transaction with an activity, and
            // pairs it with the membership's employee. BuildContent also requires that activity to
            // have a project, so a workday kept here may still produce no row.
            lst.AddRange(resource.Workdays.Where(w => w.WorkdayIntervals.Any(i => i.AccountTransactions.Any(a => a.Activity != null))).
                Select(wd => new WorkdayReportItem() { Workday = wd, Employee = resource.Employment.Employee }));
      }
      // Sorting by date matters because BuildContent takes distinct dates in list order, so rows
      // come out in date order.
      lst = lst.OrderBy((a, b) => a.Workday.Date.CompareTo(b.Workday.Date));

      XmlReportData xmlReportData = new XmlReportData();
      XmlPageHeader xmlPageHeader = new XmlPageHeader("PageHeader_1");
      xmlPageHeader.AddHeader(new XmlReportHeader()
      {
        Id = "Company",
        Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName
      });
      // Only the first membership's organizational unit is named in the title, even when the
      // selection has several memberships.
      xmlPageHeader.AddHeader(new XmlReportHeader()
      {
        Id = "Name",
        Value = this.GetReportTitle(data.FirstOrNull<ResourceMembership>())
      });
      XmlReportHeader xmlReportHeader = new XmlReportHeader();
      xmlReportHeader.Id = "Period";
      xmlReportHeader.Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + HeaderedReportGenerator.FormatPeriod(this.ReportPeriod);
      xmlPageHeader.AddHeader(xmlReportHeader);
      xmlReportData.AddPageHeader(xmlPageHeader);
      XmlReportTable resourcesTable = new XmlReportTable("Resources_1", (IEnumerable<string>)new string[5]
      {
        Localization.GetText(Texts.Report_Date),
        "Anställd",
        "Projekt",
        Localization.GetText(Texts.Report_Activity),
        Localization.GetText(Texts.Report_Hours)
      });
      // This must run before GetTotals below, because BuildContent fills projectReportAccounts,
      // which GetTotals groups into the project rows.
      resourcesTable.Row = this.BuildContent(lst);
      xmlReportData.AddTable(resourcesTable);
      XmlReportTable totalsTable = new XmlReportTable("Totals_1", (IEnumerable<string>)new string[4]
      {
        Localization.GetText(Texts.Report_Account),
        Localization.GetText(Texts.Report_AccountTotal),
        Localization.GetText(Texts.Report_Account),
        Localization.GetText(Texts.Report_AccountTotal)
      });
      // The totals receive every workday in lst, including workdays of different employees on the
      // same date. Each string array becomes one four-cell row.
      totalsTable.Row = this
            .GetTotals(lst.Select(o => o.Workday).ToList<Workday>().ToArray())
            .Select<string[], XmlReportTableRow>((Func<string[], XmlReportTableRow>) 
            (c => new XmlReportTableRow() { column = c })).ToList<XmlReportTableRow>().ToArray();
      xmlReportData.AddTable(totalsTable);
      return xmlReportData;
    }

    private string GetProjectTreeStartingAtLastLevel(Activity activity)
    {
      // Walks up parent activities until it reaches a project or null, then builds the path on the
      // way back. Example: project P with child A, which has child B, gives "-A-B" for B, and
      // callers trim this to "A-B". An activity that is itself a project gives an empty string.
      if (activity != null && !activity.IsProject)
        return this.GetProjectTreeStartingAtLastLevel(activity.ParentActivity) + "-" + activity.Name;
      return "";
    }
    private IEnumerable<string[]> GetTotals(Workday[] workdays)
    {
      List<TimeAccountTransaction> timeTransactions = ((IEnumerable)workdays.SelectMany(wd => wd.WorkdayIntervals).
        SelectMany(wi => wi.AccountTransactions)).OfType<TimeAccountTransaction>().ToList();
      // Attendance is the sum of transactions whose account has the Workday standard type,
      // formatted with Selection.DurationFormat.
      string attendedTime = timeTransactions.Where(t => t.Account.StandardType == StandardAccountType.Workday)
        .Select(t => t.AmountTS).Sum().FormatWithZero(Selection.DurationFormat);
      // Counts workdays rather than dates, taking each workday with at least one Workday-type time
      // transaction. Two employees on the same date therefore count as two.
      string attendedDays = workdays.Where(wd => wd.WorkdayIntervals.SelectMany(wi => wi.AccountTransactions.OfType<TimeAccountTransaction>()).Any(t => t.Account.StandardType == StandardAccountType.Workday)).Count().ToString();
      List<ProjectReportAccount> lst = null ;
      // Keys are FormatName output, so they include any terminal code prefix and appear as labels
      // in the totals table.
      foreach (ProjectReportAccount ProAcc in projectReportAccounts)
      {
          if (this.ProjectTotals.TryGetValue(ProAcc.ProjectName, out lst))
            lst.Add(ProAcc);
          else
            this.ProjectTotals.Add(ProAcc.ProjectName, ProAcc);
      }
      IEnumerable<string[]> attendanceRows = new string[][]
      {
          new string[]
          {
              Localization.GetText(Texts.Report_Attendence_Header), attendedTime,
              Localization.GetText(Texts.Report_AttendedDays_Header), attendedDays
          }
      };
      // Splits the projects into two halves shown side by side. The first (Count+1)/2 entries go
      // on the left, and the rest plus one blank pair go on the right; Zip stops at the shorter
      // side. With 5 projects, 3 left and 2+1 right give 3 rows, the last with a blank right half.
      // With 4, 2 left and 3 right give 2 rows and the blank is dropped. With 0 there are no
      // project rows.
      IEnumerable<string[]> projectRows = ProjectTotals.Take<KeyValuePair<string, List<ProjectReportAccount>>>((ProjectTotals.Count + 1) / 2).Zip<KeyValuePair<string, List<ProjectReportAccount>>, KeyValuePair<string, List<ProjectReportAccount>>, string[]>(this.ProjectTotals.Skip<KeyValuePair<string, List<ProjectReportAccount>>>((this.ProjectTotals.Count + 1) / 2).Append<KeyValuePair<string, List<ProjectReportAccount>>>(new KeyValuePair<string, List<ProjectReportAccount>>[] { new KeyValuePair<string, List<ProjectReportAccount>>(string.Empty, null) }), (Func<KeyValuePair<string, List<ProjectReportAccount>>, KeyValuePair<string, List<ProjectReportAccount>>, string[]>)((a, b) =>
                       {
                           string[] projectRow = new string[4];
                           projectRow[0] = a.Key;
                           projectRow[1] = a.Value.Select<ProjectReportAccount, TimeSpan>((Func<ProjectReportAccount, TimeSpan>)(t => t.Amount)).Sum().FormatWithZero(Selection.DurationFormat);
                           projectRow[2] = b.Key;
                           // Only the padding pair has a null list, and it yields empty right-hand
                           // cells.
                           projectRow[3] = b.Value == null ? string.Empty : b.Value.Select<ProjectReportAccount, TimeSpan>((Func<ProjectReportAccount, TimeSpan>)(t => t.Amount)).Sum().FormatWithZero(Selection.DurationFormat);
                           return projectRow;
                       }));
      // The attendance row comes first, followed by the project rows.
      return attendanceRows.Append<string[]>(projectRows);
    }

    private XmlReportTableRow[] BuildContent(List<WorkdayReportItem> workdays)
    {
      List<XmlReportTableRow> xmlReportTableRowList = new List<XmlReportTableRow>();
      // Distinct by date gives one row per calendar date. The first item for each date only
      // supplies the date, and the inner loop gathers every item with that date, across employees.
      foreach (WorkdayReportItem workday in workdays.Distinct<WorkdayReportItem, DateTime>((Func<WorkdayReportItem, DateTime>) (o => o.Workday.Date)))
      {
        StringBuilder employeeNames = new StringBuilder();
        StringBuilder activityNames = new StringBuilder();
        StringBuilder projectNames = new StringBuilder();
        StringBuilder amounts = new StringBuilder();
        XmlReportTableRow xmlReportTableRow = new XmlReportTableRow();
        // Formats the year-month-day date followed by the culture's abbreviated day name.
        xmlReportTableRow.AddColumn(workday.Workday.Date.ToString("yyyy-MM-dd ddd"));
        List<AccountTransactionReportItem> accountTransactionReportItemList = new List<AccountTransactionReportItem>();
        // Lists only transactions whose activity has a project, and each one keeps the employee of
        // its workday.
        foreach (WorkdayReportItem wd in workdays.Where<WorkdayReportItem>((Func<WorkdayReportItem, bool>) (o => o.Workday.Date == workday.Workday.Date)))
          accountTransactionReportItemList.AddRange(((IEnumerable<WorkdayInterval>) wd.Workday.WorkdayIntervals).SelectMany<WorkdayInterval, AccountTransactionReportItem>((Func<WorkdayInterval, IEnumerable<AccountTransactionReportItem>>) (o => ((IEnumerable<AccountTransaction>) o.AccountTransactions).Where<AccountTransaction>((Func<AccountTransaction, bool>) (t => t.Activity != null && t.Activity.Project != null)).Select<AccountTransaction, AccountTransactionReportItem>((Func<AccountTransaction, AccountTransactionReportItem>) (a => new AccountTransactionReportItem()
          {
            Employee = wd.Employee,
            AccountTransaction = a
          })))));
        // A date whose workdays hold no project transactions adds no row, and the row already
        // holding its date cell is discarded.
        if (accountTransactionReportItemList.Any<AccountTransactionReportItem>())
        {
          // Ordinal comparison sorts by the raw project name, not by the formatted name with its
          // terminal code.
          foreach (AccountTransactionReportItem o in (IEnumerable<AccountTransactionReportItem>) accountTransactionReportItemList.OrderBy<AccountTransactionReportItem>((Comparison<AccountTransactionReportItem>) ((a, b) => string.Compare(a.AccountTransaction.Activity.Project.Name, b.AccountTransaction.Activity.Project.Name, StringComparison.Ordinal))))
          {
              // Each listed transaction is also recorded for the totals. The cast requires the
              // transaction's account to be a TimeAccount and throws InvalidCastException
              // otherwise.
              projectReportAccounts.Add(new ProjectReportAccount()
            {
              ProjectName = FormatName(o.AccountTransaction.Activity.Project),
              ActivityName =  FormatName(o.AccountTransaction.Activity),
              Amount = o.AccountTransaction.AmountTS(),
              WbsCode = o.AccountTransaction.Activity.WbsCode,
              TimeTransaction = (TimeAccount)o.AccountTransaction.GetAccount()
            });
            // Each of the four builders gets one line per transaction, so line n of every cell
            // refers to the same transaction.
            employeeNames.AppendLine(ReportExtensions.Format(o.Employee.Name));
            projectNames.AppendLine(FormatName(o.AccountTransaction.Activity.Project));
            activityNames.AppendLine(FormatName(o.AccountTransaction.Activity));
            amounts.AppendLine(o.AccountTransaction.AmountTS().FormatWithZero(Selection.DurationFormat));
          }
          xmlReportTableRow.AddColumn(employeeNames.TrimNewLine().ToString());
          xmlReportTableRow.AddColumn(projectNames.TrimNewLine().ToString());
          xmlReportTableRow.AddColumn(activityNames.TrimNewLine().ToString());
          xmlReportTableRow.AddColumn(amounts.TrimNewLine().ToString());
          xmlReportTableRowList.Add(xmlReportTableRow);
        }
      }
      return xmlReportTableRowList.ToArray();
    }
        private string FormatName(Project project)
        {
            // A terminal code, when present, is shown in parentheses before the name: code 12 and
            // name Build give "(12) Build".
            if (!string.IsNullOrEmpty(project.TerminalCode))
                return "(" + project.TerminalCode + ") " + project.Name;
            else
            {
                return project.Name;
            }

        }

        private string FormatName(Activity activity)
        {

            if (!string.IsNullOrEmpty(activity.TerminalCode))
            {
                // The tree starts with a dash, which is why TrimStart removes it.
                string projectTree = GetProjectTreeStartingAtLastLevel(activity).TrimStart(new char[] { '-' });
                // An activity that is itself a project has an empty tree, so its own name is used
                // after the code.
                if (projectTree == string.Empty && activity != null)
                    projectTree = activity.Name;

                return "(" + activity.TerminalCode + ") " +  projectTree; 
            }
            else
            {
                // Without a terminal code there is no fallback to the activity's name, so a
                // project-level activity yields an empty string.
                return GetProjectTreeStartingAtLastLevel(activity).TrimStart(new char[] { '-' });
            }
        }
    }
}
