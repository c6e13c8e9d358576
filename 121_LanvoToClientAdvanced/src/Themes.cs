using System;
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Loads the theme the preferences name (Themes/&lt;name&gt;.xaml in this assembly) into the
    /// application's resources; an unknown name falls back to the Default theme.
    /// </summary>
    public static class Themes
    {
        public const string DefaultTheme = "Default";

        public static Uri GetThemeUri(string name)
        {
            return new Uri("/LanvoTo.Client.Advanced;component/Themes/" + name + ".xaml", UriKind.Relative);
        }

        public static void Initialize()
        {
            var name = ApplicationPreferences.Instance.ThemeName;
            ResourceDictionary theme;
            try
            {
                theme = (ResourceDictionary)Application.LoadComponent(GetThemeUri(string.IsNullOrEmpty(name) ? DefaultTheme : name));
            }
            catch (System.IO.IOException)
            {
                theme = (ResourceDictionary)Application.LoadComponent(GetThemeUri(DefaultTheme));
            }
            Application.Current.Resources.MergedDictionaries.Add(theme);
        }
    }
}
