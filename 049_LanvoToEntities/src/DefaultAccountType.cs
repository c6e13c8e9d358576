/*
 * Maps the TSDefaultAccountType table, a type identified by a name of up to 50 characters, and
 * exposes the Account rows that point at it. Reads and writes go through value slots numbered as
 * in the column attributes, and GetOperands returns the shared static Op. Navigation to Account is
 * available two ways: as a collection on a loaded entity, or as an Operands join built from
 * Account's DefaultAccountTypeId operand with this instance as the source.
 */
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.Entities
{
	[DataTableAttribute("TSDefaultAccountType")]
	public class DefaultAccountType : DataEntity 
	{
		protected override EntityOperands GetOperands() { return Op; }

		public static string CName_pk { get { return "pk"; } }
		[DataColumnAttribute("pk", 0, typeof(int?), IsIdentity = true)]
		public override int? Id { get { return GetValue<int?>(0); } }

		public static string CName_rowVersion { get { return "rowVersion"; } }
		[DataColumnAttribute("rowVersion", 1, typeof(int?), IsRowVersion = true)]
		public override int? RowVersion { get { return GetValue<int?>(1); } }

		public static string CName_name { get { return "name"; } }
		[DataColumnAttribute("name", 2, typeof(string), MaxLength = 50)]
		public string Name
		{
			get { return GetValue<string>(2); }
			set { SetValue<string>(2, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IRelatedCollection<Account> AccountByDefaultAccountType 
		{ 
			get 
			{ 
				// Finds Account rows through Account's DefaultAccountTypeId operand. The key lives
				// on Account, not in a column here.
				return GetRelatedValues<Account,Account.Operands>(Account.Op.DefaultAccountTypeId);
			} 
		}

		public static readonly Operands Op = new Operands(true);
		public class Operands : EntityOperands 
		{
			public Operands() : this(false) { }
			internal Operands(bool isSingleton) : base(typeof(DefaultAccountType), isSingleton) { }
			public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
				: base(typeof(DefaultAccountType), relation, source, orNull) { }

			public override DataEntity CreateEntity() { return new DefaultAccountType(); }
			public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<DefaultAccountType>(); }

			public PropertyOperand Name { get { return GetProperty(2); } }

			public Account.Operands AccountByDefaultAccountType
			{
				get { return new Account.Operands(Account.Op.DefaultAccountTypeId, this, false); }
			}
			/// <summary>
			/// Differs from AccountByDefaultAccountType only in passing true for orNull.
			/// </summary>
			public Account.Operands AccountOrNullByDefaultAccountType
			{
				get { return new Account.Operands(Account.Op.DefaultAccountTypeId, this, true); }
			}

			public override EntityOperands Clone() { return new DefaultAccountType.Operands(relation, source, orNull); }

			public DefaultAccountType.Operands WithFilter(JoinFilter<DefaultAccountType.Operands> filter) 
			{ 
				var op = new DefaultAccountType.Operands(relation, source, orNull);
				op.SetFilter(filter(op));
				return op;
			}
			/// <summary>
			/// Builds a copy from relation, source and orNull and sets the lock hint on that copy.
			/// The instance it was called on is left unchanged by this method.
			/// </summary>
			public DefaultAccountType.Operands WithLock(TableLock lockHint) 
			{ 
				var op = new DefaultAccountType.Operands(relation, source, orNull);
				op.SetLockHint(lockHint);
				return op;
			}
		}


	}
}
