/*
 * Maps rows of the TSAccountPeriod table to AccountPeriod objects and supplies typed query
 * operands. Each column is read and written by ordinal through the DataEntity base; From and To
 * are stored as Int32 and converted to DateTime values by NullableDateTimeConverter. A period
 * points to one required Account and one required ResourceMembershipOID, and collects the
 * AccountLedger rows whose AccountPeriodId refers to it. Operands repeats the ordinals for filters
 * and joins, and Op holds its shared instance.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;
using System.Xml.Serialization;


namespace LanvoTo.Entities
{
	#region Entity Class AccountPeriod

	[DataTable(@"TSAccountPeriod")]
	public class AccountPeriod : DataEntity
	{
		/// <summary>
		/// Gives the base class the shared Op, one column description for every period instance.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		public const string CName_pk_accountPeriod = @"pk_accountPeriod";
		/// <summary>
		/// Identity key at ordinal 0, with no setter.
		/// </summary>
		[DataColumn(CName_pk_accountPeriod, 0, typeof(System.Int32?), IsIdentity = true)]
		public override System.Int32? Id { get { return GetValue<System.Int32?>(0); } }

		public const string CName_rowVersion = @"rowVersion";
		/// <summary>
		/// Row version at ordinal 1 is read-only and has no counterpart in Operands.
		/// </summary>
		[DataColumn(CName_rowVersion, 1, typeof(System.Int32?), IsRowVersion = true)]
		public override System.Int32? RowVersion { get { return GetValue<System.Int32?>(1); } }

		public const string CName_from = @"from";
		/// <summary>
		/// From is a non-nullable DateTime read through the converter from the Int32 column at
		/// ordinal 2.
		/// </summary>
		[DataColumn(CName_from, 2, typeof(System.Int32), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime From
		{
			get { return GetConvertedValue<System.DateTime>(2); }
			set { SetConvertedValue(2, value); }
		}

		public const string CName_to = @"to";
		/// <summary>
		/// To is read and written as DateTime?, so callers must handle null, whereas From can never
		/// be null.
		/// </summary>
		[DataColumn(CName_to, 3, typeof(System.Int32), ValueConverterType = typeof(PRITANEX.Shared.Converters.NullableDateTimeConverter))]
		public System.DateTime? To
		{
			get { return GetConvertedValue<System.DateTime?>(3); }
			set { SetConvertedValue(3, value); }
		}

		public const string CName_fk_account = @"fk_account";
		/// <summary>
		/// Required account key (non-nullable), while AccountLedger.AccountId is optional; the
		/// Account navigation property uses the same ordinal 4.
		/// </summary>
		[DataColumn(CName_fk_account, 4, typeof(System.Int32), IsForeign = true, ForeignType = typeof(Account))]
		public System.Int32 AccountId
		{
			get { return GetValue<System.Int32>(4); }
			set { SetValue(4, value); }
		}

		public const string CName_balanceIn = @"balanceIn";
		/// <summary>
		/// Int64 column, the same width as AccountLedger.Sum.
		/// </summary>
		[DataColumn(CName_balanceIn, 5, typeof(System.Int64))]
		public System.Int64 BalanceIn
		{
			get { return GetValue<System.Int64>(5); }
			set { SetValue(5, value); }
		}

		public const string CName_fk_resourceMembershipId = @"fk_resourceMembershipId";
		/// <summary>
		/// Required here, whereas AccountLedger holds the same key as nullable; ResourceMembership
		/// below reads ordinal 6.
		/// </summary>
		[DataColumn(CName_fk_resourceMembershipId, 6, typeof(System.Int32), IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
		public System.Int32 ResourceMembershipId
		{
			get { return GetValue<System.Int32>(6); }
			set { SetValue(6, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Account Account
		{
			get { return GetRelatedValue<Account, Account.Operands>(4); }
			set { SetRelatedValue(4, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ResourceMembershipOID ResourceMembership
		{
			get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(6); }
			set { SetRelatedValue(6, value); }
		}

		/// <summary>
		/// Ledger rows are found through AccountLedger.Op.AccountPeriodId, the required key that
		/// each ledger row sets.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountLedger> AccountLedgerByAccountPeriod
		{
			get { return GetRelatedValues<AccountLedger, AccountLedger.Operands>(AccountLedger.Op.AccountPeriodId); }
		}

		/// <summary>
		/// Shared singleton operands, returned by GetOperands.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		#region Operands

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(AccountPeriod), isSingleton) { }
			/// <summary>
			/// Join constructor: relation is the key operand, source is the operands the join
			/// starts from, and orNull is the flag the OrNull properties set.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(AccountPeriod), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new AccountPeriod(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<AccountPeriod>(); }


			public PropertyOperand From { get { return GetProperty(2); } }
			public PropertyOperand To { get { return GetProperty(3); } }
			public PropertyOperand AccountId { get { return GetProperty(4); } }
			public PropertyOperand BalanceIn { get { return GetProperty(5); } }
			public PropertyOperand ResourceMembershipId { get { return GetProperty(6); } }


			/// <summary>
			/// Parent-side joins pass this entity's own key ordinal and a null source; the OrNull
			/// versions pass true instead.
			/// </summary>
			public Account.Operands Account { get { return new Account.Operands(GetProperty(4), null, false); } }
			public Account.Operands AccountOrNull { get { return new Account.Operands(GetProperty(4), null, true); } }


			public ResourceMembershipOID.Operands ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(6), null, false); } }
			public ResourceMembershipOID.Operands ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(6), null, true); } }


			/// <summary>
			/// Child-side join: the relation is the ledger's key operand and the source is this
			/// instance, tying the ledger query to the current period operands.
			/// </summary>
			public AccountLedger.Operands AccountLedgerByAccountPeriod { get { return new AccountLedger.Operands(AccountLedger.Op.AccountPeriodId, this, false); } }
			public AccountLedger.Operands AccountLedgerOrNullByAccountPeriod { get { return new AccountLedger.Operands(AccountLedger.Op.AccountPeriodId, this, true); } }


			public override EntityOperands Clone() { return new AccountPeriod.Operands(relation, source, orNull); }

			/// <summary>
			/// Makes a copy with the same relation, source and orNull, lets the delegate build the
			/// filter against that copy, and returns it, leaving this instance as it was.
			/// </summary>
			public new AccountPeriod.Operands WithFilter(JoinFilter<AccountPeriod.Operands> filter)
			{
				AccountPeriod.Operands result = new AccountPeriod.Operands(relation, source, orNull);
				result.SetFilter(filter(result));
				return result;
			}
			
			/// <summary>
			/// The lock hint goes on a fresh copy only.
			/// </summary>
			public new AccountPeriod.Operands WithLock(TableLock lockHint)
			{
				AccountPeriod.Operands result = new AccountPeriod.Operands(relation, source, orNull);
				result.SetLockHint(lockHint);
				return result;
			}
		}

		#endregion
	}

	#endregion
}
