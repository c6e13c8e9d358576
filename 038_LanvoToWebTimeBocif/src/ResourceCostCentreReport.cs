/*
 * Builds one page per selected employee listing, for each day, that employee's hours split by
 * organizational unit and cost centre across eight standard account types, with a total row at the
 * end. GetData runs two queries: the selected employee memberships, and every organizational-unit
 * membership loaded with workdays, workday intervals and account transactions. GetReportData keeps
 * primary memberships that have an employee and turns each of their workday intervals into a
 * record tagged with employment, date and unit. It then groups these records by employment, date
 * and cost-centre key to fill the tables. GetData changes QueryContext (adds a parameter, clears
 * the view filter), so each call repeats those changes.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Logger;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using PRITANEX.License;

namespace LanvoTo.WebTime.Bocif
{
  public class ResourceCostCentreReport : HeaderedReportGenerator
  {
    /// <summary>
    /// The i-th entry fills the i-th value column after Date and Cost centre, so this array's
    /// length and order must stay equal to the eight right-aligned value columns in the layout and
    /// the header list.
    /// </summary>
    static StandardAccountType[] standardTypes =
    {
      StandardAccountType.Planned,
      StandardAccountType.Attendance,
      StandardAccountType.FlexTime,
      StandardAccountType.OverTime,
      StandardAccountType.Supplement,
      StandardAccountType.NightAndHoliday,
      StandardAccountType.Offsite,
      StandardAccountType.Absence,
    };

    public ResourceCostCentreReport(string parameter) : base(parameter)
    {
    }

    /// <summary>
    /// Grouping key for one unit on one day; IsPrimary affects only the displayed text, since
    /// equality and hashing ignore it.
    /// </summary>
    public class CostCentreKey : IComparable<CostCentreKey>
    {
      public bool IsPrimary;
      public string Unit;
      public string CostCentre;

      public override int GetHashCode()
      {
        // Unit must be non-null or this throws; a null CostCentre hashes as 0.
        return Unit.GetHashCode() ^ (this.CostCentre == null ? 0 : this.CostCentre.GetHashCode());
      }

      public override bool Equals(object obj)
      {
        var key = obj as CostCentreKey;
        return key != null && key.Unit == this.Unit && key.CostCentre == this.CostCentre;
      }

      public override string ToString()
      {
        // With CostCentre "4100", Unit "Sales" and IsPrimary set this yields "* 4100 - Sales";
        // without a cost centre it yields just "Sales".
        if (!String.IsNullOrEmpty(this.CostCentre))
          return String.Format("{0}{1} - {2}", IsPrimary ? "* " : String.Empty, this.CostCentre, this.Unit);
        else
          return this.Unit;
      }

      public int CompareTo(CostCentreKey other)
      {
        // Orders case-insensitively by cost-centre name, or by unit name when there is none, so
        // units without a cost centre sort among the cost centres.
        return String.Compare(this.CostCentre ?? this.Unit, other.CostCentre ?? other.Unit, true);
      }
    }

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
                        <Column Width='23' />
                        <Column Width='40' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
                        <Column Width='14' Align='Right' />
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
        return Localization.GetText(Texts.Report_ResourceCostCentreReport);
      }
    }

    private class ReportData
    {
      public IEnumerable<ResourceMembership> Selection;
      public IEnumerable<ResourceMembership> AllResources;
    }

    public override object GetData()
    {
      QueryContext.Parameters.Add("ignoreBalance", "true");

      // Selection covers only the chosen employees, while AllResources also brings the non-primary
      // memberships that the same employments hold in other units.
      return new ReportData()
      {
        Selection = Selection.GetResourceMemberships("employment/employee"),
        AllResources = this.GetAllOrganizationalUnits(),
      };
    }

    public override string GetReportTitle(object data)
    {
      // data must be a ResourceMembership with Employment and Employee set; any other object makes
      // the cast yield null and the next line throw.
      var r = data as ResourceMembership;
      return ReportName + " " + Localization.GetText(Texts.Report_For) + " " + r.Employment.Employee.Name.Format() + " - " + r.Employment.Employee.EmployeeNumber;
    }

    private class CostCentreInterval
    {
      public int Employment;
      public DateTime Date;
      public OrganizationalUnit Ou;
      public bool IsPrimary;
      public WorkdayInterval WorkdayInterval;

      public CostCentreKey CostCentreKey
      {
        // Builds a new key on each access, so grouping depends on Equals and GetHashCode rather
        // than on reference identity.
        get { return new CostCentreKey()
        {
          IsPrimary = this.IsPrimary,
          Unit = this.Ou.Name,
          CostCentre = this.Ou.CostCentre != null ? this.Ou.CostCentre.Name : null,
        };}
      }
    }

    IEnumerable<ResourceMembership> GetAllOrganizationalUnits()
    {
      // Relation paths to load with each membership; the workday intervals and their account
      // transactions feed the per-type sums.
      var r = "employment|organizationalunit/costcentre|workday/workdayinterval/accounttransaction/account";
      // The selection's query has already run. Clearing the filter keeps TryGetQuery below from finding
      // the selection's own membership node (a selected employee, the full organization) instead.
      QueryContext.ViewFilter.Clear();
      QueryContext.ViewFilter.Current.AddNext<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership).AddFromString(r);
      var query = QueryContext.ViewFilter.TryGetQuery<ResourceMembershipOID, ResourceMembership, IdentifierResourceFilter>(Resource.ResourceMembership);
      QueryContext.Commit();
      return query.GetResourcesOrNull().ToList();
    }

    public override XmlReportData GetReportData()
    {
      var data = (ReportData)this.GetData();
      // One membership per internal employment id, primary only; it supplies the page order, the
      // title and the key for finding intervals.
      var employments = data.Selection.Where(r =>
        r.IsPrimary && r.Employment != null && r.Employment.Employee != null)
        .IndexDistinct(r => r.Employment.Id.ToInternalId().Value);
      // Keeps every membership, primary or not, of the selected employments, so one day can list
      // several units; memberships without workdays add nothing.
      var intervals = data.AllResources.Where(r => r.Employment != null && r.OrganizationalUnit != null && employments.ContainsKey(r.Employment.Id.ToInternalId().Value))
        .Index(r => r.Employment.Id.ToInternalId().Value)
        .SelectMany(e => e.Value.SelectMany(r => r.Workdays.EmptyIfNull().SelectMany(wd => wd.WorkdayIntervals.Select(wdi => new CostCentreInterval()
        {
          Employment = e.Key,
          Date = wd.Date,
          Ou = r.OrganizationalUnit,
          IsPrimary = r.IsPrimary,
          WorkdayInterval = wdi
        }))))
        .Index(e => e.Employment);

      var report = new XmlReportData();
      var pageNo = 1;
      // pageNo makes the ids PageHeader_n and Resources_n, matching the wildcard items in the
      // layout, so header and table of one employee share a number.
      foreach (var employment in employments.OrderBy((a, b) => Selection.SortComparison(a.Value, b.Value)))
      {
        var page = new XmlPageHeader("PageHeader_" + pageNo);
        page.AddHeader(new XmlReportHeader()
        {
          Id = "Company",
          Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName,
        });
        page.AddHeader(new XmlReportHeader()
        {
          Id = "Name",
          Value = GetReportTitle(employment.Value)
        });
        page.AddHeader(new XmlReportHeader()
        {
          Id = "Period",
          Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(this.ReportPeriod)
        });
        report.AddPageHeader(page);

        // An employee with no intervals gets an empty sequence here, which leaves a table with
        // only the sum row; days ascend and each day's units follow CostCentreKey.CompareTo.
        var days = intervals.GetValueOrNull(employment.Key).EmptyIfNull().Index(t => t.Date).OrderBy((a, b) => a.Key.CompareTo(b.Key))
          .Select(d => new { Date = d.Key, Units = d.Value.Index(t => t.CostCentreKey).OrderBy((a, b) => a.Key.CompareTo(b.Key)) }
          );

        var table = new XmlReportTable("Resources_" + pageNo + "", new[]
        {
          Localization.GetText(Texts.Report_Date),
          Localization.GetText(Texts.Report_CostCentre),
          Localization.GetText(Texts.Report_Planned),
          Localization.GetText(Texts.Report_Attendence),
          Localization.GetText(Texts.Report_Flexitime),
          Localization.GetText(Texts.Report_Overtime),
          Localization.GetText(Texts.Report_Supplement),
          Localization.GetText(Texts.Report_NightAndHoliday),
          Localization.GetText(Texts.Report_Offsite),
          Localization.GetText(Texts.Report_Absence)
        });

        // Each cell joins one line per unit with CRLF, so line k of every value cell in a row
        // belongs to the k-th cost centre of the cost-centre cell; a day with two units gives
        // two-line cells.
        table.Row = days.Select(
          d => new XmlReportTableRow()
          {
            column = new[]
            {
              d.Date.ToString("yyyy-MM-dd ddd"),
              string.Join("\r\n", d.Units.Select(u => u.Key.ToString()).ToList()),
            }.Append(EnumerableExtensions.Range(0, standardTypes.Length).Select(
                  i => string.Join("\r\n", d.Units.Select(
                            u => u.Value.Select(t => t.WorkdayInterval).GetStandardSum(standardTypes[i]).Format(Selection.DurationFormat)).ToList()))).ToList().ToArray()
          }).Append(new XmlReportTableRow()
          {
            column = new[]
            {
              string.Empty,
              Localization.GetText(Texts.Report_Sum)
            }.Append(EnumerableExtensions.Range(0, standardTypes.Length).Select(i => days.SelectMany(d => d.Units.SelectMany(u => u.Value.Select(t => t.WorkdayInterval))).GetStandardSum(standardTypes[i]).FormatWithZero(Selection.DurationFormat))).ToList().ToArray()
          }).ToList().ToArray();

        report.AddTable(table);
        pageNo++;
      }
      return report;
    }

  }
}
