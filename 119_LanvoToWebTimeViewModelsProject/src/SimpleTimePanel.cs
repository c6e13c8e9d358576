/*
 * Lays out child elements horizontally by time: each child's attached Start and End dates are
 * mapped to fractions of the ViewStart–ViewEnd range and then scaled to the panel width.
 * MeasureChild does that mapping for both the measure and arrange passes, using GetPointInView for
 * the fraction and GetChildProperty to read the dates. As a side effect, MeasureChild writes the
 * IsStartOutside and IsEndOutside flags back onto each child. A change to the view range
 * re-measures the panel through property metadata. A change to a child's dates re-measures it
 * through a callback that climbs the visual tree to the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class SimpleTimePanel : Panel
    {
        #region Dependency Properties

        /// <summary>
        /// ViewStart and ViewEnd set the time range that spans the full panel width, and changing
        /// either of them starts a new measure pass.
        /// </summary>
        public static readonly DependencyProperty ViewStartProperty = DependencyProperty
            .Register("ViewStart", typeof(DateTime), typeof(SimpleTimePanel),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ViewEndProperty = DependencyProperty
            .Register("ViewEnd", typeof(DateTime), typeof(SimpleTimePanel),
            new FrameworkPropertyMetadata(DateTime.MaxValue, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Start and End are attached to each child, or to content inside a ContentPresenter child.
        /// They carry no layout flag, so OnStartOrEndChanged has to find and invalidate the panel
        /// itself.
        /// </summary>
        public static readonly DependencyProperty StartProperty = DependencyProperty
            .RegisterAttached("Start", typeof(DateTime), typeof(SimpleTimePanel),
            new FrameworkPropertyMetadata(OnStartOrEndChanged));

        public static readonly DependencyProperty EndProperty = DependencyProperty
            .RegisterAttached("End", typeof(DateTime), typeof(SimpleTimePanel),
            new FrameworkPropertyMetadata(OnStartOrEndChanged));

        /// <summary>
        /// Written by MeasureChild during layout. Inherits lets descendants of the child read
        /// whether its start or end lies outside the view.
        /// </summary>
        public static readonly DependencyProperty IsStartOutsideProperty = DependencyProperty
            .RegisterAttached("IsStartOutside", typeof(bool), typeof(SimpleTimePanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty IsEndOutsideProperty = DependencyProperty
            .RegisterAttached("IsEndOutside", typeof(bool), typeof(SimpleTimePanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Climbs from the changed element to the nearest SimpleTimePanel, which may be the element
        /// itself. If no panel is found, for example because the element is not in a visual tree,
        /// the change does nothing.
        /// </summary>
        private static void OnStartOrEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            while (d != null && !(d is SimpleTimePanel))
                d = VisualTreeHelper.GetParent(d);
            if (d != null)
                ((SimpleTimePanel)d).InvalidateMeasure();
        }

        public static DateTime GetStart(DependencyObject obj)
        {
            return (DateTime)obj.GetValue(StartProperty);
        }

        public static void SetStart(DependencyObject obj, DateTime value)
        {
            obj.SetValue(StartProperty, value);
        }

        public static DateTime GetEnd(DependencyObject obj)
        {
            return (DateTime)obj.GetValue(EndProperty);
        }

        public static void SetEnd(DependencyObject obj, DateTime value)
        {
            obj.SetValue(EndProperty, value);
        }

        public static bool GetIsStartOutside(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsStartOutsideProperty);
        }

        public static void SetIsStartOutside(DependencyObject obj, bool value)
        {
            obj.SetValue(IsStartOutsideProperty, value);
        }

        public static bool GetIsEndOutside(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEndOutsideProperty);
        }

        public static void SetIsEndOutside(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEndOutsideProperty, value);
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

        #region Layout

        /// <summary>
        /// The desired size is the larger of the constraint and each child's desired size. Infinite
        /// values are reported as 0, as WPF requires a finite desired size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            double width = constraint.Width;
            double height = constraint.Height;

            foreach (UIElement child in Children)
            {
                var childConstraint = constraint;
                // With an infinite dimension there is no width to scale the time fractions by, so
                // the child is measured against the whole constraint instead of its time slot.
                if (!double.IsInfinity(constraint.Height) && !double.IsInfinity(constraint.Width))
                {
                    // Only Width from these bounds really limits the child. Height is taken from
                    // DesiredSize as it stands before this Measure call, which is the result of
                    // the previous pass.
                    var childBounds = MeasureChild(child, constraint);
                    childConstraint = childBounds.Size;
                }

                child.Measure(childConstraint);
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }

            return new Size(double.IsInfinity(width) ? 0 : width, double.IsInfinity(height) ? 0 : height);
        }

        /// <summary>
        /// Descends through the first visual child of nested ContentPresenters, so attached values
        /// set on the presented content are found. A presenter with no visual children yet is read
        /// itself.
        /// </summary>
        protected object GetChildProperty(UIElement child, DependencyProperty property)
        {
            while (child is ContentPresenter && VisualTreeHelper.GetChildrenCount(child) > 0)
                child = VisualTreeHelper.GetChild(child, 0) as UIElement;
            return child.GetValue(property);
        }

        /// <summary>
        /// Each child gets its time slot horizontally and the panel's full height. The Y and Height
        /// returned by MeasureChild are not used here.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                var bounds = MeasureChild(child, finalSize);
                child.Arrange(new Rect(bounds.X, 0, bounds.Width, finalSize.Height));
            }
            return finalSize;
        }

        /// <summary>
        /// Scales the Start and End fractions by finalSize.Width to get x and width. Because it
        /// runs in both layout passes, the outside flags are refreshed every time either pass runs.
        /// </summary>
        protected Rect MeasureChild(UIElement child, Size finalSize)
        {
            var start = (DateTime)GetChildProperty(child, StartProperty);
            var end = (DateTime)GetChildProperty(child, EndProperty);
            bool isStartOutside, isEndOutside;
            var leftPosition = GetPointInView(start, out isStartOutside) * finalSize.Width;
            var rightPosition = GetPointInView(end, out isEndOutside) * finalSize.Width;

            SetIsStartOutside(child, isStartOutside);
            SetIsEndOutside(child, isEndOutside);

            var x = leftPosition;
            var width = rightPosition - leftPosition;
            var y = 0d;
            var height = child.DesiredSize.Height;

            // Snapping rounds the edges rather than the width, so adjacent children meet exactly.
            // For example, x 10.4 with width 5.3 gives right edge 15.7, which becomes x 10 and
            // width 16 - 10 = 6.
            if (SnapsToDevicePixels)
            {
                {
                    var right = x + width;
                    x = Math.Round(x);
                    width = Math.Round(right) - x;
                }

                {
                    var bottom = y + height;
                    y = Math.Round(y);
                    height = Math.Round(bottom) - y;
                }
            }

            // An End earlier than Start gives a negative width, which is raised to 0 here.
            width = Math.Max(0, width != double.NaN ? width : 0);

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Returns the time's position as an unclamped fraction of the view. With a view from 08:00
        /// to 12:00, 09:00 gives 0.25, 14:00 gives 1.5 and 06:00 gives -0.5, so slots can extend
        /// past the panel edges.
        /// </summary>
        protected double GetPointInView(DateTime time, out bool wasOutside)
        {
            // The flag is set before the early returns, so it is still reported when the view has
            // zero length and the result is 0.
            wasOutside = time < ViewStart || time > ViewEnd;
            if (ViewEnd == ViewStart)
                return 0;

            var viewSpan = (ViewEnd.Ticks - ViewStart.Ticks);
            if (viewSpan == 0)
                return 0;

            // Tick arithmetic is done in long integers, and only the division is done in double.
            var relative = time.Ticks - ViewStart.Ticks;
            var relativeTime = (double)relative / viewSpan;

            return relativeTime;
        }

        #endregion
    }
}
