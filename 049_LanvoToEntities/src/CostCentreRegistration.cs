/*
 * Maps rows of TSCostCentreRegistration, which tie an employee and an optional resource membership
 * to a start time and an optional end time, and supplies an Operands type for querying them. Plain
 * properties read and write numbered value slots. Emp and ResourceMembership go through slots 2
 * and 4, the same slots as EmpId and ResourceMembershipId, so each id and its related object
 * address one stored value. Unlike the reverse collections in the other entities, the Operands
 * join properties here point outward from this entity by way of its own foreign-key operands.
 */
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using System;

namespace LanvoTo.Entities
{
	[DataTableAttribute("TSCostCentreRegistration")]
	public class CostCentreRegistration : DataEntity 
	{
		protected override EntityOperands GetOperands() { return Op; }

		public static string CName_pk { get { return "pk"; } }
		[DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		public static string CName_fk_empId { get { return "fk_empId"; } }
		/// <summary>
		/// Required foreign key: the property is a plain int, so it cannot hold null, unlike
		/// ResourceMembershipId below.
		/// </summary>
		[DataColumnAttribute("fk_empId", 2, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
		public int EmpId
		{
			get { return GetValue<int>(2); }
			set { SetValue<int>(2, value); }
		}

		public static string CName_time { get { return "time"; } }
		/// <summary>
		/// The column is typed int while the property exposes a DateTime. GetConvertedValue and
		/// SetConvertedValue pass the value through NullableDateTimeConverter in each direction, so
		/// callers never see the stored int.
		/// </summary>
		[DataColumnAttribute("time", 3, typeof(int), ValueConverterType=typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public DateTime Time
		{
			get { return GetConvertedValue<DateTime>(3); }
			set { SetConvertedValue<DateTime>(3, value); }
		}

		public static string CName_fk_resourceMembershipId { get { return "fk_resourceMembershipId"; } }
		[DataColumnAttribute("fk_resourceMembershipId", 4, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
		public int? ResourceMembershipId
		{
			get { return GetValue<int?>(4); }
			set { SetValue<int?>(4, value); }
		}

		public static string CName_endtime { get { return "endtime"; } }
		/// <summary>
		/// Uses the same converter as Time, but here both the stored int and the exposed DateTime
		/// are nullable, and the column is marked IsNullable.
		/// </summary>
		[DataColumnAttribute("endtime", 5, typeof(int?), IsNullable = true, ValueConverterType=typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public DateTime? Endtime
		{
			get { return GetConvertedValue<DateTime?>(5); }
			set { SetConvertedValue<DateTime?>(5, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmployeeOID Emp
		{
			// Resolves the employee from slot 2, the slot EmpId reads. Setting either property
			// addresses that same slot.
			get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2); }
			set { SetRelatedValue<EmployeeOID>(2, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public ResourceMembershipOID ResourceMembership
		{
			get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(4); }
			set { SetRelatedValue<ResourceMembershipOID>(4, value); }
		}

		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands 
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(CostCentreRegistration), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(CostCentreRegistration), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new CostCentreRegistration(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<CostCentreRegistration>(); }

			public PropertyOperand EmpId { get { return GetProperty(2); } }
			public PropertyOperand Time { get { return GetProperty(3); } }
			public PropertyOperand ResourceMembershipId { get { return GetProperty(4); } }
			public PropertyOperand Endtime { get { return GetProperty(5); } }

			public EmployeeOID.Operands Emp
			{
				// Passes this entity's own EmpId operand as the relation and null as the source.
				// This is the reverse of the ...By... join properties on referenced entities,
				// which pass the far entity's key operand and this as the source.
				get { return new EmployeeOID.Operands(GetProperty(2), null, false); }
			}
			public EmployeeOID.Operands EmpOrNull
			{
				// Identical to Emp except that it passes true for orNull. ResourceMembershipOrNull
				// follows the same pattern for slot 4.
				get { return new EmployeeOID.Operands(GetProperty(2), null, true); }
			}
			public ResourceMembershipOID.Operands ResourceMembership
			{
				get { return new ResourceMembershipOID.Operands(GetProperty(4), null, false); }
			}
			public ResourceMembershipOID.Operands ResourceMembershipOrNull
			{
				get { return new ResourceMembershipOID.Operands(GetProperty(4), null, true); }
			}

			public override EntityOperands Clone() { return new CostCentreRegistration.Operands(relation, source, orNull); }

			public CostCentreRegistration.Operands WithFilter(JoinFilter<CostCentreRegistration.Operands> filter) 
			{ 
				var op = new CostCentreRegistration.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}
			public CostCentreRegistration.Operands WithLock(TableLock lockHint) 
			{ 
				var op = new CostCentreRegistration.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}


	}
}
