/*
 * Holds the editable master configuration as a MasterConfigHelper tree. Its properties read and
 * write that tree and mark the state as changed, and HostsUpdated announces changes to the host
 * list. Load fills the tree from XML, and Save writes it back with the same serializer.
 * LoadDefaults builds a fresh tree with one default host that has every discovered component
 * enabled. Each instance scans the current directory for components in its constructor, and Host
 * wrappers are created on demand over the host helpers, so edits made through them land in the
 * tree that Save writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;

namespace TsMasterConfig
{
    public enum HostChange
    {
        Add,
        Remove,
        Updated
    }

    /// <summary>
    /// Event arguments used during a HostsUpdated event.
    /// </summary>
    public class HostsUpdatedEventArgs : EventArgs
    {
        private HostChange change;
        private int index;
        private Host host;

        /// <summary>
        /// Creates an instance of the HostsUpdatedEventArgs class.
        /// </summary>
        /// <param name="change">The change in the host list.</param>
        /// <param name="host">The host that has changed in the list.</param>
        /// <param name="index">The index of the change.</param>
        public HostsUpdatedEventArgs(HostChange change, Host host, int index)
        {
            this.change = change;
            this.index = index;
            this.host = host;
        }

        /// <summary>
        /// The chagne in the host list.
        /// </summary>
        public HostChange Change
        {
            get
            {
                return change;
            }
        }

        /// <summary>
        /// The host that has changed in the list.
        /// </summary>
        public Host Host
        {
            get
            {
                return host;
            }
        }

        /// <summary>
        /// The index of the chagne.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
        }
    }

    public class ConfigurationState
    {
        public static string DefaultFilename = "WebTimeServer.xml";
        public static string DefaultApplicationName = "WebTimeServer.exe";
        public static string DefaultServiceName = "webTime";
        public static string DefaultLicenseName = "WebTimeServer.license";

        private MasterConfigHelper configHelper;
        private Components components;
        /// <summary>
        /// Name/value pairs kept only in memory. Save does not write them, yet setting one still
        /// marks the configuration as changed.
        /// </summary>
        private Dictionary<string, string> temporarySettings;
        /// <summary>
        /// Starts false for an instance from Load; any property setter or SetTempOption sets it.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// Deserializes the whole tree from the reader. The constructor has already scanned for
        /// components, and isChanged stays false because no setter runs.
        /// </summary>
        public static ConfigurationState Load(XmlReader xmlConfig)
        {
            ConfigurationState config = new ConfigurationState();

            XmlSerializer serializer = new XmlSerializer(typeof(MasterConfigHelper));
            config.configHelper = (MasterConfigHelper)serializer.Deserialize(xmlConfig);

            return config;
        }

        public static ConfigurationState LoadDefaults()
        {
            ConfigurationState config = new ConfigurationState();

            config.configHelper = new MasterConfigHelper();

            // Set some default values
            config.TcpPort = null;
            // A null TcpPort clears PortSpecified, so no TCP port element is written. The wildcard
            // host in this prefix accepts any host name on port 10003.
            config.HttpPrefix = "http://*:10003/webtime/rest/";
            config.ApplicationShare = Directory.GetCurrentDirectory();
            config.ProgramName = ConfigurationState.DefaultApplicationName;
            // The LogSettings setter turns the default settings into XML, so the logging section
            // is stored as a raw element from the start.
            config.LogSettings = LogSettings.Default;

            // Setup default connection string
            SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
            // The default connection uses the local machine as the server with integrated Windows
            // authentication, so no user name or password goes into the string.
            connectionString.DataSource = Environment.MachineName;
            connectionString.InitialCatalog = "WebTime";
            connectionString.IntegratedSecurity = true;
            config.DatabaseConnectionString = connectionString.ToString();

            // Create a default host entry
            Host host = new Host(Environment.MachineName);
            host.Username = Environment.MachineName + "\\tssystem";
            // AddHost sets the host's MasterConfiguration and appends its helper. The loop below
            // then changes that same helper object, so its component entries reach the tree.
            config.AddHost(host);

            foreach (ComponentDescription component in config.Components)
                host.SetComponentState(component, "None", true, string.Empty);

            // A default configuration reports IsChanged as true even though nothing has been
            // written yet.
            config.isChanged = true;

            return config;
        }

        /// <summary>
        /// Private, so instances come only from Load or LoadDefaults. Both fill configHelper right
        /// after this runs, and configHelper is null until then.
        /// </summary>
        private ConfigurationState()
        {
            components = new Components();
            temporarySettings = new Dictionary<string, string>();

            // Scans the process's current directory, not the directory of the configuration file,
            // and does so on every construction.
            components.FindComponents(Directory.GetCurrentDirectory());
        }

        public IEnumerable<ComponentDescription> Components
        {
            get
            {
                return components.DiscoveredComponents;
            }
        }

        /// <summary>
        /// Each enumeration builds new Host objects, so two passes return different instances over
        /// the same helpers. Hosts are matched by Name, as RemoveHost does.
        /// </summary>
        public IEnumerable<Host> Hosts
        {
            get
            {
                foreach (HostComponentHelper hostHelper in configHelper.Hosts)
                    yield return new Host(hostHelper, this);
            }
        }

        public event HostsUpdatedEventHandler HostsUpdated;

        /// <summary>
        /// Removes a host from the current configuration.
        /// </summary>
        /// <param name="host">The host to remove from the configuration.</param>
        public void RemoveHost(Host host)
        {
            // Searches from the end and removes only the last helper whose host name matches. If
            // none matches, the loop ends with index -1 and the event still fires with that index.
            int index = 0;
            for (index = configHelper.Hosts.Count - 1; index >= 0; index--)
            {
                if (configHelper.Hosts[index].Host.Hostname == host.Name)
                {
                    configHelper.Hosts.RemoveAt(index);
                    break;
                }
            }

            if (HostsUpdated != null)
                HostsUpdated(this, new HostsUpdatedEventArgs(HostChange.Remove, host, index));
        }

        /// <summary>
        /// Adds a host to the current configuration.
        /// </summary>
        /// <param name="host">The host to add to the current configuration.</param>
        public void AddHost(Host host)
        {
            // MasterConfiguration is set before the host is exposed, so later Name changes can
            // report through OnHostsUpdated. The event index is the new last position, for example
            // 0 for the first host added to an empty list.
            host.MasterConfiguration = this;
            configHelper.Hosts.Add(host.GetHelper());

            if (HostsUpdated != null)
                HostsUpdated(this, new HostsUpdatedEventArgs(HostChange.Add, host, configHelper.Hosts.Count - 1));
        }

        /// <summary>
        /// Updates the given host in the current configuration.
        /// </summary>
        /// <param name="host">The host which has been modified.</param>
        public void OnHostsUpdated(Host host)
        {
            // Called from Host.Name after the name has changed, so the search uses the new name
            // and finds the first matching helper. With no match, index ends equal to Count, one
            // past the last entry. This method does not mark the configuration as changed.
            int index = 0;

            for (index = 0; index < configHelper.Hosts.Count; index++)
            {
                if (configHelper.Hosts[index].Host.Hostname == host.Name)
                    break;
            }

            if (HostsUpdated != null)
                HostsUpdated(this, new HostsUpdatedEventArgs(HostChange.Updated, host, index));
        }

        public string DatabaseConnectionString
        {
            get
            {
                return configHelper.ConnectionString;
            }
            set
            {
                configHelper.ConnectionString = value;
                ValueChanged();
            }
        }

        public string DomainName
        {
            get
            {
                return configHelper.DomainName;
            }
            set
            {
                configHelper.DomainName = value;
                ValueChanged();
            }
        }

        /// <summary>
        /// Null maps to PortSpecified false with Port 0, so the serializer omits the port element.
        /// A value such as 4000 stores Port 4000 with the flag set.
        /// </summary>
        public int? TcpPort
        {
            get
            {
                if (configHelper.PortSpecified == false)
                    return null;

                return configHelper.Port;
            }
            set
            {
                configHelper.Port = value ?? 0;
                configHelper.PortSpecified = (value != null);
                ValueChanged();
            }
        }

        public string HttpPrefix
        {
            get
            {
                return configHelper.HttpPort;
            }
            set
            {
                configHelper.HttpPort = value;
                ValueChanged();
            }
        }

        public string ProgramName
        {
            get
            {
                return configHelper.ProgramName;
            }
            set
            {
                configHelper.ProgramName = value;
                ValueChanged();
            }
        }

        public string ApplicationShare
        {
            get
            {
                return configHelper.CommonDirectory;
            }
            set
            {
                configHelper.CommonDirectory = value;
                ValueChanged();
            }
        }

        public MailSettings MailSettings
        {
            get
            {
                return configHelper.MailSettings;
            }
            set
            {
                configHelper.MailSettings = value;
                ValueChanged();
            }
        }

        public LogoSettings LogoSettings
        {
            get
            {
                return configHelper.LogoSettings;
            }
            set
            {
                configHelper.LogoSettings = value;
                ValueChanged();
            }
        }

        /// <summary>
        /// Each get builds a new LogSettings from the stored element, passing null when there is no
        /// logging section. The setter replaces the whole section with value.ToXml().
        /// </summary>
        public LogSettings LogSettings
        {
            get
            {
                return LogSettings.FromXml(configHelper.Logging != null ? configHelper.Logging.log4net : null);
            }
            set
            {
                configHelper.Logging = new LoggingHelper() { log4net = value.ToXml() };
                ValueChanged();
            }
        }

        /// <summary>
        /// Gets whether this configuration has changed since first loaded or last saved.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
        }

        private void ValueChanged()
        {
            isChanged = true;
        }

        /// <summary>
        /// Returns null for a name that was never set, because TryGetValue leaves the out value at
        /// its default.
        /// </summary>
        public string GetTempOption(string name)
        {
            string value;

            temporarySettings.TryGetValue(name, out value);

            return value;
        }

        public void SetTempOption(string name, string value)
        {
            temporarySettings[name] = value;

            ValueChanged();
        }

        /// <summary>
        /// Saves the current configuration.
        /// </summary>
        /// <param name="writer">XmlWriter where the configuration should be saved.</param>
        public void Save(XmlWriter writer)
        {
            // Uses the same root type that Load reads, so a saved file can be read back by Load.
            // Temporary options are not written, and IsChanged is left as it is.
            XmlSerializer serializer = new XmlSerializer(typeof(MasterConfigHelper));

            serializer.Serialize(writer, configHelper);
        }
    }
}
