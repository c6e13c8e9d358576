/*
 * Builds SQL text for schema changes and queries as plain strings, with defaults mostly in SQL
 * Server's dialect that per-database subclasses override. Public builders compose small fragment
 * helpers. Names go through the virtual GetDelimitedSQLIdentifier and tables through
 * GetTableSpecifier. Clause fragments such as ADD, ALTER COLUMN or DROP CONSTRAINT are wrapped
 * last by GetSQLDDLAlterTable. Column data types are chosen by the column's runtime metadata
 * class. The only state is the provider given to the constructor, which is used to reach its DDL
 * object and its metadata lookups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using DatabaseAdministrator;
using static DatabaseAdministrator.Metadata;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Subclasses must supply the two size limits and a row-limited select. Every other builder has
    /// a default they may override, and several of those defaults only throw until overridden.
    /// </summary>
    public abstract class DbDataDefinitionSQLSpecifics
    {

        /// <summary>
        /// Holds the provider set at construction. Builders reach back through it to its DDL
        /// object, which quotes constraint names, and to its metadata for finding the tables behind
        /// referenced constraints.
        /// </summary>
        protected DbProviderSpecifics m_provider;

        protected abstract int NVARCHAR_N_MAX { get; }
        protected abstract int VARBINARY_N_MAX { get; }

        public abstract string GetSQLDMLSelectColumnsLimited(string columns, string table, int rowCount);

        /// <summary>
        /// This property is static and shared by every subclass, so the default schema name is dbo
        /// whichever database the instance targets.
        /// </summary>
        public static string ProductDefaultSchemaName
        {
            get
            {
                return "dbo";
            }
        }

        public DbDataDefinitionSQLSpecifics(DbProviderSpecifics provider) 
        {
            m_provider = provider;
        }

        public string GetSQLCommentPrefix()
        {
            return "-- ";
        }

        public string GetSQLBlockCommentBegin()
        {
            return "/* ";
        }

        public string GetSQLBlockCommentEnd()
        {
            return " */";
        }

        public string GetSQLBlockComment(string p)
        {
            StringBuilder sb = GetSQLBlockComment(new StringBuilder(p));
            return sb.ToString();
        }

        /// <summary>
        /// Modifies and returns the builder passed in rather than a copy, so a caller still holding
        /// sbInput sees the wrapped text.
        /// </summary>
        public StringBuilder GetSQLBlockComment(StringBuilder sbInput)
        {
            sbInput.Insert(0, GetSQLBlockCommentBegin());
            sbInput.Append(GetSQLBlockCommentEnd());
            sbInput.Append(Environment.NewLine);
            return sbInput;
        }

        /// <summary>
        /// Only the quoted name is emitted, with no file or collation options.
        /// </summary>
        public string GetSQLDDLCreateDatabase(string databaseName)
        {
            // http://msdn.microsoft.com/en-us/library/aa225592(v=sql.80).aspx
            return "CREATE DATABASE " 
                + GetDelimitedSQLIdentifier(databaseName)
                ;
        }

        /// <summary>
        /// Returns two statements in one string. The database is first put in single-user mode WITH
        /// ROLLBACK IMMEDIATE, which rolls back and disconnects other sessions, because SQL Server
        /// refuses to drop a database that is in use.
        /// </summary>
        public string GetSQLDDLDropDatabase(string databaseName)
        {
            return "ALTER DATABASE "
                + GetDelimitedSQLIdentifier(databaseName)
                + " SET SINGLE_USER"
                + " WITH ROLLBACK IMMEDIATE"
                + "; " 
                + "DROP DATABASE "
                + GetDelimitedSQLIdentifier(databaseName)
                + ";"
                ;
        }

        /// <summary>
        /// Throws unless a subclass overrides it.
        /// </summary>
        public virtual string GetSQLDDLDatabaseExists(string databaseName)
        {
            throw new ApplicationException("Not yet impl.");
        }

        /// <summary>
        /// Wraps the login query in an IF EXISTS test that selects 1 or 0 as res. The base
        /// GetSQLSelectDatabaseServerLogins throws, so this works only when a subclass supplies
        /// that query.
        /// </summary>
        public string GetSQLDDLDatabaseServerLoginExists(string loginName)
        {
            string sql = GetSQLSelectDatabaseServerLogins("name", loginName);
            sql = GetSQLIfExists(sql);
            return sql;
        }

        /// <summary>
        /// Follows the same pattern as the login check, built on GetSQLSelectDatabaseUsers, which
        /// also throws here unless overridden.
        /// </summary>
        public string GetSQLDDLDatabaseUserExists(string userName)
        {
            string sql = GetSQLSelectDatabaseUsers("name", userName);
            sql = GetSQLIfExists(sql);
            return sql;
        }

        /// <summary>
        /// Inserts sqlColumns verbatim between the parentheses, so callers supply the separated
        /// column definitions and any line breaks themselves.
        /// </summary>
        public virtual string GetSQLDDLCreateTable(string schema, string tableName, string sqlColumns)
        {
            string cmdText = "CREATE TABLE "
                + GetTableSpecifier(schema, tableName) + Environment.NewLine
                + "(" + Environment.NewLine
                + sqlColumns
                + ")"
                ;
            return cmdText;
        }

        /// <summary>
        /// Assembles one column definition in the order name, type, identity, default, nullability.
        /// Each optional piece carries its own leading space or is null, and concatenating null
        /// adds nothing. For example, a non-nullable Int32 Id with seed 1, step 1 and no default
        /// yields the quoted Id followed by int IDENTITY  NOT NULL.
        /// </summary>
        public virtual string GetSQLDDLCreateTableColumn(MetadataColumnData column)
        {
            string ddlColumn = null;

            string dbColumnName = column.columnName;

            string dataType = GetSQLDDLDataType(column);

            string ddlAutoIncrement = GetSQLDDLAutoIncrement(column);

            string ddlDefault = GetSQLDDLDefault(column);

            string ddlNullable = GetSQLDDLNullable(column);

            ddlColumn = GetDelimitedSQLIdentifier(dbColumnName) + " " + dataType + ddlAutoIncrement + ddlDefault + ddlNullable;
            return ddlColumn;
        }

        /// <summary>
        /// Builds CREATE LOGIN for a Windows account, and each null argument leaves its option out.
        /// The default database and language values are appended unquoted.
        /// </summary>
        internal virtual string GetSQLDDLCreateDatabaseServerLogin(
            string windowsDomainQualifiedUserName,
            string defaultDatabaseName,
            string defaultlLanguage)
        {
            StringBuilder sbCreateLogin = new StringBuilder();

            // http://msdn.microsoft.com/en-us/library/a7z3h02w.aspx

            // CREATE LOGIN loginName
            // FROM WINDOWS
            // [ WITH <option_list1> [ ,... ] ]

            // <option_list1>::=
            //      PASSWORD ='password' [ HASHED ] [ MUST_CHANGE ]
            //          [, <set_list> [ ,...]]
            //   | WINDOWS [ WITH <windows_options> [ ,... ]]

            // <set_list> ::=
            //      SID = sid
            //  | DEFAULT_DATABASE = database
            //  | DEFAULT_LANGUAGE = language
            //  | CHECK_EXPIRATION = { ON | OFF}
            //  | CHECK_POLICY = { ON | OFF}
            //  | CREDENTIAL = credential_name

            // <windows_options> ::=
            //      DEFAULT_DATABASE = database
            //  | DEFAULT_LANGUAGE = language

            sbCreateLogin.Append("CREATE LOGIN ");

            string loginNameSQL = GetDelimitedSQLIdentifier(windowsDomainQualifiedUserName);
            sbCreateLogin.Append(loginNameSQL);

            sbCreateLogin.Append(" FROM WINDOWS ");

            // This flag is shared through GetSQLConditionListDelimiter, so the first present
            // option is introduced by WITH and later ones by a comma. With both options the tail
            // reads WITH DEFAULT_DATABASE = db , DEFAULT_LANGUAGE = lang, and with neither no WITH
            // appears.
            bool withSaid = false;

            if (defaultDatabaseName != null)
            {
                string delim = GetSQLConditionListDelimiter(ref withSaid);
                sbCreateLogin.Append(delim);
                sbCreateLogin.Append(" DEFAULT_DATABASE = ");
                sbCreateLogin.Append(defaultDatabaseName);
            }

            if (defaultlLanguage != null)
            {
                string delim = GetSQLConditionListDelimiter(ref withSaid);
                sbCreateLogin.Append(delim);
                sbCreateLogin.Append(" DEFAULT_LANGUAGE = ");
                sbCreateLogin.Append(defaultlLanguage);
            }

            return sbCreateLogin.ToString();
        }

        /// <summary>
        /// The assertion rejects a null name; without it the quoting step would produce an empty
        /// quoted identifier.
        /// </summary>
        internal virtual string GetSQLDDLDropDatabaseServerLogin(string loginName)
        {
            Utilities.AssertNotNull(loginName, "loginName");

            StringBuilder sbLoginDrop = new StringBuilder();
            sbLoginDrop.Append("DROP LOGIN ");
            string loginNameSQL = GetDelimitedSQLIdentifier(loginName);
            sbLoginDrop.Append(loginNameSQL);

            return sbLoginDrop.ToString();
        }

        /// <summary>
        /// Returns " WITH " on the first call and sets withSaid, then " , " on every later call
        /// with the same flag. The caller must therefore pass one variable through all calls for a
        /// single statement.
        /// </summary>
        protected string GetSQLConditionListDelimiter(ref bool withSaid)
        {
            string sqlDelimit;
            if (withSaid)
            {
                sqlDelimit = " , ";
            }
            else
            {
                sqlDelimit = " WITH ";
                withSaid = true;
            }

            return sqlDelimit;
        }

        /// <summary>
        /// The user name is required, and both names are quoted. A null login name produces WITHOUT
        /// LOGIN instead of FOR LOGIN.
        /// </summary>
        internal virtual string GetSQLDDLCreateUser(
            string databaseUserName,
            string databaseServerLoginName)
        {
            Utilities.AssertNotNull(databaseUserName, "databaseUserName");

            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE USER ");
            databaseUserName = GetDelimitedSQLIdentifier(databaseUserName);
            sb.Append(databaseUserName);

            // http://msdn.microsoft.com/en-us/library/aa337545.aspx
            // http://msdn.microsoft.com/en-us/library/ms187940.aspx

            // CREATE USER user_name
			//     [ { { FOR | FROM }
			//         {
			//             LOGIN login_name
			//             | CERTIFICATE cert_name
			//             | ASYMMETRIC KEY asym_key_name
			//           }
			//         | WITHOUT LOGIN
			//       }
			//     ]
			//     [ WITH DEFAULT_SCHEMA = schema_name ]

            if (databaseServerLoginName != null)
            {
                sb.Append(" FOR LOGIN ");
                databaseServerLoginName = GetDelimitedSQLIdentifier(databaseServerLoginName);
                sb.Append(databaseServerLoginName);
            }
            else
            {
                sb.Append(" WITHOUT LOGIN ");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Yields only the type, identity and NOT NULL pieces for an ALTER COLUMN, with no column
        /// name and no default. Defaults are changed separately through the default set and drop
        /// builders.
        /// </summary>
        public virtual string GetSQLDDLAlterColumnAttributes(MetadataColumnData column, MetadataColumnData target)
        {
            string ddlColumn = null;

            string dataType = GetSQLDDLDataType(column);

            string ddlAutoIncrement = GetSQLDDLAutoIncrement(column);

            string ddlNullable = GetSQLDDLNullable(column);

            // note absence of spaces:
            ddlColumn = dataType + ddlAutoIncrement + ddlNullable;
            return ddlColumn;
        }

        /// <summary>
        /// Renders the constraint body and prefixes it with ADD, giving ADD CONSTRAINT name
        /// followed by the keyword and column list.
        /// </summary>
        public virtual string GetSQLDDLAddConstraint(MetadataTable table, Metadata.Constraint constraint, Metadata.SearchIndex uniqueIndex)
        {
            string ddlConstraint = null;

            ddlConstraint = GetSQLDDLSpecifyTableConstraint(table, constraint, uniqueIndex);

            ddlConstraint = GetSQLDDLAddSomething(ddlConstraint);

            return ddlConstraint;
        }

        /// <summary>
        /// This overload chain first drops the index and then the table argument. It ends in the
        /// virtual three-argument form, so subclass overrides still apply.
        /// </summary>
        public string GetSQLDDLAddConstraint(Metadata.Constraint constraint)
        {
            return GetSQLDDLAddConstraint(constraint, null);
        }

        public string GetSQLDDLAddConstraint(Metadata.Constraint constraint, Metadata.SearchIndex uniqueIndex)
        {
            return GetSQLDDLAddConstraint(null, constraint, uniqueIndex);
        }

        /// <summary>
        /// Passes the role and member to sp_addrolemember as N'...' string literals rather than
        /// identifiers, because the procedure takes them as parameter values.
        /// </summary>
        public virtual string GetSQLDDLAddRoleMember(string roleName, string securityAccount)
        {
            roleName = GetDelimitedSQLUnicodeConstant(roleName);
            securityAccount = GetDelimitedSQLUnicodeConstant(securityAccount);

            // Add member to a database role
            // http://msdn.microsoft.com/en-us/library/ms181020.aspx
            string ddlAddRoleMember = "sp_addrolemember @rolename = "
                + roleName + ", @membername = " + securityAccount;

            return ddlAddRoleMember;
        }

        public virtual string GetSQLDDLAddSomething(string sql)
        {
            return "ADD " + sql;
        }

        /// <summary>
        /// Throws unless a subclass supplies its dialect's column-rename syntax.
        /// </summary>
        public virtual string GetSQLDDLRenameColumn(
            string schemaName,
            string tableName,
            string columnNameOld,
            string columnNameNew)
        {
            throw new System.ApplicationException("should be overridden");
        }

        /// <summary>
        /// Uses ALTER TABLE ... RENAME TO. The old name is qualified and quoted by
        /// GetTableSpecifier, while tableNameNew is appended as given.
        /// </summary>
        public virtual string GetSQLDDLRenameTable(
            string schemaName,
            string tableNameOld,
            string tableNameNew)
        {
            string tableName = GetTableSpecifier(schemaName, tableNameOld);
            string sqlRenameTable = "ALTER TABLE " + tableName + " RENAME TO " + tableNameNew;
            return sqlRenameTable;
        }

        /// <summary>
        /// Only primary key, unique and foreign key constraints produce text, each as CONSTRAINT
        /// name, an indented keyword, and the column list. Default constraints and any other type
        /// throw an ApplicationException, and for defaults the message points to
        /// GetSQLDDLSpecifyTableConstraintDefault.
        /// </summary>
        public virtual string GetSQLDDLSpecifyTableConstraint(MetadataTable table, Metadata.Constraint constraint, SearchIndex uniqueIndex)
        {
            string ddlConstraint = null;

            string ddlColumnListKeyword = null;

            List<string> ddlColumnList = null;

            string ddlIgnore = null;
            string ddlProblem = null;

            switch (constraint.constraintType)
            {
                case MetadataConstraintType.PrimaryKey:
                    ddlColumnListKeyword = "PRIMARY KEY ";
                    ddlColumnList = GetSQLDDLColumnDefinitions(constraint, uniqueIndex);
                    break;
                case MetadataConstraintType.UniqueConstraint:
                    ddlColumnListKeyword = "UNIQUE ";
                    ddlColumnList = GetSQLDDLColumnDefinitions(constraint, uniqueIndex);
                    break;
                case MetadataConstraintType.ForeignKey:
                    ddlColumnListKeyword = "FOREIGN KEY ";
                    ddlColumnList = GetSQLDDLColumnDefinitions(constraint, uniqueIndex);
                    break;
                case MetadataConstraintType.DefaultConstraint:
                    // Default constraints are implemented with a dependancy relationship (column->default)
                    ddlIgnore = Environment.NewLine + "See GetSQLDDLSpecifyTableConstraintDefault()";
                    ddlProblem = "Internal Error: constraintType not handled: " + constraint.constraintType;
                    break;
                default:
                    ddlProblem = "Internal Error: constraintType not handled: " + constraint.constraintType;
                    break;
            }

            // Throwing before assembly means no partial constraint text is returned for an
            // unhandled type.
            if (ddlProblem != null)
            {
                ddlProblem += ddlIgnore;
                throw new ApplicationException(ddlProblem);
            }

            // Quotes the constraint name through the provider's DDL object rather than this
            // instance, so the name follows whatever dialect that object implements.
            if (ddlColumnList != null)
            {
                // http://msdn.microsoft.com/en-us/library/ms189862.aspx
                // [ CONSTRAINT constraint_name ]
                ddlConstraint = "CONSTRAINT "
                    + m_provider.DDL.GetDelimitedSQLIdentifier(constraint.constraintName)
                    + Environment.NewLine
                    + "  "
                    + ddlColumnListKeyword
                    + Utilities.GetDelimitedListOfNames(ddlColumnList)
                    ;
            }

            return ddlConstraint;
        }

        public virtual string GetSQLDDLSpecifyTableConstraintDefault(MetadataTable table, MetadataColumnData column, MetadataDefaultConstraint defaultConstraint)
        {
            throw new Exception("Not yet impl.");
        }

        /// <summary>
        /// Without an index, each constraint column is simply quoted. With an index, each column
        /// gets ASC or DESC from the index entry of the same name, and a constraint column with no
        /// matching entry is left out. The order follows the constraint's columns, not the index.
        /// </summary>
        protected List<string> GetSQLDDLColumnDefinitions(Metadata.Constraint constraint, SearchIndex uniqueIndex)
        {
            List<string> ddlColumnList = new List<string>();

            foreach (ConstraintColumn column in constraint.columns)
            {
                if (uniqueIndex != null)
                {
                    // Add columns with index info (largely for MSSQL)
                    foreach (SearchIndexColumn indexColumn in uniqueIndex.columns)
                    {
                        // Compares names with case-sensitive ordinal string equality, and the
                        // first match ends the inner search.
                        if (column.Name == indexColumn.columnName)
                        {
                            string ddlIndexColumn = GetSQLDDLIndexColumn(column.Name, indexColumn.isDescending);

                            ddlColumnList.Add(ddlIndexColumn);
                            break;
                        }
                    }
                }
                else
                {
                    string ddlColumnIdent = GetDelimitedSQLIdentifier(column.Name);
                    ddlColumnList.Add(ddlColumnIdent);
                }
            }

            return ddlColumnList;
        }

        /// <summary>
        /// Produces CREATE [UNIQUE] INDEX name ON table followed by the column list. Each column is
        /// marked ASC or DESC in index order, and Utilities.GetDelimitedListOfNames sets the list
        /// format.
        /// </summary>
        public virtual string GetSQLDDLCreateSearchIndex(MetadataTable table, SearchIndex searchIndex)
        {
            string unique = null;
            if (searchIndex.isUniqueIndex)
            {
                unique = "CREATE UNIQUE INDEX ";
            }
            else
            {
                unique = "CREATE INDEX ";
            }

            List<string> columnsList = new List<string>();

            foreach (SearchIndexColumn indexColumn in searchIndex.columns)
            {
                string columnName = indexColumn.columnName;

                columnsList.Add(GetSQLDDLIndexColumn(columnName, indexColumn.isDescending));
            }

            string columns = Utilities.GetDelimitedListOfNames(columnsList);

            string tableName = GetTableSpecifier(table.schema, table.tableName);
            string indexName = GetDelimitedSQLIdentifier(searchIndex.indexName);
            string cmdText = unique
                + indexName + " ON " + tableName
                + " " + columns
                ;
            return cmdText;
        }

        /// <summary>
        /// Quotes the column and always appends an explicit direction, so Name with isDescending
        /// false gives the quoted Name followed by ASC.
        /// </summary>
        string GetSQLDDLIndexColumn(string columnName, bool isDescending)
        {
            string columnName2 = GetDelimitedSQLIdentifier(columnName)
                + (isDescending ? " DESC" : " ASC")
                ;
            return columnName2;
        }

        /// <summary>
        /// Emits a comment line, a drop and then a fresh create on separate lines, since there is
        /// no ALTER INDEX form here. The drop must come first because the recreated index reuses
        /// the same name.
        /// </summary>
        public string GetSQLDDLAlterSearchIndex(MetadataTable table, SearchIndex searchIndex)
        {
            string tableName = table.tableName;
            string indexName = searchIndex.indexName;

            string cmdText = null;
            cmdText += GetSQLCommentPrefix() + "Substitute for ALTER INDEX command." + Environment.NewLine;
            cmdText += GetSQLDDLDropSearchIndex(table, searchIndex);
            cmdText += Environment.NewLine;
            cmdText += GetSQLDDLCreateSearchIndex(table, searchIndex);

            return cmdText;
        }

        /// <summary>
        /// Uses the DROP INDEX name ON table form, with the index name quoted and the table
        /// qualified by schema.
        /// </summary>
        public virtual string GetSQLDDLDropSearchIndex(MetadataTable table, SearchIndex searchIndex)
        {
            string tableName = GetTableSpecifier(table.schema, table.tableName);
            string indexName = searchIndex.indexName;

            string cmdText = "DROP INDEX " + GetDelimitedSQLIdentifier(indexName)
                + " ON " + tableName;

            return cmdText;
        }

        /// <summary>
        /// Builds a fragment only: ALTER COLUMN, the quoted column name and the alteration text. It
        /// needs GetSQLDDLAlterTable around it to become a statement.
        /// </summary>
        public string GetSQLDDLAlterColumn(MetadataColumn source, string alteration)
        {
            string ddlAlterColumn = "ALTER COLUMN "
                + GetDelimitedSQLIdentifier(source.columnName)
                + " "
                + alteration
                ;
            return ddlAlterColumn;
        }

        /// <summary>
        /// columnSQL must already be a complete column definition, because nothing is quoted here.
        /// </summary>
        public string GetSQLDDLAddColumn(MetadataColumn source, string columnSQL)
        {
            string ddlAddColumn = "ADD " + columnSQL;
            return ddlAddColumn;
        }

        /// <summary>
        /// columnSQL must already be the quoted column name, because it is appended as given.
        /// </summary>
        public string GetSQLDDLDropColumn(MetadataColumn column, string columnSQL)
        {
            string ddlDropColumn = "DROP COLUMN " + columnSQL;
            return ddlDropColumn;
        }

        /// <summary>
        /// Wraps the ALTER fragments last: it qualifies the table by schema and indents sqlText by
        /// two spaces on the next line.
        /// </summary>
        public virtual string GetSQLDDLAlterTable(MetadataTable table, string sqlText)
        {
            string cmdText = "ALTER TABLE " + GetTableSpecifier(table.schema, table.tableName)
                + Environment.NewLine
                + "  " + sqlText;

            return cmdText;
        }

        /// <summary>
        /// Emits ALTER TABLE ... DROP CONSTRAINT with the foreign key name quoted through the
        /// provider's DDL object. It ends with two line breaks, one from the fragment and one added
        /// here.
        /// </summary>
        public virtual string GetSQLDDLDropTableRelation(Metadata metadata, MetadataTable table, Metadata.ForeignKeyConstraint foreignKey)
        {
            string ddlDropTableRelation = null;

            // http://msdn.microsoft.com/en-us/library/ms190273.aspx
            string dropSQL = 
                  "DROP CONSTRAINT "
                + m_provider.DDL.GetDelimitedSQLIdentifier(foreignKey.constraintName)
                + Environment.NewLine
                ;

            ddlDropTableRelation = GetSQLDDLAlterTable(table, dropSQL);
            ddlDropTableRelation += Environment.NewLine;

            return ddlDropTableRelation;
        }

        /// <summary>
        /// Returns null when the metadata cannot find the table that owns the referenced unique
        /// constraint, so callers must handle a missing statement. Otherwise it reuses the ADD
        /// CONSTRAINT path for the FOREIGN KEY column list, wraps that in ALTER TABLE, and appends
        /// REFERENCES with only the table name.
        /// </summary>
        public virtual string GetSQLDDLAddTableRelation(Metadata metadata, MetadataTable table, Metadata.ForeignKeyConstraint foreignKey)
        {
            string ddlAddTableRelation = null;

            DatbaseObjectSpecification uniqueConstraintTable = m_provider.DbMetadataSpecifics.GetConstraintTable(foreignKey.relatedUniqueConstraint);

            if (uniqueConstraintTable != null)
            {
                // http://msdn.microsoft.com/en-us/library/ms188063.aspx
                // "FOREIGN KEY
                // REFERENCES referenced_table [ (ref_column [ ,...n ] ) ]"
                string refTable = GetTableSpecifier(uniqueConstraintTable);

                string sqlAddConstraint = GetSQLDDLAddConstraint(foreignKey);

                ddlAddTableRelation = GetSQLDDLAlterTable(table, sqlAddConstraint);
                ddlAddTableRelation += Environment.NewLine
                    + "  REFERENCES " + refTable
                    ;

                // Inserts the rule text verbatim, so it must already be a SQL action such as
                // CASCADE. A null rule leaves its clause out.
                if (foreignKey.updateRule != null)
                {
                    ddlAddTableRelation += Environment.NewLine + "  ON UPDATE " + foreignKey.updateRule
                        + Environment.NewLine;
                }

                if (foreignKey.deleteRule != null)
                {
                    ddlAddTableRelation += Environment.NewLine + "  ON DELETE " + foreignKey.deleteRule
                        + Environment.NewLine;
                }
            }

            return ddlAddTableRelation;
        }

        /// <summary>
        /// Quotes each present part and joins the parts with dots, skipping a null catalog or
        /// schema. For example, (null, dbo, T) gives the quoted dbo, a dot, then the quoted T.
        /// objectName is always emitted and is quoted even when null.
        /// </summary>
        public virtual string GetDelimitedSpecifier(string catalogName, string schemaName, string objectName)
        {
            StringBuilder sb = new StringBuilder();

            if (catalogName != null)
            {
                sb.Append(GetDelimitedSQLIdentifier(catalogName));
                sb.Append(".");
            }

            if (schemaName != null)
            {
                sb.Append(GetDelimitedSQLIdentifier(schemaName));
                sb.Append(".");
            }

            sb.Append(GetDelimitedSQLIdentifier(objectName));

            return sb.ToString();
        }

        public string GetDelimitedSpecifier(string schemaName, string objectName)
        {
            return GetDelimitedSpecifier(null, schemaName, objectName);
        }

        /// <summary>
        /// Both table-specifier overloads are virtual, so a dialect can change how table references
        /// in the generated SQL are written.
        /// </summary>
        public virtual string GetTableSpecifier(DatbaseObjectSpecification tableSpec)
        {
            return GetTableSpecifier(tableSpec.schema, tableSpec.name);
        }

        public virtual string GetTableSpecifier(string schemaName, string tableName)
        {
            return GetDelimitedSpecifier(schemaName, tableName);
        }

        /// <summary>
        /// Routes plain constants to the Unicode form, so by default every string literal gets the
        /// N prefix unless a subclass overrides this.
        /// </summary>
        public virtual string GetDelimitedSQLConstant(string s)
        {
            return GetDelimitedSQLUnicodeConstant(s);
        }

        /// <summary>
        /// Doubles single quotes inside the literal, so O'Brien becomes 'O''Brien', and null
        /// becomes ''.
        /// </summary>
        public static string GetDelimitedSQLConstant_(string s)
        {
            return "'" + (s == null ? null : s.Replace("'", "''")) + "'";
        }

        public virtual string GetDelimitedSQLUnicodeConstant(string s)
        {
            return GetDelimitedSQLUnicodeConstant_(s);
        }

        /// <summary>
        /// Applies the same escaping with the N prefix for national character literals, giving
        /// N'O''Brien'.
        /// </summary>
        public static string GetDelimitedSQLUnicodeConstant_(string s)
        {
            return "N'" + (s == null ? null : s.Replace("'", "''")) + "'";
        }

        /// <summary>
        /// This is the hook that builders in this class use to quote names, so overriding it
        /// changes their output. Constraint names go through the provider's DDL object instead.
        /// </summary>
        public virtual string GetDelimitedSQLIdentifier(string s)
        {
            return GetDelimitedSQLIdentifier_(s);
        }

        /// <summary>
        /// Uses standard SQL double-quote delimiting with embedded quotes doubled, so a"b becomes
        /// "a""b".
        /// </summary>
        public static string GetDelimitedSQLIdentifier_(string s)
        {
            // the standard:

            return "\"" + (s == null ? null : s.Replace("\"", "\"\"")) + "\"";
        }

        /// <summary>
        /// Joins the table and column names with DF__ and a double underscore, then filters the
        /// result, so My Table and Col A give DF__My_Table__Col_A.
        /// </summary>
        public static string CreateDefaultConstraintName(string tableName, string columnName)
        {
            // http://msdn.microsoft.com/en-us/library/aa175005%28v=sql.80%29.aspx
            // DEFAULT constraint names are prefixed by "DF__" (two underscore characters).
            // System-provided "DEFAULT" constraints are generated with a name
            // consisting of DF__ plus abbreviated table name.

            // spaces are replaced by underscores.

            string constraintName = "DF__" + tableName + "__" + columnName;
            constraintName = FilterConstraintName(constraintName);

            return constraintName;
        }

        /// <summary>
        /// Replaces spaces with underscores and a leading # with an underscore, so #tmp x becomes
        /// _tmp_x. A null input throws at the Clone call.
        /// </summary>
        public static string FilterConstraintName(string input)
        {
            string output = (string)input.Clone();
            output = FilterIdentifier(output);

            if (output.StartsWith("#"))
            {
                output = "_" + output.Substring(1);
            }

            return output;
        }

        /// <summary>
        /// Only spaces are replaced; every other character passes through unchanged.
        /// </summary>
        public static string FilterIdentifier(string input)
        {
            string output = (string)input.Clone();
            output = output.Replace(" ", "_");
            return output;
        }

        /// <summary>
        /// Returns null for nullable columns, which adds nothing when concatenated, so an explicit
        /// NULL is never emitted.
        /// </summary>
        protected string GetSQLDDLNullable(MetadataColumnData column)
        {
            string ddlNullable = null;
            if (!column.isNullable)
            {
                ddlNullable = " NOT NULL";
            }
            return ddlNullable;
        }

        /// <summary>
        /// Returns null, so text columns contribute no type unless a dialect overrides this
        /// mapping.
        /// </summary>
        protected virtual string GetSQLDDLDataTypeString(MetadataColumnText column)
        {
            // http://msdn.microsoft.com/en-us/library/aa258270(v=sql.80).aspx

            return null;
        }

        /// <summary>
        /// Returns null, so binary columns contribute no type unless a dialect overrides this
        /// mapping.
        /// </summary>
        protected virtual string GetSQLDDLDataTypeBinary(MetadataColumnBinary column)
        {
            // http://msdn.microsoft.com/en-us/library/aa258270(v=sql.80).aspx

            return null;
        }

        /// <summary>
        /// Int16, Int32 and SByte all become int, and Decimal carries its precision and scale, so
        /// 10 and 2 give decimal(10, 2). Unlisted types throw.
        /// </summary>
        protected string GetSQLDDLDataTypeNumeric(MetadataColumnNumeric column)
        {
            string ddlDataType = null;
            DbType type = column.DataType;

            switch (type)
            {
                case DbType.Byte:
                    ddlDataType = "tinyint";
                    break;
                case DbType.Int16:
                case DbType.Int32:
                case DbType.SByte:
                    ddlDataType = "int";
                    break;
                case DbType.Int64:
                    ddlDataType = "bigint";
                    break;
                case DbType.Decimal:
                    ddlDataType = "decimal("
                                    + column.precision
                                    + ", "
                                    + column.scale
                                    + ")";
                    break;
                default:
                    throw new Exception("Internal error!" + column.DataType);
            }

            return ddlDataType;
        }

        /// <summary>
        /// Only DbType.DateTime is accepted, and any other type throws.
        /// </summary>
        protected string GetSQLDDLDataTypeDateTime(MetadataColumnDateTime column)
        {
            string ddlDataType = null;
            DbType type = column.DataType;

            switch (type)
            {
                case DbType.DateTime:
                    ddlDataType = "datetime";
                    break;
                default:
                    throw new Exception("Internal error!" + column.DataType);
            }

            return ddlDataType;
        }

        /// <summary>
        /// Only DbType.Boolean maps, to bit, and any other type throws.
        /// </summary>
        protected string GetSQLDDLDataTypeBit(MetadataColumnBit column)
        {
            string ddlDataType = null;
            DbType type = column.DataType;

            switch (type)
            {
                case DbType.Boolean:
                    ddlDataType = "bit";
                    break;
                default:
                    throw new Exception("Internal error!" + column.DataType);
            }

            return ddlDataType;
        }

        
        /// <summary>
        /// Chooses the mapper by the column's runtime metadata class, not by its DbType. A class
        /// outside these five yields a NOT SUPPORTED placeholder in the SQL text instead of an
        /// exception.
        /// </summary>
        protected string GetSQLDDLDataType(MetadataColumnData column)
        {
            string ddlDataType = null;
            
            if (column is MetadataColumnNumeric)
            {
                ddlDataType = GetSQLDDLDataTypeNumeric(column as MetadataColumnNumeric);
            }
            else if (column is MetadataColumnText)
            {
                ddlDataType = GetSQLDDLDataTypeString(column as MetadataColumnText);
            }
            else if (column is MetadataColumnDateTime)
            {
                ddlDataType = GetSQLDDLDataTypeDateTime(column as MetadataColumnDateTime);
            }
            else if(column is MetadataColumnBinary)
            {
                ddlDataType = GetSQLDDLDataTypeBinary(column as MetadataColumnBinary);
            }
            else if(column is MetadataColumnBit)
            {
                ddlDataType = GetSQLDDLDataTypeBit(column as MetadataColumnBit);
            }
            else
            {
                ddlDataType = "(data type '" + column.DataType + "' NOT SUPPORTED)";
            }

            return ddlDataType;
        }

        /// <summary>
        /// Non-numeric columns, and numeric ones without autoIncrement, yield null. The seed and
        /// step suffix appears only when either value differs from 1: seed 1 with step 1 gives
        /// IDENTITY alone, while seed 100 with step 5 gives IDENTITY (100, 5).
        /// </summary>
        protected string GetSQLDDLAutoIncrement(MetadataColumnData column)
        {
            string ddlAutoIncrement = null;
            if (column is MetadataColumnNumeric)
            {
                MetadataColumnNumeric numericColumn = column as MetadataColumnNumeric;

                if (numericColumn.autoIncrement != null)
                {
                    ddlAutoIncrement = " IDENTITY ";

                    if (numericColumn.autoIncrement.seed != 1
                        || numericColumn.autoIncrement.step != 1)
                    {
                        ddlAutoIncrement
                            +=  "("
                            + numericColumn.autoIncrement.seed + ", "
                            + numericColumn.autoIncrement.step
                            + ")";
                    }
                }
            }
            return ddlAutoIncrement;
        }

        /// <summary>
        /// Applies three nested wraps: the attribute text, then ALTER COLUMN with the source
        /// column's name, then ALTER TABLE, ending with a line break.
        /// </summary>
        public virtual string GetSQLDDLTableColumnAlterAttributes(MetadataTable table, MetadataColumnData source, MetadataColumnData target)
        {
            string ddlColumnAlterations = GetSQLDDLAlterColumnAttributes(source, target);
            ddlColumnAlterations = GetSQLDDLAlterColumn(source, ddlColumnAlterations);
            ddlColumnAlterations = GetSQLDDLAlterTable(table, ddlColumnAlterations)
                + Environment.NewLine;

            return ddlColumnAlterations;
        }

        /// <summary>
        /// Builds ALTER TABLE ... ALTER COLUMN name SET DEFAULT, taking the value from
        /// column.defaultValue.
        /// </summary>
        public virtual string GetSQLDDLTableColumnDefaultSet(
            MetadataTable table, 
            MetadataColumnData column, 
            MetadataDefaultConstraint defaultConstraint)
        {
            // http://msdn.microsoft.com/en-us/library/ms190273.aspx
            // http://msdn.microsoft.com/en-us/library/ms187742.aspx

            string cmdText = GetSQLDDLColumnDefaultSet(column);
            cmdText = GetSQLDDLAlterColumn(column, cmdText);
            cmdText = GetSQLDDLAlterTable(table, cmdText)
                + Environment.NewLine;

            return cmdText;
        }

        /// <summary>
        /// Emits ALTER COLUMN name DROP DEFAULT inside ALTER TABLE, ending with a line break.
        /// </summary>
        public virtual string GetSQLDDLTableColumnDefaultDrop(
            MetadataTable table,
            MetadataColumnData column,
            MetadataDefaultConstraint defaultConstraint)
        {
            // http://msdn.microsoft.com/en-us/library/ms190273.aspx
            // http://msdn.microsoft.com/en-us/library/ms187742.aspx

            string cmdText = GetSQLDDLColumnDefaultDrop();
            cmdText = GetSQLDDLAlterColumn(column, cmdText);
            cmdText = GetSQLDDLAlterTable(table, cmdText)
                + Environment.NewLine;

            return cmdText;
        }

        private string GetSQLDDLColumnDefaultDrop()
        {
            return "DROP DEFAULT ";
        }

        /// <summary>
        /// Inserts defaultValue as raw SQL, so a string default must already include its quotes.
        /// </summary>
        protected virtual string GetSQLDDLColumnDefaultSet(MetadataColumnData target)
        {
            return "SET DEFAULT " + target.defaultValue;
        }

        /// <summary>
        /// Inserts the default as raw SQL in the same way for column definitions. A null default
        /// yields null and therefore nothing.
        /// </summary>
        protected virtual string GetSQLDDLDefault(MetadataColumnData column)
        {
            string ddlDefault = null;

            if (column.defaultValue != null)
            {
                ddlDefault = " DEFAULT " + column.defaultValue;
            }

            return ddlDefault;
        }

        /// <summary>
        /// Both query builders throw unless overridden, which makes the login and user existence
        /// checks depend on a subclass.
        /// </summary>
        public virtual string GetSQLSelectDatabaseServerLogins(string columns, string loginName)
        {
            throw new ApplicationException("not yet imple.");
        }

        public virtual string GetSQLSelectDatabaseUsers(string columns, string userName)
        {
            throw new ApplicationException("not yet imple.");
        }

        /// <summary>
        /// Negates the test, so the generated SQL selects 1 when the subquery returns no rows.
        /// </summary>
        internal string GetSQLIfNotExists(string sqlSelect)
        {
            return GetSQLIfExists(sqlSelect, true);
        }

        internal string GetSQLIfExists(string sqlSelect)
        {
            return GetSQLIfExists(sqlSelect, false);
        }

        /// <summary>
        /// Produces IF [NOT] EXISTS (select) followed by SELECT 1 AS res ELSE SELECT 0 AS res.
        /// Running it returns a single res column holding 1 or 0.
        /// </summary>
        protected string GetSQLIfExists(string sqlSelect, bool negateCondition)
        {
            string sqlExists = GetSQLExists(sqlSelect);

            // The ELSE keyword is embedded in this then-text, which is why no separate else
            // statement is passed on.
            string sqlElseStatement = "SELECT 1 AS res ELSE SELECT 0 AS res";

            string sqlIfExists = GetSQLIfCondition(sqlExists, sqlElseStatement, null, negateCondition);

            return sqlIfExists;
        }

        /// <summary>
        /// Wraps a required subquery as EXISTS (...), ready to serve as the boolean expression for
        /// GetSQLIfCondition.
        /// </summary>
        internal string GetSQLExists(string sqlSubQuery)
        {
            Utilities.AssertNotNull(sqlSubQuery, "sqlSubQuery");

            // http://msdn.microsoft.com/en-us/library/ms190346(v=sql.105).aspx

            StringBuilder sb = new StringBuilder();
            sb.Append("EXISTS (");
            sb.Append(sqlSubQuery);
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// These overloads differ only in an optional else text and negation, and all of them end
        /// in the protected form below.
        /// </summary>
        internal string GetSQLIfNotCondition(string sqlBooleanExpression, string sqlThenStatement)
        {
            return GetSQLIfNotCondition(sqlBooleanExpression, sqlThenStatement, null);
        }

        internal string GetSQLIfNotCondition(string sqlBooleanExpression, string sqlThenStatement, string sqlElseStatement)
        {
            return GetSQLIfCondition(sqlBooleanExpression, sqlThenStatement, sqlElseStatement, true);
        }

        internal string GetSQLIfCondition(string sqlBooleanExpression, string sqlThenStatement)
        {
            return GetSQLIfCondition(sqlBooleanExpression, sqlThenStatement, null);
        }

        internal string GetSQLIfCondition(string sqlBooleanExpression, string sqlThenStatement, string sqlElseStatement)
        {
            return GetSQLIfCondition(sqlBooleanExpression, sqlThenStatement, sqlElseStatement, false);
        }

        /// <summary>
        /// Emits IF or IF NOT, the expression, and each statement on its own line. The else text is
        /// placed as given with no ELSE keyword added, so callers must include that keyword
        /// themselves.
        /// </summary>
        protected string GetSQLIfCondition(string sqlBooleanExpression, string sqlThenStatement, string sqlElseStatement, bool negateCondition)
        {
            Utilities.AssertNotNull(sqlBooleanExpression, "sqlBooleanExpression");
            Utilities.AssertNotNull(sqlThenStatement, "sqlStatement");

            // http://msdn.microsoft.com/en-us/library/ms181406(v=sql.105).aspx
            // "IF ... ELSE (Transact-SQL)"

            StringBuilder sbIf = new StringBuilder();

            // expression
            sbIf.Append( (negateCondition ? "IF NOT " : "IF "));
            sbIf.Append(sqlBooleanExpression);
            sbIf.Append(Environment.NewLine);

            // statement 1
            sbIf.Append(sqlThenStatement);
            sbIf.Append(Environment.NewLine);

            if (sqlElseStatement != null)
            {
                // statement 2
                sbIf.Append(sqlElseStatement);
                sbIf.Append(Environment.NewLine);
            }

            return sbIf.ToString();
        }

        /// <summary>
        /// Wraps a required statement block in BEGIN and END on separate lines, ending with a line
        /// break.
        /// </summary>
        internal string GetSQLBeginEnd(string sqlStatementBlock)
        {
            Utilities.AssertNotNull(sqlStatementBlock, "sqlStatementBlock");

            StringBuilder sbBeginEnd = new StringBuilder();

            sbBeginEnd.Append("BEGIN");

            sbBeginEnd.Append(Environment.NewLine);

            int padLeft = 2;
            // Padding a single space to width 2 yields two spaces, which indents only the first
            // line of the block.
            sbBeginEnd.Append(" ".PadRight(padLeft));

            sbBeginEnd.Append(sqlStatementBlock);

            sbBeginEnd.Append(Environment.NewLine);
            sbBeginEnd.Append("END");

            sbBeginEnd.Append(Environment.NewLine);

            return sbBeginEnd.ToString();
        }
    }
}
