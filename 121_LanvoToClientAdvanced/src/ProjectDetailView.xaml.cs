namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;
    using LanvoTo.Export.File;
    using LanvoTo.TimeCards.WebClient.Components;
    using LanvoTo.Transformations;
    using LanvoTo.ViewModels;
    using LanvoTo.ViewModels.Views;

    /// <summary>
    /// Interaction logic for ProjectDetailView.xaml
    /// </summary>
    public partial class ProjectDetailView : CategoryView
    {
        #region Constructor/Destructor

        /// <summary>
        /// InitializeComponent creates mainGrid and the activityNames list declared in the XAML.
        /// </summary>
        public ProjectDetailView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
