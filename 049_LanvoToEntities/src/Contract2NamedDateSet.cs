/*
 * Models a TSContract2NamedDateSet row, which ties a contract to a NamedDateSet and stores an
 * integer value. Property getters and setters go through base-class slots, and each slot number
 * equals the ordinal in the column's DataColumn attribute. The Contract and Dateset navigation
 * properties share slots 2 and 4 with ContractId and DatesetId. The nested Operands class builds
 * query expressions over these columns, and the static Op instance is returned from GetOperands.
 */
using System.Xml.Serialization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	[DataTable("TSContract2NamedDateSet")]
	public class Contract2NamedDateSet : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public new static string CName_pk { get { return "pk"; } }
		[DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id
		{
			get
			{
				// Slot 0 is the identity column, and there is no setter.
				return GetValue<int?>(0);
			}
		}

		public new static string CName_rowVersion { get { return "rowVersion"; } }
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

		public static string CName_fk_Dateset { get { return "fk_Dateset"; } }
		/// <summary>
		/// The column is named fk_Dateset but points at NamedDateSet, and slot 4 is also used by
		/// the Dateset property below.
		/// </summary>
		[DataColumn("fk_Dateset", 4, typeof(int), IsForeign = true, ForeignType = typeof(NamedDateSet))]
		public int DatesetId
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
		public NamedDateSet Dateset
		{
			get
			{
				// Reads the related NamedDateSet through slot 4, so it stays tied to DatesetId.
				return GetRelatedValue<NamedDateSet, LanvoTo.Entities.NamedDateSet.Operands>(4);
			}
			set
			{
				SetRelatedValue(4, value);
			}
		}

		/// <summary>
		/// This is the one instance created with isSingleton true, and every Contract2NamedDateSet
		/// returns it from GetOperands.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			/// <summary>
			/// The public parameterless constructor always gives a non-singleton instance.
			/// </summary>
			public Operands() : this(false) { }
			internal Operands(bool isSingleton)
				: base(typeof(Contract2NamedDateSet), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(Contract2NamedDateSet), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new Contract2NamedDateSet();
			}

			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Contract2NamedDateSet>();
			}

			public PropertyOperand ContractId { get { return GetProperty(2); } }
			public PropertyOperand Value { get { return GetProperty(3); } }
			public PropertyOperand DatesetId { get { return GetProperty(4); } }
			public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(2), null, false); } }
			public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(2), null, true); } }
			/// <summary>
			/// Creates a new NamedDateSet.Operands joined on slot 4 with a null source.
			/// DatesetOrNull is the same apart from passing true for orNull.
			/// </summary>
			public NamedDateSet.Operands Dateset { get { return new NamedDateSet.Operands(GetProperty(4), null, false); } }
			public NamedDateSet.Operands DatesetOrNull { get { return new NamedDateSet.Operands(GetProperty(4), null, true); } }
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// The copy is passed to the delegate before SetFilter, so the filter is expressed
			/// against the copy's own properties. This instance is not changed.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var clone = new Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}
			/// <summary>
			/// Returns a new instance with the lock hint set and leaves the current one unchanged.
			/// </summary>
			public Operands WithLock(TableLock lockHint)
			{
				var ops = new Operands(relation, source, orNull);
				ops.SetLockHint(lockHint);
				return ops;
			}

		}
	}
}
