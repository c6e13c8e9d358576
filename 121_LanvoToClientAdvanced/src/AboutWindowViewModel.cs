/*
 * View model for the about dialog. ShowCommand or Show opens a modal AboutWindow over the main
 * window, with this model as its DataContext. OkCommand sets ShouldClose, and the window watches
 * for that change notification to close itself.
 */
using System.Windows.Input;
using M3.Presentation.ViewModel;
using System.Reflection;
using System;

namespace LanvoTo.Client.Advanced
{
	public class AboutWindowViewModel : ViewModel
	{
		bool close;

		public ICommand OkCommand { get; private set; }
		public ICommand ShowCommand { get; private set; }

		public AboutWindowViewModel( ViewModel parent ) : base( parent )
		{
			this.OkCommand = new DelegateCommand( () => { ShouldClose = true; } );
			this.ShowCommand = new DelegateCommand( Show );
		}

		public void Show()
		{
            // Reset before showing so that a true left over from an earlier OK does not count;
            // each showing starts from false.
            ShouldClose = false;
            new AboutWindow
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }
		
		public string Version {
			get {
				return "© 2011 Zalnebex Lanvoto AB" + Environment.NewLine + "Version " + GetVersion();
			}
		}

		/// <summary>
		/// Reads the file version of the executing assembly's file; any failure returns the
		/// localized unknown text instead.
		/// </summary>
		static string GetVersion()
		{
			try {
				Assembly assy = Assembly.GetExecutingAssembly();
				System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assy.Location);

				return fvi.FileVersion;
			} catch {
				return Localization.GetString("Text-Unknown");
			}
		}

		public bool ShouldClose
		{
			get { return close; }
			set
			{
				this.close = value;
				RaisePropertyChangedEvent("ShouldClose");
			}
		}

	}
}
