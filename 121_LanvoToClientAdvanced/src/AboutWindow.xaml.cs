/*
 * Code-behind for the about dialog: whenever a view model is assigned as DataContext, the window
 * subscribes to its ShouldClose change notifications and closes itself once that value turns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using M3.Presentation.ViewModel;

using System.ComponentModel;

namespace LanvoTo.Client.Advanced
{
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			this.InitializeComponent();
			this.DataContextChanged += new DependencyPropertyChangedEventHandler(MessageBoxWindow_DataContextChanged);
		}

		void MessageBoxWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var vm = e.NewValue as INotifyPropertyChanged;

            vm.OnPropertyChanged<bool>("ShouldClose", r => 
			{
				if ( r ) { this.Close(); }
			} );
		}

	}
	
}
