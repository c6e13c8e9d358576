/*
 * Loads organization server and terminal settings once in the background and exposes
 * project-related flags, creation depth and five pairs of work-system lengths and names. Until a
 * load brings back both settings objects, the backing fields stay null and every property returns
 * false, null or 0. When the load completes, OnServerSettings stores the settings and raises
 * change notifications for all exposed properties, so bindings re-read them.
 */
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.WebTime.ViewModels
{
    public class ProjectSettingsViewModel : ViewModel
    {
        /// <summary>
        /// Static instance handed out by GetCurrent; the public constructor can still create
        /// separate instances.
        /// </summary>
        private static ProjectSettingsViewModel settingsModel;

        private ServerSettings settings;
        private TimeRTerminalSettings terminalSettings;

        /// <summary>
        /// The first caller's parent is used; later calls get the same instance and ignore their
        /// argument.
        /// </summary>
        public static ProjectSettingsViewModel GetCurrent(ViewModel parent)
        {
            if (settingsModel == null)
            {
                settingsModel = new ProjectSettingsViewModel(parent);
            }

            return settingsModel;
        }


        public ProjectSettingsViewModel(ViewModel parent)
            : base(parent, true)
        {
            // The include string asks for the server and terminal settings along with the
            // organization, in one request for the default organization. OnServerSettings receives
            // the result.
            DoAsyncWork(() => BocifModel.Current.GetOrganizationService().GetOrganizationWithInclude(OrganizationIdentifier.Default, ViewPeriod.Always, "setting/serversetting|setting/terminalsetting"), OnServerSettings);
        }

        private void OnServerSettings(Organization organization)
        {
            // Settings are stored only when both parts are present. Otherwise both fields stay
            // null and the properties keep their defaults.
            if (organization != null && organization.Settings != null && organization.Settings.ServerSettings != null && organization.Settings.TimeRTerminalSettings != null)
            {
                settings = organization.Settings.ServerSettings;
                terminalSettings = organization.Settings.TimeRTerminalSettings;
                // notify
                RaisePropertyChangedEvent("UseAutomaticProjectCreation", "AutomaticProjectCreationDepth",
                    "WorkSysLen1", "WorkSysLen2", "WorkSysLen3", "WorkSysLen4", "WorkSysLen5",
                    "WorkSysName1", "WorkSysName2", "WorkSysName3", "WorkSysName4", "WorkSysName5",
                    "TerminalSettings", "UseProjectUnitRegistration", "UseProjectSecondUnitRegistration");
            }
        }

        public bool UseAutomaticProjectCreation
        {
            get
            {
                // Requires the Specified flag as well, so a true value that was not marked as
                // specified still reads as false.
                return settings != null && settings.UseAutomaticProjectCreationSpecified && settings.UseAutomaticProjectCreation;
            }
        }

        public int? AutomaticProjectCreationDepth
        {
            get
            {
                // Returns a depth only when automatic creation is on and the depth was marked as
                // specified; otherwise null.
                if (!UseAutomaticProjectCreation || settings == null || !settings.AutomaticProjectCreationDepthSpecified)
                {
                    return null;
                }

                return settings.AutomaticProjectCreationDepth;
            }
        }

        public int WorkSysLen1
        {
            get
            {
                // Returns 0 before the terminal settings are loaded or when they carry no
                // work-system parameters. WorkSysLen2 to WorkSysLen5 follow the same pattern for
                // their own slot.
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return 0;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys1Len;
            }
        }

        public int WorkSysLen2
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return 0;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys2Len;
            }
        }

        public int WorkSysLen3
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return 0;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys3Len;
            }
        }

        public int WorkSysLen4
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return 0;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys4Len;
            }
        }

        public int WorkSysLen5
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return 0;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys5Len;
            }
        }

        public string WorkSysName1
        {
            get
            {
                // Returns null under the same conditions that make the lengths 0. WorkSysName2 to
                // WorkSysName5 repeat this for their own slot.
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return null;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys1Name;
            }
        }

        public string WorkSysName2
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return null;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys2Name;
            }
        }

        public string WorkSysName3
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return null;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys3Name;
            }
        }

        public string WorkSysName4
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return null;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys4Name;
            }
        }

        public string WorkSysName5
        {
            get
            {
                if (terminalSettings == null || terminalSettings.TimeRBaseParameters.WorkSysParameters == null)
                {
                    return null;
                }
                
                return terminalSettings.TimeRBaseParameters.WorkSysParameters.WorkSys5Name;
            }
        }

        public TimeRTerminalSettings TerminalSettings
        {
            get
            {
                // Null until a successful load.
                return terminalSettings;
            }
        }

        public bool UseProjectUnitRegistration
        {
            // No Specified check here, unlike UseAutomaticProjectCreation; the stored flag is read
            // directly once settings are loaded.
            get { return settings != null && settings.UseProjectUnitRegistration; }
        }

        public bool UseProjectSecondUnitRegistration
        {
            get { return settings != null && settings.UseProjectSecondUnitRegistration; }
        }

    }
}
