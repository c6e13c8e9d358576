/*
 * Provides a WPF control that shows a TimeSpan Value between MinValue and MaxValue, with a
 * Description. When AutoRange is on, which is the default, every Value change resets the range
 * symmetrically around zero. The range becomes the first step in a fixed hour table that lies
 * above the absolute value. The static constructor registers the dependency properties, the CLR
 * properties only wrap them, and the default style is looked up by this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanvoTo.WebTime.DataModels; 
using System.ComponentModel;

namespace LanvoTo.WebTime.ViewModels
{
    public class TimeBankLevelControl : Control
    {
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty MinValueProperty;
        public static readonly DependencyProperty MaxValueProperty;
        public static readonly DependencyProperty AutoRangeProperty;
        public static readonly DependencyProperty DescriptionProperty;


        /// <summary>
        /// Steps in hours, in ascending order; GetRange relies on this order to return the smallest
        /// fitting step.
        /// </summary>
        private static double[] ranges = new double[] { 10, 20, 50, 100, 150, 200, 500, 1000, 5000, 10000 };

        /// <summary>
        /// Runs only when Value changes, so turning AutoRange on later has no effect until the next
        /// Value change. MaxValue becomes +range and MinValue becomes -range.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            var autoRange = (bool)d.GetValue(AutoRangeProperty); 
            if (autoRange)
            {
                d.SetValue(MaxValueProperty, GetRange(Math.Abs(((TimeSpan)a.NewValue).TotalHours)));
                d.SetValue(MinValueProperty, TimeSpan.Zero - GetRange(Math.Abs(((TimeSpan)a.NewValue).TotalHours)));
            }
        }

        /// <summary>
        /// Returns the first step strictly greater than hours. For example, 35 gives 50, exactly 50
        /// gives 100, and 0 gives 10. Values of 10000 or more fall through, so 12000 gives 24000
        /// hours.
        /// </summary>
        private static TimeSpan GetRange(double hours)
        {
            for (int i = 0; i < ranges.Length; i++)
            {
                if(ranges[i] > hours)
                {
                    return TimeSpan.FromHours(ranges[i]); 
                }
            }
            return TimeSpan.FromHours(hours * 2); 
        }

        static TimeBankLevelControl()
        {
            ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimeBankLevelControl), new UIPropertyMetadata(TimeSpan.Zero, ValuePropertyChanged));
            // These ±10 hour defaults match what GetRange(0) would yield, so the initial zero
            // Value, which does not fire the callback, shows the same range auto-ranging would.
            MinValueProperty = DependencyProperty.Register("MinValue", typeof(TimeSpan), typeof(TimeBankLevelControl), new UIPropertyMetadata(TimeSpan.FromHours(-10)));
            MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(TimeSpan), typeof(TimeBankLevelControl), new UIPropertyMetadata(TimeSpan.FromHours(10)));
            AutoRangeProperty = DependencyProperty.Register("AutoRange", typeof(bool), typeof(TimeBankLevelControl), new UIPropertyMetadata(true));
            DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(TimeBankLevelControl), new UIPropertyMetadata(string.Empty));
            // Makes the control look up its default template by its own type instead of inheriting
            // Control's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeBankLevelControl), new FrameworkPropertyMetadata(typeof(TimeBankLevelControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
           
        }

        public TimeSpan Value
        {
            set
            {
                SetValue(ValueProperty, value); 
            }
            get
            {
                return (TimeSpan)GetValue(ValueProperty); 
            }
        }

        public TimeSpan MinValue
        {
            set
            {
                SetValue(MinValueProperty, value);
            }
            get
            {
                return (TimeSpan)GetValue(MinValueProperty);
            }
        }

        public TimeSpan MaxValue
        {
            set
            {
                SetValue(MaxValueProperty, value);
            }
            get
            {
                return (TimeSpan)GetValue(MaxValueProperty);
            }
        }

        public bool AutoRange
        {
            set
            {
                SetValue(AutoRangeProperty, value);
            }
            get
            {
                return (bool)GetValue(AutoRangeProperty);
            }
        }

        public string Description
        {
            set
            {
                SetValue(DescriptionProperty, value);
            }
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
        }
    }
}
