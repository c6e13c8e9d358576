// -----------------------------------------------------------------------------
// THIS FILE IS GENERATED
// ANY MANUAL CHANGES WILL BE SILENTLY OVERWRITTEN
// -----------------------------------------------------------------------------

using System.Diagnostics;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    /// <summary>
    /// Maps a TSRalnerelIntervalRule row: an interval rule per RalnerelInstance that ties an interval
    /// sub-type to an account, with an optional reason and default sub-type.
    /// </summary>
    [DataTable("TSRalnerelIntervalRule")]
    public class RalnerelIntervalRule : DataEntity
    {
        /// <summary>
        /// Slot layout: pk at 0, rowVersion at 1, then fk_ralnerelInstance, fk_intervalSubType,
        /// fk_account, fk_reason and fk_defaultIntervalSubType at slots 2 to 6. Every foreign key
        /// has both a join operand and a navigation property, each bound to its slot number.
        /// </summary>
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// The single shared Operands instance, and the one GetOperands returns.
        /// </summary>
        public static readonly Operands Op = new Operands(true);
        /// <summary>
        /// The join properties are listed in a different order from the columns. What links each
        /// join to its column is the slot number passed to GetProperty, not the property's
        /// position.
        /// </summary>
        public class Operands : EntityOperands
        {
            public Operands() : this(false) {}

            internal Operands(bool isSingleton) : base(typeof(RalnerelIntervalRule), isSingleton)
            {
            }

            /// <summary>
            /// Every join property in this class calls this constructor with a null source.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(RalnerelIntervalRule), relation, source, orNull)
            {
            }

            /// <summary>
            /// Lets the base class create instances of this entity.
            /// </summary>
            public override DataEntity CreateEntity()
            {
                return new RalnerelIntervalRule();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<RalnerelIntervalRule>();
            }

            /// <summary>
            /// Slots 2 to 6 follow the column order declared further down.
            /// </summary>
            public PropertyOperand RalnerelInstanceId { get { return GetProperty(2); } }
            public PropertyOperand IntervalSubTypeId { get { return GetProperty(3); } }
            public PropertyOperand AccountId { get { return GetProperty(4); } }
            /// <summary>
            /// Refers to a column declared as nullable (slot 5).
            /// </summary>
            public PropertyOperand ReasonId { get { return GetProperty(5); } }
            /// <summary>
            /// Also refers to a nullable column (slot 6).
            /// </summary>
            public PropertyOperand DefaultIntervalSubTypeId { get { return GetProperty(6); } }

            /// <summary>
            /// Joins to Account through slot 4. The OrNull version on the next line differs only in
            /// its true flag.
            /// </summary>
            public Account.Operands Account { get { return new Account.Operands(GetProperty(4), null, false); } }
            public Account.Operands AccountOrNull { get { return new Account.Operands(GetProperty(4), null, true); } }
            /// <summary>
            /// Slot 2 joins to RalnerelInstance, the same foreign key that
            /// RalnerelInstance2RegistrationReason uses.
            /// </summary>
            public RalnerelInstance.Operands RalnerelInstance { get { return new RalnerelInstance.Operands(GetProperty(2), null, false); } }
            public RalnerelInstance.Operands RalnerelInstanceOrNull { get { return new RalnerelInstance.Operands(GetProperty(2), null, true); } }
            /// <summary>
            /// Slot 6 is nullable, yet both the plain join and the OrNull join exist for it, just
            /// as for the required columns.
            /// </summary>
            public DefaultIntervalSubType.Operands DefaultIntervalSubType { get { return new DefaultIntervalSubType.Operands(GetProperty(6), null, false); } }
            public DefaultIntervalSubType.Operands DefaultIntervalSubTypeOrNull { get { return new DefaultIntervalSubType.Operands(GetProperty(6), null, true); } }
            /// <summary>
            /// Joins to IntervalSubType through slot 3.
            /// </summary>
            public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(3), null, false); } }
            public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(3), null, true); } }
            /// <summary>
            /// Slot 5 is nullable and is joined to RegistrationReason with both orNull settings.
            /// </summary>
            public RegistrationReason.Operands Reason { get { return new RegistrationReason.Operands(GetProperty(5), null, false); } }
            public RegistrationReason.Operands ReasonOrNull { get { return new RegistrationReason.Operands(GetProperty(5), null, true); } }

            /// <summary>
            /// Passes on only relation, source and orNull.
            /// </summary>
            public override EntityOperands Clone()
            {
                return new Operands(relation, source, orNull);
            }

            /// <summary>
            /// The delegate builds its filter against the new clone, which is then returned.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetFilter(filter(clone));
                return clone;
            }

            /// <summary>
            /// Sets the lock hint on a new clone and returns it.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
                var clone = new Operands(relation, source, orNull);
                clone.SetLockHint(lockHint);
                return clone;
            }
        }
        /// <summary>
        /// The primary key column here is named pk_ralnerelIntervalRule rather than pk, so its
        /// CName property carries that longer name.
        /// </summary>
        public static string CName_pk_ralnerelIntervalRule { get { return @"pk_ralnerelIntervalRule"; } }
        [DataColumn(@"pk_ralnerelIntervalRule", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return @"rowVersion"; } }
        /// <summary>
        /// A read-only row version at slot 1.
        /// </summary>
        [DataColumn(@"rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_fk_ralnerelInstance { get { return @"fk_ralnerelInstance"; } }
        /// <summary>
        /// A required foreign key at slot 2, shared with the RalnerelInstance navigation property.
        /// </summary>
        [DataColumn(@"fk_ralnerelInstance", 2, typeof(int), IsForeign = true, ForeignType = typeof(RalnerelInstance))]
        public int RalnerelInstanceId { get { return GetValue<int>(2); } set { SetValue<int>(2, value); } }

        public static string CName_fk_intervalSubType { get { return @"fk_intervalSubType"; } }
        /// <summary>
        /// A required foreign key at slot 3, shared with the IntervalSubType navigation property.
        /// </summary>
        [DataColumn(@"fk_intervalSubType", 3, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
        public int IntervalSubTypeId { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }

        public static string CName_fk_account { get { return @"fk_account"; } }
        /// <summary>
        /// A required foreign key at slot 4, shared with the Account navigation property.
        /// </summary>
        [DataColumn(@"fk_account", 4, typeof(int), IsForeign = true, ForeignType = typeof(Account))]
        public int AccountId { get { return GetValue<int>(4); } set { SetValue<int>(4, value); } }

        public static string CName_fk_reason { get { return @"fk_reason"; } }
        /// <summary>
        /// One of only two nullable columns here, with fk_defaultIntervalSubType. The int? type
        /// lets ReasonId be read and written as null.
        /// </summary>
        [DataColumn(@"fk_reason", 5, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(RegistrationReason))]
        public int? ReasonId { get { return GetValue<int?>(5); } set { SetValue<int?>(5, value); } }

        public static string CName_fk_defaultIntervalSubType { get { return @"fk_defaultIntervalSubType"; } }
        /// <summary>
        /// Nullable like fk_reason, and it points at DefaultIntervalSubType rather than
        /// IntervalSubType.
        /// </summary>
        [DataColumn(@"fk_defaultIntervalSubType", 6, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(DefaultIntervalSubType))]
        public int? DefaultIntervalSubTypeId { get { return GetValue<int?>(6); } set { SetValue<int?>(6, value); } }

        /// <summary>
        /// Both the getter and the setter use slot 4, the same slot as AccountId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Account Account { get { return GetRelatedValue<Account, Account.Operands>(4); } set { SetRelatedValue<Account>(4, value); } }
        /// <summary>
        /// Shares slot 2 with RalnerelInstanceId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RalnerelInstance RalnerelInstance { get { return GetRelatedValue<RalnerelInstance, RalnerelInstance.Operands>(2); } set { SetRelatedValue<RalnerelInstance>(2, value); } }
        /// <summary>
        /// Shares slot 6 with DefaultIntervalSubTypeId, which may hold null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DefaultIntervalSubType DefaultIntervalSubType { get { return GetRelatedValue<DefaultIntervalSubType, DefaultIntervalSubType.Operands>(6); } set { SetRelatedValue<DefaultIntervalSubType>(6, value); } }
        /// <summary>
        /// Shares slot 3 with IntervalSubTypeId. This is a separate column from the default
        /// sub-type in slot 6.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntervalSubType IntervalSubType { get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(3); } set { SetRelatedValue<IntervalSubType>(3, value); } }
        /// <summary>
        /// Shares slot 5 with ReasonId, which may hold null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RegistrationReason Reason { get { return GetRelatedValue<RegistrationReason, RegistrationReason.Operands>(5); } set { SetRelatedValue<RegistrationReason>(5, value); } }
    }
}
