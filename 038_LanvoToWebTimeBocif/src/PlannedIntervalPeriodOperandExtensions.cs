/*
 * Builds an ORM filter that matches planned interval periods failing a view period. A period
 * matches if its Id is null, its ExpiresAt is before the current local time, its From is after the
 * view start, or its To is before the view end. Each open bound drops its own check.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System;
	using PRITANEX.Shared.DateSet;
	using PRITANEX.Shared.Orm;
	using LanvoTo.Entities;

	public static class PlannedIntervalPeriodOperandExtensions
	{
		public static Operator IsInvalidDuring(this PlannedIntervalPeriod.Operands o, ViewPeriod period)
		{
			// DateTime.Now is read once, when the filter is built, not when the query runs.
			if(period.NullableStart == null && period.NullableEnd == null)
			{
				return o.Id.IsNull() | (o.ExpiresAt.IsNotNull() & (o.ExpiresAt < DateTime.Now));
			}
			else if(period.NullableEnd == null)
			{
				return o.Id.IsNull() | (o.From > period.NullableStart.Value)
					| (o.ExpiresAt.IsNotNull() & (o.ExpiresAt < DateTime.Now));
			}
			else if(period.NullableStart == null)
			{
				return o.Id.IsNull() | (o.To < period.NullableEnd.Value)
					| (o.ExpiresAt.IsNotNull() & (o.ExpiresAt < DateTime.Now));
			}
			else{
				return o.Id.IsNull() | (o.From > period.NullableStart.Value) | (o.To < period.NullableEnd.Value)
					| (o.ExpiresAt.IsNotNull() & (o.ExpiresAt < DateTime.Now));
			}
		}
	}
}
