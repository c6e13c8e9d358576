/*
 * Code-behind for a WPF toolbar user control, whose constructor builds the control's visual tree
 * from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRITANEX.Localization;
using System.Windows.Threading;
using LanvoTo.WebTime.ViewModels;
using PRITANEX.Help;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Client.Advanced
{
	public partial class OrganizationToolbarView : UserControl
	{
		#region Constructor

		public OrganizationToolbarView()
        {
            // Must run before any named element from the markup is accessed, because those fields
            // stay null until it loads.
            InitializeComponent();
        }

		#endregion
    }
}
