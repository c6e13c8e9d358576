/*
 * Exposes four application settings as typed properties over the Preferences store. Each property
 * reads and writes one fixed key and returns a default when nothing has been stored. The static
 * Instance is the object that ApplicationViewModel reads.
 */
namespace LanvoTo.Client.Advanced
{
    using LanvoTo.WebTime.ViewModels;

    public class ApplicationPreferences
    {
        #region Constructors and Destructors

        public ApplicationPreferences()
        {
        }

        #endregion

        #region Fields

        public readonly static ApplicationPreferences Instance = new ApplicationPreferences();
        public bool EnableEffects
        {
            // Effects and notifications default to on when the key has never been written, while
            // software rendering defaults to off.
            get { return Preferences.GetValueOrDefault("Application_EnableEffects", true); }
            set { Preferences.SetValue("Application_EnableEffects", value); }
        }

        public bool EnableNotifications
        {
            get { return Preferences.GetValueOrDefault("Application_EnableNotifications", true); }
            set { Preferences.SetValue("Application_EnableNotifications", value); }
        }

        public bool ForceSoftwareRender
        {
            get { return Preferences.GetValueOrDefault("Application_ForceSoftwareRender", false); }
            set { Preferences.SetValue("Application_ForceSoftwareRender", value); }
        }

        public string ThemeName
        {
            // Falls back to the theme name "Default" when no theme has been stored.
            get { return Preferences.GetValueOrDefault("Application_ThemeName", "Default"); }
            set { Preferences.SetValue("Application_ThemeName", value); }
        }

        #endregion
    }
}
