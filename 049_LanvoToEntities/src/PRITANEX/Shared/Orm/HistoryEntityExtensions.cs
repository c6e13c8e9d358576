#region

using System;
using PRITANEX.Shared.Orm;

#endregion

namespace PRITANEX.Shared.Orm {
	
	/// <summary>
	/// Provides operators validating whether an entity is valid at a particular date or during a particular range.
	/// </summary>
	public static class HistoryEntityExtensions {
		/// <summary>Returns an operator expression which returns true when the entity is valid during the date</summary>
		public static Operator ValidAt(this LanvoTo.Entities.IHistoryOperands op, DateTime date) {
			// A null From means open start and a null To means open end; From is inclusive and To
			// exclusive, so a record ending exactly at date is not valid.
			return (op.From.IsNull() | op.From <= date)
			       & (op.To.IsNull() | (op.To > date));
		}

		/// <summary>Returns an operator expression which returns true when the entity is valid before the date</summary>
		public static Operator ValidBefore(this LanvoTo.Entities.IHistoryOperands op, DateTime date) {
			// Unlike ValidAt, From here is exclusive and To inclusive, so a record ending exactly
			// at date still qualifies.
			return (op.From.IsNull() | (op.From < date))
			       & (op.To.IsNull() | op.To >= date);
		}

		/// <summary>Returns an operator expression which returns true when the entity is partially valid during the date range</summary>
		/// <remarks>If from is null then all rows preceding 'to' qualify.  If to is null then all rows following 'from' qualify.
		/// If both from and to are null then all rows qualify.</remarks>
		public static Operator PartiallyValidDuring(this LanvoTo.Entities.IHistoryOperands op, DateTime? from, DateTime? to) {
			// With no bounds every row qualifies, expressed as the always-true literal comparison
			// 1 = 1.
			if (!from.HasValue && !to.HasValue)
				return new BinaryOperator(BinaryOperatorType.Equal, new LiteralOperand(1, typeof(int)), new LiteralOperand(1, typeof(int)));

			Operator beforeTo = null;
			if (to.HasValue)
				beforeTo = op.From.IsNull() | op.From < to.Value;

			Operator afterFrom = null;
			if (from.HasValue)
				afterFrom = op.To.IsNull() | op.To > from.Value;

			// Only one bound is given here, so the single condition built above is returned alone.
			if (from == null) return beforeTo;
			if (to == null) return afterFrom;

			return beforeTo & afterFrom;
		}
	}
}
