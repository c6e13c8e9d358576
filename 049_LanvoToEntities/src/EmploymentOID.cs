/*
 * Maps TSEmploymentOID rows, each holding employee, company and absence-schedule foreign keys plus
 * an employment number and an effective start date. Several other tables point at it through their
 * Oid_EmploymentId column. The forward relations to Company, EmployeeOID and Schedule reuse the
 * slots of their key columns. The reverse relations run the other way: the collection getters and
 * the ...ByOid_EmploymentId operands hand the child's Oid_EmploymentId operand to the base class,
 * with this entity's operands as the source. Queries and loads therefore walk from one
 * EmploymentOID to its Employment, external-id, planned-interval and resource-membership rows.
 */
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities 
{
	[DataTable("TSEmploymentOID")]
	public class EmploymentOID : DataEntity
	{
		/// <summary>
		/// Returns the shared Op, so every instance reports the same operands object.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		
		public static string CName_oid_EmploymentId { get { return "oid_EmploymentId"; } }
		/// <summary>
		/// The identity column is oid_EmploymentId, and Employment and EmploymentExternalId
		/// reference this entity through their fk_oid_EmploymentId columns.
		/// </summary>
		[DataColumn("oid_EmploymentId", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }
		
		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }
		
		public static string CName_fk_empId { get { return "fk_empId"; } }
		/// <summary>
		/// A non-nullable int whose declared foreign type is EmployeeOID; the Emp property below
		/// shares slot 2 with it.
		/// </summary>
		[DataColumn("fk_empId", 2, typeof(int), IsForeign = true, ForeignType = typeof(EmployeeOID))]
		public int EmpId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }
		
		public static string CName_fk_company { get { return "fk_company"; } }
		[DataColumn("fk_company", 3, typeof(int), IsForeign = true, ForeignType = typeof(Company))]
		public int CompanyId { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }
		
		public static string CName_fk_scheduleAbsence { get { return "fk_scheduleAbsence"; } }
		/// <summary>
		/// Non-nullable foreign key to Schedule, shared with ScheduleAbsence through slot 4.
		/// </summary>
		[DataColumn("fk_scheduleAbsence", 4, typeof(int), IsForeign = true, ForeignType = typeof(Schedule))]
		public int ScheduleAbsenceId { get { return GetValue<int>(4); } set { SetValue<int>(4, value); } }
		
		public static string CName_employmentNo { get { return "employmentNo"; } }
		[DataColumn("employmentNo", 5, typeof(string), MaxLength = 50)]
		public string EmploymentNo { get { return GetValue<string>(5); } set { SetValue<string>(5, value); } }
		
		public static string CName_effectiveStartDate { get { return "effectiveStartDate"; } }
		/// <summary>
		/// A nullable date held in an int? column and converted to and from DateTime? by the
		/// converter named in the attribute.
		/// </summary>
		[DataColumn("effectiveStartDate", 6, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? EffectiveStartDate { get { return GetConvertedValue<System.DateTime?>(6); } set { SetConvertedValue<System.DateTime?>(6, value); } }
		
		/// <summary>
		/// Company, Emp and ScheduleAbsence are backed by slots 3, 2 and 4, the same slots as
		/// CompanyId, EmpId and ScheduleAbsenceId.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Company Company { get { return GetRelatedValue<Company, Company.Operands>(3); } set { SetRelatedValue<Company>(3, value); } }
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public EmployeeOID Emp { get { return GetRelatedValue<EmployeeOID, EmployeeOID.Operands>(2); } set { SetRelatedValue<EmployeeOID>(2, value); } }
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Schedule ScheduleAbsence { get { return GetRelatedValue<Schedule, Schedule.Operands>(4); } set { SetRelatedValue<Schedule>(4, value); } }
		
		/// <summary>
		/// Child collection fetched by matching Employment's Oid_EmploymentId operand; unlike the
		/// forward relations above, no value slot of this entity is passed.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Employment> EmploymentByOid_EmploymentId { get { return GetRelatedValues<Employment, Employment.Operands>(Employment.Op.Oid_EmploymentId); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<EmploymentExternalId> EmploymentExternalIdByOid_EmploymentId { get { return GetRelatedValues<EmploymentExternalId, EmploymentExternalId.Operands>(EmploymentExternalId.Op.Oid_EmploymentId); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervalPeriod> PlannedIntervalPeriodByOid_EmploymentId { get { return GetRelatedValues<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands>(PlannedIntervalPeriod.Op.Oid_EmploymentId); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervals> PlannedIntervalsByOid_EmploymentId { get { return GetRelatedValues<PlannedIntervals, PlannedIntervals.Operands>(PlannedIntervals.Op.Oid_EmploymentId); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ResourceMembershipOID> ResourceMembershipOIDByOid_EmploymentId { get { return GetRelatedValues<ResourceMembershipOID, ResourceMembershipOID.Operands>(ResourceMembershipOID.Op.Oid_EmploymentId); } }
		
		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands
		{
			public Operands() : this(false)
			{
			}

			/// <summary>
			/// Called by the static Op initializer with true, marking that instance as the
			/// singleton.
			/// </summary>
			internal Operands(bool isSingleton) : base(typeof(EmploymentOID), isSingleton)
			{
			}

			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(EmploymentOID), relation, source, orNull)
			{
			}

			public override DataEntity CreateEntity()
			{
				return new EmploymentOID();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<EmploymentOID>();
			}

			public PropertyOperand EmpId { get { return GetProperty(2); } }
			public PropertyOperand CompanyId { get { return GetProperty(3); } }
			public PropertyOperand ScheduleAbsenceId { get { return GetProperty(4); } }
			public PropertyOperand EmploymentNo { get { return GetProperty(5); } }
			public PropertyOperand EffectiveStartDate { get { return GetProperty(6); } }
			/// <summary>
			/// Forward navigation from property 3 with a null source; the OrNull variant differs
			/// only in the orNull flag.
			/// </summary>
			public Company.Operands Company { get { return new Company.Operands(GetProperty(3), null, false); } }
			public Company.Operands CompanyOrNull { get { return new Company.Operands(GetProperty(3), null, true); } }
			public EmployeeOID.Operands Emp { get { return new EmployeeOID.Operands(GetProperty(2), null, false); } }
			public EmployeeOID.Operands EmpOrNull { get { return new EmployeeOID.Operands(GetProperty(2), null, true); } }
			public Schedule.Operands ScheduleAbsence { get { return new Schedule.Operands(GetProperty(4), null, false); } }
			public Schedule.Operands ScheduleAbsenceOrNull { get { return new Schedule.Operands(GetProperty(4), null, true); } }
			/// <summary>
			/// Reverse navigation passes the child's Oid_EmploymentId operand as the relation and
			/// this as the source. Forward navigation instead passes one of this entity's own
			/// properties and a null source.
			/// </summary>
			public Employment.Operands EmploymentByOid_EmploymentId { get { return new Employment.Operands(Employment.Op.Oid_EmploymentId, this, false); } }
			public Employment.Operands EmploymentOrNullByOid_EmploymentId { get { return new Employment.Operands(Employment.Op.Oid_EmploymentId, this, true); } }
			public EmploymentExternalId.Operands EmploymentExternalIdByOid_EmploymentId { get { return new EmploymentExternalId.Operands(EmploymentExternalId.Op.Oid_EmploymentId, this, false); } }
			public EmploymentExternalId.Operands EmploymentExternalIdOrNullByOid_EmploymentId { get { return new EmploymentExternalId.Operands(EmploymentExternalId.Op.Oid_EmploymentId, this, true); } }
			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodByOid_EmploymentId { get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.Oid_EmploymentId, this, false); } }
			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodOrNullByOid_EmploymentId { get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.Oid_EmploymentId, this, true); } }
			public PlannedIntervals.Operands PlannedIntervalsByOid_EmploymentId { get { return new PlannedIntervals.Operands(PlannedIntervals.Op.Oid_EmploymentId, this, false); } }
			public PlannedIntervals.Operands PlannedIntervalsOrNullByOid_EmploymentId { get { return new PlannedIntervals.Operands(PlannedIntervals.Op.Oid_EmploymentId, this, true); } }
			/// <summary>
			/// The same reverse pattern, reaching ResourceMembershipOID rows through their
			/// Oid_EmploymentId operand.
			/// </summary>
			public ResourceMembershipOID.Operands ResourceMembershipOIDByOid_EmploymentId { get { return new ResourceMembershipOID.Operands(ResourceMembershipOID.Op.Oid_EmploymentId, this, false); } }
			public ResourceMembershipOID.Operands ResourceMembershipOIDOrNullByOid_EmploymentId { get { return new ResourceMembershipOID.Operands(ResourceMembershipOID.Op.Oid_EmploymentId, this, true); } }
			public override EntityOperands Clone()
			{
				return new EmploymentOID.Operands(relation, source, orNull);
			}
			/// <summary>
			/// The filter delegate receives the new copy, and the filter it returns is stored on
			/// that copy, so this instance and Op stay unchanged.
			/// </summary>
			public EmploymentOID.Operands WithFilter(JoinFilter<EmploymentOID.Operands> filter)
			{
				var clone = new EmploymentOID.Operands(relation, source, orNull);
				clone.SetFilter(filter(clone));
				return clone;
			}

			/// <summary>
			/// Copies relation, source and orNull into a new instance before setting the lock hint.
			/// </summary>
			public EmploymentOID.Operands WithLock(TableLock lockHint)
			{
				var clone = new EmploymentOID.Operands(relation, source, orNull);
				clone.SetLockHint(lockHint);
				return clone;
			}
		}
	}
}
