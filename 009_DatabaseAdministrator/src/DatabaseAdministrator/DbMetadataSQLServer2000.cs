/*
 * Reads index, constraint and default-constraint metadata from the SQL Server 2000-era system
 * tables (sysindexes, sysindexkeys, syscolumns, sysconstraints, sysobjects, sysusers) by
 * overriding hooks of DbMetadataSQLServer. Index reading takes two steps: GetSearchIndexes builds
 * one SearchIndex per sysindexes row, skips statistics, and stores the table and index ids in a
 * SearchIndexExtensionSQLServer2000. GetSearchIndexColumns later reads those ids back to query the
 * key columns. GetGenericConstraintColumnsList picks a query by constraint type, and the
 * primary-key and unique queries both feed ReadConstraintColumns, which checks each row, fills
 * constraint.columns and leaves the readable command text as the result. Every query built here
 * uses the provider's command timeout, and those that are executed here run on its admin
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using static DatabaseAdministrator.Metadata;
using System.Data.SqlClient;
using Constraint = DatabaseAdministrator.Metadata.Constraint;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Holds SQL Server facts about one index and travels inside a SearchIndex as its extension, so
    /// the column query can later reuse the ids found while listing indexes; public fields and a
    /// parameterless constructor keep it serializable.
    /// </summary>
    [Serializable]
    public class SearchIndexExtensionSQLServer : SearchIndexExtension
    {
        public int tableID;
        /// <summary>
        /// The 2000 subclass always passes null here; the 2005 subclass fills it from OBJECT_NAME.
        /// </summary>
        public string tableName;
        /// <summary>
        /// The 2000 subclass passes false for all three flags, so for those indexes the real
        /// uniqueness is only on the SearchIndex itself.
        /// </summary>
        public bool isUnique;
        public bool isPrimaryKey;
        public bool isUniqueConstraint;

        /// <summary>
        /// Parameterless constructor required by XML serialization, which assigns the public fields
        /// afterwards.
        /// </summary>
        public SearchIndexExtensionSQLServer() { }

        public SearchIndexExtensionSQLServer(
            int tableID,string tableName,bool isUnique,bool isPrimaryKey, bool isUniqueConstraint)
        {
            this.tableID = tableID;
            this.tableName = tableName;
            this.isUnique = isUnique;
            this.isPrimaryKey = isPrimaryKey;
            this.isUniqueConstraint = isUniqueConstraint;
        }
    }


    #region SQL Server 2000 and earlier
    /// <summary>
    /// XmlInclude lets the XML serializer handle SearchIndexExtensionSQLServer2000 objects held in
    /// fields typed as the base extension.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(SearchIndexExtensionSQLServer2000))]
    public class DbMetadataSQLServer2000 : DbMetadataSQLServer
    {
        /// <summary>
        /// Header of the constraint-name column in the sp_pkeys result; the unique-constraint query
        /// names its own column CONSTRAINT_NAME and passes that name instead.
        /// </summary>
        const string m_constraintameHeader = "PK_NAME";
        /// <summary>
        /// ReadConstraintColumns reads this header and KEY_SEQ for every constraint row, so the
        /// sp_pkeys result and the unique-constraint query must both return columns with these
        /// names.
        /// </summary>
        const string m_columnNameHeader = "COLUMN_NAME";
        const string m_columnOrdinalHeader = "KEY_SEQ";

        public DbMetadataSQLServer2000(DbProviderSpecifics provider)
            : base(provider)
        { }

        /// <summary>
        /// Adds nothing for this server version and returns the base list unchanged.
        /// </summary>
        public override List<DatbaseObjectSpecification> GetListOfMetadataTables(
            string catalog,
            string schema)
        {
            List<DatbaseObjectSpecification> tables =
                base.GetListOfMetadataTables(catalog, schema);

            return tables;
        }

        /// <summary>
        /// Fills the caller's command with a parameterized query that yields the default-constraint
        /// name bound to one column and returns the same text; it neither sets a connection nor
        /// executes the command.
        /// </summary>
        protected override string GetColumnDefaultConstraintNameCommand(
            string schemaName, 
            string tableName,
            string columnName,
            ref DbCommand cmd)
        {
            // object_id() resolves this owner-qualified specifier, so the table is looked up under
            // the right owner.
            string tableSpecifier = m_provider.GetTableSpecifier(schemaName, tableName);
            
            // The left join plus "dobj.name is not null" keeps only columns whose cdefault points
            // at a 'D' object, so a column without a default yields no row.
            string commandStatement = @"select dobj.name
                  from syscolumns col
                  left outer join sysobjects dobj
                  on dobj.id = col.cdefault and dobj.type = 'D'
                  where dobj.name is not null
                  and col.id = object_id(@table_specifier)
                  and col.name = @column_name";

            // Parameter names must match the @ placeholders in the text, because the values are
            // bound by name.
            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = "@table_specifier";
            parameter.Value = tableSpecifier;
            cmd.Parameters.Add(parameter);

            parameter = cmd.CreateParameter();
            parameter.ParameterName = "@column_name";
            parameter.Value = columnName;
            cmd.Parameters.Add(parameter);

            // The text is set on the command object the caller passed in, so the caller executes
            // it with both parameters already attached.
            cmd.CommandText = commandStatement;
            
            return commandStatement;
        }
        
        /// <summary>
        /// Picks the column-list query by constraint type: foreign keys use the base
        /// implementation, and any other type than the three handled throws ApplicationException.
        /// </summary>
        protected override string GetGenericConstraintColumnsList(
            string tableSchemaName, string tableName, Constraint constraint)
        {
            string columns = null;

            switch (constraint.constraintType)
            {
                case MetadataConstraintType.PrimaryKey:
                    // Primary keys go through sp_pkeys, which needs both the owner and the table
                    // name.
                    columns = GetPrimaryKeyConstraintColumnsList(tableSchemaName, tableName, constraint);
                    break;

                case MetadataConstraintType.UniqueConstraint:
                    // Unique constraints are found by their qualified constraint name, so only the
                    // bare table name is passed along.
                    columns = GetUniqueConstraintColumnsList(tableName, constraint);
                    break;

                case MetadataConstraintType.ForeignKey:
                    columns = base.GetGenericConstraintColumnsList(tableSchemaName, tableName, constraint);
                    break;

                default:
                    throw new ApplicationException(
                        "Internal error for constraint type " + constraint.constraintType);
            }
            return columns;
        }

        /// <summary>
        /// Lists the table's indexes from sysindexes by name order; returns null, not an empty
        /// list, when the query yields no rows.
        /// </summary>
        protected override List<SearchIndex> GetSearchIndexes(MetadataTable metadataTable)
        {
            List<SearchIndex> searchIndexes = null;

            string tableSpecifier = m_provider.GetTableSpecifier(
                metadataTable.schema, metadataTable.tableName);

            // Statistics names are fetched first because sysindexes lists statistics as rows too,
            // and the loop below skips them.
            List<string> statisticsNames = GetStatisticsNames(tableSpecifier);

            DbDataReader rdr = null;
            DbCommand cmd = null;
            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = m_provider.CommandTimeout;

                // indid 0 is the heap row and indid 255 the text/image data row in sysindexes;
                // neither is an index, so both are left out. Rows are matched on the object id of
                // the owner-qualified table specifier.
                string command = "SELECT " +
                "OBJECT_ID(@tableSpecifier) AS tableID, " +
                "i.name AS indexName, " +
                "i.indid AS indexID, " +
                "INDEXPROPERTY(i.id, i.name, 'IsUnique') AS isUnique " +
                "FROM " +
                "sysindexes i " +
                "WHERE " +
                "i.id = OBJECT_ID(@tableSpecifier) " +
                "AND " +
                "i.indid != 0 AND i.indid != 255 " +
                "ORDER BY " +
                "indexName";

                DbParameter pr;
                pr = cmd.CreateParameter();
                pr.ParameterName = "@tableName";
                pr.Value = metadataTable.tableName;
                cmd.Parameters.Add(pr);
                pr = cmd.CreateParameter();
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

                        // Every row carries the same tableID, since it is OBJECT_ID of the one
                        // specifier.
                        int tableID = Convert.ToInt32(rdr["tableID"]);
                        int indexID = Convert.ToInt32(rdr["indexID"]);
                        // INDEXPROPERTY 'IsUnique' returns 1 or 0, and Convert.ToBoolean turns any
                        // nonzero value into true.
                        bool isUnique = Convert.ToBoolean(rdr["isUnique"]);

                        // Table and index ids are kept so GetSearchIndexColumns can query
                        // sysindexkeys by id without looking the index up again by name.
                        SearchIndexExtensionSQLServer2000 iext = 
                            new SearchIndexExtensionSQLServer2000(tableID, indexID);

                        SearchIndex si = 
                            new SearchIndex(indexName, isUnique, iext);

                        searchIndexes.Add(si);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the command's details attached; the reader is still
                // closed in the finally block.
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
        /// Reads the key columns of one index from sysindexkeys joined to syscolumns, in key order.
        /// si.Extension must be a SearchIndexExtensionSQLServer2000, since its ids are bound as
        /// parameters. Returns null when no rows come back, and unlike the 2005 version it leaves
        /// si.columns unset.
        /// </summary>
        protected override List<SearchIndexColumn> GetSearchIndexColumns(SearchIndex si)
        {
            List<SearchIndexColumn> columns = null;
            DbDataReader rdr = null;
            DbCommand cmd = null;
            // curCol and prevCol hold text for the current and previous rows, used only in the
            // FormatException message.
            string curCol = null, prevCol = null;

            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = m_provider.CommandTimeout;

                // From SQL SErver 7.0 BooksOnLine the description of the 
                // "KEYS" column of sysindexes table:
                /*
                a 16-element array that stores the column ID of each index 
                column. For example, in sysindexes for a clustered 
                index on columns, State (smallint column) and Zip (int column) 
                of the table, KEY values would be (2,3,0,0...,0). From QA Execute:
                 
                   select KEY from sysindexes where object_name(id) = 'Addresses' and indid = 1
			    returns: 0x020003000000000000000000000000000000. 
			    
			    Given the value "2" we could query sysindexkeys to making the nesseccary replacements
			    register, but it's not that easy: the default index keys are 
			    (1,3,0,...,0). That's an ugly performance penalty for retreiving a value that
			    we already have. 
			    
			    Instead, I chose to query syscolumns and sysindexkeys joined together.
                 */

                string command = @"SELECT     ik.keyno AS columnOrdinal,     c.name	AS columnName,     INDEXKEY_PROPERTY(@tableID, @indexID, ik.keyno, 'IsDescending') AS isDescending FROM sysindexkeys ik JOIN syscolumns c ON c.id = ik.id AND c.colid = ik.colid WHERE ik.id = @tableID AND ik.indid = @indexID ORDER BY columnOrdinal";

                SearchIndexExtensionSQLServer2000 iext = si.Extension as SearchIndexExtensionSQLServer2000;

                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@tableID";
                param.Value = iext.tableID;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "@indexID";
                param.Value = iext.indexID;
                cmd.Parameters.Add(param);

                cmd.CommandText = command;
                cmd.Connection = m_provider.ConnectionAdmin;

                rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    columns = new List<SearchIndexColumn>();

                    while (rdr.Read())
                    {
                        // curCol is rebuilt field by field, so it shows how far a row got before a
                        // conversion failed; for example, "2+Zip+" means the ordinal and name were
                        // read but the descending flag was not.
                        curCol = null;

                        int columnOrdinal = Convert.ToInt32(rdr["columnOrdinal"]);
                        curCol += columnOrdinal + "+";

                        string columnName = Convert.ToString(rdr["columnName"]);
                        curCol += columnName + "+";

                        // INDEXKEY_PROPERTY is read with 0 as the default, and Convert.ToBoolean
                        // makes a column descending only when a nonzero value comes back.
                        int isDesc = Utilities.GetIntOrDefault(rdr["isDescending"],0);

                        bool isDescending = Convert.ToBoolean(isDesc);

                        curCol += isDescending;

                        SearchIndexColumn ic =
                            new SearchIndexColumn(columnOrdinal, columnName, isDescending);

                        columns.Add(ic);

                        prevCol = columnOrdinal + ": " + columnName + " " + isDescending;
                    }

                    // SQL Server copes with 0- and 1-based indexing.
                    // Make sure the first column ordinal is as set
                    if (columns[0].ordinal != DbMetadataSpecifics.SearchIndexColumnStartingOrdinal)
                    {
                        int n = DbMetadataSpecifics.SearchIndexColumnStartingOrdinal;
                        foreach (SearchIndexColumn col in columns)
                        {
                            col.ordinal = n++;
                        }
                    }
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
        /// <summary>
        /// Lists the columns of one unique constraint in key order. It joins sysconstraints to the
        /// index with the constraint's name, then to its keys and columns. The constraint is
        /// matched by its qualified delimited name and the table by its bare name.
        /// constraint.columns is filled through ReadConstraintColumns, and the method returns the
        /// readable command text rather than the columns.
        /// </summary>
        private string GetUniqueConstraintColumnsList(string tableName, Constraint constraint)
        {
            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = m_provider.CommandTimeout;

            string qualifiedConstraintName = constraint.GetDelimitedSpecifier(Provider);

            // status & 63 keeps the low bits that hold the constraint type. AssertConstraintType
            // compares them with 2, or with 16 or 32 plus 2.
            string commandText =
                  "select OBJECT_NAME(k.constid) as CONSTRAINT_NAME, (k.status & 63) as STATUS, c.name as COLUMN_NAME, sik.keyno as KEY_SEQ" + Environment.NewLine +
                  "from sysconstraints as k " + Environment.NewLine +
                  "join sysindexes as si   on  si.id = k.id   and si.name = OBJECT_NAME(k.constid) " + Environment.NewLine +
                  "join sysindexkeys as sik   on sik.id = si.id   and sik.indid = si.indid " + Environment.NewLine +
                  "join syscolumns as c   on sik.id = c.id   and sik.colid = c.colid" + Environment.NewLine +
                  "where k.constid = object_id(@constraintSpec) " + Environment.NewLine +
                  "and OBJECT_NAME(k.id) = @tableName " + Environment.NewLine +
                  "AND si.indid != 0 AND si.indid != 255 " + Environment.NewLine +
                  "order by KEY_SEQ";

            cmd.CommandText = commandText;
            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = "@tableName";
            parameter.Value = tableName;
            cmd.Parameters.Add(parameter);

            parameter = cmd.CreateParameter();
            parameter.ParameterName = "@constraintSpec";
            parameter.Value = qualifiedConstraintName;
            cmd.Parameters.Add(parameter);

            // Passes CONSTRAINT_NAME because this query aliases the name column itself, unlike
            // sp_pkeys.
            ReadConstraintColumns(cmd, "CONSTRAINT_NAME", constraint);

            return DbMetadataSpecifics.ReadableDbCommand(cmd);
        }

        //  From (visited: 21-06-2005):
        // http://support.microsoft.com/?scid=kb%3Ben-us%3B322235&x=11&y=21
        //
        // "there is no way to determine the number of user-defined 'schemas' within SQL SERVER. 
        // There is a hidden system table sysusers that stores user-defined schemas. 
        // However, this table differs between SQL Server versions and is not guaranteed 
        // to be backwards compatible. Microsoft recommends that you use INFORMATION_SCHEMA views, 
        // catalog stored procedure and catalog functions in your code for maximum backwards
        // compatibility".
        //
        // The sysusers schema has existed forever, and all we need is a schema count, so 
        // I don't think there shoudl be any problem with this.
        
        protected override int GetNumDatabaseSchemasFromDatabase(string catalogName, string schemaName)
        {
            // Counts sysusers rows, all of them when schemaName is null, otherwise only rows with
            // that name.
            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = m_provider.CommandTimeout;

            DbParameter parameter;
            string comm = "SELECT COUNT(name) FROM sysusers ";
            // once starts false because no condition has been added to the statement yet.
            bool once = false;
            if (schemaName != null)
            {
                comm += GetSQLSelectConditionDelimiter(ref once) + " name = @schema_name ";

                parameter = cmd.CreateParameter();
                parameter.ParameterName = "@schema_name";
                parameter.Value = schemaName;
                cmd.Parameters.Add(parameter);
            }
            cmd.CommandText = comm;

            object schemaCount = m_provider.ExecuteSQLScalarCommand(cmd);

            int count = Convert.ToInt32(schemaCount);

            return count;
        }

        /// <summary>
        /// Runs sp_pkeys for the table and owner; its result rows carry PK_NAME, COLUMN_NAME and
        /// KEY_SEQ, which ReadConstraintColumns reads. The method returns the readable command
        /// text.
        /// </summary>
        string GetPrimaryKeyConstraintColumnsList(
            string tableSchemaName,
            string tableName,
            Constraint constraint)
        {
            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = m_provider.CommandTimeout; 
            cmd.CommandText = "sp_pkeys";
            // As a stored-procedure command, the text is only the procedure name and the
            // parameters are bound by name.
            cmd.CommandType = CommandType.StoredProcedure;

            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = "@table_name";
            parameter.Value = tableName;
            cmd.Parameters.Add(parameter);
            parameter = cmd.CreateParameter();
            parameter.ParameterName = "@table_owner";
            parameter.Value = tableSchemaName;
            cmd.Parameters.Add(parameter);

            ReadConstraintColumns(cmd, m_constraintameHeader, constraint);

            return DbMetadataSpecifics.ReadableDbCommand(cmd);
        }

        /// <summary>
        /// Fills the 'columns' member of 'constraint' with the columns of the
        /// given DbCommand bbject.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="constraintNameHeader"></param>
        /// <param name="constraint"></param>
        /// <returns>number of columns returned</returns>
        int ReadConstraintColumns(DbCommand cmd, string constraintNameHeader, Constraint constraint)
        {
            // Rows are appended to constraint.columns without clearing it, so running this twice
            // for one constraint would list each column twice.
            DbDataReader rdr = null;
            try
            {
                // The connection is set here, so callers only build the command text and
                // parameters.
                cmd.Connection = m_provider.ConnectionAdmin;
                rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        // Each row's constraint name and type are checked before its column is
                        // added.
                        AssertConstraintProperties(rdr, constraint, constraintNameHeader);

                        string columnName = Utilities.GetStringOrNull(rdr[m_columnNameHeader]);

                        // KEY_SEQ becomes the column's ordinal; the Sort below orders by
                        // ConstraintColumn's own comparison.
                        int keySeq = Convert.ToInt32(rdr[m_columnOrdinalHeader]);

                        ConstraintColumn cc = new ConstraintColumn(keySeq, columnName);
                        constraint.columns.Add(cc);
                    }
                    constraint.columns.Sort();
                }
            }
            catch (Exception ex)
            {
                // Any exception while executing or reading is wrapped in ApplicationException with
                // the command's details.
                throw new ApplicationException(Utilities.GetDbCommandInfo(cmd), ex);
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
            }
            return constraint.columns.Count;
        }

        /// <summary>
        /// Compares the row's constraint name with the expected one using case-sensitive, ordinal
        /// string equality, reports a mismatch through Utilities.Assert, then checks the type.
        /// </summary>
        void AssertConstraintProperties(
            DbDataReader rdr, 
            Constraint constraint,
            string constraintNameHeader)
        {
            bool asserted;
            string rdrConstraintName = Utilities.GetStringOrNull(rdr[constraintNameHeader]);
            if (!(asserted = rdrConstraintName.Equals(constraint.constraintName)))
            {
                string msg = "Mismatch, constraintName=" + rdrConstraintName
                    + " constraint.constraintName=" + constraint.constraintName;
                Utilities.Assert(asserted, msg);
            }
            AssertConstraintType(rdr, constraint);
        }

        /// <summary>
        /// Only unique constraints have their status checked. sp_pkeys rows have no STATUS column,
        /// so primary-key rows must not reach the status check; types not listed pass unchecked.
        /// </summary>
        void AssertConstraintType(DbDataReader rdr, Constraint constraint)
        {
            switch (constraint.constraintType)
            {
                case MetadataConstraintType.PrimaryKey:
                case MetadataConstraintType.ForeignKey:
                    break;

                case MetadataConstraintType.UniqueConstraint:
                    AssertConstraintType(rdr, 2);
                    break;
            }
        }

        void AssertConstraintType(DbDataReader rdr, int expectedType)
        {
            bool asserted;

            // The direct int cast requires STATUS to arrive as an int, which "status & 63" on the
            // int column yields.
            int type = (int)rdr["STATUS"];
            // Accepts the type with or without the 16 or 32 bit set. For example, with 2 expected,
            // 2, 18 and 34 pass.
            asserted = (type == expectedType || type == 16 + expectedType || type == 32 + expectedType);
            if (!asserted)
            {
                Utilities.Assert(asserted, "Expected 'sysconstraints.status': "
                    + expectedType + ", but was: " + type);
            }
        }
    }

    /// <summary>
    /// Extension for SQL Server 2000 indexes that adds only the sysindexes index id to the table
    /// id; the name and flag fields stay null and false.
    /// </summary>
    [Serializable]
    public class SearchIndexExtensionSQLServer2000 : SearchIndexExtensionSQLServer
    {
        public int indexID;

        /// <summary>
        /// Parameterless constructor required by XML serialization.
        /// </summary>
        public SearchIndexExtensionSQLServer2000()
        { }

        public SearchIndexExtensionSQLServer2000(int tableID, int indexID)
            : base(tableID, null, false, false, false)
        {
            this.indexID = indexID;
        }
    }
    #endregion
}
