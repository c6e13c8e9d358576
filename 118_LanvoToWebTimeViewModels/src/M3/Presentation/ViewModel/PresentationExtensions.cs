using System;
using System.Globalization;
using System.Threading;
using System.Windows.Data;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Text and date helpers of the clients' views.
    /// </summary>
    public static class PresentationExtensions
    {
        /// <summary>
        /// The text with its first letter upper case ("januari 2010" becomes "Januari 2010").
        /// </summary>
        public static string Caseify(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0], Thread.CurrentThread.CurrentCulture) + text.Substring(1);
        }

        /// <summary>
        /// The ISO 8601 week number (weeks start on Monday; week 1 holds the first Thursday).
        /// </summary>
        public static int GetWeekNumber(this DateTime date)
        {
            var day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(date);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
                date = date.AddDays(3);
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }

    /// <summary>
    /// Boundaries of a view period sent to the server.
    /// </summary>
    public static class DateTimeBoundary
    {
        /// <summary>
        /// A fixed point in time (not relative to now), as local time.
        /// </summary>
        public static DateTime CreateAbsolute(DateTime time)
        {
            return DateTime.SpecifyKind(time, DateTimeKind.Local);
        }
    }

    /// <summary>
    /// Shows a date in the culture's long date pattern.
    /// </summary>
    public class LongDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return value;
            return ((DateTime)value).ToString("D", culture ?? Thread.CurrentThread.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime result;
            return DateTime.TryParse(value as string, culture ?? Thread.CurrentThread.CurrentCulture, DateTimeStyles.None, out result) ? (object)result : Binding.DoNothing;
        }
    }
}
