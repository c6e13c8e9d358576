/*
 * Code-behind for a CategoryView subclass whose constructor only loads the layout defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using LanvoTo.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.ViewModels.Project;



namespace LanvoTo.Client.Advanced
{
    public partial class OrganizationEmployeeDetailView : CategoryView
    {
        public OrganizationEmployeeDetailView()
        {
            // Named elements from the XAML are null until this call runs.
            InitializeComponent();
        }
    }
}
