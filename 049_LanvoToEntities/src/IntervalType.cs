namespace LanvoTo.Entities {
	using PRITANEX.Shared.Orm;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using PRITANEX.Shared.Converters;

	[DataTable("TSIntervalType")]
	public partial class IntervalType : DataEntity
	{
		/// <inheritdoc />
		protected override EntityOperands GetOperands()
		{
			// Returns the shared static singleton. To add a filter or lock hint, use WithFilter or
			// WithLock, which return new instances.
			return Op;
		}
		/// <summary>
		/// Identifier for property 'Id'
		/// </summary>
		public static string CName_pk_intervalType
		{
			// This string must stay equal to the DataColumn name on Id, which is
			// "pk_intervalType".
			get { return "pk_intervalType"; }
		}
		/// <summary>
		/// Primary key
		/// </summary>
		[DataColumn("pk_intervalType", 0, typeof(int?), IsIdentity=true)]
		public override int? Id
		{
			// Null until the database assigns the identity value. There is no setter.
			get { return GetValue<int?>(CIndex_pk_intervalType); }
		}

		/// <summary>
		/// Identifier for property 'RowVersion'
		/// </summary>
		public static string CName_rowVersion
		{
			get { return "rowVersion"; }
		}
		/// <summary>
		/// Row version for entity. Updated by triggers.
		/// </summary>
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
		public override int? RowVersion
		{
			get { return GetValue<int?>(CIndex_rowVersion); }
		}

		/// <summary>
		/// Identifier for property 'Name'
		/// </summary>
		public static string CName_name
		{
			get { return "name"; }
		}
		/// <summary>
		/// Description
		/// </summary>
		[DataColumn("name", 2, typeof(string),MaxLength=500L)]
		public string Name
		{
			get { return GetValue<string>(CIndex_name); }
			// The column is declared with MaxLength 500.
			set { SetValue<string>(CIndex_name, value); }
		}

		/// <summary>
		/// IntervalSubType
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<IntervalSubType> IntervalSubTypeByIntervalType
		{
			// Holds the subtypes whose non-nullable IntervalTypeId refers to this type.
			get { return GetRelatedValues<IntervalSubType, IntervalSubType.Operands>(IntervalSubType.Op.IntervalTypeId); }
		}
		
		/* Operands */
		
		/// <summary>
		/// Operands class referring to properties of type IntervalType
		/// </summary>
		#region OperandClass

		public class Operands : EntityOperands {
			/// <summary>
			/// Creates an instance of an IntervalType operands
			/// </summary>
			public Operands() : this(false) {
			}

			internal Operands(bool isSingleton) :
				base(typeof(IntervalType), isSingleton) {
			}

			/// <summary>
			/// Constructs a related operand of IntervalType
			/// </summary>
			/// <param name="relation">Relation given to this operand</param>
			/// <param name="source">Source for the operand</param>
			/// <param name="orNull">Should the operand result in entity or null if not found</param>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(IntervalType), relation, source, orNull) {
			}

			/// <inheritdoc />
			public override DataEntity CreateEntity() {
				return new IntervalType();
			}

			/// <inheritdoc />
			public override IRelatedCollection CreateRelatedCollection() {
				return new RelatedCollection<IntervalType>();
			}

			/// <summary>
			/// Property operand for property 'Name'
			/// </summary>
			public PropertyOperand Name {
				get { return GetProperty(IntervalType.CIndex_name); }
			}

			/// <summary>
			/// Operand collection of related entities created by IntervalSubType.IntervalType relation
			/// </summary>
			public IntervalSubType.Operands IntervalSubTypeByIntervalType {
				// Chains from this operand as the source. orNull is false here, while the OrNull
				// variant below passes true.
				get { return new IntervalSubType.Operands(IntervalSubType.Op.IntervalTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by IntervalSubType.IntervalType relation (may result in Null)
			/// </summary>
			public IntervalSubType.Operands IntervalSubTypeOrNullByIntervalType {
				get { return new IntervalSubType.Operands(IntervalSubType.Op.IntervalTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Creates a new instance of this class that is a deep-copy of this instance
			/// </summary>
			/// <returns></returns>
			public override EntityOperands Clone() {
				// Rebuilds from relation, source and orNull only. A filter or lock hint on this
				// instance is not passed to the constructor.
				return new IntervalType.Operands(relation, source, orNull);
			}

			/// <summary>
			/// Creates a new instance of this class with a filter set to ensure end-of-chain filtering
			/// </summary>
			/// <param name="filter">Filter operations on the operands</param>
			/// <returns></returns>
			public IntervalType.Operands WithFilter(JoinFilter<IntervalType.Operands> filter) {
				// The instance is created first so the delegate builds its filter against the
				// operands that will hold it. This instance is left unchanged.
				var newOperands = new IntervalType.Operands(relation, source, orNull);
				newOperands.SetFilter(filter(newOperands));
				return newOperands;
			}

			/// <summary>
			/// Creates a new instance of this class with a lockhint applied
			/// </summary>
			/// <param name="lockHint">Lock hint to apply to database access for this operand</param>
			/// <returns></returns>
			public IntervalType.Operands WithLock(TableLock lockHint) {
				// Returns a copy carrying the hint, so the shared Op singleton is never modified.
				var newOperands = new IntervalType.Operands(relation, source, orNull);
				newOperands.SetLockHint(lockHint);
				return newOperands;
			}
		}
		#endregion OperandClass

		/// <summary>
		/// Operand instance referring to properties of type IntervalType
		/// </summary>
		public static readonly IntervalType.Operands Op = new IntervalType.Operands(isSingleton: true);
	}
}
