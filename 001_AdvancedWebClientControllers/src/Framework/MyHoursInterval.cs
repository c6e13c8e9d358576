using System;
using System.Globalization;
using System.Xml;
using LanvoTo.WebTime.Bocif;

namespace AdvancedWebClient.Framework
{
    /// <summary>
    /// A schedule interval, or its part within one day, with the id the page sends back: start-end-type.
    /// </summary>
    public class MyHoursInterval
    {
        public string Id { get; set; }
        public ScheduleInterval Interval { get; set; }
    }

    /// <summary>
    /// A day of the shown period and its workday, if there is one.
    /// </summary>
    public class MyHoursDay
    {
        public DateTime Date { get; set; }
        public Workday Workday { get; set; }
    }

    public static class ViewHelper
    {
        /// <summary>
        /// An XML duration as hours and minutes, e.g. -PT1H30M gives -1:30.
        /// </summary>
        public static string FormatDuration(string duration)
        {
            TimeSpan t = XmlConvert.ToTimeSpan(duration);
            return (t < TimeSpan.Zero ? "-" : "") + string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", (int)Math.Abs(Math.Truncate(t.TotalHours)), Math.Abs(t.Minutes));
        }

        /// <summary>
        /// The balance brought forward and the balance, e.g. "1:00 / 2:30".
        /// </summary>
        public static string FormatDuration(string forward, string balance)
        {
            return FormatDuration(forward) + " / " + FormatDuration(balance);
        }
    }
}
