/*
 * Singleton that exposes the main window's width and height as stored preferences under fixed
 * keys, defaulting to 800 by 600 when nothing is stored; the setters write straight through to
 * Preferences.
 */
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class MainWindowPreferences
    {
        public static readonly MainWindowPreferences Instance = new MainWindowPreferences();


        public double MainWindowWidth
        {
            get { return Preferences.GetValueOrDefault("MainWindow_Width", 800.0d); }
            set { Preferences.SetValue("MainWindow_Width", value); }
        }

        public double MainWindowHeight
        {
            get { return Preferences.GetValueOrDefault("MainWindow_Height", 600.0d); }
            set { Preferences.SetValue("MainWindow_Height", value); }
        }
    }
}
