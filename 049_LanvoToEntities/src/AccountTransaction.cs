using System;
using PRITANEX.Shared.Converters;
using PRITANEX.Shared.Orm;
using System.Data;
using System.Diagnostics;

namespace LanvoTo.Entities
{
	#region AccountTransaction Entity

	/// <summary>
	/// This type represents a row in the <code>TSAccountTransaction</code> table.
	/// </summary>
	[DataTable("TSAccountTransaction")]
	public class AccountTransaction : DataEntity
	{
		#region Operator
		/// <summary>
		/// The one shared instance, built with isSingleton set. GetOperands returns it for every
		/// AccountTransaction, so it must not be given a filter or a lock hint. Use WithFilter or
		/// WithLock, which return new instances, for that.
		/// </summary>
		public static readonly Operands Op = new Operands(true);

		/// <summary>
		/// This type is the operator class for the <code>AccountTransaction</code> entity.
		/// </summary>
		public class Operands : EntityOperands
		{
			#region Constructor
			
			public Operands() : this(false)
			{
			}

			/// <summary>
			/// Only Op is meant to pass true here. Each Operands built through the public
			/// constructors is a separate instance that can carry its own filter or lock hint.
			/// </summary>
			internal Operands(bool isSingleton)
				: base(typeof(AccountTransaction), isSingleton)
			{
			}

			/// <summary>
			/// relation is the foreign-key property operand that joins this table to the source.
			/// orNull selects the nullable variant of the join that the "OrNull" properties expose.
			/// </summary>
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
				: base(typeof(AccountTransaction), relation, source, orNull)
			{
			}
			#endregion
			
			#region Creation Methods
			
			public override DataEntity CreateEntity()
			{
				return new AccountTransaction();
			}

			public override IRelatedCollection CreateRelatedCollection()
			{
				return new RelatedCollection<AccountTransaction>();
			}
			#endregion
			
			#region PropertyOperands
			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>transactionTime</code>.
			/// </summary>
			public PropertyOperand TransactionTime { get { return GetProperty(2); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_account</code>.
			/// </summary>
			public PropertyOperand AccountId { get { return GetProperty(3); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>amount</code>.
			/// </summary>
			public PropertyOperand Amount { get { return GetProperty(4); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_workPass</code>.
			/// </summary>
			public PropertyOperand WorkPassId { get { return GetProperty(5); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_resourceMembershipId</code>.
			/// </summary>
			public PropertyOperand ResourceMembershipId { get { return GetProperty(6); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>fk_oid_EmpIdOperator</code>.
			/// </summary>
			public PropertyOperand Oid_EmpIdOperatorId { get { return GetProperty(7); } }

			/// <summary>
			/// Gets the <code>PropertyOperand</code> related to the column
			/// <code>accountDate</code>.
			/// </summary>
			public PropertyOperand AccountDate { get { return GetProperty(8); } }
			#endregion
			
			#region RelationOperands
			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>Account</code>.
			/// </summary>
			public Account.Operands Account { get { return new Account.Operands(GetProperty(3), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>Account</code>.
			/// </summary>
			public Account.Operands AccountOrNull { get { return new Account.Operands(GetProperty(3), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>ResourceMembership</code>.
			/// </summary>
			public ResourceMembershipOID.Operands ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(6), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>ResourceMembership</code>.
			/// </summary>
			public ResourceMembershipOID.Operands ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(6), null, true); } }

			/// <summary>
			/// Gets the <code>Operands</code> related to the relationship named
			/// <code>WorkPass</code>.
			/// </summary>
			public Workpass.Operands WorkPass { get { return new Workpass.Operands(GetProperty(5), null, false); } }

			/// <summary>
			/// Gets the nullable<code>Operands</code> related to the relationship named
			/// <code>WorkPass</code>.
			/// </summary>
			public Workpass.Operands WorkPassOrNull { get { return new Workpass.Operands(GetProperty(5), null, true); } }
			#endregion
			
			#region Misc
			/// <summary>
			/// Like WithFilter and WithLock, this copies only relation, source and orNull.
			/// </summary>
			public override EntityOperands Clone()
			{
				return new Operands(relation, source, orNull);
			}
			
			/// <summary>
			/// Clones this <code>Operands</code> instance and applies the specified
			/// filter to the cloned instance.
			/// </summary>
			/// <param name="filter">
			/// The filter that should be applied to the clone.
			/// </param>
			/// <returns>
			/// The filtered operand instance.
			/// </returns>
			public AccountTransaction.Operands WithFilter(JoinFilter<AccountTransaction.Operands> filter)
			{
				// The clone is built from relation, source and orNull only. It does not carry over
				// a filter or lock hint set on this instance.
				AccountTransaction.Operands result = new AccountTransaction.Operands(relation, source, orNull);
				// The filter delegate receives the clone itself, so its conditions refer to the
				// clone's table reference and not to this one.
				result.SetFilter(filter(result));
				return result;
			}
			
			/// <summary>
			/// Clones this <code>Operands</code> instance and sets the lock hint
			/// of the specified type for the table corresponding to the type of entity
			/// the <code>Operands</code> instance manipulates.
			/// </summary>
			/// <remarks>
			/// Clones this <code>Operands</code> instance and sets the lock hint
			/// of the specified type for the table corresponding to the type of entity
			/// the <code>Operands</code> instance manipulates.
			/// Setting this lock hint is a way of controlling the concurrency behavior
			/// of individual SQL statements executed against the associated table. If
			/// no lock hint is specified for a particular table reference the database
			/// server will determine the locking behavior of that particular reference
			/// outside the scope of any transactions.
			/// </remarks>
			/// <param name="lockHint">
			/// The type of the lock to apply to the table this <code>Operands</code>
			/// instance presents.
			/// </param>
			/// <returns>
			/// An operand instance with the specified lock hint set for its associated
			/// table.
			/// </returns>
			public AccountTransaction.Operands WithLock(TableLock lockHint)
			{
				// This is a new instance, so the lock hint does not leak into Op or into other
				// queries that share this operand.
				AccountTransaction.Operands result = new AccountTransaction.Operands(relation, source, orNull);
				result.SetLockHint(lockHint);
				return result;
			}
			#endregion
		}
		#endregion
		
		#region IOperandsProvider implementation
		/// <summary>
		/// Every entity instance hands out the shared Op. Code that changes the returned operands
		/// affects all AccountTransaction queries.
		/// </summary>
		protected override EntityOperands GetOperands()
		{
			return Op;
		}
		#endregion
		
		#region Public properties
		
        /// <summary>
        /// Each CName_ string must equal the name in the matching DataColumn attribute. The
        /// ordinals passed to GetValue, GetProperty and the relation operands must also match that
        /// attribute's index. For example, AccountId, its relation operands and its property all
        /// use 3.
        /// </summary>
        public static string CName_pk_accountTransaction { get { return "pk_accountTransaction"; } }
		
		/// <summary>
		/// Gets the <code>pk_accountTransaction</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("pk_accountTransaction", 0, typeof(Int32?), IsIdentity=true)]
		public override Int32? Id { get { return GetValue<Int32?>(0); } }
		
        /// <summary>
        /// RowVersion is read-only here because the row-version column is maintained on the storage
        /// side.
        /// </summary>
        public static string CName_rowVersion { get { return "rowVersion"; } }
		
		/// <summary>
		/// Gets the <code>rowVersion</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("rowVersion", 1, typeof(Int32?), IsRowVersion=true)]
		public override Int32? RowVersion { get { return GetValue<Int32?>(1); } }
		
        /// <summary>
        /// The column is stored as Int32 and converted through NullableDateTimeConverter. The
        /// property is a non-nullable DateTime, and the column is not marked IsNullable.
        /// </summary>
        public static string CName_transactionTime { get { return "transactionTime"; } }
		
		/// <summary>
		/// Gets or sets the <code>transactionTime</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("transactionTime", 2, typeof(Int32), ValueConverterType=typeof(NullableDateTimeConverter))]
		public DateTime TransactionTime { get { return GetConvertedValue<DateTime>(2); } set { SetConvertedValue<DateTime>(2, value); } }
		
        /// <summary>
        /// This foreign key is non-nullable, yet the operands also expose AccountOrNull for the
        /// nullable join variant.
        /// </summary>
        public static string CName_fk_account { get { return "fk_account"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_account</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("fk_account", 3, typeof(Int32), IsForeign = true, ForeignType = typeof(Account))]
		public Int32 AccountId { get { return GetValue<Int32>(3); } set { SetValue<Int32>(3, value); } }
		
        public static string CName_amount { get { return "amount"; } }
		
		/// <summary>
		/// Gets or sets the <code>amount</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("amount", 4, typeof(Int32))]
		public Int32 Amount { get { return GetValue<Int32>(4); } set { SetValue<Int32>(4, value); } }
		
        /// <summary>
        /// This is the only nullable foreign key on the entity. WorkPass may be null, and
        /// WorkPassOrNull is the operand for joins that keep rows without a work pass.
        /// </summary>
        public static string CName_fk_workPass { get { return "fk_workPass"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_workPass</code> column value.
		/// </summary>
		/// <value>
		/// The column value or null if the column value
		/// is DBNull.
		/// </value>
		[DataColumn("fk_workPass", 5, typeof(Int32?), IsNullable=true, IsForeign = true, ForeignType = typeof(Workpass))]
		public Int32? WorkPassId { get { return GetValue<Int32?>(5); } set { SetValue<Int32?>(5, value); } }
		
        public static string CName_fk_resourceMembershipId { get { return "fk_resourceMembershipId"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_resourceMembershipId</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("fk_resourceMembershipId", 6, typeof(Int32), IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
		public Int32 ResourceMembershipId { get { return GetValue<Int32>(6); } set { SetValue<Int32>(6, value); } }
		
        /// <summary>
        /// Unlike fk_account, fk_workPass and fk_resourceMembershipId, this column has no IsForeign
        /// flag and no relation operands. It filters only as a plain integer.
        /// </summary>
        public static string CName_fk_oid_EmpIdOperator { get { return "fk_oid_EmpIdOperator"; } }
		
		/// <summary>
		/// Gets or sets the <code>fk_oid_EmpIdOperator</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("fk_oid_EmpIdOperator", 7, typeof(Int32))]
		public Int32 Oid_EmpIdOperatorId { get { return GetValue<Int32>(7); } set { SetValue<Int32>(7, value); } }
		
        /// <summary>
        /// Stored as Int32 through the same converter as transactionTime, and also non-nullable.
        /// </summary>
        public static string CName_accountDate { get { return "accountDate"; } }
		
		/// <summary>
		/// Gets or sets the <code>accountDate</code> column value.
		/// </summary>
		/// <value>
		/// The column value.
		/// </value>
		[DataColumn("accountDate", 8, typeof(Int32), ValueConverterType=typeof(NullableDateTimeConverter))]
		public DateTime AccountDate { get { return GetConvertedValue<DateTime>(8); } set { SetConvertedValue<DateTime>(8, value); } }
		#endregion
		
		#region Related Entities
		
		/// <summary>
		/// Gets or sets the related <code>Account</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Account Account { get { return ((Account)(GetRelatedValue<Account, Account.Operands>(3))); } set { SetRelatedValue<Account>(3, value); } }
		
		/// <summary>
		/// Gets or sets the related <code>ResourceMembershipOID</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ResourceMembershipOID ResourceMembership { get { return ((ResourceMembershipOID)(GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(6))); } set { SetRelatedValue<ResourceMembershipOID>(6, value); } }
		
		/// <summary>
		/// Gets or sets the related <code>Workpass</code> entity.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Workpass WorkPass { get { return ((Workpass)(GetRelatedValue<Workpass, Workpass.Operands>(5))); } set { SetRelatedValue<Workpass>(5, value); } }
		#endregion
	}
	#endregion
}
