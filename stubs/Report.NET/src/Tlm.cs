// Stand-in for Report.NET's table and list layout managers: TlmBase, TableLayoutManager, ListLayoutManager, TlmColumnMM, TlmRow, TlmCellDef, the containers and their events.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace Root.Reports
{
    /// <summary>How high the containers of a table are: here always rContainerHeightMM, whatever the rows take.</summary>
    public enum TlmHeightMode
    {
        AlwaysSameHeight
    }

    /// <summary>How cell text is set: here broken into lines within the column, the row as high as its highest cell.</summary>
    public enum TlmTextMode
    {
        DefaultSameHeight
    }

    /// <summary>Alignment (0 left/top .. 1 right/bottom), bottom line and background of a cell.</summary>
    public class TlmCellDef
    {
        public double rAlignH;
        public double rAlignV;
        public PenProp penProp_LineBottom;
        public BrushProp brushProp_Back;
        public TlmTextMode tlmTextMode = TlmTextMode.DefaultSameHeight;

        internal void CopyTo(TlmCellDef cellDef)
        {
            cellDef.rAlignH = rAlignH;
            cellDef.rAlignV = rAlignV;
            cellDef.penProp_LineBottom = penProp_LineBottom;
            cellDef.brushProp_Back = brushProp_Back;
            cellDef.tlmTextMode = tlmTextMode;
        }
    }

    /// <summary>One cell of a row: its own settings (copied from the manager's defaults) and its content.</summary>
    public class TlmCell : TlmCellDef
    {
        internal readonly List<RepObj> content = new List<RepObj>();
    }

    /// <summary>The cells of a row by column index; an index without a column throws ReportException.</summary>
    public class TlmCellArray
    {
        private readonly TlmCell[] cells;

        internal TlmCellArray(TlmCell[] cells)
        {
            this.cells = cells;
        }

        public TlmCell this[int iColumn]
        {
            get
            {
                if (iColumn < 0 || iColumn >= cells.Length)
                    throw new ReportException(string.Format("Column {0} does not exist; the table has {1} columns", iColumn, cells.Length));
                return cells[iColumn];
            }
        }

        internal int Length
        {
            get { return cells.Length; }
        }
    }

    public class TlmRow
    {
        public readonly TlmCellArray aTlmCell;

        internal TlmRow(TlmCell[] cells)
        {
            aTlmCell = new TlmCellArray(cells);
        }
    }

    /// <summary>A column of a layout manager; it adds itself to the manager.</summary>
    public class TlmColumn
    {
        internal readonly string sHeader;
        internal readonly double rWidthMM;

        internal TlmColumn(TlmBase tlm, string sHeader, double rWidthMM)
        {
            this.sHeader = sHeader;
            this.rWidthMM = rWidthMM;
            tlm.columns.Add(this);
        }
    }

    public class TlmColumnMM : TlmColumn
    {
        public TlmColumnMM(TlmBase tlm, double rWidthMM) : base(tlm, null, rWidthMM)
        {
        }

        public TlmColumnMM(TlmBase tlm, string sHeader, double rWidthMM) : base(tlm, sHeader, rWidthMM)
        {
        }
    }

    /// <summary>The block a layout manager fills with rows; placed on a page with its top left corner at the given point.</summary>
    public class Container : RepObj
    {
        internal readonly List<Placed> items = new List<Placed>();
        internal readonly double rWidthMM;
        public double rHeightMM;

        internal Container(double rWidthMM, double rHeightMM)
        {
            this.rWidthMM = rWidthMM;
            this.rHeightMM = rHeightMM;
            rAlignV = rAlignTop;
        }

        internal override double rBoxWidthMM { get { return rWidthMM; } }
        internal override double rBoxHeightMM { get { return rHeightMM; } }

        internal override void Draw(XGraphics gfx, double rLeftMM, double rTopMM)
        {
            foreach (Placed placed in items)
                placed.Draw(gfx, rLeftMM, rTopMM);
        }
    }

    /// <summary>
    /// Lays rows of cells out in columns. A row is set when the next row starts, when rCurY_MM is read or at
    /// Close; a row that doesn't fit in what is left of the container goes into a new one.
    /// </summary>
    public abstract class TlmBase : IDisposable
    {
        internal const double rPadH_MM = 0.5;
        internal const double rPadV_MM = 0.4;

        internal readonly List<TlmColumn> columns = new List<TlmColumn>();

        public TlmCellDef tlmCellDef_Default = new TlmCellDef();
        public double rContainerHeightMM = double.MaxValue;

        public delegate void NewContainerEventHandler(object oSender, NewContainerEventArgs ea);

        public class NewContainerEventArgs : EventArgs
        {
            public readonly TlmBase tlm;
            public readonly Container container;

            internal NewContainerEventArgs(TlmBase tlm, Container container)
            {
                this.tlm = tlm;
                this.container = container;
            }
        }

        /// <summary>Raised for each new container; the handler places it on a page and may lower its height.</summary>
        public event NewContainerEventHandler eNewContainer;

        private TlmRow row_Pending;
        private TlmRow row_Cur;
        protected Container container_Cur;
        private double rY_MM;
        private bool bContainerHasRows;
        private bool bClosed;

        public TlmRow tlmRow_Cur
        {
            get { return row_Cur; }
        }

        /// <summary>Total width of the columns in points.</summary>
        public double rWidth
        {
            get { return RT.rPointFromMM(rColumnsWidthMM); }
        }

        internal double rColumnsWidthMM
        {
            get
            {
                double rWidthMM = 0;
                foreach (TlmColumn column in columns)
                    rWidthMM += column.rWidthMM;
                return rWidthMM;
            }
        }

        /// <summary>Where the next row would start, from the top of the current container (0 without one).</summary>
        public double rCurY_MM
        {
            get
            {
                SetPendingRow();
                return rY_MM;
            }
        }

        public void NewRow()
        {
            if (bClosed)
                throw new ReportException("The layout manager is closed");
            SetPendingRow();
            TlmCell[] cells = new TlmCell[columns.Count];
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = new TlmCell();
                tlmCellDef_Default.CopyTo(cells[i]);
            }
            row_Cur = row_Pending = new TlmRow(cells);
        }

        public void Add(int iColumn, RepObj repObj)
        {
            if (row_Pending == null)
                throw new ReportException("NewRow must be called before Add");
            row_Pending.aTlmCell[iColumn].content.Add(repObj);
        }

        /// <summary>Sets the last row; a table manager that has placed nothing yet still places its header.</summary>
        public void Close()
        {
            if (bClosed)
                return;
            SetPendingRow();
            if (container_Cur == null)
                StartContainer();
            bClosed = true;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>Makes the next container and places it (through eNewContainer or the caller's position).</summary>
        protected abstract Container CreateContainer();

        /// <summary>Called at the top of every container, before its first row.</summary>
        protected virtual void BeginContainer()
        {
        }

        internal void RaiseNewContainer(Container container)
        {
            NewContainerEventHandler handler = eNewContainer;
            if (handler == null)
                throw new ReportException("No handler for eNewContainer places the table's container");
            handler(this, new NewContainerEventArgs(this, container));
        }

        private void StartContainer()
        {
            container_Cur = CreateContainer();
            rY_MM = 0;
            bContainerHasRows = false;
            BeginContainer();
        }

        private void SetPendingRow()
        {
            if (row_Pending == null)
                return;
            TlmRow row = row_Pending;
            row_Pending = null;
            double rRowHeightMM;
            List<RepObj>[] lines = LayCells(row, out rRowHeightMM);
            if (container_Cur == null || (bContainerHasRows && rY_MM + rRowHeightMM > container_Cur.rHeightMM))
                StartContainer();
            PlaceRow(row, lines, rRowHeightMM);
            bContainerHasRows = true;
        }

        /// <summary>Breaks each cell's text into the lines of its column; the row height is that of the highest cell plus padding.</summary>
        internal List<RepObj>[] LayCells(TlmRow row, out double rRowHeightMM)
        {
            List<RepObj>[] lines = new List<RepObj>[columns.Count];
            double rContentMM = 0;
            for (int i = 0; i < columns.Count; i++)
            {
                lines[i] = new List<RepObj>();
                double rInnerWidthMM = Math.Max(0, columns[i].rWidthMM - 2 * rPadH_MM);
                double rCellMM = 0;
                foreach (RepObj repObj in row.aTlmCell[i].content)
                {
                    RepString repString = repObj as RepString;
                    if (repString == null)
                    {
                        lines[i].Add(repObj);
                        rCellMM += repObj.rBoxHeightMM;
                        continue;
                    }
                    int n = 0;
                    while (n <= repString.sText.Length)
                    {
                        string sLine = repString.fontProp.sGetTextLine(repString.sText, RT.rPointFromMM(rInnerWidthMM), ref n, TextSplitMode.SplitCharByChar);
                        lines[i].Add(new RepString(repString.fontProp, sLine));
                        rCellMM += repString.fontProp.rLineFeedMM;
                    }
                }
                rContentMM = Math.Max(rContentMM, rCellMM);
            }
            rRowHeightMM = rContentMM + 2 * rPadV_MM;
            return lines;
        }

        /// <summary>Puts a laid-out row at the current y of the container and moves y below it.</summary>
        internal void PlaceRow(TlmRow row, List<RepObj>[] lines, double rRowHeightMM)
        {
            double rX = 0;
            for (int i = 0; i < columns.Count; i++)
            {
                TlmCell cell = row.aTlmCell[i];
                double rColumnWidthMM = columns[i].rWidthMM;
                if (cell.brushProp_Back != null)
                    container_Cur.items.Add(new Placed(rX, rY_MM, new RepFill(cell.brushProp_Back, rColumnWidthMM, rRowHeightMM), RepObj.rAlignLeft, RepObj.rAlignTop));

                double rCellMM = 0;
                foreach (RepObj line in lines[i])
                    rCellMM += LineHeight(line);
                double rTop = rY_MM + rPadV_MM + cell.rAlignV * (rRowHeightMM - 2 * rPadV_MM - rCellMM);
                double rInnerWidthMM = rColumnWidthMM - 2 * rPadH_MM;
                foreach (RepObj line in lines[i])
                {
                    double rLeft = rX + rPadH_MM + cell.rAlignH * (rInnerWidthMM - line.rBoxWidthMM);
                    container_Cur.items.Add(new Placed(rLeft, rTop, line, RepObj.rAlignLeft, RepObj.rAlignTop));
                    rTop += LineHeight(line);
                }

                if (cell.penProp_LineBottom != null)
                    container_Cur.items.Add(new Placed(rX, rY_MM + rRowHeightMM, new RepLineH(cell.penProp_LineBottom, rColumnWidthMM), RepObj.rAlignLeft, RepObj.rAlignTop));
                rX += rColumnWidthMM;
            }
            rY_MM += rRowHeightMM;
        }

        private static double LineHeight(RepObj line)
        {
            RepString repString = line as RepString;
            return repString != null ? repString.fontProp.rLineFeedMM : line.rBoxHeightMM;
        }
    }

    /// <summary>A table that runs over as many containers (pages) as it needs, its column headers at the top of each.</summary>
    public class TableLayoutManager : TlmBase
    {
        private readonly FontProp fontProp_Header;

        public TlmCellDef tlmCellDef_Header = new TlmCellDef();
        public TlmHeightMode tlmHeightMode = TlmHeightMode.AlwaysSameHeight;

        public TableLayoutManager(FontProp fontProp_Header)
        {
            this.fontProp_Header = fontProp_Header;
        }

        protected override Container CreateContainer()
        {
            Container container = new Container(rColumnsWidthMM, rContainerHeightMM);
            RaiseNewContainer(container);
            return container;
        }

        protected override void BeginContainer()
        {
            TlmCell[] cells = new TlmCell[columns.Count];
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = new TlmCell();
                tlmCellDef_Header.CopyTo(cells[i]);
                if (columns[i].sHeader != null)
                    cells[i].content.Add(new RepString(fontProp_Header, columns[i].sHeader));
            }
            TlmRow header = new TlmRow(cells);
            double rRowHeightMM;
            List<RepObj>[] lines = LayCells(header, out rRowHeightMM);
            PlaceRow(header, lines, rRowHeightMM);
        }
    }

    /// <summary>A list in one container that the caller places; it doesn't break over pages.</summary>
    public class ListLayoutManager : TlmBase
    {
        private Container container_Created;

        public ListLayoutManager(Report report)
        {
        }

        /// <summary>Makes the container and puts its top left corner at (rX_MM, rY_MM) on the page.</summary>
        public void container_CreateMM(Page page, double rX_MM, double rY_MM)
        {
            container_Created = new Container(rColumnsWidthMM, rContainerHeightMM);
            page.AddMM(rX_MM, rY_MM, container_Created);
        }

        protected override Container CreateContainer()
        {
            if (container_Created == null)
                throw new ReportException("container_CreateMM must be called before rows are added");
            Container container = container_Created;
            container_Created = null;
            return container;
        }
    }
}
