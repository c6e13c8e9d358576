using System;
using System.Globalization;
using System.Windows.Data;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// A date in the culture's short date pattern. In EndInclusive mode a period end (exclusive,
    /// at midnight) shows as the last day it includes.
    /// </summary>
    public class ShortDateConverter : IValueConverter
    {
        public ConverterMode Mode { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return string.Empty;
            var date = (DateTime)value;
            if (Mode == ConverterMode.EndInclusive && date.TimeOfDay == TimeSpan.Zero && date > DateTime.MinValue)
                date = date.AddDays(-1);
            return date.ToString("d", culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            if (!DateTime.TryParse(value as string, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return null;
            return Mode == ConverterMode.EndInclusive ? date.Date.AddDays(1) : date.Date;
        }
    }
}
