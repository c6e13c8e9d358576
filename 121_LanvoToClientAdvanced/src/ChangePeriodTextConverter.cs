/*
 * Turns a period date into short display text. MinValue and MaxValue show the localized "always"
 * text. In Start mode, today and tomorrow get localized words and any other date gets the
 * culture's short date. In End mode, the date is read as an exclusive end, so it is named as the
 * day before. Input that is not a DateTime gives an empty string.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using LanvoTo.WebTime.ViewModels;

    public class ChangePeriodTextConverter : IValueConverter
    {
        public ChangePeriodTextConverter()
        {
            this.Mode = ConverterMode.Start;
        }

        /// <summary>
        ///   Gets or sets a value that determines how the effective date are displayed.
        /// </summary>
        public ConverterMode Mode
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var date = (DateTime)value;
                if (date == DateTime.MinValue || date == DateTime.MaxValue)
                {
                    return Localization.GetString("Text-AlwaysSmall");
                }

                if (this.Mode == ConverterMode.Start)
                {
                    // Only an exact midnight matches these checks. A date with a time part falls
                    // through to the short-date text.
                    if (date == DateTime.Today)
                    {
                        return Localization.GetString("Text-TodaySmall");
                    }

                    if (date == DateTime.Today + TimeSpan.FromDays(1))
                    {
                        return Localization.GetString("Text-TomorrowSmall");
                    }

                    // Formats with the current thread's culture, not the culture argument passed
                    // to Convert.
                    return date.ToString("d", System.Threading.Thread.CurrentThread.CurrentCulture);
                }

                if (this.Mode == ConverterMode.End)
                {
                    // Example: an exclusive end of today+1 covers today, so it reads as today, and
                    // today+2 reads as tomorrow.
                    if (date == DateTime.Today + TimeSpan.FromDays(1))
                    {
                        return Localization.GetString("Text-TodaySmall");
                    }

                    if (date == DateTime.Today + TimeSpan.FromDays(2))
                    {
                        return Localization.GetString("Text-TomorrowSmall");
                    }

                    // Example: an exclusive end of 20 May is shown as 19 May in short-date form.
                    return date.AddDays(-1).ToString("d", System.Threading.Thread.CurrentThread.CurrentCulture);
                }

                // Any Mode other than Start or End throws.
                throw new NotSupportedException();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
