/*
 * Maps a TSAttestLedger row and builds query operands for it. Each row holds a Workpass, an
 * attesting EmployeeOID, an OUOID, an AttestDuty type, a transaction time and a deputy flag. All
 * three foreign keys, at ordinals 2, 3 and 4, are required ints. Each of them has a raw-id
 * property and a related-entity property sharing one ordinal. The nested Operands exposes the same
 * ordinals for queries and builds forward join operand sets for each related type. No reverse
 * collections are defined here.
 */
using PRITANEX.Shared.Converters;
using PRITANEX.Shared.Orm;
using System;
using System.Diagnostics;

namespace LanvoTo.Entities
{
    /// <summary> Attest ledger row. </summary>
    [DataTable("TSAttestLedger")]
    public partial class AttestLedger : DataEntity
    {
        #region Optimization -- conversions

        /// <summary>
        /// Returns the shared static Op so every instance uses one operand set.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Shared operand set built with isSingleton true, unlike the sets from the public
        /// constructors.
        /// </summary>
        public static readonly Operands Op = new Operands(true);

        public class Operands : EntityOperands
        {
           public Operands() : this(false) { }

            internal Operands(bool isSingleton) :
                base(typeof(AttestLedger), isSingleton)
            {
            }

            /// <summary>
            /// Relation-based constructor used by the forward joins below, which pass a foreign-key
            /// operand and a null source.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source,
                bool orNull) :
                base(typeof(AttestLedger), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new AttestLedger();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<AttestLedger>();
            }

            /// <summary>
            /// Ordinals 2 to 7 follow the DataColumn indexes of fk_WorkPass through isDeputy.
            /// </summary>
            public PropertyOperand WorkPassId
            {
                get { return GetProperty(2); }
            }

            public PropertyOperand Oid_EmpIdAttestantId
            {
                get { return GetProperty(3); }
            }

            public PropertyOperand Oid_OUId
            {
                get { return GetProperty(4); }
            }

            /// <summary>
            /// Operand over the raw int column at ordinal 5, not over the converted AttestDuty
            /// value.
            /// </summary>
            public PropertyOperand Type
            {
                get { return GetProperty(5); }
            }

            public PropertyOperand TransactionTime
            {
                get { return GetProperty(6); }
            }

            public PropertyOperand IsDeputy
            {
                get { return GetProperty(7); }
            }

            /// <summary>
            /// Forward join to EmployeeOID on ordinal 3; the OrNull variant differs only in passing
            /// true as orNull.
            /// </summary>
            public EmployeeOID.Operands Oid_EmpIdAttestant
            {
                get { return new EmployeeOID.Operands(GetProperty(3), null, false); }
            }

            public EmployeeOID.Operands Oid_EmpIdAttestantOrNull
            {
                get { return new EmployeeOID.Operands(GetProperty(3), null, true); }
            }

            /// <summary>
            /// Forward join to OUOID on ordinal 4, same pattern.
            /// </summary>
            public OUOID.Operands Oid_OU
            {
                get { return new OUOID.Operands(GetProperty(4), null, false); }
            }

            public OUOID.Operands Oid_OUOrNull
            {
                get { return new OUOID.Operands(GetProperty(4), null, true); }
            }

            /// <summary>
            /// Forward join to Workpass on ordinal 2; it is listed after the other joins, but it
            /// uses the first foreign-key column.
            /// </summary>
            public Workpass.Operands WorkPass
            {
                get { return new Workpass.Operands(GetProperty(2), null, false); }
            }

            public Workpass.Operands WorkPassOrNull
            {
                get { return new Workpass.Operands(GetProperty(2), null, true); }
            }

            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// Builds a copy, passes it to filter so the expression refers to the copy's operands,
            /// and returns it; this instance keeps its state.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                Operands operands = new Operands(relation, source, orNull);
                operands.SetFilter(filter(operands));
                return operands;
            }

            /// <summary>
            /// Returns a new set with the lock hint, leaving this one unchanged.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                Operands operands = new Operands(relation, source, orNull);
                operands.SetLockHint(lockHint);
                return operands;
            }
        }

        #endregion
    }

    /// <summary> Attest ledger row. </summary>
    public partial class AttestLedger
    {
        #region Columns

        /// <summary>
        /// The key column here is named pk_AttestId rather than pk, so this name and the DataColumn
        /// attribute must stay in step.
        /// </summary>
        public static string CName_pk_AttestId
        {
            get { return "pk_AttestId"; }
        }

        /// <summary>
        /// Identity key at ordinal 0, with a getter only.
        /// </summary>
        [DataColumn("pk_AttestId", 0, typeof(int?), IsIdentity = true)]
        public override int? Id
        {
            get { return GetValue<int?>(0); }
        }

        public static string CName_rowVersion
        {
            get { return "rowVersion"; }
        }

        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            get { return GetValue<int?>(1); }
        }

        public static string CName_fk_WorkPass
        {
            get { return "fk_WorkPass"; }
        }

        /// <summary>
        /// Required Workpass foreign key at ordinal 2, shared with the WorkPass property below.
        /// </summary>
        [DataColumn("fk_WorkPass", 2, typeof(int), IsForeign = true, ForeignType = typeof(Workpass))]
        public int WorkPassId
        {
            get { return GetValue<int>(2); }
            set { SetValue<int>(2, value); }
        }


        /// <summary>
        /// Hidden from debugger views so inspecting a ledger row does not evaluate the related
        /// Workpass getter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Workpass WorkPass
        {
            get { return GetRelatedValue<Workpass, Workpass.Operands>(2); }
            set { SetRelatedValue<Workpass>(2, value); }
        }


        public static string CName_fk_oid_EmpIdAttestant
        {
            get { return "fk_oid_EmpIdAttestant"; }
        }

        /// <summary>
        /// Required attestant foreign key; it shares ordinal 3 with Oid_EmpIdAttestant.
        /// </summary>
        [DataColumn("fk_oid_EmpIdAttestant", 3, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
        public int Oid_EmpIdAttestantId
        {
            get { return GetValue<int>(3); }
            set { SetValue<int>(3, value); }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_EmpIdAttestant
        {
            get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(3); }
            set { SetRelatedValue<EmployeeOID>(3, value); }
        }


        public static string CName_fk_oid_OUId
        {
            get { return "fk_oid_OUId"; }
        }

        /// <summary>
        /// Required OUOID foreign key; it shares ordinal 4 with Oid_OU.
        /// </summary>
        [DataColumn("fk_oid_OUId", 4, typeof(int), IsForeign = true, ForeignType = typeof(OUOID))]
        public int Oid_OUId
        {
            get { return GetValue<int>(4); }
            set { SetValue<int>(4, value); }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public OUOID Oid_OU
        {
            get { return GetRelatedValue<OUOID, OUOID.Operands>(4); }
            set { SetRelatedValue<OUOID>(4, value); }
        }


        public static string CName_type
        {
            get { return "type"; }
        }

        /// <summary>
        /// Stored as an int and exposed as AttestDuty through EnumEntityValueConverter, so reads
        /// and writes go through the converted accessors.
        /// </summary>
        [DataColumn("type", 5, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<AttestDuty>))]
        public AttestDuty Type
        {
            get { return GetConvertedValue<AttestDuty>(5); }
            set { SetConvertedValue<AttestDuty>(5, value); }
        }

        public static string CName_transactionTime
        {
            get { return "transactionTime"; }
        }

        /// <summary>
        /// Declared as a non-nullable int, unlike the From column, yet it goes through the same
        /// NullableDateTimeConverter to appear as DateTime.
        /// </summary>
        [DataColumn("transactionTime", 6, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
        public DateTime TransactionTime
        {
            get { return GetConvertedValue<DateTime>(6); }
            set { SetConvertedValue<DateTime>(6, value); }
        }

        public static string CName_isDeputy
        {
            get { return "isDeputy"; }
        }

        /// <summary>
        /// Plain bool column read and written directly at ordinal 7.
        /// </summary>
        [DataColumn("isDeputy", 7, typeof(bool))]
        public bool IsDeputy
        {
            get { return GetValue<bool>(7); }
            set { SetValue<bool>(7, value); }
        }

        #endregion
    }
}
