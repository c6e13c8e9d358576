/*
 * Maps rows of TSRoleGrantedAttribute, each of which links a Role to a RoleAttribute and carries a
 * denied flag. RoleId and AttributeId hold the foreign keys as ints at ordinals 2 and 3, and the
 * Role and Attribute properties give the related objects over those same ordinals. The nested
 * Operands class exposes the three columns and joins outward to Role and RoleAttribute. The
 * reverse direction is handled by Role.RoleGrantedAttributeByRoleId and
 * RoleAttribute.RoleGrantedAttributeByAttributeId, which both key on this type's Op.
 */
using System;
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
    [DataTable("TSRoleGrantedAttribute")]
    public class RoleGrantedAttribute : DataEntity {
        protected override EntityOperands GetOperands() {
            return Op;
        }
        [DataColumn("pk_Granted", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        public static string CName_pk_Granted { get { return "pk_Granted"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// Foreign key to Role. The ForeignType in the attribute names the target entity, and the
        /// Role property below shares this ordinal.
        /// </summary>
        [DataColumn("fk_RoleId", 2, typeof(int), IsForeign = true, ForeignType = typeof(Role))]
        public int RoleId {
            get { return GetValue<int>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_fk_RoleId { get { return "fk_RoleId"; } }
        /// <summary>
        /// Foreign key to RoleAttribute at ordinal 3, which the Attribute property below shares.
        /// </summary>
        [DataColumn("fk_AttributeId", 3, typeof(int), IsForeign = true, ForeignType = typeof(RoleAttribute))]
        public int AttributeId {
            get { return GetValue<int>(3); }
            set { SetValue(3, value); }
        }
        public static string CName_fk_AttributeId { get { return "fk_AttributeId"; } }
        /// <summary>
        /// Denied is a plain bool column at ordinal 4, with no value converter.
        /// </summary>
        [DataColumn("denied", 4, typeof(bool))]
        public bool Denied {
            get { return GetValue<bool>(4); }
            set { SetValue(4, value); }
        }
        public static string CName_denied { get { return "denied"; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Role Role {
            // Object view of column 2. It is read through Role.Operands and written with
            // SetRelatedValue on the same ordinal as RoleId.
            get { return GetRelatedValue<Role, Role.Operands>(2); }
            set { SetRelatedValue<Role>(2, value); }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RoleAttribute Attribute {
            // The same pattern for column 3 and RoleAttribute. Note that the property is named
            // Attribute, not RoleAttribute.
            get { return GetRelatedValue<RoleAttribute, RoleAttribute.Operands>(3); }
            set { SetRelatedValue<RoleAttribute>(3, value); }
        }
        /// <summary>
        /// The shared singleton returned by GetOperands. Role and RoleAttribute read Op.RoleId and
        /// Op.AttributeId from it to load their collections.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton)
                : base(typeof(RoleGrantedAttribute), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(RoleGrantedAttribute), relation, source, orNull) { }
            public override DataEntity CreateEntity() {
                return new RoleGrantedAttribute();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<RoleGrantedAttribute>();
            }
            /// <summary>
            /// The GetProperty ordinals 2 to 4 match the entity's DataColumn ordinals.
            /// Role.Operands and RoleAttribute.Operands use RoleId and AttributeId as relation for
            /// their joins back to this table.
            /// </summary>
            public PropertyOperand RoleId { get { return GetProperty(2); } }
            public PropertyOperand AttributeId { get { return GetProperty(3); } }
            public PropertyOperand Denied { get { return GetProperty(4); } }
            /// <summary>
            /// Outward joins use this table's own key column as relation and null as source. The
            /// OrNull forms differ only in passing true, and every access builds a new operands
            /// object.
            /// </summary>
            public Role.Operands Role {
                get {
                    return new Role.Operands(GetProperty(2), null, false);
                }
            }
            public Role.Operands RoleOrNull {
                get {
                    return new Role.Operands(GetProperty(2), null, true);
                }
            }
            public RoleAttribute.Operands Attribute {
                get {
                    return new RoleAttribute.Operands(GetProperty(3), null, false);
                }
            }
            public RoleAttribute.Operands AttributeOrNull {
                get {
                    return new RoleAttribute.Operands(GetProperty(3), null, true);
                }
            }
            public override EntityOperands Clone() {
                return new Operands(relation, source, orNull);
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен фильтр на указанный.</summary>
            /// <param name="filter">Фильтр, который необходимо установить в клоне объекта.</param>
            public Operands WithFilter(JoinFilter<Operands> filter) {
                // The copy is made first, and the delegate then builds the filter over that copy.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен LockHint на указанный.</summary>
            /// <param name="lockHint">LockHint, который необходимо установить в клоне объекта.</param>
            public Operands WithLock(TableLock lockHint) {
                // The lock hint is set only on the copy, leaving this object's hint as it was.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
