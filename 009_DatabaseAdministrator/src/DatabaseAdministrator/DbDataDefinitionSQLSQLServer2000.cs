/*
 * Adapts the SQL Server builder for SQL Server 2000 by reading logins from master.dbo.syslogins
 * and checking database existence through INFORMATION_SCHEMA.SCHEMATA.
 */
namespace DatabaseAdministrator
{
    public class DbDataDefinitionSQLSQLServer2000 : DbDataDefinitionSQLSQLServer
    {
        protected override string DatabaseServerLoginsTableSpec
        {
            get { return "master.dbo.syslogins"; }
        }

        public DbDataDefinitionSQLSQLServer2000(DbProviderSpecifics provider)
            : base(provider)
        {
        }

        public override string GetSQLDDLDatabaseExists(string databaseName)
        {
            string sql = "SELECT 1 FROM INFORMATION_SCHEMA.SCHEMATA WHERE CATALOG_NAME = ";
            // Returns a bare SELECT of 1 by CATALOG_NAME, without the GetSQLIfExists wrapping the
            // base class applies.
            sql += GetDelimitedSQLUnicodeConstant(databaseName);
            return sql;
        }

        public override string GetSQLDDLDropSearchIndex(MetadataTable table, Metadata.SearchIndex searchIndex)
        {
            // The index is addressed as schema.table.index in one delimited specifier.
            string text = GetDelimitedSpecifier(table.schema, table.tableName, searchIndex.indexName);
            string result = "DROP INDEX " + text;
            return result;
        }
    }
}
