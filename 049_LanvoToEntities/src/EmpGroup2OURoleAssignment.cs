/*
 * Maps TSEmpGroup2OURoleAssignment rows, each assigning a Role to an EmployeeGroup, optionally
 * within an OUOID, and exposes them through IOuRoleAssignment. Foreign-key id properties and their
 * related-object properties share slots 2, 3 and 4, so an id and its object address the same
 * stored value. The Operands type offers join properties outward from each of those slots, with an
 * OrNull twin for each that passes orNull true. WithFilter and WithLock return adjusted copies.
 */
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.Entities
{
	[DataTableAttribute("TSEmpGroup2OURoleAssignment")]
	public class EmpGroup2OURoleAssignment : DataEntity, IOuRoleAssignment
	{
		protected override EntityOperands GetOperands() { return Op; }

		public static string CName_pk_EmpRoleAssignment { get { return "pk_EmpRoleAssignment"; } }
		[DataColumnAttribute("pk_EmpRoleAssignment", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		public static string CName_fk_oid_OUId { get { return "fk_oid_OUId"; } }
		/// <summary>
		/// This is the only nullable foreign key here, so an assignment may have no OUOID. The
		/// group and role keys are plain ints and cannot be null through these properties.
		/// </summary>
		[DataColumnAttribute("fk_oid_OUId", 2, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(OUOID))]
		public int? Oid_OUId
		{
			get { return GetValue<int?>(2); }
			set { SetValue<int?>(2, value); }
		}

		public static string CName_fk_oid_EmpGroupId { get { return "fk_oid_EmpGroupId"; } }
		[DataColumnAttribute("fk_oid_EmpGroupId", 3, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeGroup))]
		public int Oid_EmpGroupId
		{
			get { return GetValue<int>(3); }
			set { SetValue<int>(3, value); }
		}

		public static string CName_fk_RoleId { get { return "fk_RoleId"; } }
		[DataColumnAttribute("fk_RoleId", 4, typeof(int), IsForeign = true, ForeignType = typeof(Role))]
		public int RoleId
		{
			get { return GetValue<int>(4); }
			set { SetValue<int>(4, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public OUOID Oid_OU
		{
			// Resolves the OUOID from slot 2, the slot Oid_OUId reads and writes.
			get { return GetRelatedValue<OUOID, OUOID.Operands>(2); }
			set { SetRelatedValue<OUOID>(2, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeGroup Oid_EmpGroup
		{
			get { return GetRelatedValue<EmployeeGroup, EmployeeGroup.Operands>(3); }
			set { SetRelatedValue<EmployeeGroup>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Role Role
		{
			get { return GetRelatedValue<Role, Role.Operands>(4); }
			set { SetRelatedValue<Role>(4, value); }
		}

		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands 
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(EmpGroup2OURoleAssignment), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(EmpGroup2OURoleAssignment), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new EmpGroup2OURoleAssignment(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmpGroup2OURoleAssignment>(); }

			public PropertyOperand Oid_OUId { get { return GetProperty(2); } }
			public PropertyOperand Oid_EmpGroupId { get { return GetProperty(3); } }
			public PropertyOperand RoleId { get { return GetProperty(4); } }

			public OUOID.Operands Oid_OU
			{
				// Passes this entity's slot-2 operand as the relation and null as the source, so
				// the join starts from this assignment's own foreign key. Oid_EmpGroup and Role do
				// the same for slots 3 and 4.
				get { return new OUOID.Operands(GetProperty(2), null, false); }
			}
			public OUOID.Operands Oid_OUOrNull
			{
				get { return new OUOID.Operands(GetProperty(2), null, true); }
			}
			public EmployeeGroup.Operands Oid_EmpGroup
			{
				get { return new EmployeeGroup.Operands(GetProperty(3), null, false); }
			}
			public EmployeeGroup.Operands Oid_EmpGroupOrNull
			{
				get { return new EmployeeGroup.Operands(GetProperty(3), null, true); }
			}
			public Role.Operands Role
			{
				get { return new Role.Operands(GetProperty(4), null, false); }
			}
			public Role.Operands RoleOrNull
			{
				get { return new Role.Operands(GetProperty(4), null, true); }
			}

			/// <summary>
			/// Clone passes only relation, source and orNull to the constructor. These are the same
			/// three values that WithFilter and WithLock start from.
			/// </summary>
			public override EntityOperands Clone() { return new EmpGroup2OURoleAssignment.Operands(relation, source, orNull); }

			public EmpGroup2OURoleAssignment.Operands WithFilter(JoinFilter<EmpGroup2OURoleAssignment.Operands> filter) 
			{ 
				var op = new EmpGroup2OURoleAssignment.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}
			public EmpGroup2OURoleAssignment.Operands WithLock(TableLock lockHint) 
			{ 
				var op = new EmpGroup2OURoleAssignment.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}


	}
}
