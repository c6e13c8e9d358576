/*
 * Builds a per-project time report from employees' account transactions, followed by a table of
 * totals. GetReportData calls GetData to load resource memberships with their workdays, intervals,
 * transactions, accounts and activities. It flattens these to the transactions tied to a project
 * and emits one table per project plus a Totals table. Each project table lists activity paths
 * with their summed hours and a running project sum, and the same path sums are added across
 * projects into one totals dictionary. Header and table ids must match the ids in
 * LayoutDocumentXml.
 */
namespace LanvoTo.WebTime.Bocif
{
using System;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Component.Reports;
using LanvoTo.Transformations;

public class ProjectAccountReport : HeaderedReportGenerator
 {
   private int _maxLevels;

  public ProjectAccountReport(string parameter) : base(parameter) {}

  /// <summary>
  /// The ids here tie to GetReportData: Project_* matches the generated Project_1, Project_2 and so
  /// on. Each table's column count matches its rows, three for project tables and two for Totals.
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
                  <Item id='Projects' type='Repeater'>
                    <Item id='Project_*' type='Table'>
                      <Column Width='115'/>
                      <Column Width='20'/>
                      <Column Width='40'/>
                    </Item>
                  </Item>                  
                  <Item id='Totals' type='Table'>
                    <Column Width='135'/>
                    <Column Width='40'/>                   
                  </Item>             
                </ReportLayout>
                ";
     }
   }

  public override string ReportName
  {
   get { return "Projektrapport"; }
  }

  public override object GetData()
  {
   // Added before the query so that the membership load below runs with this parameter set.
   QueryContext.Parameters.Add("ignoreBalance", "true");
   // The pipe-separated paths name the related data to load, and GetReportData relies on the
   // workday, transaction, activity and project parts being filled.
   return Selection.GetResourceMemberships(
    "employment/employee|"
    + "workday/workdayinterval/accounttransaction/account/accountdomain|"
    + "workday/workdayinterval/accounttransaction/activity/activityitem|"
    + "workday/workdayinterval/accounttransaction/activity/project");
  }

  private System.Collections.Generic.Dictionary<int, string> GetActivitiesByLevelsStartingAtLastLevel(Activity activity)
   {
    if (activity.IsProject)
     {
      return new System.Collections.Generic.Dictionary<int, string>();
     }
    Activity currentActivity = activity;
    var activitiesByLevelNumber = new System.Collections.Generic.Dictionary<int, string>();
    var levelNumber = 0;
    activitiesByLevelNumber.Add(levelNumber, currentActivity.Name);
    while (currentActivity.ParentActivity != null && !currentActivity.ParentActivity.IsProject)
     {
      var parentActivity = currentActivity.ParentActivity;
      levelNumber++;
      activitiesByLevelNumber.Add(levelNumber, parentActivity.Name);
      currentActivity = parentActivity;
     }
    if (_maxLevels < levelNumber)
    {
     _maxLevels = levelNumber;
    }
    return activitiesByLevelNumber;
   }

  /// <summary>
  /// Builds the activity path from the topmost non-project ancestor down to this activity, with
  /// each name prefixed by a dash. Example: activity C under B under project A gives "" + "-B" +
  /// "-C" = "-B-C". A null or project activity gives an empty string, which ends the recursion.
  /// </summary>
  private string GetProjectTreeStartingAtLastLevel(Activity activity)
  {
   if (activity != null && !activity.IsProject)
   {
    var tree = GetProjectTreeStartingAtLastLevel(activity.ParentActivity) + "-" + activity.Name;
    return tree;
   }
   return "";
  }

  public override XmlReportData GetReportData()
  {
   var reportData = new XmlReportData();

   // The cast requires GetData to yield ResourceMembership items, and the list is enumerated
   // several times below.
   var resourceMemberships = ((System.Collections.Generic.IEnumerable<ResourceMembership>)GetData()).ToList();

   var pageHeader = new XmlPageHeader("PageHeader");
   pageHeader.AddHeader(
    new XmlReportHeader
    {
     Id = "Company",
     Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName
    });
   pageHeader.AddHeader(
    new XmlReportHeader
     {
      Id = "Name",
      Value = GetReportTitle(resourceMemberships.FirstOrNull())
     });
   pageHeader.AddHeader(
    new XmlReportHeader
     {
      Id = "Period",
      Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod)
     });

   reportData.AddPageHeader(pageHeader);

   // Keyed by the displayed activity path, so equal paths in different projects add into one total
   // row.
   var total = new System.Collections.Generic.Dictionary<string, TimeSpan>();

   // Transactions without an activity or a project are dropped here and never reach any table.
   var accountTransactions = resourceMemberships
    .SelectMany(r => r.Workdays)
    .SelectMany(w => w.WorkdayIntervals)
    .SelectMany(i => i.AccountTransactions.Where(a => a.Activity != null && a.Activity.Project != null)).ToList();

   // Projects are grouped by name, so two projects with the same name share one table.
   var distinctProjects = accountTransactions
    .Select(a => a.Activity.Project)
    .Distinct(p => p.Name)
    .OrderBy((a, b) => a.Name.CompareTo(b.Name)).ToList();

   int tableNumber = 1;

   foreach (var project in distinctProjects)
    {
     var rows = new System.Collections.Generic.List<XmlReportTableRow>();
     // Matches by name rather than by instance, in line with the name-based Distinct above.
     var projectAccountTransactions = accountTransactions.Where(o => o.Activity.Project.Name == project.Name)
      .OrderBy((a, b) => a.TransactionTime.CompareTo(b.TransactionTime))
      .ToList();
     
     // Activities are merged by name, so same-named activities in one project form one group.
     var parentActivities = projectAccountTransactions
      .Select(o => o.Activity)
      .Distinct(o => o.Name)
      .OrderBy((a, b) => a.Name.CompareTo(b.Name))
      .ToList();

     var dictByParentActivity = new System.Collections.Generic.Dictionary<Activity, System.Collections.Generic.List<AccountTransaction>>();

     foreach(var parentActivity in parentActivities)
        {
         var childTransactions = projectAccountTransactions
          .Where(o => o.Activity.Name == parentActivity.Name)
          .Select(o => o)
          .ToList();

         foreach (var centerTransaction in childTransactions)
          {
           // Skips a transaction when another one at the same time belongs to a child of this
           // activity. Time booked on both a parent and its child therefore counts only for the
           // child. Example: 2 h on B and 2 h on B's child C at the same time adds only C's 2 h.
           if (!projectAccountTransactions
            .Where(a => a.TransactionTime == centerTransaction.TransactionTime && a.Activity.ParentActivity == parentActivity).Any())
           {
            if (dictByParentActivity.ContainsKey(parentActivity))
               dictByParentActivity[parentActivity].Add(centerTransaction);
            else
            {
             var transactions = new System.Collections.Generic.List<AccountTransaction>();
             transactions.Add(centerTransaction);
             dictByParentActivity.Add(parentActivity, transactions);
            }
           }
          }
        }

     TimeSpan sumProject = TimeSpan.Zero;

     // The third column is the running sum: rows of 1 h and 2 h show 1 h and 3 h.
     foreach (var keyValue in dictByParentActivity)
      {
       var name = GetProjectTreeStartingAtLastLevel(keyValue.Key).TrimStart('-');
       // The path is empty when the key is itself a project activity, so the plain name is shown
       // instead.
       if (name == string.Empty) name = keyValue.Key.Name;
       var sum = keyValue.Value.Select(o => o.AmountTS()).Sum();
       sumProject += sum;
       rows.Add(new XmlReportTableRow
       {
        column = new[]
         {
          name,
          sum.FormatWithZero(Selection.DurationFormat),
          sumProject.FormatWithZero(Selection.DurationFormat)
         }
       });
       if (total.ContainsKey(name))
        total[name] += sum;
       else
        total.Add(name, sum);
      }

     reportData.AddTable(
      new XmlReportTable("Project_" + tableNumber, new[]
       {
        project.Name,
        Localization.GetText(Texts.Report_Hours),
        Localization.GetText(Texts.Report_Sum)
       }) { Row = rows.ToArray() });

     // Table numbering starts at 1 and rises by one per project, giving Project_1, Project_2 and
     // so on.
     tableNumber++;
    }

   reportData.AddTable(
    new XmlReportTable("Totals", new[]
      {
       Localization.GetText(Texts.Report_Total),
       Localization.GetText(Texts.Report_Sum)
      })
     {
      // Total rows are sorted by path name.
      Row =
       total.OrderBy((a, b) => a.Key.CompareTo(b.Key))
        .Select(o => new XmlReportTableRow { column = new[] { o.Key, o.Value.FormatWithZero(Selection.DurationFormat) } })
        .ToList().ToArray()
     });

   return reportData;
  }
 }
}
