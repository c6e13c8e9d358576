/*
 * Represents a TSContract2IntervalSubType row, which links a contract to an interval subtype and
 * holds an integer value. Column values live in base-class slots 0 to 4, addressed by the ordinals
 * in the DataColumn attributes. The Contract and IntervalSubType properties sit on the same slots
 * as ContractId and IntervalSubTypeId. Queries are composed through the nested Operands class, and
 * its static singleton Op is returned to the base by GetOperands.
 */
using System.Xml.Serialization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	[DataTable("TSContract2IntervalSubType")]
	public class Contract2IntervalSubType : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public new static string CName_pk { get { return "pk"; } }
		/// <summary>
		/// Read-only here. Slot 0 is marked IsIdentity, and no setter is declared.
		/// </summary>
		[DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id
		{
			get
			{
				return GetValue<int?>(0);
			}
		}

		public new static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>
		/// Slot 1 is marked IsRowVersion and, like Id, can only be read through this class.
		/// </summary>
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion
		{
			get
			{
				return GetValue<int?>(1);
			}
		}

		public static string CName_fk_contract { get { return "fk_contract"; } }
		[DataColumn("fk_contract", 2, typeof(int), IsForeign = true, ForeignType = typeof(Contract))]
		public int ContractId
		{
			get
			{
				return GetValue<int>(2);
			}
			set
			{
				SetValue(2, value);
			}
		}

		public static string CName_value { get { return "value"; } }
		[DataColumn("value", 3, typeof(int))]
		public int Value
		{
			get
			{
				return GetValue<int>(3);
			}
			set
			{
				SetValue(3, value);
			}
		}

		public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }
		/// <summary>
		/// Slot 4 backs both this id and the IntervalSubType navigation property, so assigning
		/// either one changes the same column.
		/// </summary>
		[DataColumn("fk_intervalSubType", 4, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
		public int IntervalSubTypeId
		{
			get
			{
				return GetValue<int>(4);
			}
			set
			{
				SetValue(4, value);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Contract Contract
		{
			get
			{
				return GetRelatedValue<Contract, LanvoTo.Entities.Contract.Operands>(2);
			}
			set
			{
				SetRelatedValue(2, value);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntervalSubType IntervalSubType
		{
			get
			{
				// Resolves the related IntervalSubType from slot 4, using IntervalSubType.Operands
				// as the operand type.
				return GetRelatedValue<IntervalSubType, LanvoTo.Entities.IntervalSubType.Operands>(4);
			}
			set
			{
				SetRelatedValue(4, value);
			}
		}

		/// <summary>
		/// This is the only place in the file that passes true for isSingleton, and GetOperands
		/// returns this shared instance.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton)
				: base(typeof(Contract2IntervalSubType), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(Contract2IntervalSubType), relation, source, orNull)
			{
			}

			/// <summary>
			/// Returns a new, empty Contract2IntervalSubType on every call.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new Contract2IntervalSubType();
			}

			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Contract2IntervalSubType>();
			}

			public PropertyOperand ContractId { get { return GetProperty(2); } }
			public PropertyOperand Value { get { return GetProperty(3); } }
			public PropertyOperand IntervalSubTypeId { get { return GetProperty(4); } }
			public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(2), null, false); } }
			public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(2), null, true); } }
			/// <summary>
			/// Each access builds a new IntervalSubType.Operands that joins through slot 4. The
			/// OrNull variant passes true for orNull and is otherwise identical.
			/// </summary>
			public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(4), null, false); } }
			public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(4), null, true); } }
			/// <summary>
			/// Passes only relation, source and orNull to the new instance.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// The filter delegate is given the clone, not this instance, so the conditions it
			/// builds refer to the clone. Only the clone receives the filter.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var clone = new Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}
			public Operands WithLock(TableLock lockHint)
			{
				var ops = new Operands(relation, source, orNull);
				ops.SetLockHint(lockHint);
				return ops;
			}

		}
	}
}
