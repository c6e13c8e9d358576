/*
 * Shows the configuration pages as a tree and keeps it in step with them. Initialize builds nodes
 * recursively from the top-level pages, stores each page in its node's Tag and in a page-to-node
 * map, and subscribes to the page's change events. When a page reports new sub-pages, its child
 * nodes are torn down and rebuilt. When a page's text or image changes, only its own node is
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TsMasterConfig
{
    /// <summary>
    /// A tree view that displays the configuration panels.
    /// </summary>
    public class ConfigurationTreeView : TreeView
    {
        Dictionary<ConfigurationPage, TreeNode> configPageIndex = new Dictionary<ConfigurationPage, TreeNode>();

        /// <summary>
        /// Initializes the tree view with the specified master configuration.
        /// </summary>
        /// <param name="masterConfiguration">The global configuration settings.</param>
        public void Initialize(ConfigurationState masterConfiguration)
        {
            foreach (ConfigurationPage nodePage in ConfigurationPage.GetConfigPages(masterConfiguration))
                CreateTreeNode(nodePage, this.Nodes);

            ExpandAll();
        }

        /// <summary>
        /// Gets or sets the selected configuration panel.
        /// </summary>
        public ConfigurationPanel SelectedConfigurationPanel
        {
            get
            {
                // With nothing selected there is no panel. Otherwise the selected node's Tag is
                // expected to hold the ConfigurationPage set in CreateTreeNode.
                if (this.SelectedNode == null)
                    return null;

                ConfigurationPage configPage = (ConfigurationPage)this.SelectedNode.Tag;

                return configPage.GetConfigPanel();
            }
        }

        private void CreateTreeNode(ConfigurationPage configPage, TreeNodeCollection parent)
        {
            TreeNode node = new TreeNode();

            node.Text = configPage.Text;
            node.ImageKey = node.SelectedImageKey = configPage.ImageKey;
            node.Tag = configPage;

            parent.Add(node);
            // The map lets the event handlers find a node from the page that raised the event.
            configPageIndex[configPage] = node;

            // Every node, at any depth, gets both handlers; RemoveTreeChildren detaches them again
            // when the subtree is rebuilt.
            configPage.SubPagesChanged += new EventHandler(configPage_SubPagesChanged);
            configPage.PageChanged += new EventHandler(configPage_PageChanged);

            foreach (ConfigurationPage page in configPage.SubPages)
                CreateTreeNode(page, node.Nodes);
        }

        private void RemoveTreeChildren(TreeNode treeNode)
        {
            // Walks children backwards so that RemoveAt does not shift indexes still to be
            // visited. Each child's own children are cleared first, so handlers are detached
            // across the whole subtree.
            for (int index = treeNode.Nodes.Count - 1; index >= 0; index--)
            {
                RemoveTreeChildren(treeNode.Nodes[index]);

                ConfigurationPage configPage = (ConfigurationPage)treeNode.Nodes[index].Tag;

                // Ensure we no longer attempt to notify these config pages
                configPage.SubPagesChanged -= new EventHandler(configPage_SubPagesChanged);
                configPage.PageChanged -= new EventHandler(configPage_PageChanged);

                // Remove from tree
                treeNode.Nodes.RemoveAt(index);
            }
        }

        private void configPage_SubPagesChanged(object sender, EventArgs e)
        {
            ConfigurationPage page = (sender as ConfigurationPage);
            TreeNode node = null;

            // Senders that are not pages, and pages missing from the map, are ignored. Only the
            // children are rebuilt; the node for the page itself stays in place.
            if (page != null && configPageIndex.TryGetValue(page, out node))
            {
                RemoveTreeChildren(node);

                foreach (ConfigurationPage childPage in page.SubPages)
                    CreateTreeNode(childPage, node.Nodes);
            }
        }

        private void configPage_PageChanged(object sender, EventArgs e)
        {
            ConfigurationPage page = (sender as ConfigurationPage);
            TreeNode node = null;

            if (page != null && configPageIndex.TryGetValue(page, out node))
            {
                node.Text = page.Text;
                node.ImageKey = page.ImageKey;
            }
        }
    }
}
