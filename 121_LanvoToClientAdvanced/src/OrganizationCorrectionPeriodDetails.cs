/*
 * Builds the header texts shown for a correction period: the contract name, a description of the
 * primary membership's attendance schedule, and a label for the viewed date range. Every value is
 * worked out once in the constructor and exposed read-only, staying null when its source data is
 * missing.
 */
using System;
using System.Globalization;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    public class OrganizationCorrectionPeriodDetails : ViewModel
    {
        public OrganizationCorrectionPeriodDetails(ViewModel parent, Employment employment, ResourceMembership primaryResource, ViewPeriod period) : base(parent)
        {
            if (employment.Contract != null)
                contract= employment.Contract.Name;

            if (primaryResource != null && primaryResource.PlannedSchedule != null && primaryResource.PlannedSchedule.Attendance != null)
            {
                PlannedSchedule ps = primaryResource.PlannedSchedule.Attendance.Item;
                // Hourly schedules show a localized label rather than their name; a null schedule
                // leaves the text null.
                if (ps is HourlySchedule)
                    schedule = Localization.GetString("Text-HourlySchedule");
                else if (ps != null)
                    schedule = ps.Name;
            }

            if(period.NullableStart.HasValue && period.NullableEnd.HasValue)
            {
                // A start on day 1 with the end in the following month counts as a whole month,
                // whatever the end day. Example: start in month 12 on day 1 and end in month 1 of
                // the next year pass, so only month and year are shown.
                if( period.Start.Day == 1 &&
                    period.End.Month == (period.Start.Month ==12? 1 :period.Start.Month +1) &&
                    period.End.Year == (period.Start.Month == 12 ? period.Start.Year+1 : period.Start.Year))
                {
                    this.period = period.Start.ToString("MMMM yyyy", culture).Caseify();
                }
                else
                {
                    // Any other range shows both dates, with the end going through the converter
                    // in EndDate mode.
                    this.period = $"{startConverter.Convert(period.Start, typeof(string), null, culture)} - {endConverter.Convert(period.End, typeof(string), null, culture)}";
                }
            }

        }

        string contract;
        public string Contract { get => contract; }

        string schedule;
        public string Schedule { get => schedule; }

        string period;
        public string Period { get => period; }

        /// <summary>
        /// Shared by all instances, so month names and dates are always formatted for Swedish.
        /// </summary>
        static CultureInfo culture = new CultureInfo("sv-SE");
        static ShortDateConverter startConverter = new ShortDateConverter();
        static ShortDateConverter endConverter = new ShortDateConverter() { Mode = ConverterMode.EndDate };

    }
}
