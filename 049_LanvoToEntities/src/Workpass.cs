/*
 * Maps rows of TSWorkpass, an entity tied to one resource membership that carries an account date,
 * an optional range end, a status, a type, a violation type and level, an invalid flag and an
 * error text. Four of its columns are enums stored as ints through EnumEntityValueConverter, and
 * two are nullable dates through NullableDateTimeConverter. Besides its single foreign key, it is
 * the target of five reverse relations, from account ledgers, account transactions, attest
 * ledgers, registrations and resulting intervals, each found through that entity's WorkPassId
 * operand. Operands mirrors all of this for queries and joins, with copies made by Clone,
 * WithFilter and WithLock.
 */
using System.Diagnostics;

using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    [DataTable("TSWorkpass")]
    public class Workpass: DataEntity
    {
        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// A single operands object shared through GetOperands; query-specific state belongs on
        /// copies from WithFilter or WithLock.
        /// </summary>
        public static readonly Operands Op = new Operands(true);


        /// <summary>
        /// The key column here is pk_workPass, with a lower-case w, while the relation names say
        /// WorkPass; use the constant instead of retyping the name.
        /// </summary>
        public static string CName_pk_workPass { get { return "pk_workPass"; } }
        [DataColumn("pk_workPass", 0, typeof(int?), IsIdentity = true)]
        public override int? Id { get { return GetValue<int?>(0); } }

        public static string CName_rowVersion { get { return "rowVersion"; } }
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
        public override int? RowVersion { get { return GetValue<int?>(1); } }

        public static string CName_accountDate { get { return "accountDate"; } }
        /// <summary>
        /// Typed DateTime? so an empty column can be read and written as null; RangeEnd in slot 8
        /// follows the same pattern.
        /// </summary>
        [DataColumn("accountDate", 2, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public System.DateTime? AccountDate { get { return GetConvertedValue<System.DateTime?>(2); } set { SetConvertedValue<System.DateTime?>(2, value); } }

        public static string CName_fk_resourceMembershipId { get { return "fk_resourceMembershipId"; } }
        /// <summary>
        /// Required int key to ResourceMembershipOID; the ResourceMembership navigation property
        /// and both ResourceMembership operands use slot 3 too.
        /// </summary>
        [DataColumn("fk_resourceMembershipId", 3, typeof(int), IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
        public int ResourceMembershipId { get { return GetValue<int>(3); } set { SetValue<int>(3, value); } }

        public static string CName_status { get { return "status"; } }
        /// <summary>
        /// Enum column stored as int and converted by EnumEntityValueConverter for the named enum;
        /// Type, ViolationType and ViolationLevel are built the same way, and none of them is
        /// nullable.
        /// </summary>
        [DataColumn("status", 4, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<WorkpassStatus>))]
        public WorkpassStatus Status { get { return GetConvertedValue<WorkpassStatus>(4); } set { SetConvertedValue<WorkpassStatus>(4, value); } }

        public static string CName_errorText { get { return "errorText"; } }
        /// <summary>
        /// Optional text of up to 1024 characters, the only string column of the table.
        /// </summary>
        [DataColumn("errorText", 5, typeof(string), IsNullable = true, MaxLength = 1024)]
        public string ErrorText { get { return GetValue<string>(5); } set { SetValue<string>(5, value); } }

        public static string CName_isInvalid { get { return "isInvalid"; } }
        [DataColumn("isInvalid", 6, typeof(bool))]
        public bool IsInvalid { get { return GetValue<bool>(6); } set { SetValue<bool>(6, value); } }

        public static string CName_violationType { get { return "violationType"; } }
        [DataColumn("violationType", 7, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<ViolationType>))]
        public ViolationType ViolationType { get { return GetConvertedValue<ViolationType>(7); } set { SetConvertedValue<ViolationType>(7, value); } }

        public static string CName_rangeEnd { get { return "rangeEnd"; } }
        [DataColumn("rangeEnd", 8, typeof(int?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
        public System.DateTime? RangeEnd { get { return GetConvertedValue<System.DateTime?>(8); } set { SetConvertedValue<System.DateTime?>(8, value); } }

        public static string CName_type { get { return "type"; } }
        [DataColumn("type", 9, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<WorkpassType>))]
        public WorkpassType Type { get { return GetConvertedValue<WorkpassType>(9); } set { SetConvertedValue<WorkpassType>(9, value); } }

        public static string CName_violationLevel { get { return "violationLevel"; } }
        [DataColumn("violationLevel", 10, typeof(int), ValueConverterType = typeof(PRITANEX.Shared.Orm.EnumEntityValueConverter<ViolationLevel>))]
        public ViolationLevel ViolationLevel { get { return GetConvertedValue<ViolationLevel>(10); } set { SetConvertedValue<ViolationLevel>(10, value); } }

        /// <summary>
        /// Hidden from the debugger so viewing a Workpass does not call the related-value getter;
        /// it goes through slot 3, like ResourceMembershipId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceMembershipOID ResourceMembership { get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(3); } set { SetRelatedValue<ResourceMembershipOID>(3, value); } }

        /// <summary>
        /// Each reverse collection is keyed by the other entity's WorkPassId operand, taken from
        /// that entity's shared Op, not by a slot of this entity.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<AccountLedger> AccountLedgerByWorkPass { get { return GetRelatedValues<AccountLedger, AccountLedger.Operands>(AccountLedger.Op.WorkPassId); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<AccountTransaction> AccountTransactionByWorkPass { get { return GetRelatedValues<AccountTransaction, AccountTransaction.Operands>(AccountTransaction.Op.WorkPassId); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<AttestLedger> AttestLedgerByWorkPass { get { return GetRelatedValues<AttestLedger, AttestLedger.Operands>(AttestLedger.Op.WorkPassId); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<Registration> RegistrationByWorkPass { get { return GetRelatedValues<Registration, Registration.Operands>(Registration.Op.WorkPassId); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IRelatedCollection<ResultingIntervals> ResultingIntervalsByWorkPass { get { return GetRelatedValues<ResultingIntervals, ResultingIntervals.Operands>(ResultingIntervals.Op.WorkPassId); } }
        /// <summary>
        /// Query-side description of Workpass: column operands by slot, one forward join and five
        /// reverse joins, each offered with orNull false and true.
        /// </summary>
        public class Operands: EntityOperands
        {
            public Operands() : this(false) { }
            internal Operands(bool isSingleton) : base(typeof(Workpass), isSingleton) { }
            
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
            : base(typeof(Workpass), relation, source, orNull) {}
            public override DataEntity CreateEntity()
            {
                return new Workpass();
            }
            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<Workpass>();
            }

            /// <summary>
            /// Slot indexes here must match the DataColumn ordinals above; slots 0 and 1 have no
            /// operand in this class.
            /// </summary>
            public PropertyOperand AccountDate { get { return GetProperty(2); } }
            public PropertyOperand ResourceMembershipId { get { return GetProperty(3); } }
            public PropertyOperand Status { get { return GetProperty(4); } }
            public PropertyOperand ErrorText { get { return GetProperty(5); } }
            public PropertyOperand IsInvalid { get { return GetProperty(6); } }
            public PropertyOperand ViolationType { get { return GetProperty(7); } }
            public PropertyOperand RangeEnd { get { return GetProperty(8); } }
            public PropertyOperand Type { get { return GetProperty(9); } }
            public PropertyOperand ViolationLevel { get { return GetProperty(10); } }

            /// <summary>
            /// Forward join over slot 3 with no source; the OrNull form differs only in passing
            /// true.
            /// </summary>
            public ResourceMembershipOID.Operands ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(3), null, false); } }
            public ResourceMembershipOID.Operands ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(3), null, true); } }
            /// <summary>
            /// Reverse joins pass AccountLedger's WorkPassId as relation and this as source, so a
            /// query starting at a workpass reaches its ledgers; the OrNull twin passes true.
            /// </summary>
            public AccountLedger.Operands AccountLedgerByWorkPass { get { return new AccountLedger.Operands(AccountLedger.Op.WorkPassId, this, false); } }
            public AccountLedger.Operands AccountLedgerOrNullByWorkPass { get { return new AccountLedger.Operands(AccountLedger.Op.WorkPassId, this, true); } }
            public AccountTransaction.Operands AccountTransactionByWorkPass { get { return new AccountTransaction.Operands(AccountTransaction.Op.WorkPassId, this, false); } }
            public AccountTransaction.Operands AccountTransactionOrNullByWorkPass { get { return new AccountTransaction.Operands(AccountTransaction.Op.WorkPassId, this, true); } }
            public AttestLedger.Operands AttestLedgerByWorkPass { get { return new AttestLedger.Operands(AttestLedger.Op.WorkPassId, this, false); } }
            public AttestLedger.Operands AttestLedgerOrNullByWorkPass { get { return new AttestLedger.Operands(AttestLedger.Op.WorkPassId, this, true); } }
            public Registration.Operands RegistrationByWorkPass { get { return new Registration.Operands(Registration.Op.WorkPassId, this, false); } }
            public Registration.Operands RegistrationOrNullByWorkPass { get { return new Registration.Operands(Registration.Op.WorkPassId, this, true); } }
            public ResultingIntervals.Operands ResultingIntervalsByWorkPass { get { return new ResultingIntervals.Operands(ResultingIntervals.Op.WorkPassId, this, false); } }
            public ResultingIntervals.Operands ResultingIntervalsOrNullByWorkPass { get { return new ResultingIntervals.Operands(ResultingIntervals.Op.WorkPassId, this, true); } }
            /// <summary> Returns a copy of self </summary>
            public override EntityOperands Clone()
            {
                // A new Operands built from the same relation, source and orNull, returned as the
                // base type.
                return new Operands(relation, source, orNull);
            }
            /// <summary> Returns a copy of self, with the specified filter conditions. </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
                // Builds the copy first so the delegate's conditions are made from the copy's
                // operands, for example result.Status, and then stores them on that copy.
                var result = new Operands(relation, source, orNull);
                result.SetFilter(filter(result));
                return result;
            }
            /// <summary> Returns a copy of self, with the specified lock hint. </summary>
            public Operands WithLock(TableLock lockHint)
            {
                // Sets the hint on a new copy; the instance it is called on keeps its own state.
                var result = new Operands(relation, source, orNull);
                result.SetLockHint(lockHint);
                return result;
            }
        }
    }
}
