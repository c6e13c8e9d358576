/*
 * Holds the registered dimensions and fact data of a pivot grid, with one dimension chosen for
 * rows and one for columns. Facts yields one fact per pair of visible row and column points. The
 * Available lists offer each axis the dimensions not already used by the other axis or its
 * sub-dimension chain. Both axes must be set before Facts or these lists are read, since each of
 * them is dereferenced. Any selection change raises notifications for all of these together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class PivotTable : ViewModel
    {
        private PivotData data;
        private List<Dimension> dimensions;
        private Dimension rowDimension;
        private Dimension columnDimension;
        private bool hideEmptyPoints;

        public ICommand SwapRowsAndColumnsCommand { get; private set; }

        public PivotTable()
        {
            this.dimensions = new List<Dimension>();
            this.data = new PivotData();
            this.SwapRowsAndColumnsCommand = new DelegateCommand(this.OnDoSwap);
        }

        public PivotData Data
        {
            get { return data; }
        }

        public bool HideEmptyPoints
        {
            get { return hideEmptyPoints; }
            set
            {
                hideEmptyPoints = value;
                // Raises the notifications even when the value is unchanged, so visibility is
                // recomputed.
                OnViewSelectionChanged();
            }
        }

        private void OnDoSwap()
        {
            // Swapping keeps each dimension's sub-dimension chain attached, unlike the setters.
            Dimension t = this.rowDimension;
            this.rowDimension = this.columnDimension;
            this.columnDimension = t;
            this.OnViewSelectionChanged();
        }

        internal void OnViewSelectionChanged()
        {
            this.RaisePropertyChangedEvent("Facts", "RowDimension", "ColumnDimension", "AvailableRowDimensions", "AvailableColumnDimensions", "AvailableRowSubDimensions", "AvailableColumnSubDimensions");
        }

        public Dimension RowDimension
        {
            get { return this.rowDimension; }
            set
            {
                if (value != null && value != this.rowDimension)
                {
                    // Null or the same dimension is ignored; otherwise the outgoing dimension's
                    // sub-dimension chain is detached before it is replaced.
                    if (this.rowDimension != null)
                    {
                        this.rowDimension.ClearSubDimensions();
                    }
                    this.rowDimension = value;
                    this.OnViewSelectionChanged();
                }
            }
        }

        public Dimension ColumnDimension
        {
            get { return this.columnDimension; }
            set
            {
                if (value != null && value != this.columnDimension)
                {
                    if (this.columnDimension != null)
                    {
                        this.columnDimension.ClearSubDimensions();
                    }
                    this.columnDimension = value;
                    this.OnViewSelectionChanged();
                }
            }
        }

        public IEnumerable<Dimension> AvailableRowDimensions
        {
            get { return dimensions.Except(this.columnDimension.UsedDimensions); }
        }

        public IEnumerable<Dimension> AvailableRowSubDimensions
        {
            // Leads with NullDimension so that "no sub-dimension" can be chosen, and excludes the
            // row dimension itself plus everything used on the column axis.
            get { return new[] {Dimension.NullDimension}.Concat(dimensions.Except(new[] {this.rowDimension}.Concat(this.columnDimension.UsedDimensions))); }
        }

        public IEnumerable<Dimension> AvailableColumnDimensions
        {
            get { return dimensions.Except(rowDimension.UsedDimensions); }
        }

        public IEnumerable<Dimension> AvailableColumnSubDimensions
        {
            get { return new[] { Dimension.NullDimension }.Concat(dimensions.Except(new[] { this.columnDimension }.Concat(this.rowDimension.UsedDimensions))); }
        }

        public IEnumerable<Dimension> Dimensions
        {
            get { return new[] { Dimension.NullDimension }.Concat(dimensions); }
        }

        public IEnumerable<Fact> Facts
        {
            get
            {
                // Evaluated lazily on each enumeration. For example, 2 visible rows and 3 visible
                // columns yield 6 facts in row order: r1c1, r1c2, r1c3, r2c1 and so on.
                List<DimensionPoint> rows = this.RowDimension.VisiblePoints.ToList();
                List<DimensionPoint> columns = this.ColumnDimension.VisiblePoints.ToList();

                foreach (DimensionPoint row in rows)
                {
                    foreach (DimensionPoint column in columns)
                    {
                        yield return this.data.GetFact(row, column);
                    }
                }
            }
        }

        internal void ExpandStateChanged()
        {
            RaisePropertyChangedEvent("Facts");
        }

        public Dimension CreateDimension(string name, string id)
        {
            Dimension d = new Dimension(this, name, id);
            // Colours cycle through 24 slots by creation order, so the 25th dimension reuses the
            // first dimension's colour.
            d.AccentColor = DimensionColorHelper.GetColor(dimensions.Count % 24);
            dimensions.Add(d);
            return d;
        }
    }
}
