/*
 * Draws timeline items directly in OnRender rather than as child elements. Each ITimelineItem
 * becomes a full-height rectangle between its Start and End, mapped into the ViewStart–ViewEnd
 * range and clamped to the control's width. A BrushConverter chooses each item's fill. When a
 * SpacingPen is set, horizontal lines are drawn across the gaps between drawn rectangles. Every
 * property is flagged AffectsRender, so assigning any of them triggers a redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class Timeline : FrameworkElement
    {
        #region Dependency Properties

        /// <summary>
        /// Assigning a new view range only redraws the control, because the layout size does not
        /// depend on it.
        /// </summary>
        public static readonly DependencyProperty ViewStartProperty = DependencyProperty
            .Register("ViewStart", typeof(DateTime), typeof(Timeline),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ViewEndProperty = DependencyProperty
            .Register("ViewEnd", typeof(DateTime), typeof(Timeline),
            new FrameworkPropertyMetadata(DateTime.MaxValue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty
            .Register("ItemsSource", typeof(object), typeof(Timeline),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty BrushConverterProperty = DependencyProperty
            .Register("BrushConverter", typeof(IValueConverter), typeof(Timeline),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty SpacingPenProperty = DependencyProperty
            .Register("SpacingPen", typeof(Pen), typeof(Timeline),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Any source that is not an IEnumerable of ITimelineItem draws nothing.
            var itemsSource = ItemsSource as IEnumerable<ITimelineItem>;
            if (itemsSource == null)
                return;

            IValueConverter converter = BrushConverter;
            Pen spacingPen = SpacingPen;
            DateTime viewStart = ViewStart;
            DateTime viewEnd = ViewEnd;
            double height = ActualHeight;
            double width = ActualWidth;
            // The gap line sits at the rounded vertical middle, moved down by half the pen
            // thickness. For example, a height of 40 with a 2-pixel pen gives 20 + 1 = 21.
            double y = (Math.Round(height / 2d)) + (spacingPen != null ? spacingPen.Thickness / 2 : 0);
            double drawnToX = 0;

            foreach (var timelineItem in itemsSource)
            {
                // Items are skipped when there is no converter or when it returns null. Skipped
                // items do not advance drawnToX, so a gap line can run across them.
                var brush = converter != null ? (Brush)converter.Convert(timelineItem, typeof(Brush), null, System.Globalization.CultureInfo.CurrentUICulture) : null;
                if (brush == null)
                    continue;
                var x = Math.Round(GetPointInTimeline(viewStart, viewEnd, timelineItem.Start) * width);
                var itemWidth = Math.Round(GetPointInTimeline(viewStart, viewEnd, timelineItem.End) * width) - x;
                // A gap line is drawn only when this item starts right of the previous drawn end.
                // Touching or overlapping items get no line, and no line follows the last item.
                if (spacingPen != null && x > drawnToX)
                    drawingContext.DrawLine(spacingPen, new Point(drawnToX, y), new Point(x, y));
                drawingContext.DrawRectangle(brush, null, new Rect(x, 0, itemWidth, height));
                drawnToX = x + itemWidth;
            }
        }

        /// <summary>
        /// Unlike SimpleTimePanel.GetPointInView, this clamps the result to 0..1. With a view from
        /// 08:00 to 12:00, 09:00 gives 0.25, 14:00 gives 1 and 06:00 gives 0, and a zero-length
        /// view gives 0.
        /// </summary>
        public static double GetPointInTimeline(DateTime viewStart, DateTime viewEnd, DateTime time)
        {
            if (time < viewStart)
                return 0;
            if (time > viewEnd)
                return 1;
            if (viewEnd == viewStart)
                return 0;
            return (double)(time.Ticks - viewStart.Ticks) / (double)(viewEnd.Ticks - viewStart.Ticks);
        }

        #endregion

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

        #region Items

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IValueConverter BrushConverter
        {
            get { return (IValueConverter)GetValue(BrushConverterProperty); }
            set { SetValue(BrushConverterProperty, value); }
        }
        public Pen SpacingPen
        {
            get { return (Pen)GetValue(SpacingPenProperty); }
            set { SetValue(SpacingPenProperty, value); }
        }

        #endregion
    }
}
