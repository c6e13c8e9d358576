/*
 * Shows a caption label above an ItemTreeView, with an action toolbar docked below and a
 * right-click context menu. It exposes the current selection through IItemSelector. SetItemSource
 * stores an ItemDescription and rebuilds the tree's roots from it, and RefreshView rebuilds in the
 * same way and then walks an item's path to expand and reselect its node. Every selection change,
 * right-click reselect and toolbar or menu action first raises SelectedItemChanging, and any
 * handler can cancel it. A completed selection raises SelectedItemsChanged and then
 * SelectedItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PRITANEX.Shared.Items;
using System.Runtime.Remoting;
using System.Security.Principal;

namespace ZenvoVo
{
    public class ItemTreeEditor : UserControl, IItemSelector
	{
		private Label captionLabel;
		private ItemTreeView tree;
		/// <summary>
		/// Source of the caption and root items; null means an empty view.
		/// </summary>
		private ItemDescription baseDescription;
		private ItemActionToolbar actionToolbar;
		private ItemActionContextMenu contextMenu;
		
		public event SelectedItemChangedEventHandler SelectedItemChanged;
		public event SelectedItemChangingEventHandler SelectedItemChanging;
		public event ActionExecutedEventHandler ActionExecuted;

		public ItemTreeEditor()
		{
			this.InitializeControl();
		}

		private void InitializeControl()
		{
			TableLayoutPanel treePanel = new TableLayoutPanel();
			treePanel.Margin = Padding.Empty;
			treePanel.ColumnCount = 1;
			treePanel.RowCount = 2;
			treePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
			treePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			treePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			treePanel.Dock = DockStyle.Fill;
			captionLabel = new Label();
			captionLabel.Dock = DockStyle.Fill;
			captionLabel.Font = new Font("Segoe UI", 12F);
			captionLabel.BackColor = Color.DarkGray;
			captionLabel.ForeColor = Color.White;
			captionLabel.TextAlign = ContentAlignment.MiddleLeft;
			captionLabel.AutoEllipsis = true;
			captionLabel.Margin = new Padding(6, 3, 1, 0);
			treePanel.Controls.Add(captionLabel);
			treePanel.SetRow(captionLabel, 0);
			treePanel.SetColumn(captionLabel, 0);
			tree = new ItemTreeView();
			tree.Dock = DockStyle.Fill;
			tree.Margin = new Padding(6, 0, 1, 0);
			tree.AfterSelect += new TreeViewEventHandler(tree_AfterSelect);
			tree.BeforeSelect += new TreeViewCancelEventHandler(tree_BeforeSelect);
			tree.NodeMouseClick += new TreeNodeMouseClickEventHandler(tree_NodeMouseClick);
			tree.HideSelection = false;
			treePanel.Controls.Add(tree);
			treePanel.SetRow(tree, 1);
			treePanel.SetColumn(tree, 0);
			// Toolbar and context menu both receive this control as their selector and share one
			// ActionExecuted handler.
			this.actionToolbar = new ItemActionToolbar(this);
			this.actionToolbar.ActionExecuted += new ActionExecutedEventHandler(actionToolbar_ActionExecuted);
			this.actionToolbar.Dock = DockStyle.Bottom;
			this.actionToolbar.Padding = new Padding(6, 0, 1, 3);
			this.contextMenu = new ItemActionContextMenu(this);
			this.contextMenu.ActionExecuted += new ActionExecutedEventHandler(actionToolbar_ActionExecuted);

			this.Controls.Add(treePanel);
			this.Controls.Add(actionToolbar);
		}

		public void RefreshView(ItemContainer sourceItem)
		{
			ItemContainer item = sourceItem;
			// Each pop is matched against the current level of nodes and descends into the match.
			// The stack must therefore yield ancestors from the top level down, and a pop with no
			// match leaves the search at the same level.
			Stack<ItemContainer> path = item.Path;

			RefreshViewInternal();

			TreeNodeCollection nodes = tree.Nodes;
			ItemTreeView.ItemTreeNode node = null;

			// A new item that carries a Name value may also be found by comparing node names with
			// that value, and the first name match ends the walk.
			if (sourceItem.IsNew && sourceItem.Item.ValueList.ContainsKey("Name"))
			{
				bool foundMatch = false;
				while (item != null)
				{
					foreach (ItemTreeView.ItemTreeNode nTreeNode in nodes)
					{
						if (nTreeNode.Item.Name == sourceItem.Item.ValueList["Name"].ToString())
						{
							nTreeNode.Expand();
							node = nTreeNode;
							nodes = nTreeNode.Nodes;
							foundMatch = true;
							break;
						}
						else if (nTreeNode.Item == item)
						{
							nTreeNode.Expand();
							node = nTreeNode;
							nodes = nTreeNode.Nodes;
							break;
						}
					}
					// The pop happens after the level is scanned, so the first pass compares
					// against sourceItem itself rather than the top of the path, and a last pass,
					// after the path is used up, looks for it below its parent.
					item = path.Count > 0 ? path.Pop() : null;
					if (foundMatch)
					{
						break;
					}
				}
			}
			else
			{
				while (path.Count > 0)
				{
					item = path.Pop();
					foreach (ItemTreeView.ItemTreeNode nTreeNode in nodes)
					{
						if (nTreeNode.Item == item)
						{
							nTreeNode.Expand();
							node = nTreeNode;
							nodes = nTreeNode.Nodes;
							break;
						}
					}
				}
			}

			// Selecting the found node goes through the tree's BeforeSelect and AfterSelect
			// handlers, which raise the selection events.
			if (node != null)
			{
				tree.SelectedNode = node;
				return;
			}
			else
			{
				// With no matching node, listeners are told directly that the selection is now the
				// first root item, or null for an empty tree.
				if (SelectedItemsChanged != null)
				{
					SelectedItemsChanged(this, EventArgs.Empty);
				}
				if (tree.Nodes.Count == 0)
				{
					this.RaiseSelectedItemChangedEvent(null);
				}
				else
				{
					this.RaiseSelectedItemChangedEvent(((ItemTreeView.ItemTreeNode)tree.Nodes[0]).Item);
				}
			}
		}

		/// <summary>
		/// A cancelled SelectedItemChanging suppresses the forwarded action, and the original
		/// sender is passed on unchanged.
		/// </summary>
		private void actionToolbar_ActionExecuted(object sender, ActionExecutedEventArgs args)
		{
			bool cancel;
			this.RaiseSelectedItemChangingEvent(out cancel);

			if(cancel)
			{
				return;
			}


			if(this.ActionExecuted != null)
			{
				ActionExecuted(sender, args);
			}
		}

		private void tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node != null && e.Button == MouseButtons.Right)
			{
				// Right-clicking another node asks for permission and then selects it. Setting
				// SelectedNode also runs tree_BeforeSelect, so listeners see SelectedItemChanging
				// twice for one click.
				if (this.tree.SelectedNode != e.Node)
				{
					bool cancel;
					this.RaiseSelectedItemChangingEvent(out cancel);

					if (cancel)
					{
						return;
					}

					this.tree.SelectedNode = e.Node;
				}


				this.contextMenu.Show(this.tree, e.Location);
			}
		}

		private void tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			bool cancel;
			this.RaiseSelectedItemChangingEvent(out cancel);

			// Cancelling keeps the tree on its current node.
			e.Cancel = cancel;
		}

		private void tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			using(Logger.WriteTime("ItemTreeEditor.tree_AfterSelect()"))
			{
				ItemTreeView.ItemTreeNode titn = (ItemTreeView.ItemTreeNode)e.Node;

				if(this.SelectedItemsChanged != null)
				{
					this.SelectedItemsChanged(this, EventArgs.Empty);
				}

				RaiseSelectedItemChangedEvent(titn.Item);
			}
		}

		public void SetHideHidden(bool hide)
		{
			this.tree.HideHidden = hide;
		}

		/// <summary>
		/// Assigning RootItems selects the first node when one exists, and that selection reports
		/// itself, so only an empty tree needs the explicit null notification.
		/// </summary>
		public void SetItemSource(ItemDescription description)
		{
			this.baseDescription = description;
			this.RefreshViewInternal();

			if (this.tree.Nodes.Count == 0)
			{
				this.RaiseSelectedItemChangedEvent(null);
			}

			if(this.SelectedItemsChanged != null)
			{
				this.SelectedItemsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Setting RootItems rebuilds the whole tree, so any expansion and selection are lost until
		/// RefreshView restores them.
		/// </summary>
		private void RefreshViewInternal()
		{
			if (this.baseDescription != null)
			{
				this.captionLabel.Text = this.baseDescription.Caption;
				this.tree.RootItems = ItemContainerCollection.FromDescription(this.baseDescription);
			}
			else
			{
				this.captionLabel.Text = string.Empty;
				this.tree.RootItems = null;
			}
		}

		protected void RaiseSelectedItemChangedEvent(ItemContainer item)
		{
			if(this.SelectedItemChanged != null)
			{
				this.SelectedItemChanged(this, new SelectedItemChangedEventArgs(item));
			}
		}
		/// <summary>
		/// Cancel stays false when no handler is attached. All handlers share one args object, so
		/// the last handler to set Cancel decides.
		/// </summary>
		protected void RaiseSelectedItemChangingEvent(out bool cancel)
		{
			cancel = false;

			if(this.SelectedItemChanging != null)
			{
				SelectedItemChangingEventArgs eventArgs = new SelectedItemChangingEventArgs();
				this.SelectedItemChanging(this, eventArgs);
				cancel = eventArgs.Cancel;
			}
		}

		#region IItemSelector Members

		/// <summary>
		/// Yields at most one item, since the tree holds a single selected node.
		/// </summary>
		public IEnumerable<ItemContainer> SelectedItems
		{
			get 
			{
				if(this.tree.SelectedNode != null)
				{
					yield return ((ItemTreeView.ItemTreeNode)this.tree.SelectedNode).Item;
				}
			}
		}
		public ItemContainer SelectedOrNull
		{
			get
			{
				if (this.tree.SelectedNode != null)
				{
					return ((ItemTreeView.ItemTreeNode)this.tree.SelectedNode).Item;
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Returns the siblings of the selected node, including itself, or the root nodes when
		/// nothing is selected or the selection is at the top level.
		/// </summary>
		public IEnumerable<ItemContainer> AllItems
		{
			get
			{
				if (this.tree.SelectedNode != null && this.tree.SelectedNode.Parent != null)
				{
					foreach (ItemTreeView.ItemTreeNode node in tree.SelectedNode.Parent.Nodes)
					{
						yield return node.Item;
					}
				}
				else
				{
					foreach (ItemTreeView.ItemTreeNode node in this.tree.Nodes)
					{
						yield return node.Item;
					}
				}
			}
		}
		/// <summary>
		/// Returns the same node as SelectedOrNull.
		/// </summary>
		public ItemContainer NewItemSource
		{
			get
			{
				if (this.tree.SelectedNode != null)
				{
					return ((ItemTreeView.ItemTreeNode)this.tree.SelectedNode).Item;
				}
				else
				{
					return null;
				}
			}
		}

		public event EventHandler SelectedItemsChanged;

		/// <summary>
		/// With nothing selected, only New actions from the root collection are offered, and only
		/// those whose first construction relation has no list relations; any other group yields
		/// null. With a selection, the actions come from the selected item's parent collection.
		/// </summary>
		public IEnumerable<ActionContainer> GetActions(ActionDescription.ActionGroup group)
		{
			if (this.tree.SelectedNode == null)
			{
				if(this.tree.RootItems != null && group == ActionDescription.ActionGroup.New)
				{
					List<ActionContainer> acs = new List<ActionContainer>();
					foreach (ActionContainer ac in this.tree.RootItems.GetActions(group))
					{
						if (ac.Action.ConstructionRelations.Count > 0 && ac.Action.ConstructionRelations[0].ListRelations.Count == 0)
						{
							acs.Add(ac);
						}
					}

					return acs;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return ((ItemTreeView.ItemTreeNode)this.tree.SelectedNode).Item.ParentCollection.GetActions(group);
			}
		}
		/// <summary>
		/// The enumerator is already advanced to the first construction relation when it is handed
		/// on. An action without construction relations produces null.
		/// </summary>
		public ItemContainer ActionNew(ActionContainer action)
		{
			IEnumerator<ConstructionRelation> enumerator = action.Action.ConstructionRelations.GetEnumerator();

			if (enumerator.MoveNext())
			{
				NewItemContainerCollection ict = new NewItemContainerCollection(null, enumerator);
				return ict.SingleOrNull;
			}
			else
			{
				return null;
			}
		}

		#endregion
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		private ItemContainer item;

		public SelectedItemChangedEventArgs(ItemContainer item)
			: base()
		{
			this.item = item;
		}

		public ItemContainer Item
		{
			get { return item; }		
		}
	}
	public class SelectedItemChangingEventArgs : EventArgs
	{
		private bool cancel;

		public SelectedItemChangingEventArgs()
			: base()
		{
		}

		/// <summary>
		/// Handlers set this to veto the pending selection change or action.
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
