/*
 * Maps one row of the TSEmployeeHistory table onto a typed entity whose properties read and write
 * column slots by position, 0 through 6, through the DataEntity base. The nested Operands type
 * describes the same columns as query operands. The static Op instance is what GetOperands hands
 * the base class, so the entity and its query metadata share one description. The slot number in
 * each DataColumn attribute must match the index used by the property accessor and by the matching
 * Operands property, so moving a column means changing all three.
 */
using System;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	// Database table TSEmployeeHistory

	[DataTable("TSEmployeeHistory")]
	public class EmployeeHistory : DataEntity, IHistoryEntity
	{
        /// <summary>
        /// Built with isSingleton true through the internal constructor and returned by
        /// GetOperands; callers building queries use the public constructors instead.
        /// </summary>
        public static readonly Operands Op = new Operands(true);

		//---------------------------------------------------------------------
		// Static metadata and get/set methods for each column

		protected override EntityOperands GetOperands() { return Op; }

public EmployeeHistory() { }

        //---------------------------------------------------------------------
        // Database column: pk

        public static string CName_pk { get { return "pk"; } }
        /// <summary>
        /// Exposed only as a getter because the column is flagged as the identity, so callers
        /// cannot assign slot 0 through this property.
        /// </summary>
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        //---------------------------------------------------------------------
        // Database column: rowVersion

        public static string CName_rowVersion { get { return "rowVersion"; } }
        /// <summary>
        /// Read-only like Id; the column carries the IsRowVersion flag.
        /// </summary>
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        //---------------------------------------------------------------------
        // Database column: fk_oid_EmpId FK=OID.pk

        public static string CName_fk_oid_EmpId { get { return "fk_oid_EmpId"; } }
        /// <summary>
        /// Slot 2 is also what Oid_Emp reads and writes, so the raw key and the related EmployeeOID
        /// object go through the same column.
        /// </summary>
        [DataColumn("fk_oid_EmpId", 2, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
        public int Oid_EmpId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        //---------------------------------------------------------------------
        // Database column: from

        public static string CName_from { get { return "from"; } }
        /// <summary>
        /// The column is stored as int? and converted to and from DateTime? by
        /// NullableDateTimeConverter, which is why these accessors use the converted get/set pair
        /// rather than GetValue and SetValue.
        /// </summary>
        [DataColumn("from", 3, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? From { get { return GetConvertedValue<DateTime?>(3); } set { SetConvertedValue<DateTime?>(3, value); } }

        //---------------------------------------------------------------------
        // Database column: to

        public static string CName_to { get { return "to"; } }
        /// <summary>
        /// Same int?-to-DateTime? conversion as From, and either end of the range may be null.
        /// </summary>
        [DataColumn("to", 4, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public DateTime? To { get { return GetConvertedValue<DateTime?>(4); } set { SetConvertedValue<DateTime?>(4, value); } }

        //---------------------------------------------------------------------
        // Database column: identification

        public static string CName_identification { get { return "identification"; } }
        [DataColumn("identification", 5, typeof(string), MaxLength = 50L, IsNullable = true)]
        public string Identification { get { return GetValue<string>(5); } set { SetValue<string>(5, value); } }

        //---------------------------------------------------------------------
        // Database column: empNo

        public static string CName_empNo { get { return "empNo"; } }
        /// <summary>
        /// Unlike Identification, empNo is not flagged IsNullable; both are capped at 50
        /// characters.
        /// </summary>
        [DataColumn("empNo", 6, typeof(string), MaxLength = 50L)]
        public string EmpNo { get { return GetValue<string>(6); } set { SetValue<string>(6, value); } }

        //---------------------------------------------------------------------
        // Joins

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EmployeeOID Oid_Emp { get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2); } set { SetRelatedValue<EmployeeOID>(2, value); } }

        //---------------------------------------------------------------------
        // Operand class

		public class Operands : EntityOperands, IHistoryOperands
		{
			public Operands() : this(false)
			{
			}

            internal Operands(bool isSingleton) : base(typeof(EmployeeHistory), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmployeeHistory), relation, source, orNull) { }
            public override DataEntity CreateEntity() { return new EmployeeHistory(); }
            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmployeeHistory>(); }
            public PropertyOperand Oid_EmpId { get { return GetProperty(2); } }
            public PropertyOperand From { get { return GetProperty(3); } }
            public PropertyOperand To { get { return GetProperty(4); } }
            public PropertyOperand Identification { get { return GetProperty(5); } }
            public PropertyOperand EmpNo { get { return GetProperty(6); } }
            /// <summary>
            /// Each access builds a fresh EmployeeOID.Operands over the slot 2 property with a null
            /// source; Oid_EmpOrNull below differs only in passing orNull true.
            /// </summary>
            public EmployeeOID.Operands Oid_Emp { get { return new EmployeeOID.Operands(GetProperty(2), null, false); } }
            public EmployeeOID.Operands Oid_EmpOrNull { get { return new EmployeeOID.Operands(GetProperty(2), null, true); } }
            
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
            /// <summary>
            /// Copies relation, source and orNull into a new Operands, hands that copy to the
            /// filter delegate, and stores the returned filter on the copy, so the receiving
            /// instance is not modified and can be reused.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter) { Operands n = new Operands(relation, source, orNull); n.SetFilter(filter(n as Operands)); return n; }
            /// <summary>
            /// Same copy-then-modify pattern as WithFilter, applying the lock hint to the copy
            /// only.
            /// </summary>
            public Operands WithLock(TableLock lockHint) { Operands n = new Operands(relation, source, orNull); n.SetLockHint(lockHint); return n; }
		}
	}
}
