/*
 * Builds a report for one personnel ledger. The page header holds the company, the title and the
 * period, followed by a six-column table with one row per employee who has registrations.
 * GetReportData calls GetData, which commits a filtered query for the ledger chosen in Selection,
 * and then passes the result to GenerateReportData. Each row holds the employee number, national
 * ID and name, followed by three cells from GroupTransactions with dates, entry or exit labels and
 * times, one line per registration. A null ledger gives an empty company value and a table with
 * headings but no rows.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System;
	using System.Linq;
	using PRITANEX.Collections;
	using System.Text;
	using System.Xml.XPath;
	using LanvoTo.Component.Reports;

	public class SelectedPersonnelLedgerReport : HeaderedReportGenerator
	{
		#region constuctor

		public SelectedPersonnelLedgerReport(string parameter)
			: base(parameter)
		{
		}

		#endregion
		#region Overrides

		/// <summary>
		/// The six column widths match the six cells in each row: three employee fields, then the
		/// date, activity and time strings from GroupTransactions. Only the time column is
		/// right-aligned.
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
                    <Column Width='20' />
                    <Column Width='20' />
                    <Column Width='50' />
                    <Column Width='20' />
                    <Column Width='50' />
                    <Column Width='15' Align='Right' />
                  </Item>
                </ReportLayout>
                ";
			}
		}

		public override XmlReportData GetReportData()
		{
			PersonnelLedger personnelLedger = (PersonnelLedger)this.GetData();
			XmlReportData reportData = new XmlReportData();

			XmlPageHeader reportHeader = new XmlPageHeader("PageHeader");
			// The registration number is added only when present, as "Name(number)" with no space.
			// A missing ledger leaves the company empty.
			reportHeader.AddHeader(new XmlReportHeader { Id = "Company", Value = personnelLedger == null ? "" : personnelLedger.Company.Name + (personnelLedger.Company.OrgNo != null ? "(" + personnelLedger.Company.OrgNo + ")" : "") });
			reportHeader.AddHeader(new XmlReportHeader { Id = "Name", Value = GetReportTitle(personnelLedger) });
			// The period line is the localized prefix, one space, then ReportPeriod as formatted
			// by FormatPeriod.
			reportHeader.AddHeader(new XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(this.ReportPeriod) });
			reportData.AddPageHeader(reportHeader);

			this.GenerateReportData(reportData, personnelLedger);

			return reportData;
		}



		public override string ReportName
		{
			get { return "Personal liggare"; }
		}

		public override object GetData()
		{
			var vfn = QueryContext.ViewFilter.Current;
			// The ledger filter, its id restriction and the registration path are all added to the
			// view filter before Commit. The query handle pq is read only after Commit, so its
			// result includes the registrations.
			vfn = vfn.AddNext<LanvoTo.Entities.PersonnelLedger, PersonnelLedger, NameIdResourceFilter>(Resource.PersonnelLedger);
			vfn.EntityHandler.ApplyFilter(this.Selection.ReportLedgerId.ToString());
			vfn.AddFromString("personnelledgerregistration/registration");
			var pq = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.PersonnelLedger, PersonnelLedger, NameIdResourceFilter>(Resource.PersonnelLedger);

			QueryContext.Commit();
			PersonnelLedger personnelLedger = pq.GetFirstResourceOrNull();
			// A null result is passed on so that GenerateReportData can handle it. The description
			// becomes for example "Site A(L1)" when a description exists, otherwise just the name.
			if (personnelLedger != null)
			{
				this.Selection.SelectionDescription = personnelLedger.Description != null ? personnelLedger.Description + "(" + personnelLedger.Name + ")" : personnelLedger.Name;
			}
			return personnelLedger;
		}

		public override void GenerateReportData(XmlReportData report, Object data)
		{
			// Data must be a PersonnelLedger or null; any other type makes this cast throw
			// InvalidCastException.
			PersonnelLedger personnelLedger = (PersonnelLedger)data;

			if (personnelLedger == null)
			{
				// With no ledger the table keeps its localized headings but gets a null Row, so
				// the output still has the layout's Resources table.
				report.AddTable(new XmlReportTable(
					"Resources",
					new[]
					{
						Localization.GetText(Texts.Report_Employeeno_Short),
						Localization.GetText(Texts.Report_NationalIdentityNo),
						Localization.GetText(Texts.Report_Name),
						Localization.GetText(Texts.Report_Date),
						Localization.GetText(Texts.Report_Activity),
						Localization.GetText(Texts.Report_Time)
					}) { Row = null });
				return;
			}

			// Keeps one entry per employee id; when the ledger holds several registration
			// groups for the same employee, their registrations are merged into that entry. A
			// missing PersonalInformation gives an empty national ID rather than a failure.
			var tablesourcedata = personnelLedger.PersonnelLedgerRegistrations
				.GroupBy(p => p.Employee.Id)
				.Select(g => new { Employee = g.First().Employee, Registrations = g.Where(p => p.Registrations != null).SelectMany(p => p.Registrations).ToArray() })
				.Select(d => new { Name = d.Employee.Name.Format(), EmployeeNumber = d.Employee.EmployeeNumber, Registrations = d.Registrations, PersonalInformation = new PersonalInformation() { NationalIdentityNumber = d.Employee.PersonalInformation != null ? d.Employee.PersonalInformation.NationalIdentityNumber : "" } });

			report.AddTable(new XmlReportTable("Resources", new[] {Localization.GetText(Texts.Report_Employeeno_Short), Localization.GetText(Texts.Report_NationalIdentityNo), Localization.GetText(Texts.Report_Name), Localization.GetText(Texts.Report_Date), Localization.GetText(Texts.Report_Activity), Localization.GetText(Texts.Report_Time)})
				{
					// Employees whose merged registrations are null or empty get no row. For each
					// other employee, Append adds the three strings from GroupTransactions after
					// employee number, national ID and name, giving the six cells that the
					// layout's six columns expect.
					Row = tablesourcedata != null ? tablesourcedata.Where(r => r.Registrations != null && r.Registrations.Any()).Select(e => new XmlReportTableRow { column = new[] { e.EmployeeNumber, e.PersonalInformation.NationalIdentityNumber, e.Name }.Append(GroupTransactions(e.Registrations)).ToList().ToArray() }).ToList().ToArray() : null
				}
				);
		}


		#endregion

		#region Private methods

		/// <summary>
		/// Sorts the registrations by Time and writes one line per registration into each of three
		/// builders. The date, activity and time cells therefore line up line by line. For example,
		/// an IN at 08:00 and an OUT at 16:00 on the same day give two dates, "Entry" then "Exit",
		/// and the two times. IN and IN_CORRECTION count as entry; every other type counts as exit.
		/// </summary>
		private static string[] GroupTransactions(Registration[] transactions)
		{
			StringBuilder dateBuilder = new StringBuilder();
			StringBuilder typeBuilder = new StringBuilder();
			StringBuilder timeBuilder = new StringBuilder();
			var registrationTransactions = transactions.OrderBy((a, b) => a.Time.CompareTo(b.Time));
			if (registrationTransactions != null)
			{
				foreach (Registration transaction in registrationTransactions)
				{
					dateBuilder.AppendLine(transaction.Time.ToShortDateString());
					typeBuilder.AppendLine((transaction.Type == RegistrationType.IN || transaction.Type == RegistrationType.IN_CORRECTION) ? Localization.GetText(Texts.Report_Entry) : Localization.GetText(Texts.Report_Exit));
					timeBuilder.AppendLine(transaction.Time.ToShortTimeString());
				}
			}
			// The three strings are returned in the same order as the date, activity and time
			// columns of the table.
			return new[] { dateBuilder.TrimNewLine().ToString(), typeBuilder.TrimNewLine().ToString(), timeBuilder.TrimNewLine().ToString() };
		}

		#endregion

	}
}
