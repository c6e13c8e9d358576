/*
 * Generates SQL Server dialect text for a schema administration tool by overriding the generic
 * DDL/DML builders it inherits. Type mapping picks fixed, bounded or unbounded column types, and
 * for lengths over the bounded limit the choice depends on the provider's server version.
 * Default-constraint, rename, index and catalog-query methods each build one statement fragment
 * and pass it through inherited wrappers. The login catalog view is exposed as a virtual property
 * so a derived class can query a different source without rewriting the query builder.
 */
using System;
using System.Text;

namespace DatabaseAdministrator
{
    public class DbDataDefinitionSQLSQLServer : DbDataDefinitionSQLSpecifics
    {
        /// <summary>
        /// Largest length still written as bounded nvarchar(n); longer string columns fall to an
        /// unbounded type in GetSQLDDLDataTypeString.
        /// </summary>
        protected override int NVARCHAR_N_MAX
        {
            get { return 4000; }
        }

        public uint NVARCHAR_MAX_MAX
        {
            get { return 1073741823; }
        }

        /// <summary>
        /// Bounded varbinary limit, compared with a strict less-than in GetSQLDDLDataTypeBinary, so
        /// a maxLength of 8000 already takes the unbounded branch.
        /// </summary>
        protected override int VARBINARY_N_MAX
        {
            get { return 8000; }
        }

        public uint VARBINARY_MAX_MAX
        {
            get { return 2147483647; }
        }

        /// <summary>
        /// Virtual so a subclass can swap the catalog source used by
        /// GetSQLSelectDatabaseServerLogins while keeping the same SELECT shape.
        /// </summary>
        protected virtual string DatabaseServerLoginsTableSpec
        {
            get { return "sys.server_principals"; }
        }

        public DbDataDefinitionSQLSQLServer(DbProviderSpecifics provider)
            : base(provider)
        {
        }

        protected override string GetSQLDDLDataTypeString(MetadataColumnText column)
        {
            string result = null;
            // Only String and StringFixedLength are mapped here; any other DbType throws.
            switch (column.DataType)
            {
                case System.Data.DbType.String:
                    {
                        // Example: maxLength 4000 gives "nvarchar(4000)", while 4001 gives "ntext"
                        // on SQLServer2000 or "nvarchar(max)" on 2005, 2008 or an unknown version.
                        if (column.maxLength <= NVARCHAR_N_MAX)
                        {
                            result = "nvarchar(" + column.maxLength + ")";
                        }
                        else
                        {
                            switch (m_provider.ServerVersion)
                            {
                                case DbProviderSpecifics.ProviderServerVersion.SQLServer2000:
                                    result = "ntext";
                                    break;
                                case DbProviderSpecifics.ProviderServerVersion.SQLServerUnkonwn:
                                case DbProviderSpecifics.ProviderServerVersion.SQLServer2005:
                                case DbProviderSpecifics.ProviderServerVersion.SQLServer2008:
                                    result = "nvarchar(max)";
                                    break;
                                default:
                                    throw new Exception("Internal error!" + column.DataType);
                            }
                        }
                        break;
                    }
                case System.Data.DbType.StringFixedLength:
                    {
                        // Fixed-length text uses fixedLength alone; maxLength is ignored for this
                        // case.
                        result = "nchar(" + column.fixedLength + ")";
                        break;
                    }
                default:
                    throw new Exception("Internal error!" + column.DataType);
            }
            return result;
        }

        public override string GetSQLDDLCreateSearchIndex(MetadataTable table, Metadata.SearchIndex searchIndex)
        {
            // The base statement is kept and only extended, so version-specific clauses are
            // appended after whatever the base emits.
            string result = base.GetSQLDDLCreateSearchIndex(table, searchIndex);
            switch (m_provider.ServerVersion)
            {
                case DbProviderSpecifics.ProviderServerVersion.SQLServer2005:
                case DbProviderSpecifics.ProviderServerVersion.SQLServer2008:
                    {
                        // The INCLUDE clause is added only on 2005 and 2008; on 2000 the base text
                        // is returned unchanged, and any other version value throws.
                        if (searchIndex.includedColumns != null)
                        {
                            result += GetSQLDDLIndexIncludedColumns(table, searchIndex);
                        }
                        break;
                    }
                case DbProviderSpecifics.ProviderServerVersion.SQLServer2000:
                    {
                        break;
                    }
                default:
                    throw new ApplicationException("Unknown SQL Server version: " + m_provider.ServerVersion);
            }
            return result;
        }

        public override string GetSQLDDLDatabaseExists(string databaseName)
        {
            // Selects the constant 1 from sys.databases filtered by name, then hands that query to
            // GetSQLIfExists to form the existence test.
            string result = GetSQLSelectDatabases("1", databaseName);
            result = GetSQLIfExists(result);
            return result;
        }

        protected override string GetSQLDDLDataTypeBinary(MetadataColumnBinary column)
        {
            string result = null;
            switch (column.DataType)
            {
                case System.Data.DbType.Byte:
                    {
                        // A nonzero fixedLength takes precedence over maxLength: fixedLength 16
                        // yields "binary(16)" whatever maxLength holds.
                        if (column.fixedLength != 0)
                        {
                            result = "binary(" + column.fixedLength + ")";
                        }
                        else
                        {
                            // Example with fixedLength 0: maxLength 100 gives "varbinary(100)",
                            // while 8000 gives "image" on 2000 or "varbinary(max)" otherwise.
                            if (column.maxLength < VARBINARY_N_MAX)
                            {
                                result = "varbinary(" + column.maxLength + ")";
                            }
                            else
                            {
                                switch (m_provider.ServerVersion)
                                {
                                    case DbProviderSpecifics.ProviderServerVersion.SQLServer2000:
                                        result = "image";
                                        break;
                                    case DbProviderSpecifics.ProviderServerVersion.SQLServerUnkonwn:
                                    case DbProviderSpecifics.ProviderServerVersion.SQLServer2005:
                                    case DbProviderSpecifics.ProviderServerVersion.SQLServer2008:
                                        result = "varbinary(max)";
                                        break;
                                    default:
                                        throw new Exception("Internal error!" + column.DataType);
                                }
                            }
                        }
                        break;
                    }
                default:
                    throw new Exception("Internal error!" + column.DataType);
            }
            return result;
        }

        public override string GetDelimitedSQLIdentifier(string s)
        {
            // Wraps the name in square brackets, so "Order" becomes "[Order]"; every identifier
            // emitted by this class passes through here.
            return ("[" + s + "]");
        }

        public override string GetSQLDMLSelectColumnsLimited(string columns, string table, int rowCount)
        {
            string result = null;
            // Columns and table are appended exactly as given, so callers must pass
            // already-delimited text; rowCount 10, "*" and "[T]" give "SELECT TOP 10 * FROM [T]".
            result = "SELECT TOP " + rowCount + " " + columns + " FROM " + table;
            return result;
        }

        public override string GetSQLDDLTableColumnDefaultSet(MetadataTable table, MetadataColumnData column, MetadataDefaultConstraint defaultConstraint)
        {
            string result = null;
            // Each step wraps the previous result: the CONSTRAINT ... DEFAULT ... FOR clause, then
            // the add wrapper, then the ALTER TABLE wrapper with a trailing newline.
            result = GetSQLDDLSpecifyTableConstraintDefault(table, column, defaultConstraint);
            result = GetSQLDDLAddSomething(result);
            result = GetSQLDDLAlterTable(table, result) + System.Environment.NewLine;
            return result;
        }

        public override string GetSQLDDLTableColumnDefaultDrop(MetadataTable table, MetadataColumnData column, MetadataDefaultConstraint defaultConstraint)
        {
            // Drops the default by its constraint name inside an ALTER TABLE statement; column is
            // not used for this.
            string result = GetSQLDDLColumnDefaultDrop(defaultConstraint);
            result = GetSQLDDLAlterTable(table, result) + System.Environment.NewLine;
            return result;
        }

        private string GetSQLDDLColumnDefaultDrop(MetadataDefaultConstraint defaultConstraint)
        {
            string result = "DROP CONSTRAINT " + GetDelimitedSQLIdentifier(defaultConstraint.constraintName);
            return result;
        }

        protected override string GetSQLDDLDefault(MetadataColumnData column)
        {
            string result = null;
            if (column.defaultConstraint != null)
            {
                // Returns null when the column has no default constraint. The value comes from
                // column.defaultValue and is appended raw, so it must already be valid SQL literal
                // or expression text.
                result = " CONSTRAINT " + GetDelimitedSQLIdentifier(column.defaultConstraint.constraintName) + " DEFAULT " + column.defaultValue;
            }
            return result;
        }

        protected string GetSQLDDLIndexIncludedColumns(MetadataTable table, Metadata.SearchIndex searchIndex)
        {
            string result = " INCLUDE ";
            // The second argument to GetDelimitedListOfNames is passed as true for the
            // included-column list.
            result += Utilities.GetDelimitedListOfNames(searchIndex.includedColumns, true);
            return result;
        }

        protected string GetSQLDDLRenameObject(string objectSpec, string objectNameNew, string objectType)
        {
            // All sp_rename arguments are emitted as Unicode string constants, including the
            // object specifier that is already bracket-delimited by the caller.
            objectSpec = GetDelimitedSQLUnicodeConstant(objectSpec);
            objectNameNew = GetDelimitedSQLUnicodeConstant(objectNameNew);
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("sp_rename ");
            builder.Append(objectSpec);
            builder.Append(", ");
            builder.Append(objectNameNew);
            // A null objectType omits the third argument, which is how table renames are produced.
            if (objectType != null)
            {
                objectType = GetDelimitedSQLUnicodeConstant(objectType);
                builder.Append(", ");
                builder.Append(objectType);
            }
            return builder.ToString();
        }

        public override string GetSQLDDLRenameColumn(string schemaName, string tableName, string columnNameOld, string columnNameNew)
        {
            // The old column is addressed as schema.table.column, while the new name is passed
            // bare; "COLUMN" selects the column form of sp_rename.
            string objectSpec = GetDelimitedSpecifier(schemaName, tableName, columnNameOld);
            string result = GetSQLDDLRenameObject(objectSpec, columnNameNew, "COLUMN");
            return result;
        }

        public override string GetSQLDDLRenameTable(string schemaName, string tableNameOld, string tableNameNew)
        {
            string objectSpec = GetTableSpecifier(schemaName, tableNameOld);
            string result = GetSQLDDLRenameObject(objectSpec, tableNameNew, null);
            return result;
        }

        public string GetSQLSelectDatabases(string columns, string databaseName)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("SELECT ");
            builder.Append(columns);
            builder.Append(" FROM ");
            builder.Append("sys.databases");
            // A null databaseName lists every database. The filter uses LIKE, so pattern
            // characters in the name act as wildcards rather than literals.
            if (databaseName != null)
            {
                builder.Append(" WHERE name LIKE ");
                databaseName = GetDelimitedSQLUnicodeConstant(databaseName);
                builder.Append(databaseName);
            }
            return builder.ToString();
        }

        public override string GetSQLSelectDatabaseServerLogins(string columns, string loginName)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("SELECT ");
            builder.Append(columns);
            builder.Append(" FROM ");
            builder.Append(DatabaseServerLoginsTableSpec);
            // Unlike the database query, the login filter is an exact match with =; a null
            // loginName returns all logins from the view chosen by DatabaseServerLoginsTableSpec.
            if (loginName != null)
            {
                builder.Append(" WHERE name = ");
                loginName = GetDelimitedSQLUnicodeConstant(loginName);
                builder.Append(loginName);
            }
            return builder.ToString();
        }

        public override string GetSQLSelectDatabaseUsers(string columns, string userName)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("SELECT ");
            builder.Append(columns);
            builder.Append(" FROM ");
            builder.Append("sys.database_principals");
            // A null userName returns all rows of sys.database_principals for the current
            // database.
            if (userName != null)
            {
                builder.Append(" WHERE name = ");
                userName = GetDelimitedSQLUnicodeConstant(userName);
                builder.Append(userName);
            }
            return builder.ToString();
        }

        public override string GetSQLDDLSpecifyTableConstraintDefault(MetadataTable table, MetadataColumnData column, MetadataDefaultConstraint defaultConstraint)
        {
            string result;
            // The default value here comes from the constraint object, not the column, and is
            // appended unquoted.
            string constraintNameText = GetDelimitedSQLIdentifier(defaultConstraint.constraintName);
            // Like the other names, column.columnName is appended delimited.
            result = "CONSTRAINT " + constraintNameText + " DEFAULT " + defaultConstraint.defaultValue + " FOR " + GetDelimitedSQLIdentifier(column.columnName);
            return result;
        }
    }
}
