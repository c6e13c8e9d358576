// -----------------------------------------------------------------------------
// THIS FILE IS GENERATED
// ANY MANUAL CHANGES WILL BE SILENTLY OVERWRITTEN
// -----------------------------------------------------------------------------

using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Maps one row of the TSRalnerelInstance2RegistrationReason table, linking a RalnerelInstance to a
    /// RegistrationReason with an integer value.
    /// </summary>
    [DataTable("TSRalnerelInstance2RegistrationReason")]
    public class RalnerelInstance2RegistrationReason : DataEntity
    {
        /// <summary>
        /// Returns the shared static Op, so all instances use one Operands object.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// The only call to the internal constructor that passes true.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        public class Operands : EntityOperands
        {
            /// <summary>
            /// A public parameterless constructor for non-singleton Operands.
            /// </summary>
            public Operands() : this(false) {}

            internal Operands(bool isSingleton) : base(typeof(RalnerelInstance2RegistrationReason), isSingleton)
            {
            }

            /// <summary>
            /// The join properties below call this constructor with a null source.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(RalnerelInstance2RegistrationReason), relation, source, orNull)
            {
            }

            /// <summary>
            /// Lets the base class create instances of this entity.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new RalnerelInstance2RegistrationReason();
            }

            /// <summary>
            /// Lets the base class create a typed collection of this entity.
            /// </summary>
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<RalnerelInstance2RegistrationReason>();
            }

            /// <summary>
            /// Slots 2, 3 and 4 are fk_ralnerelInstance, value and fk_reason.
            /// </summary>
            public PropertyOperand RalnerelInstanceId { get { return GetProperty(2); } }
            /// <summary>
            /// An integer value column with no foreign key.
            /// </summary>
            public PropertyOperand Value { get { return GetProperty(3); } }
            /// <summary>
            /// The operand is named ReasonId, while the join properties are named Reason. Both use
            /// slot 4.
            /// </summary>
            public PropertyOperand ReasonId { get { return GetProperty(4); } }

            /// <summary>
            /// Both joins use column index 2, the fk_ralnerelInstance column; the OrNull form allows no
            /// matching RalnerelInstance.
            /// </summary>
            public RalnerelInstance.Operands RalnerelInstance { get { return new RalnerelInstance.Operands(GetProperty(2), null, false); } }
            public RalnerelInstance.Operands RalnerelInstanceOrNull { get { return new RalnerelInstance.Operands(GetProperty(2), null, true); } }
            /// <summary>
            /// Joins to RegistrationReason through slot 4 (fk_reason). Passing orNull false is the
            /// only difference from ReasonOrNull.
            /// </summary>
            public RegistrationReason.Operands Reason { get { return new RegistrationReason.Operands(GetProperty(4), null, false); } }
            /// <summary>
            /// Identical to Reason except for orNull true.
            /// </summary>
            public RegistrationReason.Operands ReasonOrNull { get { return new RegistrationReason.Operands(GetProperty(4), null, true); } }

            /// <summary>
            /// Builds a new Operands from the same relation, source and orNull values.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// The clone is made first and handed to the filter delegate, so the filter refers to
            /// the clone's own property operands. The clone is returned.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Applies the lock hint to a fresh clone rather than to the receiver.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
        /// <summary>
        /// The primary key column is named pk, and the property has no setter.
        /// </summary>
        public static string CName_pk { get { return @"pk"; } }
        [DataColumn(@"pk", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        /// <summary>
        /// The row version column has no setter either.
        /// </summary>
        public static string CName_rowVersion { get { return @"rowVersion"; } }
        [DataColumn(@"rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_ralnerelInstance { get { return @"fk_ralnerelInstance"; } }
        /// <summary>
        /// The ForeignType of RalnerelInstance ties this slot to the RalnerelInstance property
        /// below.
        /// </summary>
        [DataColumn(@"fk_ralnerelInstance", 2, typeof(int), IsForeign = true, ForeignType = typeof(RalnerelInstance))]
        public int RalnerelInstanceId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        public static string CName_value { get { return @"value"; } }
        /// <summary>
        /// An integer value column with no foreign key.
        /// </summary>
        [DataColumn(@"value", 3, typeof(int))]
        public int Value { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }

        public static string CName_fk_reason { get { return @"fk_reason"; } }
        /// <summary>
        /// Shares slot 4 with the Reason property below, so setting either one affects the same
        /// column.
        /// </summary>
        [DataColumn(@"fk_reason", 4, typeof(int), IsForeign = true, ForeignType = typeof(RegistrationReason))]
        public int ReasonId { get { return GetValue<int>(4); } set { SetValue<int>(4, value); } }

        /// <summary>
        /// Setting the related entity goes through the same index 2 as RalnerelInstanceId, so the
        /// object and the id share one foreign key column.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RalnerelInstance RalnerelInstance { get { return GetRelatedValue<RalnerelInstance, RalnerelInstance.Operands>(2); } set { SetRelatedValue<RalnerelInstance>(2, value); } }
        /// <summary>
        /// Getting and setting this property go through slot 4, the same slot as ReasonId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RegistrationReason Reason { get { return GetRelatedValue<RegistrationReason, RegistrationReason.Operands>(4); } set { SetRelatedValue<RegistrationReason>(4, value); } }
    }
}
