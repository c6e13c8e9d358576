/*
 * Code-behind for a project detail view based on CategoryView, adding no logic beyond loading its
 * markup.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using System.Windows.Controls;
    using LanvoTo.Export.File;
    using LanvoTo.Transformations;
    using LanvoTo.WebTime.ViewModels;

    /// <summary>
    /// Interaction logic for ProjectDetailView.xaml
    /// </summary>
    public partial class ProjectDetailView : CategoryView
    {
        #region Constructor/Destructor

        public ProjectDetailView()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }

        #endregion
    }
}
