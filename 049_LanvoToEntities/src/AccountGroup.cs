/*
 * Maps rows of the TSAccountGroup table to AccountGroup objects and gives typed query operands for
 * the same columns. Each column has a name constant, a DataColumn attribute carrying an ordinal,
 * and a property that reads or writes the value at that ordinal through the DataEntity base.
 * Navigation properties reuse those ordinals: Parent and AccountDomain follow keys held in this
 * row. The collection properties find Account, RalnerelInstance and AccountGroup rows whose key
 * points back to this group. The nested Operands class repeats the ordinals for building filters
 * and joins, and Op holds one shared instance of it.
 */
using System;
using System.Diagnostics;
using PRITANEX.Shared.Orm;
using System.Xml.Serialization;


namespace LanvoTo.Entities
{
	#region Entity Class AccountGroup

	[DataTable(@"TSAccountGroup")]
	public class AccountGroup : DataEntity
	{
		/// <summary>
		/// Hands the base class the shared static Op, so every AccountGroup instance describes its
		/// columns through one Operands object instead of building its own.
		/// </summary>
		protected override EntityOperands GetOperands() { return Op; }

		public const string CName_pk_accountGroup = @"pk_accountGroup";
		/// <summary>
		/// Marked as the identity column and given no setter, so code cannot assign it; ordinal 0
		/// here must stay in step with GetValue(0).
		/// </summary>
		[DataColumn(CName_pk_accountGroup, 0, typeof(System.Int32?), IsIdentity = true)]
		public override System.Int32? Id { get { return GetValue<System.Int32?>(0); } }

		public const string CName_rowVersion = @"rowVersion";
		/// <summary>
		/// Row version at ordinal 1 is read-only like Id; Operands offers no property for ordinal 0
		/// or 1.
		/// </summary>
		[DataColumn(CName_rowVersion, 1, typeof(System.Int32?), IsRowVersion = true)]
		public override System.Int32? RowVersion { get { return GetValue<System.Int32?>(1); } }

		public const string CName_name = @"name";
		/// <summary>
		/// Ordinal 2 appears in this attribute, in the getter and setter, and in Operands.Name;
		/// renumbering one without the others would read or filter the wrong column.
		/// </summary>
		[DataColumn(CName_name, 2, typeof(System.String), MaxLength = 500)]
		public System.String Name
		{
			get { return GetValue<System.String>(2); }
			set { SetValue(2, value); }
		}

		public const string CName_fk_parent = @"fk_parent";
		/// <summary>
		/// Nullable key to another AccountGroup, so groups can form a tree and a null value means
		/// the group has no parent; Parent below addresses the same ordinal 3.
		/// </summary>
		[DataColumn(CName_fk_parent, 3, typeof(System.Int32?), IsNullable = true, IsForeign = true, ForeignType = typeof(AccountGroup))]
		public System.Int32? ParentId
		{
			get { return GetValue<System.Int32?>(3); }
			set { SetValue(3, value); }
		}

		public const string CName_fk_accountDomain = @"fk_accountDomain";
		/// <summary>
		/// Required key (plain Int32, not nullable), shared with the AccountDomain navigation
		/// property at ordinal 4.
		/// </summary>
		[DataColumn(CName_fk_accountDomain, 4, typeof(System.Int32), IsForeign = true, ForeignType = typeof(AccountDomain))]
		public System.Int32 AccountDomainId
		{
			get { return GetValue<System.Int32>(4); }
			set { SetValue(4, value); }
		}

		/// <summary>
		/// DebuggerBrowsable Never keeps debugger windows from evaluating this getter and the other
		/// navigation getters below.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AccountDomain AccountDomain
		{
			get { return GetRelatedValue<AccountDomain, AccountDomain.Operands>(4); }
			set { SetRelatedValue(4, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AccountGroup Parent
		{
			get { return GetRelatedValue<AccountGroup, AccountGroup.Operands>(3); }
			set { SetRelatedValue(3, value); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<Account> AccountByAccountGroup
		{
			// Children are found through the key operand on the other entity,
			// Account.Op.AccountGroupId, rather than through an ordinal of this class.
			get { return GetRelatedValues<Account, Account.Operands>(Account.Op.AccountGroupId); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<AccountGroup> AccountGroupByParent
		{
			// Self-relation: Op.ParentId is this class's own operand, so the result is the groups
			// whose fk_parent refers to this one.
			get { return GetRelatedValues<AccountGroup, AccountGroup.Operands>(Op.ParentId); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IRelatedCollection<RalnerelInstance> RalnerelInstanceByAccountGroup
		{
			get { return GetRelatedValues<RalnerelInstance, RalnerelInstance.Operands>(RalnerelInstance.Op.AccountGroupId); }
		}

		/// <summary>
		/// Built with isSingleton true; the public parameterless constructor yields a non-singleton
		/// instance instead.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		#region Operands

		public class Operands : EntityOperands
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(AccountGroup), isSingleton) { }
			/// <summary>
			/// Join constructor: relation is the key operand to join on, source is the operands the
			/// join starts from, and orNull is the flag the OrNull properties set.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) : base(typeof(AccountGroup), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new AccountGroup(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<AccountGroup>(); }


			public PropertyOperand Name { get { return GetProperty(2); } }
			public PropertyOperand ParentId { get { return GetProperty(3); } }
			public PropertyOperand AccountDomainId { get { return GetProperty(4); } }


			/// <summary>
			/// Many-to-one path: joins on this entity's own ordinal 4 with a null source;
			/// AccountDomainOrNull differs only by passing true.
			/// </summary>
			public AccountDomain.Operands AccountDomain { get { return new AccountDomain.Operands(GetProperty(4), null, false); } }
			public AccountDomain.Operands AccountDomainOrNull { get { return new AccountDomain.Operands(GetProperty(4), null, true); } }


			public AccountGroup.Operands Parent { get { return new AccountGroup.Operands(GetProperty(3), null, false); } }
			public AccountGroup.Operands ParentOrNull { get { return new AccountGroup.Operands(GetProperty(3), null, true); } }


			/// <summary>
			/// One-to-many path: the relation is the child's key operand and the source is this
			/// instance, tying the child query to the current operands.
			/// </summary>
			public Account.Operands AccountByAccountGroup { get { return new Account.Operands(Account.Op.AccountGroupId, this, false); } }
			public Account.Operands AccountOrNullByAccountGroup { get { return new Account.Operands(Account.Op.AccountGroupId, this, true); } }


			public AccountGroup.Operands AccountGroupByParent { get { return new AccountGroup.Operands(AccountGroup.Op.ParentId, this, false); } }
			public AccountGroup.Operands AccountGroupOrNullByParent { get { return new AccountGroup.Operands(AccountGroup.Op.ParentId, this, true); } }


			public RalnerelInstance.Operands RalnerelInstanceByAccountGroup { get { return new RalnerelInstance.Operands(RalnerelInstance.Op.AccountGroupId, this, false); } }
			public RalnerelInstance.Operands RalnerelInstanceOrNullByAccountGroup { get { return new RalnerelInstance.Operands(RalnerelInstance.Op.AccountGroupId, this, true); } }


			public override EntityOperands Clone() { return new AccountGroup.Operands(relation, source, orNull); }

			/// <summary>
			/// Builds a fresh Operands with the same relation, source and orNull, then passes that
			/// new object to the delegate so the filter refers to the instance that will carry it;
			/// this instance is not changed. The new modifier hides the base method to return the
			/// typed class.
			/// </summary>
			public new AccountGroup.Operands WithFilter(JoinFilter<AccountGroup.Operands> filter)
			{
				AccountGroup.Operands result = new AccountGroup.Operands(relation, source, orNull);
				result.SetFilter(filter(result));
				return result;
			}
			
			/// <summary>
			/// Same copy pattern as WithFilter, with the lock hint stored only on the copy.
			/// </summary>
			public new AccountGroup.Operands WithLock(TableLock lockHint)
			{
				AccountGroup.Operands result = new AccountGroup.Operands(relation, source, orNull);
				result.SetLockHint(lockHint);
				return result;
			}
		}

		#endregion
	}

	#endregion
}
