/*
 * Backs a touch screen for planning a schedule substitution for one employment. The user picks a
 * substitution type and, depending on that type's date prompt, a start date and an end date. The
 * request goes to commands taken from the parent TouchViewModel. Types are read once in the
 * constructor from the contract's schedule-substitution reason group, and each carries its own
 * prompt. The selected type decides which dates are enabled, whether the range is checked and how
 * GetCurrentInterval fills missing dates from today. Dates are edited as on the absence screen:
 * calendar picks change only the date, and hour or minute steps wrap within the day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace WebTimeTouch
{
    /// <summary>
    /// Unlike the absence screen there is no open end and no list of existing entries, and the span
    /// it sends always ends one day after a start or end value.
    /// </summary>
    public class PlanScheduleViewModel : M3.Presentation.ViewModel.ViewModel
    {
        public ICommand PlanScheduleCommand { get; private set; }

        public ICommand ShowStartTimeCalendarCommand { get; private set; }

        public ICommand ShowEndTimeCalendarCommand { get; private set; }

        public ICommand AdjustTimeCommand { get; private set; }

        public ICommand IncreaseEndTimeCommand { get; private set; }

        public ICommand DecreaseStartTimeCommand { get; private set; }

        public ICommand DecreaseEndTimeCommand { get; private set; }

        public ICommand CancelPlanningCommand { get; private set; }

        Employment employment = null;

        private DateTime startTime = DateTime.Today;
        /// <summary>
        /// Defaults to midnight today, equal to startTime; the Range check accepts this because a
        /// day is added to the end before sending.
        /// </summary>
        private DateTime endTime = DateTime.Today;
        private List<TerminalIntervalType> intervalTypes;
        private TerminalIntervalType selectedIntervalType;
        private bool isStartTimeCalendarVisible = false;
        private bool isEndTimeCalendarVisible = false;
        /// <summary>
        /// Parent commands that receive the built interval for CanExecute and Execute; this object
        /// plans nothing by itself.
        /// </summary>
        private ICommand internalPlanSchedule;
        private ICommand internalCancel;

        public PlanScheduleViewModel(Employment employment, TouchViewModel parent)
        {
            this.employment = employment;
            this.internalPlanSchedule = parent.PlanSchedule;
            this.internalCancel = parent.CancelSchedule;

            this.PlanScheduleCommand = new DelegateCommand(OnPlanSchedule, OnCanPlanSchedule);
            this.CancelPlanningCommand = new DelegateCommand(OnCancel);
            this.ShowStartTimeCalendarCommand = new DelegateCommand(() => { this.IsStartTimeCalendarVisible = true; });
            this.ShowEndTimeCalendarCommand = new DelegateCommand(() => { this.IsEndTimeCalendarVisible = true; });
            this.AdjustTimeCommand = new DelegateCommand<string>(OnAdjustTimeCommand);

            // Types come only from the constructor's employment and are not re-read later.
            ParseIntervalTypes();
        }

        /// <summary>
        /// Same stepping rules as the absence screen: the hour and minute wrap within their range
        /// without changing the date, so 00:10 minus an hour gives 23:10 on the same day. Wrapped
        /// values get zero seconds, and unknown parameters do nothing.
        /// </summary>
        private void OnAdjustTimeCommand(string parameter)
        {
            switch (parameter)
            {
                case "addHourToStartTime":
                    if (this.StartTime.Hour == 23) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, 0, this.StartTime.Minute, 0); }
                    else { this.StartTime = this.StartTime.AddHours(1); }
                    break;
                case "addMinuteToStartTime":
                    if (this.StartTime.Minute == 59) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, this.StartTime.Hour, 0, 0); }
                    else { this.StartTime = this.StartTime.AddMinutes(1); }
                    break;
                case "subtractHourFromStartTime":
                    if (this.StartTime.Hour == 0) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, 23, this.StartTime.Minute, 0); }
                    else { this.StartTime = this.StartTime.Subtract(new TimeSpan(1, 0, 0)); }
                    break;
                case "subtractMinuteFromStartTime":
                    if (this.StartTime.Minute == 0) { this.StartTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, this.StartTime.Hour, 59, 0); }
                    else { this.StartTime = this.StartTime.Subtract(new TimeSpan(0, 1, 0)); }
                    break;
                case "addHourToEndTime":
                    if (this.EndTime.Hour == 23) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, 0, this.EndTime.Minute, 0); }
                    else { this.EndTime = this.EndTime.AddHours(1); }
                    break;
                case "addMinuteToEndTime":
                    if (this.EndTime.Minute == 59) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, this.EndTime.Hour, 0, 0); }
                    else { this.EndTime = this.EndTime.AddMinutes(1); }
                    break;
                case "subtractHourFromEndTime":
                    if (this.EndTime.Hour == 0) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, 23, this.EndTime.Minute, 0); }
                    else { this.EndTime = this.EndTime.Subtract(new TimeSpan(1, 0, 0)); }
                    break;
                case "subtractMinuteFromEndTime":
                    if (this.EndTime.Minute == 0) { this.EndTime = new DateTime(this.EndTime.Year, this.EndTime.Month, this.EndTime.Day, this.EndTime.Hour, 59, 0); }
                    else { this.EndTime = this.EndTime.Subtract(new TimeSpan(0, 1, 0)); }
                    break;
            }
        }

        private void ParseIntervalTypes()
        {
            if (this.employment != null && this.employment.Contract != null && this.employment.Contract.RegistrationReasons != null && this.employment.Contract.RegistrationReasons.Any())
            {
                // Only the first group whose function is ScheduleSubstitution is used; any later
                // group with that function is ignored.
                var group = this.employment.Contract.RegistrationReasons.Where(o => o.ReasonGroup != null && o.ReasonGroup.FunctionSpecified == true && o.ReasonGroup.Function == RegistrationReasonGroupFunction.ScheduleSubstitution).FirstOrDefault();
                if (group != null && group.ReasonGroup != null && group.ReasonGroup.Reason != null)
                {
                    // Keeps reasons that have a substitution schedule and a usage of
                    // TerminalAndManual or TeamPlanning.
                    this.intervalTypes = group.ReasonGroup.Reason.Where(o => o.SubstitutionSchedule != null && o.UsageSpecified == true && (o.Usage == RegistrationUsage.TerminalAndManual || o.Usage == RegistrationUsage.TeamPlanning)).Select(
                       i =>
                       {
                           // Builds a new type from the schedule's Ids with the reason's Text as
                           // its name, so the list shows reason texts.
                           var type = new ScheduleIntervalType() { Id = i.SubstitutionSchedule.Item.Id, Name = i.Text };
                           // A reason with no prompt specified gets None, which disables both
                           // dates and makes GetCurrentInterval use today.
                           return new TerminalIntervalType(type, i.DatePromptSpecified ? i.DatePrompt : RegistrationDatePrompt.None);
                       }
                           ).ToList();
                    // Sorted by name; the first becomes the default selection, or null if nothing
                    // matched, which keeps PlanScheduleCommand disabled.
                    this.intervalTypes.Sort(new Comparison<TerminalIntervalType>((TerminalIntervalType a, TerminalIntervalType b) => { return a.Name.CompareTo(b.Name); }));
                    this.selectedIntervalType = this.intervalTypes.FirstOrDefault();
                }
            }
        }

        private void OnPlanSchedule()
        {
            // Sends an interval built at the moment of the tap from the current selection and
            // dates.
            this.internalPlanSchedule.Execute(this.GetCurrentInterval());
        }

        private void OnCancel()
        {
            this.internalCancel.Execute(null);
        }

        /// <summary>
        /// Missing dates are filled from today. With None the span is today 00:00 to tomorrow
        /// 00:00. With From and a start of day D 00:00 it is D to D+1. With Range, a start of D
        /// 00:00 and an end of D+2 00:00 give D to D+3 00:00, so the end day is covered whole.
        /// </summary>
        private HourlyScheduleInterval GetCurrentInterval()
        {
            return new HourlyScheduleInterval()
            {
                Start = this.StartTimeEnabled ? this.StartTime : DateTime.Now.Date,
                End = this.EndTimeEnabled ? this.EndTime.AddDays(1) : this.StartTimeEnabled ? this.StartTime.AddDays(1) : DateTime.Now.Date.AddDays(1),
                Item = selectedIntervalType != null ? new ScheduleIntervalType() { Id = new Identifier[] { selectedIntervalType.Id } } : null
            };
        }

        private bool OnCanPlanSchedule()
        {
            // The range is checked for the selected prompt first, then a selection is required,
            // and then the parent's CanExecute decides with the same interval that OnPlanSchedule
            // would send.
            return this.ValidateTimeRange() && this.selectedIntervalType != null && this.internalPlanSchedule.CanExecute(this.GetCurrentInterval());
        }

        private bool ValidateTimeRange()
        {
            // No selection, or a prompt other than the three handled, gives false.
            if (this.selectedIntervalType != null)
            {
                switch (this.selectedIntervalType.DatePrompt)
                {
                    // None and From need no check because the end is derived from the start or
                    // from today.
                    case RegistrationDatePrompt.None:
                        return true;
                    case RegistrationDatePrompt.From:
                        return true;
                    case RegistrationDatePrompt.Range:
                        // An end equal to the start is allowed, since a day is added to the end
                        // before sending.
                        return endTime >= startTime;
                }
            }
            return false;
        }

        public bool IsStartTimeCalendarVisible
        {
            set
            {
                this.isStartTimeCalendarVisible = value;
                this.RaisePropertyChangedEvent("IsStartTimeCalendarVisible");
            }
            get
            {
                return this.isStartTimeCalendarVisible;
            }
        }

        public bool IsEndTimeCalendarVisible
        {
            set
            {
                this.isEndTimeCalendarVisible = value;
                this.RaisePropertyChangedEvent("IsEndTimeCalendarVisible");
            }
            get
            {
                return this.isEndTimeCalendarVisible;
            }
        }

        public bool StartTimeEnabled
        {
            get
            {
                // Follows the selection's prompt and is true for From and Range;
                // GetCurrentInterval uses it to choose between StartTime and today.
                return this.SelectedIntervalType != null && this.SelectedIntervalType.HasFromDate;
            }
        }

        public bool EndTimeEnabled
        {
            get
            {
                // True only for Range; when false, GetCurrentInterval ignores EndTime.
                return this.SelectedIntervalType != null && this.SelectedIntervalType.HasToDate;
            }
        }

        public DateTime StartTime
        {
            set
            {
                // As on the absence screen, a change of calendar day keeps the chosen hour and
                // minute and only swaps the date; a same-day value is taken whole.
                if (this.startTime.Date != value.Date)
                {
                    // Example: with 14:00 stored and a calendar pick of another day, the result is
                    // 14:00 on that day.
                    this.startTime = new DateTime(value.Year, value.Month, value.Day, this.startTime.Hour, this.startTime.Minute, 0);
                }
                else
                {
                    this.startTime = value;
                }
                this.RaisePropertyChangedEvent("StartTime");
                // Hides the start calendar on every assignment, including those from step
                // commands.
                this.IsStartTimeCalendarVisible = false;
            }
            get
            {
                return this.startTime;
            }
        }

        public DateTime EndTime
        {
            set
            {
                // Same date rule as StartTime, with the days compared through their short date
                // text.
                if (this.endTime.ToShortDateString() != value.ToShortDateString())
                {
                    this.endTime = new DateTime(value.Year, value.Month, value.Day, this.endTime.Hour, this.endTime.Minute, 0);
                }
                else
                {
                    this.endTime = value;
                }
                this.RaisePropertyChangedEvent("EndTime");
                this.IsEndTimeCalendarVisible = false;
            }
            get
            {
                return this.endTime;
            }
        }

        public List<TerminalIntervalType> IntervalTypes
        {
            get
            {
                return this.intervalTypes;
            }
        }

        public TerminalIntervalType SelectedIntervalType
        {
            get
            {
                return this.selectedIntervalType;
            }
            set
            {
                this.selectedIntervalType = value;
                // Also raises StartTimeEnabled and EndTimeEnabled, which are computed from the
                // selection and have no setters of their own.
                this.RaisePropertyChangedEvent("SelectedIntervalType", "StartTimeEnabled", "EndTimeEnabled");
            }
        }
    }
}
