using System.Windows;
using System.IO;
using System.Xml;
using TsMasterConfig;
using LanguageClient.Classes;
using System.Linq;

namespace LanguageClient
{
	/// <summary>
	/// Interaktionslogik für "App.xaml"
	/// </summary>
	public partial class App : Application
	{
		protected override void OnStartup (StartupEventArgs e)
		{
			if (File.Exists (ConfigurationState.DefaultFilename)) {
				using (XmlTextReader reader = new XmlTextReader (ConfigurationState.DefaultFilename)) {
					LanguageClient.Classes.Global.Instance.MasterConfiguration = ConfigurationState.Load (reader);
				}

				// An empty connection string counts as missing, the same as null.
				if ((LanguageClient.Classes.Global.Instance.MasterConfiguration.DatabaseConnectionString == null) ||
					(LanguageClient.Classes.Global.Instance.MasterConfiguration.DatabaseConnectionString.Count() <= 0)) {
					MessageBox.Show ("No database connection, start setup using webtimeconfig.exe ");
					Application.Current.Shutdown ();
				}

			} else {
				MessageBox.Show ("No config file, start setup using webtimeconfig.exe ");
				Application.Current.Shutdown ();
			}

			// Only the first argument is checked, case-sensitively. The result dialog is modal and reads
			// the configuration loaded above, so startup waits here until it closes.
			if ((e.Args.Count() > 0) && (e.Args.First () == "/auto")) {
				SyncResultWindow syncresultdlg = new SyncResultWindow (closeWhenDone: true);
				syncresultdlg.ShowDialog ();
			}
		}
	}
}
