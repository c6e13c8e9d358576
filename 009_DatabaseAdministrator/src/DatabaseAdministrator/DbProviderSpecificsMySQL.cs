/*
 * Adapts the shared provider base to MySQL. It fills the MySqlConnectionStringBuilder held in
 * m_connStringBuilder from DatabaseParameters, and derives from it a connection string that names
 * no database. It also creates MySQL-specific DDL and metadata helpers built around this instance.
 * ServerVersion inspects the connection afresh on every read.
 */
using System;
using System.Data;
using System.Data.Common;

using MySql.Data.MySqlClient;

namespace DatabaseAdministrator
{
	internal class DbProviderSpecificsMySQL : DbProviderSpecifics
	{
		public override ProviderServerVersion ServerVersion
		{
			get
			{
				// The value is reset on every read, so a closed connection reports the unknown
				// value rather than a version found earlier.
				m_serverVersion = ProviderServerVersion.MySQLUnkonwn; 
				
				if (Connection.State == ConnectionState.Open)
				{
					// Only 5.x servers are accepted: "5.0.45" maps to MySQL_5, while "8.0.1"
					// throws.
					if (Connection.ServerVersion.StartsWith("5."))
					{
						m_serverVersion = ProviderServerVersion.MySQL_5;
					}
					else
					{
						throw new NotSupportedException("MySQL server version not supported: " + Connection.ServerVersion);
					}
				}
				
				return m_serverVersion;
			}
		}

		public DbProviderSpecificsMySQL(string providerInvariantName, string masterConnectionString, Int32 commandTimeout)
			: base(providerInvariantName, masterConnectionString, commandTimeout)		
		{
		}

		public override void UpdateConnectionStringBuilder(DatabaseParameters dbParams)
		{
			// Relies on the base builder being a MySqlConnectionStringBuilder, since the as-cast
			// gives null otherwise.
			MySqlConnectionStringBuilder mySQLCSB = m_connStringBuilder as MySqlConnectionStringBuilder;
			
			// A null field leaves the builder's existing value in place, so a caller can change
			// just one part.
			if (dbParams.ComputerName != null)
			{
				mySQLCSB.Server = dbParams.ComputerName;
			}

			if (dbParams.Schema != null)
			{
				mySQLCSB.Database = dbParams.Schema;
			}

			if (dbParams.User != null)
			{
				mySQLCSB.UserID = dbParams.User;
			}

			if (dbParams.Password != null)
			{
				mySQLCSB.Password = dbParams.Password;
			}
		}

		public override string GetMasterDatabaseConnectionString()
		{
			MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
			// The copy keeps the stored builder's Database intact.
			builder.ConnectionString = m_connStringBuilder.ConnectionString;
			// Removing Database yields a connection string that targets the server rather than one
			// schema.
			builder.Remove("Database");

			return builder.ConnectionString;
		}

		public override string GetDatabaseName()
		{
			return (m_connStringBuilder as MySqlConnectionStringBuilder).Database;
		}

		public override DbDataDefinitionSQLSpecifics GetDbDataDefinitionSQLSpecifics()
		{
			return new DbDataDefinitionSQLMySQL(this);
		}

		protected override DbMetadataSpecifics GetMetadataSpecifics(DbProviderSpecifics p)
		{
			return new DbMetadataMySQL(p);
		}

		public override string ToString()
		{
			// For example, this gives "shop @ dbhost - " followed by the base text.
			return GetDatabaseName() + " @ " + (m_connStringBuilder as MySqlConnectionStringBuilder).Server + " - " + base.ToString();
		}
	}
}
