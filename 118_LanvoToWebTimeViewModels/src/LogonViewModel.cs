/*
 * Drives the logon screen. It loads the last server URI, user name and identification type from
 * the application's configuration file, and a favorites list from an XML file. It then tries a
 * logon to that URI without credentials, asking for credentials only if that fails. An explicit
 * logon builds BocifModelSettings from the entered values and the proxy preferences, hands
 * BocifModel.Create to DoAsyncWork, maps any failure to a localized ErrorText and writes the
 * entered values back to configuration. A custom logo file, or one downloaded from the server,
 * replaces the default logo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using M3.Presentation;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.IO;
using System.Windows.Media;
using System.Net.Security;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Configuration;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;
using System.Deployment.Application;
using LanvoTo.WebTime.DataModels;
using PRITANEX.Shared.Remoting;

namespace LanvoTo.WebTime.ViewModels
{
    public class LogonViewModel : M3.Presentation.ViewModel.ViewModel
    {
        #region Fields
        /// <summary>
        /// Relative file name, so it is resolved against the process's current directory, not the
        /// application folder.
        /// </summary>
        private static readonly string favoritesFilename = "Favorites.xml";

        private string _username;
        private string _password;
        private string _uri;
        private string _errorText;
        private IdentificationType _identificationType;
        private bool _credentialsRequired;
        private ImageSource _logo;
        private bool _showWebtimeLogo;
        #endregion

        public LogonViewModel(M3.Presentation.ViewModel.ViewModel parent)
            : this(parent, false) { }
        public LogonViewModel(M3.Presentation.ViewModel.ViewModel parent, bool inheritWorker)
            : base(parent, inheritWorker)
        {
            // Runs before any binding exists, so the synchronous path of CheckLogo sets the logo
            // without raising notifications.
            CheckLogo();

            // Must exist before LoadFavorites fills it and before LoadDefaults sets Uri, whose
            // setter announces IsFavorite, which reads this collection.
            Favorites = new ObservableCollection<BocifConnection>();

            // The logon command is enabled only while a URI has been entered; credentials are not
            // needed for it.
            LogonCommand = new DelegateCommand(OnLogon, () => !string.IsNullOrEmpty(_uri));
            SelectFavoriteCommand = new DelegateCommand<BocifConnection>(OnSelectFavorite);

            // Favorites load first because LoadDefaults falls back to the first favorite when no
            // other URI source gives one.
            LoadFavorites();
            LoadDefaults();

            // With a remembered URI, a logon without credentials is tried first; otherwise the
            // credential fields are shown at once.
            if (!string.IsNullOrEmpty(_uri))
                TryIntegratedLogon();
            else
                CredentialsRequired = true;
        }

        /// <summary>
        /// Passes only the URI, with no user name, password or proxy settings;
        /// HandleIntegratedLogonException goes in as the fourth argument, the failure callback.
        /// </summary>
        private void TryIntegratedLogon()
        {
            DoAsyncWork(
                () => BocifModel.Create(new BocifModelSettings()
                {
                    Uri = CanonicalizedUri
                }), null, null,
                HandleIntegratedLogonException
                );
        }

        /// <summary>
        /// Unlike HandleLogonException, no ErrorText is set, so a failed automatic attempt only
        /// switches the view to credential entry.
        /// </summary>
        private void HandleIntegratedLogonException(Exception e)
        {
            //Any exception is fine, just ask for credentials
            CredentialsRequired = true;
            ClearExceptionCommand.Execute(null);
        }

        #region Public Properties

        public ICommand LogonCommand { get; private set; }

        public ICommand SelectFavoriteCommand { get; private set; }

        public ObservableCollection<BocifConnection> Favorites { get; private set; }


        #endregion


        #region Private Methods

        /// <summary>
        /// SaveDefaults runs once DoAsyncWork has returned, and nothing here checks whether the
        /// logon succeeded before the URI, user name and identification type are written.
        /// </summary>
        public void OnLogon()
        {
            DoAsyncWork(
                () => BocifModel.Create(new BocifModelSettings()
                    {
                        Uri = CanonicalizedUri,
                        Username = _username,
                        Password = _password,
                        IdentificationType = _identificationType,
                        UseProxy = UseProxy,
                        ProxyAddress = ProxyAddress,
                        ProxyPort = ProxyPort,
                        ProxyUser = ProxyUser,
                        ProxyPassword = ProxyPassword
                    }), null, null,
                HandleLogonException
                );

            SaveDefaults();
        }

        private Uri CanonicalizedUri
        {
            get
            {
                return new Uri(_uri + (_uri.EndsWith("/") ? string.Empty : "/"));
            }
        }

        private void HandleLogonException(Exception e)
        {
            ErrorText = TranslateConnectionException(e);
        }

        /// <summary>
        /// A null exception returns null, which clears ErrorText and with it HasError.
        /// </summary>
        private string TranslateConnectionException(Exception e)
        {
            if (e == null)
                return null;

            // InvalidCredentialException derives from AuthenticationException, so these checks
            // must come before the AuthenticationException branch. An invalid-credential error
            // under any other identification type falls through to that generic authentication
            // message.
            if (e is InvalidCredentialException && _identificationType == IdentificationType.Login)
                return Localization.GetString("Text-LogonInvalidUserName");

            else if (e is InvalidCredentialException && _identificationType == IdentificationType.PayrollNumber)
                return Localization.GetString("Text-LogonInvalidEmployeeNumber");

            else if (e is InvalidCredentialException && _identificationType == IdentificationType.SocialInsuranceNumber)
                return Localization.GetString("Text-LogonInvalidIdentification");

            else if (e is UnauthorizedAccessException)
                return Localization.GetString("Text-LogonUnauthorizedAccess");

            else if (e is AuthenticationException)
                return Localization.GetString("Text-LogonAuthenticationException");

            else if (e is NotFoundException)
                return Localization.GetString("Text-LogonPathNotFound");

            else if (e is UriFormatException)
                return Localization.GetString("Text-LogonInvalidUriFormat");

            else if (e is SocketException)
                switch (((SocketException)e).SocketErrorCode)
                {
                    case SocketError.ConnectionRefused:
                        return Localization.GetString("Text-LogonConnectionRefused");

                    case SocketError.HostNotFound:
                        return Localization.GetString("Text-LogonHostNotFound");

                    case SocketError.NetworkUnreachable:
                        return Localization.GetString("Text-LogonNetworkUnreachable");

                    case SocketError.TimedOut:
                        return Localization.GetString("Text-LogonTimeout");

                    // Other socket errors show the enum name, e.g. SocketError.AccessDenied is
                    // formatted as "AccessDenied" into the localized text.
                    default:
                        return string.Format(Localization.GetString("Text-LogonUnknownConnectionError"), ((SocketException)e).SocketErrorCode);
                }

            else if (e is WebException)
                switch (((WebException)e).Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                        return Localization.GetString("Text-LogonHostNotFound");

                    case WebExceptionStatus.ConnectFailure:
                        return Localization.GetString("Text-LogonConnectionRefused");

                    case WebExceptionStatus.Timeout:
                        return Localization.GetString("Text-LogonTimeout");

                    default:
                        // When the server answered with an HTTP status, that status is shown, e.g.
                        // HttpStatusCode.NotFound as "NotFound"; otherwise the exception message
                        // is used.
                        if (((WebException)e).Response != null && ((WebException)e).Response is HttpWebResponse)
                            return string.Format(Localization.GetString("Text-LogonUnknownConnectionError"),
                                ((HttpWebResponse)((WebException)e).Response).StatusCode);

                        return string.Format(Localization.GetString("Text-LogonUnknownConnectionError"), e.Message);
                }
            else if (e is InvalidServerVersionException)
                return Localization.GetString("Text-LogonInvalidServerVersion");
            else
                return string.Format(Localization.GetString("Text-LogonUnknownConnectionError"), e.GetType());
        }


        /// <summary>
        /// Reads the last-used values from the executable's configuration, and a missing key leaves
        /// that field unchanged. When no URI is found, it falls back first to the ClickOnce
        /// deployment's server address and then to the first favorite.
        /// </summary>
        private void LoadDefaults()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config != null)
            {
                var settingUri = config.AppSettings.Settings["RestUri"];
                if (settingUri != null)
                    Uri = settingUri.Value;

                var settingUser = config.AppSettings.Settings["LastUser"];
                if (settingUser != null)
                    Username = settingUser.Value;

                var settingIdType = config.AppSettings.Settings["LastIdentificationType"];
                if (settingIdType != null && !string.IsNullOrEmpty(settingIdType.Value))
                    try
                    {
                        // Enum.Parse with this overload is case-sensitive, so a stored name that
                        // does not match a member exactly is dropped.
                        IdentificationType = (IdentificationType)Enum.Parse(typeof(IdentificationType), settingIdType.Value);
                    }
                    catch (ArgumentException) { } // Ignore - just fall back to the default (first) identification type
            }



            // ClickOnce is consulted only when the configuration gave no URI, and only when the
            // application was network-deployed.
            if (string.IsNullOrEmpty(Uri) && ApplicationDeployment.IsNetworkDeployed)
            {
                Uri = ClickOnceHelper.GetBocifUriFromApplicationDeployment();
            }

            if (string.IsNullOrEmpty(Uri) && Favorites.Count > 0)
                Uri = Favorites[0].Uri;
        }

        /// <summary>
        /// Each Favorite element needs Name and Uri children. A missing one throws, and the empty
        /// catch stops the load there, keeping any entries already added before it.
        /// </summary>
        private void LoadFavorites()
        {
            try
            {
                if (File.Exists(favoritesFilename))
                {
                    var doc = XDocument.Load(favoritesFilename);



                    foreach (var newFavorite in doc.Descendants("Favorite").Select(c => new BocifConnection(this)
                                {
                                    Name = c.Element("Name").Value,
                                    Uri = c.Element("Uri").Value
                                }))
                        Favorites.Add(newFavorite);
                }
            }
            catch { }
        }

        /// <summary>
        /// Rewrites the whole file from the current collection. Write failures are ignored, so the
        /// list in memory can differ from the file.
        /// </summary>
        private void FlushFavorites()
        {
            try
            {
                var doc = new XDocument();

                doc.Add(new XElement("Favorites",
                    from f in Favorites
                    select new XElement("Favorite",
                        new XElement("Name", f.Name),
                        new XElement("Uri", f.Uri))));

                doc.Save(favoritesFilename);
            }
            catch { }
        }

        /// <summary>
        /// Adds each key if absent and otherwise overwrites it, then saves only modified sections.
        /// Refreshing appSettings lets later ConfigurationManager reads see the new values. Any
        /// failure, such as a read-only configuration file, is ignored.
        /// </summary>
        private void SaveDefaults()
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (config != null)
                {
                    if (config.AppSettings.Settings["RestUri"] == null)
                        config.AppSettings.Settings.Add("RestUri", Uri);
                    else
                        config.AppSettings.Settings["RestUri"].Value = Uri;

                    if (config.AppSettings.Settings["LastUser"] == null)
                        config.AppSettings.Settings.Add("LastUser", Username);
                    else
                        config.AppSettings.Settings["LastUser"].Value = Username;

                    if (config.AppSettings.Settings["LastIdentificationType"] == null)
                        config.AppSettings.Settings.Add("LastIdentificationType", IdentificationType.ToString());
                    else
                        config.AppSettings.Settings["LastIdentificationType"].Value = IdentificationType.ToString();

                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
            }
            catch { }
        }
        #endregion


        #region Public Properties

        public bool IsFavorite
        {
            get
            {
                // Matches the current URI against the list ignoring case, the same rule
                // BocifConnection.Equals uses.
                return Favorites.Any(f => StringComparer.InvariantCultureIgnoreCase.Compare(f.Uri, Uri) == 0);
            }
            set
            {
                // Setting the value it already has does nothing, so no duplicate entry is added
                // and the file is not rewritten.
                if (IsFavorite != value)
                {
                    if (value)
                        Favorites.Add(new BocifConnection(this) { Uri = _uri });
                    else
                        Favorites.Remove(new BocifConnection(this) { Uri = _uri });

                    FlushFavorites();
                }
            }
        }

        private void OnSelectFavorite(BocifConnection connection)
        {
            // Copies only the URI; the favorite's name is not used.
            Uri = connection.Uri;
        }

        public bool IsConfigurationEmpty
        {
            get { return string.IsNullOrEmpty(_uri); }
        }

        public string ErrorText
        {
            get { return _errorText; }
            private set
            {
                _errorText = value;
                // HasError is derived from the same field, so both are announced together.
                RaisePropertyChangedEvent("ErrorText", "HasError");
            }
        }

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(_errorText); }
        }

        public bool CredentialsRequired
        {
            get { return _credentialsRequired; }
            set
            {
                _credentialsRequired = value;
                RaisePropertyChangedEvent("CredentialsRequired");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                RaisePropertyChangedEvent("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChangedEvent("Password");
            }
        }

        public string Uri
        {
            get { return _uri; }
            set
            {
                _uri = value;
                // IsFavorite depends on the URI, so bindings to it are refreshed too.
                RaisePropertyChangedEvent("Uri", "IsFavorite");
            }
        }

        public IdentificationType IdentificationType
        {
            get { return _identificationType; }
            set
            {
                _identificationType = value;
                // Both boolean views derive from this value, so each is announced.
                RaisePropertyChangedEvent("IdentificationType", "UseLoginIdentification", "UseEmployeeNumberIdentification");
            }
        }

        public bool UseLoginIdentification
        {
            get { return _identificationType == IdentificationType.Login; }
            // Only true switches the type: true makes it Login, while false with PayrollNumber set
            // keeps PayrollNumber.
            set { IdentificationType = value ? IdentificationType.Login : IdentificationType; }
        }

        public bool UseEmployeeNumberIdentification
        {
            get { return _identificationType == IdentificationType.PayrollNumber; }
            set { IdentificationType = value ? IdentificationType.PayrollNumber : IdentificationType; }
        }

        /// <summary>
        /// The proxy settings are not kept in fields. Each access reads or writes the shared
        /// Preferences store, which yields false or an empty string when no value is saved.
        /// </summary>
        public bool UseProxy
        {
            get
            {
                return Preferences.GetValueOrDefault("Application_EnableProxy", false);
            }
            set
            {
                Preferences.SetValue("Application_EnableProxy", value);
            }
        }

        public string ProxyAddress
        {
            get
            {
                return Preferences.GetValueOrDefault<string>("Application_ProxyAddress", "");
            }
            set
            {
                Preferences.SetValue("Application_ProxyAddress", value);
            }
        }

        public string ProxyPort
        {
            get
            {
                return Preferences.GetValueOrDefault("Application_ProxyPort", "");
            }
            set
            {
                Preferences.SetValue("Application_ProxyPort", value);
            }
        }

        public string ProxyUser
        {
            get
            {
                return Preferences.GetValueOrDefault("Application_ProxyUser", "");
            }
            set
            {
                Preferences.SetValue("Application_ProxyUser", value);
            }
        }

        public string ProxyPassword
        {
            get
            {
                return Preferences.GetValueOrDefault("Application_ProxyPassword", "");
            }
            set
            {
                Preferences.SetValue("Application_ProxyPassword", value);
            }
        }

        public ImageSource Logo
        {
            get { return _logo; }
        }

        public bool ShowWebtimeLogo
        {
            get { return _showWebtimeLogo; }
        }

        /// <summary>
        /// A customlogo.png in the application's base directory takes precedence. Otherwise, when a
        /// server connection already exists, the server's "custom" logo is fetched in the
        /// background.
        /// </summary>
        public void CheckLogo()
        {
            _showWebtimeLogo = true;
            string fileUri = AppDomain.CurrentDomain.BaseDirectory + "customlogo.png";
            if (File.Exists(fileUri))
            {
                _logo = new BitmapImage(new Uri(fileUri));
                _showWebtimeLogo = false;
            }
            else
            {
                // Without a current BocifModel, nothing is fetched and the default logo stays.
                if (BocifModel.Current != null)
                {
                        DoAsyncWork(() => BocifModel.Current.ApplicationLogo.Get("custom"), o =>
                        {
                            if (o != null && o.Image != null && o.Image.Length > 0)
                            {
                                // The image is saved to customlogo.png, so the next CheckLogo
                                // finds it on disk and makes no server request. Only this
                                // asynchronous path raises change notifications, since it finishes
                                // after the view may already be bound.
                                File.WriteAllBytes(fileUri, o.Image);
                                if (File.Exists(fileUri))
                                {
                                    _logo = new BitmapImage(new Uri(fileUri));
                                    _showWebtimeLogo = false;
                                    RaisePropertyChangedEvent("Logo", "ShowWebtimeLogo");
                                }
                            }
                        });
                }
            }
        }
        #endregion

    }
}
