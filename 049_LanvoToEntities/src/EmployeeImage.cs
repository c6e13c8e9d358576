/*
 * Maps rows of TSEmployeeImage to an entity holding one binary image column beside the usual pk
 * and rowVersion. Op serves as the shared operand metadata returned by GetOperands. The entity
 * stores no key to another table. Instead, its EmployeeOIDByImage collection and its operand joins
 * are both built from EmployeeOID's ImageId operand, pointing back at this table.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
	// Database table TSEmployeeImage

	[DataTable("TSEmployeeImage")]
	public class EmployeeImage : DataEntity
	{
        /// <summary>
        /// Singleton metadata instance, created through the internal constructor and returned by
        /// GetOperands.
        /// </summary>
        public static readonly Operands Op = new Operands(true);

		//---------------------------------------------------------------------
		// Static metadata and get/set methods for each column

		protected override EntityOperands GetOperands() { return Op; }

public EmployeeImage() { }

        //---------------------------------------------------------------------
        // Database column: pk

        public static string CName_pk { get { return "pk"; } }
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        //---------------------------------------------------------------------
        // Database column: rowVersion

        public static string CName_rowVersion { get { return "rowVersion"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        //---------------------------------------------------------------------
        // Database column: image

        public static string CName_image { get { return "image"; } }
        /// <summary>
        /// MaxLength equals int.MaxValue (2147483647), and unlike the history table's string
        /// columns this one is not flagged IsNullable.
        /// </summary>
        [DataColumn("image", 2, typeof(byte[]), MaxLength = 2147483647L)]
        public byte[] Image { get { return GetValue<byte[]>(2); } set { SetValue<byte[]>(2, value); } }

        //---------------------------------------------------------------------
        // Joins

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IRelatedCollection<EmployeeOID> EmployeeOIDByImage { get { return GetRelatedValues<EmployeeOID, EmployeeOID.Operands>(EmployeeOID.Op.ImageId); } }

        //---------------------------------------------------------------------
        // Operand class

		public class Operands : EntityOperands
		{
			public Operands() : this(false)
			{
			}

            internal Operands(bool isSingleton) : base(typeof(EmployeeImage), isSingleton) { }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmployeeImage), relation, source, orNull) { }
            public override DataEntity CreateEntity() { return new EmployeeImage(); }
            public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<EmployeeImage>(); }
            public PropertyOperand Image { get { return GetProperty(2); } }
            /// <summary>
            /// The relation is EmployeeOID's ImageId operand and the source is this instance,
            /// unlike EmployeeHistory's Oid_Emp, which passes a null source. The OrNull variant
            /// below differs only in passing orNull true.
            /// </summary>
            public EmployeeOID.Operands EmployeeOIDByImage { get { return new EmployeeOID.Operands(EmployeeOID.Op.ImageId, this, false); } }
            public EmployeeOID.Operands EmployeeOIDOrNullByImage { get { return new EmployeeOID.Operands(EmployeeOID.Op.ImageId, this, true); } }
            
            public override EntityOperands Clone() { return new Operands(relation, source, orNull); }
            /// <summary>
            /// Copies relation, source and orNull into a new Operands before applying the filter,
            /// and WithLock does the same for the lock hint, so the receiver keeps its own state.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter) { Operands n = new Operands(relation, source, orNull); n.SetFilter(filter(n as Operands)); return n; }
            public Operands WithLock(TableLock lockHint) { Operands n = new Operands(relation, source, orNull); n.SetLockHint(lockHint); return n; }
		}
	}
}
