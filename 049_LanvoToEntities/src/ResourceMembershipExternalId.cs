#pragma warning disable 0108
#pragma warning disable 1591
#pragma warning disable 2035
using System.Linq.Expressions;
using System.Data;
using System.Xml.Serialization;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;
using PRITANEX.Collections;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Represents a row in the table 'TSResourceMembershipExternalId'
    /// </summary>
    [DataTable("TSResourceMembershipExternalId")]
    public partial class ResourceMembershipExternalId : DataEntity, IExternalIdentifierEntity
    {
        /// <summary>
        /// Gives back the shared column map of this type, like the other entities.
        /// </summary>
        protected override EntityOperands GetOperands() { return Op; }

		/// <summary>
		/// Column name representing property Id
		/// </summary>
		public static string CName_pk_map { get { return "pk_map"; } }
        /// <summary>
        /// Column mapped at database column 'pk_map'
        /// </summary>
        [DataColumn("pk_map", 0, typeof(int?), IsIdentity = true)]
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
		/// Column name representing property ExternalSystem
		/// </summary>
		public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }
        /// <summary>
        /// Column mapped at database column 'fk_externalSystem'
        /// </summary>
        [DataColumn("fk_externalSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
        public int ExternalSystemId { get { return GetValue<int>(2); } set { SetValue(2, value); } }

		/// <summary>
		/// Column name representing property ExternalId
		/// </summary>
		public static string CName_externalId { get { return "externalId"; } }
        /// <summary>
        /// Column mapped at database column 'externalId'
        /// </summary>
        [DataColumn("externalId", 3, typeof(string), MaxLength = 50)]
        public string ExternalId { get { return GetValue<string>(3); } set { SetValue(3, value); } }

		/// <summary>
		/// Column name representing property Oid_ResourceMembership
		/// </summary>
		public static string CName_fk_oid_ResourceMembershipId { get { return "fk_oid_ResourceMembershipId"; } }
        /// <summary>
        /// Column mapped at database column 'fk_oid_ResourceMembershipId'
        /// </summary>
        [DataColumn("fk_oid_ResourceMembershipId", 4, typeof(int), IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
        public int Oid_ResourceMembershipId { get { return GetValue<int>(4); } set { SetValue(4, value); } }


		// relations

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ExternalSystem ExternalSystem
        {
            // Slot 2 is a non-nullable int, so a row with no ExternalSystem set reads back key 0.
            get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
            set { SetRelatedValue(2, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ResourceMembershipOID Oid_ResourceMembership
        {
            // Many rows of this table can point at one ResourceMembershipOID through slot 4, one
            // row for each outside system.
            get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(4); }
            set { SetRelatedValue(4, value); }
        }

        public static readonly Operands Op = new Operands(true);

        public partial class Operands : EntityOperands, IExternalIdentifierOperands
        {
            public Operands() : this(false) { }
            /// <summary>
            /// The singleton constructor is only reached through Op; callers outside this assembly
            /// use the public constructors.
            /// </summary>
            internal Operands(bool isSingleton) : base(typeof(ResourceMembershipExternalId), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(ResourceMembershipExternalId), relation, source, orNull) { }
            public override DataEntity CreateEntity() { return new ResourceMembershipExternalId(); }
            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ResourceMembershipExternalId>(); }

			/// <summary>
			/// Provides access to the property ExternalSystem mapped at database column 'fk_externalSystem'
			/// </summary>
			public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }

			/// <summary>
			/// Provides access to the property ExternalId mapped at database column 'externalId'
			/// </summary>
			public PropertyOperand ExternalId { get { return GetProperty(3); } }

			/// <summary>
			/// Provides access to the property Oid_ResourceMembership mapped at database column 'fk_oid_ResourceMembershipId'
			/// </summary>
			public PropertyOperand Oid_ResourceMembershipId { get { return GetProperty(4); } }


            /// <summary>
            /// The plain form drops rows with no matching ExternalSystem; the OrNull form keeps
            /// them.
            /// </summary>
            public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
            public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }
            public ResourceMembershipOID.Operands Oid_ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(4), null, false); } }
            public ResourceMembershipOID.Operands Oid_ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(4), null, true); } }

            /// <summary>
            /// Neither filter nor lock hint is copied into the clone.
            /// </summary>
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                // The filter is built against the new copy, so Op and the caller's instance stay
                // unfiltered.
                var rv = new Operands(relation, source, orNull);
                rv.SetFilter(filter(rv));
                return rv;
            }
            public Operands WithLock(TableLock lockHint)
            {
                // The lock hint is set only on the returned copy, never on the shared Op.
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
