/*
 * Maps rows of TSEmployeeGroupMembership, each joining an EmployeeOID key to an EmployeeGroup key.
 * Both keys are non-nullable ints read and written by ordinal, and navigation properties resolve
 * each related entity through the same ordinal. GetOperands returns the shared static Op.
 * EmployeeGroup lists memberships in reverse through Op.EmpGroupId.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	[DataTable("TSEmployeeGroupMembership")]
	public class EmployeeGroupMembership : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public const string CName_pk_EmpGroupMembership = "pk_EmpGroupMembership";
		/// <summary>
		/// Identity key, read-only here, as is RowVersion.
		/// </summary>
		[DataColumn(CName_pk_EmpGroupMembership, 0, typeof(int?), IsIdentity = true)]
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

		public new class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(EmployeeGroupMembership), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmployeeGroupMembership), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new EmployeeGroupMembership(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmployeeGroupMembership>(); }

			/// <summary>
			/// Employee key is ordinal 2 and group key is ordinal 3. These must match the
			/// DataColumn ordinals below.
			/// </summary>
			public PropertyOperand EmpId { get { return GetProperty(2); } }
			public PropertyOperand EmpGroupId { get { return GetProperty(3); } }

			/// <summary>
			/// Forward links: the relation is this table's column and the source is null. The
			/// OrNull variants set orNull to true.
			/// </summary>
			public EmployeeGroup.Operands EmpGroup { get { return new EmployeeGroup.Operands(GetProperty(3), null, false); } }
			public EmployeeGroup.Operands EmpGroupOrNull { get { return new EmployeeGroup.Operands(GetProperty(3), null, true); } }
			public EmployeeOID.Operands Emp { get { return new EmployeeOID.Operands(GetProperty(2), null, false); } }
			public EmployeeOID.Operands EmpOrNull { get { return new EmployeeOID.Operands(GetProperty(2), null, true); } }

			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				// The filter delegate receives this new copy, so its expression refers to the copy
				// and not to Op.
				var operands = new Operands(relation, source, orNull);
				operands.SetFilter(filter(operands));
				return operands;
			}

			public Operands WithLock(TableLock lockHint)
			{
				// The lock hint goes on a new instance, so the shared Op is not changed.
				var operands = new Operands(relation, source, orNull);
				operands.SetLockHint(lockHint);
				return operands;
			}
		}
		/// <summary>
		/// Shared instance created with isSingleton true and returned by GetOperands.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public const string CName_fk_empId = "fk_empId";
		/// <summary>
		/// Its foreign type is EmployeeOID, matching the Emp navigation property, which reads
		/// ordinal 2.
		/// </summary>
		[DataColumn(CName_fk_empId, 2, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
		public int EmpId
		{
			get { return GetValue<int>(2); }
			set { SetValue<int>(2, value); }
		}

		public const string CName_fk_empGroupId = "fk_empGroupId";
		[DataColumn(CName_fk_empGroupId, 3, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeGroup))]
		public int EmpGroupId
		{
			get { return GetValue<int>(3); }
			set { SetValue<int>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeGroup EmpGroup
		{
			// Uses ordinal 3, the same column as EmpGroupId, so setting either one concerns the
			// same key.
			get { return GetRelatedValue<EmployeeGroup, EmployeeGroup.Operands>(3); }
			set { SetRelatedValue<EmployeeGroup>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeOID Emp
		{
			get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2); }
			set { SetRelatedValue<EmployeeOID>(2, value); }
		}
	}
}
