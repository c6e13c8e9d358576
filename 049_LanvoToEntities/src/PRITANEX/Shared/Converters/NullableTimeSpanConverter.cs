/*
 * Converts between int seconds held by the entity and nullable TimeSpan values, keeping null as
 * null in both directions.
 */
using System;
using PRITANEX.Shared.Orm;

namespace PRITANEX.Shared.Converters
{
	public class NullableTimeSpanConverter : IEntityValueConverter
	{
		public object ConvertFromEntity(object value)
		{
			int? intValue = value as int?;

			if(intValue == null)
				return null;

			return TimeSpan.FromSeconds(intValue.Value);
		}

		public object ConvertToEntity(object value)
		{
			TimeSpan? timeSpan;
			
			if(value is TimeSpan)
			{
				timeSpan = value as TimeSpan?;
			}
			else if(value is TimeSpan?)
			{
				timeSpan = value as TimeSpan?;

				if(timeSpan == null)
					return null;
			}
			else
			{
				return null;
			}

			// Casting TotalSeconds truncates toward zero, so 1.9 seconds is stored as 1.
			int intValue = (int)timeSpan.Value.TotalSeconds;

			return intValue;
		}
	}
}
