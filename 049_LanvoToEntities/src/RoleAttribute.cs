/*
 * Maps rows of the TSRoleAttribute table to RoleAttribute objects, each holding an identity key, a
 * row version and a name. Its only relation comes from RoleGrantedAttribute, whose AttributeId
 * column points here. The entity side loads those rows as a collection, and the nested Operands
 * side builds joins to them for queries. The ordinals in the DataColumn attributes, the GetValue
 * and SetValue calls and the GetProperty calls must all agree.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
    [DataTable("TSRoleAttribute")]
    public class RoleAttribute : DataEntity {
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// Ordinal 0 is the identity key, and it is read-only here.
        /// </summary>
        [DataColumn("pk_AttributeId", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }
        public static string CName_pk_AttributeId { get { return "pk_AttributeId"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }
        public static string CName_rowVersion { get { return "rowVersion"; } }
        [DataColumn("name", 2, typeof(string), MaxLength = 500)]
        public string Name {
            get { return GetValue<string>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_name { get { return "name"; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<RoleGrantedAttribute> RoleGrantedAttributeByAttributeId {
            get {
                // Loads the RoleGrantedAttribute rows whose AttributeId column holds this
                // attribute's key. RoleGrantedAttribute also has a RoleId column, and Role uses
                // that column for its own collection of the same type.
                return GetRelatedValues<RoleGrantedAttribute, RoleGrantedAttribute.Operands>(RoleGrantedAttribute.Op.AttributeId);
            }
        }
        /// <summary>
        /// The shared singleton returned by GetOperands. The public constructors give non-singleton
        /// instances for building queries.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton)
                : base(typeof(RoleAttribute), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(RoleAttribute), relation, source, orNull) { }
            public override DataEntity CreateEntity() {
                return new RoleAttribute();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<RoleAttribute>();
            }
            /// <summary>
            /// Name uses ordinal 2, the same as the entity's name column.
            /// </summary>
            public PropertyOperand Name { get { return GetProperty(2); } }
            /// <summary>
            /// Both joins use AttributeId as relation and this object as source, and they differ
            /// only in the orNull flag. Each access creates a new operands object.
            /// </summary>
            public RoleGrantedAttribute.Operands RoleGrantedAttributeByAttributeId {
                get {
                    return new RoleGrantedAttribute.Operands(RoleGrantedAttribute.Op.AttributeId, this, false);
                }
            }
            public RoleGrantedAttribute.Operands RoleGrantedAttributeOrNullByAttributeId {
                get {
                    return new RoleGrantedAttribute.Operands(RoleGrantedAttribute.Op.AttributeId, this, true);
                }
            }
            public override EntityOperands Clone() {
                return new Operands(relation, source, orNull);
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен фильтр на указанный.</summary>
            /// <param name="filter">Фильтр, который необходимо установить в клоне объекта.</param>
            public Operands WithFilter(JoinFilter<Operands> filter) {
                // The filter delegate receives the new copy, so its expression is built over the
                // copy, and the filter is set only on that copy.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary>Возвращает копию EntityOperands, в которой заменен LockHint на указанный.</summary>
            /// <param name="lockHint">LockHint, который необходимо установить в клоне объекта.</param>
            public Operands WithLock(TableLock lockHint) {
                // The lock hint is likewise set only on the fresh copy.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
