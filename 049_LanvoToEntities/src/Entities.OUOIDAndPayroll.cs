/*
 * Maps the tables TSOUOID, TSPayrollAccountCode, TSPayrollSystem and TSPayrollTransaction to
 * entity classes derived from DataEntity, each paired with a nested Operands type that builds
 * query expressions over that table. Each column is identified by one ordinal: the number in its
 * DataColumn attribute is the one the entity passes to GetValue, SetValue or GetConvertedValue,
 * and the one its Operands passes to GetProperty, so reordering a column means changing all of
 * them together. Each entity returns a shared static Op through GetOperands. Navigation operands
 * are built by passing a foreign-key PropertyOperand, a source Operands and an orNull flag to
 * another entity's Operands constructor. WithFilter and WithLock return new Operands instances
 * instead of changing the one they are called on.
 */
using System;
using System.Diagnostics;

using PRITANEX.Shared.Orm;

using PRITANEX.Shared.Converters;


namespace LanvoTo.Entities
{
	/// <summary>
	/// Declares only the identity and row-version columns, plus reverse navigations from tables
	/// whose foreign keys refer to this one; its Operands declares no column PropertyOperands of
	/// its own.
	/// </summary>
	[DataTable("TSOUOID")]
	public class OUOID : DataEntity
	{

		/// <summary>
		/// Returns the static Op rather than a new instance, so every call for this entity gets the
		/// same Operands object.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		/// <summary>
		/// Built through the internal constructor with isSingleton true; code outside the assembly
		/// can reach only the public constructors, which pass false or a relation instead.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		/// <summary>
		/// The navigation properties below share one pattern: each takes the foreign-key
		/// PropertyOperand from the other entity's singleton Op and passes this instance as the
		/// source. Each pair differs only in the orNull flag, which is false in the plain form and
		/// true in the OrNull form.
		/// </summary>
		public class Operands : EntityOperands
		{
			/// <summary>
			/// Chains to the internal constructor with false, so instances created by callers are
			/// not marked as the singleton.
			/// </summary>
			public Operands() : this(false) { }

			internal Operands(bool isSingleton) : base(typeof(OUOID), isSingleton) { }

			/// <summary>
			/// Used by navigations: relation is the PropertyOperand the navigation goes through,
			/// source is the operands it starts from, and orNull is the flag that the OrNull
			/// variants set to true.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(OUOID), relation, source, orNull) { }

			/// <summary>
			/// Returns a fresh, empty OUOID on each call.
			/// </summary>
			public override DataEntity CreateEntity() { return new OUOID(); }

			/// <summary>
			/// Supplies a RelatedCollection typed to OUOID, so related results for this entity are
			/// held as OUOID items.
			/// </summary>
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<OUOID>(); }

			/// <summary>
			/// Starts from ActivityItem's OUOId operand with this instance as the source, so the
			/// navigation reaches ActivityItem rows through that key; the OrNull form below differs
			/// only in passing true.
			/// </summary>
			public ActivityItem.Operands ActivityItemByOUOid { get { return new ActivityItem.Operands(ActivityItem.Op.OUOId, this, false); } }

			public ActivityItem.Operands ActivityItemOrNullByOUOid { get { return new ActivityItem.Operands(ActivityItem.Op.OUOId, this, true); } }

			public AttestLedger.Operands AttestLedgerByOid_OUId { get { return new AttestLedger.Operands(AttestLedger.Op.Oid_OUId, this, false); } }

			public AttestLedger.Operands AttestLedgerOrNullByOid_OUId { get { return new AttestLedger.Operands(AttestLedger.Op.Oid_OUId, this, true); } }

			public EmpGroup2OURoleAssignment.Operands EmpGroup2OURoleAssignmentByOid_OUId { get { return new EmpGroup2OURoleAssignment.Operands(EmpGroup2OURoleAssignment.Op.Oid_OUId, this, false); } }

			public EmpGroup2OURoleAssignment.Operands EmpGroup2OURoleAssignmentOrNullByOid_OUId { get { return new EmpGroup2OURoleAssignment.Operands(EmpGroup2OURoleAssignment.Op.Oid_OUId, this, true); } }

			public Employee2OURoleAssignment.Operands Employee2OURoleAssignmentByOid_OUId { get { return new Employee2OURoleAssignment.Operands(Employee2OURoleAssignment.Op.Oid_OUId, this, false); } }

			public Employee2OURoleAssignment.Operands Employee2OURoleAssignmentOrNullByOid_OUId { get { return new Employee2OURoleAssignment.Operands(Employee2OURoleAssignment.Op.Oid_OUId, this, true); } }

			public EmployeeGroup.Operands EmployeeGroupByOid_OUId { get { return new EmployeeGroup.Operands(EmployeeGroup.Op.Oid_OUId, this, false); } }

			public EmployeeGroup.Operands EmployeeGroupOrNullByOid_OUId { get { return new EmployeeGroup.Operands(EmployeeGroup.Op.Oid_OUId, this, true); } }

			public OUAdministrationMembership.Operands OUAdministrationMembershipByOid_OUId { get { return new OUAdministrationMembership.Operands(OUAdministrationMembership.Op.Oid_OUId, this, false); } }

			public OUAdministrationMembership.Operands OUAdministrationMembershipOrNullByOid_OUId { get { return new OUAdministrationMembership.Operands(OUAdministrationMembership.Op.Oid_OUId, this, true); } }

			public OUExternalId.Operands OUExternalIdByOid_OUId { get { return new OUExternalId.Operands(OUExternalId.Op.Oid_OUId, this, false); } }

			public OUExternalId.Operands OUExternalIdOrNullByOid_OUId { get { return new OUExternalId.Operands(OUExternalId.Op.Oid_OUId, this, true); } }

			public OUHistory.Operands OUHistoryByOid_OUId { get { return new OUHistory.Operands(OUHistory.Op.Oid_OUId, this, false); } }

			public OUHistory.Operands OUHistoryOrNullByOid_OUId { get { return new OUHistory.Operands(OUHistory.Op.Oid_OUId, this, true); } }

			/// <summary>
			/// OUHistory has a second key, Oid_parentId, that also refers to this table, so it gets
			/// a separate pair of navigations. Using this pair where the Oid_OUId pair was meant
			/// would match on the other column.
			/// </summary>
			public OUHistory.Operands OUHistoryByOid_parent { get { return new OUHistory.Operands(OUHistory.Op.Oid_parentId, this, false); } }

			public OUHistory.Operands OUHistoryOrNullByOid_parent { get { return new OUHistory.Operands(OUHistory.Op.Oid_parentId, this, true); } }

			/// <summary>
			/// Project's key operand is named OUOId rather than Oid_OUId, as with ActivityItem; the
			/// navigation name follows the key name in each case.
			/// </summary>
			public Project.Operands ProjectByOUOid { get { return new Project.Operands(Project.Op.OUOId, this, false); } }

			public Project.Operands ProjectOrNullByOUOid { get { return new Project.Operands(Project.Op.OUOId, this, true); } }

			public ResourceMembership.Operands ResourceMembershipByOid_OUId { get { return new ResourceMembership.Operands(ResourceMembership.Op.Oid_OUId, this, false); } }

			public ResourceMembership.Operands ResourceMembershipOrNullByOid_OUId { get { return new ResourceMembership.Operands(ResourceMembership.Op.Oid_OUId, this, true); } }

			public Terminal.Operands TerminalByOid_OUId { get { return new Terminal.Operands(Terminal.Op.Oid_OUId, this, false); } }

			public Terminal.Operands TerminalOrNullByOid_OUId { get { return new Terminal.Operands(Terminal.Op.Oid_OUId, this, true); } }

			/// <summary>
			/// Builds the copy from only relation, source and orNull; a filter or lock hint set on
			/// this instance is not passed to the new one by this code.
			/// </summary>
			public override EntityOperands Clone() { return new OUOID.Operands(relation, source, orNull); } 

			/// <summary>
			/// Hides the base WithFilter with a typed version, so the delegate sees the
			/// OUOID.Operands members. The delegate is given the new instance, not this one.
			/// </summary>
			public new OUOID.Operands WithFilter(JoinFilter<OUOID.Operands> filter)
			{
				var op = new OUOID.Operands(relation, source, orNull);
				// Calling filter(op) rather than filter(this) makes the filter refer to the
				// operands it is attached to. The original stays unfiltered and can be reused, for
				// example as the unfiltered starting point of another query.
				op.SetFilter(filter(op));
				return op;
			}

			/// <summary>
			/// Uses the same copy-then-set steps as WithFilter: the lock hint is placed on the
			/// fresh instance, and this one stays without it.
			/// </summary>
			public new OUOID.Operands WithLock(TableLock lockHint)
			{
				var op = new OUOID.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}

		/// <summary>
		/// Must match the name in the DataColumn attribute below; both are plain string literals,
		/// so renaming the column means editing both.
		/// </summary>
		public static string CName_oid_OUId { get { return "oid_OUId"; } }

		/// <summary>
		/// Ordinal 0 is the identity key. There is no setter, so this class only reads the value
		/// through GetValue.
		/// </summary>
		[DataColumn("oid_OUId", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }

		/// <summary>
		/// Ordinal 1 holds the row version; like Id, this class exposes it read-only.
		/// </summary>
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		/// <summary>
		/// Hidden from debugger variable windows, so inspecting an entity does not evaluate this
		/// getter. The collection comes from GetRelatedValues, keyed by ActivityItem's OUOId
		/// operand.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityItem> ActivityItemByOUOid { get { return base.GetRelatedValues<ActivityItem, ActivityItem.Operands>(ActivityItem.Op.OUOId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AttestLedger> AttestLedgerByOid_OUId { get { return base.GetRelatedValues<AttestLedger, AttestLedger.Operands>(AttestLedger.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<EmpGroup2OURoleAssignment> EmpGroup2OURoleAssignmentByOid_OUId { get { return base.GetRelatedValues<EmpGroup2OURoleAssignment, EmpGroup2OURoleAssignment.Operands>(EmpGroup2OURoleAssignment.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Employee2OURoleAssignment> Employee2OURoleAssignmentByOid_OUId { get { return base.GetRelatedValues<Employee2OURoleAssignment, Employee2OURoleAssignment.Operands>(Employee2OURoleAssignment.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<EmployeeGroup> EmployeeGroupByOid_OUId { get { return base.GetRelatedValues<EmployeeGroup, EmployeeGroup.Operands>(EmployeeGroup.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<OUAdministrationMembership> OUAdministrationMembershipByOid_OUId { get { return base.GetRelatedValues<OUAdministrationMembership, OUAdministrationMembership.Operands>(OUAdministrationMembership.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<OUExternalId> OUExternalIdByOid_OUId { get { return base.GetRelatedValues<OUExternalId, OUExternalId.Operands>(OUExternalId.Op.Oid_OUId); } }

		/// <summary>
		/// Keyed by Oid_OUId. OUHistoryByOid_parent below returns the same entity type but is keyed
		/// by Oid_parentId, so the two collections can hold different rows.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<OUHistory> OUHistoryByOid_OUId { get { return base.GetRelatedValues<OUHistory, OUHistory.Operands>(OUHistory.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<OUHistory> OUHistoryByOid_parent { get { return base.GetRelatedValues<OUHistory, OUHistory.Operands>(OUHistory.Op.Oid_parentId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Project> ProjectByOUOid { get { return base.GetRelatedValues<Project, Project.Operands>(Project.Op.OUOId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ResourceMembership> ResourceMembershipByOid_OUId { get { return base.GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(ResourceMembership.Op.Oid_OUId); } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Terminal> TerminalByOid_OUId { get { return base.GetRelatedValues<Terminal, Terminal.Operands>(Terminal.Op.Oid_OUId); } }

	}

	/// <summary>
	/// Holds ten mapped columns after Id and RowVersion, at ordinals 2 to 11. Two are foreign keys
	/// to Account and PayrollSystem, and five are stored as int and exposed as enums through
	/// EnumEntityValueConverter.
	/// </summary>
	[DataTable("TSPayrollAccountCode")]
	public class PayrollAccountCode : DataEntity
	{

		protected override EntityOperands GetOperands() { return Op; }

		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }

			internal Operands(bool isSingleton) : base(typeof(PayrollAccountCode), isSingleton) { }

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(PayrollAccountCode), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new PayrollAccountCode(); }

			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<PayrollAccountCode>(); }

			/// <summary>
			/// Each index here equals the DataColumn ordinal of the entity property with the same
			/// name; for example, Code is 4 in both places, and CostCentreMode is 11 in both.
			/// </summary>
			public PropertyOperand AccountId { get { return base.GetProperty(2); } }

			public PropertyOperand PayrollSystemId { get { return base.GetProperty(3); } }

			public PropertyOperand Code { get { return base.GetProperty(4); } }

			public PropertyOperand Description { get { return base.GetProperty(5); } }

			public PropertyOperand Active { get { return base.GetProperty(6); } }

			public PropertyOperand Unit { get { return base.GetProperty(7); } }

			public PropertyOperand RoundOffRule { get { return base.GetProperty(8); } }

			public PropertyOperand Grouping { get { return base.GetProperty(9); } }

			public PropertyOperand Period { get { return base.GetProperty(10); } }

			public PropertyOperand CostCentreMode { get { return base.GetProperty(11); } }

			/// <summary>
			/// A forward navigation along fk_account. Unlike the reverse navigations in OUOID, it
			/// passes this type's own key operand at ordinal 2 and a null source.
			/// </summary>
			public Account.Operands Account { get { return new Account.Operands(base.GetProperty(2), null, false); } }

			public Account.Operands AccountOrNull { get { return new Account.Operands(base.GetProperty(2), null, true); } }

			/// <summary>
			/// Has the same shape for fk_payrollSystem at ordinal 3.
			/// PayrollSystem.Operands.PayrollAccountCodeByPayrollSystem follows the same key in the
			/// other direction.
			/// </summary>
			public PayrollSystem.Operands PayrollSystem { get { return new PayrollSystem.Operands(base.GetProperty(3), null, false); } }

			public PayrollSystem.Operands PayrollSystemOrNull { get { return new PayrollSystem.Operands(base.GetProperty(3), null, true); } }

			/// <summary>
			/// Like OUOID.Operands.Clone, this passes only relation, source and orNull.
			/// </summary>
			public override EntityOperands Clone() { return new PayrollAccountCode.Operands(relation, source, orNull); } 

			/// <summary>
			/// The delegate receives the new instance, so its filter refers to the operands it is
			/// attached to and leaves this one unchanged.
			/// </summary>
			public new PayrollAccountCode.Operands WithFilter(JoinFilter<PayrollAccountCode.Operands> filter)
			{
				var op = new PayrollAccountCode.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}

			/// <summary>
			/// Sets the lock hint on a fresh copy, not on this instance.
			/// </summary>
			public new PayrollAccountCode.Operands WithLock(TableLock lockHint)
			{
				var op = new PayrollAccountCode.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}

		public static string CName_pk_payrollAccountCode { get { return "pk_payrollAccountCode"; } }

		[DataColumn("pk_payrollAccountCode", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }

		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public static string CName_fk_account { get { return "fk_account"; } }

		/// <summary>
		/// A non-nullable int foreign key. The Account property further down reads and writes
		/// through the same ordinal 2, so both address the same column slot.
		/// </summary>
		[DataColumn("fk_account", 2, typeof(int), IsForeign = true, ForeignType = typeof(Account))]
		public int AccountId { get { return base.GetValue<int>(2); } set { base.SetValue(2, value); } }

		public static string CName_fk_payrollSystem { get { return "fk_payrollSystem"; } }

		[DataColumn("fk_payrollSystem", 3, typeof(int), IsForeign = true, ForeignType = typeof(PayrollSystem))]
		public int PayrollSystemId { get { return base.GetValue<int>(3); } set { base.SetValue(3, value); } }

		public static string CName_code { get { return "code"; } }

		/// <summary>
		/// Code is limited to 50 characters and has no IsNullable flag. Description, at 500
		/// characters, is marked IsNullable.
		/// </summary>
		[DataColumn("code", 4, typeof(string), MaxLength = 50)]
		public string Code { get { return base.GetValue<string>(4); } set { base.SetValue(4, value); } }

		public static string CName_description { get { return "description"; } }

		[DataColumn("description", 5, typeof(string), MaxLength = 500, IsNullable = true)]
		public string Description { get { return base.GetValue<string>(5); } set { base.SetValue(5, value); } }

		public static string CName_active { get { return "active"; } }

		[DataColumn("active", 6, typeof(bool))]
		public bool Active { get { return base.GetValue<bool>(6); } set { base.SetValue(6, value); } }

		public static string CName_unit { get { return "unit"; } }

		/// <summary>
		/// Stored as int and mapped to PayrollAccountCodeUnit by the converter. Like the next four
		/// enum columns, it uses GetConvertedValue and SetConvertedValue instead of the plain
		/// accessors.
		/// </summary>
		[DataColumn("unit", 7, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<PayrollAccountCodeUnit>))]
		public PayrollAccountCodeUnit Unit { get { return base.GetConvertedValue<PayrollAccountCodeUnit>(7); } set { base.SetConvertedValue(7, value); } }

		public static string CName_roundOffRule { get { return "roundOffRule"; } }

		[DataColumn("roundOffRule", 8, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<PayrollAccountCodeRoundOffRule>))]
		public PayrollAccountCodeRoundOffRule RoundOffRule { get { return base.GetConvertedValue<PayrollAccountCodeRoundOffRule>(8); } set { base.SetConvertedValue(8, value); } }

		public static string CName_grouping { get { return "grouping"; } }

		[DataColumn("grouping", 9, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<PayrollAccountCodeGrouping>))]
		public PayrollAccountCodeGrouping Grouping { get { return base.GetConvertedValue<PayrollAccountCodeGrouping>(9); } set { base.SetConvertedValue(9, value); } }

		public static string CName_period { get { return "period"; } }

		[DataColumn("period", 10, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<PayrollAccountCodePeriod>))]
		public PayrollAccountCodePeriod Period { get { return base.GetConvertedValue<PayrollAccountCodePeriod>(10); } set { base.SetConvertedValue(10, value); } }

		public static string CName_costCentreMode { get { return "costCentreMode"; } }

		/// <summary>
		/// The enum type name, PayrollAccountCodeCostCentreCodeMode, differs from the property and
		/// column name CostCentreMode; the converter's type argument must match the property type.
		/// </summary>
		[DataColumn("costCentreMode", 11, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<PayrollAccountCodeCostCentreCodeMode>))]
		public PayrollAccountCodeCostCentreCodeMode CostCentreMode { get { return base.GetConvertedValue<PayrollAccountCodeCostCentreCodeMode>(11); } set { base.SetConvertedValue(11, value); } }

		/// <summary>
		/// Hidden from the debugger. It returns the Account entity related through ordinal 2, the
		/// same slot that AccountId reads.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Account Account { get { return base.GetRelatedValue<Account, Account.Operands>(2); } set { base.SetRelatedValue(2, value); } }

		/// <summary>
		/// Uses ordinal 3, shared with PayrollSystemId, in the same way Account shares ordinal 2
		/// with AccountId.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public PayrollSystem PayrollSystem { get { return base.GetRelatedValue<PayrollSystem, PayrollSystem.Operands>(3); } set { base.SetRelatedValue(3, value); } }

	}

	/// <summary>
	/// Stores a name, a uri, an optional config text and an active flag, and exposes the
	/// PayrollAccountCode rows whose PayrollSystemId refers to it.
	/// </summary>
	[DataTable("TSPayrollSystem")]
	public class PayrollSystem : DataEntity
	{

		protected override EntityOperands GetOperands() { return Op; }

		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }

			internal Operands(bool isSingleton) : base(typeof(PayrollSystem), isSingleton) { }

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(PayrollSystem), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new PayrollSystem(); }

			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<PayrollSystem>(); }

			/// <summary>
			/// Indices 2 to 5 match the DataColumn ordinals of Name, Uri, Config and Active below.
			/// </summary>
			public PropertyOperand Name { get { return base.GetProperty(2); } }

			public PropertyOperand Uri { get { return base.GetProperty(3); } }

			public PropertyOperand Config { get { return base.GetProperty(4); } }

			public PropertyOperand Active { get { return base.GetProperty(5); } }

			/// <summary>
			/// A reverse navigation that uses PayrollAccountCode's PayrollSystemId operand with
			/// this instance as the source; the OrNull form below passes true instead of false.
			/// </summary>
			public PayrollAccountCode.Operands PayrollAccountCodeByPayrollSystem { get { return new PayrollAccountCode.Operands(PayrollAccountCode.Op.PayrollSystemId, this, false); } }

			public PayrollAccountCode.Operands PayrollAccountCodeOrNullByPayrollSystem { get { return new PayrollAccountCode.Operands(PayrollAccountCode.Op.PayrollSystemId, this, true); } }

			public override EntityOperands Clone() { return new PayrollSystem.Operands(relation, source, orNull); } 

			public new PayrollSystem.Operands WithFilter(JoinFilter<PayrollSystem.Operands> filter)
			{
				var op = new PayrollSystem.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}

			public new PayrollSystem.Operands WithLock(TableLock lockHint)
			{
				var op = new PayrollSystem.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}

		public static string CName_pk_payrollSystem { get { return "pk_payrollSystem"; } }

		[DataColumn("pk_payrollSystem", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }

		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public static string CName_name { get { return "name"; } }

		/// <summary>
		/// Name and Uri, with limits of 500 and 1024 characters, carry no IsNullable flag.
		/// </summary>
		[DataColumn("name", 2, typeof(string), MaxLength = 500)]
		public string Name { get { return base.GetValue<string>(2); } set { base.SetValue(2, value); } }

		public static string CName_uri { get { return "uri"; } }

		[DataColumn("uri", 3, typeof(string), MaxLength = 1024)]
		public string Uri { get { return base.GetValue<string>(3); } set { base.SetValue(3, value); } }

		public static string CName_config { get { return "config"; } }

		/// <summary>
		/// Config is the only column in this table marked IsNullable.
		/// </summary>
		[DataColumn("config", 4, typeof(string), IsNullable = true, MaxLength = 1073741823)]
		public string Config { get { return base.GetValue<string>(4); } set { base.SetValue(4, value); } }

		public static string CName_active { get { return "active"; } }

		[DataColumn("active", 5, typeof(bool))]
		public bool Active { get { return base.GetValue<bool>(5); } set { base.SetValue(5, value); } }

		/// <summary>
		/// Hidden from the debugger; it gathers PayrollAccountCode rows through the PayrollSystemId
		/// operand, the same key the Operands navigation above uses.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PayrollAccountCode> PayrollAccountCodeByPayrollSystem { get { return base.GetRelatedValues<PayrollAccountCode, PayrollAccountCode.Operands>(PayrollAccountCode.Op.PayrollSystemId); } }

	}

	/// <summary>
	/// Records a creation time, a from and to pair, and a details text. It declares no foreign keys
	/// and no navigations, so its Operands exposes only column operands.
	/// </summary>
	[DataTable("TSPayrollTransaction")]
	public class PayrollTransaction : DataEntity
	{

		protected override EntityOperands GetOperands() { return Op; }

		public static readonly Operands Op = new Operands(true);

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }

			internal Operands(bool isSingleton) : base(typeof(PayrollTransaction), isSingleton) { }

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(PayrollTransaction), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new PayrollTransaction(); }

			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<PayrollTransaction>(); }

			/// <summary>
			/// Indices 2 to 5 match the ordinals of PayrollCreated, From, To and Details.
			/// </summary>
			public PropertyOperand PayrollCreated { get { return base.GetProperty(2); } }

			public PropertyOperand From { get { return base.GetProperty(3); } }

			public PropertyOperand To { get { return base.GetProperty(4); } }

			public PropertyOperand Details { get { return base.GetProperty(5); } }

			public override EntityOperands Clone() { return new PayrollTransaction.Operands(relation, source, orNull); } 

			public new PayrollTransaction.Operands WithFilter(JoinFilter<PayrollTransaction.Operands> filter)
			{
				var op = new PayrollTransaction.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}

			public new PayrollTransaction.Operands WithLock(TableLock lockHint)
			{
				var op = new PayrollTransaction.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}

		public static string CName_pk_payrollTransactionId { get { return "pk_payrollTransactionId"; } }

		[DataColumn("pk_payrollTransactionId", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return base.GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }

		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return base.GetValue<int?>(1); } }

		public static string CName_payrollCreated { get { return "payrollCreated"; } }

		/// <summary>
		/// Declared as an int column but exposed as DateTime through NullableDateTimeConverter. The
		/// property type is non-nullable DateTime, and reads go through
		/// GetConvertedValue&lt;DateTime&gt;.
		/// </summary>
		[DataColumn("payrollCreated", 2, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
		public DateTime PayrollCreated { get { return base.GetConvertedValue<DateTime>(2); } set { base.SetConvertedValue(2, value); } }

		public static string CName_from { get { return "from"; } }

		/// <summary>
		/// Uses the same int-to-DateTime converter as PayrollCreated; To below does the same at
		/// ordinal 4.
		/// </summary>
		[DataColumn("from", 3, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
		public DateTime From { get { return base.GetConvertedValue<DateTime>(3); } set { base.SetConvertedValue(3, value); } }

		public static string CName_to { get { return "to"; } }

		[DataColumn("to", 4, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
		public DateTime To { get { return base.GetConvertedValue<DateTime>(4); } set { base.SetConvertedValue(4, value); } }

		public static string CName_details { get { return "details"; } }

		/// <summary>
		/// Has no IsNullable flag, unlike PayrollSystem.Config, which uses the same MaxLength.
		/// </summary>
		[DataColumn("details", 5, typeof(string), MaxLength = 1073741823)]
		public string Details { get { return base.GetValue<string>(5); } set { base.SetValue(5, value); } }

	}


}
