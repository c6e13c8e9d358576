/*
 * Provides the shared base for reports that open with a page header of company, title and period.
 * A derived class supplies the layout XML and report name, may override GetData, and fills the
 * body in GenerateReportData. GetReportData calls GetData once and hands the same object to both
 * the title and the body. The optional parameter is parsed into Selection, which, when present,
 * extends the title and becomes the file name. TryAssertRight checks report rights at the
 * narrowest scope set on the instance.
 */
using LanvoTo.Entities;
using LanvoTo.Component.Reports;
using System.Xml;
using PRITANEX.License;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
    public abstract class HeaderedReportGenerator : IReportGenerator
    {
        protected HeaderedReportGenerator()
        { }

        /// <summary>
        /// The raw parameter is parsed once here; with the parameterless constructor Selection
        /// stays null, and the title and file name fall back to ReportName.
        /// </summary>
        protected HeaderedReportGenerator(string parameter)
        {
            Selection = ReportSelection.Parse(parameter);
        }

        protected ReportSelection Selection { get; set; }

        public virtual XmlDocument GetLayoutDocument()
        {
            // A new document is parsed from LayoutDocumentXml on each call, so every caller gets
            // its own copy; malformed layout XML makes LoadXml throw.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(LayoutDocumentXml);
            return doc;
        }

        protected abstract string LayoutDocumentXml { get; }

        public virtual string GetReportTitle(object data)
        {
            if (Selection != null)
                return ReportName + " " + Localization.GetText(Texts.Report_For) + " " + Selection.SelectionDescription;

            return ReportName;
        }

        public abstract string ReportName { get; }

        public virtual string GetFileName()
        {
            if (Selection != null)
                return Selection.SelectionDescription;

            return ReportName;
        }

        public virtual object GetData()
        {
            return null;
        }

        public virtual byte[] GetXMLData()
        {
            return null;
        }

        public virtual ViewPeriod ReportPeriod
        {
            get { return QueryContext.ViewPeriod; }
        }

        public virtual XmlReportData GetReportData()
        {
            // GetData runs before the header is built because the title receives it; the same
            // object then reaches GenerateReportData, so the data is fetched only once per call.
            var data = GetData();

            XmlReportData rep = new XmlReportData();
            XmlPageHeader header = new XmlPageHeader("PageHeader");
            header.AddHeader(new XmlReportHeader
            {
                Id = "Company",
                Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName
            });
            header.AddHeader(new XmlReportHeader
            {
                Id = "Name",
                Value = GetReportTitle(data)
            });
            header.AddHeader(new XmlReportHeader
            {
                Id = "Period",
                Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(ReportPeriod)
            });
            rep.AddPageHeader(header);

            GenerateReportData(rep, data);
            return rep;
        }

        public static string FormatPeriod(ViewPeriod period)
        {
            // The period end is treated as exclusive and shown minus one day, so an end on the
            // first of a month prints as the last day of the previous month; with neither bound
            // set, the localized "all" text is returned.
            if (period.NullableStart == null && period.NullableEnd == null)
                return Localization.GetText(Texts.Report_All);

            if (period.NullableStart == null)
                return Localization.GetText(Texts.Report_Until) + " " + period.NullableEnd.Value.AddDays(-1).ToString("yyyy-MM-dd");
            else if (period.NullableEnd == null)
                return Localization.GetText(Texts.Report_Starting) + " " + period.NullableStart.Value.ToString("yyyy-MM-dd");
            else
                return Localization.GetText(Texts.Report_From) + " " + period.NullableStart.Value.ToString("yyyy-MM-dd")
                    + " " + Localization.GetText(Texts.Report_Until) + " " + period.NullableEnd.Value.AddDays(-1).ToString("yyyy-MM-dd");
        }

        public virtual void GenerateReportData(XmlReportData report, object data)
        {
        }

        public virtual bool TryAssertRight()
        {
            // The checks go from narrowest to widest: a resource membership id wins over an
            // organizational unit id, and the global reports right is checked only when both are
            // null.
            if (ResourceMembershipId != null)
                return Authorization.TryAssertResourceMembershipRight(ResourceMembershipId.Value, RightsAttribute.RightsReports);
            else if (OrganizationalUnitId != null)
                return Authorization.TryAssertOrganizationalUnitRight(OrganizationalUnitId.Value, RightsAttribute.RightsReports);
            else
                return Authorization.TryAssertGlobalRight(RightsAttribute.RightsReports);
        }

        public virtual int? OrganizationalUnitId { get; protected set; }

        public virtual int? ResourceMembershipId { get; protected set; }


        public virtual bool IsXMLReport()
        {
            return false;
        }
    }
}
