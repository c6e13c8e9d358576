/*
 * Code-behind for a view built on CategoryView that adds no behaviour of its own and only loads
 * its XAML markup.
 */
using System.Windows;
using M3;
using PRITANEX.Help;
using M3.Presentation;
using PRITANEX.Shared.DateSet;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.Export;
using LanvoTo.Client.Advanced.Properties;
using System.Windows.Threading;
using System.Windows.Controls;
using PRITANEX.Collections;
using LanvoTo.Export.File;


namespace LanvoTo.Client.Advanced
{
	public partial class ProjectAccountView : CategoryView
	{
		public ProjectAccountView( )
		{
			// The CategoryView constructor has already run by this point, so the markup is applied
			// after it.
			InitializeComponent( );
		}
	}
}
