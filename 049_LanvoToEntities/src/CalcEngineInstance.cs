// -----------------------------------------------------------------------------
// THIS FILE IS GENERATED
// ANY MANUAL CHANGES WILL BE SILENTLY OVERWRITTEN
// -----------------------------------------------------------------------------

using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Has the same slot layout as the other entities: pk at 0, rowVersion at 1, then
    /// calcEngineType, settings and name at 2, 3 and 4. Unlike CalcEngine2IntervalSubType, this
    /// entity holds no foreign keys of its own. Other tables point at it.
    /// </summary>
    [DataTable("TSCalcEngineInstance")]
    public class CalcEngineInstance : DataEntity
    {
        /// <summary>
        /// Hands the base class the shared static Op, as every entity here does.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// This singleton is also the object that other tables' Operands use as a source when they
        /// join back to this table.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands
        {
            public Operands() : this(false) {}

            internal Operands(bool isSingleton) : base(typeof(CalcEngineInstance), isSingleton)
            {
            }

            /// <summary>
            /// Joins created here pass this constructor a relation and either a null source or
            /// this, depending on direction.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(CalcEngineInstance), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new CalcEngineInstance();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<CalcEngineInstance>();
            }

            /// <summary>
            /// The three string columns get operands in slot order 2, 3 and 4.
            /// </summary>
            public PropertyOperand CalcEngineType { get { return GetProperty(2); } }
            public PropertyOperand Settings { get { return GetProperty(3); } }
            public PropertyOperand Name { get { return GetProperty(4); } }

            /// <summary>
            /// This is the reverse direction of a foreign key. The relation is the Activity column
            /// operand taken from Activity.Op, and the source is this, so the join reaches Activity
            /// rows whose CalculationEngineId refers to this table.
            /// </summary>
            public Activity.Operands ActivityByCalculationEngine { get { return new Activity.Operands(Activity.Op.CalculationEngineId, this, false); } }
            public Activity.Operands ActivityOrNullByCalculationEngine { get { return new Activity.Operands(Activity.Op.CalculationEngineId, this, true); } }
            /// <summary>
            /// Same reverse pattern, keyed by CalcEngine2IntervalSubType.Op.CalcEngineId, which is
            /// that table's slot 2 (fk_calcEngine).
            /// </summary>
            public CalcEngine2IntervalSubType.Operands CalcEngine2IntervalSubTypeByCalcEngine { get { return new CalcEngine2IntervalSubType.Operands(CalcEngine2IntervalSubType.Op.CalcEngineId, this, false); } }
            public CalcEngine2IntervalSubType.Operands CalcEngine2IntervalSubTypeOrNullByCalcEngine { get { return new CalcEngine2IntervalSubType.Operands(CalcEngine2IntervalSubType.Op.CalcEngineId, this, true); } }

            /// <summary>
            /// Passes on only the relation, source and orNull values held by this instance.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// The delegate receives the new clone, not the receiver, and that clone is returned.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Sets the lock hint on a fresh clone and returns it.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
        public static string CName_pk { get { return @"pk"; } }
        [DataColumn(@"pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return @"rowVersion"; } }
        [DataColumn(@"rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        /// <summary>
        /// calcEngineType is capped at MaxLength 1024.
        /// </summary>
        public static string CName_calcEngineType { get { return @"calcEngineType"; } }
        [DataColumn(@"calcEngineType", 2, typeof(string), MaxLength = 1024)]
        public string CalcEngineType { get { return GetValue<string>(2); } set { SetValue<string>(2, value); } }

        /// <summary>
        /// settings is declared with a far larger MaxLength than the other string columns.
        /// </summary>
        public static string CName_settings { get { return @"settings"; } }
        [DataColumn(@"settings", 3, typeof(string), MaxLength = 1073741823)]
        public string Settings { get { return GetValue<string>(3); } set { SetValue<string>(3, value); } }

        /// <summary>
        /// name is capped at MaxLength 450.
        /// </summary>
        public static string CName_name { get { return @"name"; } }
        [DataColumn(@"name", 4, typeof(string), MaxLength = 450)]
        public string Name { get { return GetValue<string>(4); } set { SetValue<string>(4, value); } }

        /// <summary>
        /// Read-only collection of child rows. It is looked up by the child's column operand rather
        /// than by a slot number, and it has no setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Activity> ActivityByCalculationEngine { get { return GetRelatedValues<Activity, Activity.Operands>(Activity.Op.CalculationEngineId); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<CalcEngine2IntervalSubType> CalcEngine2IntervalSubTypeByCalcEngine { get { return GetRelatedValues<CalcEngine2IntervalSubType, CalcEngine2IntervalSubType.Operands>(CalcEngine2IntervalSubType.Op.CalcEngineId); } }
    }
}
