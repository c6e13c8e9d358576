/*
 * Maps TSAccountDomain onto an entity holding a name, a boolean flag and a nullable conceptLevel,
 * read and written by column ordinal. Its nested Operands class exposes query operands by the same
 * ordinals. It also offers one reverse navigation to AccountGroup, built from
 * AccountGroup.Op.AccountDomainId with this operand set as source. The static Op is the shared
 * instance GetOperands returns. WithFilter and WithLock return configured copies instead of
 * altering the instance they are called on.
 */
using System.Diagnostics;
using System.Xml.Serialization;

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Converters;

namespace LanvoTo.Entities
{
	/// <summary>
	/// OR Mapped class for <see cref="AccountDomain" />.
	/// </summary>
	[ DataTableAttribute( "TSAccountDomain" ) ]
	public class AccountDomain : DataEntity
	{
		#region Operands
		public static readonly Operands Op = new Operands( true );
		public class Operands : EntityOperands
		{
			#region Constructors
			public Operands() : this( false ) {}

			internal Operands( bool isSingleton ) : base( typeof( AccountDomain ), isSingleton ) {}

			public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
			: base( typeof ( AccountDomain ), relation, source, orNull ) {}

			public override DataEntity CreateEntity()
			{
				return new AccountDomain();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<AccountDomain>();
			}
			#endregion

			#region Properties
			public PropertyOperand Name
			{
				get { return GetProperty( 2 ); }
			}

			public PropertyOperand AllowMultipleAccountAssignmentsToActivityFromDomain
			{
				get { return GetProperty( 3 ); }
			}

			public PropertyOperand ConceptLevel
			{
				get { return GetProperty( 4 ); }
			}
			#endregion

			#region Navigation properties

			/// <summary>
			/// AccountGroup rows point at a domain through AccountDomainId; the OrNull variant
			/// differs only in passing true for orNull.
			/// </summary>
			public AccountGroup.Operands AccountGroupByAccountDomain
			{
				get
				{
					return new AccountGroup.Operands( AccountGroup.Op.AccountDomainId, this, false );
				}
			}

			public AccountGroup.Operands AccountGroupOrNullByAccountDomain
			{
				get
				{
					return new AccountGroup.Operands( AccountGroup.Op.AccountDomainId, this, true );
				}
			}
			#endregion

			#region Methods

			public override EntityOperands Clone()
			{
				return new Operands( relation, source, orNull );
			}

			/// <summary>
			/// The filter is built against, and set on, the fresh copy only. New hides the base
			/// method so callers get the typed Operands back.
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
		/// The key column is named plain pk, unlike pk_account on Account.
		/// </summary>
		public static string CName_pk { get { return "pk"; } }
		[ DataColumnAttribute( "pk", 0, typeof ( int? ), IsIdentity = true ) ]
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
		/// Name holds at most 450 characters and is not nullable; conceptLevel below is the only
		/// nullable column.
		/// </summary>
		[ DataColumnAttribute( "name", 2, typeof ( string ), MaxLength = 450L ) ]
		public string Name
		{
			get { return GetValue<string>( 2 ); }
			set { SetValue<string>( 2, value ); }
		}

		public static string CName_allowMultipleAccountAssignmentsToActivityFromDomain { get { return "allowMultipleAccountAssignmentsToActivityFromDomain"; } }
		[ DataColumnAttribute( "allowMultipleAccountAssignmentsToActivityFromDomain", 3, typeof ( bool ) ) ]
		public bool AllowMultipleAccountAssignmentsToActivityFromDomain
		{
			get { return GetValue<bool>( 3 ); }
			set { SetValue<bool>( 3, value ); }
		}

		public static string CName_conceptLevel { get { return "conceptLevel"; } }
		[ DataColumnAttribute( "conceptLevel", 4, typeof ( int? ), IsNullable = true ) ]
		public int? ConceptLevel
		{
			get { return GetValue<int?>( 4 ); }
			set { SetValue<int?>( 4, value ); }
		}
		#endregion
		
		#region Relations

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountGroup> AccountGroupByAccountDomain
		{
			get
			{
				// Uses the same AccountGroup.Op.AccountDomainId operand as the Operands navigation
				// above, so both describe one relation.
				return GetRelatedValues<AccountGroup, AccountGroup.Operands>( AccountGroup.Op.AccountDomainId );
			}
		}

		#endregion
	}
}
