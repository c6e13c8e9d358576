/*
 * Edits a date set as a sorted list of items whose entries are joined by "or". Date sets are split
 * into items through ParseDateSet and AddDateSet, and items are rebuilt into one date set through
 * GetDateSet. New items come from the add button's wizard or its drop-down menu, and existing ones
 * are edited by double-click. Selections can be cut, copied and pasted through DateSetClipboard.
 * The operands stored by EnableDateSetTypes decide which types may be added or parsed, and whether
 * the list may hold more than one item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRITANEX.Shared.Items;
using PRITANEX.Shared.DateSet;
using System.Windows.Forms;
using System.Drawing;
using PRITANEX.Collections;
using PRITANEX.Localization;

namespace DateSetEditorTest
{
	public partial class DateListEditor : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// The order matters: AddDateSet tries these types in turn, and the first whose TryParse
        /// succeeds claims the date set. The same order is used for the add drop-down menu.
        /// </summary>
        private static DateSetType[] DateSetTypes = 
                new DateSetType[] { 
                                      new NamedDateSetType(), 
                                      new TimeOfDayDateSetType(),
                                      new WeekdayDateSetType(),
                                      new AbsoluteDateSetType(),
                                      new PeriodDateSetType(),
                                      new IntervalDateSetType()
                                  };

        /// <summary>
        /// Sorts list entries by their display text, ignoring case, using the current culture's
        /// rules.
        /// </summary>
        private static StringComparer stringComparer = StringComparer.CurrentCultureIgnoreCase;

	    /// <summary>
	    /// Allowed operands, set by EnableDateSetTypes; a type is usable only if all of its operand
	    /// flags are included here.
	    /// </summary>
	    private DateSetOperands operands;

		public DateListEditor()
		{
			InitializeComponent();

            // Insert all date set types into the drop down menu of the add button
            foreach (DateSetType dateSetType in DateSetTypes)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(dateSetType.Name);
                item.Tag = dateSetType;
                item.Click += new EventHandler(addMenuItem_Click);
                item.ToolTipText = dateSetType.Description;
                addSplitButton.DropDown.Items.Add(item);
            }
		}
	    /// <summary>
	    /// Enables a menu item only if every flag of its type's Operands is also set in operands;
	    /// the value is also kept for later filtering.
	    /// </summary>
	    public void EnableDateSetTypes(DateSetOperands operands)
        {
            this.operands = operands;
	        foreach (ToolStripMenuItem item in addSplitButton.DropDown.Items)
            {
                DateSetType dateSetType = (DateSetType)item.Tag;
                if ((operands & dateSetType.Operands) == dateSetType.Operands)
                {
                    item.Enabled = true;
                }
                else
                {
                    item.Enabled = false;
                }
            }

	    }
		/// <summary>
		/// Clears the list of date sets.
		/// </summary>
		public void Clear()
		{
			dateSetList.Items.Clear();
		}

		/// <summary>
		/// Breaks apart an or-list of date sets and creates items for them
		/// </summary>
		public void ParseDateSet(DateSet dateSet)
		{ ParseDateSet(dateSet, true); }

		/// <summary>
		/// Each operand of a top-level DateSetOr becomes its own list item; clear is false when
		/// pasting, so the pasted items are appended.
		/// </summary>
		private void ParseDateSet(DateSet dateSet, bool clear)
		{
			if (clear)
				dateSetList.Items.Clear();
			if (dateSet is DateSetOr)
			{
				foreach (DateSet subSet in ((DateSetOr)dateSet).Expressions)
					AddDateSet(subSet);
			}
			else
			{
				AddDateSet(dateSet);
			}
		}
		/// <summary>
		/// Throws ArgumentException when no allowed type can parse the set. Items added earlier in
		/// the same ParseDateSet call stay in the list.
		/// </summary>
		private void AddDateSet(DateSet dateSet)
		{
			// Determine the type
			DateSetItem item = null;
            foreach (DateSetType dsType in DateSetTypes)
            {
                if ((dsType.Operands & operands) == dsType.Operands && dsType.TryParse(dateSet, out item))
                {
                    AddDateSetItem(item);
                    return;
                }
            }
            throw new ArgumentException(SR.GetText("Text_UnknownDateSetStructure"));
		}
        private void AddDateSetItem(DateSetItem item)
        {
            // Unless operands is all, the list holds at most one item; any further item is dropped
            // after an error message, once for each rejected item.
            if (operands != DateSetOperands.all && dateSetList.Items.Count > 0)
            {
                MessageBox.Show(SR.GetText("Text_InvalidNumberOfArguments"), SR.GetText("Text_ErrorPasting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Find where to put the item
            DateListItem newListItem = new DateListItem(item);
            // Inserts before the first entry whose text sorts after the new one. For example, with
            // "Monday" and "Weekend" listed, "tuesday" goes at index 1, and an entry equal to an
            // existing one goes after it.
            int i = 0;
            for (; i < dateSetList.Items.Count; i++)
            {
                if (stringComparer.Compare(newListItem.Text, dateSetList.Items[i].Text) < 0)
                    break;
            }
            dateSetList.Items.Insert(i, newListItem);
        }
		/// <summary>
		/// An empty list gives null, and a single item gives its own date set without a DateSetOr
		/// around it.
		/// </summary>
		public DateSet GetDateSet()
		{
			// Handle special cases
			if (dateSetList.Items.Count == 0)
				return null;
			if (dateSetList.Items.Count == 1)
				return ((DateListItem)dateSetList.Items[0]).DateSet.ToDateSet();

			// Create an array of all the date sets
			DateSet[] dateSets = new DateSet[dateSetList.Items.Count];
			for (int i = 0; i < dateSets.Length;i++)
			{
				dateSets[i] = ((DateListItem)dateSetList.Items[i]).DateSet.ToDateSet();
			}
			// The operands are in list order, which is the sorted order.
			return new DateSetOr(dateSets);
		}

		/// <summary>
		/// Joins the non-empty entry texts with the localized "or" text, lowercasing the first
		/// letter of every entry after the first, so "Monday" and "Weekend" become "Monday", the
		/// "or" text, then "weekend".
		/// </summary>
		public string GetDateSetDescription()
		{
			// Concatenate the descriptions of the date sets
            StringBuilder str = new StringBuilder();
            foreach (DateListItem listItem in dateSetList.Items)
            {
                string text = listItem.Text;
                if (!String.IsNullOrEmpty(text))
                {
                    if (str.Length > 0)
                    {
                        str.Append(SR.GetText("Text_OrWithSpaces"));
                        str.Append(Char.ToLower(text[0]));
                        str.Append(text.Substring(1));
                    }
                    else
                    {
                        str.Append(listItem.Text);
                    }
                }
            }
            return str.ToString();
		}
		/// <summary>
		/// Follows the same rules as GetDateSet, but covers only the selected entries.
		/// </summary>
		private DateSet GetSelectedDateSet()
		{
			if (dateSetList.SelectedItems.Count == 0)
				return null;
            if (dateSetList.SelectedItems.Count == 1)
                return ((DateListItem)dateSetList.SelectedItems[0]).DateSet.ToDateSet();
            DateSet[] dateSets = new DateSet[dateSetList.SelectedItems.Count];
            for (int i = 0; i < dateSets.Length; i++)
            {
                dateSets[i] = ((DateListItem)dateSetList.SelectedItems[i]).DateSet.ToDateSet();
            }
            return new DateSetOr(dateSets);
		}
		/// <summary>
		/// Removes entries from the last selected index backwards, so each removal leaves the
		/// indices still to be removed unchanged.
		/// </summary>
		private void RemoveSelectedDateSet()
		{
			// Remove the selected sets
			for (int i = dateSetList.SelectedIndices.Count - 1; i >= 0; i--)
			{
				dateSetList.Items.RemoveAt(dateSetList.SelectedIndices[i]);
			}
		}
		private void addMenuItem_Click(object sender, EventArgs e)
		{
            DateSetType type = (DateSetType)((ToolStripMenuItem)sender).Tag;
            DateSetItem set = type.Create();
            // The new item is added only when its editor reports success.
            if (set.Edit())
                AddDateSetItem(set);
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			RemoveSelectedDateSet();
		}

		/// <summary>
		/// Offers only the types allowed by operands. If editing the chosen item is abandoned, the
		/// wizard opens again, until it is cancelled or an item is added.
		/// </summary>
		private void addSplitButton_Click(object sender, EventArgs e)
		{
		    var selectableTypes = from t in DateSetTypes
		                          where (t.Operands & operands) == t.Operands
		                          select t;
            DateSetEntryWizard dateSetEntry = new DateSetEntryWizard(selectableTypes);
			while (dateSetEntry.ShowDialog() != DialogResult.Cancel)
			{
                DateSetItem item = dateSetEntry.DateSetType.Create();
                if (item.Edit())
                {
                    AddDateSetItem(item);
                    return;
                }
            }
		}
		private void dateSetList_DoubleClick(object sender, EventArgs e)
		{
			// Uses the current mouse position, converted to list coordinates, to find the entry
			// that was double-clicked.
			Point pos = Control.MousePosition;
			Point p2 = dateSetList.PointToClient(pos);
			DateListItem item = (DateListItem)dateSetList.GetItemAt(p2.X, p2.Y);
            if (item != null && item.DateSet.Edit())
            {
                // The entry is removed before it is added again, so the single-item limit doesn't
                // reject it and it is re-sorted under its new text.
                dateSetList.Items.Remove(item);
                AddDateSetItem(item.DateSet);
            }
		}

		/// <summary>
		/// Does nothing when no entry is selected; otherwise the selection goes to the clipboard as
		/// one date set before it is removed.
		/// </summary>
		private void cutToolStripButton_Click(object sender, EventArgs e)
		{
			DateSet set = GetSelectedDateSet();
			if (set != null)
			{
				DateSetClipboard.PutDateSet(set);
				RemoveSelectedDateSet();
			}
		}

		private void copyToolStripButton_Click(object sender, EventArgs e)
		{
			DateSet set = GetSelectedDateSet();
			if (set != null)
			{
				DateSetClipboard.PutDateSet(set);
			}
		}
		private void pasteToolStripButton_Click(object sender, EventArgs e)
		{
			DateSet set = DateSetClipboard.GetDateSet();
			if (set != null)
			{
				try
				{
					// Parse failures show an error message; items parsed before the failure stay
					// in the list.
					ParseDateSet(set, false);
				}
				catch
				{
					MessageBox.Show(SR.GetText("Text_ErrorPastingLong"), SR.GetText("Text_ErrorPasting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
	}
}
