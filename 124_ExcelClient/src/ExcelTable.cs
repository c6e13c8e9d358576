/*
 * Builds a DataTable from items through a list of column definitions, shows it on a worksheet as a
 * bound list object, and reads its rows back into new items. All columns must be added before any
 * rows, because each row's values come from the columns in order and are matched to DataTable
 * columns by position. WriteToSheet must run before Rows is enumerated, since each yielded row
 * refers to a cell in the list object that WriteToSheet creates. ExcelTableRow pairs an item
 * rebuilt from a row with that row and its first sheet cell, so a comment can be placed there.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelClient
{
    public class ExcelTable<T>
    {
        private Microsoft.Office.Tools.Excel.ListObject list;
        private System.Data.DataTable dataTable;
        private List<IExcelColumn<T>> columns;
        private Func<T> factory;
        private string name;
        private int top;

        public ExcelTable(string name, Func<T> factory)
        {
            this.name = name;
            this.factory = factory;
            this.dataTable = new System.Data.DataTable(name);
            this.columns = new List<IExcelColumn<T>>();
        }

        public ExcelTable(string name) : this(name, null) { }

        /// <summary>
        /// Shows the table as a list bound to its rows, its header in the given zero-based sheet row.
        /// </summary>
        public void WriteToSheet(Microsoft.Office.Interop.Excel.Worksheet sheet, int row)
        {
            // The list starts at column 0 of the given row; GetCell adds one to both, so row 0 is
            // sheet row 1.
            list = Globals.Factory.GetVstoObject(sheet).Controls.AddListObject(sheet.GetCell(0, row), name);
            list.SetDataBinding(dataTable);
            // List ranges are one-based with the header in the first row, so data row r sits in
            // range row r + 2.
            for (var r = 0; r < dataTable.Rows.Count; r++)
                for (var c = 0; c < columns.Count; c++)
                    ((Range)list.Range[r + 2, c + 1]).NumberFormat = columns[c].NumberFormat;
        }

        public void AddColumn(IExcelColumn<T> column)
        {
            columns.Add(column);
            dataTable.Columns.Add(column.DataColumn);
        }

        public ExcelColumn<T, V> AddReadOnlyColumn<V>(string header)
        {
            var c = new ExcelColumn<T, V>(header, null, null);
            AddColumn(c);
            return c;
        }

        public ExcelColumn<T, V> AddReadOnlyColumn<V>(string header, Func<T, V> getter)
        {
            var c = new ExcelColumn<T, V>(header, null, getter, null, null);
            AddColumn(c);
            return c;
        }

        public void AddReadOnlyColumn<V>(string header, Func<T, V> getter, string numberFormat)
        {
            AddColumn(new ExcelColumn<T, V>(header, null, getter, null, numberFormat));
        }

        public void AddRowRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                dataTable.Rows.Add(columns.Select(c => c.GetValue(item)).ToArray());
            }
        }

        public int ColumnCount { get { return columns.Count; } }

        public IEnumerable<ExcelTableRow<T>> Rows
        {
            get
            {
                var rowIndex = 0;
                foreach (DataRow row in dataTable.Rows.OfType<DataRow>())
                {
                    var values = row.ItemArray;
                    // Rows whose values are all null, DBNull or empty strings are skipped and do
                    // not advance rowIndex; for every other row, factory must be set.
                    if (!values.All(r => r == null || r == DBNull.Value || (r is string && string.IsNullOrEmpty((string)r))))
                    {
                        var t = factory();
                        for (var c = 0; c < columns.Count; c++)
                        {
                            columns[c].SetValue(t, row[c]);
                        }
                        yield return new ExcelTableRow<T>(t, row, (Range)list.Range[rowIndex + 2, 1]);
                        rowIndex++;
                    }
                }
            }
        }
    }

    public class ExcelTableRow<T>
    {
        private T item;
        private DataRow row;
        private Range range;

        public ExcelTableRow(T item, DataRow row, Range range)
        {
            this.item = item;
            this.row = row;
            this.range = range;
        }

        public T Item { get { return item; } }

        public DataRow Row { get { return row; } }

        public void SetComment(string text)
        {
            // The existing comment is removed first because a cell holds only one comment.
            if (range.Comment != null) range.Comment.Delete();
            range.AddComment(text);
        }
    }
}
