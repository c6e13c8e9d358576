/*
 * A WPF view deriving from CategoryView whose constructor only loads the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using M3.Presentation;
using PRITANEX.Localization;
using LanvoTo.WebTime.ViewModels.Project;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Interaction logic for OrganizationHierarchyView.xaml
    /// </summary>
    public partial class OrganizationHierarchyView : CategoryView
    {
        public OrganizationHierarchyView()
        {
            // Builds the XAML element tree; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
