/*
 * Maps one row of TSOUHistory, which carries an OU's attributes for a nullable From/To range:
 * name, optional parent OU, company, optional cost centre, attest and payroll flags, and a display
 * type. Every column property reads and writes by the ordinal in its DataColumn attribute. The
 * nested Operands class exposes the same ordinals for queries, including inner and outer join
 * operands for each of the four foreign keys. GetOperands returns the static Op, and four
 * navigation properties resolve the related OUOID, Company and CostCentre entities by those same
 * ordinals.
 */
using System;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;

namespace LanvoTo.Entities {
    [DataTable("TSOUHistory")]
    public class OUHistory : DataEntity, IHistoryEntity {
        /// <summary>
        /// Hands back the static singleton Op, which all OUHistory instances share.
        /// </summary>
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// Each CName_ property returns the literal column name from the matching DataColumn
        /// attribute, so the two must be kept identical.
        /// </summary>
        public static string CName_pk {
            get { return "pk"; }
        }

        /// <summary>
        /// Read-only, because pk is flagged IsIdentity and has no setter here; RowVersion below
        /// follows the same pattern with IsRowVersion.
        /// </summary>
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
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
        public static string CName_fk_oid_OUId {
            get { return "fk_oid_OUId"; }
        }

        /// <summary>
        /// Two foreign keys point at OUOID: this non-nullable one at ordinal 2 and fk_oid_parent at
        /// ordinal 3. The ordinal alone is what keeps Oid_OU and Oid_parent apart.
        /// </summary>
        [DataColumn("fk_oid_OUId", 2, typeof(int), IsForeign = true, ForeignType = typeof(OUOID))]
        public int Oid_OUId {
            get { return GetValue<int>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_fk_oid_parent {
            get { return "fk_oid_parent"; }
        }

        /// <summary>
        /// This key is nullable, unlike Oid_OUId, so a row may have no parent. A join through
        /// Operands.Oid_parent drops such rows, while Oid_parentOrNull keeps them.
        /// </summary>
        [DataColumn("fk_oid_parent", 3, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(OUOID))]
        public int? Oid_parentId {
            get { return GetValue<int?>(3); }
            set { SetValue(3, value); }
        }
        public static string CName_from {
            get { return "from"; }
        }

        /// <summary>
        /// From and To are both stored as int? and converted to and from DateTime? by
        /// NullableDateTimeConverter on each access.
        /// </summary>
        [DataColumn("from", 4, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? From {
            get { return (DateTime?)GetConvertedValue<DateTime?>(4); }
            set { SetConvertedValue<DateTime?>(4, value); }
        }
        public static string CName_to {
            get { return "to"; }
        }

        [DataColumn("to", 5, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? To {
            get { return (DateTime?)GetConvertedValue<DateTime?>(5); }
            set { SetConvertedValue<DateTime?>(5, value); }
        }
        public static string CName_name {
            get { return "name"; }
        }

        /// <summary>
        /// The name column is declared with MaxLength 500.
        /// </summary>
        [DataColumn("name", 6, typeof(string), MaxLength = 500)]
        public string Name {
            get { return GetValue<string>(6); }
            set { SetValue(6, value); }
        }
        public static string CName_fk_company {
            get { return "fk_company"; }
        }

        /// <summary>
        /// This is a non-nullable foreign key to Company at ordinal 7, the ordinal used by both
        /// Company join operands and the Company navigation property.
        /// </summary>
        [DataColumn("fk_company", 7, typeof(int), IsForeign = true, ForeignType = typeof(Company))]
        public int CompanyId {
            get { return GetValue<int>(7); }
            set { SetValue(7, value); }
        }
        public static string CName_IsAttest {
            get { return "IsAttest"; }
        }

        /// <summary>
        /// IsAttest, IsSelfAttest and IsPayroll are independent boolean columns at ordinals 8 to
        /// 10, with no converter.
        /// </summary>
        [DataColumn("IsAttest", 8, typeof(bool))]
        public bool IsAttest {
            get { return GetValue<bool>(8); }
            set { SetValue(8, value); }
        }
        public static string CName_IsSelfAttest {
            get { return "IsSelfAttest"; }
        }

        [DataColumn("IsSelfAttest", 9, typeof(bool))]
        public bool IsSelfAttest {
            get { return GetValue<bool>(9); }
            set { SetValue(9, value); }
        }
        public static string CName_IsPayroll {
            get { return "IsPayroll"; }
        }

        [DataColumn("IsPayroll", 10, typeof(bool))]
        public bool IsPayroll {
            get { return GetValue<bool>(10); }
            set { SetValue(10, value); }
        }
        public static string CName_displayType {
            get { return "displayType"; }
        }

        /// <summary>
        /// This is a plain int with no value converter, so callers get the raw stored number rather
        /// than an enum.
        /// </summary>
        [DataColumn("displayType", 11, typeof(int))]
        public int DisplayType {
            get { return GetValue<int>(11); }
            set { SetValue(11, value); }
        }
        public static string CName_fk_costCentre {
            get { return "fk_costCentre"; }
        }

        /// <summary>
        /// This is a nullable foreign key to CostCentre at ordinal 12, so rows without a cost
        /// centre survive a join only through CostCentreOrNull.
        /// </summary>
        [DataColumn("fk_costCentre", 12, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(CostCentre))]
        public int? CostCentreId {
            get { return GetValue<int?>(12); }
            set { SetValue(12, value); }
        }

        /// <summary>
        /// Op is built with isSingleton true through the internal constructor, while public code
        /// gets non-singleton instances from new Operands().
        /// </summary>
        public static readonly OUHistory.Operands Op = new Operands(true);

        public class Operands : EntityOperands, IHistoryOperands {
            public Operands() : this(false) {
            }

            internal Operands(bool isSingleton)
                : base(typeof(OUHistory), isSingleton) {
            }

            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(OUHistory), relation, source, orNull) {
            }
            public override DataEntity CreateEntity() {
                return new OUHistory();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<OUHistory>();
            }
            /// <summary>
            /// Each PropertyOperand getter passes the same ordinal as the entity property of the
            /// same name, so changing a column's ordinal means changing both.
            /// </summary>
            public PropertyOperand Oid_OUId {
                get { return GetProperty(2); }
            }
            public PropertyOperand Oid_parentId {
                get { return GetProperty(3); }
            }
            public PropertyOperand From {
                get { return GetProperty(4); }
            }
            public PropertyOperand To {
                get { return GetProperty(5); }
            }
            public PropertyOperand Name {
                get { return GetProperty(6); }
            }
            public PropertyOperand CompanyId {
                get { return GetProperty(7); }
            }
            public PropertyOperand IsAttest {
                get { return GetProperty(8); }
            }
            public PropertyOperand IsSelfAttest {
                get { return GetProperty(9); }
            }
            public PropertyOperand IsPayroll {
                get { return GetProperty(10); }
            }
            public PropertyOperand DisplayType {
                get { return GetProperty(11); }
            }
            public PropertyOperand CostCentreId {
                get { return GetProperty(12); }
            }

            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public OUOID.Operands Oid_OU {
                get { return new OUOID.Operands(GetProperty(2), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public OUOID.Operands Oid_OUOrNull {
                get { return new OUOID.Operands(GetProperty(2), null, true); }
            }
            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public OUOID.Operands Oid_parent {
                // Built from ordinal 3, fk_oid_parent, rather than ordinal 2, so this join reaches
                // the parent OU instead of the OU the row describes.
                get { return new OUOID.Operands(GetProperty(3), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public OUOID.Operands Oid_parentOrNull {
                get { return new OUOID.Operands(GetProperty(3), null, true); }
            }
            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public Company.Operands Company {
                get { return new Company.Operands(GetProperty(7), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public Company.Operands CompanyOrNull {
                get { return new Company.Operands(GetProperty(7), null, true); }
            }
            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public CostCentre.Operands CostCentre {
                // Built from ordinal 12. Because CostCentreId is nullable, this inner form
                // excludes history rows that have no cost centre.
                get { return new CostCentre.Operands(GetProperty(12), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public CostCentre.Operands CostCentreOrNull {
                get { return new CostCentre.Operands(GetProperty(12), null, true); }
            }
            /// <summary>
            /// Rebuilds an Operands from relation, source and orNull, which is the same starting
            /// point WithFilter and WithLock use.
            /// </summary>
            public override EntityOperands Clone() {
                return new OUHistory.Operands(relation, source, orNull);
            }
            /// <summary>
            /// Copies the operand set, lets the delegate build a filter against the copy and stores
            /// the filter there. This instance stays without that filter.
            /// </summary>
            public OUHistory.Operands WithFilter(JoinFilter<OUHistory.Operands> filter) {
                var o = new OUHistory.Operands(relation, source, orNull);
                o.SetFilter(filter(o));
                return o;
            }
            /// <summary>
            /// Returns a copy that carries the lock hint, while the receiver keeps whatever hint it
            /// had.
            /// </summary>
            public OUHistory.Operands WithLock(TableLock lockHint) {
                var o = new OUHistory.Operands(relation, source, orNull);
                o.SetLockHint(lockHint);
                return o;
            }
        }
        /// <summary>
        /// The navigation properties are hidden from debugger windows, so inspecting an OUHistory
        /// does not evaluate GetRelatedValue.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public OUOID Oid_OU {
            get { return GetRelatedValue<OUOID, OUOID.Operands>(2); }
            set { SetRelatedValue(2, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public OUOID Oid_parent {
            // Reads and writes through ordinal 3, the nullable parent column, which makes it
            // distinct from Oid_OU even though both target OUOID.
            get { return GetRelatedValue<OUOID, OUOID.Operands>(3); }
            set { SetRelatedValue(3, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Company Company {
            // Resolves the non-nullable fk_company column at ordinal 7, and the setter stores the
            // related Company against that column.
            get { return GetRelatedValue<Company, Company.Operands>(7); }
            set { SetRelatedValue(7, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public CostCentre CostCentre {
            // Resolves the nullable fk_costCentre column at ordinal 12, and the setter stores the
            // related CostCentre against that column.
            get { return GetRelatedValue<CostCentre, CostCentre.Operands>(12); }
            set { SetRelatedValue(12, value); }
        }
    }
}
