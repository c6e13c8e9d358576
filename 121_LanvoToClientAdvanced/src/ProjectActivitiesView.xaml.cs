/*
 * Code-behind for a WPF view that builds its XAML-defined UI and copies each tree selection into
 * the view model held in DataContext.
 */
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Interaction logic for ProjectActivitiesView.xaml
    /// </summary>

    public partial class ProjectActivitiesView : CategoryView
    {
        public ProjectActivitiesView()
        {
            InitializeComponent();
        }

        void TreeView_OnSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // With no DataContext the selection is dropped; otherwise both casts must match, or an
            // InvalidCastException is thrown.
            if (this.DataContext != null)
            {
                ((ProjectActivitiesViewModel)this.DataContext).LastSelectedProjectActivityItem = (ProjectActivityViewModel)e.NewValue;
            }
        }
    }
}
