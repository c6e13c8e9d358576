using System;
using System.Data;
using System.Data.SqlClient;

namespace DatabaseAdministrator
{
	/// <summary>
	/// Provider specific implementation for SqLServer databases.
	/// </summary>
	public class DbProviderSpecificsSQLServer : DbProviderSpecifics
	{
		#region Constructors

		public DbProviderSpecificsSQLServer(string providerInvariantName, string masterConnectionString, int commandTimeout)
			: base(providerInvariantName, masterConnectionString, commandTimeout)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the Sql Server version.
		/// </summary>
		public override ProviderServerVersion ServerVersion
		{
			get 
			{
				// This is reset and recomputed on every read. While the connection is not open, it
				// returns SQLServerUnkonwn.
				m_serverVersion = ProviderServerVersion.SQLServerUnkonwn;

				if (this.Connection.State == ConnectionState.Open)
				{
					// Only the major number is parsed: "9.00.5000" splits into "9", "00" and
					// "5000", which gives SQLServer2005. The limit of 3 keeps any later dots in
					// the last part.
					string[] strArr = this.Connection.ServerVersion.Split(new char[] { '.' }, 3);
					int nVersion;
					if (Int32.TryParse(strArr[0], out nVersion) == false)
						throw new NotSupportedException("Invalid SQL Server version format: " + Connection.ServerVersion);
					
					// Every major version from 10 up, such as 11 or 12, maps to SQLServer2008.
					// Versions below 8 throw.
					if (nVersion == 8)
						m_serverVersion = ProviderServerVersion.SQLServer2000;
					else if (nVersion == 9)
						m_serverVersion = ProviderServerVersion.SQLServer2005;
					else if (nVersion >= 10)
						m_serverVersion = ProviderServerVersion.SQLServer2008;
					else
						throw new NotSupportedException("SQL Server version not supported: " + Connection.ServerVersion);					
				}

				return m_serverVersion;
			}
		}

		#endregion

		#region Protected properties

		protected override string DataSourceSeparator
		{
			// SQL Server names a named instance as computer\instance, for example "PC\SQLEXPRESS".
			get { return "\\"; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Updates the connection string with the database catalog.
		/// </summary>
		/// <param name="catalog">Catalog.</param>
		public override void UpdateConnectionStringBuilder(string catalog)
		{		
			// A null catalog leaves the current InitialCatalog unchanged, while an empty string
			// clears it.
			if (catalog != null)
				(m_connStringBuilder as SqlConnectionStringBuilder).InitialCatalog = catalog;
		}

		/// <summary>
		/// Updates the connection string with all necessary parameters.
		/// </summary>
		/// <param name="dbParams">Connection parameters.</param>
		public override void UpdateConnectionStringBuilder(DatabaseParameters dbParams)
		{
			SqlConnectionStringBuilder connStrBuilder = m_connStringBuilder as SqlConnectionStringBuilder;

			connStrBuilder.DataSource = BuildDataSource(dbParams.ComputerName, dbParams.ServerInstance);
			connStrBuilder.UserInstance = dbParams.UserInstance;
			// With a user instance, the database comes from the attached file and dbParams.Catalog
			// is never applied.
			if (connStrBuilder.UserInstance == true)
			{
				if (dbParams.m_AttachDBFilename != null)
					connStrBuilder.AttachDBFilename = dbParams.m_AttachDBFilename;
			}
			else if (dbParams.Catalog != null)
			{
				this.UpdateConnectionStringBuilder(dbParams.Catalog);
			}

			connStrBuilder.IntegratedSecurity = dbParams.IntegratedSecurity;
			// With integrated security, it returns before UserID and Password are written.
			if (connStrBuilder.IntegratedSecurity)
				return;

			connStrBuilder.UserID = dbParams.User;
			connStrBuilder.Password = dbParams.Password;
		}

		/// <summary>
		/// Gets the Sql Server connection properties.
		/// </summary>
		/// <returns>Connection properties.</returns>
		public override string GetConnectionProperties()
		{
			string connectionProperties = base.GetConnectionProperties();
			
			// The WorkstationId line is appended after the base properties and ends with its own
			// newline.
			return connectionProperties
				+ "WorkstationId=" + (Connection as SqlConnection).WorkstationId.ToString() + Environment.NewLine;
		}

		/// <summary>
		/// Gets the master database name.
		/// </summary>
		/// <returns>Name.</returns>
		public override string GetMasterDatabaseName()
		{
			return "master";
		}

		/// <summary>
		/// Gets the master database connection string.
		/// </summary>
		/// <returns>Master database connection string.</returns>
		public override string GetMasterDatabaseConnectionString()
		{
			return this.GetMasterDatabaseConnectionString(m_connStringBuilder.ConnectionString);
		}

		/// <summary>
		/// Gets the master database connection string based on the one supplied.
		/// </summary>
		/// <param name="normalConnStr">Normal connection string.</param>
		/// <returns>Master database connection string.</returns>
		public override string GetMasterDatabaseConnectionString(string normalConnStr)
		{
			return this.GetDatabaseConnectionString(normalConnStr, this.GetMasterDatabaseName());
		}

		/// <summary>
		/// Gets the database connection string based on the one supplied.
		/// </summary>
		/// <param name="databaseName">Database name.</param>
		/// <returns>Database connection string.</returns>
		public override string GetDatabaseConnectionString(string databaseName)
		{
			return this.GetDatabaseConnectionString(m_connStringBuilder.ConnectionString, databaseName);
		}

		/// <summary>
		/// Gets the database connection string based on the one supplied.
		/// </summary>
		/// <param name="connectionString">Connection string.</param>
		/// <param name="databaseName">Database name.</param>
		/// <returns>Database connection string.</returns>
		public override string GetDatabaseConnectionString(string connectionString, string databaseName)
		{
			// ConnectionString must be assigned before InitialCatalog, because assigning it
			// replaces every key, including the catalog.
			SqlConnectionStringBuilder newConnBuilder = new SqlConnectionStringBuilder() {
				ConnectionString = connectionString,
				InitialCatalog = databaseName
			};				
			return newConnBuilder.ConnectionString;
		}

		/// <summary>
		/// Gets the database name.
		/// </summary>
		/// <returns>Name.</returns>
		public override string GetDatabaseName()
		{
			string databaseName = (m_connStringBuilder as SqlConnectionStringBuilder).InitialCatalog;
			// This fails when no catalog is set, for example a user instance connected only
			// through AttachDBFilename.
			Utilities.AssertNotNullOrEmpty(databaseName, "InitialCatalog");

			return databaseName;
		}

		/// <summary>
		/// Gets the data source.
		/// </summary>
		/// <returns>Data source.</returns>
		public override string GetDataSource()
		{
			return (m_connStringBuilder as SqlConnectionStringBuilder).DataSource;
		}

		/// <summary>
		/// Gets the data definition SQL.
		/// </summary>
		/// <returns>SQL object.</returns>
		public override DbDataDefinitionSQLSpecifics GetDbDataDefinitionSQLSpecifics()
		{
			DbDataDefinitionSQLSpecifics ddSqlSpecifics;
			// If the connection is closed, ServerVersion is SQLServerUnkonwn and the default
			// (non-2000) helper is chosen.
			switch (this.ServerVersion)
			{
				case ProviderServerVersion.SQLServer2000:
					ddSqlSpecifics = new DbDataDefinitionSQLSQLServer2000(this);
					break;
				default:
					ddSqlSpecifics = new DbDataDefinitionSQLSQLServer(this);
					break;
			}
			return ddSqlSpecifics;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Gets the metadata objects.
		/// </summary>
		/// <param name="p">Provider.</param>
		/// <returns>Metadata objects.</returns>
		protected override DbMetadataSpecifics GetMetadataSpecifics(DbProviderSpecifics p)
		{
			DbMetadataSpecifics metadataSpecifics;
			switch (this.ServerVersion)
			{
				case ProviderServerVersion.SQLServer2000:
					metadataSpecifics = new DbMetadataSQLServer2000(p);
					break;
				default:
					metadataSpecifics = new DbMetadataSQLServer2005(p);
					break;
			}
			return metadataSpecifics;
		}

		/// <summary>
		/// Creates the database owner.
		/// </summary>
		/// <returns>Owner.</returns>
		protected override DatabaseObjectsOwner CreateDatabaseObjectsOwner()
		{
			DatabaseObjectsOwner databaseOwner;
			switch (this.ServerVersion)
			{
				case ProviderServerVersion.SQLServer2000:
					databaseOwner = new DatabaseObjectsOwnerSQLServer2000(this);
					break;
				default:
					databaseOwner = base.CreateDatabaseObjectsOwner();
					break;
			}
			return databaseOwner;
		}

		#endregion
	}
}
