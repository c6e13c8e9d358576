/*
 * Returns each binding value unchanged in both directions, so placing it in a binding leaves the
 * bound data as it is; non-null values are also turned into a string in a local.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LanvoTo.Client.Advanced
{
	public class DebugConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!object.ReferenceEquals(value, null))
			{
				var v = value.ToString();
			}

			return value;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!object.ReferenceEquals(value, null))
			{
				var v = value.ToString();
			}

			return value;
		}
	}
}
