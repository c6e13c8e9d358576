/*
 * Keeps the visible time window of a project overview. SetProjectRange derives a day-aligned
 * project range and a month-aligned full range, and seeds the view window from the project range
 * on its first call only. ViewStart and ViewEnd are each clamped against the other, so the window
 * stays between one hour and 180 days wide. The editing values set the time grid's snap step and
 * its scale.
 */
using System;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ProjectOverviewViewModel : ViewModel, IProjectItem
    {
        public ProjectOverviewViewModel()
        {
        }

        private ProjectViewModel project;
        public ProjectViewModel Project
        {
            get
            {
                return project;
            }
            set
            {
                if (this.project != value)
                {
                    this.project = value;
                    this.RaisePropertyChangedEvent("Project");
                }
            }
        }

        public string ProjectItemType { get { return "Overview"; } }

        #region Helpers
        private static readonly TimeSpan minView = TimeSpan.FromHours(1);
        private static readonly TimeSpan maxView = TimeSpan.FromDays(180);
        private DateTime projectStart;
        private DateTime projectEnd;
        /// <summary>
        /// Start is cut to midnight and end becomes midnight of the following day, so the range
        /// excludes its end. The full range runs from the first of the start's month to the first
        /// of the month after the end, and December rolls into January of the next year. Example: a
        /// start on the 14th at 10:00 and an end on the 20th give a project range from the 14th to
        /// the 21st.
        /// </summary>
        public void SetProjectRange(DateTime start, DateTime end)
        {
            this.projectStart = start.Date;
            this.projectEnd = end.Date.AddDays(1);

            this.FullViewStart = new DateTime(projectStart.Year, projectStart.Month, 1);
            this.FullViewEnd = new DateTime(projectEnd.Month == 12 ? projectEnd.Year + 1 : projectEnd.Year, projectEnd.Month == 12 ? 1 : projectEnd.Month + 1, 1);

            // Only the first call sets the window. It writes the fields directly and skips the
            // clamps, so a project longer than 180 days opens at its full length. Later calls keep
            // the current window.
            if (!isViewInitialized)
            {
                this.viewStart = projectStart;
                this.viewEnd = projectEnd;
                this.isViewInitialized = true;
                this.RaisePropertyChangedEvent("ViewStart", "ViewEnd");
            }
        }
        #endregion
        #region View range properties
        private DateTime viewStart;
        public DateTime ViewStart
        {
            get { return this.viewStart; }
            set {
                if (this.viewStart != value) {
                    // Example: with viewEnd at 12:00, a requested 11:30 becomes 11:00. Each side
                    // clamps against the other's current value, so setting ViewStart first when
                    // shifting the window forward can clamp it against the old end. Set ViewEnd
                    // first for such a shift.
                    if (value > this.viewEnd - ProjectOverviewViewModel.minView)
                        this.viewStart =this. viewEnd - ProjectOverviewViewModel.minView;
                    else if (value < this.viewEnd - ProjectOverviewViewModel.maxView)
                        this.viewStart = this.viewEnd - ProjectOverviewViewModel.maxView;
                    else
                        this.viewStart = value;

                    this.RaisePropertyChangedEvent("ViewStart");
                }
            }
        }

        /// <summary>
        /// Starting at MaxValue keeps viewEnd - minView within DateTime's range before
        /// initialization. A default end of MinValue would make that subtraction throw.
        /// </summary>
        private DateTime viewEnd = DateTime.MaxValue;
        public DateTime ViewEnd
        {
            get { return this.viewEnd; }
            set {
                if (this.viewEnd != value) {
                    if (value < this.viewStart + ProjectOverviewViewModel.minView)
                        this.viewEnd = this.viewStart + ProjectOverviewViewModel.minView;
                    else if (value > this.viewStart + ProjectOverviewViewModel.maxView)
                        this.viewEnd = this.viewStart + ProjectOverviewViewModel.maxView;
                    else
                        this.viewEnd = value;

                    this.RaisePropertyChangedEvent("ViewEnd");
                }
            }
        }

        private DateTime fullViewStart;
        public DateTime FullViewStart
        {
            get { return this.fullViewStart; }
            set
            {
                this.fullViewStart = value;
                this.RaisePropertyChangedEvent("FullViewStart");
            }
        }

        private DateTime fullViewEnd;
        public DateTime FullViewEnd
        {
            get { return this.fullViewEnd; }
            set
            {
                this.fullViewEnd = value;
                this.RaisePropertyChangedEvent("FullViewEnd");
            }
        }

        /// <summary>
        /// At 2.5 minutes per pixel, a 30-minute tick spans 12 pixels.
        /// </summary>
        public TimeSpan EditingTick { get { return TimeSpan.FromMinutes(30); } }
        public TimeSpan EditingTimePerPixel { get { return TimeSpan.FromMinutes(2.5); } }

        private bool isViewInitialized;
        #endregion
    }
}
