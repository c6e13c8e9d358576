/*
 * Splits a row into four star-sized columns from three TimeSpans; the converter parameter "a",
 * "b", "c" or "d" picks which width to return. A negative first value becomes a left offset, the
 * second value marks a point, and everything is scaled by the offset end. The four widths always
 * add up to 1.
 */
using System;
using System.Linq;
using System.Windows.Data;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif.Client;
using System.Windows;
using LanvoTo.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace Planner
{
    public class TimeSpanGridLengthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // On invalid input, Binding.DoNothing leaves the target unchanged.
            if (values.Length != 3 || targetType != typeof(GridLength) || !(parameter is string)) return Binding.DoNothing;
            if (!(values[0] is TimeSpan) || !(values[1] is TimeSpan) || !(values[2] is TimeSpan)) return Binding.DoNothing;

            // Only a negative first value counts; a positive one is treated as zero.
            double startToFullStart = Math.Min(((TimeSpan)values[0]).TotalSeconds, 0);
            double minusLeftOffset = Math.Abs(startToFullStart);

            var start = ((TimeSpan)values[1]).TotalSeconds + minusLeftOffset;
            var end = Math.Max(((TimeSpan)values[2]).TotalSeconds, 0) + minusLeftOffset;

            double fullTot = end;

            // This is zero only when both the offset and the clamped end are zero.
            if (fullTot == 0) return Binding.DoNothing;

            minusLeftOffset = minusLeftOffset / fullTot;
            start = start / fullTot;
            // The offset needs no clamping, because fullTot is never smaller than it.
            start = Math.Max(0, Math.Min(1, start));

            double width = 0;
            // Example: -2 h, 1 h, 5 h gives offset 7200/25200 ≈ 0.286 and start ≈ 0.429, so a ≈
            // 0.286, b = 0, c ≈ 0.143 and d ≈ 0.571. An unknown parameter gives width 0.
            switch (((string)parameter))
            {
                case "a":
                    width = start <= minusLeftOffset ? start : minusLeftOffset;
                    break;
                case "b":
                    width = start > minusLeftOffset ? 
                        0 : 
                        minusLeftOffset - start;
                    break;
                case "c":
                    width = start <= minusLeftOffset ? 0 : start - minusLeftOffset;
                    break;
                case "d":
                    width = start > minusLeftOffset ? 1 - start : 1 - minusLeftOffset;
                    break;
            }

            return new GridLength(width, GridUnitType.Star);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
