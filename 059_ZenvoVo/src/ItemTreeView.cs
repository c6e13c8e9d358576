/*
 * Displays ItemContainer collections as a tree and loads child nodes only when needed. Assigning
 * RootItems clears and rebuilds the top level and selects its first node. Each node shows a
 * loading caption until its name arrives asynchronously; the view acts as the IInvocationScope, so
 * callbacks are queued onto the UI thread with BeginInvoke. Unloaded nodes get a MetaTreeNode
 * placeholder so they show an expander, and an asynchronous count of inline items removes it when
 * every reported count is zero. Expanding a node fills its tree children and inline collections
 * once, tracked by IsPopulated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PRITANEX.Shared.Items;
using System.Runtime.Remoting;

namespace ZenvoVo
{
	public class ItemTreeView : TreeView, IInvocationScope
	{
		private ItemContainerCollection rootItems;

		/// <summary>
		/// When true, items whose IsHidden equals TSBool true are left out; shown hidden items are
		/// coloured DodgerBlue.
		/// </summary>
		public bool HideHidden { get; set; }

		public ItemTreeView()
			: base()
		{
		}

		[System.ComponentModel.Browsable(false)]
		public ItemContainerCollection RootItems
		{
			get { return this.rootItems; }
			set
			{
				this.rootItems = value;
				this.RefreshTree();
			}
		}

		private void RefreshTree()
		{
			using (Logger.WriteTime("ItemTreeView.RefreshTree()"))
			{
				try
				{
					// BeginUpdate is paired with EndUpdate in the finally block so painting
					// resumes even if building fails.
					this.BeginUpdate();

					this.Nodes.Clear();

					using (Logger.WriteTime("ItemTreeView.CreateChildNodes()"))
					{
						// Depth 0 creates only the top level, each node with a placeholder.
						this.CreateChildNodes(this.Nodes, this.rootItems, 0);
					}

					if (this.Nodes.Count > 0)
					{
						this.SelectedNode = this.Nodes[0];
					}
				}
				finally
				{
					this.EndUpdate();
				}
			}
		}

		/// <summary>
		/// On first use the placeholder is cleared and children come from TreeChildren followed by
		/// every inline collection. Later calls descend into existing children while depthRemaining
		/// is above zero. For example, depth 1 fills each new child with its own children, and
		/// those grandchildren get placeholders.
		/// </summary>
		private void EnsureChildNodes(ItemTreeNode node, int depthRemaining)
		{
			if (!node.IsPopulated)
			{
				node.Nodes.Clear();

				this.CreateChildNodes(node.Nodes, node.Item.TreeChildren, depthRemaining);
				foreach (ItemContainerCollection ic in node.Item.InlineCollections)
				{
					this.CreateChildNodes(node.Nodes, ic, depthRemaining);
				}

				// Not reached when creation throws, so a later expand clears and retries.
				node.IsPopulated = true;
			}
			else
			{
				if (depthRemaining > 0)
				{
					foreach (ItemTreeNode childNode in node.Nodes)
					{
						this.EnsureChildNodes(childNode, depthRemaining - 1);
					}
				}
			}
		}
		private void EnsureMetaNode(ItemTreeNode node)
		{
			// Only items reporting CanHaveInlineItems get a placeholder and so an expand glyph.
			if (node.Item.CanHaveInlineItems)
			{
				node.Nodes.Add(new MetaTreeNode());
				node.Item.BeginGetInlineItemCount(this, delegate(object state, int resultIndex, int resultCount, object countObject)
				{
					ItemTreeNode itn = (ItemTreeNode)state;
					// Once the node has been populated, its first child is no longer a
					// MetaTreeNode and late results are ignored.
					MetaTreeNode mtn = itn.Nodes.Count > 0 ? (itn.Nodes[0] as MetaTreeNode) : null;
					int count = (int)countObject;

					if (mtn != null)
					{
						mtn.TotalCount += count;
						mtn.TotalReported += 1;

						// Counts from several results are summed, and the node is emptied only
						// after the last one arrives. For example, three results of 0, 0 and 0
						// clear it, while 0, 2 and 0 keep the expander.
						if (mtn.TotalReported == resultCount && mtn.TotalCount == 0)
						{
							itn.Nodes.Clear();
						}
					}
				}, node);
			}
		}
		
		private void CreateChildNodes(TreeNodeCollection nodeCollection, IEnumerable<ItemContainer> items, int depthRemaining)
		{
			if(items != null)
			{
				ItemTreeNode tn;
				foreach (ItemContainer ic in items)
				{
					if (!this.HideHidden || ic.Item.IsHidden != (TSValue)new TSBool(true))
					{
						tn = new ItemTreeNode(this, ic);
						nodeCollection.Add(tn);

						if (depthRemaining > 0)
						{
							this.EnsureChildNodes(tn, depthRemaining - 1);
						}
						else
						{
							EnsureMetaNode(tn);
						}
					}
				}
			}
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			try
			{
				try
				{
					this.BeginUpdate();

					using (Logger.WriteTime("OnBeforeExpand()"))
					{
						// Depth 0 gives each newly created child a placeholder rather than loading
						// it.
						this.EnsureChildNodes((ItemTreeNode)e.Node, 0);
					}
				}
				catch (OperationAbortedException)
				{

				}
			}
			finally
			{
				this.EndUpdate();
			}

			base.OnBeforeExpand(e);
		}

		public class ItemTreeNode : TreeNode
		{
			private ItemContainer item;
			private bool populated;

			public ItemTreeNode(IInvocationScope scope, ItemContainer item)
				: base()
			{
				this.item = item;

				this.ToolTipText = item.ParentCollection.Caption;
				// The loading label remains until BeginGetName reports the name through the view's
				// scope.
				this.Text = LocalizedStrings.LabelLoading;
				this.ForeColor = item.Item.IsHidden == (TSValue)new TSBool(true) ? Color.DodgerBlue : Control.DefaultForeColor;

				item.BeginGetName(scope, delegate(object state, int index, int count, object name)
				{
					this.Text = (string)name;
				}, null);
			}

			private void SetName(object state, object name)
			{
				if (this.IsVisible)
				{
					this.Text = (string)name;
				}
			}


			public ItemContainer Item
			{
				get { return this.item; }
			}
			[System.ComponentModel.Browsable(false)]
			public bool IsPopulated
			{
				get { return this.populated; }
				set { this.populated = value; }
			}
		}
		public class MetaTreeNode : TreeNode
		{
			public int TotalReported { get; set; }
			public int TotalCount { get; set; }
		}

		#region IInvocationScope Members

		/// <summary>
		/// Enter and Leave bracket an invocation with BeginUpdate and EndUpdate to hold off
		/// repainting.
		/// </summary>
		void IInvocationScope.Enter()
		{
			this.BeginUpdate();
		}

		void IInvocationScope.Leave()
		{
			this.EndUpdate();
		}

		void IInvocationScope.InvokeCallback(Delegate callback)
		{
			// BeginInvoke queues the callback on the control's UI thread without waiting for it.
			this.BeginInvoke(callback);
		}

		#endregion
	}
}
