/*
 * Maps one row of TSOUExternalId, which ties an identifier string from an ExternalSystem record to
 * an OUOID record, onto a DataEntity. Column properties and the nested Operands class address the
 * same ordinals, so entity values and query operands stay aligned. GetOperands returns the static
 * Op. The Oid_OU and ExternalSystem properties resolve the two foreign keys through those
 * ordinals.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
    [DataTable("TSOUExternalId")]
    public class OUExternalId : DataEntity, IExternalIdentifierEntity {
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// The key column here is named pk_map, not pk as in the other two entities, so code that
        /// builds column names by hand should use CName_pk_map.
        /// </summary>
        public static string CName_pk_map {
            get { return "pk_map"; }
        }

        [DataColumn("pk_map", 0, typeof(int?), IsIdentity = true)]
        public override int? Id {
            get { return GetValue<int?>(0); }
        }
        public static string CName_rowVersion {
            get { return "rowVersion"; }
        }

        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion {
            get { return GetValue<int?>(1); }
        }
        public static string CName_fk_externalSystem {
            get { return "fk_externalSystem"; }
        }

        /// <summary>
        /// Ordinal 2 is shared by this property, Operands.ExternalSystemId, both ExternalSystem
        /// join operands and the ExternalSystem navigation property.
        /// </summary>
        [DataColumn("fk_externalSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
        public int ExternalSystemId {
            get { return GetValue<int>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_externalId {
            get { return "externalId"; }
        }

        /// <summary>
        /// The column is declared with MaxLength 50, so an external identifier has to fit in 50
        /// characters to match the column definition.
        /// </summary>
        [DataColumn("externalId", 3, typeof(string), MaxLength = 50)]
        public string ExternalId {
            get { return GetValue<string>(3); }
            set { SetValue(3, value); }
        }
        public static string CName_fk_oid_OUId {
            get { return "fk_oid_OUId"; }
        }

        /// <summary>
        /// This is the foreign key to OUOID at ordinal 4, which differs from the ordinal 2 used for
        /// the same column name in the other two entities.
        /// </summary>
        [DataColumn("fk_oid_OUId", 4, typeof(int), IsForeign = true, ForeignType = typeof(OUOID))]
        public int Oid_OUId {
            get { return GetValue<int>(4); }
            set { SetValue(4, value); }
        }

        /// <summary>
        /// Op is the singleton instance returned by GetOperands and is built through the internal
        /// constructor with isSingleton true.
        /// </summary>
        public static readonly OUExternalId.Operands Op = new Operands(true);

        public class Operands : EntityOperands, IExternalIdentifierOperands {
            public Operands() : this(false) {
            }

            internal Operands(bool isSingleton)
                : base(typeof(OUExternalId), isSingleton) {
            }

            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(OUExternalId), relation, source, orNull) {
            }
            public override DataEntity CreateEntity() {
                return new OUExternalId();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<OUExternalId>();
            }
            public PropertyOperand ExternalSystemId {
                get { return GetProperty(2); }
            }
            public PropertyOperand ExternalId {
                get { return GetProperty(3); }
            }
            public PropertyOperand Oid_OUId {
                get { return GetProperty(4); }
            }

            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public OUOID.Operands Oid_OU {
                // Each read creates a new OUOID.Operands with the fk_oid_OUId operand (ordinal 4)
                // as relation and no source.
                get { return new OUOID.Operands(GetProperty(4), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public OUOID.Operands Oid_OUOrNull {
                get { return new OUOID.Operands(GetProperty(4), null, true); }
            }
            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public ExternalSystem.Operands ExternalSystem {
                get { return new ExternalSystem.Operands(GetProperty(2), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public ExternalSystem.Operands ExternalSystemOrNull {
                get { return new ExternalSystem.Operands(GetProperty(2), null, true); }
            }
            /// <summary>
            /// Rebuilds an Operands from relation, source and orNull, which is the same starting
            /// point WithFilter and WithLock use before applying their own setting.
            /// </summary>
            public override EntityOperands Clone() {
                return new OUExternalId.Operands(relation, source, orNull);
            }
            /// <summary>
            /// The delegate receives the new instance, so any conditions it builds refer to the
            /// copy's properties and not to the receiver's.
            /// </summary>
            public OUExternalId.Operands WithFilter(JoinFilter<OUExternalId.Operands> filter) {
                var o = new OUExternalId.Operands(relation, source, orNull);
                o.SetFilter(filter(o));
                return o;
            }
            public OUExternalId.Operands WithLock(TableLock lockHint) {
                // The lock hint is set only on the copy, so the receiver keeps whatever hint it
                // already had.
                var o = new OUExternalId.Operands(relation, source, orNull);
                o.SetLockHint(lockHint);
                return o;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public OUOID Oid_OU {
            get { return GetRelatedValue<OUOID, OUOID.Operands>(4); }
            set { SetRelatedValue(4, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ExternalSystem ExternalSystem {
            get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
            set { SetRelatedValue(2, value); }
        }
    }
}
