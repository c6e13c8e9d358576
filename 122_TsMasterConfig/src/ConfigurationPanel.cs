using System;
using System.Windows.Forms;

namespace TsMasterConfig
{
    /// <summary>
    /// Base of the program's pages: holds the configuration being edited, fills the controls when it
    /// is set and writes them back when the main form commits the page.
    /// </summary>
    public class ConfigurationPanel : UserControl
    {
        private ConfigurationState configurationState;

        public event EventHandler ValueChanged;

        public ConfigurationState ConfigurationState
        {
            get { return configurationState; }
        }

        public void SetMasterConfiguration(ConfigurationState configurationState)
        {
            this.configurationState = configurationState;
            OnConfigurationStateChanged();
        }

        /// <summary>
        /// Writes the controls into the configuration; a field the page cannot read throws.
        /// </summary>
        public void CommitChanges()
        {
            OnCommitChanges();
        }

        protected virtual void OnConfigurationStateChanged()
        {
        }

        protected virtual void OnCommitChanges()
        {
        }

        protected void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }
    }
}
