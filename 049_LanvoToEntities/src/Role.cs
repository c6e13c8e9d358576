/*
 * Maps rows of the TSRole table to Role objects and builds query expressions over them. Each
 * column property reads and writes its value through the ordinal in its DataColumn attribute, so
 * the number passed to GetValue, SetValue or GetProperty must match that attribute. The nested
 * Operands class describes the same columns for queries. Its static Op instance is returned by
 * GetOperands, and other entities use their own Op to name the foreign keys that point back at a
 * role. The relation properties load the rows of other tables that refer to this role, and the
 * Operands navigation properties build joined operands that start from the current one.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
    [DataTable("TSRole")]
    public class Role : DataEntity {
        /// <summary>
        /// Returns the shared singleton Op, so every Role instance reports the same operands
        /// object.
        /// </summary>
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// Ordinal 0 holds the identity key. The property has no setter, so code in this class
        /// never assigns the key.
        /// </summary>
        [DataColumn("pk_RoleId", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        /// <summary>
        /// The CName_ members return the raw column names from the DataColumn attributes as
        /// strings. If a column is renamed, each one must be changed along with its attribute.
        /// </summary>
        public static string CName_pk_RoleId { get { return "pk_RoleId"; } }
        /// <summary>
        /// Ordinal 1 is the row version column, and it is also read-only here.
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>Role Name</summary>
        [DataColumn("name", 2, typeof(string), MaxLength = 500)]
        public string Name {
            get { return GetValue<string>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_name { get { return "name"; } }
        /// <summary>
        /// The usage column is stored as an int and converted to and from RoleUsage by the enum
        /// converter named in the attribute. That is why the getter and setter use the
        /// converted-value calls instead of GetValue and SetValue.
        /// </summary>
        [DataColumn("usage", 3, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<RoleUsage>))]
        public RoleUsage Usage {
            get { return GetConvertedValue<RoleUsage>(3); }
            set { SetConvertedValue<RoleUsage>(3, value); }
        }
        public static string CName_usage { get { return "usage"; } }
        /// <summary>
        /// This and the other relation properties are hidden from the debugger's variable view, so
        /// inspecting a Role does not run these getters.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmpGroup2OURoleAssignment> EmpGroup2OURoleAssignmentByRoleId {
            get {
                // Gets the EmpGroup2OURoleAssignment rows whose RoleId column refers to this role.
                // The column is named through that type's static Op.
                return GetRelatedValues<EmpGroup2OURoleAssignment, EmpGroup2OURoleAssignment.Operands>(EmpGroup2OURoleAssignment.Op.RoleId);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Employee2OURoleAssignment> Employee2OURoleAssignmentByRoleId {
            get {
                return GetRelatedValues<Employee2OURoleAssignment, Employee2OURoleAssignment.Operands>(Employee2OURoleAssignment.Op.RoleId);
            }
        }
        /// <summary>
        /// ResourceMembership points at Role through two different columns, RoleMaskId and
        /// RoleMaskFromPrimaryId. That gives two collections of the same type, one for each column.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResourceMembership> ResourceMembershipByRoleMask {
            get {
                return GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(ResourceMembership.Op.RoleMaskId);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResourceMembership> ResourceMembershipByRoleMaskFromPrimary {
            get {
                return GetRelatedValues<ResourceMembership, ResourceMembership.Operands>(ResourceMembership.Op.RoleMaskFromPrimaryId);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResourceMembershipOID> ResourceMembershipOIDBySelfRoleId {
            get {
                return GetRelatedValues<ResourceMembershipOID, ResourceMembershipOID.Operands>(ResourceMembershipOID.Op.SelfRoleId);
            }
        }
        /// <summary>
        /// This collection is keyed by RoleExternalId.Op.RoleId, which is the fk_Role column, even
        /// though the property name ends in Role and not RoleId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RoleExternalId> RoleExternalIdByRole {
            get {
                return GetRelatedValues<RoleExternalId, RoleExternalId.Operands>(RoleExternalId.Op.RoleId);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RoleGrantedAttribute> RoleGrantedAttributeByRoleId {
            get {
                return GetRelatedValues<RoleGrantedAttribute, RoleGrantedAttribute.Operands>(RoleGrantedAttribute.Op.RoleId);
            }
        }
        /// <summary>
        /// The singleton is built through the internal constructor with isSingleton set to true.
        /// Callers outside the assembly get non-singleton instances from the public constructors.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands {
            /// <summary>
            /// The parameterless constructor creates a standalone, non-singleton operands object
            /// for building a query.
            /// </summary>
            public Operands() : this(false) { }
            internal Operands(bool isSingleton)
                : base(typeof(Role), isSingleton) { }
            /// <summary>
            /// Creates joined operands. relation is the foreign-key column that links the two
            /// tables, and source is the operands the join starts from. orNull is true for the
            /// OrNull navigation properties and false for the others.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(Role), relation, source, orNull) { }
            /// <summary>
            /// Returns a new, empty Role for this operands type.
            /// </summary>
            public override DataEntity CreateEntity() {
                return new Role();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<Role>();
            }
            /// <summary>
            /// Name and Usage use ordinals 2 and 3, the same ordinals as the entity's matching
            /// columns.
            /// </summary>
            public PropertyOperand Name { get { return GetProperty(2); } }
            public PropertyOperand Usage { get { return GetProperty(3); } }
            /// <summary>
            /// Each navigation pair passes this object as source and the child's foreign-key column
            /// as relation. The two members of a pair differ only in the orNull flag: for example,
            /// this one passes false and EmpGroup2OURoleAssignmentOrNullByRoleId passes true. A new
            /// operands object is built on every access.
            /// </summary>
            public EmpGroup2OURoleAssignment.Operands EmpGroup2OURoleAssignmentByRoleId {
                get {
                    return new EmpGroup2OURoleAssignment.Operands(EmpGroup2OURoleAssignment.Op.RoleId, this, false);
                }
            }
            public EmpGroup2OURoleAssignment.Operands EmpGroup2OURoleAssignmentOrNullByRoleId {
                get {
                    return new EmpGroup2OURoleAssignment.Operands(EmpGroup2OURoleAssignment.Op.RoleId, this, true);
                }
            }
            public Employee2OURoleAssignment.Operands Employee2OURoleAssignmentByRoleId {
                get {
                    return new Employee2OURoleAssignment.Operands(Employee2OURoleAssignment.Op.RoleId, this, false);
                }
            }
            public Employee2OURoleAssignment.Operands Employee2OURoleAssignmentOrNullByRoleId {
                get {
                    return new Employee2OURoleAssignment.Operands(Employee2OURoleAssignment.Op.RoleId, this, true);
                }
            }
            /// <summary>
            /// As on the entity side, ResourceMembership has separate joins for RoleMaskId and
            /// RoleMaskFromPrimaryId.
            /// </summary>
            public ResourceMembership.Operands ResourceMembershipByRoleMask {
                get {
                    return new ResourceMembership.Operands(ResourceMembership.Op.RoleMaskId, this, false);
                }
            }
            public ResourceMembership.Operands ResourceMembershipOrNullByRoleMask {
                get {
                    return new ResourceMembership.Operands(ResourceMembership.Op.RoleMaskId, this, true);
                }
            }
            public ResourceMembership.Operands ResourceMembershipByRoleMaskFromPrimary {
                get {
                    return new ResourceMembership.Operands(ResourceMembership.Op.RoleMaskFromPrimaryId, this, false);
                }
            }
            public ResourceMembership.Operands ResourceMembershipOrNullByRoleMaskFromPrimary {
                get {
                    return new ResourceMembership.Operands(ResourceMembership.Op.RoleMaskFromPrimaryId, this, true);
                }
            }
            public ResourceMembershipOID.Operands ResourceMembershipOIDBySelfRoleId {
                get {
                    return new ResourceMembershipOID.Operands(ResourceMembershipOID.Op.SelfRoleId, this, false);
                }
            }
            public ResourceMembershipOID.Operands ResourceMembershipOIDOrNullBySelfRoleId {
                get {
                    return new ResourceMembershipOID.Operands(ResourceMembershipOID.Op.SelfRoleId, this, true);
                }
            }
            public RoleExternalId.Operands RoleExternalIdByRole {
                get {
                    return new RoleExternalId.Operands(RoleExternalId.Op.RoleId, this, false);
                }
            }
            public RoleExternalId.Operands RoleExternalIdOrNullByRole {
                get {
                    return new RoleExternalId.Operands(RoleExternalId.Op.RoleId, this, true);
                }
            }
            public RoleGrantedAttribute.Operands RoleGrantedAttributeByRoleId {
                get {
                    return new RoleGrantedAttribute.Operands(RoleGrantedAttribute.Op.RoleId, this, false);
                }
            }
            public RoleGrantedAttribute.Operands RoleGrantedAttributeOrNullByRoleId {
                get {
                    return new RoleGrantedAttribute.Operands(RoleGrantedAttribute.Op.RoleId, this, true);
                }
            }
            /// <summary>
            /// The copy is built only from relation, source and orNull, which are the same three
            /// values WithFilter and WithLock start from.
            /// </summary>
            public override EntityOperands Clone() {
                return new Operands(relation, source, orNull);
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен фильтр на указанный.</summary>
            /// <param name="filter">Фильтр, который необходимо установить в клоне объекта.</param>
            public Operands WithFilter(JoinFilter<Operands> filter) {
                // WithFilter makes a fresh copy first and passes that copy to the filter delegate.
                // This way the filter expression refers to the copy's columns, and the filter is
                // set on the copy, not on this object.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен LockHint на указанный.</summary>
            /// <param name="lockHint">LockHint, который необходимо установить в клоне объекта.</param>
            public Operands WithLock(TableLock lockHint) {
                // The lock hint is set on a fresh copy built the same way as in WithFilter, so
                // this object keeps its own hint.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
