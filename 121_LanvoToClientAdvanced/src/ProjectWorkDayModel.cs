using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Model for a work day in a project
    /// </summary>
    public class ProjectWorkDayModel : M3.Presentation.ViewModel.ViewModel
    {
        #region Private members
        /// <summary>
        /// Parent view model. Every interval, progress and account query goes through it, so this
        /// model holds nothing of its own except the date and the highlight flag.
        /// </summary>
        private OrganizationProjectCorrectionViewModel schedule;
        private DateTime date;
        private bool isHighlighted;

        //Not shown, but used for hashcode function
        private int id;
        #endregion

        /// <summary>
        /// Creates a new instance of ProjectWorkDayModel
        /// </summary>
        /// <param name="parent">Parent view model</param>
        /// <param name="date">Date for work day</param>
        /// <param name="isHighlighted">Whether to highlight work day</param>
        public ProjectWorkDayModel(OrganizationProjectCorrectionViewModel parent, DateTime date, bool isHighlighted)
            : base(parent)
        {
            this.schedule = parent;
            this.date = date;
            this.isHighlighted = isHighlighted;
        }

        /// <summary>
        /// Start of the date
        /// </summary>
        public DateTime DayStart
        {
            // Returned as passed, without truncating to midnight, so any time part in the date
            // also shifts the queried range.
            get { return this.date; }
        }

        /// <summary>
        /// End of the date (midnight n+1)
        /// </summary>
        public DateTime DayEnd
        {
            // Always 24 hours after DayStart. A date at 00:00 gives a range ending at 00:00 the
            // next day; a date at 08:00 would end at 08:00 the next day.
            get { return this.date.AddDays(1); }
        }

        /// <summary>
        /// Whether work day should be highlighted
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                return this.isHighlighted;
            }
            set
            {
                this.isHighlighted = value;
                // Notifies bindings so the highlight is redrawn when the flag changes.
                RaisePropertyChangedEvent("IsHighlighted");
            }
        }

        /// <summary>
        /// Wheter the work day is todays, used for highlighting
        /// </summary>
        public bool IsToday
        {
            // Compares only the date parts, so any time part on the date is ignored. Evaluated on
            // every read and never raised as changed, so it will not update past midnight without
            // a reload.
            get { return this.date.Date == DateTime.Today; }
        }

        /// <summary>
        /// Time schedule intervals for date
        /// </summary>
        public IEnumerable<object> Intervals
        {
            get
            {
                // OfType<object> exposes the result as IEnumerable<object> for binding. The query
                // is re-run on every read of the property.
                return schedule.GetResultingIntervalsForDate(DayStart, DayEnd).OfType<object>();
            }
        }

        /// <summary>
        /// Project schedule intervals for date (scheduled per employee for given cost centers/activities/projects)
        /// </summary>
        public IEnumerable<object> ProjectIntervals
        {
            get
            {
                return schedule.GetProjectIntervalsForDate(DayStart, DayEnd).OfType<object>();
            }
        }

        /// <summary>
        /// Manually entered project intervals for date
        /// </summary>
        public IEnumerable<object> ManualProjectIntervals
        {
            get
            {
                return schedule.GetManualProjectIntervalsForDate(DayStart, DayEnd).OfType<object>();
            }
        }

        /// <summary>
        /// Activity progress for project schedule
        /// </summary>
        public IEnumerable<object> ActivityProgress
        {
            get
            {
                // Without project reporting in the license this returns null, not an empty
                // sequence, so bindings must tolerate null.
                if(LicenseViewModel.Current.HasProjectReporting)
                    return schedule.GetActivityProgressForDate(DayStart, DayEnd).OfType<object>();

                return null;
            }
        }

        /// <summary>
        /// Activity progress for manually entered project schedule
        /// </summary>
        public IEnumerable<object> ManualActivityProgress
        {
            get
            {
                // Same license rule as ActivityProgress: null when project reporting is not
                // licensed.
                if(LicenseViewModel.Current.HasProjectReporting)
                    return schedule.GetManualActivityProgressForDate(DayStart, DayEnd).OfType<object>();

                return null;
            }
        }

        /// <summary>
        /// Simulated project account transactions
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> ProjectAccountTransactions
        {
            get
            {
                // The account sums are looked up by DayStart only, not by the DayStart–DayEnd
                // range the interval queries use.
                return schedule.GetAccountProjectTransactionsForDate(DayStart);
            }
        }

        /// <summary>
        /// Simulated time account transactions
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> TimeAccountTransactions
        {
            get
            {
                return schedule.GetAccountTransactionsForDate(DayStart);
            }
        }

        /// <summary>
        /// Simulated unit account transactions
        /// </summary>
        public IEnumerable<CorrectionAccountSumViewModel> ProjectUnitAccountTransactions
        {
            get
            {
                return schedule.GetUnitAccountTransactionsForDate(DayStart);
            }
        }

        /// <summary>
        /// Raises property changed event for work day events to reload day activity data in ui
        /// </summary>
        public void InvalidateEvents()
        {
            // Only the two progress properties are re-raised. Intervals and account sums are not
            // refreshed by this call.
            RaisePropertyChangedEvent("ActivityProgress", "ManualActivityProgress");
        }

        /// <summary>
        /// Equals implementation for model, compares the id for the work day
        /// </summary>
        /// <param name="obj">Comparison object</param>
        /// <returns>Whether two instance represents the same work day</returns>
        public override bool Equals(object obj)
        {
            // Equality and the hash depend only on id. Two instances with the same id are equal
            // even if their dates differ.
            return obj is ProjectWorkDayModel && id == ((ProjectWorkDayModel)obj).id;
        }

        /// <summary>
        /// Returns the id for the work day
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return id;
        }
    }

    /// <summary>
    /// Model for a project interval being displayed in the ui in organization montly correction
    /// </summary>
    public class CorrectionProjectIntervalModel
    {
        /// <summary>
        /// Creates a new instance of CorrectionProjectIntervalModel
        /// </summary>
        /// <param name="start">Start for inteval</param>
        /// <param name="end">End for interval</param>
        /// <param name="name">Name for interval (activity/cost center/project name)</param>
        /// <param name="isManual">Whether entry is manually entered</param>
        public CorrectionProjectIntervalModel(DateTime start, DateTime end, string name, bool isManual)
        {
            IsManual = isManual;
            Start = start;
            End = end;
            Name = name;
        }

        /// <summary>
        /// Start
        /// </summary>
        public DateTime Start { get; set; }

        /// <summary>
        /// End
        /// </summary>
        public DateTime End { get; set; }

        /// <summary>
        /// Name of activity, cost center or project
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Interval length (End - Start)
        /// </summary>
        public TimeSpan IntervalLength
        {
            // Not validated. It is negative when End is before Start.
            get { return End - Start; }
        }

        /// <summary>
        /// Whether interval is manually entered
        /// </summary>
        public bool IsManual { get; set; }

        /// <summary>
        /// Interval type, always returns "None" with SDK
        /// </summary>
        public ScheduleStandardIntervalType Type
        {
            get
            {
                // Constant, so every instance reports None whatever its name or manual flag.
                return ScheduleStandardIntervalType.Unknown;
            }
        }
    }

    /// <summary>
    /// Transaction of activities for a specific day
    /// </summary>
    public class TransactionaActivityLevel
    {
        /// <summary>
        /// Location in hierarchy of activities
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Dictionary containing keys
        /// </summary>
        public Dictionary<int, string> Activities { get; set; }

        public AccountTransaction Transaction { get; set; }

        /// <summary>
        /// Activities name
        /// </summary>
        public string Name { get; set; }
    }
}
