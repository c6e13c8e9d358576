using System.Windows.Controls;


using PRITANEX.Localization;
using System.Windows;

namespace LanvoTo.Client.Advanced
{
	/// <summary>
	/// Interaction logic for HeaderView.xaml
	/// </summary>
	public partial class HeaderView : UserControl
	{
		/// <summary>
		/// Builds the header menu declared in HeaderView.xaml; adds no logic of its own.
		/// </summary>
		public HeaderView()
		{
			// Must run first so the named menu items exist before use.
			this.InitializeComponent();
		}
	}
}
