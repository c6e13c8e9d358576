/*
 * Builds and manages the panel of editors shown for one selected item and tracks unsaved edits
 * across them. Setting ItemDetailEditor.Item builds a new EditorPanel holding a SingleItemEditor
 * for the item itself, wrapped in a one-item NewItemContainerCollection, then editors for each
 * inline detail collection, descending recursively through single-valued details. Each ItemEditor
 * stacks its child controls downward and grows its own height to fit them; value edits mark it
 * dirty, and EditorPanel combines those flags. Action events bubble from an editor's toolbar
 * through ItemEditor and ItemDetailEditor, where deletes ask to discard pending edits and saves
 * clear dirty flags, before reaching outside subscribers.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	/// <summary>
	/// Bundles an action with the item, description and relations it applies to; the values are
	/// fixed at construction and only exposed through getters.
	/// </summary>
	public class ActionContainer
	{
		private ItemContainer sourceItem;
		private ItemDescription itemDescription;
		private ActionDescription action;
		private IEnumerable<Relation> sourceRelations;

		public ActionContainer(ItemContainer sourceItem, ItemDescription itemDescription, IEnumerable<Relation> sourceRelations, ActionDescription action)
		{
			this.sourceItem = sourceItem;
			this.itemDescription = itemDescription;
			this.sourceRelations = sourceRelations;
			this.action = action;
		}

		public ItemContainer SourceItem
		{
			get { return sourceItem; }
		}

		public ItemDescription ItemDescription
		{
			get { return itemDescription; }
		}

		public  ActionDescription Action
		{
			get { return action; }
		}

		public IEnumerable<Relation> SourceRelations
		{
			get { return sourceRelations; }
		}
	}

	public class ItemDetailEditor : UserControl
	{
		private ItemContainer item;

		private EditorPanel lastPanel;
		private EditorPanel currentPanel;
		private Dictionary<ItemContainerCollection, EditorPanel> panels = new Dictionary<ItemContainerCollection, EditorPanel>();

		public event ActionExecutedEventHandler ActionExecuted;
		public event ConfirmItemDiscardEventHandler ConfirmDiscard;

		public ItemDetailEditor()
		{
		}

		[System.ComponentModel.Browsable(false)]
		public ItemContainer Item
		{
			get { return item; }
			// Every assignment rebuilds the whole panel, even when the same item is set again.
			set
			{
				item = value;
				RefreshView();
			}
		}

		public bool ConfirmItemChange()
		{
			// Asks subscribers only when there are unsaved edits; with no panel or a clean panel
			// the change is allowed straight away.
			if (this.currentPanel != null && this.currentPanel.HasPendingChanges())
			{
				ConfirmItemDiscardEventHandler handler = this.ConfirmDiscard;
				if (handler != null)
				{
					ConfirmItemDiscardEventArgs eventArgs = new ConfirmItemDiscardEventArgs();
					handler(this, eventArgs);
					// A handler that leaves DiscardChanges false vetoes the change and the edits
					// stay in place.
					if (!eventArgs.DiscardChanges)
					{
						// Either cancel or save
						return false;
					}
				}

				// Reached when a handler agreed or when no handler is subscribed, so without
				// subscribers pending edits are dropped silently.
				this.currentPanel.DiscardPendingChanges();
			}

			return true;
		}

		public void FormClosingEvent(object sender, FormClosingEventArgs e)
		{
			// Meant to be wired to a form's FormClosing event; a veto from ConfirmItemChange keeps
			// the form open.
			if (!this.ConfirmItemChange())
			{
				e.Cancel = true;
			}
		}

		public bool HasPendingChanges
		{
			get
			{
				if (this.currentPanel == null)
				{
					return false;
				}

				return this.currentPanel.HasPendingChanges();
			}
		}

		private void RefreshView()
		{
			using (Logger.WriteTime("ItemDetailEditor.RefreshView()"))
			{
				try
				{
					if (this.ParentForm != null)
					{
						// Layout is suspended for the whole rebuild and resumed in finally, so an
						// exception while building editors still restores layout.
						this.ParentForm.SuspendLayout();
					}

					lastPanel = currentPanel;

					if (this.item != null)
					{
						// We are entering a new item, create a new panel and populate
						currentPanel = new EditorPanel();
						currentPanel.Dock = DockStyle.Fill;
						currentPanel.AutoScroll = true;
						// The new panel stays hidden until it is fully populated, then is shown in
						// the same step that hides and disposes the old one.
						currentPanel.Visible = false;
						this.Controls.Add(currentPanel);

						CreateSingleItemEditor(currentPanel, this.item);
					}
					else
					{
						currentPanel = null;
					}

					// Reference comparison: when both panels are null nothing is shown or disposed
					// here.
					if (!object.ReferenceEquals(lastPanel, currentPanel))
					{
						if (currentPanel != null)
						{
							currentPanel.Visible = true;
						}

						if (lastPanel != null)
						{
							lastPanel.Visible = false;
							lastPanel.Dispose();
						}
					}

					// Remove and possible dispose of all unreached controls
					for (int i = this.Controls.Count - 1; i >= 0; i--)
					{
						Control control = this.Controls[i];
						// Sweeps every child except the current panel, including the old panel
						// already disposed above, so the control ends with at most one child.
						if (!object.ReferenceEquals(currentPanel, control))
						{
							this.Controls.RemoveAt(i);
							control.Dispose();
						}
					}
				}
				finally
				{
					if (this.ParentForm != null)
					{
						this.ParentForm.ResumeLayout();
					}
				}
			}
		}

		private void CreateSingleItemEditor(EditorPanel panel, ItemContainer item)
		{
			using (Logger.WriteTime("ItemDetailEditor.CreateSingleItemEditor()"))
			{
			    // The item is wrapped in a single-item collection built from its parent
			    // collection's source, description and relations, because editors take a
			    // collection rather than an item.
			    NewItemContainerCollection coll = new NewItemContainerCollection(
			        item.ParentCollection.Source,
			        item.ParentCollection.Description,
			        item.ParentCollection.SourceRelations,
			        item);

			    if (coll.HasVisibleValues)
				{
					SingleItemEditor editor = new SingleItemEditor();
					editor.ActionExecuted += this.editor_ActionExecuted;
					editor.Items = coll;
					panel.AddEditor(editor);
				}

				// Detail editors are added after the main one, so they appear beneath it on the
				// panel.
				CreateDetailEditor(panel, item);
			}
		}

		private void CreateDetailEditor(EditorPanel panel, ItemContainer item)
		{
			using (Logger.WriteTime("ItemDetailEditor.CreateDetailEditor()"))
			{
				foreach (ItemContainerCollection coll in item.InlineDetailCollections)
				{
					ItemEditor editor = null;

					if (coll.HasVisibleValues)
					{
						// A collection that is not IsMany gets a SingleItemEditor; one that is
						// gets a MultiItemEditor.
						if (!coll.IsMany)
						{
							editor = new SingleItemEditor();
						}
						else
						{
							editor = new MultiItemEditor();
						}

						editor.ActionExecuted += this.editor_ActionExecuted;
						editor.Items = coll;
						panel.AddEditor(editor);
					}

					if (!coll.IsMany)
					{
						// Prefers the editor's SingleOrNull, which a SingleItemEditor sets from
						// the collection when Items is assigned; the collection's own value is
						// used when no editor was created because nothing is visible.
						ItemContainer detail = (editor != null) ? editor.SingleOrNull : coll.SingleOrNull;
						if (detail != null)
						{
							// Recursion only follows single-valued details; many-valued
							// collections stop the descent. All editors land on the same panel in
							// depth-first order.
							CreateDetailEditor(panel, detail);
						}
					}
				}
			}
		}

		private void editor_ActionExecuted(object sender, ActionExecutedEventArgs e)
		{
			// A delete goes ahead only after ConfirmItemChange succeeds; with no panel or a vetoed
			// discard the event is swallowed and not forwarded.
			if (e.Action.Group == ActionDescription.ActionGroup.Delete)
			{
				if (this.currentPanel != null && this.ConfirmItemChange())
				{
					// Calls DiscardPendingChanges even when ConfirmItemChange already did so; it
					// also sets the flag that makes HasPendingChanges report false from now on.
					this.currentPanel.DiscardPendingChanges();
				}
				else
				{
					return;
				}
			}

			if (e.Action.Group == ActionDescription.ActionGroup.Save)
			{
				// Tells each dirty editor it was saved, which clears its dirty flag.
				this.currentPanel.PanelSaved();
			}

			if (this.ActionExecuted != null)
			{
				// Forwards the original sender, so subscribers see the editor's toolbar rather
				// than this control.
				this.ActionExecuted(sender, e);
			}
		}
	}

	public class ConfirmItemDiscardEventArgs : EventArgs
	{
		public bool DiscardChanges { get; set; }
	}

	public class EditorPanel : UserControl
	{
		/// <summary>
		/// Once set, HasPendingChanges reports false regardless of editor state until SetItem
		/// clears it.
		/// </summary>
		private bool discardChanges = false;
		private Dictionary<ItemContainerCollection, ItemEditor> editors = new Dictionary<ItemContainerCollection, ItemEditor>();

		public EditorPanel()
		{
		}

		public void AddEditor(ItemEditor editor)
		{
			// Dictionary.Add throws ArgumentException if an editor is already registered for an
			// equal collection.
			editors.Add(editor.Items, editor);
			editor.Dock = DockStyle.Top;
			editor.DockPadding.Bottom = 4;

			this.Controls.Add(editor);
			// Moving each new editor to child index 0 makes top-docked editors stack downward in
			// the order they are added.
			this.Controls.SetChildIndex(editor, 0);
		}

		public bool HasPendingChanges()
		{
			if (!this.discardChanges)
			{
				foreach (ItemEditor editor in editors.Values)
				{
					if (editor.IsDirty)
					{
						return true;
					}
				}
			}

			return false;
		}

		public void PanelSaved()
		{
			foreach (ItemEditor editor in editors.Values)
			{
				if (editor.IsDirty)
				{
					editor.OnItemsSaved();
				}
			}
		}

		public void DiscardPendingChanges()
		{
			this.discardChanges = true;

			foreach (ItemEditor editor in editors.Values)
			{
				if (editor.IsDirty)
				{
					// Only dirty editors are reset; clean ones keep their values.
					editor.ItemReset();
				}
			}
		}

		public void SetItem(ItemContainer item)
		{
			// Clears the discard flag so edits on the newly shown item count as pending again.
			this.discardChanges = false;

            NewItemContainerCollection coll = new NewItemContainerCollection(
			    item.ParentCollection.Source,
			    item.ParentCollection.Description,
			    item.ParentCollection.SourceRelations,
			    item);

            if (coll.HasVisibleValues)
			{
				// The indexer needs an editor registered under a collection equal to this newly
				// built one, otherwise it throws KeyNotFoundException.
				editors[coll].Items = coll;
			}

			this.SetDetailItem(item);
		}

		/// <summary>
		/// Walks the same tree as CreateDetailEditor, reassigning collections to existing editors
		/// instead of creating new ones.
		/// </summary>
		private void SetDetailItem(ItemContainer item)
		{
			foreach (ItemContainerCollection coll in item.InlineDetailCollections)
			{
				if (coll.HasVisibleValues)
				{
					editors[coll].Items = coll;
				}

				if (!coll.IsMany)
				{
					ItemEditor editor;
					// TryGetValue is used here because a collection without visible values has no
					// editor.
					ItemContainer detail = editors.TryGetValue(coll, out editor) ? editor.SingleOrNull : coll.SingleOrNull;
					if (detail != null)
					{
						this.SetDetailItem(detail);
					}
				}
			}
		}

		private void SetEditorValue(DetailItemContainerCollection items)
		{
			editors[items].Items = items;
		}
	}

	public class ItemEditor : UserControl, IItemSelector
	{
		protected ItemContainerCollection items;
		protected ItemActionToolbar actionToolbar;
		public event ActionExecutedEventHandler ActionExecuted;
		protected bool isDirty;

		protected ItemEditor()
		{
		}

		public void ItemReset()
		{
			// Resets every value of the item returned by NewItemSource, which the base class does
			// not provide; a subclass such as SingleItemEditor must override it.
			foreach (TSValue value in NewItemSource.Item.ValueList.Values)
			{
				value.Reset();
			}
		}

		public ItemContainerCollection Items
		{
			get { return items; }
			set
			{
				// typeChanged is true when a different collection is assigned; subclasses use it
				// to decide whether to rebuild controls or only refresh values.
				bool typeChanged = (items != value);
				items = value;
				// Assigning a collection always starts clean, even if the previous one had edits.
				this.isDirty = false;
				this.OnItemsChanged(typeChanged);
			}
		}

		public virtual ItemContainer SingleOrNull
		{
			get { return null; }
		}

		public bool IsDirty
		{
			get { return isDirty; }
		}

		protected virtual void OnItemsChanged(bool typeChanged)
		{
			// Override in order to listen to item changes
		}

		public virtual void OnItemsSaved()
		{
			string uri = string.Empty;

			if (items != null
				&& items.Source != null
				&& items.Source.Parent != null)
			{
				ItemHelper.TryGetKeyValueList(items.Source.Parent.ParentCollection.Description, items.Source.ParentCollection.Description.UriDescription, out uri);
			}

			if (this.isDirty)
			{
				this.isDirty = false;
			}
		}

		/// <summary>
		/// Starts at 4 as a fixed margin; every DockControl adds its height. For example, a 28
		/// caption, a 70 group and a 28 toolbar give 4+28+70+28 = 130.
		/// </summary>
		private int totalHeight = 4;
		protected void ResetHeight()
		{
			totalHeight = 4;
		}

		protected void DockControl(Control control, int height)
		{
			// The same index-0 trick as EditorPanel stacks controls downward in the order they are
			// docked, and the editor's own height tracks the running total.
			control.Height = height;
			control.Dock = DockStyle.Top;
			this.Controls.Add(control);
			this.Controls.SetChildIndex(control, 0);

			totalHeight += height;
			this.Height = totalHeight;
		}

		protected void ResizeControl(Control control, int height)
		{
			// Swaps the control's old height for the new one in the total, so the control must
			// already have been added through DockControl.
			totalHeight -= control.Height;
			control.Height = height;
			totalHeight += height;

			this.Height = totalHeight;
		}

		protected void CreateCaption()
		{
			Label caption = new Label();
			caption.Font = new System.Drawing.Font("Segoe UI", 12);
			caption.BackColor = System.Drawing.Color.DarkGray;
			caption.ForeColor = System.Drawing.Color.White;
			caption.Text = items.Caption;
			caption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			this.DockControl(caption, 28);
		}

		protected void CreateButtons()
		{
			actionToolbar = new ItemActionToolbar(this);
			actionToolbar.ActionExecuted += this.OnActionExecuted;
			this.DockControl(actionToolbar, 28);
		}

		protected virtual void OnActionExecuted(object sender, ActionExecutedEventArgs args)
		{
			// A save clears the dirty flag before the event is passed on to ItemDetailEditor.
			if (args.Action.Group == ActionDescription.ActionGroup.Save)
			{
				this.isDirty = false;
			}

			if (this.ActionExecuted != null)
			{
				this.ActionExecuted(sender, args);
			}
		}

		public virtual IEnumerable<ItemContainer> SelectedItems
		{
			// The base editor supports no selection; subclasses override these members.
			get { throw new NotSupportedException(); }
		}

		public virtual IEnumerable<ItemContainer> AllItems
		{
			get { throw new NotSupportedException(); }
		}

		public virtual ItemContainer NewItemSource
		{
			get { throw new NotSupportedException(); }
		}

		protected void OnSelectedItemsChanged()
		{
			if (this.SelectedItemsChanged != null)
			{
				this.SelectedItemsChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler SelectedItemsChanged;

		public virtual IEnumerable<ActionContainer> GetActions(ActionDescription.ActionGroup group)
		{
			throw new NotSupportedException();
		}

		public ItemContainer ActionNew(ActionContainer action)
		{
			return null;
		}
	}

	public class SingleItemEditor : ItemEditor
	{
		private ItemContainer item;
		private Dictionary<string, ValueEditor> editors = new Dictionary<string, ValueEditor>();
		private List<Control> groups = new List<Control>();

		public SingleItemEditor()
		{
		}

		/// <summary>
		/// Picks up the single item of the new collection; controls are rebuilt only for a
		/// different collection, but values are always reloaded and selection listeners always
		/// notified.
		/// </summary>
		protected override void OnItemsChanged(bool typeChanged)
		{
			this.item = items.SingleOrNull;
			if (typeChanged)
			{
				RefreshView();
			}

			RefreshValues();
			OnSelectedItemsChanged();
		}

		public override ItemContainer SingleOrNull
		{
			get { return item; }
		}

		private void RefreshView()
		{
			ResetHeight();

			// Existing controls are disposed and all lookups cleared before rebuilding, so no
			// stale value editor keeps receiving values.
			for (int i = this.Controls.Count - 1; i >= 0; i--)
			{
				this.Controls[i].Dispose();
			}

			this.Controls.Clear();
			this.editors.Clear();
			this.groups.Clear();

			// With no item the editor stays empty at its base height.
			if (item != null)
			{
				// Caption, groups and toolbar are docked in this order, so the caption ends up on
				// top and the toolbar at the bottom.
				this.CreateCaption();

				foreach (ValueGroupDescription group in items.Description.GroupList)
				{
					groups.Add(CreateGroup(group));
				}

				UpdateGroupHeights();

				this.CreateButtons();
			}
		}

		private void RefreshValues()
		{
			if (item != null)
			{
				foreach (KeyValuePair<string, ValueEditor> pair in editors)
				{
					pair.Value.SetValue(item);
				}
			}
		}

		private void UpdateGroupHeights()
		{
			foreach (Control group in groups)
			{
				// 22 covers the group box frame and title; each value editor adds its
				// ActualHeight, so two editors of 24 give 22+24+24 = 70.
				int height = 22;
				// Controls[0] is the group box, the only child CreateGroup adds to the panel, and
				// it holds only value editors.
				foreach (ValueEditor editor in group.Controls[0].Controls)
				{
					height += editor.ActualHeight;
				}

				// Set first so the group has its height before DockControl adds it to the running
				// total.
				group.Height = height;
				DockControl(group, height);
			}
		}
		private Control CreateGroup(ValueGroupDescription group)
		{
			Panel groupPanel = new Panel();

			GroupBox groupBox = new GroupBox();
			groupBox.Dock = DockStyle.Fill;
			groupBox.Text = group.GroupName;
			groupPanel.Controls.Add(groupBox);

			groupPanel.DockPadding.All = 2;

			foreach (ValueDescription value in group.DescrList)
			{
				// Hidden values get no editor, so RefreshValues never sets them.
				if (!value.Hidden)
				{
					ValueEditor editor = ValueEditor.Create(value);
					editor.ValueChanged += this.OnValueChanged;
					editor.Dock = DockStyle.Top;
					editor.DockPadding.All = 2;

					groupBox.Controls.Add(editor);
					groupBox.Controls.SetChildIndex(editor, 0);

					// Keyed by the value's key; a second visible value with the same key makes
					// Dictionary.Add throw.
					editors.Add(value.Key, editor);
				}
			}
			return groupPanel;
		}

		protected void OnValueChanged(object sender, EventArgs args)
		{
			this.isDirty = true;
		}

		public override IEnumerable<ItemContainer> SelectedItems
		{
			// Yields exactly one element even when no item is set, in which case that element is
			// null.
			get { yield return this.item; }
		}

		public override IEnumerable<ItemContainer> AllItems
		{
			get { yield return this.item; }
		}

		public override ItemContainer NewItemSource
		{
			get { return item; }
		}

		public override IEnumerable<ActionContainer> GetActions(ActionDescription.ActionGroup group)
		{
			// Actions come from the collection the item belongs to, not from the collection this
			// editor was given.
			return item.ParentCollection.GetActions(group);
		}
	}
}
