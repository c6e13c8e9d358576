/*
 * Supplies the MySQL versions of several SQL text builders. Text columns map to MySQL's TEXT
 * family by length, identifiers are quoted with backticks, and row-limited selects use LIMIT.
 * Everything else, including the GetSQLDDLDataType dispatch that reaches the string mapping below,
 * comes from DbDataDefinitionSQLSpecifics.
 */
using System;
using System.Data;
using DatabaseAdministrator;
using static DatabaseAdministrator.Metadata;

namespace DatabaseAdministrator
{
    class DbDataDefinitionSQLMySQL : DbDataDefinitionSQLSpecifics
    {
        protected override int NVARCHAR_N_MAX
        {
            get{ return 2; }
        }

        protected override int VARBINARY_N_MAX
        {
            get{ return 2; }
        }

        public DbDataDefinitionSQLMySQL(DbProviderSpecifics provider)
            : base(provider)
        { }

        /// <summary>
        /// Picks the smallest TEXT type whose ceiling covers maxLength: 255 gives TINYTEXT, 300
        /// gives TEXT, and 70000 gives MEDIUMTEXT. Fixed-length strings become national char(n),
        /// and any other DbType throws.
        /// </summary>
        protected override string GetSQLDDLDataTypeString(MetadataColumnText column)
        {
            string ddlDataType = null;

            // http://dev.mysql.com/doc/refman/5.6/en/string-type-overview.html
            switch (column.DataType)
            {
                case DbType.String:
                    // http://dev.mysql.com/doc/refman/5.6/en/blob.html
                    if (column.maxLength <= 255)
                    {
                        ddlDataType = "TINYTEXT";
                    }
                    else if (column.maxLength <= 64000)
                    {
                        ddlDataType = "TEXT";
                    }
                    else if (column.maxLength <= 16000000)
                    {
                        ddlDataType = "MEDIUMTEXT";
                    }
                    else
                    {
                        ddlDataType = "LONGTEXT";
                    }
                    break;
                case DbType.StringFixedLength:
                    ddlDataType = "national char(" + column.fixedLength + ")";
                    break;
                default:
                    throw new Exception("Internal error!" + column.DataType);
            }

            return ddlDataType;
        }

        /// <summary>
        /// Doubles embedded backticks, so a`b becomes `a``b`, and a null name yields an empty pair
        /// of backticks.
        /// </summary>
        public override string GetDelimitedSQLIdentifier(string s)
        {
            // http://dev.mysql.com/doc/refman/5.6/en/identifiers.html
            return '`' + (s == null ? null : s.Replace("`", "``")) + '`';
        }

        /// <summary>
        /// Delegates with offset 0, so rowCount 10 yields LIMIT 0,10, which returns the first ten
        /// rows.
        /// </summary>
        public override string GetSQLDMLSelectColumnsLimited(string columns, string table, int rowCount)
        {
            return GetSQLDMLSelectColumnsLimited(columns, table, 0, rowCount);
        }

        /// <summary>
        /// Uses MySQL's LIMIT offset,count form: offset 20 with count 10 returns rows 21 to 30. The
        /// column and table text is inserted unquoted.
        /// </summary>
        public string GetSQLDMLSelectColumnsLimited(string columns, string table, int rowOffset, int rowCount)
        {
            string cmdSelect = null;

            cmdSelect = "SELECT " + columns
                + " FROM " + table
                + " LIMIT " + rowOffset + "," + rowCount;

            return cmdSelect;
        }
    }
}
