/*
 * Records one change at a point in time. The first constructor stores only a change type, leaving
 * Property and both values null; the second stores a property's old and new value and sets the
 * type to Change.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System;
	using PRITANEX.Shared.Orm;

	public class HistoricChange
	{
		public HistoricChange(DateTime dateTime, HistoricChangeType type)
		{
			this.Time = dateTime;
			this.Type = type;
		}

		public HistoricChange(DateTime dateTime, PropertyOperand property, object oldValue, object newValue)
		{
			this.Time = dateTime;
			this.Property = property;
			this.OldValue = oldValue;
			this.NewValue = newValue;
			this.Type = HistoricChangeType.Change;
		}
		
		public DateTime Time { get; private set; }
		public HistoricChangeType Type { get; private set;}
		
		public PropertyOperand Property { get; private set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}
}
