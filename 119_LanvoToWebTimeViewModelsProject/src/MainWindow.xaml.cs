using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanvoTo.WebTime.ViewModels.Project {
	/// <summary>
	/// Represents the main window for the application.
	/// </summary>
	public partial class MainWindow : Window {
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="MainWindow"/> class.
		/// </summary>
		public MainWindow() {
			// Loads the XAML and assigns the named element fields; they stay null until this runs.
			InitializeComponent();
		}

		#endregion
	}
}
