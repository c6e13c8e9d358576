using LanvoTo.Component.Reports;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Report generator that generates a report to be viewed in a browser.
	/// </summary>
	public interface IReportGenerator
	{
		/// <summary>
		/// Name of report.
		/// </summary>
		string ReportName { get;  }

		/// <summary>
		/// Data to present in report.
		/// </summary>
		XmlReportData GetReportData();

		/// <summary>
		/// File name to use when the report is delivered.
		/// </summary>
		string GetFileName();

		/// <summary>
		/// Raw XML content of the report.
		/// </summary>
		byte[] GetXMLData();

		/// <summary>
		/// The report layout or null if no default layout exists.
		/// </summary>
		System.Xml.XmlDocument GetLayoutDocument();

		/// <summary>
		/// Tries to assert rights before generating the report
		/// </summary>
		bool TryAssertRight();

		/// <summary>
		/// Returns true if the report is an XML-report.
		/// </summary>
		bool IsXMLReport();
	}	
	
	/// <summary>
	/// The kinds of resource a report can be based on.
	/// </summary>
	public enum ReportResourceType
	{
		Organization,
		OrganizationalUnit,
		OrganizationalUnitWithDescendants,
		Resource,
		Employment,
		RightsGroup,
		PersonnelLedger
	}
}
