/*
 * A list view row that holds a date set item and shows the item's ToString text. Refresh
 * recomputes that text after the item has been changed.
 */
using System.Windows.Forms;
using PRITANEX.Localization;

namespace DateSetEditorTest
{
	public class DateListItem : ListViewItem
	{
		#region Fields
		DateSetItem item;
		#endregion
		#region Constructor
		public DateListItem(DateSetItem item)
		{
			this.item = item;
			Text = item.ToString();
		}
		#endregion

		#region Methods
		public void Refresh()
		{
			Text = item.ToString();
		}
		#endregion
		#region Properties
		public DateSetItem DateSet
		{
			get { return item; }
		}
		#endregion
	}
}
