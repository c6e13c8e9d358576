/*
 * Lets print code reach DataGrid rows and cells even when virtualization has not built them yet.
 * GetRow asks the container generator for a row and, when it gets none, forces layout and scrolls
 * the item into view before asking once more. GetCell then searches that row's visual tree
 * depth-first for its cells presenter and returns the cell at a column index. Either method may
 * return null, and GetCell accepts a null row, so a caller of GetCell(GetRow(grid, i), c) needs
 * only one null check.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace AttendenceClient.Framework
{
    /// <summary>
    /// Reaches the generated rows and cells of a DataGrid for printing, bringing a row into view
    /// (virtualized) when its container does not exist yet.
    /// </summary>
    public static class DataGridPrintHelper
    {
        public static DataGridRow GetRow(DataGrid dataGrid, int index)
        {
            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid.UpdateLayout();
                // Items[index] is read only on this path, so an index outside the item list throws
                // here rather than just giving null.
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public static DataGridCell GetCell(DataGridRow row, int column)
        {
            if (row == null)
                return null;
            var presenter = FindChild<DataGridCellsPresenter>(row);
            if (presenter == null)
            {
                // A row whose template has not been applied yet has no visual children, so the
                // search is run again after ApplyTemplate.
                row.ApplyTemplate();
                presenter = FindChild<DataGridCellsPresenter>(row);
            }
            return presenter == null ? null : (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }

        private static T FindChild<T>(System.Windows.DependencyObject parent) where T : System.Windows.DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Each child is tested before its own subtree is searched, so the first match in
                // child order at the shallowest branch reached wins.
                var found = child as T ?? FindChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
