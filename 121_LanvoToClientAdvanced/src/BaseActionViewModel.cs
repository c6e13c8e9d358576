/*
 * Base class for the bulk-change actions. It holds the chosen date and time text, a log that grows
 * one line per message and notifies the UI on every change, and the employees chosen in the parent
 * BulkActionViewModel. Each subclass supplies RunAction. TimeSpanFromString turns user text into a
 * TimeSpan, and on bad input it adds a line to the log before throwing.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using PRITANEX.Localization;
using System.Windows.Controls;
using LanvoTo.WebTime.Bocif;
using System.Windows;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

#endregion

namespace LanvoTo.Client.Advanced
{
    public abstract class BaseActionViewModel : ViewModel
    {
        private string _logText;
        protected BaseActionViewModel(BulkActionViewModel parent) : base(parent)
        {
        }
        public DateTime ActionDate { get; set; }
        public string ActionTime { get; set; }
        public string LogText
        {
            get
            {
                return _logText;
            }
            set
            {
                _logText = value;
                RaisePropertyChangedEvent("LogText");
            }
        }

        public abstract void RunAction();
        /// <summary>
        /// Each read copies the parent's ObservableCollection into a new List, so a loop over the
        /// result is not affected by later selections. The cast throws if ParentModel is not a
        /// BulkActionViewModel.
        /// </summary>
        public List<SimpleEmployeeViewModel> SelectedEmployees { get { return ((BulkActionViewModel)ParentModel).SelectedEmployees.ToList(); } }

        /// <summary>
        /// Accepts "H:M" or just "H". "7:30" gives 7 h 30 min and "8" gives 8 h. Hours are not
        /// capped, so "25:00" gives 1 day 1 hour. Null or whitespace logs a line and throws a plain
        /// Exception.
        /// </summary>
        public TimeSpan TimeSpanFromString(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                LogText = LogText+ string.Format("Fel format på tid {0}", time) + Environment.NewLine;
                throw new Exception();
            }
            // Only the first two parts are read, so "7:30:15" becomes 7:30. A missing part, as in
            // "7:", makes Convert.ToInt32 throw. That exception is logged and then rethrown.
            if (time.Contains(':'))
            {
                int hour;
                int min;
                try
                {
                    hour = Convert.ToInt32(time.Split(':')[0]);
                    min = Convert.ToInt32(time.Split(':')[1]);
                    return new TimeSpan(hour, min, 0);
                }
                catch (Exception ex)
                {
                    LogText = LogText + string.Format("Fel format på tid {0}", time) + Environment.NewLine; 
                    // A bare throw rethrows the conversion exception with its stack intact, so the
                    // caller sees the real cause after the log line is written.
                    throw;
                }
            }
            else
            {
                int hour;
                try
                {
                    hour = Convert.ToInt32(time);
                    return new TimeSpan(hour, 0, 0);
                }
                catch (Exception ex)
                {
                    LogText = LogText + string.Format("Fel format på tid {0}", time) + Environment.NewLine;
                    throw;
                }
            }
        }
    }
}
