/*
 * Maps one row of the TSResourceMembershipOID table to an entity with four column slots: an
 * identity key, a row version, a non-nullable foreign key to EmploymentOID and a nullable one to
 * Role. The nested Operands class describes the same columns for query building. Scalar operands
 * pick a column by its slot index. Parent hops pass that slot as the relation with no source.
 * Child hops pass the child table's column operand with the current operands as source. The shared
 * static Op is what GetOperands hands to the base class, and the entity's own getters and
 * collections resolve through the same slot indexes and child operands.
 */
namespace LanvoTo.Entities
{
	using System;
	using System.Data;
	using PRITANEX.Shared.Orm;
	
	/// <summary>
	/// The column attributes below give each property a slot index, and every index used in
	/// Operands and in the entity accessors must point at that same slot.
	/// </summary>
	[DataTable("TSResourceMembershipOID")]
	public class ResourceMembershipOID : DataEntity
	{
		/// <summary>
		/// Returns the shared static Op rather than a new Operands, so every instance of this
		/// entity reports the same column descriptor to the base class.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}
		
		/// <summary>
		/// Built once with the singleton flag set, and used as the starting point for queries on
		/// this table. Clone, WithFilter and WithLock each return a new instance, so narrowing a
		/// query does not change this shared one.
		/// </summary>
		public static readonly ResourceMembershipOID.Operands Op = new ResourceMembershipOID.Operands(true);

		/// <summary>
		/// An instance either stands for the table itself or for a hop reached through relation
		/// from source, and orNull is carried unchanged into every copy made below.
		/// </summary>
		public class Operands : EntityOperands
		{
			/// <summary>
			/// Forwards false as the singleton flag; true is passed only through the internal
			/// overload, as Op does.
			/// </summary>
			public Operands() : this(false) { }

			internal Operands(bool isSingleton) : base(typeof(ResourceMembershipOID), isSingleton) { }

			/// <summary>
			/// Used for navigation: relation is the column operand that joins the two tables, and
			/// source is the operands the hop starts from, or null when the hop goes from this
			/// table's own foreign key to its parent.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(ResourceMembershipOID), relation, source, orNull) { }

			public override DataEntity CreateEntity()
			{
				return new ResourceMembershipOID();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<ResourceMembershipOID>();
			}

			/// <summary>
			/// Slots 2 and 3 match the DataColumn ordinals of fk_oid_EmploymentId and fk_selfRoleId
			/// below. Renumbering a column means changing it here, in the parent hops and in the
			/// entity accessors as well.
			/// </summary>
			public PropertyOperand Oid_EmploymentId { get { return GetProperty(2); } }
			public PropertyOperand SelfRoleId { get { return GetProperty(3); } }

			/// <summary>
			/// Parent hop: the relation is this table's own slot 2 and the source is null. The
			/// OrNull twin differs only in passing true for orNull.
			/// </summary>
			public EmploymentOID.Operands Oid_Employment { get { return new EmploymentOID.Operands(GetProperty(2), null, false); } }

			public EmploymentOID.Operands Oid_EmploymentOrNull { get { return new EmploymentOID.Operands(GetProperty(2), null, true); } }

			/// <summary>
			/// Same parent pattern on slot 3, the nullable fk_selfRoleId column.
			/// </summary>
			public Role.Operands SelfRole { get { return new Role.Operands(GetProperty(3), null, false); } }

			public Role.Operands SelfRoleOrNull { get { return new Role.Operands(GetProperty(3), null, true); } }

			/// <summary>
			/// Child hop: the relation is the child table's column operand taken from that type's
			/// Op, and the source is this instance, so the hop starts from this operands object;
			/// the OrNull twin passes true instead of false.
			/// </summary>
			public AccountLedger.Operands AccountLedgerByResourceMembershipId { get { return new AccountLedger.Operands(AccountLedger.Op.ResourceMembershipId, this, false); } }

			public AccountLedger.Operands AccountLedgerOrNullByResourceMembershipId { get { return new AccountLedger.Operands(AccountLedger.Op.ResourceMembershipId, this, true); } }

			public AccountPeriod.Operands AccountPeriodByResourceMembershipId { get { return new AccountPeriod.Operands(AccountPeriod.Op.ResourceMembershipId, this, false); } }

			public AccountPeriod.Operands AccountPeriodOrNullByResourceMembershipId { get { return new AccountPeriod.Operands(AccountPeriod.Op.ResourceMembershipId, this, true); } }

			public AccountTransaction.Operands AccountTransactionByResourceMembershipId { get { return new AccountTransaction.Operands(AccountTransaction.Op.ResourceMembershipId, this, false); } }

			public AccountTransaction.Operands AccountTransactionOrNullByResourceMembershipId { get { return new AccountTransaction.Operands(AccountTransaction.Op.ResourceMembershipId, this, true); } }

			/// <summary>
			/// Child columns are not named alike: this hop, OnCall and ProjectReporting use
			/// ResourceMembershipOId, while others use ResourceMembershipId or
			/// Oid_ResourceMembershipId. Each hop must use the operand exactly as named on that
			/// child's Op.
			/// </summary>
			public ActivityResourceMembershipAssignment.Operands ActivityResourceMembershipAssignmentByResourceMembershipOID { get { return new ActivityResourceMembershipAssignment.Operands(ActivityResourceMembershipAssignment.Op.ResourceMembershipOId, this, false); } }

			public ActivityResourceMembershipAssignment.Operands ActivityResourceMembershipAssignmentOrNullByResourceMembershipOID { get { return new ActivityResourceMembershipAssignment.Operands(ActivityResourceMembershipAssignment.Op.ResourceMembershipOId, this, true); } }

			public CostCentreRegistration.Operands CostCentreRegistrationByResourceMembershipId { get { return new CostCentreRegistration.Operands(CostCentreRegistration.Op.ResourceMembershipId, this, false); } }

			public CostCentreRegistration.Operands CostCentreRegistrationOrNullByResourceMembershipId { get { return new CostCentreRegistration.Operands(CostCentreRegistration.Op.ResourceMembershipId, this, true); } }

			public Note.Operands NoteByOid_ResourceMembershipId { get { return new Note.Operands(Note.Op.Oid_ResourceMembershipId, this, false); } }

			public Note.Operands NoteOrNullByOid_ResourceMembershipId { get { return new Note.Operands(Note.Op.Oid_ResourceMembershipId, this, true); } }

			public OnCall.Operands OnCallByResourceMembershipOID { get { return new OnCall.Operands(OnCall.Op.ResourceMembershipOId, this, false); } }

			public OnCall.Operands OnCallOrNullByResourceMembershipOID { get { return new OnCall.Operands(OnCall.Op.ResourceMembershipOId, this, true); } }

			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodByOid_ResourceMembershipId { get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.Oid_ResourceMembershipId, this, false); } }

			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodOrNullByOid_ResourceMembershipId { get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.Oid_ResourceMembershipId, this, true); } }

			public PlannedIntervals.Operands PlannedIntervalsByResourceMembershipId { get { return new PlannedIntervals.Operands(PlannedIntervals.Op.ResourceMembershipId, this, false); } }

			public PlannedIntervals.Operands PlannedIntervalsOrNullByResourceMembershipId { get { return new PlannedIntervals.Operands(PlannedIntervals.Op.ResourceMembershipId, this, true); } }

			public ProjectReporting.Operands ProjectReportingByResourceMembershipOID { get { return new ProjectReporting.Operands(ProjectReporting.Op.ResourceMembershipOId, this, false); } }

			public ProjectReporting.Operands ProjectReportingOrNullByResourceMembershipOID { get { return new ProjectReporting.Operands(ProjectReporting.Op.ResourceMembershipOId, this, true); } }

			public ResourceMembership.Operands ResourceMembershipByOid_ResourceMembershipId { get { return new ResourceMembership.Operands(ResourceMembership.Op.Oid_ResourceMembershipId, this, false); } }

			public ResourceMembership.Operands ResourceMembershipOrNullByOid_ResourceMembershipId { get { return new ResourceMembership.Operands(ResourceMembership.Op.Oid_ResourceMembershipId, this, true); } }

			public ResourceMembershipExternalId.Operands ResourceMembershipExternalIdByOid_ResourceMembershipId { get { return new ResourceMembershipExternalId.Operands(ResourceMembershipExternalId.Op.Oid_ResourceMembershipId, this, false); } }

			public ResourceMembershipExternalId.Operands ResourceMembershipExternalIdOrNullByOid_ResourceMembershipId { get { return new ResourceMembershipExternalId.Operands(ResourceMembershipExternalId.Op.Oid_ResourceMembershipId, this, true); } }

			public ScheduleSwap.Operands ScheduleSwapByOid_ResourceMembershipId { get { return new ScheduleSwap.Operands(ScheduleSwap.Op.Oid_ResourceMembershipId, this, false); } }

			public ScheduleSwap.Operands ScheduleSwapOrNullByOid_ResourceMembershipId { get { return new ScheduleSwap.Operands(ScheduleSwap.Op.Oid_ResourceMembershipId, this, true); } }

			/// <summary>
			/// ScheduleSwap is reached through two separate columns, so it has two pairs of hops.
			/// This pair goes through Oid_ResourceMembershipIdReplacedId instead of
			/// Oid_ResourceMembershipId, and swapping the operands would join on the other column.
			/// </summary>
			public ScheduleSwap.Operands ScheduleSwapByOid_ResourceMembershipIdReplaced { get { return new ScheduleSwap.Operands(ScheduleSwap.Op.Oid_ResourceMembershipIdReplacedId, this, false); } }

			public ScheduleSwap.Operands ScheduleSwapOrNullByOid_ResourceMembershipIdReplaced { get { return new ScheduleSwap.Operands(ScheduleSwap.Op.Oid_ResourceMembershipIdReplacedId, this, true); } }

			public Workpass.Operands WorkpassByResourceMembershipId { get { return new Workpass.Operands(Workpass.Op.ResourceMembershipId, this, false); } }

			public Workpass.Operands WorkpassOrNullByResourceMembershipId { get { return new Workpass.Operands(Workpass.Op.ResourceMembershipId, this, true); } }


			/// <summary>
			/// Builds the copy from relation, source and orNull only, through the three-argument
			/// constructor, so the singleton flag is never passed on to a copy.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new ResourceMembershipOID.Operands(relation, source, orNull);
			}

			/// <summary>
			/// The delegate receives the fresh copy, not this instance, so the filter it builds
			/// refers to the copy's column operands. The result is stored only on the copy, and
			/// this instance, which may be the shared Op, is not touched by this method.
			/// </summary>
			public ResourceMembershipOID.Operands WithFilter(JoinFilter<ResourceMembershipOID.Operands> filter)
			{
				var operands = new ResourceMembershipOID.Operands(relation, source, orNull);
				operands.SetFilter(filter(operands));
				return operands;
			}

			/// <summary>
			/// Same copy-then-set pattern as WithFilter, applied to a table lock hint.
			/// </summary>
			public ResourceMembershipOID.Operands WithLock(TableLock lockHint)
			{
				var operands = new ResourceMembershipOID.Operands(relation, source, orNull);
				operands.SetLockHint(lockHint);
				return operands;
			}
		}

		/// <summary>
		/// Each CName_ property returns the same string as the DataColumn name that follows it, so
		/// the two must be edited together.
		/// </summary>
		public static string CName_oid_ResourceMembershipId { get { return "oid_ResourceMembershipId"; } }
		
		/// <summary>
		/// Slot 0 is the identity column. Id has only a getter here, so this class offers no way to
		/// assign it.
		/// </summary>
		[DataColumn("oid_ResourceMembershipId", 0, typeof(Nullable<Int32>), IsIdentity = true)]
		public override Nullable<Int32> Id
		{
			get { return GetValue<Nullable<Int32>>(0); }
		}
		
		public static string CName_rowVersion { get { return "rowVersion"; } }
		
		/// <summary>
		/// Slot 1 carries the row version flag; like Id, it has no setter on this class.
		/// </summary>
		[DataColumn("rowVersion", 1, typeof(Nullable<Int32>), IsRowVersion = true)]
		public override Nullable<Int32> RowVersion
		{
			get { return GetValue<Nullable<Int32>>(1); }
		}
		
		public static string CName_fk_oid_EmploymentId { get { return "fk_oid_EmploymentId"; } }
		
		/// <summary>
		/// Declared as plain int with no IsNullable, unlike fk_selfRoleId, so the getter cannot
		/// report a missing employment the way SelfRoleId reports a missing role with null.
		/// </summary>
		[DataColumn("fk_oid_EmploymentId", 2, typeof(int), IsForeign = true, ForeignType = typeof(EmploymentOID))]
		public int Oid_EmploymentId
		{
			get { return GetValue<int>(2); }
			set { SetValue<int>(2, value); }
		}
		
		public static string CName_fk_selfRoleId { get { return "fk_selfRoleId"; } }
		
		/// <summary>
		/// IsNullable and Nullable&lt;Int32&gt; together let a row exist without a role, and null
		/// is the only way this property expresses that.
		/// </summary>
		[DataColumn("fk_selfRoleId", 3, typeof(Nullable<Int32>), IsNullable = true, IsForeign = true, ForeignType = typeof(Role))]
		public Nullable<Int32> SelfRoleId
		{
			get { return GetValue<Nullable<Int32>>(3); }
			set { SetValue<Nullable<Int32>>(3, value); }
		}
		
		/// <summary>
		/// DebuggerBrowsable Never hides this member from debugger variable windows, so inspecting
		/// an entity does not make the debugger evaluate the related-value getter.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmploymentOID Oid_Employment
		{
			// Reads and writes through slot 2, the same slot Oid_EmploymentId uses, so the related
			// object and the id both describe one column.
			get { return GetRelatedValue<EmploymentOID, EmploymentOID.Operands>(2); }
			set { SetRelatedValue<EmploymentOID>(2, value); }
		}
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Role SelfRole
		{
			// Slot 3 is shared with SelfRoleId in the same way.
			get { return GetRelatedValue<Role, Role.Operands>(3); }
			set { SetRelatedValue<Role>(3, value); }
		}

		/// <summary>
		/// Each collection is fetched by passing the child table's column operand from that type's
		/// Op to GetRelatedValues. The entity side has no OrNull forms; those exist only on
		/// Operands.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountLedger> AccountLedgerByResourceMembershipId { get { return GetRelatedValues<AccountLedger, AccountLedger.Operands>(AccountLedger.Op.ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountPeriod> AccountPeriodByResourceMembershipId { get { return GetRelatedValues<AccountPeriod, AccountPeriod.Operands>(AccountPeriod.Op.ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountTransaction> AccountTransactionByResourceMembershipId { get { return GetRelatedValues<AccountTransaction, AccountTransaction.Operands>(AccountTransaction.Op.ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityResourceMembershipAssignment> ActivityResourceMembershipAssignmentByResourceMembershipOID { get { return GetRelatedValues<ActivityResourceMembershipAssignment, ActivityResourceMembershipAssignment.Operands>(ActivityResourceMembershipAssignment.Op.ResourceMembershipOId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<CostCentreRegistration> CostCentreRegistrationByResourceMembershipId { get { return GetRelatedValues<CostCentreRegistration, CostCentreRegistration.Operands>(CostCentreRegistration.Op.ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Note> NoteByOid_ResourceMembershipId { get { return GetRelatedValues<Note, Note.Operands>(Note.Op.Oid_ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<OnCall> OnCallByResourceMembershipOID { get { return GetRelatedValues<OnCall, OnCall.Operands>(OnCall.Op.ResourceMembershipOId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervalPeriod> PlannedIntervalPeriodByOid_ResourceMembershipId { get { return GetRelatedValues<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands>(PlannedIntervalPeriod.Op.Oid_ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervals> PlannedIntervalsByResourceMembershipId { get { return GetRelatedValues<PlannedIntervals, PlannedIntervals.Operands>(PlannedIntervals.Op.ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ProjectReporting> ProjectReportingByResourceMembershipOID { get { return GetRelatedValues<ProjectReporting, ProjectReporting.Operands>(ProjectReporting.Op.ResourceMembershipOId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ResourceMembership> ResourceMembershipByOid_ResourceMembershipId { get { return GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(ResourceMembership.Op.Oid_ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ResourceMembershipExternalId> ResourceMembershipExternalIdByOid_ResourceMembershipId { get { return GetRelatedValues<ResourceMembershipExternalId, ResourceMembershipExternalId.Operands>(ResourceMembershipExternalId.Op.Oid_ResourceMembershipId); } }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ScheduleSwap> ScheduleSwapByOid_ResourceMembershipId { get { return GetRelatedValues<ScheduleSwap, ScheduleSwap.Operands>(ScheduleSwap.Op.Oid_ResourceMembershipId); } }

		/// <summary>
		/// This is a second, separate ScheduleSwap collection that goes through the replaced
		/// column. A given swap can appear here or in ScheduleSwapByOid_ResourceMembershipId,
		/// depending on which of its two columns is used.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<ScheduleSwap> ScheduleSwapByOid_ResourceMembershipIdReplaced { get { return GetRelatedValues<ScheduleSwap, ScheduleSwap.Operands>(ScheduleSwap.Op.Oid_ResourceMembershipIdReplacedId); } }

		/// <summary>
		/// Workpass is the last child. A child added to Operands needs a matching collection here
		/// that uses the same column operand.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Workpass> WorkpassByResourceMembershipId { get { return GetRelatedValues<Workpass, Workpass.Operands>(Workpass.Op.ResourceMembershipId); } }
	}
}
