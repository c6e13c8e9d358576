using System;
using System.Data.Common;
using System.Security.Principal;

namespace DatabaseAdministrator
{
	/// <summary>
	/// Responsible for preparing server or database objects such as database schemas.
	/// However, it may be executed by operating system user BUILTIN\users on a SQL server,
	/// which has limited rights. It's therefore enough to specify any BUILTUIN\users
	/// user for SQL server and it's implementation.
	/// </summary>
	/// <remarks>
	/// The implementation is quite SQL Server 2000 specific.
	/// </remarks>
	public class DatabaseObjectsOwner {

		#region Fields

		/// <summary>
		/// DbProviderSpecifics to which this DatabaseObjectsOwner object relates to.
		/// </summary>
		protected DbProviderSpecifics m_provider;

		#endregion Fields

		#region Constructors

		public DatabaseObjectsOwner(DbProviderSpecifics provider) {
			m_provider = provider;
		}

		#endregion Constructors

		#region Properties

		public virtual DbConnection Connection { get { return m_provider.Connection; } }

		#endregion Properties



		#region Public methods

		public virtual string GetSQLPrepareDatabaseObjectsOwner(string computerUser, string schemaName)
		{

			string sql = GetSQLDDLCreateSchema(schemaName);

			return sql;
		}

		#endregion Public methods

		#region Protected methods

		protected virtual string GetSQLDDLCreateSchema(string schemaName) {

			string sql = "CREATE SCHEMA " + m_provider.DDL.GetDelimitedSQLIdentifier(schemaName);

			return sql;
		}
		#endregion Protected methods
	}


	/// <summary>
	/// SQL Server 2000 specific OwnersCreator implementation.
	/// </summary>
	public class DatabaseObjectsOwnerSQLServer2000 : DatabaseObjectsOwner {

		/// <summary>
		/// Number of predefined security accounts used as owners so far.
		/// </summary>
		int m_numOwners;

		#region Properties

		string ComputerUserPrimary { get { return @"BUILTIN\Users"; } }
		string ComputerUserSecondary { get { return @"BUILTIN\Guests"; } }

		#endregion

		#region Constructors

		public DatabaseObjectsOwnerSQLServer2000(DbProviderSpecifics provider) : base(provider) {
		}

		#endregion Constructors

		#region Properties
		public override DbConnection Connection { get { return m_provider.ConnectionAdmin; } }
		#endregion Properties

		#region Public methods
		public override string GetSQLPrepareDatabaseObjectsOwner(string computerUser, string schemaName) {

			if (null == computerUser) {
				// Without an explicit user, the first call takes BUILTIN\Users, the second
				// BUILTIN\Guests, and a third throws.
				switch (m_numOwners) {

					//
					// Use a workround for SQL Server 2000, which 
					// implicitly will generate an owner of the
					// database object with owner dbo.
					//
					case 0:
						computerUser = ComputerUserPrimary;
						break;
					case 1:
						computerUser = ComputerUserSecondary;
						break;
					default:
						throw new ApplicationException("Internal error: Currently maximum 2 concurrent predefined security accounts are supported.");
				}
			}
			// An explicit built-in account also takes a slot, so a later call without a user moves
			// on to the next account.
			if (computerUser.Equals(ComputerUserPrimary) ||
				computerUser.Equals(ComputerUserSecondary)) { m_numOwners++; }

			string sql = GetSQLDDLAddSecurityAccount(computerUser, schemaName);

			//--  SQL Server batch processing:
			sql = sql + Environment.NewLine + "GO" + Environment.NewLine;

			sql += GetSQLDDLCreateSchema(schemaName);

			return sql;
		}
		#endregion Public methods

		#region Private methods
		private string GetSQLDDLAddSecurityAccount(string computerUser, string schemaName) {

			computerUser = m_provider.DDL.GetDelimitedSQLUnicodeConstant(computerUser);
			schemaName = m_provider.DDL.GetDelimitedSQLUnicodeConstant(schemaName);

			// Grants database access to the account under the schema's name, so the schema created
			// next has a matching owner.
			string sql = "sp_grantdbaccess " +
				"@loginame = " + computerUser + ", " +
				"@name_in_db = " + schemaName;

			return sql;
		}

		protected override string GetSQLDDLCreateSchema(string schemaName) {

			string sql = "CREATE SCHEMA AUTHORIZATION " + m_provider.DDL.GetDelimitedSQLIdentifier(schemaName);

			return sql;
		}
		#endregion Private methods

	}

}
