/*
 * Maps TSAccountExternalId, whose rows tie an Account (fk_Account, ordinal 4) to an identifier
 * string (externalId) within an ExternalSystem (fk_externalSystem, ordinal 2). Both the entity and
 * its Operands also implement the external-identifier interfaces alongside the usual ORM base
 * types. Account's reverse navigation reads this class's Op.AccountId, so ordinal 4 links the two
 * tables from either side. The navigations declared here run forward through the local foreign-key
 * operands.
 */
using System.Diagnostics;
using System.Xml.Serialization;

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Converters;

namespace LanvoTo.Entities
{
	/// <summary>
	/// OR Mapped class for <see cref="AccountExternalId" />.
	/// </summary>
	[ DataTableAttribute( "TSAccountExternalId" ) ]
	public class AccountExternalId : DataEntity, IExternalIdentifierEntity
	{
		#region Operands
		public static readonly Operands Op = new Operands( true );
		public class Operands : EntityOperands, IExternalIdentifierOperands
		{
			#region Constructors
			public Operands() : this( false ) {}

			internal Operands( bool isSingleton ) : base( typeof( AccountExternalId ), isSingleton ) {}

			public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
			: base( typeof ( AccountExternalId ), relation, source, orNull ) {}

			public override DataEntity CreateEntity()
			{
				return new AccountExternalId();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<AccountExternalId>();
			}
			#endregion

			#region Properties
			public PropertyOperand ExternalSystemId
			{
				get { return GetProperty( 2 ); }
			}

			public PropertyOperand ExternalId
			{
				get { return GetProperty( 3 ); }
			}

			/// <summary>
			/// Account reads this operand through AccountExternalId.Op.AccountId for its reverse
			/// navigation, so its index must stay 4 to match fk_Account.
			/// </summary>
			public PropertyOperand AccountId
			{
				get { return GetProperty( 4 ); }
			}
			#endregion

			#region Navigation properties
			/// <summary>
			/// Forward navigations reuse the local foreign-key operands, 4 for Account and 2 for
			/// ExternalSystem, with a null source; each OrNull twin passes true for orNull.
			/// </summary>
			public Account.Operands Account
			{
				get
				{
					return new Account.Operands( GetProperty( 4 ), null, false );
				}
			}

			public Account.Operands AccountOrNull
			{
				get
				{
					return new Account.Operands( GetProperty( 4 ), null, true );
				}
			}

			public ExternalSystem.Operands ExternalSystem
			{
				get
				{
					return new ExternalSystem.Operands( GetProperty( 2 ), null, false );
				}
			}

			public ExternalSystem.Operands ExternalSystemOrNull
			{
				get
				{
					return new ExternalSystem.Operands( GetProperty( 2 ), null, true );
				}
			}
			#endregion

			#region Methods

			public override EntityOperands Clone()
			{
				return new Operands( relation, source, orNull );
			}

			/// <summary>
			/// Same copy-then-filter pattern as the other entities: the delegate sees the copy, and
			/// only the copy is changed.
			/// </summary>
			public new Operands WithFilter( JoinFilter<Operands> filter )
			{
				Operands result = new Operands( relation, source, orNull );

				result.SetFilter( filter.Invoke( result ) );

				return result;
			}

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

		protected override EntityOperands GetOperands()
		{
			return Op;
		}

		/// <summary>
		/// The key column here is pk_map.
		/// </summary>
		public static string CName_pk_map { get { return "pk_map"; } }
		[ DataColumnAttribute( "pk_map", 0, typeof ( int? ), IsIdentity = true ) ]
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

		public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }
		/// <summary>
		/// Both foreign keys are plain ints, so every row carries an external-system key and an
		/// account key.
		/// </summary>
		[ DataColumnAttribute( "fk_externalSystem", 2, typeof ( int ), IsForeign = true, ForeignType = typeof (ExternalSystem) ) ]
		public int ExternalSystemId
		{
			get { return GetValue<int>( 2 ); }
			set { SetValue<int>( 2, value ); }
		}

		public static string CName_externalId { get { return "externalId"; } }
		/// <summary>
		/// externalId is a non-nullable string of at most 50 characters.
		/// </summary>
		[ DataColumnAttribute( "externalId", 3, typeof ( string ), MaxLength = 50L ) ]
		public string ExternalId
		{
			get { return GetValue<string>( 3 ); }
			set { SetValue<string>( 3, value ); }
		}

		public static string CName_fk_Account { get { return "fk_Account"; } }
		[ DataColumnAttribute( "fk_Account", 4, typeof ( int ), IsForeign = true, ForeignType = typeof (Account) ) ]
		public int AccountId
		{
			get { return GetValue<int>( 4 ); }
			set { SetValue<int>( 4, value ); }
		}
		#endregion
		
		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Account Account
		{
			// Relation accessors use the same ordinals as the foreign-key properties they mirror:
			// 4 for Account and 2 for ExternalSystem.
			get { return GetRelatedValue<Account, Account.Operands>( 4 ); }
			set { SetRelatedValue<Account>( 4, value ); } 
		}

		#endregion

		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ExternalSystem ExternalSystem
		{
			get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>( 2 ); }
			set { SetRelatedValue<ExternalSystem>( 2, value ); } 
		}

		#endregion
	}
}
