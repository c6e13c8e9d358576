/*
 * Creates the schema on an empty database served by StandIn, stores the version info, then checks
 * the result two ways. A raw SqlConnection counts the tables in INFORMATION_SCHEMA, and the ORM
 * provider reads back the metadata version. SetDatabaseVersion writes into tables that Create
 * builds, so Create must run first.
 */
using System.Data.SqlClient;
using System.Linq;
using DatabaseAdministrator;
using LanvoTo.Entities;
using LanvoTo.Entities.Versioning;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Database.Tests
{
	public class SchemaTests
	{
		[Fact]
		public void Create_builds_the_metadata_tables_and_the_version_row_reads_back()
		{
			// schema: false starts the server with its -schema none switch, so
			// context.Database.Create is what builds every table.
			using (var standIn = new StandIn(schema: false))
			{
				var context = new LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString());
				context.Database.Create();
				var grid = new WebTimeDbVersionGrid();
				context.Database.SetDatabaseVersion(grid);

				using (var connection = new SqlConnection(standIn.ConnectionString()))
				{
					connection.Open();
					var command = new SqlCommand("select count(*) from INFORMATION_SCHEMA.TABLES", connection);
					Assert.Equal(111, (int)command.ExecuteScalar());
				}
				var provider = DbProviderSpecifics.CreateProviderSpecificInstance("System.Data.SqlClient", standIn.ConnectionString());
				provider.Connection.Open();
				DatabaseVersionInfo version = DatabaseVersionInfo.Read(provider);
				Assert.Equal(grid.GetDatabaseVersionExpected().MetadataVersion, version.MetadataVersion);
			}
		}
	}
}
