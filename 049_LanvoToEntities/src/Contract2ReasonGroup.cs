/*
 * Holds one TSContract2ReasonGroup row, which links a contract to a reason group with an integer
 * position. Its slot order differs from the sibling link entities: ReasonGroupId is in slot 2,
 * ContractId in slot 3 and Position in slot 4. The navigation properties and the Operands members
 * follow the same numbers. Operands builds query expressions, and the static Op instance is what
 * GetOperands returns.
 */
using System.Xml.Serialization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	[DataTable("TSContract2ReasonGroup")]
	public class Contract2ReasonGroup : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		/// <summary>
		/// Not declared new, because the key column has its own name, pk_contract2ReasonGroup,
		/// instead of pk.
		/// </summary>
		public static string CName_pk_contract2ReasonGroup { get { return "pk_contract2ReasonGroup"; } }
		[DataColumn("pk_contract2ReasonGroup", 0, typeof(int?), IsIdentity = true)]
		public override int? Id
		{
			get
			{
				// Slot 0 holds the identity key, and Id is read-only because there is no setter.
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

		public static string CName_fk_reasonGroup { get { return "fk_reasonGroup"; } }
		[DataColumn("fk_reasonGroup", 2, typeof(int), IsForeign = true, ForeignType = typeof(ReasonGroup))]
		public int ReasonGroupId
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

		public static string CName_fk_contract { get { return "fk_contract"; } }
		/// <summary>
		/// Slot 3 here, not slot 2 as in the other link entities. The Contract property below reads
		/// the same slot.
		/// </summary>
		[DataColumn("fk_contract", 3, typeof(int), IsForeign = true, ForeignType = typeof(Contract))]
		public int ContractId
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

		public static string CName_position { get { return "position"; } }
		/// <summary>
		/// Plain integer column in slot 4 with no foreign-key attribute.
		/// </summary>
		[DataColumn("position", 4, typeof(int))]
		public int Position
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
				// Uses slot 3 to match ContractId, so the two stay tied to the same column.
				return GetRelatedValue<Contract, LanvoTo.Entities.Contract.Operands>(3);
			}
			set
			{
				SetRelatedValue(3, value);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ReasonGroup ReasonGroup
		{
			get
			{
				// Uses slot 2 to match ReasonGroupId.
				return GetRelatedValue<ReasonGroup, LanvoTo.Entities.ReasonGroup.Operands>(2);
			}
			set
			{
				SetRelatedValue(2, value);
			}
		}

		/// <summary>
		/// This is the only instance constructed with isSingleton true, and GetOperands returns it.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton)
				: base(typeof(Contract2ReasonGroup), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(Contract2ReasonGroup), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new Contract2ReasonGroup();
			}

			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Contract2ReasonGroup>();
			}

			public PropertyOperand ReasonGroupId { get { return GetProperty(2); } }
			public PropertyOperand ContractId { get { return GetProperty(3); } }
			public PropertyOperand Position { get { return GetProperty(4); } }
			/// <summary>
			/// Joins through GetProperty(3), the contract slot for this entity. ContractOrNull
			/// differs only in passing true for orNull.
			/// </summary>
			public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(3), null, false); } }
			public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(3), null, true); } }
			public ReasonGroup.Operands ReasonGroup { get { return new ReasonGroup.Operands(GetProperty(2), null, false); } }
			public ReasonGroup.Operands ReasonGroupOrNull { get { return new ReasonGroup.Operands(GetProperty(2), null, true); } }
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// The clone goes into the delegate, and the filter it returns is set on that clone.
			/// The current instance is left as it was.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var clone = new Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}
			/// <summary>
			/// Same pattern as WithFilter, applied to the lock hint.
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
