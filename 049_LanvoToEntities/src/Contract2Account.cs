/*
 * Maps one row of the TSContract2Account table, which pairs a contract with an account and an
 * integer value, onto the slot-based storage of DataEntity. Each column property reads or writes
 * the slot whose number matches the ordinal in its DataColumn attribute. The Account and Contract
 * properties reuse the slots of their foreign-key columns. The nested Operands type describes the
 * same columns for building queries, and the shared static Op is what GetOperands gives the base
 * class.
 */
using System.Xml.Serialization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	[DataTable("TSContract2Account")]
	public class Contract2Account : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		/// <summary>
		/// Declared new to hide the base member of the same name. Id has no setter, so the key can
		/// only be read through this class.
		/// </summary>
		public new static string CName_pk { get { return "pk"; } }
		[DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id
		{
			get
			{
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
		/// <summary>
		/// Slot 2 is shared with the Contract navigation property below, so ContractId and Contract
		/// read and write the same column.
		/// </summary>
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

		public static string CName_fk_account { get { return "fk_account"; } }
		[DataColumn("fk_account", 4, typeof(int), IsForeign = true, ForeignType = typeof(Account))]
		public int AccountId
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
		public Account Account
		{
			get
			{
				// Reads through slot 4, the slot behind AccountId, and uses Account.Operands to
				// resolve the related row.
				return GetRelatedValue<Account, LanvoTo.Entities.Account.Operands>(4);
			}
			set
			{
				SetRelatedValue(4, value);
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

		/// <summary>
		/// Only this instance is built with isSingleton true, because the public parameterless
		/// constructor passes false. Every Contract2Account returns it from GetOperands.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton)
				: base(typeof(Contract2Account), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(Contract2Account), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new Contract2Account();
			}

			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Contract2Account>();
			}

			public PropertyOperand ContractId { get { return GetProperty(2); } }
			public PropertyOperand Value { get { return GetProperty(3); } }
			public PropertyOperand AccountId { get { return GetProperty(4); } }
			/// <summary>
			/// Each call builds a new operand set that follows the AccountId property, with a null
			/// source. AccountOrNull differs only by passing true for orNull.
			/// </summary>
			public Account.Operands Account { get { return new Account.Operands(GetProperty(4), null, false); } }
			public Account.Operands AccountOrNull { get { return new Account.Operands(GetProperty(4), null, true); } }
			public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(2), null, false); } }
			public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(2), null, true); } }
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// The delegate receives the new copy, so the filter it returns is built from that
			/// copy's properties. The current instance is left untouched.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var clone = new Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}
			/// <summary>
			/// Like WithFilter, this returns a new instance that carries the lock hint and leaves
			/// this one unchanged.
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
