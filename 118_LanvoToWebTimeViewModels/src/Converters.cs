/*
 * WPF binding converters that turn dates, durations, times of day, schedule interval types and
 * enum values into display text, grid widths and colors, plus parsers that turn typed hour text
 * back into TimeSpan values. The duration and time-of-day converters each pair a static Format
 * with a static TryParse; ConvertBack calls TryParse, and other code can call both directly. When
 * parsing fails, ConvertBack returns Binding.DoNothing, so the bound source keeps its value.
 * EnumColorConverter holds state: its ColorList can be filled as XAML content and is copied into a
 * lookup cache on the first conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LanvoTo.WebTime.Bocif;
using System.Windows.Media;
using System.Windows.Markup;
using System.Text.RegularExpressions;
using System.Threading;

namespace LanvoTo.WebTime.ViewModels
{
	public class dateInfoConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// Gives "v." plus the week number and a long date whose day and month names come from the
		/// current culture; any value that is not a DateTime gives an empty string.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is DateTime)
			{
				var date = (DateTime)value;
				int week = GetWeekNumber(date);
				var datestring = date.ToString("dddd dd MMMM yyyy");
				return String.Format("v.{0} {1}", week, datestring, Thread.CurrentThread.CurrentCulture);
			}
			return String.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		/// <summary>
		/// Counts days since January 1, adds an offset looked up by the weekday of January 1, and
		/// integer-divides by 7. Results of 0 and 53 are then settled against the neighbouring
		/// year.
		/// </summary>
		public static int GetWeekNumber(DateTime fromDate)
		{
			// Get the first day of the month
			DateTime fromDateMonth = fromDate.AddDays(-fromDate.Day + 1);

			// Get jan 1st and dec 31st of the year
			DateTime startOfYear = fromDateMonth.AddMonths(-fromDate.Month + 1);
			DateTime endOfYear = startOfYear.AddYears(1).AddDays(-1);
			// ISO 8601 weeks start with Monday
			// The days are numbered 1 for Monday through 7 for Sunday
			int[] convertIso8601 = { 6, 7, 8, 9, 10, 4, 5 };
			// Get the days between the start of the year and the date in question
			int daysBetween = fromDate.Subtract(startOfYear).Days + convertIso8601[(int)startOfYear.DayOfWeek];
			// Take the floor
			int weekNumber = (daysBetween / 7);
			switch (weekNumber)
			{
				// Recurses on December 31 of the previous year. That date has at least 364 days
				// plus the smallest offset of 4, so its count is at least 52 and the recursion
				// stops after one call.
				case 0:
					{
						// It's the last week of previous year
						// Get the last day of previous year
						DateTime lastDayPrevYear = startOfYear.AddDays(-1);
						return GetWeekNumber(lastDayPrevYear);
					}
				// DayOfWeek numbers Sunday 0 through Saturday 6, so values below 4 mean Sunday to
				// Wednesday, and the last partial week then counts as week 1 of the next year.
				case 53:
					{
						// It's either the last week or the the current year or first week of the next year

						// Take dec 31st of the year and get the day of the week
						if ((int)endOfYear.DayOfWeek < 4)
						{
							// Before Thursday therefore the first week of next year
							return 1;
						}
						else
						{
							// Thursday or later, so this is the last week of current year
							return weekNumber;
						}
					}
				default:
					return weekNumber;
			}
		}


	}

	public class TimeAmountConverter : IValueConverter
	{
		/// <summary>
		/// Accepts an optional sign, up to four hour digits, then either two minute digits with an
		/// optional colon or a decimal fraction after '.' or ','. A trailing 'h' or 't' is allowed.
		/// The lookbehind lets "130" match as hr "1" and min "30", giving 1:30. An empty string
		/// also matches and gives zero.
		/// </summary>
		private static Regex regex = new Regex(@"^\s*(?<sign>[-|+])?(?<hr>\d{0,4}?)((:?(?<=[\d:])(?<min>\d{2}))|([\.,](?<dmin>\d{0,5})))?\s*[ht]?\s*$", RegexOptions.Compiled);

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is TimeSpan)
			{
				return TimeAmountConverter.Format((TimeSpan)value);
			}
			return String.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is string)
			{
				try
				{
					TimeSpan time;
					if (TimeAmountConverter.TryParse((string)value, out time))
					{
						return time;
					}
				}
				catch
				{ }
			}
			// Non-string input, failed parses and any exception thrown while parsing all leave the
			// bound source unchanged.
			return Binding.DoNothing;
		}

		#endregion

		/// <summary>
		/// Localization.UseDecimalHourDurationFormat picks the style. 90 minutes gives "1.50" or
		/// "1,50" depending on the current culture, or "1:30" otherwise. Hours are not wrapped into
		/// days, so 26.5 hours gives "26:30". Seconds are dropped, not rounded.
		/// </summary>
		public static string Format(TimeSpan duration)
		{
			if (Localization.UseDecimalHourDurationFormat)
			{
				return String.Format(Thread.CurrentThread.CurrentCulture, "{0}{1:0.00}", duration.Ticks < 0 ? "-" : "", Math.Abs(duration.TotalHours));
			}
			return String.Format("{0}{1:0}:{2:00}", duration.Ticks < 0 ? "-" : "", Math.Floor(Math.Abs(duration.TotalHours)), Math.Abs(duration.Minutes));
		}

		public static bool TryParse(string text, out TimeSpan time)
		{
			Match match = regex.Match(text);
			if (match != null && match.Success)
			{
				TimeSpan result = TimeSpan.Zero;
				if (!string.IsNullOrEmpty(match.Groups["hr"].Value))
				{
					result = TimeSpan.FromHours(System.Convert.ToInt32(match.Groups["hr"].Value));
				}
				if (match.Groups["min"].Success)
				{
					time = result + TimeSpan.FromMinutes(System.Convert.ToInt32(match.Groups["min"].Value));
				}
				else
				{
					// When no fraction was typed, the string is "0.", which the invariant culture
					// reads as zero, so "2" gives 2 hours. With a fraction, "1,5" gives 1 hour
					// plus 0.5 hours.
					time = result + TimeSpan.FromHours(System.Convert.ToDouble("0." + match.Groups["dmin"].Value, CultureInfo.InvariantCulture));
				}
				// Only '-' negates; the sign is applied last, to the whole sum of hours and
				// minutes.
				if (!string.IsNullOrEmpty(match.Groups["sign"].Value) && match.Groups["sign"].Value.Equals("-"))
				{
					time = TimeSpan.FromTicks(-time.Ticks);
				}
				return true;
			}
			time = TimeSpan.Zero;
			return false;
		}
	}

	public class TimeOfDayConverter : IValueConverter
	{
		/// <summary>
		/// At least one hour digit is required and there is no sign. The lazy hour group lets
		/// "0830" match as hr "08" and min "30".
		/// </summary>
		static Regex regex = new Regex(@"^\s*(?<hr>\d{1,2}?)((:?(?<min>\d{2}))|([\.,](?<dmin>\d{0,5})))?\s*[ht]?\s*$", RegexOptions.Compiled);

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is TimeSpan)
			{
				return Format((TimeSpan)value);
			}
			else if (value is DateTime)
			{
				return Format(((DateTime)value).TimeOfDay);
			}
			return String.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is string)
			{
				try
				{
					TimeSpan time;
					if (TryParse((string)value, out time))
					{
						return time;
					}
				}
				catch
				{ }
			}
			return Binding.DoNothing;
		}

		#endregion

		public static string Format(TimeSpan duration)
		{
			return String.Format("{0}{1:0}:{2:00}", duration.Ticks < 0 ? "-" : "", Math.Floor(Math.Abs(duration.TotalHours)), Math.Abs(duration.Minutes));
		}

		public static bool TryParse(string text, out TimeSpan time)
		{
			Match match = regex.Match(text);
			if (match != null && match.Success)
			{
				TimeSpan result = TimeSpan.Zero;
				if (!string.IsNullOrEmpty(match.Groups["hr"].Value))
				{
					result = TimeSpan.FromHours(System.Convert.ToInt32(match.Groups["hr"].Value));
				}
				// Minutes are added as a span, so "1:75" gives 2:15.
				if (match.Groups["min"].Success)
				{
					time = result + TimeSpan.FromMinutes(System.Convert.ToInt32(match.Groups["min"].Value));
				}
				else
				{
					time = result + TimeSpan.FromHours(System.Convert.ToDouble("0." + match.Groups["dmin"].Value, CultureInfo.InvariantCulture));
				}
				return true;
			}
			time = TimeSpan.Zero;
			return false;
		}
	}

	public class DurationTimeSpanConverter : IValueConverter
	{

		#region IValueConverter Members

		/// <summary>
		/// Builds a day count, then hh:mm when hours or minutes are non-zero. For example, 1 day
		/// 2.5 hours gives "1 dag 02:30", exactly 3 days gives "3 dagar", 45 minutes gives "00:45",
		/// and a span with only seconds gives an empty string.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is TimeSpan)
			{
				var timeSpan = (TimeSpan)value;
				int days = (int)timeSpan.TotalDays;
				bool hasTime = timeSpan.Hours != 0 || timeSpan.Minutes != 0;

				var builder = new System.Text.StringBuilder();
				if (days == 1)
				{
					builder.Append("1 dag");
				}
				else if (days > 1)
				{
					builder.AppendFormat("{0} dagar", days);
				}
				if (hasTime)
				{
					// A space separates the time only when a day part was written first.
					builder.AppendFormat(builder.Length > 0 ? " {0:00}:{1:00}" : "{0:00}:{1:00}", timeSpan.Hours, timeSpan.Minutes);
				}

				return builder.ToString();
			}
			return String.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	public static class TimeSpanExtensions
	{
		/// <summary>
		/// An empty sequence gives TimeSpan.Zero. The TimeSpan + operator throws OverflowException
		/// if the total goes out of range.
		/// </summary>
		public static TimeSpan Sum(this IEnumerable<TimeSpan> timespans)
		{
			var sum = TimeSpan.Zero;
			foreach (TimeSpan span in timespans)
			{
				sum += span;
			}
			return sum;
		}
	}

	public class TimeSpanGridLengthConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		/// <summary>
		/// Expects start, duration and end TimeSpans and one of the parameters "a" to "d", and
		/// returns one of four star widths of a row. An unknown letter gives 0.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length != 3 || targetType != typeof(GridLength) || !(parameter is string))
			{
				return Binding.DoNothing;
			}
			if (!(values[0] is TimeSpan) || !(values[1] is TimeSpan) || !(values[2] is TimeSpan))
			{
				return Binding.DoNothing;
			}
			// A negative start shifts the timeline so it begins at zero. min is the size of that
			// shift, or 0 when start is zero or positive.
			TimeSpan start = (TimeSpan)values[0];
			double min = Math.Min(start.TotalSeconds, 0);
			min = Math.Abs(min);

			TimeSpan duration = (TimeSpan)values[1];
			double durationSeconds = duration.TotalSeconds + min;

			TimeSpan end = (TimeSpan)values[2];
			double endSeconds = Math.Max(end.TotalSeconds, 0) + min;

			// This case happens when start is zero or positive and end is zero or negative;
			// returning early avoids dividing by zero.
			if (endSeconds == 0)
				return Binding.DoNothing;

			min = Math.Abs(min) / endSeconds;
			durationSeconds = durationSeconds / endSeconds;
			// min cannot exceed 1, because endSeconds includes it. Example: start -2h, duration
			// 1h, end 6h gives min 7200/28800 = 0.25 and duration 10800/28800 = 0.375.
			durationSeconds = Math.Max(0, Math.Min(1, durationSeconds));

			double calculatedValue = 0;
			// For any clamped duration and any min from 0 to 1, the four widths add up to 1. In
			// the example, a=0.25, b=0, c=0.125 and d=0.625.
			switch ((string)parameter)
			{
				case "a":
					calculatedValue = durationSeconds < min ? durationSeconds : min;
					break;
				case "b":
					calculatedValue = durationSeconds > min ? 0 : min - durationSeconds;
					break;
				case "c":
					calculatedValue = durationSeconds < min ? 0 : durationSeconds - min;
					break;
				case "d":
					calculatedValue = durationSeconds < min ? (1 - min) : 1 - durationSeconds;
					break;
			}
			return new GridLength(calculatedValue, GridUnitType.Star);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// Maps each interval type to a fixed Color; any unlisted type falls back to the NormalMorning
	/// color, and a non-enum value gives null.
	/// </summary>
	public class ScheduleIntervalStandardTypeToColorConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is ScheduleStandardIntervalType))
			{
				return null;
			}
			switch ((ScheduleStandardIntervalType)value)
			{
				case ScheduleStandardIntervalType.NormalMorning:
					return ((SolidColorBrush)new BrushConverter().ConvertFrom("#D5DEE2")).Color;
				case ScheduleStandardIntervalType.NormalNight:
					return ((SolidColorBrush)new BrushConverter().ConvertFrom("#E6D6AF")).Color;
				case ScheduleStandardIntervalType.OntOvertime:
					return ((SolidColorBrush)new BrushConverter().ConvertFrom("#9ECDEF")).Color;
				case ScheduleStandardIntervalType.OB40:
					return ((SolidColorBrush)new BrushConverter().ConvertFrom("#86B3A6")).Color;
				case ScheduleStandardIntervalType.PostedSchedule:
					return ((SolidColorBrush)new BrushConverter().ConvertFrom("#FFC080")).Color;
				default:
					return ((SolidColorBrush)new BrushConverter().ConvertFrom("#D5DEE2")).Color;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// Same mapping as the Color converter, but each call returns a new SolidColorBrush.
	/// </summary>
	public class ScheduleIntervalStandardTypeToBrushConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is ScheduleStandardIntervalType))
			{
				return null;
			}
			switch ((ScheduleStandardIntervalType)value)
			{
				case ScheduleStandardIntervalType.NormalMorning:
					return (SolidColorBrush)new BrushConverter().ConvertFrom("#D5DEE2");
				case ScheduleStandardIntervalType.NormalNight:
					return (SolidColorBrush)new BrushConverter().ConvertFrom("#E6D6AF");
				case ScheduleStandardIntervalType.OntOvertime:
					return (SolidColorBrush)new BrushConverter().ConvertFrom("#9ECDEF");
				case ScheduleStandardIntervalType.OB40:
					return (SolidColorBrush)new BrushConverter().ConvertFrom("#86B3A6");
				case ScheduleStandardIntervalType.PostedSchedule:
					return (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC080");
				default:
					return (SolidColorBrush)new BrushConverter().ConvertFrom("#D5DEE2");
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// ColorList is the XAML content property, so EnumColor child elements are added to it.
	/// </summary>
	[ContentProperty("ColorList")]
	public class EnumColorConverter : DependencyObject, IValueConverter
	{
		/// <summary>
		/// Caches a color per enum name and alpha pair, so each alpha parameter gets its own entry.
		/// </summary>
		private struct ColorKey
		{
			public string Name { get; set; }

			public float Alpha { get; set; }

			public override int GetHashCode()
			{
				return Name.GetHashCode() ^ Alpha.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				ColorKey key = (ColorKey)obj;

				return this.Name == key.Name && this.Alpha == key.Alpha;
			}
		}

		private List<EnumColor> allColors = new List<EnumColor>();

		private Dictionary<ColorKey, Color> colors;
		private Color defaultColor;

		public EnumColorConverter()
		{
			this.DefaultColor = Colors.DarkGray;
		}

		public Color DefaultColor
		{
			get { return defaultColor; }
			set { defaultColor = value; }
		}

		/// <summary>
		/// Builds the cache once, from ColorList at alpha 1. Entries added to ColorList after the
		/// first conversion are not seen. Two entries with the same Value make Dictionary.Add
		/// throw.
		/// </summary>
		private void EnsureColors()
		{
			if (colors == null)
			{
				colors = new Dictionary<ColorKey, Color>();

				foreach (EnumColor color in this.allColors)
				{
					CreateColor(new ColorKey() { Name = color.Value, Alpha = 1f }, color.Color);
				}
			}
		}

		/// <summary>
		/// Keeps the color's RGB channels but replaces its alpha with the key's alpha, then stores
		/// the result.
		/// </summary>
		private Color CreateColor(ColorKey key, Color color)
		{
			Color addedColor = Color.FromScRgb(key.Alpha, color.ScR, color.ScG, color.ScB);
			this.colors.Add(key, addedColor);
			return addedColor;
		}

		/// <summary>
		/// On a miss, takes the alpha-1 entry of the same name, or DefaultColor if there is none,
		/// re-alphas it and caches it. Example: ("Late", 0.5) misses, ("Late", 1) is found, and a
		/// half-transparent copy is stored. Later changes to DefaultColor do not reach entries
		/// already cached.
		/// </summary>
		private Color GetColor(ColorKey key)
		{
			Color color;

			if (!this.colors.TryGetValue(key, out color))
			{
				if (!this.colors.TryGetValue(new ColorKey() { Name = key.Name, Alpha = 1f }, out color))
				{
					color = this.defaultColor;
				}
				color = CreateColor(key, color);
			}

			return color;
		}

		private Brush GetBrush(ColorKey key)
		{
			return new SolidColorBrush(GetColor(key));
		}

		public List<EnumColor> ColorList
		{
			get
			{
				return this.allColors;
			}
		}

		#region IValueConverter Members

		/// <summary>
		/// A null value looks up the empty name. The value's ToString must equal an EnumColor.Value
		/// exactly.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			EnsureColors();

			string name = string.Empty;

			if (value != null)
			{
				name = value.ToString();
			}

			float alpha = 1f;
			
			// float.TryParse sets alpha to 0 when it fails, so alpha is reset to 1 here.
			if (parameter == null || !float.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
			{
				alpha = 1f;
			}

			ColorKey key = new ColorKey() { Name = name, Alpha = alpha };

			// targetType must be exactly Brush or Color; any other type throws ArgumentException.
			if (targetType == typeof(Brush))
			{
				return GetBrush(key);
			}
			else if (targetType == typeof(Color))
			{
				return GetColor(key);
			}

			throw new ArgumentException("Invalid target type for conversion.");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// One ColorList entry: Value is compared with the ToString of the bound value.
	/// </summary>
	public class EnumColor
	{
		public string Value { get; set; }

		public Color Color { get; set; }
	}

}
