/*
 * Represents one day column of the on-call plan and holds only the owning plan view model and the
 * day's start. It stores no intervals: each read of DayIntervals asks the plan for the intervals
 * that overlap this day, so a day shows new data only when the plan rebuilds its day models.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using M3.Presentation.ViewModel;
using PRITANEX.Localization;

namespace LanvoTo.Client.Advanced
{
    public class OrganizationOnCallPlanDayModel : ViewModel
    {
        #region Constructors

        public OrganizationOnCallPlanDayModel(OrganizationOnCallPlanViewModel parent, DateTime date)
            : base(parent)
        {
            schedule = parent;
            this.date = date;
        }

        #endregion

        #region Methods

        #endregion

        #region Properties

        public DateTime DayStart
        {
            get
            {
                return date;
            }
        }

        public DateTime DayEnd
        {
            get
            {
                return date.AddDays(1);
            }
        }

        public ObservableCollection<OrganizationOnCallPlanInterval> DayIntervals
        {
            get
            {
                // Builds a fresh collection on every read. An interval that crosses midnight
                // overlaps both days, so it appears in both.
                return new ObservableCollection<OrganizationOnCallPlanInterval>(schedule.GetIntervalsForDate(DayStart, DayEnd));
            }
        }

        #endregion

        #region Events

        #endregion

        #region Fields

        private OrganizationOnCallPlanViewModel schedule;
        private DateTime date;

        #endregion
    }
}
