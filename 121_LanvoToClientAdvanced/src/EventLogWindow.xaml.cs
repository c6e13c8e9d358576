/*
 * Shows a filterable list of event log records for a chosen date period. EventLogWindowViewModel
 * turns the non-empty filter fields into a key/value dictionary, fetches the period's records from
 * BocifModel.Current.EventLog through DoAsyncWork, and wraps each record in an EventLogViewModel,
 * newest first. ViewPeriodViewModel holds the period, which defaults to the current calendar
 * month. EventLogViewModel and EventLogEmployeeViewModel expose read-only display text. Filter
 * edits take effect only when Refresh runs again.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using M3.Presentation.Chrome;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;

    public partial class EventLogWindow : ChromelessWindow
    {
        public EventLogWindow()
        {
            this.InitializeComponent();
        }
    }

    public class EventLogWindowViewModel : ViewModel
    {
        public EventLogWindowViewModel(ViewModel parent) : base(parent)
        {
            this.RefreshCommand = new DelegateCommand(this.Refresh);
            this.ClearFilterCommand = new DelegateCommand(this.OnClearFilterCommand);
            // ViewPeriod must exist before the Refresh below, because Refresh reads
            // ViewPeriod.ToViewPeriod(); in the other order it would dereference null. On this
            // first call every filter is still null, so the fetch sends an empty filter for the
            // current month.
            this.ViewPeriod = new ViewPeriodViewModel(this);
            this.RaisePropertyChangedEvent("ViewPeriod");
            this.Refresh();
        }

        public void Refresh()
        {
            // Only filled fields become entries, so a null or empty field puts no limit on that
            // key, and an empty dictionary asks for every record in the period.
            var filter = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(this.FilterEmployeeNumber))
                filter.Add("empNr", this.FilterEmployeeNumber);

            if (!string.IsNullOrEmpty(this.FilterName))
                filter.Add("name", this.FilterName);

            if (!string.IsNullOrEmpty(this.FilterEventText))
                filter.Add("eventText", this.FilterEventText);

            // FilterType is left out both when it is empty and when it equals "-1", so that value
            // never reaches the server as a type limit.
            if (!string.IsNullOrEmpty(this.FilterType) && this.FilterType != "-1")
                filter.Add("type", this.FilterType);

            if (!string.IsNullOrEmpty(this.FilterEmployeeId))
                filter.Add("empId", this.FilterEmployeeId);

            if (!string.IsNullOrEmpty(this.FilterEmploymentId))
                filter.Add("emtId", this.FilterEmploymentId);

            if (!string.IsNullOrEmpty(this.FilterResourceMembershipId))
                filter.Add("rmId", this.FilterResourceMembershipId);


            // The first delegate does the fetch and its result is passed to the second;
            // ToViewPeriod runs inside the fetch and builds a new ViewPeriod from the current
            // Start and End.
            DoAsyncWork(
                () => BocifModel.Current.EventLog.GetAll(this.ViewPeriod.ToViewPeriod(), "employee|employment/employee|resourcemembership/employment/employee", filter),
                result =>
                {
                    // The list is replaced, not edited, so bound views only see it through the
                    // notification that follows. CreatedAt is fixed-width, zero-padded text
                    // running from year down to seconds, so descending string order matches
                    // newest-first time order.
                    this.EventLogs =
                        result.Select(o => new EventLogViewModel(this, o))
                              .OrderByDescending(o => o.CreatedAt)
                              .ToList();
                    this.RaisePropertyChangedEvent("EventLogs");
                }
            );
        }


        /// <summary>
        /// Blanks every filter and notifies the bindings in a single call but does not refresh;
        /// because Refresh skips empty strings, the next Refresh fetches the whole period
        /// unfiltered.
        /// </summary>
        private void OnClearFilterCommand()
        {
            this.FilterEmployeeNumber    = "";
            this.FilterName              = "";
            this.FilterEventText         = "";
            this.FilterType              = "";
            this.FilterEmployeeId        = "";
            this.FilterEmploymentId      = "";
            this.FilterResourceMembershipId   = "";
            this.RaisePropertyChangedEvent("FilterEmployeeNumber", "FilterName", "FilterEventText", "FilterType", "FilterEmployeeId", "FilterEmploymentId", "FilterResourceMembershipId");
        }

        public ICommand RefreshCommand { get; private set; }
        public ICommand ClearFilterCommand { get; private set; }

        public List<EventLogViewModel> EventLogs { get; set; }

        public ViewPeriodViewModel ViewPeriod { get; set; }

        public string FilterEmployeeNumber { get; set; }
        public string FilterName { get; set; }
        public string FilterEventText { get; set; }
        public string FilterType { get; set; }
        public string FilterEmployeeId { get; set; }
        public string FilterEmploymentId { get; set; }
        public string FilterResourceMembershipId { get; set; }
    }

    public class ViewPeriodViewModel : ViewModel
    {
        private ViewPeriod _viewPeriod;

        public ViewPeriodViewModel(ViewModel parent) : base(parent)
        {
            // Default period runs from day 1 to the month's last day, both at midnight;
            // DaysInMonth supplies the end day, for example 29 for February in a leap year and 28
            // otherwise.
            this._viewPeriod = new ViewPeriod(
                                               new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1),
                                               new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month))
                                               );

            this.RaisePropertyChangedEvent("Start,End");

        }

        public ViewPeriodViewModel(ViewModel parent, ViewPeriod viewPeriod) : base(parent)
        {
            _viewPeriod = viewPeriod;
        }

        public ViewPeriod ToViewPeriod()
        {
            return new ViewPeriod(this.Start, this.End);
        }

        public DateTime Start
        {
            get { return _viewPeriod.Start; }
            set
            {
                // Setters write through to the wrapped ViewPeriod, which ToViewPeriod then reads.
                _viewPeriod.Start = value;
                this.RaisePropertyChangedEvent("Start");
            }
        }

        public DateTime End
        {
            get { return _viewPeriod.End; }
            set
            {
                _viewPeriod.End = value;
                this.RaisePropertyChangedEvent("End");
            }
        }
    }

    public class EventLogViewModel : ViewModel
    {
        private EventLog _eventLog;

        /// <summary>
        /// Employee and CreatedBy stay null when the record has no matching employee, so bindings
        /// to them must allow null.
        /// </summary>
        public EventLogViewModel(ViewModel parent, EventLog eventLog) : base(parent)
        {
            _eventLog = eventLog;

            if (eventLog.Employee != null)
                this.Employee = new EventLogEmployeeViewModel(this, eventLog.Employee);
            if (eventLog.CreatedBy != null)
                this.CreatedBy = new EventLogEmployeeViewModel(this, eventLog.CreatedBy);
        }

        public EventType Type
        {
            get { return _eventLog.Type; }
        }

        public string EventText
        {
            get { return _eventLog.Event; }
        }

        /// <summary>
        /// The sort in Refresh relies on this fixed-width pattern, so changing the format can
        /// change the list order.
        /// </summary>
        public string CreatedAt
        {
            get { return _eventLog.CreatedAt.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        public EventLogEmployeeViewModel Employee { get; set; }
        public EventLogEmployeeViewModel CreatedBy { get; set; }

        /// <summary>
        /// Empty string when the record has no employment; otherwise the id converted by
        /// ToInternalInt and printed as a number.
        /// </summary>
        public string EmploymentId
        {
            get
            {
                if (this._eventLog.Employment != null)
                    return (_eventLog.Employment.Id).ToInternalInt().Value.ToString();

                return string.Empty;
            }
        }

        public string ResourceMembershipId
        {
            get
            {
                if (this._eventLog.ResourceMembership != null)
                    return (_eventLog.ResourceMembership.Id).ToInternalInt().Value.ToString();

                return string.Empty;
            }
        }
    }

    public class EventLogEmployeeViewModel : ViewModel
    {
        private Employee _employee;

        public EventLogEmployeeViewModel(ViewModel parent, Employee employee) : base(parent)
        {
            _employee = employee;
        }

        public string Name
        {
            get { return _employee.Name.Format(); }
        }

        public string Id
        {
            get { return (_employee.Id).ToInternalInt().Value.ToString(); }
        }

        public string EmployeeNumber
        {
            get { return _employee.EmployeeNumber; }
        }
    }
}
