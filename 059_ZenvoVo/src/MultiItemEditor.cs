/*
 * Shows a collection of items as rows of a details ListView, with one column for each non-hidden
 * value description, and edits single items in a modal SingleItemEditorForm. A double-click, or an
 * action that carries a product, opens that dialog. Its SingleItemEditorResult (dialog result,
 * dirty flag, last action args) then decides what is forwarded to the base OnActionExecuted. The
 * form hosts an ItemDetailEditor and rewrites its result object each time that editor raises
 * ActionExecuted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Master = LanvoTo;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public class MultiItemEditor : ItemEditor
	{
		private ListView listView;

		public MultiItemEditor()
		{
		}

		/// <summary>
		/// Columns depend only on the item description, so they are rebuilt only when the type
		/// changes. Rows are always refilled, and selection is re-announced because clearing the
		/// rows drops it. RefreshValues uses listView, so the first call needs typeChanged true.
		/// </summary>
		protected override void OnItemsChanged(bool typeChanged)
		{
			if (typeChanged)
				RefreshView();
			RefreshValues();
			OnSelectedItemsChanged();
		}

		private void RefreshView()
		{
			ResetHeight();

			// Old children are disposed before Controls is cleared, and a new listView replaces
			// the field on every rebuild.
			foreach(Control child in Controls)
				child.Dispose();
			Controls.Clear();

			listView = new ListView();
			listView.View = View.Details;
			listView.MultiSelect = true;
			listView.FullRowSelect = true;
			listView.DoubleClick += new EventHandler(listView_DoubleClick);
			listView.SelectedIndexChanged += new EventHandler(listView_SelectedIndexChanged);

			CreateCaption();
			DockControl(listView, 96);

			foreach(ValueGroupDescription group in items.Description.GroupList)
			{
				foreach(ValueDescription vd in group.DescrList)
				{
					if (!vd.Hidden)
					{
						// The column Tag carries its ValueDescription; AddItem reads the columns
						// in this order, so cell values line up with the headers.
						ColumnHeader column = listView.Columns.Add(vd.Key, vd.Label);
						column.Tag = vd;
					}
				}
			}

			CreateButtons();
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OnSelectedItemsChanged();
		}

		/// <summary>
		/// With a product, it is edited first. On OK for a New or Move action with ActOnPreloaded,
		/// base gets Refresh forced to true and returns early. Otherwise base gets a null product
		/// with the original Refresh flag. Args without a product pass through unchanged.
		/// </summary>
		protected override void OnActionExecuted(object sender, ActionExecutedEventArgs args)
		{
			// handle the combinations of selected action and autoedit flags
			if (args.Product != null)
			{
				if (DialogResult.OK == EditItem((DetailItemContainer)args.Product).DialogResult)
				{
					//-- Vogesetzte Aktivitäten werden nicht geupdated
					if ((args.Action.Group == ActionDescription.ActionGroup.New) 
						|| (args.Action.Group == ActionDescription.ActionGroup.Move)
						)
					{
						if (args.Action.ActOnPreloaded)
						{
							base.OnActionExecuted(sender, new ActionExecutedEventArgs(args.Action, null, true));
							return;
						}
					}
					
				}
				// use event for default behavior
				base.OnActionExecuted(sender, new ActionExecutedEventArgs(args.Action, null, args.Refresh));
			}
			else
			{
				base.OnActionExecuted(sender, args);
			}
		}

		private void RefreshValues()
		{
			listView.Items.Clear();

			foreach (DetailItemContainer item in items)
				AddItem(item);
			// Rough row sizing: 3 items give 28 + 57 = 85. An empty list gives 28, which is raised
			// to the 64 minimum.
			int height = 28 + listView.Items.Count * 19;
			ResizeControl(listView, Math.Max(64, height));
			if (items.Count > 0)
				listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
			else
				listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
			// Adds 20 pixels of slack after auto-sizing to content or header.
			foreach (ColumnHeader column in listView.Columns)
				column.Width += 20;
		}

		private void AddItem(DetailItemContainer item)
		{
			ListViewItem listItem = new ListViewItem();
			listItem.Tag = item;
			bool firstColumn = true;
			foreach(ColumnHeader column in listView.Columns)
			{
				string stringValue = item.GetValueString((ValueDescription)column.Tag);
				// Caps cells at 50 characters: a 60-character value becomes its first 47
				// characters plus "...".
				if (stringValue.Length > 50)
					stringValue = stringValue.Substring(0, 47) + "...";
				if (firstColumn)
				{
					listItem.Text = stringValue;
					firstColumn = false;
				}
				else
					listItem.SubItems.Add(stringValue);
			}

			listView.Items.Add(listItem);
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count > 0)
				try
				{
					// Only the first selected row is edited, even with several selected.
					SingleItemEditorResult result = EditItem((DetailItemContainer)listView.SelectedItems[0].Tag);
					if (result != null && result.DialogResult == DialogResult.OK)
					{
						OnActionExecuted(this, new ActionExecutedEventArgs(new ActionDescription(), null, result.ActionExecutedEventArgs.Refresh));
					}
				}
				catch (OperationAbortedException)
				{
					;
				}
		}

		private SingleItemEditorResult EditItem(DetailItemContainer item)
		{
			SingleItemEditorForm editorForm = new SingleItemEditorForm(item, string.Format(LocalizedStrings.CaptionEditorExisting, item.Name));
			editorForm.StartPosition = FormStartPosition.CenterParent;
			editorForm.ShowDialog();
			// The dirty flag is taken from the dialog result whether or not the user confirmed.
			isDirty = editorForm.SingleItemEditorResult.IsDirty;
			return editorForm.SingleItemEditorResult;
		}

		private DialogResult EditItem_Old(DetailItemContainer item)
		{
			SingleItemEditorForm editorForm = new SingleItemEditorForm(item, string.Format(LocalizedStrings.CaptionEditorExisting, item.Name));
			editorForm.StartPosition = FormStartPosition.CenterParent;
			return editorForm.ShowDialog();
		}

		/// <summary>
		/// Lazy: reflects the list view's selection at enumeration time, not at call time.
		/// </summary>
		public override IEnumerable<ItemContainer> SelectedItems
		{
			get
			{
				foreach (ListViewItem item in listView.SelectedItems)
					yield return (ItemContainer)item.Tag;
			}
		}

		public override IEnumerable<ItemContainer> AllItems
		{
			get
			{
				foreach (ListViewItem item in listView.Items)
					yield return (ItemContainer)item.Tag;
			}
		}

		public override ItemContainer NewItemSource
		{
			get { return items.Source; }
		}

		public override IEnumerable<ActionContainer> GetActions(ActionDescription.ActionGroup group)
		{
			return items.GetActions(group);
		}

	}

	public class SingleItemEditorResult
	{
		public DialogResult DialogResult { get; set; }
		public bool IsDirty { get; set; }
		public ActionExecutedEventArgs ActionExecutedEventArgs { get; set; }
	}

	public class SingleItemEditorForm : Form
	{
		private ItemDetailEditor editor;

		public SingleItemEditorResult SingleItemEditorResult { get; set; }

		public SingleItemEditorForm(ItemContainer item, string title)
		{
			Padding = new Padding(6,4,6,4);

			Text = title;

			editor = new ItemDetailEditor();
			Controls.Add(editor);
			editor.Dock = DockStyle.Fill;
			editor.AutoScroll = true;
			editor.Item = item;

			editor.ActionExecuted += new ActionExecutedEventHandler(editor_ActionExecuted);

			// Width is fixed at 400. Height fits the editor plus padding, capped by the active
			// form's client height, or by 400 when no form is active.
			int maxHeight = Form.ActiveForm != null ? Form.ActiveForm.ClientSize.Height : 400;
			this.ClientSize = new System.Drawing.Size(400, Math.Min(editor.Height + Padding.Top + Padding.Bottom, maxHeight));

			// Snapshot taken before ShowDialog, when DialogResult is still None. It stays that way
			// if no editor action fires before closing.
			SingleItemEditorResult = new SingleItemEditorResult() { DialogResult = this.DialogResult, IsDirty = editor.HasPendingChanges };


			this.Click += new EventHandler(MyFormIsClicked);
			this.FormClosing += new FormClosingEventHandler(MyFormIsClosing);

			string stringValue = string.Empty;
			// Preloaded means the item has a parent and a key-value list lookup succeeds on the
			// descriptions; the looked-up string itself is discarded.
			isPreloaded = item.Parent != null
				&& ItemHelper.TryGetKeyValueList(item.Parent.ParentCollection.Description, item.ParentCollection.Description.UriDescription, out stringValue);
		}

		bool isPreloaded = false;

		private void MyFormIsClosing(object sender, FormClosingEventArgs e)
		{
			// For preloaded items the editor's own closing handling is skipped.
			if (isPreloaded)
				return;

			this.editor.FormClosingEvent(sender, e);
		}



		private void MyFormIsClicked(object sender, EventArgs e)
		{
		}

		private void editor_ActionExecuted(object sender, ActionExecutedEventArgs e)
		{
			// Commit and Close set OK, which also closes a modal form. Every action, of any group,
			// refreshes the stored result afterwards.
			if ((e.Action.Group == ActionDescription.ActionGroup.Commit) || (e.Action.Group == ActionDescription.ActionGroup.Close))
				this.DialogResult = DialogResult.OK;

			this.SingleItemEditorResult.ActionExecutedEventArgs = e;
			this.SingleItemEditorResult.DialogResult = this.DialogResult;
			this.SingleItemEditorResult.IsDirty = editor.HasPendingChanges;
		}

	}
}
