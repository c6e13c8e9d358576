namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lays children out in top-to-bottom columns of equal width and tries to balance the column
    /// heights. The number of columns is the panel width divided by MinColumnWidth, rounded down
    /// and never less than 1.
    /// </summary>
    public class ColumnPanel : Panel
    {
        #region Constructors and Destructors

        public ColumnPanel()
        {
        }

        #endregion

        #region Public Properties

        public double MinColumnWidth
        {
            get
            {
                return (double)this.GetValue(MinColumnWidthProperty);
            }

            set
            {
                this.SetValue(MinColumnWidthProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        public static readonly DependencyProperty MinColumnWidthProperty = DependencyProperty.Register("MinColumnWidth", typeof(double), typeof(ColumnPanel), new UIPropertyMetadata(100.0)

        // Configuration: All rows are measured with the same width constraint, that of one column
        // Vertical rows are accumulated left to right in stacks called columns until they would exceed the total row height of all items divided by the number of virtual columns and then the next column is started.
        // This layout attempts to fill space from top left corner to bottom right eliminating white space wherever possible.
        ); 

        protected override Size ArrangeOverride(Size finalSize)
        {
            double totalHeight = 0d;
            // The positions are recomputed here from the final width, which can differ from the
            // width that was measured.
            foreach (var positions in this.GetInternalChildrenPositions(finalSize.Width))
            {
                positions.Key.Arrange(positions.Value);
                totalHeight = Math.Max(totalHeight, positions.Value.Bottom);
            }

            return new Size(finalSize.Width, totalHeight);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Example: a width of 350 with a minimum of 100 gives 3 columns, each 116.67 wide. An
            // infinite width divided by infinity gives NaN, so it becomes unconstrained.
            double columnWidth = availableSize.Width / Math.Max(Math.Floor(availableSize.Width / this.MinColumnWidth), 1);
            if (double.IsNaN(columnWidth))
            {
                columnWidth = double.PositiveInfinity;
            }

            foreach (UIElement child in this.InternalChildren)
            {
                child.Measure(new Size(columnWidth, double.PositiveInfinity));
            }

            double totalHeight = 0.0;
            foreach (var positions in this.GetInternalChildrenPositions(availableSize.Width))
            {
                totalHeight = Math.Max(totalHeight, positions.Value.Bottom);
            }

            // An infinite width cannot be returned as a desired size, so 0 is reported instead.
            if (double.IsPositiveInfinity(availableSize.Width))
            {
                availableSize.Width = 0;
            }

            return new Size(availableSize.Width, totalHeight);
        }

        #endregion

        #region Methods

        private IEnumerable<KeyValuePair<UIElement, Rect>> GetInternalChildrenPositions(double width)
        {
            int columns = Math.Max((int)(width / this.MinColumnWidth), 1);
            double columnWidth = width / columns;
            // Uses the heights from the last measure pass, so this is only valid after the
            // children have been measured.
            double totalHeight = this.InternalChildren.OfType<UIElement>().Select(e => e.DesiredSize.Height).Sum();
            double targetHeight = totalHeight / columns;
            double currenty = 0d; // Current location of active column Vertical-Offset. The active column is not complete until its height is equal to or greater than TargetHeight
            int columnIndex = 0; // Current location of active column Horizontal-Offset
            foreach (UIElement child in this.InternalChildren)
            {
                var desiredSize = child.DesiredSize;
                var position = Rect.Empty;
                double newHeight = desiredSize.Height + currenty;
                // The last column never wraps, so it takes whatever is left over.
                if (newHeight > targetHeight && columnIndex < columns - 1)
                {
                    // The child goes to the column where it overshoots the target height less.
                    // Example: with a target of 100 and a current height of 80, a child 50 high
                    // overshoots by 30 but would leave a gap of 20, so it starts a new column.
                    if (newHeight - targetHeight > targetHeight - currenty)
                    {
                        // * New Column *
                        columnIndex += 1;
                        position = new Rect(columnIndex * columnWidth, 0, columnWidth, desiredSize.Height);
                        currenty = desiredSize.Height;
                    }
                    else
                    {
                        // * Last Column *
                        position = new Rect(columnIndex * columnWidth, currenty, columnWidth, desiredSize.Height);
                        currenty = 0;
                        columnIndex += 1;
                    }
                }
                else
                {
                    // * Active Column *
                    position = new Rect(columnIndex * columnWidth, currenty, columnWidth, desiredSize.Height);
                    currenty += desiredSize.Height;
                }

                yield return new KeyValuePair<UIElement, Rect>(child, position);
            }
        }

        #endregion
    }
}
