/*
 * Builds the tree of pages in the configuration window. Each page pairs a caption and an image key
 * with a panel bound to the shared ConfigurationState. GetConfigPages yields the fixed pages in
 * display order and ends with a Hosts page that has one sub-page per host. The Hosts page listens
 * to the state's HostsUpdated event to keep its per-host list in step and raises SubPagesChanged
 * when that list grows or shrinks. Editing a host only raises PageChanged on that host's page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using LanvoTo.Config;
using System.Windows.Forms;

namespace TsMasterConfig
{
    public abstract class ConfigurationPage
    {
        /// <summary>
        /// Each enumeration creates new pages and panels, so callers should enumerate once and keep
        /// the result. The panel types are created by reflection and need a public parameterless
        /// constructor.
        /// </summary>
        public static IEnumerable<ConfigurationPage> GetConfigPages(ConfigurationState masterConfiguration)
        {
            yield return new BasicConfigurationPage(masterConfiguration, "About", typeof(AboutConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Installation", typeof(InstallationConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Logging", typeof(LoggingConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Licensing", typeof(LicenseConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Database", typeof(DatabaseConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Mail", typeof(MailConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Logo", typeof(LogoConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Import", typeof(ImportConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Export", typeof(ExportConfigurationPanel));
            yield return new BasicConfigurationPage(masterConfiguration, "Tools", typeof(ToolsConfigurationPanel));
            yield return new MachineListConfigurationPage(masterConfiguration);
        }
        public abstract ConfigurationPanel GetConfigPanel();

        public abstract string Text { get; }
        public abstract string ImageKey { get; }

        protected ConfigurationState configurationState;

        protected ConfigurationPage(ConfigurationState configurationState)
        {
            this.configurationState = configurationState;
        }
        
        /// <summary>
        /// These defaults make a leaf page: it has no sub-pages, and its event accessors throw
        /// handlers away, so they never fire.
        /// </summary>
        public virtual IEnumerable<ConfigurationPage> SubPages { get{ yield break; } }
        public virtual event EventHandler SubPagesChanged { add{} remove{} }
        public virtual event EventHandler PageChanged { add{} remove{} }
    }
    
    public class BasicConfigurationPage : ConfigurationPage
    {
        string text;
        ConfigurationPanel configPanel;
        public BasicConfigurationPage(ConfigurationState configurationState, string text, Type configPanelType)
            : base(configurationState)
        {
            this.text = text;
            // The panel is built once here, and every GetConfigPanel call returns this same
            // instance.
            configPanel = (ConfigurationPanel)Activator.CreateInstance(configPanelType);
            configPanel.SetMasterConfiguration(configurationState);
        }
        public override string Text { get { return this.text; } }
        /// <summary>
        /// The caption also serves as the image key, so each image is looked up under the page
        /// caption, for example "Logging".
        /// </summary>
        public override string ImageKey { get { return this.text; } }
        public override ConfigurationPanel GetConfigPanel()
        {
            return configPanel;
        }
    }
    
    public class MachineListConfigurationPage : ConfigurationPage
    {
        MachineListConfigurationPanel masterConfigPanel;

        public MachineListConfigurationPage(ConfigurationState configurationState)
            : base(configurationState)
        {
            masterConfigPanel = new MachineListConfigurationPanel();
            masterConfigPanel.SetMasterConfiguration(configurationState);
            // Pages are made in the order of configurationState.Hosts, which keeps list positions
            // aligned with the indexes carried by HostsUpdated events.
            foreach (Host srv in configurationState.Hosts)
            {
                machines.Add(new MachineConfigurationPage(configurationState, srv));
            }
            // Subscribing after the first fill means later host changes reach this page only as
            // events.
            configurationState.HostsUpdated += new HostsUpdatedEventHandler(masterConfiguration_HostsUpdated);
        }

        void masterConfiguration_HostsUpdated(object sender, HostsUpdatedEventArgs e)
        {
            // Add appends the page, so the new host is expected to be last. Remove and Updated use
            // e.Index directly against the list. For example, removing the second of three hosts
            // gives Index 1 and leaves the pages for the first and third.
            switch(e.Change)
            {
                case HostChange.Add:
                    machines.Add(new MachineConfigurationPage(configurationState, e.Host));
                    break;
                case HostChange.Remove:
                    machines.RemoveAt(e.Index);
                    break;
                case HostChange.Updated:
                    // Updated returns early because the set of sub-pages has not changed and only
                    // that page's caption may differ. So it raises PageChanged instead of
                    // SubPagesChanged.
                    machines[e.Index].OnMachineChanged();
                    return;
            }
            // Signal that the machines have been updated.
            if (HostsUpdated != null)
                HostsUpdated(this, EventArgs.Empty);
        }

        public override string Text { get { return "Hosts"; } }
        public override string ImageKey { get { return "Machines"; } }
       
        private event EventHandler HostsUpdated;

        /// <summary>
        /// SubPagesChanged is forwarded to the private HostsUpdated event, which fires after every
        /// Add or Remove.
        /// </summary>
        public override event EventHandler SubPagesChanged
        {
            add { HostsUpdated += value; }
            remove { HostsUpdated -= value; }
        }


        List<MachineConfigurationPage> machines = new List<MachineConfigurationPage>();

        public override IEnumerable<ConfigurationPage> SubPages
        {
            // This yields from the live list, so an enumeration that is running while a host is
            // added or removed throws InvalidOperationException.
            get { foreach (var machine in machines) yield return machine; }
        }

        public override ConfigurationPanel GetConfigPanel()
        {
            return masterConfigPanel;
        }
    }

    public class MachineConfigurationPage : ConfigurationPage
    {
        Host host;
        MachineConfigurationPanel configPanel;
        public MachineConfigurationPage(ConfigurationState masterConfiguration, Host host)
            : base(masterConfiguration)
        {
            this.host = host;
            configPanel = new MachineConfigurationPanel(host);
            configPanel.SetMasterConfiguration(masterConfiguration);
        }
        public void OnMachineChanged()
        {
            if(nameChanged != null)
                nameChanged(this, EventArgs.Empty);
        }
        private event EventHandler nameChanged;
        public override event EventHandler PageChanged
        {
            add { nameChanged += value; }
            remove { nameChanged -= value; }
        }
        /// <summary>
        /// The caption is read from the host on every call, so after PageChanged it shows the
        /// current name.
        /// </summary>
        public override string Text { get { return host.Name; } }
        public override string ImageKey { get { return "Machine"; } }
        public override ConfigurationPanel GetConfigPanel()
        {
            return configPanel;
        }
    }
}
