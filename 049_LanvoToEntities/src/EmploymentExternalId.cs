/*
 * Maps TSEmploymentExternalId rows and provides matching query operands for them. Each row pairs
 * an ExternalSystem id and an ExternalId string of up to 50 characters with an EmploymentOID
 * reference. Values live in ordinal slots 0 to 4. The foreign key slots 2 and 4 are also read and
 * written as related objects through ExternalSystem and Oid_Employment. GetOperands returns the
 * shared Op, and the filtered and locked operands are built as copies.
 */
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities 
{
	[DataTable("TSEmploymentExternalId")]
	public class EmploymentExternalId : DataEntity, IExternalIdentifierEntity
	{
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		
		public static string CName_pk_map { get { return "pk_map"; } }
		[DataColumn("pk_map", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }
		
		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }
		
		public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }
		[DataColumn("fk_externalSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
		public int ExternalSystemId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }
		
		public static string CName_externalId { get { return "externalId"; } }
		/// <summary>
		/// The column attribute declares a 50-character limit for this value.
		/// </summary>
		[DataColumn("externalId", 3, typeof(string), MaxLength = 50)]
		public string ExternalId { get { return GetValue<string>(3); } set { SetValue<string>(3, value); } }
		
		public static string CName_fk_oid_EmploymentId { get { return "fk_oid_EmploymentId"; } }
		[DataColumn("fk_oid_EmploymentId", 4, typeof(int), IsForeign = true, ForeignType = typeof(EmploymentOID))]
		public int Oid_EmploymentId { get { return GetValue<int>(4); } set { SetValue<int>(4, value); } }
		
		/// <summary>
		/// Slot 4 backs both this related EmploymentOID and Oid_EmploymentId, so assigning either
		/// one targets the same slot.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public EmploymentOID Oid_Employment { get { return GetRelatedValue<EmploymentOID, EmploymentOID.Operands>(4); } set { SetRelatedValue<EmploymentOID>(4, value); } }
		
		/// <summary>
		/// Backed by slot 2, shared with ExternalSystemId.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ExternalSystem ExternalSystem { get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); } set { SetRelatedValue<ExternalSystem>(2, value); } }
		
		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands, IExternalIdentifierOperands
		{
			public Operands() : this(false)
			{
			}

			internal Operands(bool isSingleton) : base(typeof(EmploymentExternalId), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmploymentExternalId), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new EmploymentExternalId();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<EmploymentExternalId>();
			}
			
			public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
			public PropertyOperand ExternalId { get { return GetProperty(3); } }
			/// <summary>
			/// EmploymentOID passes this operand as the relation when it navigates to its
			/// EmploymentExternalId rows.
			/// </summary>
			public PropertyOperand Oid_EmploymentId { get { return GetProperty(4); } }
			public EmploymentOID.Operands Oid_Employment { get { return new EmploymentOID.Operands(GetProperty(4), null, false); } }
			public EmploymentOID.Operands Oid_EmploymentOrNull { get { return new EmploymentOID.Operands(GetProperty(4), null, true); } }
			/// <summary>
			/// Forward navigation starts from property 2 of this entity with a null source; the
			/// OrNull variant differs only in passing true for orNull.
			/// </summary>
			public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
			public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }
			public override EntityOperands Clone()
			{
				return new EmploymentExternalId.Operands(relation, source, orNull);
			}
			/// <summary>
			/// The filter delegate is called with the clone, and the filter it returns is set on
			/// that copy rather than on Op or on this instance.
			/// </summary>
			public EmploymentExternalId.Operands WithFilter(JoinFilter<EmploymentExternalId.Operands> filter)
			{
				var clone = new EmploymentExternalId.Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}

			/// <summary>
			/// Copies relation, source and orNull into a new instance before setting the lock hint.
			/// </summary>
			public EmploymentExternalId.Operands WithLock(TableLock lockHint)
			{
				var clone = new EmploymentExternalId.Operands(relation, source, orNull);
				clone.SetLockHint(lockHint);
				return clone;
			}
		}
	}
}
