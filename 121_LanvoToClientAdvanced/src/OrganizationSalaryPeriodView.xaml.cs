/*
 * WPF user control whose constructor only loads the layout defined in its XAML markup.
 */
using System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
    public partial class OrganizationSalaryPeriodView : UserControl
    {
        public OrganizationSalaryPeriodView()
        {
            InitializeComponent();
        }
    }
}
