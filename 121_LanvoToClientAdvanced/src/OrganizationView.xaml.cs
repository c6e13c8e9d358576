/*
 * A WPF user control for the organization screen, whose tab-selection handler only writes text to
 * the console.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;


namespace LanvoTo.Client.Advanced
{
	/// <summary>
	/// Interaction logic for OrganizationView.xaml
	/// </summary>
	public partial class OrganizationView : UserControl
	{
		public OrganizationView()
		{
			InitializeComponent();
		}
		private void OnTabSelectionChanged(object sender,SelectionChangedEventArgs e)
		{
			// Both messages are written on every selection change, whichever tab was picked.
			Console.Write("ScheduleTab Selected.\n");
			Console.Write("OnCallTab Selected.\n");
		}
	}
}
