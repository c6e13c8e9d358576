/*
 * Builds typed metadata column objects from schema rows by upper-casing DATA_TYPE and switching on
 * it, with COLUMN_TYPE, length or precision deciding some cases. Integer types also pick up
 * auto-increment settings from the column row's extra value or from the schema-table row's
 * IsAutoIncrement, seed and step. Date and time types are built as numeric columns carrying
 * DbType.DateTime, Date or Time. Rejected types leave the switch with no column and receive a
 * decimal placeholder afterwards, so a not-supported or deprecated problem can be attached to
 * every flagged result. Restriction arrays for table and column lookups complete the class.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace DatabaseAdministrator
{
    class DbMetadataOracle : DbMetadataSpecifics
    {
        #region Fields
        /// <summary>
        /// Field names looked up in the schema DataRows, exposed to the base type through the
        /// overriding properties below.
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
        public DbMetadataOracle(DbProviderSpecifics provider)
            : base(provider)
        {
        }
        #endregion


        #region Column dependent methods

        /// <summary>
        /// Maps one column by its upper-cased DATA_TYPE, keeping the original spelling for
        /// messages. Unknown names yield an internal-error column, and a BIT wider than one bit
        /// throws ApplicationException. tableAutoIncrement is not used here.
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
                    // COLUMN_TYPE decides: a value that lower-cases to tinyint(1) gives a bit
                    // column, while any other width, e.g. tinyint(3), gives a Byte numeric with
                    // auto-increment settings.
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
                        CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    }
                    break;

                case "SMALLINT":
                case "MEDIUMINT":
                    // SMALLINT and MEDIUMINT continue into the INTEGER branch as Int32 columns,
                    // and the deprecated flag attaches a MetadataDeprecated problem after the
                    // switch.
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
                    // Precision 0 or 1 gives a bit column; a precision such as 8 throws and aborts
                    // the mapping.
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
                    // Decimal columns carry the row's precision and scale, so precision 12 and
                    // scale 4 are passed on as 12 and 4.
                    result = new MetadataColumnNumeric(columnName, metadata, 
                        DbType.Decimal, GetColumnPrecision(drColumn), GetColumnScale(drColumn));
                    break;

                case "TIMESTAMP":
                case "DATETIME":
                    // DATETIME and TIMESTAMP both become a numeric column typed DbType.DateTime,
                    // and DATE and TIME below follow the same pattern with their own DbType.
                    result = new MetadataColumnNumeric(columnName, metadata, 
                        DbType.DateTime);
                    break;

                case "DATE":
                    result = new MetadataColumnNumeric(columnName, metadata,
                        DbType.Date);
                    break;

                case "TIME":
                    result = new MetadataColumnNumeric(columnName, metadata,
                        DbType.Time);
                    break;

                case "CHAR":
                case "CHARACTER":
                    // A reported length of 0 turns CHAR into a bit column; otherwise the length,
                    // e.g. 20, is passed as the third argument with 0 as the fourth.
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

                // Varying and long text types swap the argument positions and pass the length
                // fourth, with 0 third.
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

                // BINARY passes its length to the four-argument binary constructor, while the
                // varying and BLOB types use the three-argument one.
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
                    // result stays null for this and the next two cases until a placeholder
                    // column is created below.
                    is_notSupported = true;                    
                    break;

                // YEAR, ENUM and SET only record a reason and the flag; unlike the integer and
                // text branches, they read no length or precision from the row.
                case "YEAR":
                    failureReason = "Not needed?.";
                    is_notSupported = true;                    
                    break;

                case "ENUM":
                case "SET":
                    failureReason = "Use INT?";
                    is_notSupported = true;                    
                    break;

                default:
                    failureReason = "Unexpected provider data type: " + columnDataType;
                    // Neither flag is set here, so no problem is attached to this internal-error
                    // column.
                    result = new MetadataColumnInternalError(metadata , 
                                                            columnDataType, 
                                                            failureReason);
                    break;
            } // switch

            if (is_notSupported)
            {
                // Every not-supported branch above leaves result null, so each one receives a
                // Decimal numeric with precision and scale 0 before the problem is attached. The
                // null check keeps any column that was already built.
                if (result == null)
                    result = new MetadataColumnNumeric(columnName, metadata, DbType.Decimal, 0, 0);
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
        /// Returns seed and step from the schema-table row when extra equals auto_increment exactly
        /// or IsAutoIncrement is true, and null otherwise. The casts need a string, a bool and two
        /// boxed Int64 values, or they throw InvalidCastException.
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

        #region Restrictions

        /// <summary>
        /// Catalog, schema and table are passed through unchanged, and the fourth entry keeps only
        /// base tables.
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
        /// The catalog argument is dropped in favour of null, and schema is lower-cased, so a null
        /// schema makes ToLowerInvariant throw.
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
        
    } // class DbMetadataOracle
} // namespace DatabaseAdministrator
