/*
 * Zero-based column and row accessors for worksheet cells that convert to Excel's one-based Cells
 * indexing, plus conversion of raw cell values to dates and strings.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace ExcelClient
{
    public static class WorksheetExtensions
    {
        public static void SetValue(this Worksheet sheet, int column, int row, object value)
        {
            ((Range)sheet.Cells[row + 1, column + 1]).Value2 = value;
        }

        public static void SetValue(this Worksheet sheet, int column, int row, object value, string format)
        {
            var cell = (Range)sheet.Cells[row + 1, column + 1];
            cell.Value2 = value;
            cell.NumberFormat = format;
        }

        public static object GetValue(this Worksheet sheet, int column, int row)
        {
            return ((Range)sheet.Cells[row + 1, column + 1]).Value2;
        }

        public static DateTime GetDateValue(this Worksheet sheet, int column, int row)
        {
            return GetDate(GetValue(sheet, column, row));
        }

        private static DateTime GetDate(object value)
        {
            // The value must be a boxed double, or the cast throws. Excel counts a 29 Feb 1900, so
            // serials above 59 drop by one; for example, 61 becomes 60, and 31 Dec 1899 plus 60
            // days is 1 Mar 1900.
            var serialDate = (double)value;
            if (serialDate > 59d)
                serialDate -= 1; //Excel/Lotus 2/29/1900 bug   
            return new DateTime(1899, 12, 31).AddDays(serialDate);
        }

     
        public static Range GetCell (this Worksheet sheet, int column, int row)
        {
            return ((Range)sheet.Cells[row + 1, column + 1]);
        }

        public static string ToStringOrNull(this object obj)
        {
            if (obj == null) return null;
            // Whole numbers are written without a decimal part; fractions are kept, so 12.7 gives "12.7".
            if (obj is double)
            {
                var d = (double)obj;
                return d % 1 == 0 ? d.ToString("F0") : d.ToString();
            }
            return obj.ToString();
        }

    }
}
