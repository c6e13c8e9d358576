/*
 * Represents a TSContract2RegistrationReason row, which pairs a contract with a RegistrationReason
 * and an integer value. Each property reads or writes the base-class slot named by its DataColumn
 * ordinal. The Contract and Reason navigation properties reuse slots 2 and 4 from ContractId and
 * ReasonId. The nested Operands class exposes these columns for queries, and its shared static Op
 * instance is returned by GetOperands.
 */
using System.Xml.Serialization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	[DataTable("TSContract2RegistrationReason")]
	public class Contract2RegistrationReason : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public new static string CName_pk { get { return "pk"; } }
		/// <summary>
		/// Identity column in slot 0. Id can only be read because no setter is declared.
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
		/// Marked IsRowVersion, and also read-only here.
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

		public static string CName_fk_reason { get { return "fk_reason"; } }
		/// <summary>
		/// The column is named fk_reason but is typed to RegistrationReason. Slot 4 is also used by
		/// the Reason property.
		/// </summary>
		[DataColumn("fk_reason", 4, typeof(int), IsForeign = true, ForeignType = typeof(RegistrationReason))]
		public int ReasonId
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
		public RegistrationReason Reason
		{
			get
			{
				// Reads the related RegistrationReason from slot 4, the same slot as ReasonId.
				return GetRelatedValue<RegistrationReason, LanvoTo.Entities.RegistrationReason.Operands>(4);
			}
			set
			{
				SetRelatedValue(4, value);
			}
		}

		/// <summary>
		/// This is the only instance built with isSingleton true, and every
		/// Contract2RegistrationReason returns it from GetOperands.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton)
				: base(typeof(Contract2RegistrationReason), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(Contract2RegistrationReason), relation, source, orNull)
			{
			}

			/// <summary>
			/// Returns a new, empty Contract2RegistrationReason on each call.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new Contract2RegistrationReason();
			}

			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Contract2RegistrationReason>();
			}

			public PropertyOperand ContractId { get { return GetProperty(2); } }
			public PropertyOperand Value { get { return GetProperty(3); } }
			public PropertyOperand ReasonId { get { return GetProperty(4); } }
			public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(2), null, false); } }
			public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(2), null, true); } }
			/// <summary>
			/// Each access builds a new RegistrationReason.Operands joined on slot 4 with a null
			/// source. ReasonOrNull only changes orNull to true.
			/// </summary>
			public RegistrationReason.Operands Reason { get { return new RegistrationReason.Operands(GetProperty(4), null, false); } }
			public RegistrationReason.Operands ReasonOrNull { get { return new RegistrationReason.Operands(GetProperty(4), null, true); } }
			/// <summary>
			/// Rebuilt from relation, source and orNull alone.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// The copy goes to the delegate so the filter is built from the copy's properties.
			/// SetFilter is then applied only to that copy.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var clone = new Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}
			/// <summary>
			/// Returns a new instance that holds the lock hint. This instance is not modified.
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
