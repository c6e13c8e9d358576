/*
 * Turns one MySQL column description into a typed metadata column object. The object is chosen by
 * the upper-cased DATA_TYPE value and, for some types, by COLUMN_TYPE, length or precision read
 * from the same row. Integer columns also get auto-increment settings, taken from the column row's
 * extra value or from the schema-table row's IsAutoIncrement, seed and step. Types the application
 * refuses or discourages still yield a column object, and a not-supported or deprecated problem is
 * attached to it after the switch, so each mapped column comes back as one object. The class also
 * writes the SQL text that lists a constraint's columns and builds the restriction arrays that
 * narrow table and column lookups.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace DatabaseAdministrator
{
    class DbMetadataMySQL : DbMetadataSpecifics
    {
        #region Fields
        /// <summary>
        /// Names of the fields read from the schema DataRows. The overriding properties below hand
        /// them to the base type, so changing one here changes which row field is read.
        /// </summary>
        private const string m_ixrTabTableSchema            = "TABLE_SCHEMA";
        private const string m_ixrTabTableName              = "TABLE_NAME";
        private const string m_ixrColColumnName             = "COLUMN_NAME";
        private const string m_ixrColDefaultValue           = "COLUMN_DEFAULT";
        private const string m_ixrColIsNullable             = "IS_NULLABLE";
        private const string m_ixrColDataType               = "DATA_TYPE";
        private const string m_ixrColCharMaxLength          = "CHARACTER_MAXIMUM_LENGTH";
        private const string m_ixrColCharOctetLength        = "CHARACTER_OCTET_LENGTH";
        private const string m_ixrColNumericPrecision       = "NUMERIC_PRECISION";
        private const string m_ixrColNumericScale           = "NUMERIC_SCALE";
        #endregion

        public override string IxrTabTableSchema    { get { return m_ixrTabTableSchema; } }
        public override string IxrTabTableName      { get { return m_ixrTabTableName; } }
        protected override string IxrColColumnName          { get { return m_ixrColColumnName; } }
        protected override string IxrColDefaultValue        { get { return m_ixrColDefaultValue; } }
        protected override string IxrColIsNullable          { get { return m_ixrColIsNullable; } }
        protected override string IxrColDataType            { get { return m_ixrColDataType; } }
        protected override string IxrColCharMaxLength       { get { return m_ixrColCharMaxLength; } }
        protected override string IxrColCharOctetLength     { get { return m_ixrColCharOctetLength; } }
        protected override string IxrColNumericPrecision    { get { return m_ixrColNumericPrecision; } }
        protected override string IxrColNumericScale        { get { return m_ixrColNumericScale; } }


        #region Constructor
        public DbMetadataMySQL(DbProviderSpecifics provider)
            : base(provider)
        {
        }
        #endregion


        #region Column dependent methods

        /// <summary>
        /// Builds one column's metadata object. The switch key is upper-cased, so tinyint and
        /// TINYINT both match, while the original spelling stays in columnDataType for messages. A
        /// name not listed falls to the default branch and yields an internal-error column with no
        /// problem attached. A BIT wider than one bit throws instead of returning.
        /// tableAutoIncrement is not read in this method.
        /// </summary>
        protected override MetadataColumn 
            CreateMetadataColumnByDataType(
                string 				columnName, 
                DataRow 			drColumn,
                DataRow             drSchemaTableColumn,
                Metadata            metadata,
                MetadataAutoIncrement tableAutoIncrement)
        {
            MetadataColumn result = null;

            string    columnDataType;
            string    failureReason;
            uint      charMaxLength;
            uint      nCharMaxLength;
            bool      is_notSupported = false;
            bool      is_deprecated = false;
            DbType    mcnDbType;

            columnDataType = (string)(drColumn[IxrColDataType]); 
            failureReason = null;

            switch (columnDataType.ToUpperInvariant())
            {
                // binary and integer data defined as decimal is stored in DataReader as SqlDecimal.

                case "TINYINT":
                    // COLUMN_TYPE decides between boolean and byte. A reported TINYINT(1)
                    // lower-cases to tinyint(1) and becomes a bit column, while tinyint(4) becomes
                    // a Byte numeric with auto-increment settings.
                    string s = ((string)drColumn["COLUMN_TYPE"]).ToLowerInvariant();
                    if (s == "tinyint(1)")
                    {
                        result = new MetadataColumnBit(columnName, metadata);
                    }
                    else
                    {
                        mcnDbType = DbType.Byte;
                        result = new MetadataColumnNumeric(columnName, metadata, mcnDbType);
                        (result as MetadataColumnNumeric).autoIncrement = GetColumnAutoIncrement(drColumn, drSchemaTableColumn);
                        // CheckPrecisionAndScale is called with the raw type name and the same row
                        // after the column is built; nothing is assigned from it here.
                        CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    }
                    break;

                case "SMALLINT":
                case "MEDIUMINT":
                    // SMALLINT and MEDIUMINT jump into the INTEGER branch and become Int32
                    // columns. The flag set here makes the code after the switch attach a
                    // MetadataDeprecated problem to that Int32 column.
                    failureReason = "Deprecated. Use 32-bit integer.";
                    is_deprecated = true;
                    goto case "INTEGER";
                case "INT":
                case "INTEGER":
                    mcnDbType = DbType.Int32;
                    result = new MetadataColumnNumeric(columnName, metadata, mcnDbType);
                    (result as MetadataColumnNumeric).autoIncrement = GetColumnAutoIncrement(drColumn, drSchemaTableColumn);
                    CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    break;

                case "BIGINT":
                    mcnDbType = DbType.Int64;
                    result = new MetadataColumnNumeric(columnName, metadata, mcnDbType);
                    (result as MetadataColumnNumeric).autoIncrement = GetColumnAutoIncrement(drColumn, drSchemaTableColumn);
                    CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    break;

                case "BIT":
                    // Only a precision of 0 or 1 is accepted. BIT(1) gives a bit column, while
                    // BIT(8), with precision 8, throws ApplicationException and ends the whole
                    // call.
                    ushort bitPrecision = GetColumnPrecision(drColumn);
                    if (bitPrecision <= 1)
                    {
                        result = new MetadataColumnBit(columnName, metadata);
                    }
                    else
                    {
                        throw new ApplicationException("This application does not support bit arrays.");
                    }
                    break;

                case "BOOL":
                case "BOOLEAN":
                    result = new MetadataColumnBit(columnName, metadata);
                    break;

                case "DECIMAL":
                case "DEC":
                case "NUMERIC":
                case "FIXED":
                    // Exact numerics keep the precision and scale read from the row, so a row
                    // reporting precision 10 and scale 2 yields a Decimal column built with 10 and
                    // 2.
                    result = new MetadataColumnNumeric(columnName, metadata, 
                        DbType.Decimal, GetColumnPrecision(drColumn), GetColumnScale(drColumn));
                    break;

                case "TIMESTAMP":
                case "DATETIME":
                    result = new MetadataColumnDateTime(columnName, metadata, 
                        DbType.DateTime);
                    break;

                case "DATE":
                    result = new MetadataColumnDateTime(columnName, metadata,
                        DbType.Date);
                    break;

                case "TIME":
                    result = new MetadataColumnDateTime(columnName, metadata,
                        DbType.Time);
                    break;

                case "CHAR":
                case "CHARACTER":
                    // A CHARACTER_MAXIMUM_LENGTH of 0 maps to a bit column. Any other length, e.g.
                    // 10, goes into the third constructor argument with 0 in the fourth.
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    if (charMaxLength == 0)
                    {
                        // it's actually CHAR(1)
                        result = new MetadataColumnBit(columnName, metadata);
                    }
                    else
                    {
                        result = new MetadataColumnText(columnName, metadata, charMaxLength, 0);
                    }
                    break;

                case "NATIONAL CHAR":
                case "NATIONAL CHARACTER":
                case "NCHAR":
                    nCharMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    result = new MetadataColumnText(columnName, metadata, nCharMaxLength, 0);
                    break;

                // Varying and long text types put the reported length in the fourth argument and 0
                // in the third, the reverse of the fixed CHAR and NCHAR cases.
                case "VARCHAR":
                case "CHARACTER VARYING":
                case "NATIONAL VARCHAR":
                case "NVARCHAR":
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);

                    result = new MetadataColumnText(columnName, metadata, 0, charMaxLength);
                    break;

                case "TINYTEXT":
                case "TEXT":
                case "MEDIUMTEXT":
                case "LONGTEXT":
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);

                    result = new MetadataColumnText(columnName, metadata, 0, charMaxLength);
                    break;

                // BINARY uses the four-argument binary constructor with the length first, while
                // VARBINARY and the BLOB types below use the three-argument overload.
                case "BINARY":
                    nCharMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    result = new MetadataColumnBinary(columnName, metadata, nCharMaxLength, 0);
                    break;

                case "VARBINARY":
                case "TINYBLOB":
                case "BLOB":
                case "MEDIUMBLOB":
                case "LONGBLOB":
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    result = new MetadataColumnBinary(columnName, metadata, charMaxLength);
                    break;

                case "FLOAT":
                case "DOUBLE":
                    failureReason = "Floating point numbers are not handled, use DECIMAL.";
                    // A numeric column is created here so the problem can be attached below.
                    result = new MetadataColumnNumeric(columnName, metadata, DbType.Decimal, 0, 0);
                    is_notSupported = true;                    
                    break;

                // YEAR becomes an Int32 numeric, and ENUM and SET become varying text sized by
                // their reported maximum length. Like the floating types, all three are flagged as
                // not supported.
                case "YEAR":
                    failureReason = "Not needed?.";
                    result = new MetadataColumnNumeric(columnName, metadata, DbType.Int32);
                    is_notSupported = true;                    
                    break;

                case "ENUM":
                case "SET":
                    failureReason = "Use INT?";
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    result = new MetadataColumnText(columnName, metadata, 0, charMaxLength);
                    is_notSupported = true;                    
                    break;

                default:
                    failureReason = "Unexpected provider data type: " + columnDataType;
                    // Neither flag is set in this branch, so the block after the switch leaves the
                    // internal-error column untouched.
                    result = new MetadataColumnInternalError(metadata , 
                                                            columnDataType, 
                                                            failureReason);
                    break;
            } // switch

            // Not-supported takes precedence, so if both flags were set only MetadataNotSupported
            // would be stored. The problem is stored through an as-cast to MetadataColumnData; if
            // the column were not of that type the cast would give null and the assignment would
            // throw NullReferenceException.
            if (is_notSupported)
            {
                (result as MetadataColumnData).problem = 
                    new MetadataNotSupported(metadata, 
                                            columnDataType, 
                                            failureReason);
            }
            else if (is_deprecated)
            {
                (result as MetadataColumnData).problem = 
                    new MetadataDeprecated(metadata,
                                          columnDataType,
                                          failureReason);
            }

            return result;
        }


        /// <summary>
        /// Returns auto-increment settings when either source marks the column: the extra text must
        /// equal auto_increment exactly, in lower case, or IsAutoIncrement must be true. Seed and
        /// step always come from the schema-table row and must be boxed Int64 values for the casts
        /// to succeed; otherwise the method returns null. Both rows are read before the test, so
        /// both must hold a string and a bool there.
        /// </summary>
        protected virtual MetadataAutoIncrement 
            GetColumnAutoIncrement(
                DataRow drColumn,
                DataRow drSchemaTableColumn)
        {
            MetadataAutoIncrement result = null;

            // for MetaDataProvider = ODBC:
            string extra = (string)drColumn["extra"];
            bool is_auto1 = (extra == "auto_increment");
            // for MetaDataProvider = OleDb:
            bool is_auto2 = (bool)drSchemaTableColumn["IsAutoIncrement"];
            if (is_auto1 || is_auto2)
            {
                result = new MetadataAutoIncrement(
                    (long)drSchemaTableColumn["AutoIncrementSeed"],
                    (long)drSchemaTableColumn["AutoIncrementStep"]);
            }

            return result;
        }

        #endregion

        #region Constraint related methods
        // MySQL

        protected override void 
            PrepareSQLCommandGetGenericConstraintColumns(
            string tableSchemaName,
            string tableName,
            Metadata.Constraint constraint,
            System.Data.Common.DbCommand cmd)
        {
            // Selects the name and ordinal position of each column in KEY_COLUMN_USAGE for one
            // constraint on one table. The values are pasted into the text as quoted literals, so
            // each one goes through EscapeSqlLiteral first. The command is only filled in here,
            // not executed.
            string s =
            "SELECT column_name, ordinal_position "
            + "FROM   INFORMATION_SCHEMA.KEY_COLUMN_USAGE "
            + "WHERE  constraint_schema = '"
            + EscapeSqlLiteral(constraint.constraintSchema) + "' AND "
            + "   constraint_name = '"
            + EscapeSqlLiteral(constraint.constraintName) + "' AND "
            + "   table_schema = '" + EscapeSqlLiteral(tableSchemaName) + "' AND "
            + "   table_name = '" + EscapeSqlLiteral(tableName) + "' ";

            cmd.CommandText = s;
        }

        /// <summary>
        /// Prepares a value for a single-quoted literal by doubling backslashes and then doubling
        /// single quotes, so it's\ becomes it''s\\. A null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        #endregion

        #region Restrictions

        /// <summary>
        /// The array order must match the four restriction columns listed below; catalogName,
        /// schemaName and tableName are passed through unchanged.
        /// </summary>
        protected override string[] GetRestrictionsForTables(
            string catalogName,
            string schemaName,
            string tableName)
        {
            // MySql restrictions:
            //
            // TABLE_CATALOG
            // TABLE_SCHEMA
            // TABLE_NAME
            // TABLE_TYPE    ("BASE TABLE" filters away views)
            return new string[] {
                                    catalogName, 
                                    schemaName, 
                                    tableName, 
                                    "BASE TABLE"
                                };
        }

        /// <summary>
        /// The catalog argument is ignored and the column-name slot stays null. The schema is
        /// lower-cased, so Sales becomes sales; schema must therefore not be null, or
        /// ToLowerInvariant throws.
        /// </summary>
        protected override string[] GetRestrictionsForColumns(string catalog, string schema, string tableName)
        {
            //  TABLE_CATALOG
            //  TABLE_SCHEMA
            //  TABLE_NAME
            //  COLUMN_NAME
            return new string[]
            {
				null,
				schema.ToLowerInvariant(),
                tableName,
                null
            };
        }

        #endregion
        
    } // class DbMetadataMySQL
} // namespace DatabaseAdministrator
