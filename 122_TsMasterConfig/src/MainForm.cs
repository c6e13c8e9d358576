/*
 * The main configuration window. It loads the configuration file, or the defaults when the file
 * does not exist. A tree of panels sits on the left and shows the selected panel on the right.
 * Every panel that has been shown is remembered. Save commits those panels in the order they were
 * first shown, then writes the whole state as indented XML. Panels never shown are not committed,
 * and the state keeps their values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TsMasterConfig
{
    /// <summary>
    /// The pages in a tree on the left, the selected page on the right. Save writes every page that
    /// was shown into the configuration and the configuration into its file; a page that refuses a
    /// field stops the save and the status line says why.
    /// </summary>
    public class MainForm : Form
    {
        private ConfigurationState configurationState;
        private string fileName;
        /// <summary>
        /// Holds each panel once, in the order it was first shown; these are the panels Save
        /// commits.
        /// </summary>
        private List<ConfigurationPanel> shownPanels = new List<ConfigurationPanel>();
        private ConfigurationTreeView treeView;
        private Panel panelHost;
        private Label statusLabel;

        public MainForm(string fileName)
        {
            this.fileName = fileName;
            if (File.Exists(fileName))
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                    configurationState = ConfigurationState.Load(reader);
            }
            else
                configurationState = ConfigurationState.LoadDefaults();

            Text = "webTime Server Configuration - " + Path.GetFileName(fileName);
            ClientSize = new System.Drawing.Size(600, 360);
            panelHost = new Panel { Name = "panelHost", Dock = DockStyle.Fill };
            treeView = new ConfigurationTreeView { Name = "treeView", Dock = DockStyle.Left, Width = 180, HideSelection = false };
            // The tree decides which panel belongs to a node, and a node without one leaves the
            // right side empty.
            treeView.AfterSelect += delegate { ShowPanel(treeView.SelectedConfigurationPanel); };
            statusLabel = new Label { Name = "statusLabel", Dock = DockStyle.Bottom, Height = 36 };
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Save", null, delegate { Save(this.fileName); });
            file.DropDownItems.Add("Save &As...", null, delegate { SaveAs(); });
            file.DropDownItems.Add("E&xit", null, delegate { Close(); });
            menu.Items.Add(file);
            Controls.Add(panelHost);
            Controls.Add(treeView);
            Controls.Add(statusLabel);
            Controls.Add(menu);
            MainMenuStrip = menu;
            // Runs last, after the controls are added, so the selection it sets can show a panel.
            treeView.Initialize(configurationState);
        }

        public ConfigurationState ConfigurationState
        {
            get { return configurationState; }
        }

        private void ShowPanel(ConfigurationPanel panel)
        {
            // Removing the old panel keeps it in shownPanels, so its edits are still committed on
            // save.
            panelHost.Controls.Clear();
            if (panel == null)
                return;
            if (!shownPanels.Contains(panel))
                shownPanels.Add(panel);
            panel.Dock = DockStyle.Fill;
            panelHost.Controls.Add(panel);
        }

        public bool Save(string fileName)
        {
            foreach (ConfigurationPanel panel in shownPanels)
            {
                try
                {
                    panel.CommitChanges();
                }
                catch (Exception ex)
                {
                    // The panel that failed is brought to the front. Panels committed before it
                    // have already written into the state, and the file is not written.
                    ShowPanel(panel);
                    statusLabel.Text = "Not saved: " + ex.Message;
                    return false;
                }
            }
            using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
                configurationState.Save(writer);
            // Remembered only on success, so after a Save As, Save writes to the new file.
            this.fileName = fileName;
            statusLabel.Text = "Saved " + fileName;
            return true;
        }

        private void SaveAs()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "webTime Server Configuration (*.xml)|*.xml";
                // Starts the dialog at the current file.
                dlg.FileName = fileName;
                if (dlg.ShowDialog() == DialogResult.OK)
                    Save(dlg.FileName);
            }
        }
    }
}
