using System;
using System.Linq;
using System.Text;
using System.Xml;
using LanvoTo.Component.Reports;
using Xunit;

namespace Reports.Tests
{
    public class LayoutRuleTests
    {
        static byte[] Render(XmlReportData data, string layout)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(layout);
            return ReportHelper.GenerateReport(data, doc);
        }

        static XmlReportTable Table(string id, int columns, params string[][] rows)
        {
            XmlReportTable table = new XmlReportTable(id, Enumerable.Range(1, columns).Select(c => "H" + c));
            foreach (string[] cells in rows)
            {
                XmlReportTableRow row = new XmlReportTableRow();
                foreach (string cell in cells)
                    row.AddColumn(cell);
                table.AddRow(row);
            }
            return table;
        }

        [Fact]
        public void ItemWithoutDataIsSkippedAndTheNextKeepsItsPlace()
        {
            XmlReportData data = new XmlReportData();
            data.AddText("First", "Första");
            data.AddText("Last", "Sista");

            var runs = PdfText.Runs(Render(data, @"<ReportLayout>
                  <Item id='First' type='Text' /><Item id='Missing' type='Text' /><Item id='Last' type='Text' />
                </ReportLayout>"))[0];

            double first = runs.Single(r => r.Text == "Första").TopMM;
            double last = runs.Single(r => r.Text == "Sista").TopMM;
            Assert.Equal(30, first, 1);
            Assert.InRange(last - first, 1, 5);
        }

        [Fact]
        public void DataRowWithMoreCellsThanLayoutColumnsIsALayoutError()
        {
            XmlReportData data = new XmlReportData();
            data.AddTable(Table("T", 2, new[] { "a", "b", "c" }));

            Exception e = Assert.ThrowsAny<Exception>(() => Render(data,
                "<ReportLayout><Item id='T' type='Table'><Column Width='50' /><Column Width='50' /></Item></ReportLayout>"));
            Assert.Equal("LayoutException", e.GetType().Name);
            Assert.IsType<Root.Reports.ReportException>(e.InnerException);
        }

        [Fact]
        public void ColumnsInPercentWiderThanThePageAreRefused()
        {
            XmlReportData data = new XmlReportData();
            data.AddTable(Table("T", 2, new[] { "a", "b" }));

            Exception e = Assert.ThrowsAny<Exception>(() => Render(data,
                "<ReportLayout><Item id='T' type='Table'><Column Width='60%' /><Column Width='50%' /></Item></ReportLayout>"));
            Assert.Equal("Total width of columns must be less than pagewidth (175)", e.Message);
        }

        [Fact]
        public void RepeaterStopsAtTheFirstIncompleteBlock()
        {
            XmlReportData data = new XmlReportData();
            data.AddText("Name_1", "Namn 1");
            data.AddText("Note_1", "Not 1");
            data.AddText("Name_2", "Namn 2");
            data.AddText("Name_3", "Namn 3");
            data.AddText("Note_3", "Not 3");

            var pages = PdfText.Pages(Render(data, @"<ReportLayout>
                  <Item id='R' type='Repeater'><Item id='Name_*' /><Item id='Note_*' /><Item id='PageBreak' /></Item>
                </ReportLayout>"));

            Assert.Single(pages);
            Assert.Equal(new[] { "Namn 1", "Not 1" }, pages[0].Where(t => t.StartsWith("Namn") || t.StartsWith("Not")));
        }

        [Fact]
        public void CellStylePrefixSetsTheFontAndIsNotPrinted()
        {
            XmlReportData data = new XmlReportData();
            data.AddTable(Table("T", 2, new[] { "[bold,size=3]Summa", "12" }));

            var runs = PdfText.Runs(Render(data,
                "<ReportLayout><Item id='T' type='Table'><Column Width='50' /><Column Width='50' /></Item></ReportLayout>"))[0];

            Assert.DoesNotContain(runs, r => r.Text.Contains("["));
            Assert.EndsWith("+DejaVu Sans,Bold", runs.Single(r => r.Text == "Summa").Font);
            Assert.EndsWith("+DejaVu Sans", runs.Single(r => r.Text == "12").Font);
        }

        [Fact]
        public void CellStylePrefixTakesAFractionalSize()
        {
            XmlReportData data = new XmlReportData();
            data.AddTable(Table("T", 2, new[] { "[size=2.5]Summa", "12" }));

            var runs = PdfText.Runs(Render(data,
                "<ReportLayout><Item id='T' type='Table'><Column Width='50' /><Column Width='50' /></Item></ReportLayout>"))[0];

            Assert.Contains(runs, r => r.Text == "Summa");
        }

        [Fact]
        public void CellStartingWithABracketButNoStylePrefixIsPrintedAsItIs()
        {
            XmlReportData data = new XmlReportData();
            data.AddTable(Table("T", 2, new[] { "[utan slut", "12" }));

            var runs = PdfText.Runs(Render(data,
                "<ReportLayout><Item id='T' type='Table'><Column Width='50' /><Column Width='50' /></Item></ReportLayout>"))[0];

            Assert.Contains(runs, r => r.Text == "[utan slut");
        }

        [Fact]
        public void FontAttributesChooseTheFamilyAndAnUnknownFamilyFallsBack()
        {
            XmlReportData data = new XmlReportData();
            data.AddText("Mono", "Fast bredd");
            data.AddText("Odd", "Okänd familj");

            var runs = PdfText.Runs(Render(data, @"<ReportLayout>
                  <Item id='Mono' FontFamily='Courier' FontSize='4' FontStyle='Bold' />
                  <Item id='Odd' FontFamily='NoSuchFont' FontSize='4' />
                </ReportLayout>"))[0];

            Assert.EndsWith("+DejaVu Sans Mono,Bold", runs.Single(r => r.Text == "Fast bredd").Font);
            Assert.EndsWith("+DejaVu Sans", runs.Single(r => r.Text == "Okänd familj").Font);
        }

        [Fact]
        public void LongTextRunsOnToANewPageBelowTheHeader()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 1; i <= 150; i++)
                text.Append("Rad ").Append(i).Append("\n");
            XmlReportData data = new XmlReportData();
            data.AddText("Body", text.ToString().TrimEnd('\n'));

            var pages = PdfText.Runs(Render(data, "<ReportLayout><Item id='Body' type='Text' /></ReportLayout>"));

            Assert.Equal(2, pages.Count);
            Assert.Contains(pages[0], r => r.Text == "Rad 1");
            PdfText.Run lastLine = pages[1].Single(r => r.Text == "Rad 150");
            Assert.InRange(lastLine.TopMM, 30, 268);
            Assert.Equal(150, pages.Sum(p => p.Count(r => r.Text.StartsWith("Rad "))));
        }
    }
}
