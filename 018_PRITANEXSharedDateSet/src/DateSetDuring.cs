using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;

namespace PRITANEX.Shared.DateSet
{
	[Serializable()]
	public class DateSetDuring : DateSet
	{
		private DateSet dateSet0;
		private DateSet dateSet1;
		protected bool endInclusive;

		public DateSetDuring()
		{
		}

		public DateSetDuring(DateSet dateSet0, DateSet dateSet1)
			: this(dateSet0, dateSet1, false)
		{

		}

		public DateSetDuring(DateSet dateSet0, DateSet dateSet1, bool endInclusive)
		{
			this.endInclusive = endInclusive;
			this.dateSet0 = dateSet0;
			this.dateSet1 = dateSet1;
		}

		/// <summary>
		/// Used as the text prefix and in Equals, so each subclass gives its own name.
		/// </summary>
		public virtual string OperatorName
		{
			get
			{
				return "DateSetDuring";
			}
		}

		public override bool Equals(DateSet other)
		{
			// Both operands must be set, or comparing them throws.
			if (!(other is DateSetDuring))
				return false;

			// OperatorName takes part in equality, so a DateSetDuringExclusive never equals a
			// DateSetDuring with the same operands and flag.
			return OperatorName.Equals((other as DateSetDuring).OperatorName)
				&& endInclusive == (other as DateSetDuring).endInclusive
				&& dateSet0.Equals((other as DateSetDuring).dateSet0)
				&& dateSet1.Equals((other as DateSetDuring).dateSet1);
		}

		public virtual bool EndInclusive
		{
			get
			{
				return endInclusive;
			}
			set
			{
				endInclusive = value;
			}
		}

		public DateSet DateSet0 {
			get {
				return dateSet0;
			}
			set {
				dateSet0 = value;
			}
		}	

		public DateSet DateSet1 {
			get {
				return dateSet1;
			}
			set {
				dateSet1 = value;
			}
		}	

		public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
		{
			TimeCollection d0 = dateSet0.ExtendCalcPeriod(inverse, calcPeriod, extendEnd);
			TimeCollection d1 = dateSet1.ExtendCalcPeriod(inverse, calcPeriod, extendEnd);

			// Both operands' needed ranges are joined and merged, so overlapping periods become
			// one.
			return d0.Union(d1).Merge();
		}

		/// <summary>
		/// Enumerate applies an operator to the sets of dates provided by the inner date sets. 
		/// The passed timeCollection is used to make sure we have enough range on the internal date operations possibly performed.
		/// The internal dates are always merged, (in order to perform binary operations)
		/// the final result might be merged if it was specified in the mergeOperation parameter.
		/// </summary>
		/// <param name="timeCollection">Calculation period to extend on the current operation.</param>
		/// <param name="mergeOperation">Whether to merge the final result or not. Even if it's not merged we still merge the inner date sets to be able to perform the operator.</param>
		/// <returns>A time collection modified by the given operation.</returns>
		public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
		{
			// Extend the requested period to cover what both operands need, so they can look
			// outside it; the result is cut back to timeCollection below.
			TimeCollection l_tmpBoundTime = ExtendCalcPeriod(false, timeCollection, true);
			TimeCollection d0 = dateSet0.Enumerate(l_tmpBoundTime, mergeOperation, lassoOperation).Merge();
			TimeCollection d1 = dateSet1.Enumerate(l_tmpBoundTime, mergeOperation, lassoOperation).Merge();

			TimeCollection l_targetTime=null;
			
			// Either way the combined result is limited to the requested period, since it was
			// built over the extended range.
			if (lassoOperation)
			{
				l_targetTime = new TimeCollection(l_tmpBoundTime, d0, d1, EndInclusive).PartiallyValidDuring(timeCollection);
			}
			else
			{
				l_targetTime = new TimeCollection(l_tmpBoundTime, d0, d1, EndInclusive).Intersect(timeCollection);
			}

			if (mergeOperation)
				return l_targetTime.Merge();

			return l_targetTime;
		}

		public override void UpdateNamedDateSetId()
		{
			dateSet0.UpdateNamedDateSetId();
			dateSet1.UpdateNamedDateSetId();
		}

		public override List<DateSetNamed> GetDateSetNamed()
		{
			List<DateSetNamed> output = new List<DateSetNamed>();
			// Entries from both operands are appended in order; duplicates are kept.
			output.AddRange(dateSet0.GetDateSetNamed());
			output.AddRange(dateSet1.GetDateSetNamed());
			return output;
		}

		public override string ToStringNoResolve()
		{
			return OperatorName + "(" + dateSet0.ToStringNoResolve() + ", " + dateSet1.ToStringNoResolve() + ")";
		}

		public override string ToString()
		{
			return OperatorName + "(" + dateSet0.ToString() + ", " + dateSet1.ToString() + ")";
		}

		public override string ToString(string indent)
		{
			// Each nesting level indents its operands two more spaces.
			return OperatorName + "(\r\n" + indent + dateSet0.ToString(indent + "  ") + ", \r\n" + indent + dateSet1.ToString(indent + "  ") + "\r\n" + indent + ")";
		}

	}

	[Serializable()]
	public class DateSetDuringExclusive : DateSetDuring
	{
		/// <summary>
		/// Operands stay null until DateSet0 and DateSet1 are assigned.
		/// </summary>
		public DateSetDuringExclusive()
		{
			endInclusive = false;
		}

		public DateSetDuringExclusive(DateSet dateSet0, DateSet dateSet1)
			: base(dateSet0, dateSet1, false)
		{
		}

		public override string OperatorName
		{
			get
			{
				return "DateSetDuringExclusive";
			}
		}
	}
}
