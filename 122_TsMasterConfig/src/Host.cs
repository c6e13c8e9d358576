/*
 * Wraps one host entry of the configuration tree and its per-component settings, keyed by
 * lower-cased DLL file name. A host is either built from a name and attached later by
 * ConfigurationState.AddHost, or built over an existing helper from the tree. Either way, writes
 * go straight into that helper, so they are what Save writes. Components with no entry report
 * fixed defaults, and Components pairs every discovered component with this host through
 * HostComponent.
 */
using System;
using System.Collections.Generic;

namespace TsMasterConfig
{
    /// <summary>
    /// Represents a host in a WebTime configuration.
    /// </summary>
    public class Host
    {
        private ConfigurationState masterConfig;
        private HostComponentHelper hostConfig;
        /// <summary>
        /// Index over hostConfig.Components using the same key form as
        /// ComponentDescription.ComponentKey. It holds the same helper objects as that list, so
        /// edits made through it reach the tree.
        /// </summary>
        private Dictionary<string, ComponentConfigHelper> configuredComponents = new Dictionary<string, ComponentConfigHelper>();

        public Host(string hostName)
        {
            hostConfig = new HostComponentHelper();

            hostConfig.Host = new HostConfigHelper();
            hostConfig.Host.Hostname = hostName;
        }

        public Host(HostComponentHelper hostConfig, ConfigurationState masterConfig)
        {
            this.hostConfig = hostConfig;
            this.masterConfig = masterConfig;

            if (hostConfig.Host == null)
                hostConfig.Host = new HostConfigHelper();

            // Rebuilds the index from the stored file names. When two entries share a file name,
            // the later one is the one found.
            foreach (ComponentConfigHelper configHelper in hostConfig.Components)
                configuredComponents[System.IO.Path.GetFileName(configHelper.Filename).ToLower()] = configHelper;
        }

        public ConfigurationState MasterConfiguration
        {
            get
            {
                return masterConfig;
            }
            set
            {
                masterConfig = value;
            }
        }

        public string Name
        {
            get
            {
                return hostConfig.Host.Hostname;
            }
            set
            {
                hostConfig.Host.Hostname = value;
                // Needs masterConfig, which AddHost or the helper-based constructor provides.
                masterConfig.OnHostsUpdated(this);
            }
        }

        public string Username
        {
            get
            {
                return hostConfig.Host.User;
            }
            set
            {
                hostConfig.Host.User = value;
            }
        }

        public string Password
        {
            get
            {
                return hostConfig.Host.Password;
            }
            set
            {
                hostConfig.Host.Password = value;
            }
        }

        public void SetComponentState(ComponentDescription component, string logLevel, bool enabled, string parameters)
        {
            if (!configuredComponents.ContainsKey(component.ComponentKey))
            {
                ComponentConfigHelper helper = new ComponentConfigHelper();

                helper.Filename = System.IO.Path.GetFileName(component.Filename);
                // A newly configured component starts with all 64 log mask bits set.
                helper.LogMask = ulong.MaxValue;

                configuredComponents[component.ComponentKey] = helper;
                hostConfig.Components.Add(helper);
            }

            // All three values are overwritten on every call, whether the entry was just created
            // or already existed.
            configuredComponents[component.ComponentKey].LogLevel = logLevel;
            configuredComponents[component.ComponentKey].Parameters = parameters;
            configuredComponents[component.ComponentKey].Enabled = enabled;
        }

        public bool IsComponentConfigured(ComponentDescription component)
        {
            return configuredComponents.ContainsKey(component.ComponentKey);
        }

        /// <summary>
        /// A component with no entry reports disabled here, log level None below and empty
        /// parameters.
        /// </summary>
        public bool IsComponentEnabled(ComponentDescription component)
        {
            if (!IsComponentConfigured(component))
                return false;

            return configuredComponents[component.ComponentKey].Enabled;
        }

        public string GetComponentLogLevel(ComponentDescription component)
        {
            if (!IsComponentConfigured(component))
                return "None";

            return configuredComponents[component.ComponentKey].LogLevel;
        }

        public string GetComponentParameters(ComponentDescription component)
        {
            if (!IsComponentConfigured(component))
                return string.Empty;

            return configuredComponents[component.ComponentKey].Parameters;
        }

        public IEnumerable<HostComponent> Components
        {
            get
            {
                // Yields an entry for every discovered component, configured or not; each
                // HostComponent reads its values from this host when created.
                foreach (ComponentDescription component in masterConfig.Components)
                    yield return new HostComponent(this, component);
            }
        }

        public HostComponentHelper GetHelper()
        {
            return hostConfig;
        }

        public override string ToString()
        {
            return hostConfig.Host.Hostname;
        }
    }
}
