/*
 * Maps rows of TSEmployeeGroupExternalId, each pairing an ExternalSystem key and an external id
 * string with an EmployeeGroup key. Properties read and write by ordinal, and the nested Operands,
 * which also implements IExternalIdentifierOperands, exposes the same ordinals. EmployeeGroup
 * reaches this table in reverse through Op.EmployeeGroupId. Column names and ordinals 2 and 3
 * match those in EmployeeExternalId, while ordinal 4 holds the group key instead of an employee
 * key.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	[DataTable("TSEmployeeGroupExternalId")]
	public class EmployeeGroupExternalId : DataEntity, IExternalIdentifierEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public const string CName_pk_map = "pk_map";
		/// <summary>
		/// Identity key named pk_map. It has no setter here.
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
			internal Operands(bool isSingleton) : base(typeof(EmployeeGroupExternalId), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmployeeGroupExternalId), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new EmployeeGroupExternalId(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmployeeGroupExternalId>(); }

			public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
			public PropertyOperand ExternalId { get { return GetProperty(3); } }
			/// <summary>
			/// EmployeeGroup's reverse link and related collection both use this operand from the
			/// shared Op, so renaming it or changing its ordinal affects that class too.
			/// </summary>
			public PropertyOperand EmployeeGroupId { get { return GetProperty(4); } }

			/// <summary>
			/// Forward links pass this table's column and a null source. The OrNull variants differ
			/// only by orNull being true.
			/// </summary>
			public EmployeeGroup.Operands EmployeeGroup { get { return new EmployeeGroup.Operands(GetProperty(4), null, false); } }
			public EmployeeGroup.Operands EmployeeGroupOrNull { get { return new EmployeeGroup.Operands(GetProperty(4), null, true); } }
			public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
			public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }

			/// <summary>
			/// The copy is created only from relation, source and orNull.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var operands = new Operands(relation, source, orNull);
				// The filter is built against the fresh instance before being attached to it.
				operands.SetFilter(filter(operands));
				return operands;
			}

			public Operands WithLock(TableLock lockHint)
			{
				// Returns a new instance with the hint, leaving the shared Op without one.
				var operands = new Operands(relation, source, orNull);
				operands.SetLockHint(lockHint);
				return operands;
			}
		}
		/// <summary>
		/// Static shared instance built with isSingleton true and returned by GetOperands.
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
		/// The external id column is a string capped at 50 characters by MaxLength.
		/// </summary>
		[DataColumn(CName_externalId, 3, typeof(string), MaxLength = 50)]
		public string ExternalId
		{
			get { return GetValue<string>(3); }
			set { SetValue<string>(3, value); }
		}

		public const string CName_fk_EmployeeGroup = "fk_EmployeeGroup";
		/// <summary>
		/// A non-nullable int key, so every row names one group.
		/// </summary>
		[DataColumn(CName_fk_EmployeeGroup, 4, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeGroup))]
		public int EmployeeGroupId
		{
			get { return GetValue<int>(4); }
			set { SetValue<int>(4, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeGroup EmployeeGroup
		{
			// Reads and writes through ordinal 4, the same column as EmployeeGroupId.
			get { return GetRelatedValue<EmployeeGroup, EmployeeGroup.Operands>(4); }
			set { SetRelatedValue<EmployeeGroup>(4, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public ExternalSystem ExternalSystem
		{
			get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
			set { SetRelatedValue<ExternalSystem>(2, value); }
		}
	}
}
