/*
 * Holds the visible window (ViewStart to ViewEnd) of an overview inside a full range
 * (FullViewStart to FullViewEnd). The setters keep the window between 1 and 180 days long and
 * ignore values outside the full range. SetPeriodRange sets the full range and resets the window
 * to one week from its start. Refresh nudges ViewStart by a millisecond after a short wait, so
 * that bindings on it see a change.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif.Client;
using System.Windows;
using PRITANEX.Collections;
using System.Threading;

namespace Planner
{
    public class OverviewViewModel : ViewModel, IMainItem
    {
        private MainWindowViewModel _mainWindow;
        /// <summary>
        /// Unbounded until SetPeriodRange runs.
        /// </summary>
        private DateTime viewStart = DateTime.MinValue;
        private DateTime viewEnd = DateTime.MaxValue;
        private DateTime _periodStart;
        private DateTime _periodEnd;

        private static readonly TimeSpan minView = TimeSpan.FromDays(1);
        private static readonly TimeSpan maxView = TimeSpan.FromDays(180);
        private DateTime fullViewStart;
        private DateTime fullViewEnd;

        public MainWindowViewModel MainWindow
        {
            get { return _mainWindow; }
            set
            {
                if (_mainWindow != value)
                {
                    _mainWindow = value;
                    RaisePropertyChangedEvent("MainWindow");
                }
            }
        }

        public string MainItemType
        {
            get { return "Overview"; }
        }


        public void SetPeriodRange(DateTime start, DateTime end)
        {
            _periodStart = start;
            // The end argument is ignored here: the window always ends at midnight seven days
            // after start's date.
            _periodEnd = start.Date.AddDays(7);

            FullViewStart = start;
            FullViewEnd = end;

            // The fields are written directly, so the clamping and full-range checks in the
            // setters do not apply. The new week therefore stands even if it runs past
            // FullViewEnd.
            viewStart = _periodStart;
            viewEnd = _periodEnd;

            RaisePropertyChangedEvent("ViewStart", "ViewEnd");
        }

        private void TriggerTimePanelRefresh()
        {
            // This goes through the clamping setter. If the window is already at its one-day
            // minimum, the value clamps back to the old start, but the event is still raised.
            ViewStart = ViewStart.AddMilliseconds(1);
        }

        public void Refresh()
        {
            DoAsyncWork(() => Thread.Sleep(10), TriggerTimePanelRefresh);
        }

        public DateTime ViewStart
        {
            get { return viewStart; }
            set
            {
                if (viewStart != value)
                {
                    // Values at or before the full start are dropped, not clamped.
                    if(value.Ticks <= fullViewStart.Ticks) return;

                    // The start is clamped against the current end. With the end at day 10, a
                    // value of day 9.5 becomes day 9, and a value 200 days earlier becomes the end
                    // minus 180 days.
                    if (value > viewEnd - minView) viewStart = viewEnd - minView;
                    else
                    if (value < viewEnd - maxView) viewStart = viewEnd - maxView;
                    else
                        viewStart = value;

                    RaisePropertyChangedEvent("ViewStart");
                }
            }
        }

        public DateTime ViewEnd
        {
            get { return viewEnd; }
            set
            {
                // This check runs before the equality check, so values at or after the full end
                // are dropped.
                if (value.Ticks >= fullViewEnd.Ticks) return;
                if (viewEnd != value)
                {
                    // The end is clamped against the current start, just as the start is clamped
                    // against the end.
                    if (value < viewStart + minView) viewEnd = viewStart + minView;
                    else
                    if (value > viewStart + maxView) viewEnd = viewStart + maxView;
                    else
                        viewEnd = value;

                    RaisePropertyChangedEvent("ViewEnd");
                }
            }
        }

        public DateTime FullViewStart
        {
            get { return fullViewStart; }
            set
            {
                fullViewStart = value;
                RaisePropertyChangedEvent("FullViewStart");
            }
        }

        public DateTime FullViewEnd
        {
            get { return fullViewEnd; }
            set
            {
                fullViewEnd = value;
                RaisePropertyChangedEvent("FullViewEnd");
            }
        }

        public TimeSpan EditingTick
        {
            get { return TimeSpan.FromMinutes(15); }
        }

        /// <summary>
        /// At 1.5 minutes per pixel, one 15-minute editing tick spans 10 pixels.
        /// </summary>
        public TimeSpan EditingTimePerPixel
        {
            get { return TimeSpan.FromMinutes(1.5); }
        }

    }
}
