/*
 * Maps the TSAccount table onto an entity whose column values are read and written by ordinal, 0
 * and 1 being the key and row version and 2 to 11 the data columns. The nested Operands class
 * supplies query operands for those columns by the same ordinals. Its forward navigations start
 * from this table's foreign-key operands (6 and 7). Its reverse navigations start from each
 * referencing table's AccountId-style operand, with this operand set as source. The static Op is
 * what GetOperands returns. The entity's relation properties mirror the Operands navigations one
 * for one, through GetRelatedValue and GetRelatedValues.
 */
using System.Diagnostics;
using System.Xml.Serialization;

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Converters;

namespace LanvoTo.Entities
{
	/// <summary>
	/// OR Mapped class for <see cref="Account" />.
	/// </summary>
	[ DataTableAttribute( "TSAccount" ) ]
	public class Account : DataEntity
	{
		#region Operands
		/// <summary>
		/// Shared instance built through the internal singleton constructor; GetOperands hands it
		/// out, and other entities read Account key operands from their own Op in the same way.
		/// </summary>
		public static readonly Operands Op = new Operands( true );
		public class Operands : EntityOperands
		{
			#region Constructors
			/// <summary>
			/// The public constructor yields a non-singleton root operand set, as opposed to the
			/// shared Op.
			/// </summary>
			public Operands() : this( false ) {}

			internal Operands( bool isSingleton ) : base( typeof( Account ), isSingleton ) {}

			/// <summary>
			/// Used by navigation properties: relation is the key operand linking two tables, and
			/// source is the operand set the navigation starts from, null when starting from this
			/// table's own foreign-key column.
			/// </summary>
			public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
			: base( typeof ( Account ), relation, source, orNull ) {}

			/// <summary>
			/// These overrides give the generic base class a way to produce Account instances and
			/// typed Account collections.
			/// </summary>
			public override DataEntity CreateEntity()
			{
				return new Account();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<Account>();
			}
			#endregion

			#region Properties
			/// <summary>
			/// Each index here matches the ordinal in the matching DataColumnAttribute and in the
			/// entity's GetValue and SetValue calls, for example Name is 2 in all three places.
			/// Keep all three in step when columns are added or reordered.
			/// </summary>
			public PropertyOperand Name
			{
				get { return GetProperty( 2 ); }
			}

			public PropertyOperand Unit
			{
				get { return GetProperty( 3 ); }
			}

			public PropertyOperand TopLimit
			{
				get { return GetProperty( 4 ); }
			}

			public PropertyOperand BottomLimit
			{
				get { return GetProperty( 5 ); }
			}

			public PropertyOperand AccountGroupId
			{
				get { return GetProperty( 6 ); }
			}

			public PropertyOperand DefaultAccountTypeId
			{
				get { return GetProperty( 7 ); }
			}

			public PropertyOperand Properties
			{
				get { return GetProperty( 8 ); }
			}

			public PropertyOperand IsPrivileged
			{
				get { return GetProperty( 9 ); }
			}

			public PropertyOperand Description
			{
				get { return GetProperty( 10 ); }
			}

			public PropertyOperand LockedByAttest
			{
				get { return GetProperty( 11 ); }
			}
			#endregion

			#region Navigation properties
			/// <summary>
			/// Many-to-one navigation built on this table's fk_accountGroup operand (index 6) with
			/// no source. The OrNull twin below differs only in passing true for orNull.
			/// </summary>
			public AccountGroup.Operands AccountGroup
			{
				get
				{
					return new AccountGroup.Operands( GetProperty( 6 ), null, false );
				}
			}

			public AccountGroup.Operands AccountGroupOrNull
			{
				get
				{
					return new AccountGroup.Operands( GetProperty( 6 ), null, true );
				}
			}

			/// <summary>
			/// Same pattern over fk_defaultAccountType (index 7), the nullable foreign key.
			/// </summary>
			public DefaultAccountType.Operands DefaultAccountType
			{
				get
				{
					return new DefaultAccountType.Operands( GetProperty( 7 ), null, false );
				}
			}

			public DefaultAccountType.Operands DefaultAccountTypeOrNull
			{
				get
				{
					return new DefaultAccountType.Operands( GetProperty( 7 ), null, true );
				}
			}

			/// <summary>
			/// One-to-many navigations run the other way: the relation is the referencing table's
			/// AccountId operand, taken from its static Op, and this instance is passed as source.
			/// Each OrNull twin differs only in the flag.
			/// </summary>
			public AccountExternalId.Operands AccountExternalIdByAccount
			{
				get
				{
					return new AccountExternalId.Operands( AccountExternalId.Op.AccountId, this, false );
				}
			}

			public AccountExternalId.Operands AccountExternalIdOrNullByAccount
			{
				get
				{
					return new AccountExternalId.Operands( AccountExternalId.Op.AccountId, this, true );
				}
			}

			public AccountLedger.Operands AccountLedgerByAccount
			{
				get
				{
					return new AccountLedger.Operands( AccountLedger.Op.AccountId, this, false );
				}
			}

			public AccountLedger.Operands AccountLedgerOrNullByAccount
			{
				get
				{
					return new AccountLedger.Operands( AccountLedger.Op.AccountId, this, true );
				}
			}

			public AccountPeriod.Operands AccountPeriodByAccount
			{
				get
				{
					return new AccountPeriod.Operands( AccountPeriod.Op.AccountId, this, false );
				}
			}

			public AccountPeriod.Operands AccountPeriodOrNullByAccount
			{
				get
				{
					return new AccountPeriod.Operands( AccountPeriod.Op.AccountId, this, true );
				}
			}

			public AccountTransaction.Operands AccountTransactionByAccount
			{
				get
				{
					return new AccountTransaction.Operands( AccountTransaction.Op.AccountId, this, false );
				}
			}

			public AccountTransaction.Operands AccountTransactionOrNullByAccount
			{
				get
				{
					return new AccountTransaction.Operands( AccountTransaction.Op.AccountId, this, true );
				}
			}

			/// <summary>
			/// The operand name AccontId must match the member as declared on
			/// ActivityAccountAssignment.Operands, and these property names follow it as it stands.
			/// </summary>
			public ActivityAccountAssignment.Operands ActivityAccountAssignmentByAccont
			{
				get
				{
					return new ActivityAccountAssignment.Operands( ActivityAccountAssignment.Op.AccontId, this, false );
				}
			}

			public ActivityAccountAssignment.Operands ActivityAccountAssignmentOrNullByAccont
			{
				get
				{
					return new ActivityAccountAssignment.Operands( ActivityAccountAssignment.Op.AccontId, this, true );
				}
			}

			public RalnerelInstance2Account.Operands RalnerelInstance2AccountByAccount
			{
				get
				{
					return new RalnerelInstance2Account.Operands( RalnerelInstance2Account.Op.AccountId, this, false );
				}
			}

			public RalnerelInstance2Account.Operands RalnerelInstance2AccountOrNullByAccount
			{
				get
				{
					return new RalnerelInstance2Account.Operands( RalnerelInstance2Account.Op.AccountId, this, true );
				}
			}

			public RalnerelIntervalRule.Operands RalnerelIntervalRuleByAccount
			{
				get
				{
					return new RalnerelIntervalRule.Operands( RalnerelIntervalRule.Op.AccountId, this, false );
				}
			}

			public RalnerelIntervalRule.Operands RalnerelIntervalRuleOrNullByAccount
			{
				get
				{
					return new RalnerelIntervalRule.Operands( RalnerelIntervalRule.Op.AccountId, this, true );
				}
			}

			public Contract2Account.Operands Contract2AccountByAccount
			{
				get
				{
					return new Contract2Account.Operands( Contract2Account.Op.AccountId, this, false );
				}
			}

			public Contract2Account.Operands Contract2AccountOrNullByAccount
			{
				get
				{
					return new Contract2Account.Operands( Contract2Account.Op.AccountId, this, true );
				}
			}

			public PayrollAccountCode.Operands PayrollAccountCodeByAccount
			{
				get
				{
					return new PayrollAccountCode.Operands( PayrollAccountCode.Op.AccountId, this, false );
				}
			}

			public PayrollAccountCode.Operands PayrollAccountCodeOrNullByAccount
			{
				get
				{
					return new PayrollAccountCode.Operands( PayrollAccountCode.Op.AccountId, this, true );
				}
			}
			#endregion

			#region Methods

			/// <summary>
			/// Copies are built from relation, source and orNull alone, the three values the
			/// relation constructor accepts.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new Operands( relation, source, orNull );
			}

			/// <summary>
			/// The new modifier hides the base member with a typed return, so chained calls keep
			/// Account's navigation properties. A call through an EntityOperands reference reaches
			/// the base version instead. The filter delegate is invoked on the fresh copy, so its
			/// conditions are built against the copy's operands, and only the copy receives
			/// SetFilter.
			/// </summary>
			public new Operands WithFilter( JoinFilter<Operands> filter )
			{
				Operands result = new Operands( relation, source, orNull );

				result.SetFilter( filter.Invoke( result ) );

				return result;
			}

			/// <summary>
			/// Same copy-then-set pattern as WithFilter, applying the lock hint to the copy only.
			/// </summary>
			public new Operands WithLock( TableLock lockHint )
			{
				Operands result = new Operands( relation, source, orNull );

				result.SetLockHint( lockHint );

				return result;
			}
			#endregion
		}
		#endregion
		
		#region Constructors

		#endregion
		
		#region Overrides

		/// <summary>
		/// Every Account instance reports the one shared Op, so operand lookups do not depend on
		/// which instance asks.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		/// <summary>
		/// Each CName_ property repeats a column name from the attribute beneath it as a plain
		/// string; the two must stay identical.
		/// </summary>
		public static string CName_pk_account { get { return "pk_account"; } }
		/// <summary>
		/// Id and RowVersion have getters only, so entity code cannot assign the identity or
		/// row-version columns (ordinals 0 and 1).
		/// </summary>
		[ DataColumnAttribute( "pk_account", 0, typeof ( int? ), IsIdentity = true ) ]
		public override int? Id
		{
			get { return GetValue<int?>( 0 ); }
		}

		public static string CName_rowVersion { get { return "rowVersion"; } }
		[ DataColumnAttribute( "rowVersion", 1, typeof ( int? ), IsRowVersion = true ) ]
		public override int? RowVersion
		{
			get { return GetValue<int?>( 1 ); }
		}

		#endregion

		#region Properties

		public static string CName_name { get { return "name"; } }
		/// <summary>
		/// Each attribute gives column name, ordinal, storage type and options; ordinals follow
		/// declaration order and match the Operands indexes.
		/// </summary>
		[ DataColumnAttribute( "name", 2, typeof ( string ), MaxLength = 500L ) ]
		public string Name
		{
			get { return GetValue<string>( 2 ); }
			set { SetValue<string>( 2, value ); }
		}

		public static string CName_unit { get { return "unit"; } }
		/// <summary>
		/// Unit is stored as int and passed through EnumEntityValueConverter&lt;AccountUnit&gt;,
		/// which is why it uses GetConvertedValue and SetConvertedValue rather than GetValue.
		/// </summary>
		[ DataColumnAttribute( "unit", 3, typeof ( int ), ValueConverterType = typeof ( EnumEntityValueConverter<AccountUnit> ) ) ]
		public AccountUnit Unit
		{
			get { return GetConvertedValue<AccountUnit>( 3 ); }
			set { SetConvertedValue<AccountUnit>( 3, value ); }
		}

		public static string CName_topLimit { get { return "topLimit"; } }
		/// <summary>
		/// TopLimit and BottomLimit are nullable long columns, so null is a valid stored value for
		/// either.
		/// </summary>
		[ DataColumnAttribute( "topLimit", 4, typeof ( long? ), IsNullable = true ) ]
		public long? TopLimit
		{
			get { return GetValue<long?>( 4 ); }
			set { SetValue<long?>( 4, value ); }
		}

		public static string CName_bottomLimit { get { return "bottomLimit"; } }
		[ DataColumnAttribute( "bottomLimit", 5, typeof ( long? ), IsNullable = true ) ]
		public long? BottomLimit
		{
			get { return GetValue<long?>( 5 ); }
			set { SetValue<long?>( 5, value ); }
		}

		public static string CName_fk_accountGroup { get { return "fk_accountGroup"; } }
		/// <summary>
		/// AccountGroupId is a plain int, unlike DefaultAccountTypeId below, so an Account always
		/// carries a group key value.
		/// </summary>
		[ DataColumnAttribute( "fk_accountGroup", 6, typeof ( int ), IsForeign = true, ForeignType = typeof (AccountGroup) ) ]
		public int AccountGroupId
		{
			get { return GetValue<int>( 6 ); }
			set { SetValue<int>( 6, value ); }
		}

		public static string CName_fk_defaultAccountType { get { return "fk_defaultAccountType"; } }
		[ DataColumnAttribute( "fk_defaultAccountType", 7, typeof ( int? ), IsNullable = true, IsForeign = true, ForeignType = typeof (DefaultAccountType) ) ]
		public int? DefaultAccountTypeId
		{
			get { return GetValue<int?>( 7 ); }
			set { SetValue<int?>( 7, value ); }
		}

		public static string CName_properties { get { return "properties"; } }
		/// <summary>
		/// Properties uses the same enum-converter pattern over AccountPropterties.
		/// </summary>
		[ DataColumnAttribute( "properties", 8, typeof ( int ), ValueConverterType = typeof ( EnumEntityValueConverter<AccountPropterties> ) ) ]
		public AccountPropterties Properties
		{
			get { return GetConvertedValue<AccountPropterties>( 8 ); }
			set { SetConvertedValue<AccountPropterties>( 8, value ); }
		}

		public static string CName_IsPrivileged { get { return "IsPrivileged"; } }
		[ DataColumnAttribute( "IsPrivileged", 9, typeof ( bool ) ) ]
		public bool IsPrivileged
		{
			get { return GetValue<bool>( 9 ); }
			set { SetValue<bool>( 9, value ); }
		}

		public static string CName_description { get { return "description"; } }
		/// <summary>
		/// Description is nullable, unlike Name, which is declared without IsNullable.
		/// </summary>
		[ DataColumnAttribute( "description", 10, typeof ( string ), IsNullable = true, MaxLength = 1073741823L ) ]
		public string Description
		{
			get { return GetValue<string>( 10 ); }
			set { SetValue<string>( 10, value ); }
		}

		public static string CName_lockedByAttest { get { return "lockedByAttest"; } }
		[ DataColumnAttribute( "lockedByAttest", 11, typeof ( bool ) ) ]
		public bool LockedByAttest
		{
			get { return GetValue<bool>( 11 ); }
			set { SetValue<bool>( 11, value ); }
		}
		#endregion
		
		#region Relations

		/// <summary>
		/// DebuggerBrowsable Never hides these relation properties from debugger windows, so
		/// inspecting an entity does not evaluate their getters.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AccountGroup AccountGroup
		{
			// Uses ordinal 6, the same as AccountGroupId, so both properties describe the
			// fk_accountGroup column.
			get { return GetRelatedValue<AccountGroup, AccountGroup.Operands>( 6 ); }
			set { SetRelatedValue<AccountGroup>( 6, value ); } 
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultAccountType DefaultAccountType
		{
			get { return GetRelatedValue<DefaultAccountType, DefaultAccountType.Operands>( 7 ); }
			set { SetRelatedValue<DefaultAccountType>( 7, value ); } 
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountExternalId> AccountExternalIdByAccount
		{
			get
			{
				// Each collection is fetched through the referencing entity's AccountId operand
				// from its static Op, the same operand the matching Operands navigation uses.
				return GetRelatedValues<AccountExternalId, AccountExternalId.Operands>( AccountExternalId.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountLedger> AccountLedgerByAccount
		{
			get
			{
				return GetRelatedValues<AccountLedger, AccountLedger.Operands>( AccountLedger.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountPeriod> AccountPeriodByAccount
		{
			get
			{
				return GetRelatedValues<AccountPeriod, AccountPeriod.Operands>( AccountPeriod.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountTransaction> AccountTransactionByAccount
		{
			get
			{
				return GetRelatedValues<AccountTransaction, AccountTransaction.Operands>( AccountTransaction.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<ActivityAccountAssignment> ActivityAccountAssignmentByAccont
		{
			get
			{
				return GetRelatedValues<ActivityAccountAssignment, ActivityAccountAssignment.Operands>( ActivityAccountAssignment.Op.AccontId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<RalnerelInstance2Account> RalnerelInstance2AccountByAccount
		{
			get
			{
				return GetRelatedValues<RalnerelInstance2Account, RalnerelInstance2Account.Operands>( RalnerelInstance2Account.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<RalnerelIntervalRule> RalnerelIntervalRuleByAccount
		{
			get
			{
				return GetRelatedValues<RalnerelIntervalRule, RalnerelIntervalRule.Operands>( RalnerelIntervalRule.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Contract2Account> Contract2AccountByAccount
		{
			get
			{
				return GetRelatedValues<Contract2Account, Contract2Account.Operands>( Contract2Account.Op.AccountId );
			}
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<PayrollAccountCode> PayrollAccountCodeByAccount
		{
			get
			{
				return GetRelatedValues<PayrollAccountCode, PayrollAccountCode.Operands>( PayrollAccountCode.Op.AccountId );
			}
		}

		#endregion
	}
}
