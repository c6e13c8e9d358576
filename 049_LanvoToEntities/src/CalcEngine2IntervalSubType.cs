// -----------------------------------------------------------------------------
// THIS FILE IS GENERATED
// ANY MANUAL CHANGES WILL BE SILENTLY OVERWRITTEN
// -----------------------------------------------------------------------------

using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Each column property below reads and writes a numbered slot. The numbers in the DataColumn
    /// attributes (0 to 4) are the same ones the Operands class passes to GetProperty, so a query
    /// operand and an entity property with the same number refer to the same column.
    /// </summary>
    [DataTable("TSCalcEngine2IntervalSubType")]
    public class CalcEngine2IntervalSubType : DataEntity
    {
        /// <summary>
        /// Returns the static Op field rather than building a new Operands, so every instance of
        /// this entity gives the base class the same object.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// This is the only place the internal constructor is called with true. Instances made
        /// through the public parameterless constructor pass false instead.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands
        {
            public Operands() : this(false) {}

            internal Operands(bool isSingleton) : base(typeof(CalcEngine2IntervalSubType), isSingleton)
            {
            }

            /// <summary>
            /// Used by the join properties. relation is the column that links the two tables,
            /// source is the operands the join starts from, and orNull is the flag that the OrNull
            /// variants set to true.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(CalcEngine2IntervalSubType), relation, source, orNull)
            {
            }

            /// <summary>
            /// Lets the base class create entities of this exact type without knowing it.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new CalcEngine2IntervalSubType();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<CalcEngine2IntervalSubType>();
            }

            /// <summary>
            /// Slots 2, 3 and 4 are the fk_calcEngine, value and fk_intervalSubType columns
            /// declared below. The pk and rowVersion slots (0 and 1) get no named operand here.
            /// </summary>
            public PropertyOperand CalcEngineId { get { return GetProperty(2); } }
            public PropertyOperand Value { get { return GetProperty(3); } }
            public PropertyOperand IntervalSubTypeId { get { return GetProperty(4); } }

            /// <summary>
            /// Joins to CalcEngineInstance through slot 2 with a null source. The OrNull version on
            /// the next line differs only in passing true.
            /// </summary>
            public CalcEngineInstance.Operands CalcEngine { get { return new CalcEngineInstance.Operands(GetProperty(2), null, false); } }
            public CalcEngineInstance.Operands CalcEngineOrNull { get { return new CalcEngineInstance.Operands(GetProperty(2), null, true); } }
            public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(4), null, false); } }
            public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(4), null, true); } }

            /// <summary>
            /// Builds a new Operands from the same relation, source and orNull values.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// The clone is created first and then passed to the filter delegate, so the filter
            /// expression is built against the clone's own properties. The clone is returned and
            /// the receiver is not given to SetFilter.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Follows the same clone-then-set pattern as WithFilter, but sets a lock hint instead
            /// of a filter.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
        /// <summary>
        /// Each CName_ property returns the raw column name used in the DataColumn attribute that
        /// follows it.
        /// </summary>
        public static string CName_pk { get { return @"pk"; } }
        [DataColumn(@"pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return @"rowVersion"; } }
        [DataColumn(@"rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        /// <summary>
        /// Foreign key to CalcEngineInstance. The CalcEngine property below uses the same slot 2.
        /// </summary>
        public static string CName_fk_calcEngine { get { return @"fk_calcEngine"; } }
        [DataColumn(@"fk_calcEngine", 2, typeof(int), IsForeign = true, ForeignType = typeof(CalcEngineInstance))]
        public int CalcEngineId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        public static string CName_value { get { return @"value"; } }
        [DataColumn(@"value", 3, typeof(int))]
        public int Value { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }

        public static string CName_fk_intervalSubType { get { return @"fk_intervalSubType"; } }
        [DataColumn(@"fk_intervalSubType", 4, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
        public int IntervalSubTypeId { get { return GetValue<int>(4); } set { SetValue<int>(4, value); } }

        /// <summary>
        /// DebuggerBrowsable Never hides this property from debugger windows, so inspecting an
        /// entity does not run the getter and its GetRelatedValue call.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CalcEngineInstance CalcEngine { get { return GetRelatedValue<CalcEngineInstance, CalcEngineInstance.Operands>(2); } set { SetRelatedValue<CalcEngineInstance>(2, value); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalSubType IntervalSubType { get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(4); } set { SetRelatedValue<IntervalSubType>(4, value); } }
    }
}
