/*
 * Adapts the shared provider base to Oracle through System.Data.OracleClient. The
 * OracleConnectionStringBuilder in m_connStringBuilder gets its data source from the computer name
 * and server instance, plus the user and password. That data source also serves as the database
 * name. ServerVersion recognises 9i and 10g from an open connection's version text, and the DDL
 * and metadata helpers are created around this instance.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;

namespace DatabaseAdministrator
{
	internal class DbProviderSpecificsOracle : DbProviderSpecifics
	{
		public override ProviderServerVersion ServerVersion
		{
			get
			{
				// The value is reset on every read, so a closed connection yields OracleUnknown.
				m_serverVersion = ProviderServerVersion.OracleUnknown; 
				
				if (Connection.State == ConnectionState.Open)
				{
					// The version is matched by substring, so any text containing neither
					// "Database 9i" nor "Database 10g" throws.
					if (Connection.ServerVersion.Contains("Database 9i"))
					{
						m_serverVersion = ProviderServerVersion.Oracle9i;
					}
					else if (Connection.ServerVersion.Contains("Database 10g"))
					{
						m_serverVersion = ProviderServerVersion.Oracle10g;
					}
					else
					{
						throw new NotSupportedException("Oracle server version not supported: " + Connection.ServerVersion);
					}
				}
				
				return m_serverVersion;
			}
		}

		public DbProviderSpecificsOracle(string providerInvariantName, string masterConnectionString, Int32 commandTimeout)
			: base(providerInvariantName, masterConnectionString, commandTimeout)
		{
		}
		public override void UpdateConnectionStringBuilder(DatabaseParameters dbParams)
		{
			OracleConnectionStringBuilder oracleCSB = m_connStringBuilder as OracleConnectionStringBuilder;

			// Unlike user and password, the data source is set on every call, even when both of
			// its parts are null.
			oracleCSB.DataSource = BuildDataSource(dbParams.ComputerName, dbParams.ServerInstance);

			if (dbParams.User != null)
			{
				oracleCSB.UserID = dbParams.User;
			}

			if (dbParams.Password != null)
			{
				oracleCSB.Password = dbParams.Password;
			}
		}

		public override string GetMasterDatabaseConnectionString()
		{
			return "dummy";
		}

		public override string GetDatabaseName()
		{
			// The data source stands in for the database name.
			return (m_connStringBuilder as OracleConnectionStringBuilder).DataSource;
		}

		/// <summary>
		/// This is the separator supplied to the base class; Oracle uses "/".
		/// </summary>
		protected override string DataSourceSeparator
		{
			get
			{
				return "/";
			}
		}

		public override DbDataDefinitionSQLSpecifics GetDbDataDefinitionSQLSpecifics()
		{
			return new DbDataDefinitionSQLOracle(this);
		}

		protected override DbMetadataSpecifics GetMetadataSpecifics(DbProviderSpecifics p)
		{
			return new DbMetadataOracle(p);
		}
	}
}
