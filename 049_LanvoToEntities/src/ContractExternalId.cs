/*
 * Maps a TSContractExternalId row, which records the identifier a given external system uses for a
 * contract. It implements IExternalIdentifierEntity, and its Operands implements
 * IExternalIdentifierOperands, so both can be used wherever those interfaces are expected.
 * ExternalSystemId is in slot 2, the string ExternalId in slot 3 and ContractId in slot 4. The
 * navigation properties share those slots, and the static Op instance is returned by GetOperands.
 */
using System.Xml.Serialization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	[DataTable("TSContractExternalId")]
	public class ContractExternalId : DataEntity, IExternalIdentifierEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		/// <summary>
		/// Not declared new, because the key column is named pk_map instead of pk.
		/// </summary>
		public static string CName_pk_map { get { return "pk_map"; } }
		[DataColumn("pk_map", 0, typeof(int?), IsIdentity = true)]
		public override int? Id
		{
			get
			{
				// Slot 0 holds the identity key, and no setter is offered.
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

		public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }
		[DataColumn("fk_externalSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
		public int ExternalSystemId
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

		public static string CName_externalId { get { return "externalId"; } }
		/// <summary>
		/// String column limited to 50 characters by the MaxLength setting on its attribute, stored
		/// in slot 3.
		/// </summary>
		[DataColumn("externalId", 3, typeof(string), MaxLength = 50)]
		public string ExternalId
		{
			get
			{
				return GetValue<string>(3);
			}
			set
			{
				SetValue(3, value);
			}
		}

		public static string CName_fk_Contract { get { return "fk_Contract"; } }
		/// <summary>
		/// The column is spelled fk_Contract, with a capital C. Slot 4 also backs the Contract
		/// property below.
		/// </summary>
		[DataColumn("fk_Contract", 4, typeof(int), IsForeign = true, ForeignType = typeof(Contract))]
		public int ContractId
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
				// Reads through slot 4, so Contract and ContractId refer to the same column.
				return GetRelatedValue<Contract, LanvoTo.Entities.Contract.Operands>(4);
			}
			set
			{
				SetRelatedValue(4, value);
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ExternalSystem ExternalSystem
		{
			get
			{
				// Reads through slot 2, the slot of ExternalSystemId.
				return GetRelatedValue<ExternalSystem, LanvoTo.Entities.ExternalSystem.Operands>(2);
			}
			set
			{
				SetRelatedValue(2, value);
			}
		}

		/// <summary>
		/// This is the only instance created with isSingleton true, and GetOperands returns it for
		/// every ContractExternalId.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands, IExternalIdentifierOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton)
				: base(typeof(ContractExternalId), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(ContractExternalId), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new ContractExternalId();
			}

			public override PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ContractExternalId>();
			}

			public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
			public PropertyOperand ExternalId { get { return GetProperty(3); } }
			public PropertyOperand ContractId { get { return GetProperty(4); } }
			/// <summary>
			/// Each call builds a new Contract.Operands joined via slot 4. ContractOrNull passes
			/// true for orNull and is otherwise identical.
			/// </summary>
			public Contract.Operands Contract { get { return new Contract.Operands(GetProperty(4), null, false); } }
			public Contract.Operands ContractOrNull { get { return new Contract.Operands(GetProperty(4), null, true); } }
			public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
			public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}

			/// <summary>
			/// The delegate is handed the clone, so the filter refers to the clone's properties.
			/// The current instance is not changed.
			/// </summary>
			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var clone = new Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}
			/// <summary>
			/// Returns a new instance with the given lock hint and leaves this one as it was.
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
