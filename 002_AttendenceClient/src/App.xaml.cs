/*
 * Starts the WPF client through a custom Main that hands control to ApplicationViewModel, which
 * builds this App and runs it. When startup fires, a network-deployed install still flagged as
 * first start gets a desktop shortcut. The thread culture is then set from the stored preference.
 * If a localization XAML file exists for that culture, it is merged into the application resources
 * so text resources resolve for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Deployment.Application;
using LanvoTo.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace AttendenceClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// WPF requires a single-threaded apartment on the thread that creates windows and runs the
        /// dispatcher.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            ApplicationViewModel applicationModel = new ApplicationViewModel();
            applicationModel.Run();
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                // The flag defaults to true when absent; CreatePreferencesIfNotExists sets it to
                // false, after which this check fails.
                if (Preferences.GetValueOrDefault("Attendance_IsFirstStartup", true))
                {
                    ClickOnceHelper.CreateDesktopShortcut("AttendenceClient");
                }
            }

            // Setting language for the whole client
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(Preferences.GetValueOrDefault("Client_Culture", "sv-SE"));
            // The client's texts (Application.Current.Resources["Text-..."]) come from the language file.
            LoadLanguage(System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        private void LoadLanguage(System.Globalization.CultureInfo language)
        {

            // Loads a new language file from the folder Localization
            string localization = System.Environment.CurrentDirectory + @"\Localization\Texts." + language.Name + ".xaml";

            // If no file exists for the culture, nothing is merged and existing resources stay as
            // they are.
            if (System.IO.File.Exists(localization))
            {
                using (System.IO.FileStream reader = new System.IO.FileStream(localization, System.IO.FileMode.Open))
                {
                    System.Windows.ResourceDictionary res = (System.Windows.ResourceDictionary)XamlReader.Load(reader);
                    // Among merged dictionaries, later ones win on key clashes, so this file
                    // overrides earlier entries with the same keys.
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(res);
                }
            }
        }
    }
}
