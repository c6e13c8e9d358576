/*
 * Paints a horizontal strip where each schedule interval becomes a colored rectangle, placed by
 * mapping its start and end into the ViewStart to ViewEnd window. Colors come from a bindable
 * value converter that receives each interval's standard kind. Items for which the converter
 * returns no brush are skipped, and all items are skipped when no converter is set. The control
 * redraws when its properties change and, through a subscription made during rendering, when the
 * collection's contents change.
 */
namespace Planner
{
    using System;
    using System.Windows.Media;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Windows.Data;

    public class Timeline : FrameworkElement
    {
        public static readonly DependencyProperty ViewStartProperty = DependencyProperty.Register("ViewStart", typeof(DateTime),
            typeof(Timeline), new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ViewEndProperty = DependencyProperty.Register("ViewEnd", typeof(DateTime),
            typeof(Timeline), new FrameworkPropertyMetadata(DateTime.MaxValue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<HourlyScheduleIntervalViewModel>), typeof(Timeline), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty BrushConverterProperty = DependencyProperty.Register("BrushConverter", typeof(IValueConverter), typeof(Timeline), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty SectionOpacityProperty = DependencyProperty.Register("SectionOpacity", typeof(double), typeof(Timeline), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));
        private bool _isCollectionChangedEventSet = false;
        /// <summary>
        /// Remembers which collection the handler is attached to, so a newly assigned ItemsSource
        /// causes the old collection to be detached before the new one is attached.
        /// </summary>
        private ObservableCollection<HourlyScheduleIntervalViewModel> _subscribedCollection;

        protected override void OnRender(DrawingContext drawingContext)
        {
            ObservableCollection<HourlyScheduleIntervalViewModel> items = ItemsSource;

            // Subscribes to the current collection, and drops any earlier one, so the control redraws
            // when items are added or removed.
            if (!ReferenceEquals(_subscribedCollection, items))
            {
                if (_subscribedCollection != null)
                    _subscribedCollection.CollectionChanged -= ItemsSource_CollectionChanged;
                if (items != null)
                    items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ItemsSource_CollectionChanged);
                _subscribedCollection = items;
                _isCollectionChangedEventSet = items != null;
            }

            // With no collection nothing is drawn, but any earlier subscription has already been
            // dropped above.
            if (items == null)
                return;

            IValueConverter converter = BrushConverter;
            DateTime viewStart = ViewStart;
            DateTime viewEnd = ViewEnd;
            double height = this.ActualHeight;
            double width = this.ActualWidth;
            foreach (var i in items)
            {
                Brush fill = converter != null ?
                    (Brush)(converter.Convert(i.Type.StandardType,
                        typeof(Brush),
                        null,
                        System.Globalization.CultureInfo.CurrentUICulture)) : null;
                if (fill != null)
                {
                    fill.Opacity = SectionOpacity;
                    // Positions are fractions of the window, scaled by the actual width and
                    // rounded to whole pixels. For example, a 08:00 to 16:00 window on 800 pixels
                    // and an interval from 10:00 to 12:00 give x 200 and width 200.
                    double x = Math.Round(GetPointInTimeline(viewStart, viewEnd, i.Start) * width);
                    double w = Math.Round(GetPointInTimeline(viewStart, viewEnd, i.End) * width) - x;

                    if (w < 0)
                        w = 50;

                    // Each rectangle spans the control's full height and has no outline.
                    drawingContext.DrawRectangle(fill, null, new Rect(x, 0, w, height));
                }
            }
        }

        /// <summary>
        /// Only changes to the collection's membership arrive here; edits to an existing interval's
        /// times are not observed by this handler.
        /// </summary>
        void ItemsSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Maps a time to a fraction from 0 to 1 of the window. Times before the start give 0,
        /// times after the end give 1, and an empty window gives 0, which avoids dividing by zero.
        /// For example, 12:00 in a 08:00 to 16:00 window gives 4/8 = 0.5.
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

        #region Properties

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

        public ObservableCollection<HourlyScheduleIntervalViewModel> ItemsSource
        {
            get { return (ObservableCollection<HourlyScheduleIntervalViewModel>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IValueConverter BrushConverter
        {
            get { return (IValueConverter)GetValue(BrushConverterProperty); }
            set { SetValue(BrushConverterProperty, value); }
        }

        public double SectionOpacity
        {
            get { return (double)GetValue(SectionOpacityProperty); }
            set { SetValue(SectionOpacityProperty, value); }
        }

        #endregion

    }
}
