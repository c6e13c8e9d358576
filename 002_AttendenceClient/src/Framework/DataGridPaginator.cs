/*
 * Turns a DataGrid into fixed-size printable pages. The constructor snapshots the visible,
 * non-omitted columns in display order, plus one row container per item. The PageSize setter
 * derives rows per page from the page height. GetPage then lays out a PageElement that covers that
 * page's slice of rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace AttendenceClient.Framework
{
    public class DataGridPaginator : DocumentPaginator
    {
        private ObservableCollection<DataGridColumn> _originalGridColumns;
        private ObservableCollection<DataGridColumn> _gridColumns;
        private List<DataGridRow> _gridRows;
        private Size _pageSize;
        private int _rows;
        private int _rowsPerPage;
        private List<string> _omitColumns;

        public DataGridPaginator(DataGrid dataGrid, Size pageSize, List<string> omitColumns)
        {
            _rows = dataGrid.Items.Count;
            PageSize = pageSize;
            _omitColumns = omitColumns;
            _gridRows = new List<DataGridRow>();
            _gridColumns = new ObservableCollection<DataGridColumn>();
            _originalGridColumns = dataGrid.Columns;

            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                // First throws if no column carries this display index, so the loop relies on
                // every index from 0 to Count-1 being present.
                var col = dataGrid.Columns.Where(c =>
                    c.DisplayIndex == i).First();
                if (col.Visibility == System.Windows.Visibility.Visible)
                {
                    // Omission matches the header's string form exactly.
                    if (_omitColumns.Find(str => str == col.Header.ToString()) == null)
                    {
                        _gridColumns.Add(col);
                    }
                }
            }

            for (int i = 0; i < dataGrid.Items.Count; i++)
                _gridRows.Add(DataGridPrintHelper.GetRow(dataGrid, i));

        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            // Example: 45 rows at 20 per page gives 2.25, rounded up to 3 pages.
            get { return (int)Math.Ceiling((double)_rows / _rowsPerPage); }
        }

        public override Size PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                // Going through this setter, including from the constructor, keeps _rowsPerPage in
                // step with the page height.
                _rowsPerPage = PageElement.RowsPerPage(_pageSize.Height);
            }
        }


        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }


        public override DocumentPage GetPage(int pageNumber)
        {

            int currentRow = _rowsPerPage * pageNumber;

            PageElement pageElement = new PageElement(
                currentRow,
                Math.Min(_rowsPerPage, _rows - currentRow),
                _gridColumns, _originalGridColumns, _gridRows)
            {
                Width = PageSize.Width,
                Height = PageSize.Height
            };

            // Measure and Arrange give the element its layout at page size before it is wrapped as
            // a page.
            pageElement.Measure(PageSize);
            pageElement.Arrange(new Rect(new Point(0, 0), PageSize));
            return new DocumentPage(pageElement);
        }

    }
}
