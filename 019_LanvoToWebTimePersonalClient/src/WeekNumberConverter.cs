/*
 * Turns a bound DateTime into a localized week label by inserting the result of
 * dateInfoConverter.GetWeekNumber into the Text-Week format string. Any value that is not a
 * DateTime, including null, yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class WeekNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                return string.Format(SR.GetString("Text-Week"), dateInfoConverter.GetWeekNumber(date));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings work with this converter, because converting back throws.
            throw new NotImplementedException();
        }
    }
}
