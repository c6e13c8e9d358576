/*
 * Schedule planning view based on CategoryView; when its grid's loaded handler runs, it finds the
 * grid's scroll content presenter and swallows bring-into-view requests, so focusing a cell
 * doesn't scroll the grid.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using LanvoTo.WebTime.ViewModels.Project;

    /// <summary>
    /// Interaction logic for SchedulePlanningView.xaml
    /// </summary>
    public partial class SchedulePlanningView : CategoryView
    {
        #region Constructor/Destructor

        public SchedulePlanningView()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Depth-first search returning the first descendant of type T, testing each child before
        /// descending into it; yields null when nothing matches or depObj is null.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
            {
                return default(T);
            }

            var children = VisualTreeHelper.GetChildrenCount(depObj);
            for (int index = 0; index < children; index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, index);
                if (child is T)
                {
                    return (T)child;
                }

                var childItem = FindVisualChild<T>(child);
                if (childItem != null)
                {
                    return childItem;
                }
            }

            return default(T);
        }

        private void DataGridSchedulePlan_OnLoaded(object sender, RoutedEventArgs e)
        {
            var findVisualChild = FindVisualChild<ScrollContentPresenter>((DataGrid)sender);

            if (findVisualChild != null)
            {
                // Handling the request here stops it bubbling on to the enclosing ScrollViewer,
                // which would otherwise scroll the newly focused element into view.
                findVisualChild.RequestBringIntoView +=
                    (s, a) => { a.Handled = true; };
            }
        }
    }
}
