/*
 * Maps the span from ViewStart to ViewEnd linearly onto the element's width. OnRender uses that
 * mapping to shade each day whose day of year is even, and SetMouseDate runs it backwards to turn
 * a mouse x position into a calendar date.
 */
namespace Planner
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// The day grid behind the timeline: every other day shaded between ViewStart and ViewEnd; a
    /// right click records the date under the mouse in MouseDate.
    /// </summary>
    public class TimelineBackground : FrameworkElement
    {
        /// <summary>
        /// AffectsRender makes any change to the range redraw the shading, and the same holds for
        /// ViewEnd.
        /// </summary>
        public static readonly DependencyProperty ViewStartProperty = DependencyProperty.Register("ViewStart", typeof(DateTime),
            typeof(TimelineBackground), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ViewEndProperty = DependencyProperty.Register("ViewEnd", typeof(DateTime),
            typeof(TimelineBackground), new FrameworkPropertyMetadata(DateTime.Today.AddDays(7), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Binds two-way by default, so a date set by SetMouseDate flows back to the bound source.
        /// </summary>
        public static readonly DependencyProperty MouseDateProperty = DependencyProperty.Register("MouseDate", typeof(DateTime),
            typeof(TimelineBackground), new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime ViewStart
        {
            get { return (DateTime)GetValue(ViewStartProperty); }
            set { SetValue(ViewStartProperty, value); }
        }

        public DateTime ViewEnd
        {
            get { return (DateTime)GetValue(ViewEndProperty); }
            set { SetValue(ViewEndProperty, value); }
        }

        public DateTime MouseDate
        {
            get { return (DateTime)GetValue(MouseDateProperty); }
            set { SetValue(MouseDateProperty, value); }
        }

        public void SetMouseDate(MouseButtonEventArgs e)
        {
            // Skips a zero width, because the position fraction below divides by it.
            if (ActualWidth <= 0)
                return;
            var x = e.GetPosition(this).X;
            // Example: in a seven-day view 700 pixels wide, a click at x = 350 adds 3.5 days to
            // ViewStart, and Date then drops the time of day.
            MouseDate = ViewStart.AddTicks((long)((ViewEnd - ViewStart).Ticks * (x / ActualWidth))).Date;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var length = (ViewEnd - ViewStart).Ticks;
            // An empty or inverted range, or a width not yet laid out, draws nothing.
            if (length <= 0 || ActualWidth <= 0)
                return;
            var shade = new SolidColorBrush(Color.FromArgb(24, 0, 0, 0));
            // Starting at midnight of ViewStart's day includes a partly visible first day, whose
            // left edge is clamped to 0 below.
            for (var day = ViewStart.Date; day < ViewEnd; day = day.AddDays(1))
            {
                if (day.DayOfYear % 2 != 0)
                    continue;
                var left = Math.Max(0, (day - ViewStart).Ticks * ActualWidth / length);
                // Example: if the view starts at noon, the first day's right edge lands half a
                // day's width in, and the last day is clamped to ActualWidth.
                var right = Math.Min(ActualWidth, (day.AddDays(1) - ViewStart).Ticks * ActualWidth / length);
                drawingContext.DrawRectangle(shade, null, new Rect(left, 0, Math.Max(0, right - left), ActualHeight));
            }
        }
    }
}
