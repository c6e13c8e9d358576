/*
 * One-way converter that shows a ListView item's position as text, asking the owning list's
 * container generator for the container's zero-based index.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace AttendenceClient.Framework
{
    /// <summary>
    /// Class for display number of elements in ListView
    /// </summary>
    public class IndexConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListViewItem item = (ListViewItem)value;
            ListView listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
            // IndexFromContainer returns -1 for a container the generator does not own.
            return listView.ItemContainerGenerator.IndexFromContainer(item).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
