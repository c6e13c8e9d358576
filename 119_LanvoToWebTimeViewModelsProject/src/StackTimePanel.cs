/*
 * Stacks time slots vertically, one child per row, while keeping SimpleTimePanel's horizontal
 * placement by time. Children that carry both a SourceRow and a TargetRow are connectors: they
 * take no row of their own and are instead stretched between the tops of the two rows they name.
 * Measure adds up the heights of the non-connector rows. Arrange first places those rows and
 * records each row's top offset, then uses those offsets to place the connectors. Horizontal
 * bounds are clamped to 100 pixels beyond either side of the panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class StackTimePanel : SimpleTimePanel
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to -1, which means unset. Both indices count only non-connector children, in
        /// Children order, because they index the offsets list built in ArrangeOverride.
        /// </summary>
        public static readonly DependencyProperty SourceRowProperty = DependencyProperty
            .RegisterAttached("SourceRow", typeof(int), typeof(StackTimePanel),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty TargetRowProperty = DependencyProperty
            .RegisterAttached("TargetRow", typeof(int), typeof(StackTimePanel),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Written by ArrangeOverride on each connector, so a connector's template can draw upward
        /// when its target row lies above its source row.
        /// </summary>
        public static readonly DependencyProperty IsFlippedVerticallyProperty = DependencyProperty
            .RegisterAttached("IsFlippedVertically", typeof(bool), typeof(StackTimePanel),
            new UIPropertyMetadata(false));
        
        public static int GetSourceRow(DependencyObject obj)
        {
            return (int)obj.GetValue(SourceRowProperty);
        }

        public static void SetSourceRow(DependencyObject obj, int value)
        {
            obj.SetValue(SourceRowProperty, value);
        }

        public static int GetTargetRow(DependencyObject obj)
        {
            return (int)obj.GetValue(TargetRowProperty);
        }

        public static void SetTargetRow(DependencyObject obj, int value)
        {
            obj.SetValue(TargetRowProperty, value);
        }

        public static bool GetIsFlippedVertically(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFlippedVerticallyProperty);
        }

        public static void SetIsFlippedVertically(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFlippedVerticallyProperty, value);
        }

        #endregion

        /// <summary>
        /// A snapshot of a child's row attachments, read through GetChildProperty so values on
        /// ContentPresenter content are found.
        /// </summary>
        struct Row
        {
            public UIElement Element;
            public int SourceRow;
            public int TargetRow;
            /// <summary>
            /// A child with only one of the two indices set still counts as an ordinary row.
            /// </summary>
            public bool IsConnector { get { return SourceRow != -1 && TargetRow != -1; } }
        }

        private Row CreateRow(UIElement element)
        {
            return new Row { Element = element, SourceRow = (int)GetChildProperty(element, SourceRowProperty), TargetRow = (int)GetChildProperty(element, TargetRowProperty) };
        }

        #region Layout

        /// <summary>
        /// Every child is measured to its time-slot width, but only rows add to the height. The
        /// reported width is the constraint width itself.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            double height = 0;

            foreach (var child in Children.OfType<UIElement>())
            {
                var point = MeasureChild(child, constraint);
                child.Measure(new Size(point.Width, constraint.Height));

                var row = CreateRow(child);
                if (!row.IsConnector)
                    height += child.DesiredSize.Height;
            }

            // An infinite available width cannot be returned as a desired size, so 0 is reported
            // instead.
            if (constraint.Width == double.PositiveInfinity)
                constraint = new Size(0, constraint.Height);

            return new Size(constraint.Width, height);
        }

        /// <summary>
        /// Rows must be arranged before connectors, because connectors look up the row offsets
        /// recorded in the first loop.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var rows = (Children.OfType<UIElement>().Select(CreateRow)).ToList();
            var offsets = new List<double>();
            double y = 0;
            foreach (var row in rows.Where(r => !r.IsConnector))
            {
                var child = MeasureChild(row.Element, finalSize);
                var bounds = new Rect(child.X, y, child.Width, child.Height);
                var clampedBounds = ClampWidth(bounds, finalSize, 100);
                row.Element.Arrange(clampedBounds);
                offsets.Add(y);
                // Rows are stacked using the height from MeasureChild, which is the child's
                // DesiredSize, snapped when SnapsToDevicePixels is on.
                y += child.Height;
            }

            foreach (var row in rows.Where(r => r.IsConnector))
            {
                var child = MeasureChild(row.Element, finalSize);
                SetIsFlippedVertically(row.Element, row.TargetRow < row.SourceRow);

                // The connector runs from the top of the upper row to the top of the lower row.
                // For row heights 20 and 30, the offsets are [0, 20], so a connector between rows
                // 0 and 1 gets y 0 and height 20, whichever direction it points.
                double childY = Math.Min(offsets[row.SourceRow], offsets[row.TargetRow]);
                double childHeight = Math.Max(offsets[row.SourceRow], offsets[row.TargetRow]);
                var bounds = new Rect(child.X, childY, child.Width, childHeight - childY);
                var clampedBounds = ClampWidth(bounds, finalSize, 100);
                row.Element.Arrange(clampedBounds);
            }

            return finalSize;
        }

        /// <summary>
        /// Keeps x within give pixels beyond either edge and width between 0 and the panel width
        /// plus twice give. With a width of 500 and give of 100, x 700 becomes 600 and width 900
        /// becomes 700, while y and height pass through unchanged.
        /// </summary>
        private Rect ClampWidth(Rect r, Size finalSize, double give)
        {
            return new Rect(
                Clamp(r.X, 0 - give, finalSize.Width + give),
                r.Y,
                Clamp(r.Width, 0, finalSize.Width + give + give),
                r.Height);
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        #endregion
    }
}
