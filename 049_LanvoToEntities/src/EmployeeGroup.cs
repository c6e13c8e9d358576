/*
 * Maps rows of TSEmployeeGroup, each holding a name and a required OUOID key. Three other tables
 * point back at a group: role assignments, external ids and memberships. Column properties read
 * and write by ordinal, and the nested Operands gives both forward links toward the OU and reverse
 * links toward those three tables. GetOperands returns the shared static Op, and WithFilter and
 * WithLock build new Operands from it.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	[DataTable("TSEmployeeGroup")]
	public class EmployeeGroup : DataEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public const string CName_pk_EmpGroup = "pk_EmpGroup";
		/// <summary>
		/// Identity key named pk_EmpGroup. It is read-only here, like RowVersion.
		/// </summary>
		[DataColumn(CName_pk_EmpGroup, 0, typeof(int?), IsIdentity = true)]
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
			internal Operands(bool isSingleton) : base(typeof(EmployeeGroup), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmployeeGroup), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new EmployeeGroup(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmployeeGroup>(); }

			/// <summary>
			/// Name is ordinal 2 and Oid_OUId is ordinal 3, matching the DataColumn attributes
			/// further down.
			/// </summary>
			public PropertyOperand Name { get { return GetProperty(2); } }
			public PropertyOperand Oid_OUId { get { return GetProperty(3); } }

			/// <summary>
			/// Forward link: the relation is this table's own ordinal 3 column and the source is
			/// null.
			/// </summary>
			public OUOID.Operands Oid_OU { get { return new OUOID.Operands(GetProperty(3), null, false); } }
			public OUOID.Operands Oid_OUOrNull { get { return new OUOID.Operands(GetProperty(3), null, true); } }

			/// <summary>
			/// Reverse link: the relation is the foreign-key operand taken from the other entity's
			/// shared Op, and the source is this instance, unlike the forward links, which pass
			/// null. Each OrNull twin below passes true for orNull.
			/// </summary>
			public EmpGroup2OURoleAssignment.Operands EmpGroup2OURoleAssignmentByOid_EmpGroupId { get { return new EmpGroup2OURoleAssignment.Operands(EmpGroup2OURoleAssignment.Op.Oid_EmpGroupId, this, false); } }
			public EmpGroup2OURoleAssignment.Operands EmpGroup2OURoleAssignmentOrNullByOid_EmpGroupId { get { return new EmpGroup2OURoleAssignment.Operands(EmpGroup2OURoleAssignment.Op.Oid_EmpGroupId, this, true); } }
			public EmployeeGroupExternalId.Operands EmployeeGroupExternalIdByEmployeeGroup { get { return new EmployeeGroupExternalId.Operands(EmployeeGroupExternalId.Op.EmployeeGroupId, this, false); } }
			public EmployeeGroupExternalId.Operands EmployeeGroupExternalIdOrNullByEmployeeGroup { get { return new EmployeeGroupExternalId.Operands(EmployeeGroupExternalId.Op.EmployeeGroupId, this, true); } }
			public EmployeeGroupMembership.Operands EmployeeGroupMembershipByEmpGroupId { get { return new EmployeeGroupMembership.Operands(EmployeeGroupMembership.Op.EmpGroupId, this, false); } }
			public EmployeeGroupMembership.Operands EmployeeGroupMembershipOrNullByEmpGroupId { get { return new EmployeeGroupMembership.Operands(EmployeeGroupMembership.Op.EmpGroupId, this, true); } }

			/// <summary>
			/// Clone keeps relation, source and orNull, so a cloned reverse-link operand still
			/// points at the same source.
			/// </summary>
			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var operands = new Operands(relation, source, orNull);
				// The delegate gets the new instance, so the filter it builds refers to that copy
				// and not to Op.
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
		/// Built with isSingleton true and returned by GetOperands.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public const string CName_name = "name";
		/// <summary>
		/// The name column is limited to 500 characters by MaxLength.
		/// </summary>
		[DataColumn(CName_name, 2, typeof(string), MaxLength = 500)]
		public string Name
		{
			get { return GetValue<string>(2); }
			set { SetValue<string>(2, value); }
		}

		public const string CName_fk_oid_OUId = "fk_oid_OUId";
		/// <summary>
		/// Declared as a non-nullable int, so every group carries an OU key, unlike the int? key in
		/// Employee2OURoleAssignment.
		/// </summary>
		[DataColumn(CName_fk_oid_OUId, 3, typeof(int), IsForeign = true, ForeignType = typeof(OUOID))]
		public int Oid_OUId
		{
			get { return GetValue<int>(3); }
			set { SetValue<int>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public OUOID Oid_OU
		{
			get { return GetRelatedValue<OUOID, OUOID.Operands>(3); }
			set { SetRelatedValue<OUOID>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<EmpGroup2OURoleAssignment> EmpGroup2OURoleAssignmentByOid_EmpGroupId
		{
			// Asks for the rows of the other table through that table's foreign-key operand, here
			// EmpGroup2OURoleAssignment.Op.Oid_EmpGroupId. These collection properties have no
			// setter.
			get { return GetRelatedValues<EmpGroup2OURoleAssignment, EmpGroup2OURoleAssignment.Operands>(EmpGroup2OURoleAssignment.Op.Oid_EmpGroupId); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<EmployeeGroupExternalId> EmployeeGroupExternalIdByEmployeeGroup
		{
			// Same pattern, keyed by EmployeeGroupExternalId.Op.EmployeeGroupId.
			get { return GetRelatedValues<EmployeeGroupExternalId, EmployeeGroupExternalId.Operands>(EmployeeGroupExternalId.Op.EmployeeGroupId); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<EmployeeGroupMembership> EmployeeGroupMembershipByEmpGroupId
		{
			// Same pattern, keyed by EmployeeGroupMembership.Op.EmpGroupId.
			get { return GetRelatedValues<EmployeeGroupMembership, EmployeeGroupMembership.Operands>(EmployeeGroupMembership.Op.EmpGroupId); }
		}
	}
}
