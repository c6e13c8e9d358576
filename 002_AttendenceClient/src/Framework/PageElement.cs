/*
 * Draws one printed page of grid rows directly in OnRender rather than through child controls. A
 * title with the current time, a "Nr" header and the column headers come first, followed by a blue
 * rule. After that comes one line per row, holding its number and each cell's text clipped to the
 * column width. Cell text is pulled from the template content of the live grid cells. Visible
 * column positions are mapped back to real column indices so that columns not visible are skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;

namespace AttendenceClient.Framework
{
    public class PageElement : UserControl
    {
        static SolidColorBrush _textFontColor = new SolidColorBrush(Colors.Black);
        static SolidColorBrush _alternateTextFontColor = Brushes.Gray;

        /// <summary>
        /// RowsPerPage and OnRender both depend on these sizes, so changing one changes how many
        /// rows fit on a page.
        /// </summary>
        private const int PageMargin = 50;
        private const int HeaderHeight = 25;
        private const int ColumnHeaderHeight = 25;
        private const int LineHeight = 20;
        private const int TextFontSize = 12;
        private const int ColumnSeparatorSize = 4;
        private const string TextFontName = "Arial";

        private int _columns;
        private int _currentRow;
        private ObservableCollection<DataGridColumn> _gridColumns;
        private ObservableCollection<DataGridColumn> _originalGridColumns;
        private List<DataGridRow> _gridRows;
        private int _rows;

        public PageElement(int currentRow, int rows, ObservableCollection<DataGridColumn> gridColumns, ObservableCollection<DataGridColumn> originalColumns, List<DataGridRow> gridRows)
        {
            Margin = new Thickness(PageMargin);
            _currentRow = currentRow;
            _rows = rows;
            _gridColumns = gridColumns;
            _columns = gridColumns.Count;
            _gridRows = gridRows;
            _originalGridColumns = originalColumns;
        }


        public static int RowsPerPage(double height)
        {
            // Example: a 1056-unit page gives (1056 - 100 - 25 - 25) / 20 = 45.3, floored to 45
            // rows.
            return (int)Math.Floor((height - PageMargin * 2 - HeaderHeight - ColumnHeaderHeight) / LineHeight);
        }

        private static FormattedText MakeText(string text)
        {
            return new FormattedText(text,
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(TextFontName), TextFontSize, _textFontColor);
        }

        private static FormattedText MakeText(string text, int alternateRow)
        {
            // Even rows draw black and odd rows gray, so row 3 is gray.
            if (alternateRow % 2 == 0)
            {
                return new FormattedText(text,
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(TextFontName), TextFontSize, _textFontColor);
            }
            else
            {
                return new FormattedText(text,
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(TextFontName), TextFontSize, _alternateTextFontColor);
            }
        }



        protected override void OnRender(DrawingContext dc)
        {

            Point pt = new Point(0, 0);
            dc.DrawText(MakeText("Närvaroutskrift @ " + DateTime.Now), pt);
            pt.Y += HeaderHeight;


            dc.DrawText(MakeText("Nr"), pt);
            // The number column is a fixed 5 × 12 = 60 units wide.
            pt.X += "00000".Length * TextFontSize;

            foreach (DataGridColumn col in _gridColumns)
            {
                dc.DrawText(MakeText(col.Header.ToString()), pt);
                pt.X += col.ActualWidth;
            }

            pt.X = 0;
            pt.Y += LineHeight;
            dc.DrawRectangle(Brushes.Blue, null, new Rect(pt, new Size(base.Width, 2)));
            pt.Y += 5;

            for (int row = _currentRow; row < _currentRow + _rows; row++)
            {
                // Row numbers are zero-based indices into the whole grid, not counted per page.
                dc.DrawText(MakeText((row).ToString(), row), pt);
                pt.X += "00000".Length * TextFontSize;
                String toolTipText = "";
                for (int column = 0; column < _columns; column++)
                {
                    DataGridCell cell = DataGridPrintHelper.GetCell(_gridRows[row], GetDataGridColumnIndex(column));
                    if (cell != null)
                    {
                        ContentPresenter cp = cell.Content as ContentPresenter;
                        DataTemplate dt = cp.ContentTemplate;
                        // LoadContent builds a fresh copy of the template only to learn its root
                        // type; the text itself is read from the named element inside the cell's
                        // own presenter.
                        DependencyObject dependencyObject = dt.LoadContent();

                        if (ReferenceEquals(dependencyObject.GetType(), typeof(ContentControl)))
                        {
                            ContentControl cc = (ContentControl)dt.FindName("contentcontrol", cp);
                            toolTipText = cc.ToolTip.ToString();
                        }
                        if (ReferenceEquals(dependencyObject.GetType(), typeof(TextBlock)))
                        {
                            TextBlock tb = (TextBlock)dt.FindName("textblock", cp);
                            toolTipText = tb.Text;
                        }
                        if (ReferenceEquals(dependencyObject.GetType(), typeof(Image)))
                        {
                            Image image = (Image)dt.FindName("image", cp);
                            toolTipText = image.ToolTip.ToString();
                        }
                        RectangleGeometry cellClipGeometry = new RectangleGeometry();
                        // The clip is the column width minus a 4-unit separator and one line high,
                        // so long text is cut off rather than running into the next column.
                        cellClipGeometry.Rect = new Rect(pt.X, pt.Y, _gridColumns[column].ActualWidth - ColumnSeparatorSize, LineHeight);
                        dc.PushClip(cellClipGeometry);
                        dc.DrawText(MakeText(toolTipText, row), pt);
                        dc.Pop();



                        // X advances only when a cell was found.
                        pt.X += _gridColumns[column].ActualWidth;
                    }
                }
                pt.Y += LineHeight;
                pt.X = 0;
            }
        }

        /// <summary>
        /// Walks the columns in display order and increases the target for every hidden column at or before it, so
        /// visible positions map to real column indices.
        /// </summary>
        private int GetDataGridColumnIndex(int displayindex)
        {
            // Example: in display order A visible, B not visible, C visible, asking for position 1
            // passes A, bumps the target to 2 at B, then returns C's index.
            for (int d = 0; d < _originalGridColumns.Count; d++)
            {
                for (int i = 0; i < _originalGridColumns.Count; i++)
                {
                    if (_originalGridColumns[i].DisplayIndex != d)
                    {
                        continue;
                    }
                    if (d <= displayindex && _originalGridColumns[i].Visibility != System.Windows.Visibility.Visible)
                    {
                        displayindex++;
                    }
                    else if (d == displayindex)
                    {
                        return i;
                    }
                }
            }
            return 99;
        }

    }
}
