/*
 * Converts int seconds to TimeSpan and back, reading a missing value as TimeSpan.Zero.
 */
using System;
using PRITANEX.Shared.Orm;

namespace PRITANEX.Shared.Converters
{
	public class TimeSpanConverter : IEntityValueConverter
	{
		public object ConvertFromEntity(object value)
		{
			int? intValue = value as int?;

			// Null or non-int input gives zero, never null.
			if(intValue == null)
				return TimeSpan.Zero;

			return TimeSpan.FromSeconds(intValue.Value);
		}

		public object ConvertToEntity(object value)
		{
			TimeSpan? timeSpan = value as TimeSpan?;

			if(timeSpan == null)
				return null;

			int intValue = (int)timeSpan.Value.TotalSeconds;

			return intValue;
		}
	}
}
