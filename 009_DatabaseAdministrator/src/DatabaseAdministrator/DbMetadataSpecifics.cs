/*
 * Reads a database's structure into a Metadata tree and answers single questions about the
 * database through ADO.NET, leaving each DBMS dialect to a subclass. ReadMetadataFromDatabase
 * opens the admin connection, lists the tables with GetSchema("Tables"), and for each table adds
 * columns, search indexes, primary key, foreign keys, check and unique constraints in that order,
 * then sorts the tables and fills in row counts. Column details merge two sources: the
 * GetSchema("Columns") rows, read through the abstract Ixr* column names, and the schema table of
 * a limited SELECT * for auto-increment data. Constraints come from INFORMATION_SCHEMA views with
 * named parameters; a MySQL subclass gets its own SQL or an exception. The provider object
 * supplies connections, the transaction, command timeout and SQL text, and each query uses its
 * CommandTimeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Management.Smo;
using bd = DatabaseAdministrator;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Base for provider-specific metadata readers: subclasses supply the Ixr* column names, the
    /// GetSchema restriction arrays and column creation by data type, and must override
    /// GetSearchIndexes and GetSearchIndexColumns because the base versions throw.
    /// </summary>
    public abstract class DbMetadataSpecifics
    {
        /// <summary>
        /// Provider set once by the constructor; every query here gets its factory, connections,
        /// transaction, timeout and SQL text from it.
        /// </summary>
        protected DbProviderSpecifics m_provider;

        // SQL select identifiers.
        #region idents

        // Table column names are (in many DBMSes) case insensitive, so to
        // ensure that we can match items we use a common case format.
        // Eg for the INFORMATION_SCHEMA tables.

        // Column names in the GetSchema("Tables") result.
        public static int SearchIndexColumnStartingOrdinal = 1;

        #region DbSchemaTableTables
        /// <summary>
        /// Column name of the table schema in the GetSchema("Tables") result; used both to read
        /// each row and in the sort expression of GetMetadataTables.
        /// </summary>
        public abstract string IxrTabTableSchema { get; }

        /// <summary>
        /// Column name of the table name in the GetSchema("Tables") result; second key of the sort
        /// in GetMetadataTables.
        /// </summary>
        public abstract string IxrTabTableName { get; }
        #endregion

        // Column names, INFORMATION_SCHEMA.COLUMNS.
        #region IxrCol   
        // Provider defined names.
        protected abstract string IxrColColumnName { get; }

        /// <summary>
        /// Column holding the default value text; GetColumnDefaultValue turns DBNull into null
        /// through Utilities.GetStringOrNull.
        /// </summary>
        protected abstract string IxrColDefaultValue { get; }

        /// <summary>
        /// Column holding the nullability text, passed to Utilities.TranslateYesNo by
        /// GetColumnNullable.
        /// </summary>
        protected abstract string IxrColIsNullable { get; }

        protected abstract string IxrColDataType { get; }

        protected abstract string IxrColCharMaxLength { get; }

        protected abstract string IxrColCharOctetLength { get; }

        /// <summary>
        /// Columns read by GetColumnPrecision and GetColumnScale with Convert.ToUInt16, so their
        /// values must fit 0..65535 and be non-null.
        /// </summary>
        protected abstract string IxrColNumericPrecision { get; }

        protected abstract string IxrColNumericScale { get; }
        #endregion
        #endregion

        // Create a specific column.
        #region CreateMetadataColumn
        protected abstract MetadataColumn CreateMetadataColumnByDataType(
            string columnName, DataRow drColumn, DataRow drSchemaTableColumn,
            Metadata metadata, MetadataAutoIncrement tableAutoIncrement);
        #endregion

        // Schema restrictions for GetSchema().
        #region schemaRestrictions
        protected abstract string[] GetRestrictionsForTables(
            string catalogName, string schemaName, string tableName);

        /// <summary>
        /// Returns the restriction array for GetSchema("Columns"); AddTableColumns passes the
        /// table's name with the catalog and schema given to ReadMetadataFromDatabase.
        /// </summary>
        protected abstract string[] GetRestrictionsForColumns(
            string catalog,
            string schema,
            string tableName);
        #endregion restrictions


        /// <summary>
        /// Read-only access to the provider given to the constructor; ThrowException uses it to
        /// format the catalog and schema.
        /// </summary>
        public DbProviderSpecifics Provider
        { get { return this.m_provider; } }


        #region constructor, cleanup
        /// <summary>
        /// Stores the provider; no connection is opened here, so each public reader opens and
        /// closes what it needs.
        /// </summary>
        public DbMetadataSpecifics(DbProviderSpecifics provider)
        {
            this.m_provider = provider;
        }

        public void ClearState()
        {
        }
        #endregion

        #region function ReadMetadataFromDatabase
        /// <summary>
        /// Returns true once every table is read; an InvalidOperationException or DbException is
        /// rethrown by ThrowException as an ApplicationException, and any other exception passes
        /// out unchanged, so false is never returned.
        /// </summary>
        public bool ReadMetadataFromDatabase(string catalog, string schema, Metadata metadata)
        {
            // Set to true only after the table loop, the sort and ReadNumRows all finish.
            bool retVal = false;

            // Holds the table being processed so the error message can name the table that failed.
            string lastTableSpec = null;

            // Dumps the tree through MyDebug before reading, and again after each step below, so
            // the dumps show how far reading got.
            MyDebug.WriteAsXMLFile(metadata.Root);

            // dbUp tells CloseDatabaseConnectionAdmin in the finally block how to close; it runs
            // even when a table fails.
            bool dbUp = m_provider.OpenDatabaseConnectionAdmin();
            try
            {
                try
                {
                    List<DatbaseObjectSpecification> tables = GetListOfMetadataTables(catalog, schema);
                    foreach (DatbaseObjectSpecification tabSpec in tables)
                    {
                        lastTableSpec = tabSpec.ToString();
                        // Each table is added to the root before its columns are read, so a
                        // failure leaves a partly filled table in the tree.
                        MetadataTable table = new MetadataTable(tabSpec);
                        metadata.Root.tables.Add(table);

                        // Columns must come first: the index and constraint steps work on a table
                        // whose columns are already present.
                        AddTableColumns(catalog, schema, table, metadata);
                        MyDebug.WriteAsXMLFile(metadata.Root);

                        AddTableSearchIndexes(table);
                        MyDebug.WriteAsXMLFile(metadata.Root);

                        AddTablePrimaryKeyConstraint(table);
                        MyDebug.WriteAsXMLFile(metadata.Root);

                        AddTableForeignKeyConstraints(table);
                        MyDebug.WriteAsXMLFile(metadata.Root);

                        AddTableCheckConstraints(table);

                        AddTableUniqueConstraints(table);
                        MyDebug.WriteAsXMLFile(metadata.Root);
                    }

                    // Sorting happens once after all tables are added; the order depends on how
                    // MetadataTable compares.
                    metadata.Tables.Sort();

                    // Counts rows with one SELECT COUNT(*) per table while the admin connection is
                    // still open.
                    ReadNumRows(metadata);

                    retVal = true;
                } // try:GetMetadata()
                catch (InvalidOperationException exc)
                {
                    ThrowException(exc, catalog, schema, lastTableSpec);
                }
                catch (DbException exc)
                {
                    ThrowException(exc, catalog, schema, lastTableSpec);
                }
            }
            finally
            {
                m_provider.CloseDatabaseConnectionAdmin(dbUp);
            }

            return retVal;
        } // func:ReadMetadataFromDatabase()

        /// <summary>
        /// Always throws: wraps the cause in an ApplicationException whose message names the
        /// delimited catalog.schema and the last table specification, and ends with a newline.
        /// </summary>
        private void ThrowException(Exception ex, string catalog, string schema, string lastTableSpec)
        {
            // The provider formats the catalog and schema with its own delimiters, so the message
            // shows the identifiers in that DBMS's quoting style.
            string specdBase = this.Provider.GetDelimitedSpecifier(catalog, schema);
            string objMsg = "Det gick inte att bygga metadata för " + specdBase +
                            " (Aktuell tabell: '" + lastTableSpec + "')" + Environment.NewLine;
            throw new ApplicationException(objMsg, ex);
        }

        // func:ReadMetadataFromDatabase()
        #endregion function ReadMetadataFromDatabase

        #region Read table row counts.

        internal bool ReadNumRows(Metadata metadata)
        {
            // Assumes conn, tran ok.
            return ReadNumRows(metadata.Tables);
        }

        /// <summary>
        /// Counts rows table by table and returns true; a failing count throws out of the loop, and
        /// tables after it keep their earlier NumRows.
        /// </summary>
        internal bool ReadNumRows(List<MetadataTable> tables)
        {
            foreach (MetadataTable t in tables)
            {
                ReadNumRows(t);
            }
            return true;
        }

        /// <summary>
        /// Stores the COUNT(*) result in the table's TableData; the return value is always true.
        /// </summary>
        internal bool ReadNumRows(MetadataTable table)
        {
            int nRows = GetNumRowsFromDatabase(table);
            table.TableData.NumRows = nRows;
            return true;
        } // func:ReadNumRows(MetadataTable)

        #endregion

        #region Do metadata tables reside in the DB?

        /// <summary>
        /// True when exactly one table matches catalog, schema and name; the assertion requires
        /// that the restrictions never match more than one row.
        /// </summary>
        internal bool TableExists(DatbaseObjectSpecification spec)
        {
            DataRow[] tabRows = GetMetadataTables(spec.catalog, spec.schema, spec.name);
            Utilities.Assert(tabRows.Length <= 1);
            return (tabRows.Length == 1);
        }

        #endregion Exists?

        #region Prepare queries.

        /// <summary>
        /// Passes a null table name, so every table in the catalog and schema is listed.
        /// </summary>
        private DataRow[] GetMetadataTables(string catalog, string schema)
        {
            return GetMetadataTables(catalog, schema, null);
        }

        // Access database objects through metadata.
        // Use the existing connection.
        // See if the database is already there.
        private DataRow[] GetMetadataTables(string catalog, string schema,
                                            string tableName)
        {
            // Uses the admin connection, which is opened here if needed and closed again only if
            // it was closed before the call.
            DbConnection conn = m_provider.ConnectionAdmin;
            // Each restriction slot is provider-defined; a null table name leaves that slot open
            // so all tables match.
            string[] restrictions = GetRestrictionsForTables(catalog, schema, tableName);

            // Connection must be opened for metadata reading to work.
            bool dbUp = m_provider.OpenDatabaseConnectionAndSetDatabaseName(conn);

            // Get matching tables, nothing found will result in NULL return.
            DataTable allMetadataTables = conn.GetSchema("Tables", restrictions);

            // Close connection if it wasn't already open.
            m_provider.CloseDatabaseConnection(conn, dbUp);

            // Sort it.
            string srtCols = this.IxrTabTableSchema + " ASC, " + IxrTabTableName + " ASC";
            // A null filter keeps all rows; the sort orders by schema, then by table name, both
            // ascending.
            DataRow[] tables = allMetadataTables.Select(null, srtCols);
            return tables;
        } // func:GetMetadataTables(restrictions)

        #endregion prepare queries.

        #region functions metadata get
        /// <summary>
        /// Turns each sorted table row into a specification with a null catalog and the schema and
        /// name read from that row, keeping the sorted order; an empty result gives an empty list.
        /// </summary>
        public virtual List<DatbaseObjectSpecification> GetListOfMetadataTables(string catalog, string schema)
        {
            List<DatbaseObjectSpecification> tables = new List<DatbaseObjectSpecification>();
            DataRow[] tabRows = GetMetadataTables(catalog, schema);

            foreach (DataRow tabRow in tabRows)
            {
                string tableSchema = (string)tabRow[this.IxrTabTableSchema];
                string tableName = (string)tabRow[this.IxrTabTableName];
                DatbaseObjectSpecification spec = new DatbaseObjectSpecification(null, tableSchema, tableName);
                tables.Add(spec);
            }

            return tables;
        }

        // Add columns to a table.
        private void AddTableColumns(string catalog, string schema,
                                     MetadataTable metadataTable,
                                     Metadata metadata)
        {
            // columns holds the GetSchema rows in ordinal order, while dtSchemaTableColumns holds
            // the schema of the SELECT * result; each column is matched between the two by name.
            DataRow[] columns = null;
            DataTable dtSchemaTableColumns = null;

            #region Get columns

            // GetSchema runs on the admin connection, while the SELECT * below runs on the
            // provider's main connection inside its current transaction.
            string[] columnRestrictions =
                GetRestrictionsForColumns(catalog, schema, metadataTable.tableName);
            DataTable schemaTableColumns =
                m_provider.ConnectionAdmin.GetSchema("Columns", columnRestrictions);
            // The order isn't garanteed in the returned object, so sort it.
            columns = schemaTableColumns.Select(null, "ORDINAL_POSITION ASC");

            // Use 'SELECT *' and the conn to get detailed db data.
            string tableSpec = this.m_provider.GetTableSpecifier(metadataTable.schema, metadataTable.tableName);
            // The table specifier is built from the table's own schema, and the third argument 0
            // is passed as the row limit; only the schema of the result is used below.
            string sqlText = this.m_provider.DDL.GetSQLDMLSelectColumnsLimited("*", tableSpec, 0);

            // set up a command with the given query and associate
            // this with the current connection.
            DbCommand cmd = this.m_provider.ProviderFactory.CreateCommand();
            // The command joins the provider's transaction; a provider may reject a command whose
            // connection has a pending transaction that the command does not join.
            cmd.CommandTimeout = this.m_provider.CommandTimeout;
            cmd.Connection = this.m_provider.Connection;
            cmd.Transaction = this.m_provider.Transaction;
            cmd.CommandText = sqlText;
            // The adapter opens and closes the main connection itself only if it is closed;
            // otherwise it uses the open connection and its transaction.
            DbDataAdapter a = this.m_provider.ProviderFactory.CreateDataAdapter();
            a.SelectCommand = cmd;
            // AddWithKey makes Fill add key and auto-increment information to the DataTable
            // columns, which the schema table below reports as IsAutoIncrement, AutoIncrementSeed
            // and AutoIncrementStep.
            a.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataTable cmdData = new DataTable();
            a.Fill(cmdData);

            using (DataTableReader dtr = new DataTableReader(cmdData))
            {
                // GetSchemaTable returns one row per result column, with fields such as ColumnName
                // and IsAutoIncrement that GetColumnAutoIncrement reads.
                dtSchemaTableColumns = dtr.GetSchemaTable();
            } // using:dtr.

            #endregion columns.

            #region For each column, add metadata.
            // Fetched once per table and handed to the creation of each of its columns; the base
            // returns null.
            MetadataAutoIncrement tableAutoIncrement = GetTableAutoIncrement(metadataTable);
            foreach (DataRow colRow in columns)
            {
                string columnName = (string)colRow[this.IxrColColumnName];
                // The column name is quoted for a DataTable filter expression, so names with
                // quotes or spaces still match; for a column Price the filter reads ColumnName =
                // followed by the quoted name.
                string drsFilter = "ColumnName = " + Utilities.GetFilterExpressionQuotation(columnName);
                // Takes the first match; a GetSchema column missing from the SELECT * result makes
                // the index 0 throw IndexOutOfRangeException.
                DataRow dataRow = dtSchemaTableColumns.Select(drsFilter)[0];

                MetadataColumn column = CreateMetadataColumn(metadataTable.schema, metadataTable.tableName,
                                                            columnName, colRow, dataRow, metadata, tableAutoIncrement);
                // Columns are added in ORDINAL_POSITION order, so the table keeps the database's
                // column order.
                metadataTable.AddColumn(column);
            } // foreach:column
            #endregion add columns.

            return;
        } // func:AddTableColumns

        /// <summary>
        /// Fills each index's column list and then stores the list on the table; a null list from
        /// GetSearchIndexes leaves indexes null.
        /// </summary>
        protected virtual void AddTableSearchIndexes(MetadataTable metadataTable)
        {
            List<Metadata.SearchIndex> searchIndexes = GetSearchIndexes(metadataTable);

            if (searchIndexes != null)
            {
                // Records table and index name so the wrapping exception tells which index failed.
                string curSrchInd = null;
                try
                {
                    foreach (Metadata.SearchIndex si in searchIndexes)
                    {
                        curSrchInd = metadataTable.TypeAndIdentifier + "." + si.indexName;
                        si.columns = GetSearchIndexColumns(si);
                    }
                }
                catch (Exception exc)
                {
                    string msg = "AddTableSearchIndexes: " + curSrchInd;
                    throw new Exception(msg, exc);
                }
            }

            // Assigned even when null, replacing any earlier index list on the table.
            metadataTable.indexes = searchIndexes;
        }

        /// <summary>
        /// The base always throws, so ReadMetadataFromDatabase fails at this step unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual List<Metadata.SearchIndex> GetSearchIndexes(MetadataTable metadataTable)
        {
            throw new Exception("GetSearchIndexes not yet implemented.");
        }

        /// <summary>
        /// Always throws in the base; only reached when a subclass returns indexes but does not
        /// override this method.
        /// </summary>
        protected virtual List<Metadata.SearchIndexColumn> GetSearchIndexColumns(Metadata.SearchIndex si)
        {
            throw new Exception("GetSearchIndexColumns not yet implemented.");
        }

        /// <summary>
        /// The subclass decides the column kind by data type; only a MetadataColumnData then gets
        /// nullability and a possible default constraint here, other kinds are returned as built.
        /// </summary>
        protected virtual MetadataColumn CreateMetadataColumn(string schemaName, string tableName,
            string columnName, DataRow drColumn, DataRow drSchemaTableColumn,
            Metadata metadata, MetadataAutoIncrement tableAutoIncrement)
        {
            MetadataColumn column = CreateMetadataColumnByDataType(
                            columnName, drColumn, drSchemaTableColumn, metadata, tableAutoIncrement);

            // Read constraints
            if (column is MetadataColumnData)
            {
                // Read nullability constraint
                DbType dataType = (column as MetadataColumnData).dataType;
                (column as MetadataColumnData).isNullable = GetColumnNullable(drColumn);

                // Read default constraint
                string defaultValue = GetColumnDefaultValue(drColumn, dataType);
                // A default constraint is built only when a default text survives the stripping
                // steps; its name comes from GetColumnDefaultConstraintName.
                if (defaultValue != null)
                {
                    string constraintName = GetColumnDefaultConstraintName(schemaName, tableName, columnName);
                    (column as MetadataColumnData).defaultConstraint = new MetadataDefaultConstraint(
                        constraintName, defaultValue, metadata, column);
                }
            }

            return column;
        }

        /// <summary>
        /// Reads the nullability text of the GetSchema row; in INFORMATION_SCHEMA that text is YES
        /// or NO, and the cast to string fails on DBNull.
        /// </summary>
        protected virtual bool GetColumnNullable(DataRow drColumn)
        {
            return Utilities.TranslateYesNo((string)drColumn[this.IxrColIsNullable]);
        }

        /// <summary>
        /// Null stays null; a non-null default passes first through delimiter stripping and then
        /// decimal-point stripping, and the base versions of both return their input unchanged.
        /// </summary>
        protected virtual string GetColumnDefaultValue(DataRow drColumn, DbType dataType)
        {
            string defaultValue = Utilities.GetStringOrNull(drColumn[this.IxrColDefaultValue]);
            if (defaultValue != null)
            {
                defaultValue = ColumnDefaultValueStripDelimiters(defaultValue);
                defaultValue = ColumnDefaultValueStripDecimalPoint(defaultValue, dataType);
            }

            return defaultValue;
        }

        /// <summary>
        /// Builds the name from table and column through DbDataDefinitionSQLSpecifics, so a default
        /// read back gets the same name the DDL side would give it.
        /// </summary>
        protected virtual string GetColumnDefaultConstraintName(
            string schemaName, string tableName, string columnName)
        {
            string name = bd.DbDataDefinitionSQLSpecifics.CreateDefaultConstraintName(tableName, columnName);
            return name;
        }

        /// <summary>
        /// The base always throws an ApplicationException; subclasses that need a query for the
        /// constraint name override it.
        /// </summary>
        protected virtual string GetColumnDefaultConstraintNameCommand(string schemaName, string tableName,
            string columnName, ref DbCommand cmd)
        { throw new ApplicationException("Must be overridden"); }

        /// <summary>
        /// Base returns the text as read; a subclass removes its DBMS's wrapping from the default
        /// text here.
        /// </summary>
        protected virtual string ColumnDefaultValueStripDelimiters(string input)
        {
            return input;
        }

        /// <summary>
        /// Base returns the text unchanged whatever the data type; a subclass can adjust numeric
        /// defaults for the given DbType.
        /// </summary>
        protected virtual string ColumnDefaultValueStripDecimalPoint(
            string input, DbType dataType)
        {
            return input;
        }

        /// <summary>
        /// Convert.ToUInt16 throws on DBNull and on values above 65535, so this suits only numeric
        /// columns whose precision is set.
        /// </summary>
        protected UInt16 GetColumnPrecision(DataRow drColumn)
        {
            UInt16 dbPrecision = Convert.ToUInt16(drColumn[this.IxrColNumericPrecision]);

            return dbPrecision;
        }

        // Return scale from metadata.
        protected UInt16 GetColumnScale(DataRow drColumn)
        {
            UInt16 dbScale = Convert.ToUInt16(drColumn[this.IxrColNumericScale]);

            return dbScale;
        }

        // Check precision and scale according to conversion table.
        protected void CheckPrecisionAndScale(string providerDataType, DbType dataType,
                                              DataRow drColumn)
        {
            // The expected scale stays 0 for every data type the switch accepts.
            UInt16 refPrecision;
            UInt16 refScale = 0;
            UInt16 dbPrecision = GetColumnPrecision(drColumn);
            UInt16 dbScale = GetColumnScale(drColumn);

            // Only Byte, Int32 and Int64 have reference precisions; any other DbType throws an
            // ApplicationException before the comparison.
            switch (dataType)
            {
                case DbType.Byte:
                    refPrecision = Metadata.PrecisionByte;
                    break;
                case DbType.Int32:
                    refPrecision = Metadata.PrecisionInt32;
                    break;
                case DbType.Int64:
                    refPrecision = Metadata.PrecisionInt64;
                    break;
                default:
                    throw new ApplicationException("Unexpected datatype: " + dataType);
            }

            // Both precision and scale must match: an Int32 column reported with precision 10 and
            // scale 0 matches only if Metadata.PrecisionInt32 is 10.
            if (refPrecision != dbPrecision ||
                refScale != dbScale)
            {
                string fmsg1 = "Provider datatype '" + providerDataType +
                                "' with Precision " + dbPrecision +
                                " and scale " + dbScale + " stored as " + dataType;
            }

            return;
        }

        /// <summary>
        /// Returns a MetadataAutoIncrement only when the schema table marks the column
        /// auto-increment and both seed and step are positive; seed 1, step 1 gives (1, 1), while
        /// seed 0 or a negative step gives null.
        /// </summary>
        protected virtual MetadataAutoIncrement GetColumnAutoIncrement(DataRow drSchemaTableColumn,
            MetadataAutoIncrement tableAutoIncrement)
        {
            MetadataAutoIncrement retVal = null;

            if ((bool)drSchemaTableColumn["IsAutoIncrement"])
            {
                // The casts require the schema table to hold Int64 values in these fields, as
                // DataColumn.AutoIncrementSeed and AutoIncrementStep are.
                Int64 seed = (Int64)drSchemaTableColumn["AutoIncrementSeed"];
                Int64 step = (Int64)drSchemaTableColumn["AutoIncrementStep"];
                if ((seed > 0 && step > 0))
                {
                    retVal = new MetadataAutoIncrement(seed, step);
                }
            }

            return retVal;
        }

        // Can be overridden. This default value returns null.
        protected virtual MetadataAutoIncrement GetTableAutoIncrement(MetadataTable table)
        {
            // Returns null, so base columns get auto-increment data only from the column's own
            // schema row.
            return null;
        }
        #endregion metadata-get

        #region function DatabaseExists()
        /// <summary>
        /// The provider's DDL builds the existence query; its scalar result goes through
        /// Convert.ToBoolean, so 1 gives true and 0 or a null result gives false.
        /// </summary>
        public bool DatabaseExists(DbConnection connection, string databaseName)
        {
            bool retVal = false;

            string SQL = m_provider.DDL.GetSQLDDLDatabaseExists(databaseName);

            // Runs on the provider's main connection.
            object resultObj = ExecuteSQLScalarCommand(m_provider.Connection, SQL);

            retVal = Convert.ToBoolean(resultObj);

            return retVal;
        } // func:DatabaseExists

        /// <summary>
        /// Same pattern as DatabaseExists: DDL text from the provider, scalar run on the main
        /// connection, result converted to bool.
        /// </summary>
        public bool DatabaseServerLoginExists(string loginName)
        {
            bool retVal = false;

            string SQL = m_provider.DDL.GetSQLDDLDatabaseServerLoginExists(loginName);

            object resultObj = ExecuteSQLScalarCommand(m_provider.Connection, SQL);

            retVal = Convert.ToBoolean(resultObj);

            return retVal;
        }

        /// <summary>
        /// Same pattern as DatabaseServerLoginExists, with the user-exists query from the
        /// provider's DDL.
        /// </summary>
        public bool DatabaseUserExists(string userName)
        {
            bool retVal = false;

            string SQL = m_provider.DDL.GetSQLDDLDatabaseUserExists(userName);

            object resultObj = ExecuteSQLScalarCommand(m_provider.Connection, SQL);

            retVal = Convert.ToBoolean(resultObj);

            return retVal;
        }

        /// <summary>
        /// Wraps raw SQL in a command with the provider timeout and lets the provider run it on the
        /// given connection; no parameters are attached, so the SQL text must be complete.
        /// </summary>
        private object ExecuteSQLScalarCommand(DbConnection connection, string sql)
        {
            // Translate into command.
            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = m_provider.CommandTimeout;
            cmd.CommandText = sql;

            // Get database schema names.
            object resultObj = m_provider.ExecuteSQLScalarCommand(connection, cmd);

            return resultObj;
        }

        #endregion function DatabaseSchemaExists()

        #region function Metadata(Get Constraints - table level)
        /// <summary>
        /// Leaves primaryKey unchanged when no PRIMARY KEY row exists; exactly one key is stored,
        /// and more than one throws.
        /// </summary>
        protected void AddTablePrimaryKeyConstraint(MetadataTable table)
        {
            // may be null. May raise exception if >1.

            string constraintTypeString = "PRIMARY KEY";
            // The type string filters the SQL rows, while the enum picks how GetGenericConstraints
            // builds and completes each constraint.
            bd.Metadata.MetadataConstraintType constraintType =
                            bd.Metadata.MetadataConstraintType.PrimaryKey;
       
            List<bd.Metadata.Constraint> keys = GetGenericConstraints(
                table, constraintTypeString, constraintType);

            if (keys != null)
            {
                // A non-null list always holds at least one entry, because GetGenericConstraints
                // creates the list only when rows exist.
                if (keys.Count == 1)
                {
                    table.primaryKey = keys[0];
                }
                else
                {
                    throw new Exception("AddTablePrimaryKeyConstraint() unexpected #keys: " + keys.Count);
                }
            }

            return;
        } // func:AddTablePrimaryKeyConstraint

        // Get foreign keys.
        protected void AddTableForeignKeyConstraints(MetadataTable table)
        {
            // Foreign keys also get their columns and referenced unique constraint through
            // GetGenericConstraints.
            string constraintTypeString = "FOREIGN KEY";

            List<bd.Metadata.ForeignKeyConstraint> fKeys =
                        GetForeignKeyConstraints(table, constraintTypeString);

            // Null when the table has no foreign keys; the previous value is replaced either way.
            table.foreignKeyConstraints = fKeys;
            return;
        } // func:AddTableForeignKeyConstraints

        protected void AddTableCheckConstraints(MetadataTable table)
        {
            // Check constraints are read with the CHECK type string; GetGenericConstraints loads
            // no columns for this type.
            string constraintTypeString = "CHECK";
            bd.Metadata.MetadataConstraintType constraintType =
                bd.Metadata.MetadataConstraintType.CheckConstraint;

            List<bd.Metadata.Constraint> cKeys =
                        GetGenericConstraints(table, constraintTypeString, constraintType);
        }

        protected void AddTableUniqueConstraints(MetadataTable table)
        {
            // Unique constraints are read with their columns, like primary keys.
            string constraintTypeString = "UNIQUE";
            bd.Metadata.MetadataConstraintType constraintType =
                            bd.Metadata.MetadataConstraintType.UniqueConstraint;

            List<bd.Metadata.Constraint> uniqs = GetGenericConstraints(
                table, constraintTypeString, constraintType);

            // Null when the table has no unique constraints.
            table.uniqueConstraints = uniqs;
        }

        /// <summary>
        /// Returns null when there are no rows; otherwise each entry is a ForeignKeyConstraint,
        /// because the ForeignKey type makes GetGenericConstraints create that class, so the
        /// as-cast does not yield null.
        /// </summary>
        protected List<bd.Metadata.ForeignKeyConstraint> GetForeignKeyConstraints(
            MetadataTable table, string constraintTypeString)
        {
            string tableSchemaName = table.schema;
            string tableName = table.tableName;

            List<bd.Metadata.ForeignKeyConstraint> fKeys = null;

            List<bd.Metadata.Constraint> allFkeys =
                    GetGenericConstraints(
                        table,
                        constraintTypeString,
                        bd.Metadata.MetadataConstraintType.ForeignKey);

            if (allFkeys != null)
            {
                fKeys = new List<bd.Metadata.ForeignKeyConstraint>();
                bd.Metadata.ForeignKeyConstraint fk;

                foreach (bd.Metadata.Constraint constraint in allFkeys)
                {
                    fk = constraint as bd.Metadata.ForeignKeyConstraint;
                    fKeys.Add(fk);
                }
            }

            return fKeys;
        }

        /// <summary>
        /// Two phases: read matching rows of INFORMATION_SCHEMA.TABLE_CONSTRAINTS into sorted
        /// constraint objects, then, after the reader is closed, load columns and foreign-key
        /// details per constraint. Returns null when no rows match.
        /// </summary>
        protected List<bd.Metadata.Constraint> GetGenericConstraints(
            MetadataTable table, string constraintTypeString,
            bd.Metadata.MetadataConstraintType constraintType)
        {
            string tableSchema = table.schema;
            string tableName = table.tableName;
            string SQL = null;

            // The command is created before the try so the catch block can include its text and
            // parameters in the error.
            DbCommand cmd = this.m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = this.m_provider.CommandTimeout;

            List<bd.Metadata.Constraint> constraints = null;
            DbDataReader dbReader = null;

            try
            {
                // MySQL gets its own SQL and passes null table schema, table name or type string
                // as an empty string; other providers get the substitute text ANY.
                if (this is bd.DbMetadataMySQL)
                {
                 SQL = "SELECT constraint_catalog, constraint_schema, constraint_name " +
                       "FROM    INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
                       "WHERE   constraint_type = @constraint_type AND " +                      
                       "    table_schema = @table_schema" +
                       "    AND table_name = @table_name ";

                DbParameter paramMySqlConstraintType = cmd.CreateParameter();
                paramMySqlConstraintType.ParameterName = "@constraint_type";
                paramMySqlConstraintType.Value = constraintTypeString ?? string.Empty;
                cmd.Parameters.Add(paramMySqlConstraintType);

                DbParameter paramMySqlTableSchema = cmd.CreateParameter();
                paramMySqlTableSchema.ParameterName = "@table_schema";
                paramMySqlTableSchema.Value = tableSchema ?? string.Empty;
                cmd.Parameters.Add(paramMySqlTableSchema);

                DbParameter paramMySqlTableName = cmd.CreateParameter();
                paramMySqlTableName.ParameterName = "@table_name";
                paramMySqlTableName.Value = tableName ?? string.Empty;
                cmd.Parameters.Add(paramMySqlTableName);
                }
                else
                {
                 SQL = "SELECT " +
		       "constraint_catalog, " +
		       "constraint_schema, " +
		       "constraint_name " +
		       "FROM " +
		       "INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
		       "WHERE " +
		       "constraint_type = @constraint_type AND" +
		       "     table_schema = @table_schema" +
		       "     AND table_name = @table_name";

                DbParameter paramTableSchema = cmd.CreateParameter();
                paramTableSchema.ParameterName = "@table_schema";
                paramTableSchema.Value = Utilities.GetStringOrDefault(tableSchema, "ANY");
                cmd.Parameters.Add(paramTableSchema);

                DbParameter paramTableName = cmd.CreateParameter();
                paramTableName.ParameterName = "@table_name";
                paramTableName.Value = Utilities.GetStringOrDefault(tableName, "ANY");
                cmd.Parameters.Add(paramTableName);

                DbParameter paramConstraintType = cmd.CreateParameter();
                paramConstraintType.ParameterName = "@constraint_type";
                paramConstraintType.Value = Utilities.GetStringOrDefault(constraintTypeString, "ANY");
                cmd.Parameters.Add(paramConstraintType);

                }

                // Parameters are added before the text is set; the binding is by name, so their
                // order in the two branches does not matter.
                cmd.CommandText = SQL;

                // Runs on the admin connection, which the caller must have open.
                cmd.Connection = m_provider.ConnectionAdmin;

                dbReader = cmd.ExecuteReader();

                if (dbReader.HasRows)
                {
                    // The list exists only when rows came back, so callers get null rather than an
                    // empty list.
                    constraints = new List<bd.Metadata.Constraint>();
                    while (dbReader.Read())
                    {
                        string constraintCatalog = Utilities.GetStringOrNull(dbReader["constraint_catalog"]);
                        string constraintSchema = Utilities.GetStringOrNull(dbReader["constraint_schema"]);
                        string constraintName = Utilities.GetStringOrNull(dbReader["constraint_name"]);

                        bd.Metadata.Constraint constraint;
                        // Foreign keys are created as ForeignKeyConstraint so that
                        // GetRelatedUniqueConstraintAndOptions can cast them later; every other
                        // type uses the base Constraint with the enum value.
                        switch (constraintType)
                        {
                            case bd.Metadata.MetadataConstraintType.ForeignKey:
                                constraint = new bd.Metadata.ForeignKeyConstraint(
                                    constraintCatalog, constraintSchema, constraintName, table.metadata);
                                break;
                            default:
                                constraint = new bd.Metadata.Constraint(constraintType,
                                    constraintCatalog, constraintSchema, constraintName, table.metadata);
                                break;
                        }

                        constraints.Add(constraint);
                    } // while:read constraint

                    // Sorting uses the Constraint class's own ordering.
                    constraints.Sort();
                } // if:hasrows
            }
            catch (Exception exc)
            {
                // Every failure in the first phase is wrapped twice: the outer message names type,
                // schema and table, the inner holds the command text and parameters, and the
                // innermost is the original exception.
                ApplicationException newExc =
                    new ApplicationException("Getting " + constraintTypeString + " constraints for " + tableSchema + "." +
                        tableName + " failed.", new ApplicationException(Utilities.GetDbCommandInfo(cmd), exc));
                throw newExc;
            }
            finally
            {
                // The reader must be closed before the column queries below, which open new
                // readers on the same admin connection.
                if (dbReader != null)
                {
                    dbReader.Close();
                }
            }

            if (constraints != null)
            {
                foreach (bd.Metadata.Constraint constraint in constraints)
                {
                    // Primary and unique keys get their columns; foreign keys also get their
                    // referenced constraint and rules; check constraints get nothing more; any
                    // other type throws an ArgumentException.
                    switch (constraintType)
                    {
                        case bd.Metadata.MetadataConstraintType.PrimaryKey:
                        case bd.Metadata.MetadataConstraintType.UniqueConstraint:
                            GetGenericConstraintColumns(tableSchema, tableName, constraint);
                            break;

                        case bd.Metadata.MetadataConstraintType.ForeignKey:
                            GetGenericConstraintColumns(tableSchema, tableName, constraint);
                            GetRelatedUniqueConstraintAndOptions(constraint);
                            // DO NOT  AddContraintsUsage(), which might add >1 tables.
                            break;

                        default:
                            throw new ArgumentException("Ohanterad constraintType: " + constraintType);
                        case bd.Metadata.MetadataConstraintType.CheckConstraint:
                            break;
                    }
                }
            }

            return constraints;
        } // func:GetConstraints
        #endregion Constraints

        #region functions Metadata(get - global)
        // Does this schema already exist in this database?
        public bool IsDatabaseSchemaPresent(DatbaseObjectSpecification schemaSpec, bool previewOnly)
        {
            // In preview mode the schema counts as present without a query, so nothing is read
            // from the database.
            bool retVal = false;

            if (previewOnly)
            {
                retVal = true;
            }
            else
            {
                int cnt = GetNumDatabaseSchemasFromDatabase(schemaSpec.catalog, schemaSpec.schema);
                retVal = cnt > 0;
            }

            return retVal;
        }

        /// <summary>
        /// Counts rows of INFORMATION_SCHEMA.SCHEMATA; each non-null argument adds one condition,
        /// so with both null every schema in the database is counted.
        /// </summary>
        protected virtual int GetNumDatabaseSchemasFromDatabase(string catalogName,
                                                                string schemaName)
        {
            // Get database schemas that match values from the database schema spec.
            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = this.m_provider.CommandTimeout;

            // Construct select statement from arguments.
            string SQL = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.SCHEMATA ";
            // Shared with GetSQLSelectConditionDelimiter so the first condition gets WHERE and
            // later ones AND.
            bool whereSaid = false;

            DbParameter param;
            if (catalogName != null)
            {
                // With both arguments set the text becomes COUNT(*) FROM
                // INFORMATION_SCHEMA.SCHEMATA WHERE catalog_name = @catalog_name AND schema_name =
                // @schema_name.
                SQL += this.GetSQLSelectConditionDelimiter(ref whereSaid) +
                            " catalog_name = @catalog_name ";

                param = cmd.CreateParameter();
                param.ParameterName = "@catalog_name";
                param.Value = catalogName;
                cmd.Parameters.Add(param);
            }

            if (schemaName != null)
            {
                SQL += this.GetSQLSelectConditionDelimiter(ref whereSaid) +
                            " schema_name = @schema_name ";

                param = cmd.CreateParameter();
                param.ParameterName = "@schema_name";
                param.Value = schemaName;
                cmd.Parameters.Add(param);
            }

            cmd.CommandText = SQL;

            // Fetch result.
            object resultObj = m_provider.ExecuteSQLScalarCommand(cmd);
            // Convert.ToInt32 turns the provider's count type into an int, so a count above
            // Int32.MaxValue throws OverflowException.
            int cnt = Convert.ToInt32(resultObj);

            return cnt;
        }

        // Number of rows in table as accounted for by the table data itself.
        public int GetNumRowsFromDatabase(MetadataTable table)
        {
            // The provider builds the full delimited table name, so names with special characters
            // survive in the SQL below.
            string tableSpecifier = m_provider.GetTableSpecifier(table);
            return GetNumRowsFromDatabase(tableSpecifier);
        }

        protected int GetNumRowsFromDatabase(string tableSpecifier)
        {
            int numRows = -1;

            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = this.m_provider.CommandTimeout;

            // The specifier is inserted into the SQL text rather than passed as a parameter,
            // because a table name cannot be a parameter.
            string SQL = "SELECT COUNT(*) FROM " + tableSpecifier;

            cmd.CommandText = SQL;

            object cntObj = m_provider.ExecuteSQLScalarCommand(cmd);

            numRows = Convert.ToInt32(cntObj);

            return numRows;
        }

        /// <summary>
        /// Sets the referenced unique constraint, match option and update and delete rules on a
        /// foreign key; exactly one REFERENTIAL_CONSTRAINTS row must match, otherwise it throws.
        /// </summary>
        private void GetRelatedUniqueConstraintAndOptions(bd.Metadata.Constraint inputConstraint)
        {
            // The direct cast throws for anything but a ForeignKeyConstraint;
            // GetGenericConstraints only calls this for that class.
            bd.Metadata.ForeignKeyConstraint constraint = (bd.Metadata.ForeignKeyConstraint)inputConstraint;

            DbDataReader dbReader = null;
            DbCommand cmd = null;
            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = this.m_provider.CommandTimeout;
                string SQL;
                // The MySQL path throws at once, so reading foreign keys fails for that subclass.
                if (this is bd.DbMetadataMySQL)
                {
                    throw new Exception("not yet implem.");
                }
                else
                {
                    SQL = "SELECT unique_constraint_catalog, unique_constraint_schema, unique_constraint_name, match_option, update_rule, delete_rule" +
                        " FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS" +
                        " WHERE constraint_catalog = @constraint_catalog AND constraint_schema = @constraint_schema AND constraint_name = @constraint_name";

                    DbParameter paramConstraintCatalog = cmd.CreateParameter();
                    paramConstraintCatalog.ParameterName = "@constraint_catalog";
                    paramConstraintCatalog.Value = constraint.constraintCatalog;
                    cmd.Parameters.Add(paramConstraintCatalog);

                    DbParameter paramConstraintSchema = cmd.CreateParameter();
                    paramConstraintSchema.ParameterName = "@constraint_schema";
                    paramConstraintSchema.Value = constraint.constraintSchema;
                    cmd.Parameters.Add(paramConstraintSchema);

                    DbParameter paramConstraintName = cmd.CreateParameter();
                    paramConstraintName.ParameterName = "@constraint_name";
                    paramConstraintName.Value = constraint.constraintName;
                    cmd.Parameters.Add(paramConstraintName);
                }

                cmd.CommandText = SQL;

                // Runs on the admin connection while no other reader from GetGenericConstraints is
                // open.
                cmd.Connection = m_provider.ConnectionAdmin;

                dbReader = cmd.ExecuteReader();

                if (dbReader.HasRows)
                {
                    int fCnt = 0;
                    while (dbReader.Read())
                    {
                        // A second row throws; the surrounding catch then wraps it with the
                        // command info once more.
                        if (++fCnt > 1)
                        {
                            throw new Exception("Unexpected: GetRelatedUniqueConstraint() >1 match.",
                                                new Exception(Utilities.GetDbCommandInfo(cmd)));
                        }

                        // The catalog of the referenced constraint is never read and stays null.
                        string catalog = null;
                        string schema = Utilities.GetStringOrNull((string)dbReader["unique_constraint_schema"]);
                        string name = Utilities.GetStringOrNull((string)dbReader["unique_constraint_name"]);
                        constraint.relatedUniqueConstraint = new DatbaseObjectSpecification(
                                catalog, schema, name);

                        string msMatchOption;
                        // The fallback match option depends on the server version: SQL Server 2000
                        // gets NONE, every other version SIMPLE.
                        switch (this.m_provider.ServerVersion)
                        {
                            case bd.DbProviderSpecifics.ProviderServerVersion.SQLServer2000:
                                msMatchOption = "NONE";
                                break;
                            default:
                                msMatchOption = "SIMPLE";
                                break;
                        }
                        constraint.matchOption = Utilities.GetStringOrNull((string)dbReader["match_option"],
                                                                    msMatchOption);
                        // Update and delete rules fall back to NO ACTION when the column is empty.
                        constraint.updateRule = Utilities.GetStringOrNull((string)dbReader["update_rule"], "NO ACTION");
                        constraint.deleteRule = Utilities.GetStringOrNull((string)dbReader["delete_rule"], "NO ACTION");
                    } // while:
                }
                else
                {
                    // Missing referenced unique constraint or bad select?
                    throw new Exception("Unexpected: GetRelatedUniqueConstraint() missing",
                                        new Exception(Utilities.GetDbCommandInfo(cmd)));

                }
            }
            catch (Exception exc)
            {
                // Wraps every exception from this method, including its own zero-row and multi-row
                // ones, with the command text and parameters.
                throw new Exception(Utilities.GetDbCommandInfo(cmd), exc);
            }
            finally
            {
                if (dbReader != null)
                {
                    dbReader.Close();
                }
            }

            return;
        } // GetRelatedUniqueConstraint()

        /// <summary>
        /// Loads the constraint's columns and throws an ApplicationException, including the SQL
        /// text, if the constraint still has none afterwards.
        /// </summary>
        protected virtual void GetGenericConstraintColumns(string tableSchemaName, string tableName,
            bd.Metadata.Constraint constraint)
        {
            // The returned SQL is kept only to explain a failure.
            string sql = GetGenericConstraintColumnsList(tableSchemaName, tableName, constraint);

            // A null or empty column list after loading means no KEY_COLUMN_USAGE row named a
            // column for this constraint.
            if (constraint.columns == null || constraint.columns.Count == 0)
            {
                string msg = "Internal error: Constraint without columns: " + Environment.NewLine + constraint +
                    Environment.NewLine;
                msg += "SQL text: " + Environment.NewLine + sql;
                throw new ApplicationException(msg);
            }
        } // func:GetGenericConstraintColumns()

        // Return Command text for DEBUG purpose.
        protected virtual string GetGenericConstraintColumnsList(
            string tableSchemaName, string tableName,
            bd.Metadata.Constraint constraint)
        {
            // Appends to constraint.columns rather than replacing it, so the list must exist
            // before the call.
            DbDataReader dbReader = null;
            DbCommand cmd = this.m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = this.m_provider.CommandTimeout;

            try
            {
                // The subclass can replace the query; the base version matches KEY_COLUMN_USAGE on
                // the constraint's catalog, schema and name.
                PrepareSQLCommandGetGenericConstraintColumns(
                        tableSchemaName, tableName, constraint, cmd);

                cmd.Connection = m_provider.ConnectionAdmin;

                dbReader = cmd.ExecuteReader();

                if (dbReader.HasRows)
                {
                    while (dbReader.Read())
                    {
                        string columnName = Utilities.GetStringOrNull(dbReader["column_name"]);
                        // Rows with a null column name are skipped; the others are added with
                        // their ordinal_position.
                        if (columnName != null)
                        {
                            Int32 ordinalPosition = Convert.ToInt32(dbReader["ordinal_position"]);
                            bd.Metadata.ConstraintColumn constraintColumn =
                                new bd.Metadata.ConstraintColumn(ordinalPosition, columnName);
                            constraint.columns.Add(constraintColumn);
                        }
                    } // while:read constraint
                   
                     // Sorting uses ConstraintColumn's ordering, so a key read as (2, B), (1, A)
                     // becomes A, B if it compares by ordinal.
                     constraint.columns.Sort();
                } // if:hasrows
            }
            catch (Exception exc)
            {
                // Wraps any failure with the command text and parameters.
                throw new Exception(Utilities.GetDbCommandInfo(cmd), exc);
            }
            finally
            {
                if (dbReader != null)
                {
                    dbReader.Close();
                }
            }

            // Returns the text the subclass set, for the error message in
            // GetGenericConstraintColumns.
            return cmd.CommandText;
        }

        /// <summary>
        /// Opens the admin connection with its database name set, reads the roles through the
        /// two-argument overload, and closes the connection only if it was closed before.
        /// </summary>
        public List<string> GetRoleNamesForUser(string userName)
        {
            List<string> roleNames;

            DbConnection dbc = m_provider.ConnectionAdmin;
            bool dbUp = m_provider.OpenDatabaseConnectionAndSetDatabaseNameAdmin();
            roleNames = GetRoleNamesForUser(userName, dbc);
            m_provider.CloseDatabaseConnection(dbc, dbUp);

            return roleNames;
        }


        /// <summary>
        /// Returns the sorted role names of one user, or null when the query returns no rows; rows
        /// with a null role name are skipped.
        /// </summary>
        public List<string> GetRoleNamesForUser(string userName, DbConnection connection)
        {
            List<string> roleNames = null;
            DbDataReader dbReader = null;
            DbCommand cmd = this.m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = this.m_provider.CommandTimeout;

            try
            {
                // The column alias is passed to the query builder and used again to read the rows,
                // so both sides agree on the name.
                string roleNameHeader = "role_name";

                GetSQLSelectRoleNamesForUser(userName, roleNameHeader, cmd);

                // Uses the caller's connection, which must already be open.
                cmd.Connection = connection;

                dbReader = cmd.ExecuteReader();

                if (dbReader.HasRows)
                {
                    roleNames = new List<string>();
                    while (dbReader.Read())
                    {
                        string roleName = Utilities.GetStringOrNull(dbReader[roleNameHeader]);
                        if (roleName != null)
                        {
                            roleNames.Add(roleName);
                        }
                    } // while:read role name

                    roleNames.Sort();
                } // if:hasrows
            }
            finally
            {
                if (dbReader != null)
                {
                    dbReader.Close();
                }
            }

            return roleNames;
        }

        /// <summary>
        /// Builds a query on SQL Server's sys.database_role_members and sys.database_principals:
        /// each membership row joins the role principal and the member principal, and the role's
        /// name is returned under roleNameHeader.
        /// </summary>
        protected virtual void GetSQLSelectRoleNamesForUser(string userName,
            string roleNameHeader, DbCommand cmd)
        {
            string SQL = "SELECT m.type_desc, m.NAME AS Principal, p.NAME AS " + roleNameHeader + Environment.NewLine +
                         "FROM sys.database_role_members rm " + Environment.NewLine +
                         "JOIN sys.database_principals p ON rm.role_principal_id = p.principal_id " + Environment.NewLine +
                         "JOIN sys.database_principals m ON rm.member_principal_id = m.principal_id " + Environment.NewLine +
                         "WHERE m.NAME = @user_name ";

            // The @user_name parameter is added only when a user name is given.
            if (userName != null)
            {
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@user_name";
                param.Value = userName;
                cmd.Parameters.Add(param);
            }

            cmd.CommandText = SQL;

            return;
        } // func:GetSQLSelectRoleNamesForUser

        /// <summary>
        /// Formats a command as its text followed by one (name=value) line per parameter, for error
        /// messages.
        /// </summary>
        public static string ReadableDbCommand(DbCommand cmd)
        {
            string dbCommandInfo =  cmd.CommandText + Environment.NewLine;
            // A null parameter value prints as nothing after the equals sign.
            if (cmd.Parameters != null)
            {
                dbCommandInfo += "Command parameters: " + Environment.NewLine;
                string paramInfo;
                foreach (DbParameter param in cmd.Parameters)
                {
                    paramInfo = "(" +
                        param.ParameterName + "=" +
                        param.Value + ")" +
                        Environment.NewLine;
                    dbCommandInfo += paramInfo;
                }
            }

            return dbCommandInfo;
        }


        /// <summary>
        /// Puts the constraint's catalog, schema and name as parameters on cmd and sets a
        /// KEY_COLUMN_USAGE query that returns column_name and ordinal_position for that
        /// constraint.
        /// </summary>
        protected virtual void PrepareSQLCommandGetGenericConstraintColumns(
            string tableSchemaName, string tableName,
            bd.Metadata.Constraint constraint,
            DbCommand cmd)
        {
            string SQL = "SELECT " +
                "table_catalog, " +
                "table_schema, " +
                "table_name, " +
                "column_name, " +
                "ordinal_position " +
                "FROM " +
                "INFORMATION_SCHEMA.KEY_COLUMN_USAGE " +
                "WHERE " +
                "constraint_catalog = @constraint_catalog AND " +
                "constraint_schema = @constraint_schema AND " +
                "constraint_name = @constraint_name";

            DbParameter paramConstraintCatalog = cmd.CreateParameter();
            paramConstraintCatalog.ParameterName = "@constraint_catalog";
            paramConstraintCatalog.Value = constraint.constraintCatalog;
            cmd.Parameters.Add(paramConstraintCatalog);

            DbParameter paramConstraintSchema = cmd.CreateParameter();
            paramConstraintSchema.ParameterName = "@constraint_schema";
            paramConstraintSchema.Value = constraint.constraintSchema;
            cmd.Parameters.Add(paramConstraintSchema);

            DbParameter paramConstraintName = cmd.CreateParameter();
            paramConstraintName.ParameterName = "@constraint_name";
            paramConstraintName.Value = constraint.constraintName;
            cmd.Parameters.Add(paramConstraintName);

            cmd.CommandText = SQL;

            return;
        }

        /// <summary>
        /// Finds the one table that uses a constraint in INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE;
        /// a null schema or name in the spec drops that condition.
        /// </summary>
        public DatbaseObjectSpecification GetConstraintTable(
            DatbaseObjectSpecification constraintSpec)
        {
            DatbaseObjectSpecification spec = null;
            DbDataReader dbReader = null;
            DbCommand cmd = null;

            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = this.m_provider.CommandTimeout;
                // MySQL throws before any query runs.
                if (this is bd.DbMetadataMySQL)
                {
                    throw new Exception("not yet implem.");
                }
                else
                {
                    string SQL = "SELECT " +
                        "table_catalog, " +
                        "table_schema, " +
                        "table_name FROM " +
                        "INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE ";
                    bool whereSaid = false;

                    DbParameter param;
                    // With both parts set the text ends in WHERE constraint_schema =
                    // @constraint_schema AND constraint_name = @constraint_name; with neither,
                    // every row of the view is read.
                    if (constraintSpec.schema != null)
                    {
                        SQL += GetSQLSelectConditionDelimiter(ref whereSaid) +
                            " constraint_schema = @constraint_schema ";

                        param = cmd.CreateParameter();
                        param.ParameterName = "@constraint_schema";
                        param.Value = constraintSpec.schema;
                        cmd.Parameters.Add(param);
                    }

                    if (constraintSpec.name != null)
                    {
                        SQL += GetSQLSelectConditionDelimiter(ref whereSaid) +
                            " constraint_name = @constraint_name ";
 
                        param = cmd.CreateParameter();
                        param.ParameterName = "@constraint_name";
                        param.Value = constraintSpec.name;
                        cmd.Parameters.Add(param);
                    }

                 cmd.CommandText = SQL;
                }

                // Runs on the admin connection, which must already be open.
                cmd.Connection = m_provider.ConnectionAdmin;

                dbReader = cmd.ExecuteReader();

                if (dbReader.HasRows)
                {
                    int fCnt = 0;
                    while (dbReader.Read())
                    {
                        // A second matching row throws; only DbException is caught below, so this
                        // exception and the no-rows one leave the method unwrapped.
                        if (++fCnt > 1)
                        {
                            throw new Exception("Unexpected: GetConstraintTable() >1 match.",
                                                new Exception(Utilities.GetDbCommandInfo(cmd)));
                        }

                        // The table's catalog is not read; the spec always has a null catalog.
                        string catalog = null;
                        string schema = Utilities.GetStringOrNull((string)dbReader["table_schema"]);
                        string name = Utilities.GetStringOrNull((string)dbReader["table_name"]);
                        spec = new DatbaseObjectSpecification(catalog, schema, name);
                    } // while:
                }
                else
                {
                    // Missing referenced unique constraint or bad select?
                    throw new ApplicationException("Unexpected: GetConstraintTable() missing" +
                        Environment.NewLine + Utilities.GetDbCommandInfo(cmd));
                }
            }
            catch (DbException exc)
            {
                // Only database errors are wrapped with the command text and parameters.
                throw new Exception(Utilities.GetDbCommandInfo(cmd), exc);
            }
            finally
            {
                if (dbReader != null)
                {
                    dbReader.Close();
                }
            }

            return spec;
        } // GetConstraintTable()
        #endregion

        #region auxiliary for global get

        /// <summary>
        /// Returns WHERE on the first call and flips the flag; later calls return AND, so
        /// conditions can be appended in any order.
        /// </summary>
        protected string GetSQLSelectConditionDelimiter(ref bool whereSaid)
        {
            string SQL;

            // Construct statment using initial 'WHERE' or subsequent/'AND's as appropriate.
            if (whereSaid)
            {
                SQL = " AND ";
            }
            else
            {
                SQL = " WHERE ";
                whereSaid = true;
            }

            return SQL;
        }

        #endregion auxiliaries

        /// <summary>
        /// Returns how many index columns remain after filtering against the table's columns; when
        /// none remain, or the index had none, the index's column list is set to null.
        /// </summary>
        public int FilterSearchIndexColumns(MetadataTable table, ref Metadata.SearchIndex searchIndex)
        {
            int retVal;

            // A null or empty column list returns 0 and leaves the list as it is.
            if (searchIndex.columns == null || searchIndex.columns.Count == 0)
            {
                retVal = 0;
            }
            else
            {
                // Works on a deep copy so entries can be removed from it while the original list
                // is enumerated.
                List<Metadata.SearchIndexColumn> goodCols =
                    (List<Metadata.SearchIndexColumn>)Utilities.DeepClone(searchIndex.columns);
                foreach (Metadata.SearchIndexColumn indexColumn in searchIndex.columns)
                {
                    bool exists = false;
                    bool hasProblems = false;
                    foreach (MetadataColumn col in table.columns)
                    {
                        // Names are compared with ==, so the comparison is exact and
                        // case-sensitive.
                        if (col.columnName == indexColumn.columnName)
                        {
                            exists = true;
                            if (col.HasError())
                            {
                                // Bail out, no more action required.
                                break;
                            }
                            else
                            {
                                hasProblems = true;
                                break;
                            }
                        }
                    }
                    if (exists && !hasProblems)
                    {
                        // Finds by name in the copy, since the copy holds different objects than
                        // the list being enumerated.
                        Metadata.SearchIndexColumn foundCol =
                         goodCols.Find(delegate(Metadata.SearchIndexColumn param)
                         {
                             return (param.columnName == indexColumn.columnName);
                         });
                        goodCols.Remove(foundCol);
                    } // if:both true
                }

                // The old list is dropped first, so the index ends with either the filtered list
                // or null.
                searchIndex.columns = null;
                retVal = goodCols.Count;
                if (retVal > 0)
                {
                    searchIndex.columns = goodCols;
                }
            }
            return retVal;
        } // FilterSearchIndexColumns

        /// <summary>
        /// Fills the table-name slot with null, so every table of the catalog and schema is
        /// matched.
        /// </summary>
        protected string[] GetRestrictionsForTables(string catalogName, string schemaName)
        {
            // No tableName restrictions.
            return GetRestrictionsForTables(catalogName, schemaName, null);
        }

    } // class:DbMetadataSpecifics
} // namespace
