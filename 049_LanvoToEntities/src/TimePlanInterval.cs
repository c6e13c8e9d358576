/*
 * Maps rows of TSTimePlanInterval: each interval ties a start and end time and an interval
 * sub-type to one time plan. Its layout matches TimePlanFavoriteInterval slot for slot, except
 * that slot 2 points at TimePlan. The entity reads and writes columns through base-class slot
 * accessors, while Operands turns the same slots into query operands and relation paths.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    [DataTable("TSTimePlanInterval")]
    public class TimePlanInterval: DataEntity
    {
        /// <summary>
        /// Hands the base class the shared Op, so all instances describe their columns through one
        /// operands object.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        public static readonly Operands Op = new Operands(true);


        public static string CName_pk { get { return "pk"; } }
        [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_timePlan { get { return "fk_timePlan"; } }
        /// <summary>
        /// Slot 2 holds the TimePlan key; the TimePlan navigation property and both TimePlan
        /// operands read this same index.
        /// </summary>
        [DataColumn("fk_timePlan", 2, typeof(int), IsForeign = true, ForeignType = typeof(TimePlan))]
        public int TimePlanId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }
        [DataColumn("fk_intervalSubType", 3, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
        public int IntervalSubTypeId { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }

        public static string CName_start { get { return "start"; } }
        /// <summary>
        /// Start and End are int columns in the table, exposed as DateTime through the converter;
        /// setting either writes the converted value back to its slot.
        /// </summary>
        [DataColumn("start", 4, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public System.DateTime Start { get { return GetConvertedValue<System.DateTime>(4); } set { SetConvertedValue<System.DateTime>(4, value); } }

        public static string CName_end { get { return "end"; } }
        [DataColumn("end", 5, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public System.DateTime End { get { return GetConvertedValue<System.DateTime>(5); } set { SetConvertedValue<System.DateTime>(5, value); } }

        /// <summary>
        /// Getter and setter both go through slot 3, the IntervalSubTypeId column.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalSubType IntervalSubType { get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(3); } set { SetRelatedValue<IntervalSubType>(3, value); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TimePlan TimePlan { get { return GetRelatedValue<TimePlan, TimePlan.Operands>(2); } set { SetRelatedValue<TimePlan>(2, value); } }
        public class Operands: EntityOperands
        {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(TimePlanInterval), isSingleton) { }
            
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
            : base(typeof(TimePlanInterval), relation, source, orNull) {}
            /// <summary>
            /// Lets base-class code create an empty TimePlanInterval or a typed related collection
            /// without knowing the concrete type.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new TimePlanInterval();
            }
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<TimePlanInterval>();
            }

            public PropertyOperand TimePlanId { get { return GetProperty(2); } }
            public PropertyOperand IntervalSubTypeId { get { return GetProperty(3); } }
            public PropertyOperand Start { get { return GetProperty(4); } }
            public PropertyOperand End { get { return GetProperty(5); } }

            public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(3), null, false); } }
            public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(3), null, true); } }
            /// <summary>
            /// Forward joins: relation is this table's key column and source is null, unlike
            /// reverse relations, which pass the other table's key and this.
            /// </summary>
            public TimePlan.Operands TimePlan { get { return new TimePlan.Operands(GetProperty(2), null, false); } }
            public TimePlan.Operands TimePlanOrNull { get { return new TimePlan.Operands(GetProperty(2), null, true); } }
            /// <summary> Returns a copy of self </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }
            /// <summary> Returns a copy of self, with the specified filter conditions. </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                // Hands the delegate the new copy so its conditions refer to the copy, then stores
                // them with SetFilter; nothing is set on this instance.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary> Returns a copy of self, with the specified lock hint. </summary>
            public Operands WithLock(TableLock lockHint)
            {
                // The lock hint goes on a fresh copy, so the instance it is called on, including
                // the shared Op, gets no hint.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
