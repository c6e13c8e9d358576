// Stand-in for the Office tools runtime's Excel types that 124 calls: a worksheet's controls and a list object bound both ways to a DataTable.
using System;
using System.Data;
using Xl = Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        public Worksheet GetVstoObject(Xl.Worksheet worksheet)
        {
            return new Worksheet(worksheet);
        }
    }

    public class Worksheet
    {
        internal Worksheet(Xl.Worksheet worksheet)
        {
            Controls = new ControlCollection(worksheet);
        }

        public ControlCollection Controls { get; private set; }
    }

    public class ControlCollection
    {
        private readonly Xl.Worksheet worksheet;

        internal ControlCollection(Xl.Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public ListObject AddListObject(Xl.Range range, string name)
        {
            // The name is ignored here, whereas the Office tools list object keeps it as its Name.
            return new ListObject(worksheet, range.Row, range.Column, name);
        }
    }

    /// <summary>
    /// A list whose header row and rows show a bound DataTable: a change of a row is written to its cells, and a value
    /// set in a cell of the list is written to its row.
    /// </summary>
    public class ListObject
    {
        private readonly Xl.Worksheet sheet;
        private readonly int row;
        private readonly int column;
        private DataTable table;
        private bool writing;

        internal ListObject(Xl.Worksheet sheet, int row, int column, string name)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            sheet.CellChanged += CellChanged;
        }

        public Xl.Range Range
        {
            // Range is only the top-left cell here; the Office tools Range covers the header row
            // and every data row.
            get { return (Xl.Range)sheet.Cells[row, column]; }
        }

        public void SetDataBinding(object dataSource)
        {
            table = (DataTable)dataSource;
            for (var c = 0; c < table.Columns.Count; c++)
                Write(row, column + c, table.Columns[c].ColumnName);
            for (var r = 0; r < table.Rows.Count; r++)
                for (var c = 0; c < table.Columns.Count; c++)
                    Write(row + 1 + r, column + c, table.Rows[r][c]);
            // Only changed values in existing rows are followed; rows added to or removed from the
            // table later are not written to the sheet, unlike the Office tools binding.
            table.ColumnChanged += (s, e) =>
                Write(row + 1 + table.Rows.IndexOf(e.Row), column + e.Column.Ordinal, e.ProposedValue);
        }

        private void Write(int r, int c, object value)
        {
            writing = true;
            try
            {
                if (value == DBNull.Value) value = null;
                ((Xl.Range)sheet.Cells[r, c]).Value2 = value;
            }
            finally
            {
                writing = false;
            }
        }

        private void CellChanged(int r, int c)
        {
            if (writing || table == null) return;
            int index = r - row - 1, ordinal = c - column;
            if (index < 0 || index >= table.Rows.Count || ordinal < 0 || ordinal >= table.Columns.Count) return;
            var value = ((Xl.Range)sheet.Cells[r, c]).Value2;
            var type = table.Columns[ordinal].DataType;
            if (value == null || "".Equals(value)) value = DBNull.Value;
            else if (type == typeof(DateTime) && value is double) value = DateTime.FromOADate((double)value);
            else value = Convert.ChangeType(value, type);
            writing = true;
            try
            {
                table.Rows[index][ordinal] = value;
            }
            finally
            {
                writing = false;
            }
        }
    }
}
