/*
 * Extension methods that set the time of every create event in a resource or employment history to
 * one given time. Other kinds of event keep their times.
 */
using System;
using LanvoTo.WebTime.Bocif;

namespace TsMasterConfig
{
    /// <summary>
    /// Moves the start of an imported resource or employment: its Create events get the given time.
    /// </summary>
    public static class HistoryExtensions
    {
        /// <summary>
        /// Changes the events in place and returns the same object so calls can be chained; a null
        /// history is returned as null.
        /// </summary>
        public static ResourceHistory UpdateStartDate(this ResourceHistory history, DateTime date)
        {
            if (history != null)
                UpdateCreateEvents(history.Items, date);
            return history;
        }

        public static EmploymentHistory UpdateStartDate(this EmploymentHistory history, DateTime date)
        {
            if (history != null)
                UpdateCreateEvents(history.Items, date);
            return history;
        }

        private static void UpdateCreateEvents(HistoricEvent[] items, DateTime date)
        {
            // A history without items is left as it is.
            if (items == null)
                return;
            foreach (HistoricEvent item in items)
            {
                if (item is HistoricCreateEvent)
                    item.Time = date;
            }
        }
    }
}
