/*
 * Code-behind for a correction view that keeps the header and footer scrolled horizontally in step
 * with the body and turns a mouse drag across a day's strip into a time range. Pressing records
 * the start time and captures the mouse; releasing computes the end time and hands both to the
 * view model's TimeSelectionFinishedCommand if it can execute.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.ViewModels.Project;

namespace LanvoTo.Client.Advanced
{
    public partial class OrganizationCorrectionView
    {
        public OrganizationCorrectionView()
        {
            InitializeComponent();

        }

        private void SvBody_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            SvHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            SvFooter.ScrollToHorizontalOffset(e.HorizontalOffset);
        }

        /// <summary>
        /// Set on button press and read on release.
        /// </summary>
        private DateTime dragStart;

        // The time under the mouse on a day's strip, which spans the day's 24 hours.
        private static DateTime TimeAt(FrameworkElement strip, MouseEventArgs e)
        {
            // The fraction is clamped to 0..1, so with a 600-wide strip x=150 gives DayStart plus
            // 6 hours, and past the right edge gives the next day's start.
            return ((OrganizationWorkDayModel)strip.DataContext).DayStart.AddDays(Math.Max(0, Math.Min(1, e.GetPosition(strip).X / strip.ActualWidth)));
        }

        private void Day_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps the release on this strip even if the pointer leaves it.
            dragStart = TimeAt((FrameworkElement)sender, e);
            ((UIElement)sender).CaptureMouse();
        }

        private void Day_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
            // A leftward drag gives an end earlier than the start; the range is passed as it is.
            var range = new TimePainterRange(dragStart, TimeAt((FrameworkElement)sender, e));
            var command = ((OrganizationCorrectionViewModel)DataContext).TimeSelectionFinishedCommand;
            if (command.CanExecute(range))
                command.Execute(range);
        }
    }
}
