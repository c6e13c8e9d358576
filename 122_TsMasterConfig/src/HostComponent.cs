/*
 * Presents one component's settings on one host as editable properties. Values are copied from the
 * host at construction, and each setter writes all three values back through
 * Host.SetComponentState. Setting any property on a component the host had no entry for therefore
 * creates that entry, with the copied defaults for the other two values.
 */
namespace TsMasterConfig
{
    /// <summary>
    /// Holds the configuration for a component that is part of a host configuration.
    /// </summary>
    public class HostComponent
    {
        private Host host;
        private ComponentDescription component;
        private bool enabled;
        private string logLevel;
        private string parameters;

        public HostComponent(Host host, ComponentDescription component)
        {
            this.host = host;
            this.component = component;
            this.logLevel = host.GetComponentLogLevel(component);
            this.enabled = host.IsComponentEnabled(component);
            this.parameters = host.GetComponentParameters(component);
        }

        public string ComponentName
        {
            get
            {
                return component.ComponentName;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // The host is written before the cached field, so if SetComponentState throws, the
                // cached value still matches the host.
                host.SetComponentState(component, logLevel, value, parameters);
                enabled = value;
            }
        }

        public string LogLevel
        {
            get
            {
                return logLevel;
            }
            set
            {
                host.SetComponentState(component, value, enabled, parameters);
                logLevel = value;
            }
        }

        public string Paramters
        {
            get
            {
                return parameters;
            }
            set
            {
                host.SetComponentState(component, logLevel, enabled, value);
                parameters = value;
            }
        }
    }
}
