/*
 * Two-way WPF converter between a SolidColorBrush and its Color; ConvertBack wraps the color in a
 * new brush on each call.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;

namespace AttendenceClient.Framework
{
    /// <summary>
    /// Converter for binding Brushes and Color for ListView opacity
    /// </summary>
    public class BrushToColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a SolidColorBrush fails the cast and throws.
            return ((SolidColorBrush)value).Color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new SolidColorBrush { Color = (Color)value };
        }

        #endregion
    }
}
