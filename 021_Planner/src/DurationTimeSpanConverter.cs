/*
 * Turns a TimeSpan into display text with a whole-day count followed by an hours:minutes part, and
 * adds a Sum extension that totals a sequence of TimeSpans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif.Client;
using M3.Presentation.ViewModel;
using LanvoTo.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace Planner
{
    public class DurationTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                TimeSpan ts = (TimeSpan)value;

                // The cast truncates toward zero, so 1.9 days counts as one day. A negative span
                // gives zero or less and prints no day part.
                int totalDays = (int)ts.TotalDays;

                // Seconds are ignored, so a span under one minute, or zero, converts to an empty
                // string.
                var hasTimepart = ts.Hours != 0 || ts.Minutes != 0;

                var sb = new StringBuilder();

                if (totalDays == 1) sb.Append("1 dag");
                else if (totalDays > 1) sb.AppendFormat("{0} dagar", totalDays);

                // The space is added only after a day part, so 1 day 3 h 5 min gives "1 dag 03:05"
                // and 3 h 5 min gives "03:05".
                if (hasTimepart) sb.AppendFormat("{0}{1:00}:{2:00}", sb.Length > 0 ? " " : "", ts.Hours, ts.Minutes);

                return sb.ToString();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public static class TimeSpanExtensions
    {
        public static TimeSpan Sum(this IEnumerable<TimeSpan> timespans)
        {
            // An empty sequence returns TimeSpan.Zero. A total past TimeSpan's range makes the
            // addition throw OverflowException.
            var sum = TimeSpan.Zero;
            foreach (var ts in timespans)
                sum += ts;

            return sum;
        }
    }
}
