using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using LanvoTo.Component.Reports;
using Xunit;

namespace Reports.Tests
{
    public class ReportHelperTests
    {
        static XmlDocument Layout(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void ReportWithHeaderTableOverAPageBreakAndRepeater()
        {
            XmlReportData data = new XmlReportData();
            XmlPageHeader pageHeader = new XmlPageHeader("PageHeader");
            pageHeader.AddHeader(new XmlReportHeader("Company", "Acme AB"));
            data.AddPageHeader(pageHeader);
            data.AddHeader("Title", "Tidrapport");
            XmlReportTable table = new XmlReportTable("Rows", new[] { "Anställd", "Timmar" });
            for (int i = 1; i <= 120; i++)
            {
                XmlReportTableRow row = new XmlReportTableRow();
                row.AddColumn("Person " + i);
                row.AddColumn((i * 1.5).ToString(System.Globalization.CultureInfo.InvariantCulture));
                table.AddRow(row);
            }
            data.AddTable(table);
            for (int i = 1; i <= 3; i++)
                data.AddText("Part_" + i, "Avsnitt " + i);

            byte[] pdf = ReportHelper.GenerateReport(data, Layout(@"<ReportLayout>
                  <Item id='PageHeader'><Item id='Company' type='Header' /></Item>
                  <Item id='Title' type='Header' />
                  <Item id='Rows' type='Table' alternateRowColor='true'>
                    <Column Width='60' /><Column Width='30' Align='Right' />
                  </Item>
                  <Item id='Parts' type='Repeater'><Item id='Part_*' type='Text' /></Item>
                </ReportLayout>"));

            var pages = PdfText.Pages(pdf);
            Assert.True(pages.Count >= 2);
            Assert.Contains("Tidrapport", pages[0]);
            Assert.Contains("Person 1", pages[0]);
            Assert.DoesNotContain("Person 120", pages[0]);
            Assert.Contains("Person 120", pages.Last());
            Assert.Contains("180", pages.Last());
            Assert.Equal(new[] { "Avsnitt 1", "Avsnitt 2", "Avsnitt 3" }, pages.Last().Where(t => t.StartsWith("Avsnitt")));
            for (int p = 0; p < pages.Count; p++)
            {
                Assert.Contains("Acme AB", pages[p]);
                Assert.Contains("Anställd", pages[p]);
                Assert.Contains(string.Format("Sida {0} av {1}", p + 1, pages.Count), pages[p]);
            }
        }

        [Fact]
        public void HeaderTableKeepsItsColumnsOnAPageThatReusesTheHeader()
        {
            XmlReportData data = new XmlReportData();
            XmlPageHeader pageHeader = new XmlPageHeader("PageHeader");
            XmlReportTable period = new XmlReportTable("Period", "Från", "Till");
            XmlReportTableRow row = new XmlReportTableRow();
            row.AddColumn("2026-01-01");
            row.AddColumn("2026-01-31");
            period.AddRow(row);
            pageHeader.AddTable(period);
            data.AddPageHeader(pageHeader);
            data.AddText("First", "Första sidan");
            data.AddText("Second", "Andra sidan");

            byte[] pdf = ReportHelper.GenerateReport(data, Layout(@"<ReportLayout>
                  <Item id='PageHeader'><Column Width='40' /><Column Width='40' /></Item>
                  <Item id='First' type='Text' /><Item id='PageBreak' /><Item id='Second' type='Text' />
                </ReportLayout>"));

            var pages = PdfText.Pages(pdf);
            Assert.Equal(2, pages.Count);
            Assert.Contains("Andra sidan", pages[1]);
            Assert.All(pages, p => Assert.Contains("2026-01-31", p));
        }

        [Fact]
        public void ALaterPageHeaderWithColumnsReplacesTheFirstOnItsPage()
        {
            XmlReportData data = new XmlReportData();
            foreach (string id in new[] { "PageHeader", "PageHeader2" })
            {
                XmlPageHeader pageHeader = new XmlPageHeader(id);
                XmlReportTable period = new XmlReportTable(id + "Period", "Från", "Till");
                XmlReportTableRow row = new XmlReportTableRow();
                row.AddColumn(id + "-start");
                row.AddColumn(id + "-end");
                period.AddRow(row);
                pageHeader.AddTable(period);
                data.AddPageHeader(pageHeader);
            }
            data.AddText("First", "Första sidan");

            byte[] pdf = ReportHelper.GenerateReport(data, Layout(@"<ReportLayout>
                  <Item id='PageHeader'><Column Width='40' /><Column Width='40' /></Item>
                  <Item id='PageHeader2'><Column Width='40' /><Column Width='40' /></Item>
                  <Item id='First' type='Text' />
                </ReportLayout>"));

            var page = Assert.Single(PdfText.Pages(pdf));
            Assert.Contains("PageHeader2-end", page);
            Assert.DoesNotContain("PageHeader-end", page);
        }

        [Fact]
        public void TextReportWithPageBreaks()
        {
            byte[] pdf = ReportHelper.GenerateTextReportWithPageBreak(new List<Section>
            {
                new Section { Header = "Rubrik ett", SubHeader = "Under ett", Text = "Första texten" },
                new Section { Header = "Rubrik två", SubHeader = "Under två", Text = "Andra texten" },
            });

            var pages = PdfText.Pages(pdf);
            Assert.Equal(2, pages.Count);
            Assert.Contains("Rubrik ett", pages[0]);
            Assert.Contains("Under ett", pages[0]);
            Assert.Contains("Första texten", pages[0]);
            Assert.Contains("Rubrik två", pages[1]);
            Assert.Contains("Andra texten", pages[1]);
            Assert.DoesNotContain("Första texten", pages[1]);
        }
    }
}
