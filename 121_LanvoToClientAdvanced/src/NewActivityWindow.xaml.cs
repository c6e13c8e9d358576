/*
 * Code-behind for a WPF window whose only logic is its constructor, which loads the window's XAML
 * markup.
 */
using M3;
using PRITANEX.Localization;
using M3.Presentation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.Client.Advanced.Properties;
using System.Windows.Threading;
using PRITANEX.Help;

namespace LanvoTo.Client.Advanced
{
	public partial class NewActivityWindow : System.Windows.Window
	{
		public NewActivityWindow( )
		{
			// Named elements from the markup stay null until this call has run.
			InitializeComponent( );
		}
	}
}
