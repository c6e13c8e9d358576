/*
 * Reads SQL Server 2005-and-later metadata from catalog views (sys.indexes, sys.index_columns,
 * sys.columns, sys.default_constraints, sys.tables) and uses SMO to list tables. Index reading
 * takes two steps: GetSearchIndexes stores ids, index type and flags in a
 * SearchIndexExtensionSQLServer2005, and GetSearchIndexColumns reads the table id back, matches
 * the index by name, and puts key columns and included columns on the SearchIndex. Table listing
 * opens its own SMO connection from the provider's connection string instead of using the admin
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

using static DatabaseAdministrator.Metadata;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace DatabaseAdministrator
{
    #region SQL Server 2005 and up
    /// <summary>
    /// XmlInclude lets the XML serializer handle SearchIndexExtensionSQLServer2005 objects held in
    /// fields typed as the base extension.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(SearchIndexExtensionSQLServer2005))]
    public class DbMetadataSQLServer2005 : DbMetadataSQLServer
    {
        public DbMetadataSQLServer2005(DbProviderSpecifics provider)
            : base(provider)
        { }

        /// <summary>
        /// Fills the caller's command with a parameterized query for the default-constraint name of
        /// one column and returns the same text; it neither sets a connection nor executes the
        /// command.
        /// </summary>
        protected override string GetColumnDefaultConstraintNameCommand(
            string schemaName,
            string tableName,
            string columnName,
            ref DbCommand cmd)
        {
            // Matches the table by schema (when given) and name, so tables with the same name in
            // other schemas are not returned.
            string commandText = @"select dc.name
                  from sys.all_columns as cols
                  inner join sys.tables as tbl
                  on cols.object_id = tbl.object_id
                  inner join sys.default_constraints as dc
                  on cols.default_object_id = dc.object_id
                  where tbl.name = @table_name 
                  and cols.name = @column_name";

            // The schema filter is appended only when schemaName is not null, with its parameter;
            // otherwise tables with that name in any schema match, and several rows can come back.
            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = "@table_name";
            parameter.Value = tableName;
            cmd.Parameters.Add(parameter);

            if (schemaName != null)
            {
                // SCHEMA_ID returns NULL for an unknown schema name, and nothing equals NULL, so
                // no row matches then.
                commandText += " and tbl.schema_id = SCHEMA_ID(@schema_name)";

                parameter = cmd.CreateParameter();
                parameter.ParameterName = "@schema_name";
                parameter.Value = schemaName;
                cmd.Parameters.Add(parameter);
            }

            // The order in which parameters are added does not matter, because they are bound by
            // name.
            parameter = cmd.CreateParameter();
            parameter.ParameterName = "@column_name";
            parameter.Value = columnName;
            cmd.Parameters.Add(parameter);

            cmd.CommandText = commandText;
            return commandText;
        }

        /// <summary>
        /// catalog must not be null, and an empty catalog means master. Returns null when SMO finds
        /// no database with that name; otherwise it returns a list, possibly empty, filtered by
        /// schema when schema is not null.
        /// </summary>
        public override List<DatbaseObjectSpecification> GetListOfMetadataTables(
            string catalog,
            string schema)
        {
            Utilities.AssertNotNull(catalog, "catalog");

            List<DatbaseObjectSpecification> tables = null;

            // The cast requires the admin connection to be a SqlConnection and throws
            // InvalidCastException otherwise.
            SqlConnection sqlConnection = (SqlConnection)m_provider.ConnectionAdmin;
            // SMO takes a Microsoft.Data.SqlClient connection; it is opened on the provider's connection string.
            // Under Mono that client has no network layer (SNI) and its first use starts a pool timer that
            // fails on a pool thread and ends the process, so the list is refused here instead.
            if (Type.GetType("Mono.Runtime") != null) throw new PlatformNotSupportedException("SMO needs the Windows network layer of Microsoft.Data.SqlClient.");
            // This is a separate connection built from the connection string, so SMO does not
            // share state with the admin connection; failures here and in the Server constructor
            // happen outside the try and are not wrapped.
            ServerConnection serverConnection = new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(m_provider.ConnectionStringBuilder.ConnectionString));

            Server server = new Server(serverConnection);
            string dbNameToInspect = catalog;

            if (dbNameToInspect == String.Empty)
                dbNameToInspect = "master";

            try
            {
                Database db = server.Databases[dbNameToInspect];

                if (db != null)
                {
                    tables = new List<DatbaseObjectSpecification>();

                    foreach (Microsoft.SqlServer.Management.Smo.Table table in db.Tables)
                    {
                        // In the 'master' DB system tables are included as well
                        if (dbNameToInspect == "master" || !table.IsSystemObject)
                        {
                            // Schema names are compared with case-sensitive string equality.
                            if (schema == null || schema == table.Schema)
                            {
                                // The catalog part of each specification is left null; only schema
                                // and table name are filled.
                                DatbaseObjectSpecification spec = new DatbaseObjectSpecification(
                                    null,
                                    table.Schema,
                                    table.Name);

                                tables.Add(spec);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Enumeration failures are rethrown with the SMO connection string for context.
                throw new ApplicationException("Using SMO to retrieve list of tables failed. Connection string was: "
                    + server.ConnectionContext.ConnectionString, ex);
            }

            return tables;
        }

        /// <summary>
        /// Lists the table's indexes from sys.indexes by name, leaving out hypothetical indexes and
        /// index_id 0, which is the heap. Returns null when there are no rows.
        /// </summary>
        protected override List<SearchIndex> GetSearchIndexes(MetadataTable metadataTable)
        {
            List<SearchIndex> searchIndexes = null;

            string tableSpecifier = m_provider.GetTableSpecifier(
                metadataTable.schema, metadataTable.tableName);

            // Statistics names are fetched first so matching rows are skipped in the loop below.
            List<string> statisticsNames = GetStatisticsNames(tableSpecifier);

            DbDataReader rdr = null;
            DbCommand cmd = null;
            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = m_provider.CommandTimeout;

                string command = "SELECT " +
                "i.object_id AS tableID " +
                ",OBJECT_NAME(i.object_id) AS tableName " +
                ",i.name   AS indexName " +
                ",i.type         AS indexType " +
                ",i.type_desc    AS indexTypeDesc " +
                ",is_unique      AS isUnique " +
                ",is_primary_key AS isPrimaryKey " +
                ",is_unique_constraint AS isUniqueConstraint " +
                "FROM " +
                "sys.indexes AS i " +
                "WHERE " +
                "is_hypothetical = 0 " +
                "AND " +
                "i.index_id <> 0 " +
                "AND " +
                "i.object_id = OBJECT_ID(@tableSpecifier) " +
                "ORDER BY " +
                "indexName";

                DbParameter pr = cmd.CreateParameter();
                pr.ParameterName = "@tableSpecifier";
                pr.Value = tableSpecifier;
                cmd.Parameters.Add(pr);

                cmd.CommandText = command;
                cmd.Connection = m_provider.ConnectionAdmin;

                rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    searchIndexes = new List<SearchIndex>();

                    while (rdr.Read())
                    {
                        string indexName = (string)rdr["indexName"];

                        // SQL Server 7.0 creates column statistics as indexes
                        // For older versions this isn't the case, so we 
                        // shouldn't be loosing anything by ignoring these.
                        // Conversely: since SQL SErver won't drop column stats,
                        // we would continuously loose them when executing
                        // a "move database" operation whenever applied.
                        if (statisticsNames != null && statisticsNames.Contains(indexName))
                            continue;

                        // Besides the ids and flags, index type and type_desc are kept on the
                        // extension, unlike the 2000 version, which keeps only the ids.
                        int tableID = Convert.ToInt32(rdr["tableID"]);
                        string tableName = (string)rdr["tableName"];
                        int indexType = Convert.ToInt32(rdr["indexType"]);
                        string indexTypeDesc = (string)rdr["indexTypeDesc"];
                        bool isUnique = Convert.ToBoolean(rdr["isUnique"]);
                        bool isPrimaryKey = Convert.ToBoolean(rdr["isPrimaryKey"]);
                        bool isUniqueConstraint = Convert.ToBoolean(rdr["isUniqueConstraint"]);

                        SearchIndexExtensionSQLServer2005 iext =
                            new SearchIndexExtensionSQLServer2005(
                                indexType,
                                indexTypeDesc,
                                tableID,
                                tableName,
                                isUnique,
                                isPrimaryKey,
                                isUniqueConstraint);

                        SearchIndex si =
                            new SearchIndex(indexName, isUnique, iext);

                        searchIndexes.Add(si);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Utilities.GetDbCommandInfo(cmd), ex);
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
            }
            return searchIndexes;
        }

        /// <summary>
        /// Reads the columns of one index, matched by table id and by name with LIKE, in
        /// key_ordinal order. Included columns go into a list of names, and key columns become
        /// SearchIndexColumn objects. Both lists are assigned to si and the key-column list is
        /// returned; either list can be null.
        /// </summary>
        protected override List<SearchIndexColumn> GetSearchIndexColumns(SearchIndex si)
        {
            List<SearchIndexColumn> columns = null;
            DbDataReader rdr = null;
            DbCommand cmd = null;
            string curCol = null, prevCol = null;

            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = m_provider.CommandTimeout;

                string command = "SELECT " +
                "i.object_id          AS tableID " +
                ",OBJECT_NAME(i.object_id)   AS tableName " +
                ",i.name                     AS indexName " +
                ",c.name                     AS columnName " +
                ",ic.key_ordinal             AS keyOrdinal " +
                ",ic.is_descending_key       AS isDescendingKey " +
                ",ic.is_included_column      AS isIncludedColumn " +
                "FROM " +
                "sys.indexes i  " +
                "JOIN " +
                "sys.index_columns ic ON i.object_id = ic.object_id " +
                "  AND i.index_id = ic.index_id " +
                "JOIN " +
                "sys.columns c ON ic.object_id = c.object_id " +
                "  AND ic.column_id = c.column_id " +
                "WHERE " +
                "i.object_id = @tableID " +
                "  AND i.name LIKE @indexName " +
                "ORDER BY " +
                "ic.key_ordinal ";

                // si.Extension must be a SearchIndexExtensionSQLServer2005, since its tableID is
                // bound as a parameter.
                SearchIndexExtensionSQLServer2005 iext = si.Extension as SearchIndexExtensionSQLServer2005;

                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@tableID";
                param.Value = iext.tableID;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "@indexName";
                param.Value = si.indexName;
                cmd.Parameters.Add(param);

                cmd.CommandText = command;
                cmd.Connection = m_provider.ConnectionAdmin;

                rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    List<string> includedColumns = null;

                    while (rdr.Read())
                    {
                        string indexName = (string)rdr["indexName"];
                        int tableID = Convert.ToInt32(rdr["tableID"]);
                        string tableName = (string)rdr["tableName"];

                        string columnName = Convert.ToString(rdr["columnName"]);
                        // key_ordinal is used as it comes; unlike the 2000 version, no renumbering
                        // to a starting ordinal is done.
                        int columnOrdinal = Convert.ToInt32(rdr["keyOrdinal"]);
                        bool isDescendingKey = Convert.ToBoolean(rdr["isDescendingKey"]);
                        bool isIncludedColumn = Convert.ToBoolean(rdr["isIncludedColumn"]);

                        // Included columns have key_ordinal 0 in sys.index_columns, so they arrive
                        // first and are kept only by name.
                        if (isIncludedColumn)
                        {
                            if (includedColumns == null)
                                includedColumns = new List<string>();

                            includedColumns.Add(columnName);
                        }
                        else
                        {
                            SearchIndexColumn ic =
                                new SearchIndexColumn(columnOrdinal, columnName, isDescendingKey);

                            if (columns == null)
                                columns = new List<SearchIndexColumn>();

                            columns.Add(ic);
                        }
                    }
                    // These are assigned only when rows came back; with no rows si keeps its
                    // previous lists and null is returned.
                    si.columns = columns;
                    si.includedColumns = includedColumns;
                }
            }
            catch (FormatException fex)
            {
                string msg = "GetSearchIndexColumns: previous: " + prevCol +
                    ", current: " + curCol;
                Exception ex = new Exception(Utilities.GetDbCommandInfo(cmd), fex);
                throw new Exception(msg, ex);
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
            }
            return columns;
        }
    }

    /// <summary>
    /// Extension for 2005-and-later indexes that adds index type data to the shared table id, table
    /// name and flags.
    /// </summary>
    [Serializable]
    public class SearchIndexExtensionSQLServer2005 : SearchIndexExtensionSQLServer
    {
        /// <summary>
        /// sys.indexes.type as a number, with type_desc as its text form.
        /// </summary>
        public int indexType;
        public string indexTypeDesc;

        /// <summary>
        /// Parameterless constructor required by XML serialization.
        /// </summary>
        public SearchIndexExtensionSQLServer2005()
        { }

        public SearchIndexExtensionSQLServer2005(
            int indexType,
            string indexTypeDesc,
            int tableID, string tableName, bool isUnique, bool isPrimaryKey, bool isUniqueConstraint)
            : base(tableID, tableName, isUnique, isPrimaryKey, isUniqueConstraint)
        {
            this.indexType = indexType;
            this.indexTypeDesc = indexTypeDesc;
        }
    }
    #endregion
}
