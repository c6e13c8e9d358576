/*
 * Maps rows of the TSTimePlanFavoriteInterval table to an entity holding a start and end time, an
 * interval sub-type and the favorite it belongs to. Each property reads or writes a base-class
 * value slot by the index given in its DataColumn attribute. The nested Operands class exposes the
 * same slots as PropertyOperand values for filtered, joined or locked queries. Each related-entity
 * operand starts a join from one of this row's foreign key slots.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    [DataTable("TSTimePlanFavoriteInterval")]
    public class TimePlanFavoriteInterval: DataEntity
    {
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// Shared by all instances through GetOperands; use WithFilter or WithLock to get a
        /// separate copy rather than changing this one.
        /// </summary>
        public static readonly Operands Op = new Operands(true);


        /// <summary>
        /// Each CName_ property returns the same name as the DataColumn attribute below it, so
        /// change both together.
        /// </summary>
        public static string CName_pk { get { return "pk"; } }
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_timePlanFavorite { get { return "fk_timePlanFavorite"; } }
        /// <summary>
        /// Foreign key in slot 2; the TimePlanFavorite navigation property and both
        /// TimePlanFavorite operands read this same index, so all of them must stay in step.
        /// </summary>
        [DataColumn("fk_timePlanFavorite", 2, typeof(int), IsForeign = true, ForeignType = typeof(TimePlanFavorite))]
        public int TimePlanFavoriteId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }
        [DataColumn("fk_intervalSubType", 3, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
        public int IntervalSubTypeId { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }

        public static string CName_start { get { return "start"; } }
        /// <summary>
        /// Stored as an int column and turned into a DateTime by the named converter on both get
        /// and set; End in slot 5 works the same way.
        /// </summary>
        [DataColumn("start", 4, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public System.DateTime Start { get { return GetConvertedValue<System.DateTime>(4); } set { SetConvertedValue<System.DateTime>(4, value); } }

        public static string CName_end { get { return "end"; } }
        [DataColumn("end", 5, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public System.DateTime End { get { return GetConvertedValue<System.DateTime>(5); } set { SetConvertedValue<System.DateTime>(5, value); } }

        /// <summary>
        /// Navigation properties reuse foreign key slots 3 and 2, and are hidden from debugger
        /// windows so inspecting an entity does not call these getters.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalSubType IntervalSubType { get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(3); } set { SetRelatedValue<IntervalSubType>(3, value); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TimePlanFavorite TimePlanFavorite { get { return GetRelatedValue<TimePlanFavorite, TimePlanFavorite.Operands>(2); } set { SetRelatedValue<TimePlanFavorite>(2, value); } }
        public class Operands: EntityOperands
        {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(TimePlanFavoriteInterval), isSingleton) { }
            
            /// <summary>
            /// Used when this table is reached through a relation: relation is the joining
            /// property, source the operands it comes from, and orNull the flag the OrNull
            /// properties set to true.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
            : base(typeof(TimePlanFavoriteInterval), relation, source, orNull) {}
            public override DataEntity CreateEntity()
            {
                return new TimePlanFavoriteInterval();
            }
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<TimePlanFavoriteInterval>();
            }

            public PropertyOperand TimePlanFavoriteId { get { return GetProperty(2); } }
            public PropertyOperand IntervalSubTypeId { get { return GetProperty(3); } }
            public PropertyOperand Start { get { return GetProperty(4); } }
            public PropertyOperand End { get { return GetProperty(5); } }

            /// <summary>
            /// Follows the foreign key in slot 3 to IntervalSubType with no source operands; the
            /// OrNull line below differs only by passing orNull true.
            /// </summary>
            public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(3), null, false); } }
            public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(3), null, true); } }
            public TimePlanFavorite.Operands TimePlanFavorite { get { return new TimePlanFavorite.Operands(GetProperty(2), null, false); } }
            public TimePlanFavorite.Operands TimePlanFavoriteOrNull { get { return new TimePlanFavorite.Operands(GetProperty(2), null, true); } }
            /// <summary> Returns a copy of self </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }
            /// <summary> Returns a copy of self, with the specified filter conditions. </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                // The copy is passed to the filter delegate, so its conditions are built from the
                // copy's own operands, and SetFilter is then called on the copy, not on this
                // instance.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary> Returns a copy of self, with the specified lock hint. </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
