#region

using System;
using PRITANEX.Shared.Orm;

using IEntityValueConverter = PRITANEX.Shared.Orm.IEntityValueConverter;

#endregion

namespace PRITANEX.Shared.Converters {
	/// <summary>Converts between a number of seconds since the epoch and a DateTime instance</summary>
	public class NullableDateTimeConverter : IEntityValueConverter {
		///<summary> 1/1/1970</summary>
		internal static readonly DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		///<summary>1/19/2038</summary>
		internal static readonly DateTime maxTime = baseTime.AddSeconds(Int32.MaxValue /*2147483647 */ );

		#region IEntityValueConverter Members

		public object ConvertFromEntity(object value) {
			// Any value other than a boxed int, including null, converts to null.
			var seconds = value as int?;
			if (!seconds.HasValue) return null;
			// The result is UTC; e.g. 86400 seconds gives 1/2/1970.
			var ret = baseTime.AddSeconds(seconds.Value);
			return ret;
		}

		public object ConvertToEntity(object value) {
			DateTime? dt = null;

			// If this is being called from reflection, we want to do this more gracefully than having the runtime blow up:
			if (value is DateTime?) {
				dt = value as DateTime?;
				if (!dt.HasValue) return null;
			}
			else if (value is DateTime) dt = (DateTime)value;
			else return null;

			var date = dt.Value;
			if (date < baseTime)
				throw new ArgumentOutOfRangeException("value", value,
				                                      string.Format("DateTime must be greater than or equal to {0}.", baseTime.ToString()));
			if (date > maxTime) {
				// DateTime.MaxValue is treated as an unbounded date and stored as null rather than
				// rejected.
				if (date == DateTime.MaxValue) return null;
				throw new ArgumentOutOfRangeException("value", value,
				                                      string.Format("DateTime must be less than or equal to {0}.", maxTime.ToString()));
			}

			// The range checks above keep this cast within Int32; fractional seconds are
			// truncated, e.g. 1.9 s stores as 1.
			var ret = (int)(date - baseTime).TotalSeconds;
			return ret;
		}

		#endregion
	}
}
