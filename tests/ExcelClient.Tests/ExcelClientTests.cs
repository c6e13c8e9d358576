/*
 * Checks that the add-in's automation service writes a raw table into the active sheet of a fresh
 * Excel application: the caption as text in the top-left cell, column headings on the row below it
 * from column 1, then one row per row heading with its values.
 */
using ExcelClient;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace ExcelClient.Tests
{
    public class ExcelClientTests
    {
        [Fact]
        public void A_raw_table_is_written_under_its_header_with_row_headings_and_data_by_column_and_row()
        {
            Application application = new ApplicationClass();
            var automation = (IWebTimeAutomation)new ThisAddIn(application).RequestComAddInAutomationService();
            // data is indexed [column, row]
            automation.ShowRawTable("Timmar", new[] { "Jan", "Feb" }, new[] { "Anna", "Bo" }, new object[,] { { 1.5, 2.0 }, { 3.25, null } });
            var sheet = (Worksheet)application.ActiveSheet;
            // GetValue and GetCell take the column first and the row second, both counted from 0.
            Assert.Equal("Timmar", sheet.GetValue(0, 0));
            Assert.Equal("@", sheet.GetCell(0, 0).NumberFormat);
            Assert.Equal(new object[] { "Jan", "Feb" }, new[] { sheet.GetValue(1, 1), sheet.GetValue(2, 1) });
            // data[1, 0] = 3.25 lands in column 2 of Anna's row, so data[c, r] goes to cell (c +
            // 1, r + 2); the null in data[1, 1] leaves Bo's cell empty.
            Assert.Equal(new object[] { "Anna", 1.5, 3.25 }, new[] { sheet.GetValue(0, 2), sheet.GetValue(1, 2), sheet.GetValue(2, 2) });
            Assert.Equal(new object[] { "Bo", 2.0, null }, new[] { sheet.GetValue(0, 3), sheet.GetValue(1, 3), sheet.GetValue(2, 3) });
            Assert.Equal("0.00", sheet.GetCell(1, 2).NumberFormat);
        }
    }
}
