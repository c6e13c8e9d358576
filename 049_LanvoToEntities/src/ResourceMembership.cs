#pragma warning disable 0108
#pragma warning disable 1591
#pragma warning disable 2035
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Xml.Serialization;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;
using PRITANEX.Collections;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Represents a row in the table 'TSResourceMembership'
    /// </summary>
    [DataTable("TSResourceMembership")]
    public partial class ResourceMembership : DataEntity, IHistoryEntity
    {
        /// <summary>
        /// The ORM reads the column map of this type through the shared Op instance, so every
        /// entity of this type uses the same operands object.
        /// </summary>
        protected override EntityOperands GetOperands() { return Op; }

		/// <summary>
		/// Column name representing property Id
		/// </summary>
		public static string CName_pk_resourceMembership { get { return "pk_resourceMembership"; } }
        /// <summary>
        /// Column mapped at database column 'pk_resourceMembership'
        /// </summary>
        [DataColumn("pk_resourceMembership", 0, typeof(int?), IsIdentity = true, IsForeign = true, ForeignType = typeof(ResourceMembership))]
        public override int? Id { get { return GetValue<int?>(0); } }

		/// <summary>
		/// Column name representing property RowVersion
		/// </summary>
		public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// Column mapped at database column 'rowVersion'
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

		/// <summary>
		/// Column name representing property Oid_ResourceMembership
		/// </summary>
		public static string CName_fk_oid_ResourceMembershipId { get { return "fk_oid_ResourceMembershipId"; } }
        /// <summary>
        /// Column mapped at database column 'fk_oid_ResourceMembershipId'
        /// </summary>
        [DataColumn("fk_oid_ResourceMembershipId", 2, typeof(int), IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
        public int Oid_ResourceMembershipId { get { return GetValue<int>(2); } set { SetValue(2, value); } }

		/// <summary>
		/// Column name representing property Oid_OU
		/// </summary>
		public static string CName_fk_oid_OUId { get { return "fk_oid_OUId"; } }
        /// <summary>
        /// Column mapped at database column 'fk_oid_OUId'
        /// </summary>
        [DataColumn("fk_oid_OUId", 3, typeof(int), IsForeign = true, ForeignType = typeof(OUOID))]
        public int Oid_OUId { get { return GetValue<int>(3); } set { SetValue(3, value); } }

		/// <summary>
		/// Column name representing property ScheduleIdRegular
		/// </summary>
		public static string CName_fk_scheduleIdRegular { get { return "fk_scheduleIdRegular"; } }
        /// <summary>
        /// Column mapped at database column 'fk_scheduleIdRegular'
        /// </summary>
        [DataColumn("fk_scheduleIdRegular", 4, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Schedule))]
        public int? ScheduleIdRegularId { get { return GetValue<int?>(4); } set { SetValue(4, value); } }

		/// <summary>
		/// Column name representing property ScheduleIdSupplemental
		/// </summary>
		public static string CName_fk_scheduleIdSupplemental { get { return "fk_scheduleIdSupplemental"; } }
        /// <summary>
        /// Column mapped at database column 'fk_scheduleIdSupplemental'
        /// </summary>
        [DataColumn("fk_scheduleIdSupplemental", 5, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Schedule))]
        public int? ScheduleIdSupplementalId { get { return GetValue<int?>(5); } set { SetValue(5, value); } }

		/// <summary>
		/// Column name representing property RoleMask
		/// </summary>
		public static string CName_fk_roleMask { get { return "fk_roleMask"; } }
        /// <summary>
        /// Column mapped at database column 'fk_roleMask'
        /// </summary>
        [DataColumn("fk_roleMask", 6, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Role))]
        public int? RoleMaskId { get { return GetValue<int?>(6); } set { SetValue(6, value); } }

		/// <summary>
		/// Column name representing property IsAttestDelegated
		/// </summary>
		public static string CName_IsAttestDelegated { get { return "IsAttestDelegated"; } }
        /// <summary>
        /// Column mapped at database column 'IsAttestDelegated'
        /// </summary>
        [DataColumn("IsAttestDelegated", 7, typeof(bool))]
        public bool IsAttestDelegated { get { return GetValue<bool>(7); } set { SetValue(7, value); } }

		/// <summary>
		/// Column name representing property IsPayrollDelegated
		/// </summary>
		public static string CName_IsPayrollDelegated { get { return "IsPayrollDelegated"; } }
        /// <summary>
        /// Column mapped at database column 'IsPayrollDelegated'
        /// </summary>
        [DataColumn("IsPayrollDelegated", 8, typeof(bool))]
        public bool IsPayrollDelegated { get { return GetValue<bool>(8); } set { SetValue(8, value); } }

		/// <summary>
		/// Column name representing property IsPrimary
		/// </summary>
		public static string CName_IsPrimary { get { return "IsPrimary"; } }
        /// <summary>
        /// Column mapped at database column 'IsPrimary'
        /// </summary>
        [DataColumn("IsPrimary", 9, typeof(bool))]
        public bool IsPrimary { get { return GetValue<bool>(9); } set { SetValue(9, value); } }

		/// <summary>
		/// Column name representing property From
		/// </summary>
		public static string CName_from { get { return "from"; } }
        /// <summary>
        /// Column mapped at database column 'from'
        /// </summary>
        [DataColumn("from", 10, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? From { get { return GetConvertedValue<DateTime?>(10); } set { SetConvertedValue(10, value); } }

		/// <summary>
		/// Column name representing property To
		/// </summary>
		public static string CName_to { get { return "to"; } }
        /// <summary>
        /// Column mapped at database column 'to'
        /// </summary>
        [DataColumn("to", 11, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? To { get { return GetConvertedValue<DateTime?>(11); } set { SetConvertedValue(11, value); } }

		/// <summary>
		/// Column name representing property RoleMaskFromPrimary
		/// </summary>
		public static string CName_fk_roleMaskFromPrimary { get { return "fk_roleMaskFromPrimary"; } }
        /// <summary>
        /// Column mapped at database column 'fk_roleMaskFromPrimary'
        /// </summary>
        [DataColumn("fk_roleMaskFromPrimary", 12, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Role))]
        public int? RoleMaskFromPrimaryId { get { return GetValue<int?>(12); } set { SetValue(12, value); } }

		/// <summary>
		/// Column name representing property IsOnCallEnabled
		/// </summary>
		public static string CName_isOnCallEnabled { get { return "isOnCallEnabled"; } }
        /// <summary>
        /// Column mapped at database column 'isOnCallEnabled'
        /// </summary>
        [DataColumn("isOnCallEnabled", 13, typeof(bool))]
        public bool IsOnCallEnabled { get { return GetValue<bool>(13); } set { SetValue(13, value); } }


		// relations

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public OUOID Oid_OU
        {
            // The index 3 must match the ordinal in the DataColumn attribute of Oid_OUId; the
            // relation and the raw key read the same slot, so setting one changes the other.
            get { return GetRelatedValue<OUOID, OUOID.Operands>(3); }
            set { SetRelatedValue(3, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceMembership Pk_resourceMembership
        {
            // This relation reads slot 0, the identity column itself, which is marked IsForeign
            // with ResourceMembership as its type, so the row points at a row of its own table
            // through its own key.
            get { return GetRelatedValue<ResourceMembership, ResourceMembership.Operands>(0); }
            set { SetRelatedValue(0, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceMembershipOID Oid_ResourceMembership
        {
            // Slot 2 holds a non-nullable int, so an unset relation reads back as key 0 rather
            // than null.
            get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(2); }
            set { SetRelatedValue(2, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Role RoleMask
        {
            // RoleMask and RoleMaskFromPrimary both resolve to Role but through different slots, 6
            // and 12; swapping the indexes would silently cross the two masks.
            get { return GetRelatedValue<Role, Role.Operands>(6); }
            set { SetRelatedValue(6, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Role RoleMaskFromPrimary
        {
            get { return GetRelatedValue<Role, Role.Operands>(12); }
            set { SetRelatedValue(12, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Schedule ScheduleIdRegular
        {
            // Slots 4 and 5 both resolve to Schedule; the regular schedule is slot 4 and the
            // supplemental one is slot 5.
            get { return GetRelatedValue<Schedule, Schedule.Operands>(4); }
            set { SetRelatedValue(4, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Schedule ScheduleIdSupplemental
        {
            get { return GetRelatedValue<Schedule, Schedule.Operands>(5); }
            set { SetRelatedValue(5, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResourceMembership> ResourceMembershipByPk_resourceMembership
        {
            // Collects the rows whose Id matches this row's key, the reverse side of the
            // Pk_resourceMembership relation.
            get { return GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(Op.Id); }
        }

        /// <summary>
        /// The singleton flag marks this instance as the shared column map returned by GetOperands;
        /// query code builds fresh instances through the public constructors instead.
        /// </summary>
        public static readonly Operands Op = new Operands(true);

        public partial class Operands : EntityOperands, IHistoryOperands
        {
            /// <summary>
            /// A parameterless instance is a standalone, non-singleton root for building a query.
            /// </summary>
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(ResourceMembership), isSingleton) { }
            /// <summary>
            /// Used to build a join: relation is the column to join on, source is the operands
            /// joined from, and orNull chooses whether rows with no match are kept.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(ResourceMembership), relation, source, orNull) { }
            public override DataEntity CreateEntity() { return new ResourceMembership(); }
            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ResourceMembership>(); }

			/// <summary>
			/// Provides access to the property Oid_ResourceMembership mapped at database column 'fk_oid_ResourceMembershipId'
			/// </summary>
			public PropertyOperand Oid_ResourceMembershipId { get { return GetProperty(2); } }

			/// <summary>
			/// Provides access to the property Oid_OU mapped at database column 'fk_oid_OUId'
			/// </summary>
			public PropertyOperand Oid_OUId { get { return GetProperty(3); } }

			/// <summary>
			/// Provides access to the property ScheduleIdRegular mapped at database column 'fk_scheduleIdRegular'
			/// </summary>
			public PropertyOperand ScheduleIdRegularId { get { return GetProperty(4); } }

			/// <summary>
			/// Provides access to the property ScheduleIdSupplemental mapped at database column 'fk_scheduleIdSupplemental'
			/// </summary>
			public PropertyOperand ScheduleIdSupplementalId { get { return GetProperty(5); } }

			/// <summary>
			/// Provides access to the property RoleMask mapped at database column 'fk_roleMask'
			/// </summary>
			public PropertyOperand RoleMaskId { get { return GetProperty(6); } }

			/// <summary>
			/// Provides access to the property IsAttestDelegated mapped at database column 'IsAttestDelegated'
			/// </summary>
			public PropertyOperand IsAttestDelegated { get { return GetProperty(7); } }

			/// <summary>
			/// Provides access to the property IsPayrollDelegated mapped at database column 'IsPayrollDelegated'
			/// </summary>
			public PropertyOperand IsPayrollDelegated { get { return GetProperty(8); } }

			/// <summary>
			/// Provides access to the property IsPrimary mapped at database column 'IsPrimary'
			/// </summary>
			public PropertyOperand IsPrimary { get { return GetProperty(9); } }

			/// <summary>
			/// Provides access to the property From mapped at database column 'from'
			/// </summary>
			public PropertyOperand From { get { return GetProperty(10); } }

			/// <summary>
			/// Provides access to the property To mapped at database column 'to'
			/// </summary>
			public PropertyOperand To { get { return GetProperty(11); } }

			/// <summary>
			/// Provides access to the property RoleMaskFromPrimary mapped at database column 'fk_roleMaskFromPrimary'
			/// </summary>
			public PropertyOperand RoleMaskFromPrimaryId { get { return GetProperty(12); } }

			/// <summary>
			/// Provides access to the property IsOnCallEnabled mapped at database column 'isOnCallEnabled'
			/// </summary>
			public PropertyOperand IsOnCallEnabled { get { return GetProperty(13); } }


            /// <summary>
            /// Each relation has a pair of properties: the plain one passes orNull false, so rows
            /// without a match drop out; the OrNull one passes true, so they stay with empty
            /// related values.
            /// </summary>
            public OUOID.Operands Oid_OU { get { return new OUOID.Operands(GetProperty(3), null, false); } }
            public OUOID.Operands Oid_OUOrNull { get { return new OUOID.Operands(GetProperty(3), null, true); } }
            public ResourceMembership.Operands Pk_resourceMembership { get { return new ResourceMembership.Operands(GetProperty(0), null, false); } }
            public ResourceMembership.Operands Pk_resourceMembershipOrNull { get { return new ResourceMembership.Operands(GetProperty(0), null, true); } }
            public ResourceMembershipOID.Operands Oid_ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(2), null, false); } }
            public ResourceMembershipOID.Operands Oid_ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(2), null, true); } }
            public Role.Operands RoleMask { get { return new Role.Operands(GetProperty(6), null, false); } }
            public Role.Operands RoleMaskOrNull { get { return new Role.Operands(GetProperty(6), null, true); } }
            public Role.Operands RoleMaskFromPrimary { get { return new Role.Operands(GetProperty(12), null, false); } }
            public Role.Operands RoleMaskFromPrimaryOrNull { get { return new Role.Operands(GetProperty(12), null, true); } }
            public Schedule.Operands ScheduleIdRegular { get { return new Schedule.Operands(GetProperty(4), null, false); } }
            public Schedule.Operands ScheduleIdRegularOrNull { get { return new Schedule.Operands(GetProperty(4), null, true); } }
            public Schedule.Operands ScheduleIdSupplemental { get { return new Schedule.Operands(GetProperty(5), null, false); } }
            public Schedule.Operands ScheduleIdSupplementalOrNull { get { return new Schedule.Operands(GetProperty(5), null, true); } }
            /// <summary>
            /// The join here runs from ResourceMembership.Op.Id back to this instance as source,
            /// the opposite direction of the other relation joins, which start from a column of
            /// this type.
            /// </summary>
            public ResourceMembership.Operands ResourceMembershipByPk_resourceMembership { get { return new ResourceMembership.Operands(ResourceMembership.Op.Id, this, false); } }
            public ResourceMembership.Operands ResourceMembershipOrNullByPk_resourceMembership { get { return new ResourceMembership.Operands(ResourceMembership.Op.Id, this, true); } }

            /// <summary>
            /// Copies relation, source and orNull, but the filter and lock hint are not passed on,
            /// so a clone starts without them.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                // A new instance is built and the filter runs against it, so the expression points
                // at the copy's columns and the original is left untouched.
                var rv = new Operands(relation, source, orNull);
                rv.SetFilter(filter(rv));
                return rv;
            }
            public Operands WithLock(TableLock lockHint)
            {
                // The lock hint goes on a fresh copy, so the shared Op singleton never carries a
                // lock into other queries.
                var rv = new Operands(relation, source, orNull);
                rv.SetLockHint(lockHint);
                return rv;
            }
        }
    }
}
#pragma warning restore 2035
#pragma warning restore 1591
#pragma warning restore 0108
