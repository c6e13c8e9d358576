/*
 * Maps table TSPlannedIntervalPeriod to an entity with From and To times, a required employment
 * key, and an optional resource membership key. It also holds current and expected attendance
 * fields, each of which can point to an IntervalSubType. Entity properties and the nested Operands
 * share column ordinals 0 to 14, so a query written with Op.From addresses the same column,
 * ordinal 3, that the From property reads. Each of the four foreign-key columns gets a
 * related-entity property and a pair of relation operands. GetOperands hands every entity the
 * static singleton Op, while relation, filter and lock operands are fresh instances.
 */
#pragma warning disable 1591

namespace LanvoTo.Entities
{
	// Mapped to table "TSPlannedIntervalPeriod"
	[global::PRITANEX.Shared.Orm.DataTableAttribute("TSPlannedIntervalPeriod")]
	public  class PlannedIntervalPeriod: global::PRITANEX.Shared.Orm.DataEntity
	{

		/// <summary>
		/// Returns the shared static Op for every instance, not a per-entity copy.
		/// </summary>
		protected override global::PRITANEX.Shared.Orm.EntityOperands GetOperands() { return Op; }
		/// <summary>
		/// This is the only instance created through the internal constructor with isSingleton
		/// true. The new modifier hides the base member so the field is typed to this Operands
		/// class.
		/// </summary>
		public static new readonly LanvoTo.Entities.PlannedIntervalPeriod.Operands Op = new LanvoTo.Entities.PlannedIntervalPeriod.Operands(true);
		/// <summary>
		/// Has the same shape as the other entity operands, plus IHistoryOperands in its base list,
		/// so instances can be passed wherever that interface is expected.
		/// </summary>
		public class Operands : global::PRITANEX.Shared.Orm.EntityOperands, IHistoryOperands
		{

            /// <summary>
            /// Public construction gives a non-singleton instance.
            /// </summary>
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(PlannedIntervalPeriod), isSingleton) { }
            /// <summary>
            /// Clone, WithFilter and WithLock use this relation constructor, passing relation,
            /// source and orNull through unchanged.
            /// </summary>
            public Operands(global::PRITANEX.Shared.Orm.PropertyOperand relation, global::PRITANEX.Shared.Orm.EntityOperands source, bool orNull) : base(typeof(PlannedIntervalPeriod), relation, source, orNull) { }
            
            public override global::PRITANEX.Shared.Orm.DataEntity CreateEntity()
            {
                // Returns a new, empty PlannedIntervalPeriod for callers of the base CreateEntity.
                return new PlannedIntervalPeriod();
            }
            
            public override global::PRITANEX.Shared.Orm.IRelatedCollection CreateRelatedCollection()
            {
                return new global::PRITANEX.Shared.Orm.RelatedCollection<PlannedIntervalPeriod>();
            }

			// Property operands
			public global::PRITANEX.Shared.Orm.PropertyOperand Oid_ResourceMembershipId { get { return GetProperty( 2); } }
			/// <summary>
			/// Each index here is the ordinal in the matching DataColumnAttribute below. So Op.From
			/// is GetProperty(3), and the From property reads GetConvertedValue(3).
			/// </summary>
			public global::PRITANEX.Shared.Orm.PropertyOperand From { get { return GetProperty( 3); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand To { get { return GetProperty( 4); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand Oid_EmploymentId { get { return GetProperty( 5); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand ExpiresAt { get { return GetProperty( 6); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand State { get { return GetProperty( 7); } }
			/// <summary>
			/// LastRegistrationTime has no converter on its column, so unlike the other time-named
			/// columns its operand and property deal in a plain int?.
			/// </summary>
			public global::PRITANEX.Shared.Orm.PropertyOperand LastRegistrationTime { get { return GetProperty( 8); } }
			/// <summary>
			/// Direction and the two attendance statuses at ordinals 9, 10 and 13 are non-nullable
			/// int columns.
			/// </summary>
			public global::PRITANEX.Shared.Orm.PropertyOperand LastRegistrationDirection { get { return GetProperty( 9); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand CurrentAttendanceStatus { get { return GetProperty(10); } }
			/// <summary>
			/// The interval ids at 11 and 14 both point at IntervalSubType, and each has its own
			/// relation operand pair further down.
			/// </summary>
			public global::PRITANEX.Shared.Orm.PropertyOperand CurrentAttendanceIntervalId { get { return GetProperty(11); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand ExpectedAttendanceChange { get { return GetProperty(12); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand ExpectedAttendanceStatus { get { return GetProperty(13); } }
			public global::PRITANEX.Shared.Orm.PropertyOperand ExpectedAttendanceIntervalId { get { return GetProperty(14); } }

			// Relation operands
			public LanvoTo.Entities.EmploymentOID.Operands Oid_Employment { get { return new LanvoTo.Entities.EmploymentOID.Operands(GetProperty(5), null, false); } }
			/// <summary>
			/// Every relation operand in this block passes null as source and differs from its
			/// OrNull twin only in the orNull flag. Oid_Employment and Oid_EmploymentOrNull follow
			/// ordinal 5.
			/// </summary>
			public LanvoTo.Entities.EmploymentOID.Operands Oid_EmploymentOrNull { get { return new LanvoTo.Entities.EmploymentOID.Operands(GetProperty(5), null, true); } }
			/// <summary>
			/// CurrentAttendanceInterval and ExpectedAttendanceInterval build IntervalSubType
			/// operands over different ordinals, 11 and 14, so joins through the two stay separate
			/// even though they reach the same entity type.
			/// </summary>
			public LanvoTo.Entities.IntervalSubType.Operands CurrentAttendanceInterval { get { return new LanvoTo.Entities.IntervalSubType.Operands(GetProperty(11), null, false); } }
			public LanvoTo.Entities.IntervalSubType.Operands CurrentAttendanceIntervalOrNull { get { return new LanvoTo.Entities.IntervalSubType.Operands(GetProperty(11), null, true); } }
			public LanvoTo.Entities.IntervalSubType.Operands ExpectedAttendanceInterval { get { return new LanvoTo.Entities.IntervalSubType.Operands(GetProperty(14), null, false); } }
			public LanvoTo.Entities.IntervalSubType.Operands ExpectedAttendanceIntervalOrNull { get { return new LanvoTo.Entities.IntervalSubType.Operands(GetProperty(14), null, true); } }
			/// <summary>
			/// Oid_ResourceMembership follows ordinal 2, a nullable key column, even though its id
			/// operand is listed first above.
			/// </summary>
			public LanvoTo.Entities.ResourceMembershipOID.Operands Oid_ResourceMembership { get { return new LanvoTo.Entities.ResourceMembershipOID.Operands(GetProperty(2), null, false); } }
			public LanvoTo.Entities.ResourceMembershipOID.Operands Oid_ResourceMembershipOrNull { get { return new LanvoTo.Entities.ResourceMembershipOID.Operands(GetProperty(2), null, true); } }
			/// <summary>
			/// Copies only relation, source and orNull into the new instance.
			/// </summary>
			public override global::PRITANEX.Shared.Orm.EntityOperands Clone() { return new Operands(relation, source, orNull); }


            // Filter creates a new Operands instance.
            // Only this instance and future join-chains can use the filter.
			new public Operands WithFilter(global::PRITANEX.Shared.Orm.JoinFilter<Operands> filter)
			{
                // Built from relation, source and orNull alone, so this method leaves the instance
                // it is called on, including the shared Op, unchanged.
                var newOps = new Operands(relation, source, orNull);
                // The delegate receives the new instance, so the operands it uses for the
                // condition belong to that copy.
                newOps.SetFilter(filter(newOps));
                return newOps;
            }

			// LockHint creates a new Operands instance.
			new public Operands WithLock(global::PRITANEX.Shared.Orm.TableLock lockHint)
			{
                // As in WithFilter, the lock hint is set on a new instance, not on this one.
                var newOps = new Operands(relation, source, orNull);
                newOps.SetLockHint(lockHint);
                return newOps;
            }
		}

		// Mapped to column "pk_plannedIntervalPeriod"
		public static string CName_pk_plannedIntervalPeriod { get { return "pk_plannedIntervalPeriod"; } }
		/// <summary>
		/// The identity column here is named pk_plannedIntervalPeriod rather than pk, and
		/// CName_pk_plannedIntervalPeriod returns that name. Id has no setter.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("pk_plannedIntervalPeriod", 0, typeof(int?),IsIdentity=true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		// Mapped to column "rowVersion"
		public static string CName_rowVersion { get { return "rowVersion"; } }
		/// <summary>
		/// Row version at ordinal 1 is read-only on the entity.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("rowVersion", 1, typeof(int?),IsRowVersion=true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		// Mapped to column "fk_oid_ResourceMembershipId"
		public static string CName_fk_oid_ResourceMembershipId { get { return "fk_oid_ResourceMembershipId"; } }
		/// <summary>
		/// Nullable foreign key to ResourceMembershipOID at ordinal 2. The Oid_ResourceMembership
		/// property at the end of the class resolves through it.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_oid_ResourceMembershipId", 2, typeof(int?),IsNullable=true,IsForeign=true, ForeignType=typeof(ResourceMembershipOID))]
		public int? Oid_ResourceMembershipId { get { return GetValue<int?>(2); } set { SetValue<int?>(2, value); } }

		// Mapped to column "from"
		public static string CName_from { get { return "from"; } }
		/// <summary>
		/// From and To are int columns without IsNullable, exposed as non-nullable DateTime through
		/// NullableDateTimeConverter.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("from", 3, typeof(int),ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime From { get { return GetConvertedValue<System.DateTime>(3); } set { SetConvertedValue(3, value); } }

		// Mapped to column "to"
		public static string CName_to { get { return "to"; } }
		/// <summary>
		/// To uses the same converter and storage as From. Nothing in this class checks how To
		/// relates to From.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("to", 4, typeof(int),ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime To { get { return GetConvertedValue<System.DateTime>(4); } set { SetConvertedValue(4, value); } }

		// Mapped to column "fk_oid_EmploymentId"
		public static string CName_fk_oid_EmploymentId { get { return "fk_oid_EmploymentId"; } }
		/// <summary>
		/// Foreign key to EmploymentOID at ordinal 5. Of the four foreign keys in this class, it is
		/// the only non-nullable one.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_oid_EmploymentId", 5, typeof(int),IsForeign=true, ForeignType=typeof(EmploymentOID))]
		public int Oid_EmploymentId { get { return GetValue<int>(5); } set { SetValue<int>(5, value); } }

		// Mapped to column "expiresAt"
		public static string CName_expiresAt { get { return "expiresAt"; } }
		/// <summary>
		/// Optional expiry time, stored as an int? column and exposed as DateTime? through the
		/// converter.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("expiresAt", 6, typeof(int?),IsNullable=true,ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? ExpiresAt { get { return GetConvertedValue<System.DateTime?>(6); } set { SetConvertedValue(6, value); } }

		// Mapped to column "state"
		public static string CName_state { get { return "state"; } }
		/// <summary>
		/// Nullable text column with no structure enforced by this class.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("state", 7, typeof(string),IsNullable=true,MaxLength=1073741823)]
		public string State { get { return GetValue<string>(7); } set { SetValue<string>(7, value); } }

		// Mapped to column "lastRegistrationTime"
		public static string CName_lastRegistrationTime { get { return "lastRegistrationTime"; } }
		/// <summary>
		/// Has the same int? storage as the converted time columns but no ValueConverterType, so
		/// the property uses GetValue&lt;int?&gt; instead of GetConvertedValue.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("lastRegistrationTime", 8, typeof(int?),IsNullable=true)]
		public int? LastRegistrationTime { get { return GetValue<int?>(8); } set { SetValue<int?>(8, value); } }

		// Mapped to column "lastRegistrationDirection"
		public static string CName_lastRegistrationDirection { get { return "lastRegistrationDirection"; } }
		/// <summary>
		/// A non-nullable int; this class does not define what its values mean.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("lastRegistrationDirection", 9, typeof(int))]
		public int LastRegistrationDirection { get { return GetValue<int>(9); } set { SetValue<int>(9, value); } }

		// Mapped to column "currentAttendanceStatus"
		public static string CName_currentAttendanceStatus { get { return "currentAttendanceStatus"; } }
		/// <summary>
		/// Pairs with CurrentAttendanceIntervalId at ordinal 11. They are separate columns with
		/// separate setters, and nothing here keeps them in step.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("currentAttendanceStatus", 10, typeof(int))]
		public int CurrentAttendanceStatus { get { return GetValue<int>(10); } set { SetValue<int>(10, value); } }

		// Mapped to column "fk_currentAttendanceInterval"
		public static string CName_fk_currentAttendanceInterval { get { return "fk_currentAttendanceInterval"; } }
		/// <summary>
		/// Nullable foreign key to IntervalSubType, read by the CurrentAttendanceInterval property.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_currentAttendanceInterval", 11, typeof(int?),IsNullable=true,IsForeign=true, ForeignType=typeof(IntervalSubType))]
		public int? CurrentAttendanceIntervalId { get { return GetValue<int?>(11); } set { SetValue<int?>(11, value); } }

		// Mapped to column "expectedAttendanceChange"
		public static string CName_expectedAttendanceChange { get { return "expectedAttendanceChange"; } }
		/// <summary>
		/// Nullable time of the expected change, converted from int? to DateTime? like ExpiresAt.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("expectedAttendanceChange", 12, typeof(int?),IsNullable=true,ValueConverterType = typeof(global::PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? ExpectedAttendanceChange { get { return GetConvertedValue<System.DateTime?>(12); } set { SetConvertedValue(12, value); } }

		// Mapped to column "expectedAttendanceStatus"
		public static string CName_expectedAttendanceStatus { get { return "expectedAttendanceStatus"; } }
		/// <summary>
		/// The expected counterpart of CurrentAttendanceStatus, paired with
		/// ExpectedAttendanceIntervalId at ordinal 14.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("expectedAttendanceStatus", 13, typeof(int))]
		public int ExpectedAttendanceStatus { get { return GetValue<int>(13); } set { SetValue<int>(13, value); } }

		// Mapped to column "fk_expectedAttendanceInterval"
		public static string CName_fk_expectedAttendanceInterval { get { return "fk_expectedAttendanceInterval"; } }
		/// <summary>
		/// Second nullable key into IntervalSubType; ExpectedAttendanceInterval reads through this
		/// ordinal.
		/// </summary>
		[global::PRITANEX.Shared.Orm.DataColumnAttribute("fk_expectedAttendanceInterval", 14, typeof(int?),IsNullable=true,IsForeign=true, ForeignType=typeof(IntervalSubType))]
		public int? ExpectedAttendanceIntervalId { get { return GetValue<int?>(14); } set { SetValue<int?>(14, value); } }

		/// <summary>
		/// Related-entity properties are hidden from the debugger's variable view, so inspecting an
		/// entity does not run GetRelatedValue. Each one uses the same ordinal as its id column,
		/// here 5.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public EmploymentOID Oid_Employment { get { return GetRelatedValue<EmploymentOID, EmploymentOID.Operands>(5); } set { SetRelatedValue(5, value); } }

		/// <summary>
		/// Shares IntervalSubType as its target with ExpectedAttendanceInterval but reads ordinal
		/// 11, not 14.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public IntervalSubType CurrentAttendanceInterval { get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(11); } set { SetRelatedValue(11, value); } }

		/// <summary>
		/// Reads ordinal 14, the expected-interval key, through the same IntervalSubType operands
		/// type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public IntervalSubType ExpectedAttendanceInterval { get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(14); } set { SetRelatedValue(14, value); } }

		/// <summary>
		/// Resolves through ordinal 2, whose key column is nullable.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public ResourceMembershipOID Oid_ResourceMembership { get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(2); } set { SetRelatedValue(2, value); } }

	}//class
}//ns

#pragma warning restore 1591
