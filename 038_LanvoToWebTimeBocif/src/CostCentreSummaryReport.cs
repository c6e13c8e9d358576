/*
 * Builds a cost-centre summary report. Resource memberships are grouped by their organisational
 * unit's cost centre, and each group's time-account balances are totalled per standard account
 * type. The totals are written as one table row per cost centre, followed by a grand-total row.
 * GetData supplies the memberships that GenerateReportData receives as its object argument.
 * LayoutDocumentXml declares the header items and the nine-column table that the generated
 * Resources table fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LanvoTo.Component.Reports;
using PRITANEX.Collections;
using System.Collections;
using System.Xml.XPath;

namespace LanvoTo.WebTime.Bocif
{
  public class CostCentreSummaryReport : HeaderedReportGenerator
    {
        public CostCentreSummaryReport(string parameter) :
            base(parameter)
        {
            // Selection sorting is switched off; row order comes from GenerateReportData, which
            // sorts cost centres by name ignoring case.
            Selection.Sorting = ReportSorting.None;
        }

        protected override string LayoutDocumentXml
        {
            get
            {
                // The table id must match the name given to XmlReportTable. Its nine columns are
                // the wide cost-centre name plus one right-aligned column per entry of
                // standardTypes.
                return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='PageHeader'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                  </Item>
                  <Item id='Resources' type='Table'>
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
                </ReportLayout>
                ";
            }
        }

        public override string ReportName
        {
            get { return Localization.GetText(Texts.Report_CostCentreSummaryReport); }
        }

        public override object GetData()
        {
            // GenerateReportData casts this result to IEnumerable<ResourceMembership>, so it must
            // return that type.
            return Selection.GetResourceMemberships("accountbalance/account|organizationalunit/costcentre|employment/employee");
        }

        /// <summary>
        /// Order matters: the i-th entry gives the i-th value column, both in each row's Sums list
        /// and in the headings after the cost-centre heading. Adding a type needs a matching
        /// heading and layout column.
        /// </summary>
        static StandardAccountType[] standardTypes = new StandardAccountType[] { 
            StandardAccountType.PlannedTime, StandardAccountType.WorkTime, StandardAccountType.FlexTime, StandardAccountType.OverTime, 
            StandardAccountType.Supplements, StandardAccountType.Training, StandardAccountType.OffsiteTime, StandardAccountType.UnSickBalance };

        public override void GenerateReportData(XmlReportData report, object data)
        {
            IEnumerable<ResourceMembership> memberships = (IEnumerable<ResourceMembership>)data;

            // Memberships without an organisational unit or cost centre are dropped. The rest are
            // grouped per cost centre with ReportHelper's comparer and ordered by name
            // case-insensitively. Each group's TimeAccountBalance entries are then regrouped by
            // their account's standard type, and Sums holds one TimeSpan per standardTypes entry.
            var costCentres = memberships
                .Where(r => r.OrganizationalUnit != null && r.OrganizationalUnit.CostCentre != null).Index(r => r.OrganizationalUnit.CostCentre, ReportHelper.CostCentreEqualityComparer)
                .OrderBy((a,b) => string.Compare(a.Key.Name, b.Key.Name, true))
                .Select(c => new
                    {
                        CostCentre = c.Key.Name,
                        Balances = c.Value.SelectMany(r => r.AccountBalance.OfType<TimeAccountBalance>()).Index(b => ((Account)b.Account).StandardType)
                    })
                .Select(c => new
                    {
                        c.CostCentre,
                        Sums = standardTypes
                            .Select(s => GetTotal(c.Balances.GetValueOrNull(s)))
                            .ToList()
                    });

            report.AddTable(new XmlReportTable("Resources", new[] {
                       Localization.GetText(Texts.Report_CostCentre),
                       Localization.GetText(Texts.Report_Planned),
                       Localization.GetText(Texts.Report_Attendence),
                       Localization.GetText(Texts.Report_Flexitime),
                       Localization.GetText(Texts.Report_Overtime),
                       Localization.GetText(Texts.Report_Supplement),
                       Localization.GetText(Texts.Report_NightAndHoliday),
                       Localization.GetText(Texts.Report_Offsite),
                       Localization.GetText(Texts.Report_Absence),
                   })
                {
                    // Each row is the cost-centre name followed by its formatted sums. The last
                    // row adds Sums[i] over all cost centres for each index i, so centres with
                    // 7:30 and 2:00 planned show 9:30.
                    Row = costCentres
                        .Select(c => new XmlReportTableRow()
                            {
                                column = new[] { c.CostCentre }.Append(c.Sums.Select(s => s.Format(Selection.DurationFormat))).ToList().ToArray()
                            })
                        .Append(new XmlReportTableRow()
                            {
                                column = new[] { Localization.GetText(Texts.Report_Sum) }.Append(Enumerable.Range(0, standardTypes.Length)
                                    .Select(i => costCentres.Select(c => c.Sums[i]).Sum().FormatWithZero(Selection.DurationFormat))).ToList().ToArray()
                            }).ToList()
                            .ToArray()
                });
        }

        /// <summary>
        /// Returns zero for null, which GetValueOrNull gives when a cost centre has no balance of
        /// that type. Otherwise each Balance is parsed as an XML Schema duration, so PT7H30M and
        /// PT1H total 8 hours 30 minutes.
        /// </summary>
        TimeSpan GetTotal(IEnumerable<TimeAccountBalance> balances)
        {
            if(balances == null)
                return TimeSpan.Zero;

            return balances.Select(b => XmlConvert.ToTimeSpan(b.Balance)).Sum();
        }
    }
}
