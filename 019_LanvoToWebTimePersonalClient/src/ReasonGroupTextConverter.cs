/*
 * Formats a reason group's name for one-way display by appending two spaces and an arrow glyph, so
 * "Sick" becomes "Sick  ❯"; a null value yields just the spaces and the arrow. ConvertBack is not
 * supported.
 */
namespace LanvoTo.WebTime.PersonalClient
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ReasonGroupTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format("{0}  ❯", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
