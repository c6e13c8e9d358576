/*
 * Builds a report with one table per cost centre, showing each member's time balances summed per
 * standard account type, plus a sum row. GetData loads resource memberships together with their
 * account balances, cost centre and employee. GenerateReportData filters and groups those
 * memberships and writes the tables. The table ids "Resources_1", "Resources_2" and so on match
 * the 'Resources_*' table in the layout's CostCentre repeater. The order of standardTypes sets the
 * order of both the sum columns and the header cells, so the two must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LanvoTo.Component.Reports;
using PRITANEX.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanvoTo.WebTime.Bocif
{
  /// <summary>
  /// Generates report data that summarizes, for each cost centre and all of its members, the amount of time used for each standard account type.
  /// </summary>
  public class CostCentreDetailsReport : HeaderedReportGenerator
  {
      /// <summary>
      /// Creates an instance of a <see cref="CostCentreDetailsReport"/>.
      /// </summary>
      /// <param name="parameter">Parameter string from selection page.</param>
      public CostCentreDetailsReport(string parameter) : base(parameter) 
      {
          // This runs after the base constructor has processed the parameter, so it replaces any
          // sorting taken from the selection.
          Selection.Sorting = ReportSorting.None;
      }

      /// <summary>
      /// The used report layout.
      /// </summary>
      protected override string LayoutDocumentXml
      {
          get
          {
              // There are nine columns: a wide first column for the member label, then eight
              // right-aligned columns, one for each entry in standardTypes.
              return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='PageHeader'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                  </Item>
                  <Item id='CostCentre' type='Repeater'>
                    <Item id='Resources_*' type='Table'>
                      <Column Width='55' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                      <Column Width='15' Align='Right' />
                    </Item>
                  </Item>
                </ReportLayout>
                ";
          }
      }

      /// <summary>
      /// Gets the localized name of the report.
      /// </summary>
      public override string ReportName
      {
          get { return Localization.GetText(Texts.Report_CostCentreSummaryReport); }
      }

      /// <summary>
      /// Gets the data needed to generate this report.
      /// </summary>
      /// <returns>An object which can than be passed to the <see cref="GenerateReportData"/> method.</returns>
      public override object GetData()
      {
          // The pipe-separated paths name the related data loaded with each membership.
          // GenerateReportData reads AccountBalance, OrganizationalUnit.CostCentre and
          // Employment.Employee.
          return Selection.GetResourceMemberships(
              "accountbalance/account|" +
              "organizationalunit/costcentre|" +
              "employment/employee");
      }

      /// <summary>
      /// Generates the report data.
      /// </summary>
      /// <param name="report">A <see cref="XmlReportData"/> to which all report data should be written to.</param>
      /// <param name="data">The data given by <see cref="GetData"/> method.</param>
      public override void GenerateReportData(XmlReportData report, object data)
      {
          // Exclude members whose time balances are all zero
          List<ResourceMembership> valid = new List<ResourceMembership>();
          // The data must be the sequence returned by GetData, or this cast throws.
          foreach(ResourceMembership r in (IEnumerable<ResourceMembership>)data)
          {
              List<TimeAccountBalance> timeBalance = r.AccountBalance.Where(o => o is TimeAccountBalance).Select(o => o as TimeAccountBalance).ToList();
              if (timeBalance != null)
              {
                  // All returns true on an empty list, so a member with no time balances at all is
                  // also left out. A member is kept if at least one parsed duration is non-zero.
                  if (!timeBalance.All(o => XmlConvert.ToTimeSpan(o.Balance) == TimeSpan.Zero))
                  {
                      valid.Add(r);
                  }
              }
          }

          // Members without an employment, organizational unit or cost centre are dropped. The
          // rest are grouped by cost centre using ReportHelper.CostCentreEqualityComparer, and the
          // groups are ordered by name, ignoring case. Within each group, the time balances are
          // indexed by standard type and the members are ordered by Selection.SortComparison.
          // Primary members come first. Non-primary members follow only if they are not on-call
          // enabled. Each Sums list holds one TimeSpan per standardTypes entry, in the same order.
          var order = valid.Where(r => r.Employment != null && r.OrganizationalUnit != null && r.OrganizationalUnit.CostCentre != null)
              .Index(r => r.OrganizationalUnit.CostCentre, ReportHelper.CostCentreEqualityComparer)
              .OrderBy((a, b) => string.Compare(a.Key.Name, b.Key.Name, ignoreCase:true))
              .Select(c => new { CostCentre = c.Key.Name, Resources = c.Value
                  .Select(r => new { Resource = r, Balances = r.AccountBalance.OfType<TimeAccountBalance>().Index(b => ((Account)b.Account).StandardType) })
                  .OrderBy((a, b) => Selection.SortComparison(a.Resource, b.Resource)) })
              .Select(c => new { c.CostCentre, Resources =
                (c.Resources.Where(r => r.Resource.IsPrimary)
                    .Select(r => new { Name = r.Resource.Employment.Employee.Name.Format(), 
                        EmployeeNumber = r.Resource.Employment.Employee.EmployeeNumber, 
                        IsPrimary = true, 
                        Sums = standardTypes.Select(s => GetTotal(r.Balances.GetValueOrNull(s))).ToList()})
                .Append(c.Resources.Where(r => !r.Resource.IsPrimary && !r.Resource.IsOnCallEnabled)
                    .Select(r => new { Name = r.Resource.Employment.Employee.Name.Format(), 
                        EmployeeNumber = r.Resource.Employment.Employee.EmployeeNumber, 
                        IsPrimary = false, 
                        Sums = standardTypes.Select(s => GetTotal(r.Balances.GetValueOrNull(s))).ToList() }))
              ).ToList() });


          // Numbering starts at 1, giving the table ids Resources_1, Resources_2 and so on.
          int index = 1;
          foreach (var costCentre in order)
          {

              // The title cell plus eight headers match the nine layout columns. The headers
              // follow the order of standardTypes.
              XmlReportTable table = new XmlReportTable("Resources_" + index,
                      Localization.GetText(Texts.Report_CostCentre) + ": " + costCentre.CostCentre,
                      Localization.GetText(Texts.Report_Planned),
                      Localization.GetText(Texts.Report_Attendence),
                      Localization.GetText(Texts.Report_Flexitime),
                      Localization.GetText(Texts.Report_Overtime),
                      Localization.GetText(Texts.Report_Supplement),
                      Localization.GetText(Texts.Report_NightAndHoliday),
                      Localization.GetText(Texts.Report_Offsite),
                      Localization.GetText(Texts.Report_Absence));
              index++;

              // The label is prefixed with "* " for primary members, giving "* <name> - <number>"
              // or "<name> - <number>". It is followed by the eight durations formatted with
              // Selection.DurationFormat.
              var rows = costCentre.Resources
                  .Select(c => new XmlReportTableRow { 
                                column =
                                         (new[] { String.Format("{0}{1} - {2}", c.IsPrimary ? "* " : "", c.Name, c.EmployeeNumber) }
                                         .Append(c.Sums.Select(s => s.Format(Selection.DurationFormat)))).ToList().ToArray() }).ToList();

              // For each column i from 0 to 7, Sums[i] is added up over the listed members. For
              // example, 2h and 3h in the Planned column give 5h. Members left out above do not
              // count. Unlike member cells, the sums use FormatWithZero.
              XmlReportTableRow total = new XmlReportTableRow
              {
                  column = new[] { Localization.GetText(Texts.Report_Sum) }
                           .Append(EnumerableExtensions.Range(0, standardTypes.Length)
                           .Select(i => costCentre.Resources.Select(r => r.Sums[i]).Sum().FormatWithZero(Selection.DurationFormat)))
                           .ToList().ToArray()
              };

              // The sum row is always placed after all member rows.
              table.Row = rows.Append(total).ToList().ToArray();
              report.AddTable(table);
          }
      }

      /// <summary>
      /// Sum of time balances.
      /// </summary>
      /// <param name="balances">Time balances.</param>
      /// <returns>Sum of balances. Zero if balances is NULL.</returns>
      private TimeSpan GetTotal(IEnumerable<TimeAccountBalance> balances)
      {
          // A null value means the member has no balance of that standard type, so it counts as
          // zero. Several balances of the same type are added together.
          return (balances != null) ? balances.Select(b => XmlConvert.ToTimeSpan(b.Balance)).Sum() : TimeSpan.Zero;
      }

      /// <summary>
      /// The position of each entry here sets its column index in Sums and in the sum row.
      /// Reordering this array also requires reordering the table headers.
      /// </summary>
      private static StandardAccountType[] standardTypes = new StandardAccountType[]
      {
          StandardAccountType.Planned,
          StandardAccountType.Attendance,

          StandardAccountType.FlexTime,
          StandardAccountType.OverTime,

          StandardAccountType.Supplement,
          StandardAccountType.NightAndHoliday,

          StandardAccountType.OffSite,
          StandardAccountType.ExtraWork
      };
  }
}
