// Stand-in for Excel's interop types that 121 and 124 call: an application in memory, worksheets whose cells are held in memory, ranges, comments.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Microsoft.Office.Tools.Excel")]

namespace Microsoft.Office.Interop.Excel
{
    public enum XlMousePointer { xlDefault, xlWait }

    public enum XlSheetType { xlWorksheet }

    public interface Application
    {
        string Version { get; }
        bool Visible { get; set; }
        bool ScreenUpdating { get; set; }
        XlMousePointer Cursor { get; set; }
        object ActiveSheet { get; }
        Workbooks Workbooks { get; }
        Microsoft.Office.Core.COMAddIns COMAddIns { get; }
        void Quit();
    }

    public interface Workbooks
    {
        object Add(object Template);
    }

    /// <summary>Excel in memory: a new workbook is a worksheet, which becomes the active sheet.</summary>
    public class ApplicationClass : Application, Workbooks
    {
        private readonly Microsoft.Office.Core.COMAddIns addIns = new Microsoft.Office.Core.AddIns();

        public ApplicationClass()
        {
            ScreenUpdating = true;
            ActiveSheet = new Worksheet();
        }

        /// <summary>
        /// Version is always 16.0 here, whatever is installed, whereas Excel reports its own
        /// version.
        /// </summary>
        public string Version { get { return "16.0"; } }
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public XlMousePointer Cursor { get; set; }
        public object ActiveSheet { get; private set; }
        public Workbooks Workbooks { get { return this; } }
        public Microsoft.Office.Core.COMAddIns COMAddIns { get { return addIns; } }

        public object Add(object Template)
        {
            return ActiveSheet = new Worksheet();
        }

        /// <summary>
        /// Quit does nothing in this stub, whereas Excel's Quit closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, Cell> cells = new Dictionary<Tuple<int, int>, Cell>();

        /// <summary>Raised with the 1-based row and column of a cell whose value was set.</summary>
        internal event Action<int, int> CellChanged;

        public Range Cells { get { return new Range(this, 1, 1, 1048576, 16384); } }

        internal Cell Cell(int row, int column)
        {
            Cell cell;
            var key = Tuple.Create(row, column);
            if (!cells.TryGetValue(key, out cell)) cells[key] = cell = new Cell();
            return cell;
        }

        internal void SetValue(int row, int column, object value, bool notify)
        {
            Cell(row, column).Value2 = value;
            if (notify && CellChanged != null) CellChanged(row, column);
        }
    }

    internal class Cell
    {
        public object Value2;
        public object NumberFormat = "General";
        public Comment Comment;
    }

    public class Comment
    {
        private readonly Cell cell;

        internal Comment(Cell cell)
        {
            this.cell = cell;
        }

        public void Delete() { if (cell.Comment == this) cell.Comment = null; }
    }

    public class Range
    {
        private readonly Worksheet sheet;

        internal Range(Worksheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            Rows = rows;
            Columns = columns;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        internal int Rows { get; private set; }
        internal int Columns { get; private set; }
        internal Worksheet Worksheet { get { return sheet; } }

        /// <summary>A cell of this range, 1-based from its top left corner.</summary>
        public object this[object row, object column]
        {
            get { return new Range(sheet, Row + Convert.ToInt32(row) - 1, Column + Convert.ToInt32(column) - 1, 1, 1); }
        }

        /// <summary>
        /// Only the top-left cell of the range is read or written here; Excel writes a value set on
        /// a multi-cell range to every cell and reads such a range as an array.
        /// </summary>
        public object Value2
        {
            get { return sheet.Cell(Row, Column).Value2; }
            set { sheet.SetValue(Row, Column, value is DateTime ? ((DateTime)value).ToOADate() : value, true); }
        }

        /// <summary>
        /// The top-left cell's format is returned even when the cells differ, where Excel gives
        /// null.
        /// </summary>
        public object NumberFormat
        {
            get { return sheet.Cell(Row, Column).NumberFormat; }
            set
            {
                for (var r = Row; r < Row + Rows; r++)
                    for (var c = Column; c < Column + Columns; c++)
                        sheet.Cell(r, c).NumberFormat = value;
            }
        }

        public Range EntireColumn { get { return new Range(sheet, 1, Column, 1048576, 1); } }

        /// <summary>Column widths are not kept here.</summary>
        public object AutoFit() { return true; }

        public Comment Comment { get { return sheet.Cell(Row, Column).Comment; } }

        public Comment AddComment(object text)
        {
            var cell = sheet.Cell(Row, Column);
            if (cell.Comment != null) throw new InvalidOperationException("The cell already has a comment.");
            return cell.Comment = new Comment(cell);
        }
    }
}
