using System;
using PRITANEX.Shared.Orm;
using System.Xml.Serialization;
using PRITANEX.Shared.Converters;
using System.Diagnostics;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Entities
{
    #region Generated DataEntity for table Schedule2NamedDateSet

    /// <summary>
    /// A link row between one Schedule and one NamedDateSet, holding an integer Value alongside
    /// both keys.
    /// </summary>
    [DataTableAttribute("TSSchedule2NamedDateSet")]
    public class Schedule2NamedDateSet : DataEntity
    {
        /// <summary>
        /// Gets operands associated with this instance.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            // Returns the shared static Op, so every link entity uses the same operand set.
            return Op;
        }

        #region Generated Properties for columns

        /// <summary>
        /// Gets column name for Id property.
        /// </summary>
        public static string CName_pk { get { return "pk"; } }

        
        /// <summary>
        /// Identity column, so there is no setter; the value stays null until the database assigns
        /// it on insert.
        /// </summary>
        [DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id
        {
            get { return base.GetValue<int?>(0); }
        }

        /// <summary>
        /// Gets column name for RowVersion property.
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }

        
        /// <summary>
        /// Row version for concurrency checks, kept by the ORM; callers never set it.
        /// </summary>
        [DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion
        {
            get { return base.GetValue<int?>(1); }
        }

        /// <summary>
        /// Gets column name for ScheduleId property.
        /// </summary>
        public static string CName_fk_schedule { get { return "fk_schedule"; } }

        
        /// <summary>
        /// Non-nullable int, so every link must name a schedule; an unset value reads as 0, not
        /// null.
        /// </summary>
        [DataColumnAttribute("fk_schedule", 2, typeof(int), IsForeign = true, ForeignType = typeof(Schedule))]
        public int ScheduleId
        {
            // Ordinal 2 is shared with the Schedule relation property; keep the two indices the
            // same.
            get { return base.GetValue<int>(2); }
            set { base.SetValue(2, value); }
        }

        /// <summary>
        /// Gets column name for Value property.
        /// </summary>
        public static string CName_value { get { return "value"; } }

        
        /// <summary>
        /// A plain integer column, not a foreign key. No converter is applied.
        /// </summary>
        [DataColumnAttribute("value", 3, typeof(int))]
        public int Value
        {
            get { return base.GetValue<int>(3); }
            set { base.SetValue(3, value); }
        }

        /// <summary>
        /// Gets column name for DatesetId property.
        /// </summary>
        public static string CName_fk_dateset { get { return "fk_dateset"; } }

        
        /// <summary>
        /// Non-nullable foreign key to NamedDateSet; like ScheduleId, it reads as 0 when unset.
        /// </summary>
        [DataColumnAttribute("fk_dateset", 4, typeof(int), IsForeign = true, ForeignType = typeof(NamedDateSet))]
        public int DatesetId
        {
            get { return base.GetValue<int>(4); }
            set { base.SetValue(4, value); }
        }

        #endregion Generated Properties for columns

        #region Generated Properties for parent relations

        /// <summary>
        /// Hidden from the debugger, so inspecting the entity does not trigger loading of related
        /// data.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NamedDateSet Dateset
        {
            // Ordinal 4 matches DatesetId, so setting Dateset writes that column.
            get { return base.GetRelatedValue<NamedDateSet, NamedDateSet.Operands>(4); }
            set { base.SetRelatedValue<NamedDateSet>(4, value); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Schedule Schedule
        {
            get { return base.GetRelatedValue<Schedule, Schedule.Operands>(2); }
            set { base.SetRelatedValue<Schedule>(2, value); }
        }

        #endregion Generated Properties for parent relations

        #region Generated Operands class for Schedule2NamedDateSet

        /// <summary>
        /// Represents Schedule2NamedDateSet, that can be used to create filters and orders.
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

            internal Operands(bool isSingleton)
                : base(typeof(Schedule2NamedDateSet), isSingleton)
            {
            }

            /// <summary>
            /// Initializes a new instance of the Operands class, representing Schedule2NamedDateSet, with a relation to a source operand.
            /// </summary>
            /// <param name="relation">Table that holds the relation.</param>
            /// <param name="source">Relation operand.</param>
            /// <param name="orNull">Whether to combine relational filter with "or isnull" on source table.</param>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(Schedule2NamedDateSet), relation, source, orNull)
            {
            }

            #endregion Generated Operand-based relation constructors

            #region Generated CreateEntity and CreateRelatedCollection

            /// <summary>
            /// Creates a new entity associated with this Operands type.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new Schedule2NamedDateSet();
            }

            /// <summary>
            /// Creates a new related collection associated with this Operands type.
            /// </summary>
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<Schedule2NamedDateSet>();
            }

            #endregion Generated CreateEntity and CreateRelatedCollection

            #region Generated Properties for columns

            /// <summary>
            /// Gets operand associated with ScheduleId property.
            /// </summary>
            public PropertyOperand ScheduleId { get { return GetProperty(2); } }

            /// <summary>
            /// Gets operand associated with Value property.
            /// </summary>
            public PropertyOperand Value { get { return GetProperty(3); } }

            /// <summary>
            /// Gets operand associated with DatesetId property.
            /// </summary>
            public PropertyOperand DatesetId { get { return GetProperty(4); } }

            #endregion Generated Properties for columns

            #region Generated Properties for relations

            /// <summary>
            /// With orNull false, only links whose date set resolves take part in the relation.
            /// </summary>
            public NamedDateSet.Operands Dateset
            {
                get { return new NamedDateSet.Operands(this.GetProperty(4), null, false); }
            }

            /// <summary>
            /// Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public NamedDateSet.Operands DatesetOrNull
            {
                get { return new NamedDateSet.Operands(this.GetProperty(4), null, true); }
            }

            /// <summary>
            /// Navigates from the link to its owning schedule through fk_schedule, which is ordinal
            /// 2.
            /// </summary>
            public Schedule.Operands Schedule
            {
                get { return new Schedule.Operands(this.GetProperty(2), null, false); }
            }

            /// <summary>
            /// Entity(-ies) are loaded from database if atleast one column is loaded from existing row.
            /// </summary>
            public Schedule.Operands ScheduleOrNull
            {
                get { return new Schedule.Operands(this.GetProperty(2), null, true); }
            }

            #endregion Generated Properties for relations

            /// <summary>
            /// Gets a new instance representing this Operands.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Schedule2NamedDateSet.Operands(relation, source, orNull);
            }

            /// <summary>
            /// Creates a clone of this operand with an added where filter.
            /// </summary>
            /// <param name="filter">Filter operator.</param>
            public new Schedule2NamedDateSet.Operands WithFilter(JoinFilter<Schedule2NamedDateSet.Operands> filter)
            {
                // The filter is set on a new clone, so the static Op stays unfiltered for every
                // other caller.
                var clone = new Schedule2NamedDateSet.Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Creates a clone of this operand with a lock hint. Used to affect how sql is generated.
            /// </summary>
            /// <param name="lockHint">Lock hint operand.</param>
            public new Schedule2NamedDateSet.Operands WithLock(TableLock lockHint)
            {
                // The lock hint is applied to a clone only; the shared operands never carry it.
                var clone = new Schedule2NamedDateSet.Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }

        #endregion Generated Operands class for Schedule2NamedDateSet

        /// <summary>
        /// Static operands, provide a minimal GC burden.
        /// </summary>
        public static readonly Schedule2NamedDateSet.Operands Op = new Schedule2NamedDateSet.Operands(true);
    }

    #endregion Generated DataEntity for table Schedule2NamedDateSet
}
