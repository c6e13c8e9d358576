/*
 * Turns a parsed metadata model into SQL DDL text and, unless previewOnly is set, runs each
 * statement against the database. Every step appends its statement to the StringBuilder it
 * returns, so a preview run and a real run produce the same script. CreateDatabaseObjects creates
 * all tables first (columns, then primary key and unique constraints, then search indexes), and
 * only then the foreign keys, which refer to other tables. Constraint creation flags the matching
 * search index, and index creation skips flagged indexes. All execution goes through
 * ExecuteDDLCommand, which splits the text into GO batches and wraps any failure in an
 * ApplicationException. Login, user, role and database helpers report success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

namespace DatabaseAdministrator
{
	/// <summary>
	/// Fast database generator that implements the metadata model specification.
	/// The class generate fast SQL DDL generator that doesn't check each
	/// table column during execution.
	/// </summary>
	public class DatabaseCreator {

		/// <summary>
		/// Supplies the connection, transaction, command timeout, provider factory and metadata
		/// queries that every statement here depends on.
		/// </summary>
		private DbProviderSpecifics m_provider;
		/// <summary>
		/// Taken from the provider once, at construction; the overloads of ExecuteDDLCommand that
		/// take no connection run on it.
		/// </summary>
		private DbConnection m_connection;
		private DbDataDefinitionSQLSpecifics m_ddl; //  Data definition specifics
		/// <summary>
		/// SQL comment prefix put in front of every progress message, so the generated script can
		/// still be run as it is.
		/// </summary>
		private string m_cmnt;

		public DbDataDefinitionSQLSpecifics DbDataDefinitionSQL { get { return m_ddl; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		public DatabaseCreator(DbProviderSpecifics provider, DbDataDefinitionSQLSpecifics ddl) {
			m_provider = provider;
			m_connection = provider.Connection;
			m_ddl = ddl;
			this.m_cmnt = m_ddl.GetSQLCommentPrefix();
		}

		#region Public methods



		/// <summary>
		/// Create full set of database objects, including tables and relationships.
		/// </summary>
		/// <param name="metadata">Parsed metadata from the data dictionary</param>
		/// <param name="previewOnly">True creates only the script as string</param>
		/// <returns>StringBuilder of generated DDL</returns>
		public StringBuilder CreateDatabaseObjects(Metadata metadata, bool previewOnly) {

			StringBuilder builder = new StringBuilder();
			string info = "Starting creation of database objects...";
			// The leading newline puts each progress message on a line of its own in the script.
			builder.Append(Environment.NewLine + m_cmnt + info);

			try {

				// Tables must exist before relations are added, because the foreign keys generated
				// next refer to them.
				builder.Append(CreateDatabaseTables(metadata, previewOnly));

				builder.Append(CreateDatabaseRelations(metadata, previewOnly));

				info = "Creation of database objects finished.";
				builder.Append(Environment.NewLine + m_cmnt + info + Environment.NewLine);

			}
			catch (ApplicationException ae) {
				// An ApplicationException, for example an unexpected constraint type, is rethrown
				// as a plain Exception carrying the collected messages; other exception types not
				// listed here pass through unchanged.
				Exception ex = new Exception(Utilities.GetExceptionMessages(ae), ae);
				throw ex;
			}
			catch (DbException e) {
				ApplicationException ae = new ApplicationException(Utilities.GetExceptionMessages(e), e);
				throw ae;
			}
			catch (InvalidOperationException e) {
				InvalidOperationException ae = new InvalidOperationException(Utilities.GetExceptionMessages(e), e);
				throw ae;
			}
			finally {
				// After a preview, the provider's metadata-specifics state is reset in finally, so
				// this happens even when generation threw.
				if (previewOnly) { m_provider.DbMetadataSpecifics.ClearState(); }
			}

			return builder;
		}
		#region Database server login methods

		/// <summary>
		/// Sends one conditional batch: the login query is wrapped as an EXISTS test, the create
		/// statement as a BEGIN/END block, and the two are joined as IF NOT, so the check and the
		/// create run together on the server.
		/// </summary>
		public bool CreateDatabaseServerLoginIfNotExists(string windowsDomainQualifiedUserName,
			string defaultDatabaseName, string defaultlLanguage) {

			// Only the login name is checked; the default database and language are handed to the
			// SQL generator as they are.
			Utilities.AssertNotNull(windowsDomainQualifiedUserName, "windowsDomainQualifiedUserName");

			//--  Check if database login exists
			string originalSql = DbDataDefinitionSQL.GetSQLSelectDatabaseServerLogins
				("name", windowsDomainQualifiedUserName);

			string sql = DbDataDefinitionSQL.GetSQLExists(originalSql);

			//--  Create database login if it doesn't exist
			string ddl = DbDataDefinitionSQL.GetSQLDDLCreateDatabaseServerLogin
				(windowsDomainQualifiedUserName, defaultDatabaseName, defaultlLanguage);
			// The BEGIN/END wrapper makes the whole create statement the single body of the IF.
			ddl = DbDataDefinitionSQL.GetSQLBeginEnd(ddl);

			string sqlControl = DbDataDefinitionSQL.GetSQLIfNotCondition(sql, ddl);

			return ExecuteDDLCommand(sqlControl);
		}

		public bool CreateDatabaseServerLogin(string windowsDomainQualifiedUserName,
			string defaultDatabaseName, string defaultlLanguage) {

			Utilities.AssertNotNull(windowsDomainQualifiedUserName, "windowsDomainQualifiedUserName");

			string sql = DbDataDefinitionSQL.GetSQLDDLCreateDatabaseServerLogin
				(windowsDomainQualifiedUserName, defaultDatabaseName, defaultlLanguage);

			return ExecuteDDLCommand(sql);
		}

		public bool DropDatabaseServerLogin(string loginName) {

			Utilities.AssertNotNull(loginName, "loginName");

			string sql = DbDataDefinitionSQL.GetSQLDDLDropDatabaseServerLogin(loginName);

			return ExecuteDDLCommand(sql);
		}

		/// <summary>
		/// Mirror image of CreateDatabaseServerLoginIfNotExists: the drop statement runs only when
		/// the existence test is true.
		/// </summary>
		public bool DropDatabaseServerLoginIfExists(string loginName) {

			Utilities.AssertNotNull(loginName, "loginName");

			//--  Check if database login exists
			string originalSql = DbDataDefinitionSQL.GetSQLSelectDatabaseServerLogins
				("name", loginName);

			string sql = DbDataDefinitionSQL.GetSQLExists(originalSql);

			//--  Drop database login if it exists
			string ddl = DbDataDefinitionSQL.GetSQLDDLDropDatabaseServerLogin(loginName);
			ddl = DbDataDefinitionSQL.GetSQLBeginEnd(ddl);

			string sqlControl = DbDataDefinitionSQL.GetSQLIfCondition(sql, ddl);

			return ExecuteDDLCommand(sqlControl);
		}
		#endregion Database server login methods





		/// <summary>
		/// Create database tables and primary and foreign key constraints and search indexes.
		/// </summary>
		/// <param name="metadata">Metadata from Textmodel.XML</param>
		/// <param name="previewOnly">True if only preview of the generated code is required</param>
		/// <returns>StringBuilder object containing the generated code</returns>
		public StringBuilder CreateDatabaseTables(Metadata metadata, bool previewOnly) {
			DbTransaction t = null;

			StringBuilder builder = new StringBuilder();

			string info = "Creation of database tables started...";
			builder.Append(Environment.NewLine + m_cmnt + info);

			//--  Create the tables without relationahips
			foreach (MetadataTable table in metadata.Tables) {
				builder.Append(CreateDatabaseTable(t, table, previewOnly));
			}

			info = "Creation of database tables finished.";
			builder.Append(Environment.NewLine + m_cmnt + info);

			return builder;
		}

		/// <summary>
		/// Creates a database table from the specified table instance, either specified
		/// as parameter or collected from the source metadata model.
		/// </summary>
		/// <param name="transaction">DbTransaction object</param>
		public StringBuilder CreateDatabaseTable(DbTransaction transaction, MetadataTable table, bool previewOnly) {

			StringBuilder ddl = new StringBuilder();

			//--  Create columns
			StringBuilder columnDdl = CreateDatabaseTableColumns(table, previewOnly);
			ddl.Append(columnDdl);

			//--  Create constraints
			columnDdl = CreateDatabaseTableConstraints(table, previewOnly);
			ddl.Append(columnDdl);

			//--  Create search indexes
			columnDdl = CreateDatabaseTableSearchIndexes(table, previewOnly);
			// CreateDatabaseTableSearchIndexes returns null when the table has no index list;
			// appending a null builder adds nothing.
			ddl.Append(columnDdl);
			return ddl;
		}

		/// <summary>
		/// Convenience overload that always executes, never only previews.
		/// </summary>
		public StringBuilder CreateDatabaseTable(DbTransaction transaction, MetadataTable table) {
			bool previewOnly = false;
			return CreateDatabaseTable(transaction, table, previewOnly);
		}

		/// <summary>
		/// Add a database user to a database role.
		/// </summary>
		public bool AddRoleMember(string securityAccount, string roleName) {

			Utilities.AssertNotNull(securityAccount, "securityAccount");
			Utilities.AssertNotNull(roleName, "roleName");

			// The DDL generator takes the role first and the account second, the reverse of this
			// method's parameter order.
			string ddl = DbDataDefinitionSQL.GetSQLDDLAddRoleMember(roleName, securityAccount);

			return ExecuteDDLCommand(ddl);
		}

		public StringBuilder AddMetadataColumn(MetadataTable table, MetadataColumnData source, bool previewOnly) {

			StringBuilder ddl = new StringBuilder();

			// The column definition is wrapped first in an ADD COLUMN clause and then in ALTER
			// TABLE, so the executed text and the returned text are identical.
			string sql = m_ddl.GetSQLDDLCreateTableColumn(source);
			sql = m_ddl.GetSQLDDLAddColumn(source, sql);
			ddl.Append(m_ddl.GetSQLDDLAlterTable(table, sql) + Environment.NewLine);

			// The bool result is not needed here, because ExecuteDDLCommand throws on a failure
			// anyway.
			if (!previewOnly) { ExecuteDDLCommand(ddl.ToString()); }

			return ddl;
		}

		public StringBuilder DropMetadataColumn(MetadataTable table,
			MetadataColumnData column, bool previewOnly) {

			StringBuilder ddl = new StringBuilder();

			// The column name is delimited before it goes into the DROP COLUMN clause.
			string sql = m_ddl.GetDelimitedSQLIdentifier(column.columnName);
			sql = m_ddl.GetSQLDDLDropColumn(column, sql);

			ddl.Append(m_ddl.GetSQLDDLAlterTable(table, sql) + Environment.NewLine);

			if (!previewOnly) { ExecuteDDLCommand(ddl.ToString()); }

			return ddl;
		}

		public StringBuilder AlterMetadataColumn(MetadataTable table,MetadataColumnData source, MetadataColumnData target, bool previewOnly) {

			StringBuilder ddl = new StringBuilder();

			// The generator works out the ALTER statements from the differences between the source
			// and target column attributes.
			ddl.Append(m_ddl.GetSQLDDLTableColumnAlterAttributes(table, source, target));

			if (!previewOnly) { ExecuteDDLCommand(ddl.ToString()); }

			return ddl;
		}

		public StringBuilder AdjustMetadataDefaultConstraint(MetadataTable table,
			MetadataColumnData column,
			MetadataDefaultConstraint source,
			MetadataDefaultConstraint target,
			bool previewOnly) {

			StringBuilder ddl = new StringBuilder();

			// Here target is the existing default and source the wanted one. No target means set
			// the source; no source means drop the target; both means drop and then set, so the
			// column never has to hold two defaults at once. If both are null, this first branch
			// runs with a null source.
			if (target == null)
			{
				// 
				// No previous constraint.
				// 
				ddl.Append(m_ddl.GetSQLDDLTableColumnDefaultSet(table, column, source));

			}
			else if (source == null)
			{
				// 
				// No new constraint.
				// 
				ddl.Append(m_ddl.GetSQLDDLTableColumnDefaultDrop(table, column,	target));
			}
			else
			{
				//
				// Adjust constraint.
				//
				ddl.Append(m_ddl.GetSQLDDLTableColumnDefaultDrop(table, column, target));
				ddl.Append(m_ddl.GetSQLDDLTableColumnDefaultSet(table, column, source));
			}

			if (!previewOnly) { ExecuteDDLCommand(ddl.ToString()); }

			return ddl;
		}

		#region Table methods

		/// <summary>
		/// Create database tables based on past input of metadata model.
		/// Primary keys, indexes, relationships not created.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="previewOnly"></param>
		/// <returns></returns>
		protected StringBuilder CreateDatabaseTableColumns(MetadataTable table, bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			string tableName = table.tableName;
			string tableSchema = table.schema;

			//--  Create schema as demanded
			string sql = CreateDatabaseSchemaIfRequired(table.schema, previewOnly);
			if (sql != null) {
				sql = Environment.NewLine + sql + Environment.NewLine;
				builder.Append(sql);
			}

			// 
			// Visit the metadata columns and check for any unimplemented data
			// types.
			// Generate a suitable string with column names and DDL.
			// The DDL string is used to create tables.
			// 
			string columnNames = null;
			List<string> columnDdlList = new List<string>();
			string ddlDeprecationOfColumn;
			string tableSpec;

			// Columns marked MetadataColumnInternalError or MetadataNotSupported only add a
			// comment line and are left out of the table. Deprecated columns get a note line in
			// front of their definition; all others get just the definition. Any column that is
			// not MetadataColumnInternalError must be a MetadataColumnData, or the as-cast returns
			// null and reading problem throws.
			foreach (MetadataColumn metaColumn in table.columns) {
				if (metaColumn is MetadataColumnInternalError) {
					// Metadata column already contains error message.
					columnNames += Environment.NewLine + m_cmnt + m_ddl.GetDelimitedSQLIdentifier(metaColumn.columnName) +
						": Cannot generate MetadataColumnInternalError.";
				}
				else if ((metaColumn as MetadataColumnData).problem is MetadataNotSupported) {
					// Metadata column already contains error message.
					columnNames += Environment.NewLine + m_cmnt + m_ddl.GetDelimitedSQLIdentifier(metaColumn.columnName) +
						": Cannot generate MetadataNotSupported.";
				}
				else {
					// 
					// Create column.
					// 
					ddlDeprecationOfColumn = null;
					if ((metaColumn as MetadataColumnData).problem is MetadataDeprecated) { 
						// ddlDeprecationOfColumn starts as null, and concatenating with null in C#
						// acts like an empty string. The note therefore becomes part of the same
						// list entry and ends up inside the CREATE TABLE column list.
						ddlDeprecationOfColumn +=
							"-- N.b. Source column was deprecated: " + metaColumn.TypeAndIdentifier +
							Environment.NewLine; 
					}
					ddlDeprecationOfColumn += m_ddl.GetSQLDDLCreateTableColumn(metaColumn as MetadataColumnData);

					columnDdlList.Add(ddlDeprecationOfColumn);
				}
			}
			// Holds only the comments for skipped columns; it is still null when no column was
			// skipped, and appends nothing.
			builder.Append(columnNames);

			sql = Utilities.GetCommaSeparatedListOfNames(columnDdlList, true, false);

			// When every column was skipped, for example when all types are unsupported, a warning
			// comment replaces CREATE TABLE. CreateDatabaseTable still goes on to produce
			// constraints and indexes for this table.
			if (columnDdlList.Count == 0) {

				tableSpec = m_ddl.GetTableSpecifier(tableSchema, tableName);
				builder.Append(m_cmnt + "=> Warning: Table " + tableSpec +
					" could NOT be created, due to non-implemented column data types." +
					Environment.NewLine + Environment.NewLine);
			}
			else {
				sql = m_ddl.GetSQLDDLCreateTable(tableSchema, tableName, sql);

				builder.Append(Environment.NewLine + sql + Environment.NewLine);

				// Only the CREATE TABLE statement is executed here; any schema statement was
				// already executed inside CreateDatabaseSchemaIfRequired.
				if (!previewOnly) { ExecuteDDLCommand(sql); }
			}
			return builder;
		}


		/// <summary>
		/// Create an optional and missing database schema and return its name.
		/// </summary>
		public string CreateDatabaseSchemaIfRequired(string schemaName) {
			bool previewOnly = false;
			return CreateDatabaseSchemaIfRequired(schemaName, previewOnly);
		}

		/// <summary>
		/// Create an optional and missing database schema and return its name.
		/// </summary>
		public string CreateDatabaseSchemaIfRequired(string schemaName, bool previewOnly) {

			// The catalog is the provider's current database name; the private overload requires
			// it to be non-empty.
			string catalogName = m_provider.GetDatabaseName();

			return CreateDatabaseSchemaIfRequired(catalogName, schemaName, previewOnly);
		}

		private string CreateDatabaseSchemaIfRequired(string catalogName,
			string schemaName, bool previewOnly) {

			Utilities.AssertNotNullOrEmpty(catalogName, "catalogName");
			Utilities.AssertNotNullOrEmpty(schemaName, "schemaName");

			// The object-name part is null because only the schema is being identified.
			DatbaseObjectSpecification schemaSpec = new DatbaseObjectSpecification(catalogName, schemaName, null);

			return CreateDatabaseSchemaIfRequired(schemaSpec, previewOnly);
		}

		private string CreateDatabaseSchemaIfRequired(DatbaseObjectSpecification schemaSpec, bool previewOnly) {

			string sql = null;
			// The presence check also receives previewOnly. The method returns null when the
			// schema is reported present, and the CREATE SCHEMA text otherwise.
			if (!m_provider.DbMetadataSpecifics.IsDatabaseSchemaPresent(schemaSpec, previewOnly)) {

				sql = CreateDatabaseSchema(schemaSpec, previewOnly);
			}

			return sql;
		}

		private string CreateDatabaseSchema(
			DatbaseObjectSpecification schemaSpec, bool previewOnly) {

			// A null computer user leaves the choice of security account to the owner object.
			string sql = PrepareDatabaseObjectsOwner
				(m_provider.DatabaseObjectsOwner, null, schemaSpec.schema, previewOnly);

			return sql;
		}


		public string PrepareDatabaseObjectsOwner(
			DatabaseObjectsOwner databaseObjectsOwner,
			string computerUser, string schemaName, bool previewOnly) {

			Utilities.AssertNotNull(databaseObjectsOwner, "databaseObjectsOwner");

			string sql = databaseObjectsOwner.
				GetSQLPrepareDatabaseObjectsOwner(computerUser, schemaName);

			// When executing, the batch runs on the owner's own connection, which can differ from
			// m_connection. The flag returned by the open call is handed back to the close call.
			if (!previewOnly) {
				DbConnection connection = databaseObjectsOwner.Connection;
				bool localConnection = m_provider.OpenDatabaseConnectionAndSetDatabaseName(connection);
				ExecuteDDLCommand(null, sql, connection);
				m_provider.CloseDatabaseConnection(connection, localConnection);
			}

			return sql;
		}


		protected StringBuilder CreateDatabaseTableSearchIndexes(MetadataTable table, bool previewOnly) {

			// Stays null when the table has no index list; callers append it, which then adds
			// nothing.
			StringBuilder builder = null;

			if (table.indexes != null) {

				builder = new StringBuilder();

				foreach (Metadata.SearchIndex searchIdx in table.indexes) {
					builder.Append(CreateDatabaseTableSearchIndex(table, searchIdx, previewOnly));
				}
			}

			return builder;
		}

		public StringBuilder CreateDatabaseTableSearchIndex(MetadataTable table,
			Metadata.SearchIndex searchIndex, bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			// Indexes already emitted as a primary key or unique constraint by
			// CreateDatabaseTableConstraint only produce a comment line.
			if (searchIndex.m_processedAsUniqueConstraint) {
				builder.Append("-- Index already processed as UC/PK: " + searchIndex.Identifier + Environment.NewLine);
			}
			else {

				// Column filtering is applied to a clone and not to the index held by the table.
				Metadata.SearchIndex searchIndexFiltered = (Metadata.SearchIndex)searchIndex.Clone();

				int validColumnCount =
					m_provider.DbMetadataSpecifics.FilterSearchIndexColumns(table, ref searchIndexFiltered);

				// When filtering leaves no usable column, nothing is emitted for this index, not
				// even a comment.
				if (validColumnCount != 0) {

					string sql = m_ddl.GetSQLDDLCreateSearchIndex(table, searchIndexFiltered) + Environment.NewLine;
					builder.Append(sql);

					if (!previewOnly) { ExecuteDDLCommand(sql); }
				}

			}

			return builder;
		}

		public StringBuilder AlterDatabaseTableSearchIndex(MetadataTable table,
			Metadata.SearchIndex searchIndex, bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			// Unlike creation, altering and dropping apply no processed flag and no column
			// filtering.
			string sql = m_ddl.GetSQLDDLAlterSearchIndex(table, searchIndex) + Environment.NewLine;
			builder.Append(sql);

			if (!previewOnly) { ExecuteDDLCommand(sql); }

			return builder;
		}

		public StringBuilder DropDatabaseTableSearchIndex(MetadataTable table,
			Metadata.SearchIndex searchIndex, bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			string sql = m_ddl.GetSQLDDLDropSearchIndex(table, searchIndex) + Environment.NewLine;
			builder.Append(sql);

			if (!previewOnly) { ExecuteDDLCommand(sql); }

			return builder;
		}

		/// <summary>
		/// Create constraints of a database table which are missing.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="previewOnly"></param>
		/// <returns></returns>
		protected StringBuilder CreateDatabaseTableConstraints(MetadataTable table, bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			// The list is created only when needed; the primary key goes in first, so its DDL
			// comes before the unique constraints.
			List<Metadata.Constraint> constraints = null;
			if (table.primaryKey != null) {
				if (constraints == null) { constraints = new List<Metadata.Constraint>(); }
				constraints.Add(table.primaryKey);
			}

			if (table.uniqueConstraints != null && table.uniqueConstraints.Count > 0) {
				if (constraints == null) { constraints = new List<Metadata.Constraint>(); }
				constraints.AddRange(table.uniqueConstraints);
			}

			if (constraints != null) {

				foreach (Metadata.Constraint constraint in constraints) {
					builder.Append(CreateDatabaseTableConstraint(table, constraint, previewOnly));
				}
			}

			return builder;
		}

		public StringBuilder CreateDatabaseTableConstraint(MetadataTable table,
			Metadata.Constraint constraint, bool previewOnly) {

			StringBuilder builder = new StringBuilder();
			Metadata.SearchIndex searchIndex = null;

			// Only primary key and unique constraints are accepted; any other type throws an
			// ApplicationException, which CreateDatabaseObjects then rewraps.
			switch (constraint.constraintType) {
				case Metadata.MetadataConstraintType.PrimaryKey:
				case Metadata.MetadataConstraintType.UniqueConstraint:

					//--  Find associated unique index
					searchIndex = FindMatchingUniqueIndex(constraint, table.indexes);
					break;

				default:
					throw new ApplicationException("Unexpected constraint type: " + constraint.constraintType);
			}

			string sql = m_ddl.GetSQLDDLAddConstraint(table, constraint, searchIndex);

			string ddl = m_ddl.GetSQLDDLAlterTable(table, sql) + Environment.NewLine;
			builder.Append(ddl);

			if (!previewOnly) { ExecuteDDLCommand(ddl); }

			// The flag stays set on the metadata object after this call, in preview mode as well,
			// so later index creation for this table skips that index.
			if (searchIndex != null) { searchIndex.m_processedAsUniqueConstraint = true; }

			return builder;
		}

		/// <summary>
		/// Linear search using case-sensitive string equality; it returns the first index named
		/// like the constraint, or null when there is none or the list is null.
		/// </summary>
		Metadata.SearchIndex FindMatchingUniqueIndex(
			Metadata.Constraint uniqueConstraint, List<Metadata.SearchIndex> indexes) {

			Metadata.SearchIndex searchIndex = null;

			if (indexes != null) {

				foreach (Metadata.SearchIndex idx in indexes) {

					if (idx.indexName == uniqueConstraint.constraintName) {

						searchIndex = idx;
						break;
					}
				}
			}
			return searchIndex;
		}
		#endregion Table methods

		#region Database User Methods

		/// <summary>
		/// Database user is created as regarding the database server security identifier.
		/// The user is supposed to be an existing Widows domain qualified user the
		/// </summary>
		/// <param name="windowsDomainQualifiedUserName">ComputerName or Domain qualified user name</param>
		internal bool CreateAndAuthorizeDatabaseLoginUser(
			string windowsDomainQualifiedUserName, string databaseUserName,
			List<string> roleNames, string defaultDatabaseName, string defaultLanguage) {

			Utilities.AssertNotNull(windowsDomainQualifiedUserName, "windowsDomainQualifiedUserName");

			StringBuilder ddl = new StringBuilder();

			// Steps in order: the login (only if missing), then the database user, then each role.
			// Each step runs only if the one before returned true, and the role loop stops at the
			// first false. The method returns the result of the last step run.
			bool executed = CreateDatabaseServerLoginIfNotExists
				(windowsDomainQualifiedUserName, defaultDatabaseName, defaultLanguage);

			if (executed) {

				string userTargetName;

				//
				// Create user in the database.
				//
				if (databaseUserName != null) {
					executed = CreateDatabaseUser(databaseUserName, windowsDomainQualifiedUserName);
					userTargetName = databaseUserName;
				}
				else {
					executed = CreateDatabaseUser(windowsDomainQualifiedUserName);
					userTargetName = windowsDomainQualifiedUserName;
				}

				//
				// Add database user to roles.
				//
				if (executed && roleNames != null) {
					foreach (string role in roleNames) {

						executed = AddRoleMember(userTargetName, role);
						if (!executed) break;
					}
				}
			}

			return executed;
		}

		/// <summary>
		/// Create a database user.
		/// </summary>
		public bool CreateDatabaseUser(string windowsDomainQualifiedUserName) {
			// The login name doubles as the database user name.
			return CreateDatabaseUser(windowsDomainQualifiedUserName, windowsDomainQualifiedUserName);
		}

		/// <summary>
		/// Create a database user and map the database user to specified login name.
		/// </summary>
		public bool CreateDatabaseUser(string databaseUserName,
			string windowsDomainQualifiedUserName) {

			Utilities.AssertNotNull(databaseUserName, "databaseUserName");

			string ddl = DbDataDefinitionSQL.GetSQLDDLCreateUser(
				databaseUserName, windowsDomainQualifiedUserName);

			return ExecuteDDLCommand(ddl);
		}
		#endregion Database User Methods

		#region Relation methods

		/// <summary>
		/// This method adds all database relations from the database metadata model.
		/// Before invoking this method make sure that all tables exists.
		/// </summary>
		/// <param name="metadata">Parsed textmodel.xml</param>
		/// <param name="previewOnly">True if the method only generates the ddl as string, for informative purposes</param>
		public StringBuilder CreateDatabaseRelations(Metadata metadata, bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			string info = "Creation of database relations started..." + Environment.NewLine;
			builder.Append(Environment.NewLine + m_cmnt + info);

			// All tables must already exist, because generating a relation fails for tables that
			// do not exist yet (see the handler in CreateDatabaseTableForeignKeyConstraint).
			foreach (MetadataTable table in metadata.Tables) {
				builder.Append(CreateDatabaseTableForeignKeyConstraints(metadata, table, previewOnly));
			}

			info = "Creation of database relations finished.";
			builder.Append(Environment.NewLine + m_cmnt + info);

			return builder;
		}


		protected StringBuilder CreateDatabaseTableForeignKeyConstraints(Metadata metadata,
			MetadataTable table, bool previewOnly) {

			// Null when the table has no foreign key list; appending null adds nothing.
			StringBuilder builder = null;
			if (table.foreignKeyConstraints != null) {
				builder = new StringBuilder();

				foreach (Metadata.ForeignKeyConstraint foreignKey in table.foreignKeyConstraints) {

					StringBuilder ddl = CreateDatabaseTableForeignKeyConstraint(metadata, table, foreignKey, previewOnly);
					builder.Append(ddl);
				}
			}

			return builder;
		}


		public StringBuilder CreateDatabaseTableForeignKeyConstraint(
			Metadata metadata,
			MetadataTable table, Metadata.ForeignKeyConstraint foreignKey,
			bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			bool localConnection = false;
			string sql = null;
			try {
				// The admin connection is held open while the DDL is generated; finally closes it
				// with the returned flag, whether generation succeeds or throws.
				localConnection = m_provider.OpenDatabaseConnectionAndSetDatabaseNameAdmin();
				sql = m_ddl.GetSQLDDLAddTableRelation(metadata, table, foreignKey);
			}
			catch (ApplicationException aex) {
				StringBuilder err = new StringBuilder();
				err.Append(foreignKey.Identifier + ": No preview can be generated before referred tables exist.");

				if (previewOnly) {
					builder.Append(Environment.NewLine + "-- " + err + Environment.NewLine);
				}
				else {
					throw new ApplicationException(
						"CreateDatabaseTableForeignKeyConstraint: Unexpected error: " + err,
						aex);
				}
			}
			finally {
				m_provider.CloseDatabaseConnectionAdmin(localConnection);
			}

			// sql is null after a failure handled in preview, and then only the comment is
			// returned.
			if (sql != null) {

				sql = sql + Environment.NewLine;
				builder.Append(sql);

				if (!previewOnly) { ExecuteDDLCommand(sql); }
			}

			return builder;
		}

		public StringBuilder DropDatabaseTableForeignKeyConstraint(
			Metadata metadata,
			MetadataTable table, Metadata.ForeignKeyConstraint foreignKey,
			bool previewOnly) {

			StringBuilder builder = new StringBuilder();

			bool localConnection = false;
			string sql = null;
			try {
				// Same open, generate, close pattern as foreign key creation, using the drop
				// generator.
				localConnection = m_provider.OpenDatabaseConnectionAndSetDatabaseNameAdmin();
				sql = m_ddl.GetSQLDDLDropTableRelation(metadata, table, foreignKey);
			}
			catch (ApplicationException aex) {
				StringBuilder err = new StringBuilder();
				err.Append(foreignKey.Identifier + ": No preview can be generated before referred tables exist.");

				if (previewOnly) {
					builder.Append(Environment.NewLine + "-- " + err + Environment.NewLine);
				}
				else {
					throw new ApplicationException(
						"DropDatabaseTableForeignKeyConstraint: Unexpected error: " + err,
						aex);
				}
			}
			finally {
				m_provider.CloseDatabaseConnectionAdmin(localConnection);
			}

			if (sql != null) {

				sql = sql + Environment.NewLine;
				builder.Append(sql);

				if (!previewOnly) { ExecuteDDLCommand(sql); }
			}

			return builder;
		}
		#endregion Relation methods

		#region Create database methods


		public bool CreateDatabase(string connectionString, string databaseName) {

			bool executed = false;

			// Uses a separate connection made from the given connection string and not the
			// provider's. It is closed in finally unless it is already closed. Since it is not the
			// provider's connection, no transaction is attached.
			DbConnection connection = m_provider.ProviderFactory.CreateConnection();
			connection.ConnectionString = connectionString;

			try {
				connection.Open();

				if (CreateDatabase(connection, databaseName)) { 
					executed = true; 
				}
			}
			finally {
				if (ConnectionState.Closed != connection.State) {
					connection.Close();
				}
			}

			return executed;
		}

		public bool CreateDatabase(DbConnection connection, string databaseName) {

			bool executed = false;
			string sql = m_ddl.GetSQLDDLCreateDatabase(databaseName);

			// ExecuteDDLCommand either returns or throws; false comes back only when the statement
			// splits into no batches.
			if (ExecuteDDLCommand(sql, connection)) { executed = true; }

			return executed;
		}

		public StringBuilder DropTable(DbConnection connection, MetadataTable table) {

			bool force = false;
			return DropTable(connection, table, force);
		}

		/// <summary>
		/// We shouldn't drop a table unless corresponding data is empty.
		/// </summary>
		public StringBuilder DropTable(DbConnection connection, MetadataTable table, bool force) {

			StringBuilder builder = null;

			// Without force, the drop happens only when the table data reports zero rows; for
			// example, NumRows of 5 gives a null result and nothing is executed.
			bool proceedWithDrop = force;
			if (!force) {
				bool dataDirty = table.TableData.isDirty;
				if (0 == table.TableData.NumRows) {

					proceedWithDrop = true;
				}
			}

			if (proceedWithDrop) {
				builder = DropTable(connection, table.TableSpecification);
			}

			return builder;
		}

		private StringBuilder DropTable(DbConnection connection, DatbaseObjectSpecification tableSpec) {

			// A schema is required. The statement is always executed here, since this overload has
			// no preview mode.
			Utilities.AssertNotNull(tableSpec.schema, "tableSpec.schema");

			string sql = "DROP TABLE " + tableSpec.ToString(m_provider);

			StringBuilder builder = new StringBuilder(sql);
			ExecuteDDLCommand(sql, connection);

			return builder;
		}

		/// <summary>
		/// Drop database.
		/// </summary>
		/// <param name="databaseName">Name of the database to drop</param>
		/// <returns>True indicates that the command is successfully completed</returns>
		public bool DropDatabase(DbConnection connection, string databaseName) {

			bool executed = false;
			string sql = m_ddl.GetSQLDDLDropDatabase(databaseName);

			if (ExecuteDDLCommand(sql, connection)) { executed = true; }

			return executed;
		}

		/// <summary>
		/// Drop database if it exists.
		/// </summary>
		/// <param name="databaseName">Name of the database to drop</param>
		/// <returns>True indicates that the command is successfully completed</returns>
		public bool DropDatabaseIfExists(DbConnection connection, string databaseName) {

			bool executed = false;

			// A database that does not exist counts as already dropped, so the method returns true
			// without running anything.
			if (m_provider.DbMetadataSpecifics.DatabaseExists(connection, databaseName)) {
				executed = DropDatabase(connection, databaseName);
			}
			else { executed = true; }

			return executed;
		}

		#endregion Create database methods

		/// <summary>
		/// Execute SQL statement issued.
		/// </summary>
		/// <param name="sql">SQL DDL statement</param>
		public bool ExecuteDDLCommand(string sql) {
			// The overloads without a connection run on m_connection, which was captured when this
			// object was constructed.
			DbTransaction transaction = null;

			return ExecuteDDLCommand(transaction, sql, m_connection);
		}

		/// <summary>
		/// Execute SQL statement issued.
		/// </summary>
		/// <param name="transaction">Transaction object passed for command execution</param>
		/// <param name="sql">SQL DDL statement</param>
		public bool ExecuteDDLCommand(DbTransaction transaction, string sql) {

			return ExecuteDDLCommand(transaction, sql, m_connection);
		}

		public bool ExecuteDDLCommand(string sql, DbConnection connection) {
			DbTransaction transaction = null;
			return ExecuteDDLCommand(transaction, sql, connection);
		}

		public bool ExecuteDDLCommand(DbTransaction transaction, string sql, DbConnection connection) {

			bool executed = false;

			DbCommand command = m_provider.ProviderFactory.CreateCommand();
			// Every batch shares this one command object and the provider's timeout.
			command.CommandTimeout = m_provider.CommandTimeout;

			// A transaction passed in must be null or the provider's own. The provider's
			// transaction is attached only when the target is the provider's main connection;
			// other connections run without one.
			Utilities.AssertSameUnlessNull(transaction, m_provider.Transaction);
			if (connection == m_provider.Connection) { command.Transaction = m_provider.Transaction; }
			command.Connection = connection;

			//
			// Split the sql string using batch separator GO.
			//
			string[] sqls = sql.Split(new string[] { Environment.NewLine + "GO" },
				StringSplitOptions.RemoveEmptyEntries);

			foreach (string sqlSingle in sqls) {

				command.CommandText = sqlSingle;

				//
				// Check error messages.
				//
				command.CommandText = m_provider.CheckSqlFailure(command.CommandText); 

				// Batches run one after another and are not rolled back here: when one fails, the
				// earlier ones have already run, the later ones never run, and the failure comes
				// back as an ApplicationException that describes the command.
				try {
					command.ExecuteNonQuery();
					executed = true;
				}
				catch (Exception e) {
					ApplicationException ae = new ApplicationException(Utilities.GetDbCommandInfo(command), e);
					throw ae;
				}
			}

			// true once at least one batch has run; an input with no non-empty pieces returns
			// false.
			return executed;
		}

		/// <summary>
		/// Rename table.
		/// </summary>
		public StringBuilder RenameDatabaseTable(DbTransaction transaction, string schemaName,
			string tableNameOld, string tableNameNew, bool previewOnly) {

			string sql = m_ddl.GetSQLDDLRenameTable(schemaName, tableNameOld, tableNameNew);

			StringBuilder builder = new StringBuilder(sql);
			builder.Append(Environment.NewLine);

			// The transaction argument must match the provider's transaction, or be null, as
			// ExecuteDDLCommand asserts.
			if (!previewOnly) { ExecuteDDLCommand(transaction, sql); }

			return builder;
		}

		/// <summary>
		/// Rename column.
		/// </summary>
		public StringBuilder RenameDatabaseTableColumn(DbTransaction transaction, string schemaName,
			string tableName, string columnNameOld, string columnNameNew, bool previewOnly) {

			// The rename text is returned with a trailing newline, but executed without one.
			string sql = m_ddl.GetSQLDDLRenameColumn(schemaName, tableName, columnNameOld, columnNameNew);

			StringBuilder builder = new StringBuilder(sql);
			builder.Append(Environment.NewLine);

			if (!previewOnly) { ExecuteDDLCommand(transaction, sql); }

			return builder;
		}

		#endregion Public methods
	}

}
