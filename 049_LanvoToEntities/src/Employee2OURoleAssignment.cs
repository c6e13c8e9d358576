/*
 * Maps rows of the TSEmployee2OURoleAssignment table, where each row ties an EmployeeOID, a Role
 * and an optional OUOID together by their keys. Each property reads or writes its column by
 * ordinal through GetValue and SetValue. The nested Operands type exposes the same ordinals as
 * PropertyOperand values and navigation operands for building expressions. GetOperands returns the
 * static Op instance, and WithFilter and WithLock hand back new Operands instead of changing that
 * shared one.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	[DataTable("TSEmployee2OURoleAssignment")]
	public class Employee2OURoleAssignment : DataEntity, IOuRoleAssignment
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		public const string CName_pk = "pk";
		/// <summary>
		/// Ordinal 0. The number given to GetValue, SetValue, GetProperty and GetRelatedValue must
		/// equal the ordinal in the matching DataColumn attribute, so reordering columns means
		/// updating every numeric index in this class.
		/// </summary>
		[DataColumn(CName_pk, 0, typeof(int?), IsIdentity = true)]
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

		/// <summary>
		/// The new keyword hides a base member named Operands. Each instance keeps relation, source
		/// and orNull, which Clone, WithFilter and WithLock pass to the instances they create.
		/// </summary>
		public new class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(Employee2OURoleAssignment), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(Employee2OURoleAssignment), relation, source, orNull) { }
			public override DataEntity CreateEntity() { return new Employee2OURoleAssignment(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<Employee2OURoleAssignment>(); }

			public PropertyOperand Oid_OUId { get { return GetProperty(2); } }
			public PropertyOperand Oid_EmpId { get { return GetProperty(3); } }
			public PropertyOperand RoleId { get { return GetProperty(4); } }

			/// <summary>
			/// Forward link: builds EmployeeOID operands over this table's ordinal 3 column with a
			/// null source. The OrNull twin differs only by passing true for orNull, as do the OU
			/// and Role pairs.
			/// </summary>
			public EmployeeOID.Operands Oid_Emp { get { return new EmployeeOID.Operands(GetProperty(3), null, false); } }
			public EmployeeOID.Operands Oid_EmpOrNull { get { return new EmployeeOID.Operands(GetProperty(3), null, true); } }
			public OUOID.Operands Oid_OU { get { return new OUOID.Operands(GetProperty(2), null, false); } }
			public OUOID.Operands Oid_OUOrNull { get { return new OUOID.Operands(GetProperty(2), null, true); } }
			public Role.Operands Role { get { return new Role.Operands(GetProperty(4), null, false); } }
			public Role.Operands RoleOrNull { get { return new Role.Operands(GetProperty(4), null, true); } }

			public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

			public Operands WithFilter(JoinFilter<Operands> filter)
			{
				var operands = new Operands(relation, source, orNull);
				// The delegate receives the fresh instance, so the filter it returns refers to
				// that copy's properties and not to the shared Op.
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
		/// Built with isSingleton true and returned by GetOperands. Code that needs a filter or
		/// lock gets a copy rather than altering this one.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		public const string CName_fk_oid_OUId = "fk_oid_OUId";
		/// <summary>
		/// This is the only nullable key in the row, declared as int? with IsNullable. An
		/// assignment may therefore lack an OU, while the employee and role keys are plain ints.
		/// </summary>
		[DataColumn(CName_fk_oid_OUId, 2, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(OUOID))]
		public int? Oid_OUId
		{
			get { return GetValue<int?>(2); }
			set { SetValue<int?>(2, value); }
		}

		public const string CName_fk_oid_EmpId = "fk_oid_EmpId";
		[DataColumn(CName_fk_oid_EmpId, 3, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
		public int Oid_EmpId
		{
			get { return GetValue<int>(3); }
			set { SetValue<int>(3, value); }
		}

		public const string CName_fk_RoleId = "fk_RoleId";
		[DataColumn(CName_fk_RoleId, 4, typeof(int), IsForeign = true, ForeignType = typeof(Role))]
		public int RoleId
		{
			get { return GetValue<int>(4); }
			set { SetValue<int>(4, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeOID Oid_Emp
		{
			get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(3); }
			set { SetRelatedValue<EmployeeOID>(3, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public OUOID Oid_OU
		{
			get { return GetRelatedValue<OUOID, OUOID.Operands>(2); }
			set { SetRelatedValue<OUOID>(2, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Role Role
		{
			get { return GetRelatedValue<Role, Role.Operands>(4); }
			set { SetRelatedValue<Role>(4, value); }
		}
	}
}
