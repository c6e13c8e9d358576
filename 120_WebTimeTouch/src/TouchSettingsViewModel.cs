/*
 * Loads, holds and saves the touch terminal's settings, and connects the terminal to the server.
 * The constructor calls ReadSettings. For a ClickOnce deployment, activation arguments are read
 * first and may set the server address, terminal name, language and shortcuts. The XML settings
 * file is read in every case and rewritten after a successful read. Reading writes the backing
 * fields directly, so setter side effects such as starting the USB monitor or clearing the other
 * background flag do not run. The Save command writes the file back through SaveConfigFile and
 * applies the chosen background on the parent. SetCredentials builds the shared BocifModel from
 * the stored server address.
 */
using System;
namespace WebTimeTouch
{
    #region using directives

    using System;
    using System.Windows.Input;
    using System.Xml.Linq;
    using System.IO;
    using System.Xml;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.ViewModels;
    using Microsoft.Win32;
    using System.Globalization;
    using System.Threading;
    using LanvoTo.WebTime.Bocif.Client;
    using LanvoTo.WebTime.DataModels;
    using System.Deployment.Application;

    #endregion

    public class TouchSettingsViewModel : ViewModel
    {
        /// <summary>
        /// Used when there is no file, when the file has no Uri element and when saving with a blank server address.
        /// </summary>
        private const string DEFAULT_URI = "http://localhost:10003/webtime/rest/";

        private string _uri;
        private string _terminalName;
        private TouchViewModel _parent;
        private string _localBackground;
        private bool _useLocalBackground;
        private bool _useOnlineBackground;
        private bool _useCustomTerminalName;
        private bool _activateUsbReader;
        /// <summary>
        /// 4 * 60 = 240; kept when the file has no BackgroundInterval element or an unparsable one.
        /// </summary>
        private double _backgroundInterval = 4 * 60;
        /// <summary>
        /// Captured once in the constructor from the working directory, so the file location does
        /// not follow later directory changes.
        /// </summary>
        private string _appStartupPath;

        private static readonly string _configurationFilename = "webtimetouch.xml";
        private static readonly string _appName = "WebTimeTouch";
        private bool _useRssReader;
        private Uri _rssAddress;
        private bool _activateExeButton;
        private string _exeButtonPath;
        private string _exeButtonTitle;
        private string _exeButtonArgumentPrefix;
        private bool _useUsbReaderAsLogin;

        public bool UseUsbReaderAsLogin
        {
            get { return _useUsbReaderAsLogin; }
            set
            {
                _useUsbReaderAsLogin = value;
                RaisePropertyChangedEvent("UseUsbReaderAsLogin");
            }
        }
        public bool ActivateExeButton
        {
            get { return _activateExeButton; }
            set
            {
                _activateExeButton = value;
                RaisePropertyChangedEvent("ActivateExeButton");
            }
        }

        public string ExeButtonPath
        {
            get { return _exeButtonPath; }
            set
            {
                _exeButtonPath = value;
                RaisePropertyChangedEvent("ExeButtonPath");
            }
        }
        public string ExeButtonTitle
        {
            get { return _exeButtonTitle; }
            set
            {
                _exeButtonTitle = value;
                RaisePropertyChangedEvent("ExeButtonTitle");
            }
        }
        public string ExeButtonArgumentPrefix
        {
            get { return _exeButtonArgumentPrefix; }
            set
            {
                _exeButtonArgumentPrefix = value;
                RaisePropertyChangedEvent("ExeButtonArgumentPrefix");
            }
        }

        public bool UseRssReader
        {
            get { return _useRssReader; }
            set
            {
                _useRssReader = value;
                RaisePropertyChangedEvent("UseRssReader");
            }
        }

        public Uri RssAddress
        {
            get { return _rssAddress; }
            set
            {
                _rssAddress = value;
                RaisePropertyChangedEvent("RssAddress");
            }
        }

        public bool UseOnlineBackground
        {
            get
            {
                return _useOnlineBackground;
            }
            set
            {
                _useOnlineBackground = value;
                RaisePropertyChangedEvent("UseOnlineBackground");
                // Turning one background flag on turns the other off; turning a flag off touches
                // neither, so the two setters never call each other back and forth.
                if (value)
                {
                    UseLocalBackground = false;
                }
            }
        }

        /// <summary>
        /// Read-only: it is set only from the settings file.
        /// </summary>
        public double BackgroundInterval { get { return _backgroundInterval; } }


        public bool ActivateUsbReader
        {
            get { return _activateUsbReader; }
            set
            {
                _activateUsbReader = value;
                RaisePropertyChangedEvent("ActivateUsbReader");
                if (value)
                {
                    // Every assignment starts or stops the parent's monitor, even when the value
                    // has not changed.
                    _parent.StartUsbReaderMonitor();
                }
                if (!value)
                {
                    _parent.StopUsbReaderMonitor();
                }
            }
        }

        /// <summary>
        /// Unlike the other settings, this property raises no change notification.
        /// </summary>
        public string LocalBackground
        {
            get { return _localBackground; }
            set { _localBackground = value; }
        }

        public bool UseLocalBackground
        {
            get
            {
                return _useLocalBackground;
            }
            set
            {
                _useLocalBackground = value;
                RaisePropertyChangedEvent("UseLocalBackground");
                if (value)
                {
                    UseOnlineBackground = false;
                }
            }
        }


        /// <summary>
        /// The online flag takes precedence; the local flag counts only with a path. For example,
        /// local set with an empty path gives Default.
        /// </summary>
        public BackgroundType UseBackgroundType
        {
            get
            {
                if (UseOnlineBackground)
                    return BackgroundType.Online;
                if (UseLocalBackground && !String.IsNullOrEmpty(LocalBackground))
                    return BackgroundType.Local;
                return BackgroundType.Default;
            }
        }

        public ICommand ChooseImageCommand { get; private set; }

        public ICommand SettingsCancelCommand { get; private set; }

        public ICommand SettingsSaveCommand { get; private set; }

        public TouchSettingsViewModel(TouchViewModel parent)
            : base()
        {

            _parent = parent;
            // Both commands are disabled while IsBusy is true.
            ChooseImageCommand = new DelegateCommand(OnChooseImage, () => !IsBusy);
            // Cancel only returns to idle and writes nothing to the file.
            SettingsCancelCommand = new DelegateCommand(() => parent.SetState(TouchViewState.Idle, "", TouchViewModel.VeryShortTimeout));
            SettingsSaveCommand = new DelegateCommand(OnSaveSettings, () => !IsBusy);
            _activateUsbReader = false;
            _appStartupPath = Environment.CurrentDirectory;

            // Runs last, because reading uses _parent and _appStartupPath, which are set just
            // above.
            ReadSettings();
        }

        /// <summary>
        /// A cancelled dialog leaves FileName empty, so LocalBackground becomes "" and
        /// UseBackgroundType falls back to Default.
        /// </summary>
        private void OnChooseImage()
        {
            var ofn = new OpenFileDialog();
            ofn.ShowDialog();
            this.LocalBackground = ofn.FileName;
        }

        private void OnSaveSettings()
        {
            // The pending device name is applied to the parent first; the file stores
            // NewDeviceName whichever way.
            _parent.DeviceName = _parent.NewDeviceName;
            SaveConfigFile();
            _parent.SetState(TouchViewState.Idle, "Sparat", TouchViewModel.VeryShortTimeout);
            // The background is applied after the file is saved, using the precedence in
            // UseBackgroundType.
            _parent.Background.SetBackground(this.UseBackgroundType);
        }

        public bool UseCustomTerminalName
        {
            get { return _useCustomTerminalName; }
            set
            {
                _useCustomTerminalName = value;
                RaisePropertyChangedEvent("UseCustomTerminalName");
            }
        }

        public string TerminalName
        {
            // A null or empty name reads as the fixed default text. SaveConfigFile writes the raw
            // field, so that default is never stored in the file.
            get { return String.IsNullOrEmpty(this._terminalName) ? "Pekterminal" : this._terminalName; }
            set { this._terminalName = value; }
        }

        public string ServerUri
        {
            get { return _uri; }
        }

        public string ConfigurationFile
        {
            get
            {
                // A ClickOnce deployment keeps the file in the per-user local application data
                // folder; otherwise it sits in the startup directory.
                return ApplicationDeployment.IsNetworkDeployed ?
                    Path.Combine(ClickOnceHelper.GetLocalApplicationDataDirectory(_appName), _configurationFilename) :
                    _appStartupPath + "\\" + _configurationFilename;
            }
        }

        /// <summary>
        /// Replaces the shared BocifModel, using the employee number and signature as credentials
        /// against the stored server address. The server clock is updated only when a model exists
        /// after Create.
        /// </summary>
        public void SetCredentials(string employeeNumber, string signature)
        {
            BocifModel.Create(new BocifModelSettings
            {
                Uri = new Uri(this._uri),
                Username = employeeNumber,
                Password = signature,
                IdentificationType = IdentificationType.Employee
            });

            if (BocifModel.Current != null)
            {
                _parent.ServerClock.UpdateClock();
            }
        }

        public void ResetCredentials()
        {
            BocifModel.Clear();
        }

        /// <summary>
        /// Any exception, such as malformed XML, a file without a Settings root or a boolean value
        /// that cannot be parsed, stops the rest of the read. It is reported for three seconds on
        /// the parent's idle state.
        /// </summary>
        private void ReadSettings()
        {
            try
            {
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    // Try to read from activation arguments, ex: 
                    // wtclientapp:/run/?uri=http://localhost:8080&name=TouchTerminal&language=sv-Se&install=autorun
                    if (TryReadActivationArguments()) // Activation arguments have higher precedence than configuration file.
                    {
                        // By now _uri already holds the activation address, so this read does not
                        // replace it with the file's Uri.
                        TryReadConfigurationFile(); // Read to read background etc.
                    }
                    else // No activation arguments, read settings from configuration file.
                    {
                        TryReadConfigurationFile();
                    }

                }
                else
                {
                    // Try to read from configuration file
                    TryReadConfigurationFile();
                }
            }
            catch (Exception exc)
            {
                ((TouchViewModel)ParentModel).SetState(TouchViewState.Idle, exc.Message, TimeSpan.FromSeconds(3));
            }
        }

        /// <summary>
        /// Fills every field from the Settings element; each missing element takes its default.
        /// </summary>
        private bool TryReadConfigurationFile()
        {
            if (File.Exists(ConfigurationFile))
            {
                var document = XDocument.Load(ConfigurationFile);
                var element = document.Element("Settings");

                // Only an empty address is filled from the file, so an address set earlier from
                // activation is kept.
                if (String.IsNullOrEmpty(this._uri))
                {
                    this._uri = element.Element("Uri") != null ? element.Element("Uri").Value : DEFAULT_URI;
                }
                this._terminalName = element.Element("TerminalName") != null ? element.Element("TerminalName").Value : "";

                // Language
                if (element.Element("Language") != null)
                {
                    TrySetLanguage((string)element.Element("Language"));
                }

                // XmlConvert.ToBoolean accepts "true", "false", "1" and "0"; anything else throws
                // FormatException, which ends the read in ReadSettings.
                this._useOnlineBackground = element.Element("OnlineBackground") != null ? XmlConvert.ToBoolean(element.Element("OnlineBackground").Value) : false;
                this._useLocalBackground = element.Element("UseLocalBackground") != null ? XmlConvert.ToBoolean(element.Element("UseLocalBackground").Value) : false;
                this._localBackground = element.Element("LocalBackground") != null ? element.Element("LocalBackground").Value : "";
                this._activateUsbReader = element.Element("ActivateUsbReader") != null ? XmlConvert.ToBoolean(element.Element("ActivateUsbReader").Value) : false;
                // The device name goes to the parent's NewDeviceName, not to a field here.
                _parent.NewDeviceName = element.Element("InputReaderDeviceName") != null ? element.Element("InputReaderDeviceName").Value : "";

                this._activateExeButton = element.Element("ActivateExeButton") != null ? XmlConvert.ToBoolean(element.Element("ActivateExeButton").Value) : false;
                this._exeButtonPath = element.Element("ExeButtonPath") != null ? element.Element("ExeButtonPath").Value : "";
                this._exeButtonTitle = element.Element("ExeButtonTitle") != null ? element.Element("ExeButtonTitle").Value : "Exe Button";
                this._exeButtonArgumentPrefix = element.Element("ExeButtonArgumentPrefix") != null ? element.Element("ExeButtonArgumentPrefix").Value : string.Empty;

                this._useUsbReaderAsLogin = element.Element("UseUsbReaderAsLogin") != null ? XmlConvert.ToBoolean(element.Element("UseUsbReaderAsLogin").Value) : false;
                double val;
                // Parsing uses the invariant culture: "2.5" gives 2.5, while "2,5" fails and the
                // default is used.
                if (element.Element("BackgroundInterval") != null && double.TryParse(element.Element("BackgroundInterval").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                {
                    _backgroundInterval = val;
                }
                else
                {
                    // assume 4 hours
                    _backgroundInterval = 4 * 60;
                }
                // Rewrites the file at once, so any element that was missing is stored with its
                // default.
                this.SaveConfigFile();
                return true;
            }

            // Without a file, only the address gets a default; nothing is written and false is
            // returned.
            this._uri = this._uri ?? DEFAULT_URI;
            return false;
        }

        /// <summary>
        /// An unknown culture name is ignored. A valid one becomes both the thread's culture and
        /// its UI culture, and the default language for SR.
        /// </summary>
        private void TrySetLanguage(string language)
        {
            try
            {
                var culture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;
                SR.SetDefaultLanguage(culture);
            }
            catch { }
        }

        private bool TryReadActivationArguments()
        {
            // The file's settings are loaded first, so an install task below saves them with the
            // address and name given here instead of overwriting them with defaults.
            TryReadConfigurationFile();
            // Activation data is expected to hold a URL as its first entry, and its query string
            // supplies the parameters. A start from a shortcut or the start menu has none.
            var activationData = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData;
            if (activationData == null)
                return false;
            var uri = new Uri(activationData[0]);
            var parameters = QueryStringUtility.Parse(uri.Query);
            // The server address comes from the deployment, not from the query string.
            this._uri = ClickOnceHelper.GetBocifUriFromApplicationDeployment();
            // The query's name value replaces the terminal name.
            this._terminalName = parameters["name"];

            if (parameters["language"] != null)
            {
                TrySetLanguage(parameters["language"]);
            }

            // Check for installation task
            var install = parameters["install"];
            // The file is saved before the shortcut is made, so a later start from that shortcut,
            // which has no activation data, finds these values in the file.
            if (install == "autorun")
            {
                this.SaveConfigFile();
                ClickOnceHelper.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup), SR.GetString("Text-ApplicationTitle"));
            }

            if (install == "desktop")
            {
                this.SaveConfigFile();
                ClickOnceHelper.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), SR.GetString("Text-ApplicationTitle"));
            }

            // True when the query held any parameter at all, whichever ones they were.
            return parameters.Count > 0;
        }

        public void SaveConfigFile()
        {
            // A blank or whitespace address is stored as DEFAULT_URI. LINQ to XML writes the
            // double interval and the XmlConvert booleans in invariant form, so
            // TryReadConfigurationFile can read them back. Any existing file is overwritten.
            var settings = new XDocument(
                new XElement("Settings",
                    new XElement("Uri", String.IsNullOrWhiteSpace(_uri) ? DEFAULT_URI : _uri),
                    new XElement("TerminalName", this._terminalName),
                    new XElement("OnlineBackground", XmlConvert.ToString(this.UseOnlineBackground)),
                    new XElement("BackgroundInterval", this.BackgroundInterval),
                    new XElement("InputReaderDeviceName", _parent.NewDeviceName),
                    new XElement("LocalBackground", LocalBackground),
                    new XElement("UseLocalBackground", XmlConvert.ToString(this.UseLocalBackground)),
                    new XElement("ActivateUsbReader", XmlConvert.ToString(this.ActivateUsbReader)),
                    new XElement("ActivateExeButton", XmlConvert.ToString(this.ActivateExeButton)),
                    new XElement("ExeButtonPath", this.ExeButtonPath),
                    new XElement("ExeButtonTitle", this.ExeButtonTitle),
                    new XElement("ExeButtonArgumentPrefix", this.ExeButtonArgumentPrefix),
                    new XElement("UseUsbReaderAsLogin", XmlConvert.ToString(this.UseUsbReaderAsLogin))
                ));

            settings.Save(ConfigurationFile);
        }
    }
}
