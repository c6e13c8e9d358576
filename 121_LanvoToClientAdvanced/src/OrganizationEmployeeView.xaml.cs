/*
 * WPF code-behind for a CategoryView subclass whose constructor loads the layout declared in its
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRITANEX.Collections;
using LanvoTo.Transformations;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Interaction logic for OrganizationEmployeeView.xaml
    /// </summary>
    public partial class OrganizationEmployeeView : CategoryView
    {
        public OrganizationEmployeeView()
        {
            // Named XAML elements stay null until this generated call builds the element tree.
            InitializeComponent();
        }
    }
}
