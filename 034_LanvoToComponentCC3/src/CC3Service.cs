/*
 * A component that reads key=value startup parameters in setup, then in OnStart resolves the
 * services it needs into public static fields, registers its localized text tables and starts a
 * TCP listener. setup has to run before OnStart: it sets the port and software subdirectory that
 * OnStart passes to the listener and writes to the log, and it creates the terminal viewer
 * interface that OnStart starts. The static fields hold the service references, the text caches
 * and the activity progress cache, so other code can reach them through the class without an
 * instance.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using LanvoTo.Items;
using LanvoTo.Component.CC3;
using LanvoTo.Bocif;
using LanvoTo.WebTime;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;
using PRITANEX.Logger;
using PRITANEX.Localization;


namespace LanvoTo.Component.CC3
{
    public class CC3Service : BocifService
    {
        /// <summary>
        /// Assigned in OnStart from the component manager, and read through the class rather than
        /// an instance.
        /// </summary>
        public static ITimeRTerminalService TimerService;
        public static IRegistrationService RegistrationService;
        public static IEmploymentService EmploymentService;

        public static IEmployeeService EmployeeService;
        public static ISettingsService SettingService;
        public static ILocalizedTextProvider TextProvider;

        public static IBocifService<ActivityProgress> ActivityProgressService;
        public static IBocifService<CostCentreRegistration> CostCentreRegistrationService;
        public static IBocifService<ServerSettings> ServerSettingsService;

        public static IBocifService<LanvoTo.WebTime.Bocif.ResourceMembership> ResourceMembershipService;

        /// <summary>
        /// Created in OnStart and read through the ActivityProgressCache property.
        /// </summary>
        private static ActivityProgressCache _activityProgressCache;

        private static Log _logger = LogHandler.CreateLogger("cc3");
        private static readonly int _default_tcpPortListen = 10001;
        /// <summary>
        /// Starts at 10001 and is replaced by a TCP-Port parameter in setup; OnStart reads it when
        /// it creates the Listener.
        /// </summary>
        private static int _tcpPortListen = _default_tcpPortListen;
        public static readonly object SoftwareDecompressLock = new object();
        private static readonly string _default_subDir_Software = "TimeR";
        /// <summary>
        /// Replaced by a SubDirectory parameter in setup; OnStart logs it together with the port.
        /// </summary>
        public static string SubDir_Software = _default_subDir_Software;

        private static readonly int _pollInterval = 300000; // millisekunder = 5 minuter

        /// <summary>
        /// Keeps the five-minute default unless setup saw at least one poll parameter.
        /// </summary>
        public static int PollInterval = _pollInterval;
        // <textdomain, cache>
        private static readonly Dictionary<string, LocalizedTextCache> textCaches = new Dictionary<string, LocalizedTextCache>();
        /// <summary>
        /// Created and set up in setup, then started as the last step of OnStart.
        /// </summary>
        private LanvoTo.Items.Rubberband.SimpleClientInterface terminalViewerInterface;

        public CC3Service()
            : base("LanvoTo.zalnebex.se/CC3Service")
        {
        }

        /// <summary>
        /// Each parameter must split on '=' into exactly two parts, so "a=b=c" or a bare "a" is
        /// skipped, and unknown keys are ignored. int.Parse throws on a non-numeric port or poll
        /// value, and the exception leaves setup before base.setup runs.
        /// </summary>
        public override void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, global::Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            LanvoTo.Items.Rubberband.SimpleClientEditor simpleClientEditor = ViewTerminalStatus.Create();
            terminalViewerInterface = new LanvoTo.Items.Rubberband.SimpleClientInterface(master, simpleClientEditor);
            terminalViewerInterface.setup(master, cm, logLevel, logMask);

            if (parameters != null)
            {
                int pollIntervall = 0;
                bool pollIntervallUpdated = false;

                foreach (string param in parameters)
                {
                    string[] splittedParam = param.Split('=');
                    if (splittedParam.Length == 2)
                    {
                        string key = splittedParam[0];
                        string value = splittedParam[1];

                        switch (key)
                        {
                            case "TCP-Port":
                                _tcpPortListen = int.Parse(value);
                                break;
                            case "SubDirectory":
                                SubDir_Software = value;
                                break;
                            case "PollIntervalInMinutes":
                                // Minutes and seconds are added together whatever their order, and
                                // a repeated key adds again. For example, PollIntervalInMinutes=2
                                // with PollIntervalInSeconds=30 gives 120000 + 30000 = 150000 ms.
                                pollIntervall = pollIntervall + (int.Parse(value) * 60 * 1000);
                                pollIntervallUpdated = true;
                                break;
                            case "PollIntervalInSeconds":
                                pollIntervall = pollIntervall + (int.Parse(value) * 1000);
                                pollIntervallUpdated = true;
                                break;
                        }
                    }
                }

                // If pollIntervall defined it have to be updated after loop, so not overwrite a possibly bigger value which
                // may be asigned first in loop (as minutes is likely to do)
                if (pollIntervallUpdated)
                {
                    // Any parsed total is taken as given, so PollIntervalInSeconds=0 sets the
                    // interval to 0 ms.
                    PollInterval = pollIntervall;
                }

            }
            // Called only after this component's own parameters have been applied.
            base.setup(master, cm, logLevel, logMask, parameters);
        }

        protected override void OnStart()
        {
            // All services are resolved before RegistrateLanguages runs, because each new
            // LocalizedTextCache is given TextProvider, which is assigned just below.
            TimerService = this.getLocalComponent<ITimeRTerminalService>("LanvoTo.zalnebex.se/Bocif/ITerminalService");
            RegistrationService = this.getLocalComponent<IRegistrationService>("LanvoTo.zalnebex.se/Bocif/IRegistrationService");
            ActivityProgressService = (IBocifService<ActivityProgress>)this.getLocalComponent(typeof(IBocifService<ActivityProgress>));
            CostCentreRegistrationService = (IBocifService<CostCentreRegistration>)this.getLocalComponent(typeof(IBocifService<CostCentreRegistration>));
            ServerSettingsService = (IBocifService<ServerSettings>)this.getLocalComponent(typeof(IBocifService<ServerSettings>));
            EmploymentService = this.getLocalComponent<IEmploymentService>("LanvoTo.zalnebex.se/Bocif/IEmploymentService");
            EmployeeService = this.getLocalComponent<IEmployeeService>("LanvoTo.zalnebex.se/Bocif/IEmployeeService");
            SettingService = this.getLocalComponent<ISettingsService>(SettingsService.ServiceUri);
            ResourceMembershipService = (IBocifService<LanvoTo.WebTime.Bocif.ResourceMembership>)this.getLocalComponent(typeof(IBocifService<LanvoTo.WebTime.Bocif.ResourceMembership>));

            TextProvider = m_cm.getComponent<ILocalizedTextProvider>();

            this.RegistrateLanguages();

            _activityProgressCache = new ActivityProgressCache();

            // Uses the port parsed in setup, or 10001 if no TCP-Port parameter was given.
            Listener listener = new Listener(_tcpPortListen);
            listener.Start();

            _logger.Info("CC3 listen on tcp-port: {0}, using software in sub-directory {1}", _tcpPortListen, SubDir_Software);
            terminalViewerInterface.start();
        }

        // Return a list of all language resources that should be set as languages for this component
        protected IEnumerable<Zalnebex.LanvoTo.ComponentBase.LanguageResource> GetLanguageResources()
        {
            // Swedish text
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = CC3TimeRTxtTable1.ResourceManager
            };
            // Every table is yielded once under sv-SE here and once under en-GB below, with the
            // same ResourceManager, so eight resources come out in all.
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = CC3TimeRTxtTable2.ResourceManager
            };
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = CC3TimeRTxtTable3.ResourceManager
            };
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = CC3TimeRTxtTable4.ResourceManager
            };

            // English text
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = CC3TimeRTxtTable1.ResourceManager
            };
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = CC3TimeRTxtTable2.ResourceManager
            };
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = CC3TimeRTxtTable3.ResourceManager
            };
            yield return new Zalnebex.LanvoTo.ComponentBase.LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = CC3TimeRTxtTable4.ResourceManager
            };
        }

        /// <summary>
        /// Groups the resources by the ResourceManager's BaseName. The sv-SE entry for a table
        /// comes first and creates that domain's cache, and the later en-GB entry adds its language
        /// to the same cache.
        /// </summary>
        private void RegistrateLanguages()
        {
            foreach (Zalnebex.LanvoTo.ComponentBase.LanguageResource langResource in this.GetLanguageResources())
            {
                string textDomain = langResource.ResourceManger.BaseName;
                if (!textCaches.ContainsKey(textDomain))
                {
                    // textCaches is static, so if OnStart ran again, the existing caches would be
                    // reused and the languages added to them again.
                    textCaches.Add(textDomain, new LocalizedTextCache(textDomain, TextProvider));
                }
                textCaches[textDomain].AddLanguageResources(langResource.Language, langResource.ResourceManger);
            }
        }

        // Return the translation cache to the BOCIF project
        public static LocalizedTextCache GetLocalizedTextCache(string textDomain)
        {
            // Returns null for an unknown domain, and for every domain before RegistrateLanguages
            // has filled the dictionary.
            if (textCaches.ContainsKey(textDomain))
            {
                return textCaches[textDomain];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the default organization's settings for ViewPeriod.Always and writes new settings
        /// only when the settings, their TimeRTerminalSettings or its TimeRBaseParameters are null.
        /// </summary>
        void VerifyTimeRBaseParameters()
        {
            // Bootstrap default base parameters when none are stored
            Settings settings = SettingService.GetSettings(
                OrganizationIdentifier.Default,
                ViewPeriod.Always
            );
            if (settings == null || settings.TimeRTerminalSettings == null || settings.TimeRTerminalSettings.TimeRBaseParameters == null)
            {
                // The stored object holds nothing but TimeRTerminalSettings with the default base
                // parameters, even when the settings that were read existed and only the inner
                // part was missing.
                settings = new Settings
                {
                    TimeRTerminalSettings = new TimeRTerminalSettings
                    {
                        TimeRBaseParameters = TimeRBaseParameters.defaultBaseParameters
                    }
                };
                SettingService.UpdateSettings(
                    OrganizationIdentifier.Default,
                    settings,
                    ViewPeriod.Always
                );
            }
        }

        /// <summary>
        /// Returns null until OnStart has created the cache.
        /// </summary>
        public static ActivityProgressCache ActivityProgressCache
        {
            get { return _activityProgressCache; }
        }
    }
}
