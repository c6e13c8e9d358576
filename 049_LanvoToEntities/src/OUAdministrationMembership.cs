/*
 * Maps one row of the TSOUAdministrationMembership table to an entity that links an OUOID record
 * and an EmployeeOID record, with a deputy flag, an optional From/To range and an
 * AdministrationDuty type. Each column property reads and writes its value by the ordinal in its
 * DataColumn attribute. The nested Operands class exposes those same ordinals as PropertyOperand
 * values for building queries and joins. GetOperands returns the shared static Op, and the Oid_Emp
 * and Oid_OU properties resolve the two foreign keys to related entities through the same
 * ordinals.
 */
using System;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Converters;

namespace LanvoTo.Entities {
    [DataTable("TSOUAdministrationMembership")]
    public class OUAdministrationMembership : DataEntity, IHistoryEntity {
        /// <summary>
        /// Returns the shared static Op rather than a new Operands, so every instance of this
        /// entity hands out the same operand set.
        /// </summary>
        protected override EntityOperands GetOperands() {
            return Op;
        }
        /// <summary>
        /// Each CName_ property returns the exact column name used in the matching DataColumn
        /// attribute, so a renamed column has to be changed in both places.
        /// </summary>
        public static string CName_pk {
            get { return "pk"; }
        }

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
        /// Ordinal 2 is the column index shared by this getter and setter, Operands.Oid_OUId, both
        /// OUOID join operands and the Oid_OU navigation property, so all of them address the same
        /// column.
        /// </summary>
        [DataColumn("fk_oid_OUId", 2, typeof(int), IsForeign = true, ForeignType = typeof(OUOID))]
        public int Oid_OUId {
            get { return GetValue<int>(2); }
            set { SetValue(2, value); }
        }
        public static string CName_fk_oid_EmpId {
            get { return "fk_oid_EmpId"; }
        }

        [DataColumn("fk_oid_EmpId", 3, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
        public int Oid_EmpId {
            get { return GetValue<int>(3); }
            set { SetValue(3, value); }
        }
        public static string CName_isDeputy {
            get { return "isDeputy"; }
        }

        [DataColumn("isDeputy", 4, typeof(bool))]
        public bool IsDeputy {
            get { return GetValue<bool>(4); }
            set { SetValue(4, value); }
        }
        public static string CName_from {
            get { return "from"; }
        }

        /// <summary>
        /// The column is declared as int? but exposed as DateTime?. NullableDateTimeConverter
        /// translates between the two on each get and set, and To below works the same way.
        /// </summary>
        [DataColumn("from", 5, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? From {
            get { return (DateTime?)GetConvertedValue<DateTime?>(5); }
            set { SetConvertedValue<DateTime?>(5, value); }
        }
        public static string CName_to {
            get { return "to"; }
        }

        [DataColumn("to", 6, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime? To {
            get { return (DateTime?)GetConvertedValue<DateTime?>(6); }
            set { SetConvertedValue<DateTime?>(6, value); }
        }
        public static string CName_type {
            get { return "type"; }
        }

        /// <summary>
        /// The value is stored as an int and converted to and from the AdministrationDuty enum by
        /// EnumEntityValueConverter on every access.
        /// </summary>
        [DataColumn("type", 7, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<AdministrationDuty>))]
        public AdministrationDuty Type {
            get { return (AdministrationDuty)GetConvertedValue<AdministrationDuty>(7); }
            set { SetConvertedValue<AdministrationDuty>(7, value); }
        }

        /// <summary>
        /// Op is created with isSingleton true through the internal constructor, while public
        /// callers get non-singleton instances from the parameterless constructor.
        /// </summary>
        public static readonly OUAdministrationMembership.Operands Op = new Operands(true);

        public class Operands : EntityOperands, IHistoryOperands {
            public Operands() : this(false) {
            }

            internal Operands(bool isSingleton)
                : base(typeof(OUAdministrationMembership), isSingleton) {
            }

            /// <summary>
            /// The join properties of other entities call this kind of constructor with their
            /// foreign-key PropertyOperand as relation, null as source, and orNull choosing the
            /// outer-join form.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(OUAdministrationMembership), relation, source, orNull) {
            }
            public override DataEntity CreateEntity() {
                return new OUAdministrationMembership();
            }
            public override IRelatedCollection CreateRelatedCollection() {
                return new RelatedCollection<OUAdministrationMembership>();
            }
            public PropertyOperand Oid_OUId {
                get { return GetProperty(2); }
            }
            public PropertyOperand Oid_EmpId {
                get { return GetProperty(3); }
            }
            public PropertyOperand IsDeputy {
                get { return GetProperty(4); }
            }
            public PropertyOperand From {
                get { return GetProperty(5); }
            }
            public PropertyOperand To {
                get { return GetProperty(6); }
            }
            public PropertyOperand Type {
                get { return GetProperty(7); }
            }

            /// <summary>
            /// Inner join (returns only rows where a match is found)
            /// </summary>
            public EmployeeOID.Operands Oid_Emp {
                // A new EmployeeOID.Operands is built from the fk_oid_EmpId operand (ordinal 3) on
                // each read, so each access yields a separate operand object.
                get { return new EmployeeOID.Operands(GetProperty(3), null, false); }
            }
            /// <summary>
            /// Left outer join (returns all rows)
            /// </summary>
            public EmployeeOID.Operands Oid_EmpOrNull {
                get { return new EmployeeOID.Operands(GetProperty(3), null, true); }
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
            public override EntityOperands Clone() {
                return new OUAdministrationMembership.Operands(relation, source, orNull);
            }
            /// <summary>
            /// Builds a new Operands with the same relation, source and orNull, passes it to the
            /// delegate and stores the returned filter on that copy. The receiver is left
            /// unfiltered and can be reused.
            /// </summary>
            public OUAdministrationMembership.Operands WithFilter(JoinFilter<OUAdministrationMembership.Operands> filter) {
                var o = new OUAdministrationMembership.Operands(relation, source, orNull);
                o.SetFilter(filter(o));
                return o;
            }
            /// <summary>
            /// Follows the same copy-then-modify pattern as WithFilter, so only the returned copy
            /// carries the lock hint.
            /// </summary>
            public OUAdministrationMembership.Operands WithLock(TableLock lockHint) {
                var o = new OUAdministrationMembership.Operands(relation, source, orNull);
                o.SetLockHint(lockHint);
                return o;
            }
        }
        /// <summary>
        /// DebuggerBrowsable Never keeps debugger windows from evaluating this getter, so merely
        /// inspecting an entity does not call GetRelatedValue.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_Emp {
            // Ordinal 3, the fk_oid_EmpId column, is used to resolve the related EmployeeOID, and
            // the setter stores the related entity against that same column.
            get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(3); }
            set { SetRelatedValue(3, value); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public OUOID Oid_OU {
            get { return GetRelatedValue<OUOID, OUOID.Operands>(2); }
            set { SetRelatedValue(2, value); }
        }
    }
}
