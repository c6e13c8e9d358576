/*
 * Exposes the current local time as a display string, raising its change notification from a
 * one-second DispatcherTimer, which starts on creation, so bound views refresh every second.
 */
using System;
using System.Windows.Threading;
using M3.Presentation.ViewModel;
using PRITANEX.Localization;

namespace LanvoTo.Client.Advanced {
    public class OrganizationClockViewModel : ViewModel {
        DispatcherTimer timer;

        public OrganizationClockViewModel(ViewModel parent) : base(parent) {
            timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, OnTimerTick, ModelDispatcher);
        }

        void OnTimerTick(object sender, EventArgs args) {
            RaisePropertyChangedEvent("Time");
        }

        /// <summary>
        /// Formatted with the current culture as full weekday name, abbreviated month, day, year
        /// and 24-hour time.
        /// </summary>
        public string Time {
            get {
                return DateTime.Now.ToString("dddd, MMM d yyyy, HH:mm:ss");
            }
        }
    }
}
