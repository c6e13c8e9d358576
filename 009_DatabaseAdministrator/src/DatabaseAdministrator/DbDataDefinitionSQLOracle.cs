/*
 * Supplies the Oracle versions of the table-creation and row-limited select builders. Identifier
 * quoting, constraints and all other SQL text are inherited from DbDataDefinitionSQLSpecifics.
 */
using System;
using DatabaseAdministrator;
using static DatabaseAdministrator.Metadata;

namespace DatabaseAdministrator
{
    class DbDataDefinitionSQLOracle : DbDataDefinitionSQLSpecifics
    {
        protected override int NVARCHAR_N_MAX
        {
            get{ return 2; }
        }

        protected override int VARBINARY_N_MAX
        {
            get{ return 2; }
        }

        public DbDataDefinitionSQLOracle(DbProviderSpecifics provider)
            : base(provider)
        { }

        /// <summary>
        /// Has the same shape as the inherited version, except that a line break follows the column
        /// list, so the closing parenthesis sits on its own line.
        /// </summary>
        public override string GetSQLDDLCreateTable(string schema, string tableName, string sqlColumns)
        {
            string cmdText = "CREATE TABLE " + GetTableSpecifier(schema, tableName) 
                + Environment.NewLine + "(" + Environment.NewLine
                + sqlColumns + Environment.NewLine 
                + ")";

            return cmdText;
        }

        public override string GetSQLDDLCreateTableColumn(MetadataColumnData column)
        {
            string ddlColumn = null;

            string dbColumnName = column.columnName;

            string dataType = "INT";

            string ddlNullable = GetSQLDDLNullable(column);

            ddlColumn = dbColumnName + " " + dataType;
            return ddlColumn;
        }

        /// <summary>
        /// Keeps the first rowCount rows through ROWNUM, so 10 gives WHERE ROWNUM &lt;= 10. Because
        /// a WHERE clause is generated here, the table text must not already carry one.
        /// </summary>
        public override string GetSQLDMLSelectColumnsLimited(string columns, string table, int rowCount)
        {
            string cmdSelect = null;

            // http://docs.oracle.com/cd/E11882_01/server.112/e17118/queries009.htm#SQLRF52316
            cmdSelect = "SELECT " + columns
                + " FROM " + table
                + " WHERE ROWNUM <= " + rowCount;

            return cmdSelect;
        }
    }
}
