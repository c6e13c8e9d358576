using System;
using PRITANEX.Shared.Orm;
using System.Xml.Serialization;
using PRITANEX.Shared.Converters;
using System.Diagnostics;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Entities
{
    #region Generated DataEntity for table ScheduleEntry

    /// <summary>
    /// ScheduleEntry model.
    /// </summary>
    [DataTableAttribute("TSScheduleEntry")]
    public class ScheduleEntry : DataEntity
    {
        /// <summary>
        /// Gets operands associated with this instance.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            // Returns the shared static Op, so no operand set is allocated per entity.
            return Op;
        }

        #region Generated Properties for columns

        /// <summary>
        /// Gets column name for Id property.
        /// </summary>
        public static string CName_pk_scheduleEntry { get { return "pk_scheduleEntry"; } }

        
        /// <summary>
        /// Identity column with no setter; it is null until the row is inserted.
        /// </summary>
        [DataColumnAttribute("pk_scheduleEntry", 0, typeof(int?), IsIdentity = true)]
        public override int? Id
        {
            get { return base.GetValue<int?>(0); }
        }

        /// <summary>
        /// Gets column name for RowVersion property.
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }

        
        /// <summary>
        /// Row version for concurrency checks, kept by the ORM and never set by callers.
        /// </summary>
        [DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            get { return base.GetValue<int?>(1); }
        }

        /// <summary>
        /// Gets column name for Schedule property.
        /// </summary>
        public static string CName_schedule { get { return "schedule"; } }

        
        /// <summary>
        /// Text of up to 1073741823 characters, converted to a DateSet by DateSetConverter. The
        /// property is named Schedule, but it is a date set, not the parent entity; that parent is
        /// ParentSchedule.
        /// </summary>
        [DataColumnAttribute("schedule", 2, typeof(String), MaxLength=1073741823, ValueConverterType = typeof(DateSetConverter))]
        public DateSet Schedule
        {
            get { return base.GetConvertedValue<DateSet>(2); }
            set { base.SetConvertedValue(2, value); }
        }

        /// <summary>
        /// Gets column name for ParentScheduleId property.
        /// </summary>
        public static string CName_fk_parentSchedule { get { return "fk_parentSchedule"; } }

        
        /// <summary>
        /// Non-nullable, so every entry belongs to exactly one schedule; an unset value reads as 0.
        /// </summary>
        [DataColumnAttribute("fk_parentSchedule", 3, typeof(int), IsForeign = true, ForeignType = typeof(Schedule))]
        public int ParentScheduleId
        {
            get { return base.GetValue<int>(3); }
            set { base.SetValue(3, value); }
        }

        /// <summary>
        /// Gets column name for IntervalSubTypeId property.
        /// </summary>
        public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }

        
        /// <summary>
        /// Nullable; null means the entry has no specific interval subtype.
        /// </summary>
        [DataColumnAttribute("fk_intervalSubType", 4, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(IntervalSubType))]
        public int? IntervalSubTypeId
        {
            get { return base.GetValue<int?>(4); }
            set { base.SetValue(4, value); }
        }

        /// <summary>
        /// Gets column name for Length property.
        /// </summary>
        public static string CName_length { get { return "length"; } }

        
        /// <summary>
        /// Stored as a nullable int and converted to a TimeSpan by NullableTimeSpanConverter; null
        /// in the column maps to a null Length.
        /// </summary>
        [DataColumnAttribute("length", 5, typeof(int?), IsNullable = true, ValueConverterType = typeof(NullableTimeSpanConverter))]
        public TimeSpan? Length
        {
            get { return base.GetConvertedValue<TimeSpan?>(5); }
            set { base.SetConvertedValue(5, value); }
        }

        /// <summary>
        /// Gets column name for DefaultIntervalSubTypeId property.
        /// </summary>
        public static string CName_fk_defaultIntervalSubType { get { return "fk_defaultIntervalSubType"; } }

        
        /// <summary>
        /// Nullable link to a default subtype, separate from IntervalSubTypeId at ordinal 4.
        /// </summary>
        [DataColumnAttribute("fk_defaultIntervalSubType", 6, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(DefaultIntervalSubType))]
        public int? DefaultIntervalSubTypeId
        {
            get { return base.GetValue<int?>(6); }
            set { base.SetValue(6, value); }
        }

        #endregion Generated Properties for columns

        #region Generated Properties for parent relations

        /// <summary>
        /// Default SubType for OOL (eg. "Weekend"). A TimeCode on a date matching the schedule will be projected with the SubType, unless a specific subtype is set on the TimeCode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DefaultIntervalSubType DefaultIntervalSubType
        {
            // Ordinal 6 must stay aligned with DefaultIntervalSubTypeId, or the relation reads the
            // wrong column.
            get { return base.GetRelatedValue<DefaultIntervalSubType, DefaultIntervalSubType.Operands>(6); }
            set { base.SetRelatedValue<DefaultIntervalSubType>(6, value); }
        }

        /// <summary>
        /// Hidden from the debugger, so viewing the entity does not load the subtype.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalSubType IntervalSubType
        {
            // Ordinal 4 must match IntervalSubTypeId; a null id gives no related subtype.
            get { return base.GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(4); }
            set { base.SetRelatedValue<IntervalSubType>(4, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Schedule ParentSchedule
        {
            // Uses ordinal 3, which is fk_parentSchedule, not ordinal 2, which is the DateSet
            // column named Schedule.
            get { return base.GetRelatedValue<Schedule, Schedule.Operands>(3); }
            set { base.SetRelatedValue<Schedule>(3, value); }
        }

        #endregion Generated Properties for parent relations

        #region Generated Operands class for ScheduleEntry

        /// <summary>
        /// Represents ScheduleEntry, that can be used to create filters and orders.
        /// </summary>
        public class Operands : EntityOperands
        {
            /// <summary>
            /// Initializes a new instance of the Operands class.
            /// </summary>
            public Operands()
                : this(false)
            {
            }

            #region Generated Operand-based relation constructors

            /// <summary>
            /// Used only to build the static Op singleton.
            /// </summary>
            internal Operands(bool isSingleton)
                : base(typeof(ScheduleEntry), isSingleton)
            {
            }

            /// <summary>
            /// Initializes a new instance of the Operands class, representing ScheduleEntry, with a relation to a source operand.
            /// </summary>
            /// <param name="relation">Table that holds the relation.</param>
            /// <param name="source">Relation operand.</param>
            /// <param name="orNull">Whether to combine relational filter with "or isnull" on source table.</param>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(ScheduleEntry), relation, source, orNull)
            {
            }

            #endregion Generated Operand-based relation constructors

            #region Generated CreateEntity and CreateRelatedCollection

            /// <summary>
            /// Creates a new entity associated with this Operands type.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new ScheduleEntry();
            }

            /// <summary>
            /// Creates a new related collection associated with this Operands type.
            /// </summary>
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<ScheduleEntry>();
            }

            #endregion Generated CreateEntity and CreateRelatedCollection

            #region Generated Properties for columns

            /// <summary>
            /// Gets operand associated with Schedule property.
            /// </summary>
            public PropertyOperand Schedule { get { return GetProperty(2); } }

            /// <summary>
            /// Gets operand associated with ParentScheduleId property.
            /// </summary>
            public PropertyOperand ParentScheduleId { get { return GetProperty(3); } }

            /// <summary>
            /// Gets operand associated with IntervalSubTypeId property.
            /// </summary>
            public PropertyOperand IntervalSubTypeId { get { return GetProperty(4); } }

            /// <summary>
            /// Gets operand associated with Length property.
            /// </summary>
            public PropertyOperand Length { get { return GetProperty(5); } }

            /// <summary>
            /// Gets operand associated with DefaultIntervalSubTypeId property.
            /// </summary>
            public PropertyOperand DefaultIntervalSubTypeId { get { return GetProperty(6); } }

            #endregion Generated Properties for columns

            #region Generated Properties for relations

            /// <summary>
            /// Default SubType for OOL (eg. "Weekend"). A TimeCode on a date matching the schedule will be projected with the SubType, unless a specific subtype is set on the TimeCode.
            /// </summary>
            public DefaultIntervalSubType.Operands DefaultIntervalSubType
            {
                get { return new DefaultIntervalSubType.Operands(this.GetProperty(6), null, false); }
            }

            /// <summary>
            /// Default SubType for OOL (eg. "Weekend"). A TimeCode on a date matching the schedule will be projected with the SubType, unless a specific subtype is set on the TimeCode. Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public DefaultIntervalSubType.Operands DefaultIntervalSubTypeOrNull
            {
                get { return new DefaultIntervalSubType.Operands(this.GetProperty(6), null, true); }
            }

            /// <summary>
            /// With orNull false, entries without a subtype drop out of the join; use
            /// IntervalSubTypeOrNull to keep them.
            /// </summary>
            public IntervalSubType.Operands IntervalSubType
            {
                get { return new IntervalSubType.Operands(this.GetProperty(4), null, false); }
            }

            /// <summary>
            /// Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public IntervalSubType.Operands IntervalSubTypeOrNull
            {
                get { return new IntervalSubType.Operands(this.GetProperty(4), null, true); }
            }

            /// <summary>
            /// Ordinal 3 here is fk_parentSchedule; GetProperty(2) would give the DateSet column
            /// instead.
            /// </summary>
            public Schedule.Operands ParentSchedule
            {
                get { return new Schedule.Operands(this.GetProperty(3), null, false); }
            }

            /// <summary>
            /// Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public Schedule.Operands ParentScheduleOrNull
            {
                get { return new Schedule.Operands(this.GetProperty(3), null, true); }
            }

            #endregion Generated Properties for relations

            /// <summary>
            /// Gets a new instance representing this Operands.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new ScheduleEntry.Operands(relation, source, orNull);
            }

            /// <summary>
            /// Creates a clone of this operand with an added where filter.
            /// </summary>
            /// <param name="filter">Filter operator.</param>
            public new ScheduleEntry.Operands WithFilter(JoinFilter<ScheduleEntry.Operands> filter)
            {
                // The filter is built against the clone, so the shared Op is never mutated.
                var clone = new ScheduleEntry.Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Creates a clone of this operand with a lock hint. Used to affect how sql is generated.
            /// </summary>
            /// <param name="lockHint">Lock hint operand.</param>
            public new ScheduleEntry.Operands WithLock(TableLock lockHint)
            {
                // The lock hint changes only the clone, so the static Op keeps generating SQL
                // without it.
                var clone = new ScheduleEntry.Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }

        #endregion Generated Operands class for ScheduleEntry

        /// <summary>
        /// Static operands, provide a minimal GC burden.
        /// </summary>
        public static readonly ScheduleEntry.Operands Op = new ScheduleEntry.Operands(true);
    }

    #endregion Generated DataEntity for table ScheduleEntry
}
