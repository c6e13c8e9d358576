/*
 * Maps rows of the TSAccountLedger table to AccountLedger objects and supplies typed operands for
 * querying them. Thirteen columns at ordinals 0 to 12 are each read and written by ordinal through
 * the DataEntity base. The two time columns pass through NullableDateTimeConverter, between their
 * stored Int32 type and DateTime. Each row points to one required AccountPeriod and to optional
 * Account, Workpass, ResourceMembershipOID and Activity rows, and the navigation properties
 * resolve these through the same ordinals. The nested Operands class repeats the ordinals for
 * filters and joins, and Op holds its shared instance.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;
using System.Xml.Serialization;


namespace LanvoTo.Entities
{
	#region Entity Class AccountLedger

	[DataTable(@"TSAccountLedger")]
	public class AccountLedger : DataEntity
	{
		/// <summary>
		/// Returns the shared static Op, so all ledger instances use one column description.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		public const string CName_pk_accountLedger = @"pk_accountLedger";
		/// <summary>
		/// Identity key with a getter only; ordinal 0 must match the attribute.
		/// </summary>
		[DataColumn(CName_pk_accountLedger, 0, typeof(System.Int32?), IsIdentity = true)]
		public override System.Int32? Id { get { return GetValue<System.Int32?>(0); } }

		public const string CName_rowVersion = @"rowVersion";
		/// <summary>
		/// Row version at ordinal 1 is read-only like Id and has no counterpart in Operands.
		/// </summary>
		[DataColumn(CName_rowVersion, 1, typeof(System.Int32?), IsRowVersion = true)]
		public override System.Int32? RowVersion { get { return GetValue<System.Int32?>(1); } }

		public const string CName_fk_accountPeriod = @"fk_accountPeriod";
		/// <summary>
		/// Required key to the period this row belongs to;
		/// AccountPeriod.AccountLedgerByAccountPeriod finds ledger rows through this column's
		/// operand.
		/// </summary>
		[DataColumn(CName_fk_accountPeriod, 2, typeof(System.Int32), IsForeign = true, ForeignType = typeof(AccountPeriod))]
		public System.Int32 AccountPeriodId
		{
			get { return GetValue<System.Int32>(2); }
			set { SetValue(2, value); }
		}

		public const string CName_transactionTime = @"transactionTime";
		/// <summary>
		/// The attribute gives Int32 as the stored type while the property is DateTime, so the
		/// accessors use GetConvertedValue and SetConvertedValue with the named converter instead
		/// of plain GetValue; the column is not marked nullable and the property type is
		/// non-nullable.
		/// </summary>
		[DataColumn(CName_transactionTime, 3, typeof(System.Int32), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime TransactionTime
		{
			get { return GetConvertedValue<System.DateTime>(3); }
			set { SetConvertedValue(3, value); }
		}

		public const string CName_amount = @"amount";
		/// <summary>
		/// Amount is Int32 while Sum below is Int64, so Sum can hold values past Int32.MaxValue
		/// (2,147,483,647), for example 3,000,000,000, which Amount cannot.
		/// </summary>
		[DataColumn(CName_amount, 4, typeof(System.Int32))]
		public System.Int32 Amount
		{
			get { return GetValue<System.Int32>(4); }
			set { SetValue(4, value); }
		}

		public const string CName_sum = @"sum";
		[DataColumn(CName_sum, 5, typeof(System.Int64))]
		public System.Int64 Sum
		{
			get { return GetValue<System.Int64>(5); }
			set { SetValue(5, value); }
		}

		public const string CName_fk_workPass = @"fk_workPass";
		/// <summary>
		/// Optional key (nullable, IsNullable set) whose foreign type is the class Workpass; the
		/// WorkPass navigation property reads the same ordinal 6.
		/// </summary>
		[DataColumn(CName_fk_workPass, 6, typeof(System.Int32?), IsNullable = true, IsForeign = true, ForeignType = typeof(Workpass))]
		public System.Int32? WorkPassId
		{
			get { return GetValue<System.Int32?>(6); }
			set { SetValue(6, value); }
		}

		public const string CName_dirty = @"dirty";
		/// <summary>
		/// Dirty here and IsManual at ordinal 12 are plain non-nullable Boolean columns with no
		/// converter.
		/// </summary>
		[DataColumn(CName_dirty, 7, typeof(System.Boolean))]
		public System.Boolean Dirty
		{
			get { return GetValue<System.Boolean>(7); }
			set { SetValue(7, value); }
		}

		public const string CName_fk_account = @"fk_account";
		/// <summary>
		/// Account key is nullable here, unlike AccountPeriod.AccountId, which is required, so a
		/// ledger row can be stored without a direct account.
		/// </summary>
		[DataColumn(CName_fk_account, 8, typeof(System.Int32?), IsNullable = true, IsForeign = true, ForeignType = typeof(Account))]
		public System.Int32? AccountId
		{
			get { return GetValue<System.Int32?>(8); }
			set { SetValue(8, value); }
		}

		public const string CName_fk_resourceMembershipId = @"fk_resourceMembershipId";
		/// <summary>
		/// Optional key whose foreign type is ResourceMembershipOID; the ResourceMembership
		/// navigation property reads the same ordinal 9.
		/// </summary>
		[DataColumn(CName_fk_resourceMembershipId, 9, typeof(System.Int32?), IsNullable = true, IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
		public System.Int32? ResourceMembershipId
		{
			get { return GetValue<System.Int32?>(9); }
			set { SetValue(9, value); }
		}

		public const string CName_fk_activity = @"fk_activity";
		[DataColumn(CName_fk_activity, 10, typeof(System.Int32?), IsNullable = true, IsForeign = true, ForeignType = typeof(Activity))]
		public System.Int32? ActivityId
		{
			get { return GetValue<System.Int32?>(10); }
			set { SetValue(10, value); }
		}

		public const string CName_transactionEndTime = @"transactionEndTime";
		/// <summary>
		/// Nullable counterpart of TransactionTime: same converter, but IsNullable is set and the
		/// property is DateTime?, so null means no end time has been set.
		/// </summary>
		[DataColumn(CName_transactionEndTime, 11, typeof(System.Int32?), IsNullable = true, ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? TransactionEndTime
		{
			get { return GetConvertedValue<System.DateTime?>(11); }
			set { SetConvertedValue(11, value); }
		}

		public const string CName_isManual = @"isManual";
		[DataColumn(CName_isManual, 12, typeof(System.Boolean))]
		public System.Boolean IsManual
		{
			get { return GetValue<System.Boolean>(12); }
			set { SetValue(12, value); }
		}

		/// <summary>
		/// Each navigation getter resolves the related row from the key at the ordinal it passes:
		/// Account uses 8, matching AccountId, and the rest follow their own key columns in the
		/// same way.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Account Account
		{
			get { return GetRelatedValue<Account, Account.Operands>(8); }
			set { SetRelatedValue(8, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AccountPeriod AccountPeriod
		{
			get { return GetRelatedValue<AccountPeriod, AccountPeriod.Operands>(2); }
			set { SetRelatedValue(2, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Activity Activity
		{
			get { return GetRelatedValue<Activity, Activity.Operands>(10); }
			set { SetRelatedValue(10, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ResourceMembershipOID ResourceMembership
		{
			get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(9); }
			set { SetRelatedValue(9, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Workpass WorkPass
		{
			get { return GetRelatedValue<Workpass, Workpass.Operands>(6); }
			set { SetRelatedValue(6, value); }
		}


		/// <summary>
		/// Shared singleton operands; calling new Operands() gives a separate non-singleton
		/// instance.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		#region Operands

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(AccountLedger), isSingleton) { }
			/// <summary>
			/// Join constructor: relation is the key operand to join on, source is the operands the
			/// join starts from, and orNull is the flag the OrNull properties set.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(AccountLedger), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new AccountLedger(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<AccountLedger>(); }


			/// <summary>
			/// Operand properties cover ordinals 2 to 12; there is none for Id or RowVersion.
			/// </summary>
			public PropertyOperand AccountPeriodId { get { return GetProperty(2); } }
			public PropertyOperand TransactionTime { get { return GetProperty(3); } }
			public PropertyOperand Amount { get { return GetProperty(4); } }
			public PropertyOperand Sum { get { return GetProperty(5); } }
			public PropertyOperand WorkPassId { get { return GetProperty(6); } }
			public PropertyOperand Dirty { get { return GetProperty(7); } }
			public PropertyOperand AccountId { get { return GetProperty(8); } }
			public PropertyOperand ResourceMembershipId { get { return GetProperty(9); } }
			public PropertyOperand ActivityId { get { return GetProperty(10); } }
			public PropertyOperand TransactionEndTime { get { return GetProperty(11); } }
			public PropertyOperand IsManual { get { return GetProperty(12); } }


			/// <summary>
			/// Many-to-one joins start from this entity's own key ordinal and pass a null source;
			/// each OrNull twin differs only by passing true.
			/// </summary>
			public Account.Operands Account { get { return new Account.Operands(GetProperty(8), null, false); } }
			public Account.Operands AccountOrNull { get { return new Account.Operands(GetProperty(8), null, true); } }


			public AccountPeriod.Operands AccountPeriod { get { return new AccountPeriod.Operands(GetProperty(2), null, false); } }
			public AccountPeriod.Operands AccountPeriodOrNull { get { return new AccountPeriod.Operands(GetProperty(2), null, true); } }


			public Activity.Operands Activity { get { return new Activity.Operands(GetProperty(10), null, false); } }
			public Activity.Operands ActivityOrNull { get { return new Activity.Operands(GetProperty(10), null, true); } }


			public ResourceMembershipOID.Operands ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(9), null, false); } }
			public ResourceMembershipOID.Operands ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(9), null, true); } }


			public Workpass.Operands WorkPass { get { return new Workpass.Operands(GetProperty(6), null, false); } }
			public Workpass.Operands WorkPassOrNull { get { return new Workpass.Operands(GetProperty(6), null, true); } }


			/// <summary>
			/// Builds a new instance from relation, source and orNull.
			/// </summary>
			public override EntityOperands Clone() { return new AccountLedger.Operands(relation, source, orNull); }

			/// <summary>
			/// Creates the copy first and hands it to the delegate, so the filter is built against
			/// the object that will hold it while this instance keeps its own state; hides the base
			/// method to return the typed class.
			/// </summary>
			public new AccountLedger.Operands WithFilter(JoinFilter<AccountLedger.Operands> filter)
			{
				AccountLedger.Operands result = new AccountLedger.Operands(relation, source, orNull);
				result.SetFilter(filter(result));
				return result;
			}
			
			/// <summary>
			/// As in WithFilter, the lock hint is set on a new copy, not on this instance.
			/// </summary>
			public new AccountLedger.Operands WithLock(TableLock lockHint)
			{
				AccountLedger.Operands result = new AccountLedger.Operands(relation, source, orNull);
				result.SetLockHint(lockHint);
				return result;
			}
		}

		#endregion
	}

	#endregion
}
