/*
 * Turns an optional date range into display text, treating DateTime.MinValue as an open start and
 * DateTime.MaxValue as an open end. Start dates go through the end-exclusive converter, end dates
 * through the end-inclusive one, both with the current UI culture.
 */
namespace LanvoTo.WebTime.ViewModels
{
    using System;
    using System.Globalization;

    public class FormatHelper
    {
        private static ShortDateConverter inclusive = 
            new ShortDateConverter { Mode = ConverterMode.EndInclusive};
        private static ShortDateConverter exclusive = 
            new ShortDateConverter { Mode = ConverterMode.EndExclusive};

        /// <summary>
        /// Both ends open gives the "permanently" text, both set gives "start — end", only an end
        /// gives the "until" text before it, and only a start gives the "since" text before it.
        /// </summary>
        public static string FormatDuration(DateTime? from, DateTime? to)
        {
            if (from.HasValue && from == DateTime.MinValue)
                from = null;
            if (to.HasValue && to == DateTime.MaxValue)
                to = null;

            if (!from.HasValue && !to.HasValue)
                return Localization.GetString("Text-Permanently");
            if (from.HasValue && to.HasValue)
                return ConvertDateTime(from.Value) + " — " + ConvertDateTimeInclusive(to.Value);
            if (from.HasValue == false)
                return Localization.GetString("Text-UntilDate") + " " + ConvertDateTimeInclusive(to.Value);
            else
                return Localization.GetString("Text-SinceDate") + " " + ConvertDateTime(from.Value);
        }

        private static string ConvertDateTime(DateTime dateTime)
        {
            return (string)exclusive.Convert(dateTime, typeof (string), null, CultureInfo.CurrentUICulture);
        }

        private static string ConvertDateTimeInclusive(DateTime dateTime)
        {
            return (string)inclusive.Convert(dateTime, typeof(string), null, CultureInfo.CurrentUICulture);
        }
    }
}
