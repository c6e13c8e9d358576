using System;
using System.Collections;
using System.Windows.Forms;

namespace WinAppPayrollTest
{
    /// <summary>
    /// Orders list view rows by the text of one column, ascending or descending; with
    /// SortOrder.None the rows keep their order.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; }

        public ListViewItemComparer()
        {
            SortColumn = 0;
            Order = SortOrder.None;
        }

        public int Compare(object x, object y)
        {
            ListViewItem a = (ListViewItem)x;
            ListViewItem b = (ListViewItem)y;
            string ta = SortColumn < a.SubItems.Count ? a.SubItems[SortColumn].Text : string.Empty;
            string tb = SortColumn < b.SubItems.Count ? b.SubItems[SortColumn].Text : string.Empty;
            int result = string.Compare(ta, tb, StringComparison.CurrentCultureIgnoreCase);
            if (Order == SortOrder.Ascending)
                return result;
            if (Order == SortOrder.Descending)
                return -result;
            return 0;
        }
    }
}
