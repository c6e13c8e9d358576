/*
 * Turns an ActivitySliceViewModel into a fill brush for binding. Resource slices get a frozen
 * solid brush in the resource's accent color at the converter's Opacity, other slice types get
 * null, and converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ActivitySliceBrushConverter : IValueConverter
    {
        public ActivitySliceBrushConverter()
        {
            this.Opacity = 1.0;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var slice = (ActivitySliceViewModel)value;
            switch (slice.Type)
            {
                case ActivitySliceType.Resource:
                    var accentColor = slice.Resource.AccentColor;
                    Brush b;
                    // Brushes are cached per color, so changing Opacity after a color has first
                    // been used does not affect that color's cached brush. Freezing makes the
                    // shared brush read-only.
                    if (!this.brushIndex.TryGetValue(accentColor, out b))
                    {
                        this.brushIndex[accentColor] = b = new SolidColorBrush(accentColor);
                        b.Opacity = this.Opacity;
                        b.Freeze();
                    }
                    return b;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public double Opacity { get; set; }
        private Dictionary<Color, Brush> brushIndex = new Dictionary<Color, Brush>();
    }
}
