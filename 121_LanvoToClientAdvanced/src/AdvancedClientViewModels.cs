using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using PRITANEX.Help;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// One employee's alerts of one kind in the alert window; the reminder opens a mail to the
    /// employee's first e-mail address with the kind as subject.
    /// </summary>
    public class AlertEmployeeViewModel : ViewModel, IComparable<AlertEmployeeViewModel>
    {
        private readonly Employee employee;
        private readonly List<WorkdayIntervalViolationAlert> alerts;
        private readonly string description;

        public AlertEmployeeViewModel(Employee employee, IEnumerable<WorkdayIntervalViolationAlert> alerts, string description)
        {
            this.employee = employee;
            this.alerts = alerts.ToList();
            this.description = description;
            SendReminderCommand = new DelegateCommand(OnSendReminder, () => HasEmail);
        }

        public Employee Employee
        {
            get { return employee; }
        }

        public IEnumerable<WorkdayIntervalViolationAlert> Alerts
        {
            get { return alerts; }
        }

        public int Count
        {
            get { return alerts.Count; }
        }

        public WorkdayViolationLevel HighestViolationLevel
        {
            get
            {
                return alerts.Where(a => a.WorkdayInterval != null && a.WorkdayInterval.ViolationLevelSpecified)
                    .Select(a => a.WorkdayInterval.ViolationLevel)
                    .DefaultIfEmpty(WorkdayViolationLevel.Low)
                    .Max();
            }
        }

        private string Email
        {
            get
            {
                return employee.ContactInformation != null && employee.ContactInformation.Email != null
                    ? employee.ContactInformation.Email.FirstOrDefault(e => !string.IsNullOrEmpty(e))
                    : null;
            }
        }

        public bool HasEmail
        {
            get { return Email != null; }
        }

        public ICommand SendReminderCommand { get; private set; }

        // The highest violation level first, as the alert window reads the first employee for its type's level.
        public int CompareTo(AlertEmployeeViewModel other)
        {
            return other.HighestViolationLevel.CompareTo(HighestViolationLevel);
        }

        private void OnSendReminder()
        {
            Process.Start("mailto:" + Email + "?subject=" + Uri.EscapeDataString(description ?? string.Empty));
        }
    }

    /// <summary>
    /// The preferences panel of the header.
    /// </summary>
    public class PreferencesViewModel : ViewModel
    {
        public PreferencesViewModel(ViewModel parent)
            : base(parent)
        {
        }

        public bool ShowScheduleView
        {
            get { return OrganizationPreferences.Instance.ShowScheduleView; }
            set { OrganizationPreferences.Instance.ShowScheduleView = value; }
        }
    }

    /// <summary>
    /// The notification area of the main window.
    /// </summary>
    public class NotificationViewModel : ViewModel
    {
        public NotificationViewModel(ViewModel parent)
            : base(parent)
        {
        }
    }

    /// <summary>
    /// Help search over the help pages in the Help folder beside the program (020's searcher, indexed when made).
    /// </summary>
    public class HelpViewModel : ViewModel
    {
        private static readonly string HelpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");

        public HelpViewModel(ViewModel parent)
            : base(parent)
        {
            // 020 indexes on a pool thread and reports the end through the dispatcher given.
            Searcher = new HelpSearcher { DocumentBase = HelpFolder, Dispatcher = a => ModelDispatcher.BeginInvoke(a) };
            Searcher.Reindex();
        }

        /// <summary>
        /// True when the Help folder holds pages.
        /// </summary>
        public static bool IsHelpAvailable
        {
            get { return Directory.Exists(HelpFolder) && Directory.GetFiles(HelpFolder, "*.htm*", SearchOption.AllDirectories).Any(); }
        }

        public HelpSearcher Searcher { get; private set; }
    }

    /// <summary>
    /// Sent when the help panel is shown or hidden.
    /// </summary>
    public class HelpVisibleMessage
    {
        public bool IsVisible { get; set; }
    }

    /// <summary>
    /// Sent when the schedule columns' window moves to another first day.
    /// </summary>
    public class ResourceScheduleWindowChanged
    {
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// A time range painted on the correction grid, in either direction.
    /// </summary>
    public class TimePainterRange
    {
        public TimePainterRange(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        public DateTime From { get; private set; }
        public DateTime To { get; private set; }

        public DateTime Earliest
        {
            get { return From < To ? From : To; }
        }

        public DateTime Latest
        {
            get { return From < To ? To : From; }
        }

        public TimeSpan Length
        {
            get { return Latest - Earliest; }
        }
    }
}
