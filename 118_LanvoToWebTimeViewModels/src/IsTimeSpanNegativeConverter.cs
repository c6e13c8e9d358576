/*
 * Works as a WPF value converter that turns a TimeSpan into true when it is below zero and false
 * otherwise, and does not support converting back.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace LanvoTo.WebTime.ViewModels
{
    public class IsTimeSpanNegativeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                return ((TimeSpan)value).Ticks < 0;
            }

            // Input that is not a TimeSpan, including null, yields Binding.DoNothing, so the
            // binding leaves the target's current value in place.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
