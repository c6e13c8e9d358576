/*
 * Maps rows of TSRoleExternalId, each of which pairs a Role with an external identifier string in
 * one ExternalSystem. The class also implements IExternalIdentifierEntity, and its operands
 * implement IExternalIdentifierOperands. The foreign keys are stored as plain ints at ordinals 2
 * and 4. The ExternalSystem and Role properties read and write the related objects through those
 * same ordinals, so each column has both an id view and an object view. The nested Operands class
 * exposes the columns for queries and joins outward to ExternalSystem and Role, the opposite
 * direction from Role's RoleExternalIdByRole collection.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
    [DataTable("TSRoleExternalId")]
    public class RoleExternalId : DataEntity, IExternalIdentifierEntity {
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// Ordinal 0 is the identity key, read-only here, stored in the pk_map column.
        /// </summary>
        [DataColumn("pk_map", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        public static string CName_pk_map { get { return "pk_map"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>Внешняя система</summary>
        [DataColumn("fk_externalSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
        public int ExternalSystemId {
            get { return GetValue<int>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }
        /// <summary>Внешний Id объекта</summary>
        [DataColumn("externalId", 3, typeof(string), MaxLength = 50)]
        public string ExternalId {
            get { return GetValue<string>(3); }
            set { SetValue(3, value); }
        }
        public static string CName_externalId { get { return "externalId"; } }
        /// <summary>Внутренний Id</summary>
        [DataColumn("fk_Role", 4, typeof(int), IsForeign = true, ForeignType = typeof(Role))]
        public int RoleId {
            get { return GetValue<int>(4); }
            set { SetValue(4, value); }
        }
        public static string CName_fk_Role { get { return "fk_Role"; } }
        /// <summary>Внешняя система</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ExternalSystem ExternalSystem {
            // Object view of column 2. The getter goes through ExternalSystem.Operands, and the
            // setter calls SetRelatedValue on the same ordinal that ExternalSystemId uses.
            get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
            set { SetRelatedValue<ExternalSystem>(2, value); }
        }
        /// <summary>Внутренний Id</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Role Role {
            // The same pattern for column 4, linking to Role.
            get { return GetRelatedValue<Role, Role.Operands>(4); }
            set { SetRelatedValue<Role>(4, value); }
        }
        /// <summary>
        /// The shared singleton returned by GetOperands. Other types reach this table's columns
        /// through it, for example Op.RoleId.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands, IExternalIdentifierOperands {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton)
                : base(typeof(RoleExternalId), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(RoleExternalId), relation, source, orNull) { }
            public override DataEntity CreateEntity() {
                return new RoleExternalId();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<RoleExternalId>();
            }
            /// <summary>Внешняя система</summary>
            public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
            /// <summary>Внешний Id объекта</summary>
            public PropertyOperand ExternalId { get { return GetProperty(3); } }
            /// <summary>Внутренний Id</summary>
            public PropertyOperand RoleId { get { return GetProperty(4); } }
            public ExternalSystem.Operands ExternalSystem {
                get {
                    // Outward joins pass null as source, unlike the inbound joins on
                    // Role.Operands, which pass this. The relation is this table's own foreign-key
                    // column: GetProperty(2) here and GetProperty(4) for Role. The OrNull forms
                    // differ only in passing true.
                    return new ExternalSystem.Operands(GetProperty(2), null, false);
                }
            }
            public ExternalSystem.Operands ExternalSystemOrNull {
                get {
                    return new ExternalSystem.Operands(GetProperty(2), null, true);
                }
            }
            /// <summary>Внутренний Id</summary>
            public Role.Operands Role {
                get {
                    return new Role.Operands(GetProperty(4), null, false);
                }
            }
            /// <summary>Внутренний Id</summary>
            public Role.Operands RoleOrNull {
                get {
                    return new Role.Operands(GetProperty(4), null, true);
                }
            }
            public override EntityOperands Clone() {
                // The copy is built from relation, source and orNull, the same three values
                // WithFilter and WithLock start from.
                return new Operands(relation, source, orNull);
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен фильтр на указанный.</summary>
            /// <param name="filter">Фильтр, который необходимо установить в клоне объекта.</param>
            public Operands WithFilter(JoinFilter<Operands> filter) {
                var result = new Operands(relation, source, orNull);
                // The delegate gets the copy, so the filter's columns belong to the copy, and this
                // object keeps its own filter.
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен LockHint на указанный.</summary>
            /// <param name="lockHint">LockHint, который необходимо установить в клоне объекта.</param>
            public Operands WithLock(TableLock lockHint) {
                var result = new Operands(relation, source, orNull);
                // The lock hint is set only on the copy.
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
