/*
 * Maps rows of TSEmployeeExternalId, each pairing an ExternalSystem key and an external id string
 * with an EmployeeOID key. Column values are read and written by ordinal, and the nested Operands,
 * which also implements IExternalIdentifierOperands, exposes those ordinals for expressions.
 * GetOperands returns the shared static Op, while WithFilter and WithLock build separate Operands
 * carrying the same relation, source and orNull.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	[DataTable("TSEmployeeExternalId")]
	public class EmployeeExternalId : DataEntity, IExternalIdentifierEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public const string CName_pk_map = "pk_map";
		/// <summary>
		/// The key column is named pk_map here, and it has no setter, so nothing in this class
		/// assigns Id or RowVersion.
		/// </summary>
		[DataColumn(CName_pk_map, 0, typeof(int?), IsIdentity = true)]
		public override int? Id
		{
			get { return GetValue<int?>(0); }
		}

		public const string CName_rowVersion = "rowVersion";
		[DataColumn(CName_rowVersion, 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion
		{
			get { return GetValue<int?>(1); }
		}

		public new class Operands : EntityOperands, IExternalIdentifierOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(EmployeeExternalId), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmployeeExternalId), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new EmployeeExternalId(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmployeeExternalId>(); }

			/// <summary>
			/// Ordinals 2 to 4 must stay in step with the DataColumn ordinals below:
			/// ExternalSystemId is 2, ExternalId is 3 and Oid_EmpId is 4.
			/// </summary>
			public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
			public PropertyOperand ExternalId { get { return GetProperty(3); } }
			public PropertyOperand Oid_EmpId { get { return GetProperty(4); } }

			/// <summary>
			/// Both links start from this table's foreign-key column and pass a null source. The
			/// OrNull variants set orNull to true.
			/// </summary>
			public EmployeeOID.Operands Oid_Emp { get { return new EmployeeOID.Operands(GetProperty(4), null, false); } }
			public EmployeeOID.Operands Oid_EmpOrNull { get { return new EmployeeOID.Operands(GetProperty(4), null, true); } }
			public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
			public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }

			/// <summary>
			/// Builds the copy only from relation, source and orNull.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var operands = new Operands(relation, source, orNull);
				// The filter is built against the new instance, so its expression points at that
				// copy.
				operands.SetFilter(filter(operands));
				return operands;
			}

			public Operands WithLock(TableLock lockHint)
			{
				var operands = new Operands(relation, source, orNull);
				operands.SetLockHint(lockHint);
				return operands;
			}
		}
		/// <summary>
		/// Shared instance from the isSingleton constructor, and the one GetOperands returns.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public const string CName_fk_externalSystem = "fk_externalSystem";
		[DataColumn(CName_fk_externalSystem, 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
		public int ExternalSystemId
		{
			get { return GetValue<int>(2); }
			set { SetValue<int>(2, value); }
		}

		public const string CName_externalId = "externalId";
		/// <summary>
		/// The external id is a string column limited to 50 characters by MaxLength. Its value may
		/// be null because it is a reference type with no further check here.
		/// </summary>
		[DataColumn(CName_externalId, 3, typeof(string), MaxLength = 50)]
		public string ExternalId
		{
			get { return GetValue<string>(3); }
			set { SetValue<string>(3, value); }
		}

		public const string CName_fk_oid_EmpId = "fk_oid_EmpId";
		[DataColumn(CName_fk_oid_EmpId, 4, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
		public int Oid_EmpId
		{
			get { return GetValue<int>(4); }
			set { SetValue<int>(4, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeOID Oid_Emp
		{
			// Uses ordinal 4, the same column as Oid_EmpId, so this object and that int describe
			// one foreign key.
			get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(4); }
			set { SetRelatedValue<EmployeeOID>(4, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public ExternalSystem ExternalSystem
		{
			get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
			set { SetRelatedValue<ExternalSystem>(2, value); }
		}
	}
}
