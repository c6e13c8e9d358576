/*
 * Supplies three WPF binding converters for use from XAML. GradientEnumColorConverter turns a
 * Color into a frozen LinearGradientBrush, and so does any value whose string form its
 * ColorConverter maps to a Color. Each brush stop is that color scaled in HSL space by one
 * RelativeGradientStop, and one brush is cached per base color. TextToGeometryConverter renders
 * the bound text as outline geometry, using the font settings of the first TextBlock in
 * Prototypes. MultiBooleanToVisibilityConverter shows an element only when every bound value is
 * true, and all three converters throw NotSupportedException from ConvertBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Markup;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Stops is the XAML content property, so RelativeGradientStop elements written inside the
    /// converter element are added to the Stops list in document order.
    /// </summary>
    [ContentProperty("Stops")]
    public class GradientEnumColorConverter : DependencyObject, IValueConverter
    {

        /// <summary>
        /// Fallback used only when the bound value is not already a Color: it receives the value's
        /// ToString() and must return a Color, otherwise Convert yields Binding.DoNothing.
        /// </summary>
        public IValueConverter ColorConverter
        {
            get { return (IValueConverter)GetValue(ColorConverterProperty); }
            set { SetValue(ColorConverterProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorConverter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ColorConverterProperty =
            DependencyProperty.Register("ColorConverter", typeof(IValueConverter), typeof(GradientEnumColorConverter), new UIPropertyMetadata(null));

        /// <summary>
        /// One brush per distinct base color, and entries are never removed. The key is the input
        /// color alone, so a brush built before Stops, StartPoint or EndPoint change keeps the
        /// values it was built with.
        /// </summary>
        private Dictionary<Color, LinearGradientBrush> cache = new Dictionary<Color, LinearGradientBrush>();

        private List<RelativeGradientStop> stops = new List<RelativeGradientStop>();

        /// <summary>
        /// Only a getter is exposed, so XAML fills this list in place; each entry becomes one
        /// GradientStop, in list order.
        /// </summary>
        public List<RelativeGradientStop> Stops
        {
            get { return stops; }
        }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        /// <summary>
        /// Resolves the input to a Color first, then returns the cached brush for it or builds one;
        /// unresolvable input leaves the target unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            Color color;
            if (value is Color)
                color = (Color)value;
            else if (value != null && this.ColorConverter != null)
            {
                string name = value.ToString();
                object colorvalue = ColorConverter.Convert(name, typeof(Color), null, culture);
                if (colorvalue != null && colorvalue is Color)
                    color = (Color)colorvalue;
                else
                    return Binding.DoNothing;
            }
            else
                return Binding.DoNothing;

            // Base color in HSL, each channel in 0..1, which each stop then multiplies channel by
            // channel.
            HslColor c = HslColor.FromColor(color);

            LinearGradientBrush brush;
            // Built only on a cache miss. A stop with Luminance 0.5 and the default Hue and
            // Saturation of 1 keeps the hue and saturation and halves the lightness.
            if (!cache.TryGetValue(color, out brush))
            {
                GradientStopCollection collection = new GradientStopCollection();
                foreach (var stop in stops)
                    collection.Add(new GradientStop((c * new HslColor { Hue = stop.Hue, Luminance = stop.Luminance, Saturation = stop.Saturation }).ToColor(), stop.Offset));

                cache[color] = brush = new LinearGradientBrush(collection, StartPoint, EndPoint);
                // Freezing makes the shared cached brush read-only, so one instance can serve many
                // bindings and be used across threads.
                brush.Freeze();
            }

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        struct HslColor
        {
            public float Hue { get; set; }
            public float Saturation { get; set; }
            public float Luminance { get; set; }

            /// <summary>
            /// Channel-wise product rather than a blend: multiplying by 1, 1, 1 (the
            /// RelativeGradientStop defaults) returns the color unchanged.
            /// </summary>
            public static HslColor operator *(HslColor a, HslColor b)
            {
                return new HslColor
                {
                    Hue = a.Hue * b.Hue,
                    Saturation = a.Saturation * b.Saturation,
                    Luminance = a.Luminance * b.Luminance
                };
            }

            /// <summary>
            /// RGB-to-HSL on the ScRGB float channels, dropping alpha. For example, pure green
            /// (0,1,0) gives max 1 and min 0, so luminance is 0.5, saturation is 1, and hue is
            /// (0-0)/1+2 = 2, which divided by 6 is 0.333.
            /// </summary>
            public static HslColor FromColor(Color color)
            {
                HslColor c = new HslColor();

                float r = color.ScR;
                float g = color.ScG;
                float b = color.ScB;

                float max = new float[] { r, g, b }.Max();
                float min = new float[] { r, g, b }.Min();

                c.Luminance = (max + min) / 2;
                // Equal channels mean a gray with no hue, and this branch also avoids dividing by
                // a zero range f.
                if (max == min)
                    c.Hue = c.Saturation = 0;
                else
                {
                    float f = max - min;

                    c.Saturation = c.Luminance > 0.5 ? f / (2.0f - max - min) : f / (max + min);

                    if (max == r)
                        c.Hue = (g - b) / f + (g < b ? 6 : 0);
                    else if (max == g)
                        c.Hue = (b - r) / f + 2;
                    else if (max == b)
                        c.Hue = (r - g) / f + 4;
                    else
                        throw new ArgumentException();

                    c.Hue /= 6;
                }

                return c;
            }

            /// <summary>
            /// Inverse of FromColor; the result always has alpha 1.
            /// </summary>
            public Color ToColor()
            {
                float r, g, b;

                float h = this.Hue, s = this.Saturation, l = this.Luminance;

                // Computes one channel from hue offset t by wrapping t once into 0..1 and then
                // ramping between p and q across the hue sectors.
                Func<float, float, float, float> f = (p, q, t) =>
                {
                    if (t < 0) t += 1;
                    if (t > 1) t -= 1;
                    if (t < 1.0 / 6)
                        return p + (q - p) * 6 * t;
                    if (t < 1.0 / 2)
                        return q;
                    if (t < 2.0 / 3)
                        return p + (q - p) * (2.0f / 3 - t) * 6;
                    return p;
                };

                if (s == 0)
                {
                    r = g = b = l; // achromatic
                }
                else
                {
                    // With luminance 0.5, saturation 1 and hue 0: q is 1 and p is 0, so red is
                    // f(0,1,1/3) = 1, green is f(0,1,0) = 0 and blue is f(0,1,2/3) = 0, which is
                    // pure red.
                    float q = l < 0.5 ? l * (1 + s) : l + s - l * s;
                    float p = 2 * l - q;
                    r = f(p, q, h + 1.0f / 3);
                    g = f(p, q, h);
                    b = f(p, q, h - 1.0f / 3);
                }

                return Color.FromScRgb(1, r, g, b);
            }
        }
    }

    /// <summary>
    /// Offset is the stop's position along the brush axis, and the three factors multiply the base
    /// color's HSL channels. All factors start at 1, so an unset factor leaves its channel
    /// unchanged.
    /// </summary>
    public class RelativeGradientStop
    {
        public RelativeGradientStop()
        {
            this.Hue = this.Saturation = this.Luminance = 1;
        }

        public double Offset { get; set; }
        public float Hue { get; set; }
        public float Saturation { get; set; }
        public float Luminance { get; set; }
    }

    /// <summary>
    /// Prototypes is the XAML content property, so a TextBlock nested in the converter element
    /// supplies the font.
    /// </summary>
    [ContentProperty("Prototypes")]
    public class TextToGeometryConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is rendered as an empty string rather than failing.
            string str = (value ?? string.Empty).ToString();

            // Only the first prototype is read; with none, the binding target is left unchanged.
            var p = prototypes.FirstOrDefault();
            if (p == null)
                return Binding.DoNothing;

            // Uses CurrentCulture and left-to-right flow, whatever culture argument the binding
            // passes.
            FormattedText ft = new FormattedText(
                str,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    p.FontFamily,
                    p.FontStyle,
                    p.FontWeight,
                    p.FontStretch),
                p.FontSize,
                p.Foreground);

            // The geometry's origin is the text's top-left corner.
            return ft.BuildGeometry(new Point(0, 0));
        }

        private List<TextBlock> prototypes = new List<TextBlock>();

        public List<TextBlock> Prototypes
        {
            get { return prototypes; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class MultiBooleanToVisibilityConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Leaves the target unchanged when the target is not Visibility or when any value is
            // not a bool, such as null or an unresolved binding's placeholder.
            if (targetType != typeof(Visibility) || values == null || values.Any(v => (!(v is Boolean))))
                return Binding.DoNothing;

            // An empty values array gives Visible because All is true on no elements; any false
            // gives Collapsed rather than Hidden.
            return values.OfType<bool>().All(v => v) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
