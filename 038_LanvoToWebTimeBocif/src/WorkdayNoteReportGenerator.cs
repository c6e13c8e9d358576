/*
 * Builds the notes report: it loads memberships with workday notes and employee data, keeps only
 * those with at least one note, and adds a company, title and period page header. It then emits
 * one two-column table per remaining membership, in the selection's sort order, listing each
 * note's text and date.
 */
using System.Collections.Generic;
using System.Linq;

using PRITANEX.Localization;
using PRITANEX.License;
using PRITANEX.Collections;


using LanvoTo.Component.Reports;

using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
	public class WorkdayNoteReportGenerator:HeaderedReportGenerator
	{
		public WorkdayNoteReportGenerator(string parameter) : base(parameter)
		{ }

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
                <Item id='Report' type='Repeater'>
                  <Item id='Notes_*' type='Table'>                 
                      <Column Width='140' />
                      <Column Width='35' />                      
                  </Item>
                </Item>             
                </ReportLayout>
                ";
			}
		}

		public override string ReportName
		{
			get { return "Noteringar"; }
		}

		public override object GetData()
		{
			return Selection.GetResourceMemberships("workday/workdaynote|employment/employee", true);
		}

		public override XmlReportData GetReportData()
		{
			var data = GetData();
			// Memberships whose workdays all have null or empty note lists are dropped here, so no
			// empty tables reach the report.
			var hasNotes = ((IEnumerable<ResourceMembership>)data).Where(o => o.Workdays.Any(wd => wd.Notes != null && wd.Notes.Any())).ToList();

			var xrd = new XmlReportData();
			// Numbers the tables as Notes_1, Notes_2 and so on, which the layout's Notes_*
			// repeater item matches.
			int count = 1;

			var comparison = this.Selection.SortComparison;
			var pageHeader = new XmlPageHeader("PageHeader");
			foreach (var header in new[]
			{					
				new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName },
				new XmlReportHeader { Id = "Name", Value = "Noteringar"},
				new XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " +FormatPeriod(this.ReportPeriod)},
			})
				pageHeader.AddHeader(header);
			xrd.AddPageHeader(pageHeader);

			foreach (var membership in hasNotes.OrderBy(comparison))
			{
				// The employee's name serves as the first column heading, so each table identifies
				// its person without an extra header.
				var table = new XmlReportTable(string.Concat("Notes_", count), 
					new[] { membership.Employment.Employee.Name.Format(), "Datum"});

				// A workday with null Notes contributes no rows; rows keep workday order, then
				// note order within each day.
				table.Row = membership.Workdays.SelectMany(o => o.Notes ?? Enumerable.Empty<WorkdayNote>()).Select(sd => new XmlReportTableRow
				{
					column = new[] { sd.Text, sd.Time.ToShortDateString() }
				}).ToList().ToArray();
					

				xrd.AddTable(table);
				count++;
			}
			
			return xrd;
		}
	}
}
