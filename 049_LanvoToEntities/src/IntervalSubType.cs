namespace LanvoTo.Entities {
	using PRITANEX.Shared.Orm;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using PRITANEX.Shared.Converters;

	/// <summary>
	/// Holds abstract an absence, overtidsuttak, tidkredit type
	/// </summary>
	[DataTable("TSIntervalSubType")]
	public partial class IntervalSubType : DataEntity
	{
		/// <inheritdoc />
		protected override EntityOperands GetOperands()
		{
			// Returns the shared static singleton rather than a fresh instance, so every entity of
			// this type hands out the same operand root. Callers that want to add a filter or lock
			// should go through WithFilter or WithLock, which build new instances and leave this
			// singleton as it is.
			return Op;
		}
		/// <summary>
		/// Identifier for property 'Id'
		/// </summary>
		public static string CName_pk_IntervalSubType
		{
			// This string must match the column name given in the DataColumn attribute on Id.
			// Renaming one without the other leaves them pointing at different columns.
			get { return "pk_IntervalSubType"; }
		}
		/// <summary>
		/// Primary key
		/// </summary>
		[DataColumn("pk_IntervalSubType", 0, typeof(int?), IsIdentity=true)]
		public override int? Id
		{
			// Nullable because the column is an identity; it stays null until the database assigns
			// a key. There is no setter, so the key cannot be assigned from code.
			get { return GetValue<int?>(CIndex_pk_IntervalSubType); }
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
			// There is no setter because, per the attribute, triggers maintain the value. The ORM
			// reads it as the row-version column, so code must not try to write it.
			get { return GetValue<int?>(CIndex_rowVersion); }
		}

		/// <summary>
		/// Identifier for property 'IntervalTypeId'
		/// </summary>
		public static string CName_fk_intervalType
		{
			get { return "fk_intervalType"; }
		}
		/// <summary>
		/// Foreign key for 'IntervalType'
		/// </summary>
		[DataColumn("fk_intervalType", 2, typeof(int), IsForeign = true, ForeignType=typeof(IntervalType))]
		public int IntervalTypeId
		{
			// This is a non-nullable int, so every subtype must belong to an interval type. An
			// unset value reads as 0 and does not mean "no type".
			get { return GetValue<int>(CIndex_fk_intervalType); }
			set { SetValue<int>(CIndex_fk_intervalType, value); }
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
		[DataColumn("name", 3, typeof(string),MaxLength=500L)]
		public string Name
		{
			get { return GetValue<string>(CIndex_name); }
			// The column is declared with MaxLength 500, so longer names do not fit the column.
			set { SetValue<string>(CIndex_name, value); }
		}

		/// <summary>
		/// IntervalType
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntervalType IntervalType
		{
			// Reads and writes go through the same column index as IntervalTypeId. Assigning a
			// related IntervalType is therefore tied to the foreign key value and is not stored
			// separately.
			get { return GetRelatedValue<IntervalType, IntervalType.Operands>(CIndex_fk_intervalType); }
			set { SetRelatedValue<IntervalType>(CIndex_fk_intervalType, value); }
		}

		/// <summary>
		/// RalnerelInstance2IntervalSubType
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<RalnerelInstance2IntervalSubType> RalnerelInstance2IntervalSubTypeByIntervalSubType
		{
			// Filters by the IntervalSubTypeId operand on the other entity's shared Op singleton.
			// Each related collection below follows the same pattern, each using its own
			// foreign-key operand.
			get { return GetRelatedValues<RalnerelInstance2IntervalSubType, RalnerelInstance2IntervalSubType.Operands>(RalnerelInstance2IntervalSubType.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// RalnerelIntervalRule
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<RalnerelIntervalRule> RalnerelIntervalRuleByIntervalSubType
		{
			get { return GetRelatedValues<RalnerelIntervalRule, RalnerelIntervalRule.Operands>(RalnerelIntervalRule.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// CalcEngine2IntervalSubType
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<CalcEngine2IntervalSubType> CalcEngine2IntervalSubTypeByIntervalSubType
		{
			get { return GetRelatedValues<CalcEngine2IntervalSubType, CalcEngine2IntervalSubType.Operands>(CalcEngine2IntervalSubType.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// Contract2IntervalSubType
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Contract2IntervalSubType> Contract2IntervalSubTypeByIntervalSubType
		{
			get { return GetRelatedValues<Contract2IntervalSubType, Contract2IntervalSubType.Operands>(Contract2IntervalSubType.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// ImportScheduleInterval
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ImportScheduleInterval> ImportScheduleIntervalByIntervalSubType
		{
			get { return GetRelatedValues<ImportScheduleInterval, ImportScheduleInterval.Operands>(ImportScheduleInterval.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// PlannedIntervalPeriod
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervalPeriod> PlannedIntervalPeriodByCurrentAttendanceInterval
		{
			// PlannedIntervalPeriod points at this type through two different foreign keys. This
			// collection follows CurrentAttendanceIntervalId, and the next one follows
			// ExpectedAttendanceIntervalId, so the same period can turn up in both.
			get { return GetRelatedValues<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands>(PlannedIntervalPeriod.Op.CurrentAttendanceIntervalId); }
		}

		/// <summary>
		/// PlannedIntervalPeriod
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervalPeriod> PlannedIntervalPeriodByExpectedAttendanceInterval
		{
			get { return GetRelatedValues<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands>(PlannedIntervalPeriod.Op.ExpectedAttendanceIntervalId); }
		}

		/// <summary>
		/// PlannedIntervals
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PlannedIntervals> PlannedIntervalsByIntervalSubType
		{
			get { return GetRelatedValues<PlannedIntervals, PlannedIntervals.Operands>(PlannedIntervals.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// RegistrationReason
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<RegistrationReason> RegistrationReasonByIntervalSubType
		{
			get { return GetRelatedValues<RegistrationReason, RegistrationReason.Operands>(RegistrationReason.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// ResultingIntervals
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ResultingIntervals> ResultingIntervalsByIntervalSubType
		{
			get { return GetRelatedValues<ResultingIntervals, ResultingIntervals.Operands>(ResultingIntervals.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// ScheduleEntry
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ScheduleEntry> ScheduleEntryByIntervalSubType
		{
			get { return GetRelatedValues<ScheduleEntry, ScheduleEntry.Operands>(ScheduleEntry.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// ScheduleIntervalType2IntervalSubType
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ScheduleIntervalType2IntervalSubType> ScheduleIntervalType2IntervalSubTypeByIntervalSubType
		{
			get { return GetRelatedValues<ScheduleIntervalType2IntervalSubType, ScheduleIntervalType2IntervalSubType.Operands>(ScheduleIntervalType2IntervalSubType.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// TimePlanFavoriteInterval
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<TimePlanFavoriteInterval> TimePlanFavoriteIntervalByIntervalSubType
		{
			get { return GetRelatedValues<TimePlanFavoriteInterval, TimePlanFavoriteInterval.Operands>(TimePlanFavoriteInterval.Op.IntervalSubTypeId); }
		}

		/// <summary>
		/// TimePlanInterval
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<TimePlanInterval> TimePlanIntervalByIntervalSubType
		{
			get { return GetRelatedValues<TimePlanInterval, TimePlanInterval.Operands>(TimePlanInterval.Op.IntervalSubTypeId); }
		}
		
		/* Operands */
		
		/// <summary>
		/// Operands class referring to properties of type IntervalSubType
		/// </summary>
		#region OperandClass

		public class Operands : EntityOperands {
			/// <summary>
			/// Creates an instance of an IntervalSubType operands
			/// </summary>
			public Operands() : this(false) {
			}

			/// <summary>
			/// Internal so that only the static Op field can create the singleton. Outside code
			/// uses the public constructors, which always pass false.
			/// </summary>
			internal Operands(bool isSingleton) :
				base(typeof(IntervalSubType), isSingleton) {
			}

			/// <summary>
			/// Constructs a related operand of IntervalSubType
			/// </summary>
			/// <param name="relation">Relation given to this operand</param>
			/// <param name="source">Source for the operand</param>
			/// <param name="orNull">Should the operand result in entity or null if not found</param>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(IntervalSubType), relation, source, orNull) {
			}

			/// <inheritdoc />
			public override DataEntity CreateEntity() {
				return new IntervalSubType();
			}

			/// <inheritdoc />
			public override IRelatedCollection CreateRelatedCollection() {
				return new RelatedCollection<IntervalSubType>();
			}

			/// <summary>
			/// Property operand for property 'IntervalTypeId'
			/// </summary>
			public PropertyOperand IntervalTypeId {
				get { return GetProperty(IntervalSubType.CIndex_fk_intervalType); }
			}

			/// <summary>
			/// Property operand for property 'Name'
			/// </summary>
			public PropertyOperand Name {
				get { return GetProperty(IntervalSubType.CIndex_name); }
			}

			/// <summary>
			/// Operand for related entity
			/// </summary>
			public IntervalType.Operands IntervalType {
				// Builds a new operand on every access, joined through the fk_intervalType column.
				// The source is null, so the join starts from this operand's property. With orNull
				// false, the join yields the entity; the OrNull variant below passes true so it
				// can yield null when no row is found.
				get { return new IntervalType.Operands(GetProperty(IntervalSubType.CIndex_fk_intervalType), null, orNull: false); }
			}

			/// <summary>
			/// Operand for related entity (may result in Null)
			/// </summary>
			public IntervalType.Operands IntervalTypeOrNull {
				get { return new IntervalType.Operands(GetProperty(IntervalSubType.CIndex_fk_intervalType), null, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by RalnerelInstance2IntervalSubType.IntervalSubType relation
			/// </summary>
			public RalnerelInstance2IntervalSubType.Operands RalnerelInstance2IntervalSubTypeByIntervalSubType {
				// Passes this as the source so the join chains from the current operand, which may
				// itself be filtered or locked. That is different from the null source used for
				// the single related IntervalType.
				get { return new RalnerelInstance2IntervalSubType.Operands(RalnerelInstance2IntervalSubType.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by RalnerelInstance2IntervalSubType.IntervalSubType relation (may result in Null)
			/// </summary>
			public RalnerelInstance2IntervalSubType.Operands RalnerelInstance2IntervalSubTypeOrNullByIntervalSubType {
				get { return new RalnerelInstance2IntervalSubType.Operands(RalnerelInstance2IntervalSubType.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by RalnerelIntervalRule.IntervalSubType relation
			/// </summary>
			public RalnerelIntervalRule.Operands RalnerelIntervalRuleByIntervalSubType {
				get { return new RalnerelIntervalRule.Operands(RalnerelIntervalRule.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by RalnerelIntervalRule.IntervalSubType relation (may result in Null)
			/// </summary>
			public RalnerelIntervalRule.Operands RalnerelIntervalRuleOrNullByIntervalSubType {
				get { return new RalnerelIntervalRule.Operands(RalnerelIntervalRule.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by CalcEngine2IntervalSubType.IntervalSubType relation
			/// </summary>
			public CalcEngine2IntervalSubType.Operands CalcEngine2IntervalSubTypeByIntervalSubType {
				get { return new CalcEngine2IntervalSubType.Operands(CalcEngine2IntervalSubType.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by CalcEngine2IntervalSubType.IntervalSubType relation (may result in Null)
			/// </summary>
			public CalcEngine2IntervalSubType.Operands CalcEngine2IntervalSubTypeOrNullByIntervalSubType {
				get { return new CalcEngine2IntervalSubType.Operands(CalcEngine2IntervalSubType.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by Contract2IntervalSubType.IntervalSubType relation
			/// </summary>
			public Contract2IntervalSubType.Operands Contract2IntervalSubTypeByIntervalSubType {
				get { return new Contract2IntervalSubType.Operands(Contract2IntervalSubType.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by Contract2IntervalSubType.IntervalSubType relation (may result in Null)
			/// </summary>
			public Contract2IntervalSubType.Operands Contract2IntervalSubTypeOrNullByIntervalSubType {
				get { return new Contract2IntervalSubType.Operands(Contract2IntervalSubType.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by ImportScheduleInterval.IntervalSubType relation
			/// </summary>
			public ImportScheduleInterval.Operands ImportScheduleIntervalByIntervalSubType {
				get { return new ImportScheduleInterval.Operands(ImportScheduleInterval.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by ImportScheduleInterval.IntervalSubType relation (may result in Null)
			/// </summary>
			public ImportScheduleInterval.Operands ImportScheduleIntervalOrNullByIntervalSubType {
				get { return new ImportScheduleInterval.Operands(ImportScheduleInterval.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by PlannedIntervalPeriod.CurrentAttendanceInterval relation
			/// </summary>
			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodByCurrentAttendanceInterval {
				get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.CurrentAttendanceIntervalId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by PlannedIntervalPeriod.CurrentAttendanceInterval relation (may result in Null)
			/// </summary>
			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodOrNullByCurrentAttendanceInterval {
				get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.CurrentAttendanceIntervalId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by PlannedIntervalPeriod.ExpectedAttendanceInterval relation
			/// </summary>
			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodByExpectedAttendanceInterval {
				get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.ExpectedAttendanceIntervalId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by PlannedIntervalPeriod.ExpectedAttendanceInterval relation (may result in Null)
			/// </summary>
			public PlannedIntervalPeriod.Operands PlannedIntervalPeriodOrNullByExpectedAttendanceInterval {
				get { return new PlannedIntervalPeriod.Operands(PlannedIntervalPeriod.Op.ExpectedAttendanceIntervalId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by PlannedIntervals.IntervalSubType relation
			/// </summary>
			public PlannedIntervals.Operands PlannedIntervalsByIntervalSubType {
				get { return new PlannedIntervals.Operands(PlannedIntervals.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by PlannedIntervals.IntervalSubType relation (may result in Null)
			/// </summary>
			public PlannedIntervals.Operands PlannedIntervalsOrNullByIntervalSubType {
				get { return new PlannedIntervals.Operands(PlannedIntervals.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by RegistrationReason.IntervalSubType relation
			/// </summary>
			public RegistrationReason.Operands RegistrationReasonByIntervalSubType {
				get { return new RegistrationReason.Operands(RegistrationReason.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by RegistrationReason.IntervalSubType relation (may result in Null)
			/// </summary>
			public RegistrationReason.Operands RegistrationReasonOrNullByIntervalSubType {
				get { return new RegistrationReason.Operands(RegistrationReason.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by ResultingIntervals.IntervalSubType relation
			/// </summary>
			public ResultingIntervals.Operands ResultingIntervalsByIntervalSubType {
				get { return new ResultingIntervals.Operands(ResultingIntervals.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by ResultingIntervals.IntervalSubType relation (may result in Null)
			/// </summary>
			public ResultingIntervals.Operands ResultingIntervalsOrNullByIntervalSubType {
				get { return new ResultingIntervals.Operands(ResultingIntervals.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by ScheduleEntry.IntervalSubType relation
			/// </summary>
			public ScheduleEntry.Operands ScheduleEntryByIntervalSubType {
				get { return new ScheduleEntry.Operands(ScheduleEntry.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by ScheduleEntry.IntervalSubType relation (may result in Null)
			/// </summary>
			public ScheduleEntry.Operands ScheduleEntryOrNullByIntervalSubType {
				get { return new ScheduleEntry.Operands(ScheduleEntry.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by ScheduleIntervalType2IntervalSubType.IntervalSubType relation
			/// </summary>
			public ScheduleIntervalType2IntervalSubType.Operands ScheduleIntervalType2IntervalSubTypeByIntervalSubType {
				get { return new ScheduleIntervalType2IntervalSubType.Operands(ScheduleIntervalType2IntervalSubType.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by ScheduleIntervalType2IntervalSubType.IntervalSubType relation (may result in Null)
			/// </summary>
			public ScheduleIntervalType2IntervalSubType.Operands ScheduleIntervalType2IntervalSubTypeOrNullByIntervalSubType {
				get { return new ScheduleIntervalType2IntervalSubType.Operands(ScheduleIntervalType2IntervalSubType.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by TimePlanFavoriteInterval.IntervalSubType relation
			/// </summary>
			public TimePlanFavoriteInterval.Operands TimePlanFavoriteIntervalByIntervalSubType {
				get { return new TimePlanFavoriteInterval.Operands(TimePlanFavoriteInterval.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by TimePlanFavoriteInterval.IntervalSubType relation (may result in Null)
			/// </summary>
			public TimePlanFavoriteInterval.Operands TimePlanFavoriteIntervalOrNullByIntervalSubType {
				get { return new TimePlanFavoriteInterval.Operands(TimePlanFavoriteInterval.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Operand collection of related entities created by TimePlanInterval.IntervalSubType relation
			/// </summary>
			public TimePlanInterval.Operands TimePlanIntervalByIntervalSubType {
				get { return new TimePlanInterval.Operands(TimePlanInterval.Op.IntervalSubTypeId, this, orNull: false); }
			}

			/// <summary>
			/// Operand collection of related entities created by TimePlanInterval.IntervalSubType relation (may result in Null)
			/// </summary>
			public TimePlanInterval.Operands TimePlanIntervalOrNullByIntervalSubType {
				get { return new TimePlanInterval.Operands(TimePlanInterval.Op.IntervalSubTypeId, this, orNull: true); }
			}

			/// <summary>
			/// Creates a new instance of this class that is a deep-copy of this instance
			/// </summary>
			/// <returns></returns>
			public override EntityOperands Clone() {
				// Copies only relation, source and orNull. Any filter or lock hint set on this
				// instance is not carried over by this constructor call.
				return new IntervalSubType.Operands(relation, source, orNull);
			}

			/// <summary>
			/// Creates a new instance of this class with a filter set to ensure end-of-chain filtering
			/// </summary>
			/// <param name="filter">Filter operations on the operands</param>
			/// <returns></returns>
			public IntervalSubType.Operands WithFilter(JoinFilter<IntervalSubType.Operands> filter) {
				// The new operands are created before the filter delegate runs, because the
				// delegate must build its conditions against the instance that will carry them.
				// The original instance, including the shared Op singleton, keeps its own state.
				var newOperands = new IntervalSubType.Operands(relation, source, orNull);
				newOperands.SetFilter(filter(newOperands));
				return newOperands;
			}

			/// <summary>
			/// Creates a new instance of this class with a lockhint applied
			/// </summary>
			/// <param name="lockHint">Lock hint to apply to database access for this operand</param>
			/// <returns></returns>
			public IntervalSubType.Operands WithLock(TableLock lockHint) {
				// Works on a fresh instance so the lock hint does not leak into the shared Op
				// singleton or into other queries that use this instance.
				var newOperands = new IntervalSubType.Operands(relation, source, orNull);
				newOperands.SetLockHint(lockHint);
				return newOperands;
			}
		}
		#endregion OperandClass

		/// <summary>
		/// Operand instance referring to properties of type IntervalSubType
		/// </summary>
		public static readonly IntervalSubType.Operands Op = new IntervalSubType.Operands(isSingleton: true);
	}
}
