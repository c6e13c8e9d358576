/*
 * Converts between an exclusive end date and the inclusive last day shown to the user. Convert
 * subtracts a day, ConvertBack adds it back, and the open-ended sentinels pass through unchanged.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class InclusiveEndDateTimeConverter : IValueConverter
    {
        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                // MinValue and MaxValue are returned as they are; shifting MinValue back a day
                // would throw.
                if ((DateTime)value == DateTime.MaxValue || (DateTime)value == DateTime.MinValue)
                {
                    return value;
                }

                // Example: a stored end of 1 Jun is displayed as 31 May.
                return ((DateTime)value).AddDays(-1);
            }

            // Input that is not a DateTime leaves the target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                if ((DateTime)value == DateTime.MaxValue || (DateTime)value == DateTime.MinValue)
                {
                    return value;
                }

                // Example: choosing 31 May stores 1 Jun. MaxValue is excluded above, because
                // adding a day to it would throw.
                return ((DateTime)value).AddDays(1);
            }

            return Binding.DoNothing;
        }

        #endregion
    }
}
