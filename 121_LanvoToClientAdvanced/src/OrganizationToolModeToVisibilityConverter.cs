/*
 * Value converter that shows an element when the bound value's text equals one of the
 * pipe-separated names in the parameter, each trimmed of spaces. For example, "Edit | View" with
 * value View gives Visible; otherwise it gives Hidden, which keeps the layout space.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace LanvoTo.Client.Advanced
{
	public class OrganizationToolModeToVisibilityConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string compare = (string)parameter;

			foreach (string t in compare.Split('|'))
			{
				if (t.Trim() == value.ToString())
				{
					return Visibility.Visible;
				}
			}

			return Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion	

	}
}
