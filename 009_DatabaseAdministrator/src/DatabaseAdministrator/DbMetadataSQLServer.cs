/*
 * Translates SQL Server column descriptions into typed metadata column objects and reads SQL
 * Server specific table facts. The column switch matches lower-case DATA_TYPE names exactly, uses
 * the provider's ServerVersion to decide whether ntext and image are deprecated, and replaces a
 * length of -1 with maximum values from the provider's DDL object. Integer columns get
 * auto-increment settings from the schema-table row, preferring a table-level value passed in by
 * the caller, and after the switch the setting's Permitted check can mark a column as not
 * supported. GetTableAutoIncrement reads a table's identity seed and increment with IDENT_SEED and
 * IDENT_INCR. Further helpers look up a column's default constraint name, strip delimiters and
 * trailing points from default values, and list statistics with sp_helpstats.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace DatabaseAdministrator
{
    /// <summary>
    /// XmlInclude lets XmlSerializer recognise SearchIndexExtensionSQLServer instances where a less
    /// derived type is declared.
    /// </summary>
    [XmlInclude(typeof(SearchIndexExtensionSQLServer))]
    public abstract class DbMetadataSQLServer : DbMetadataSpecifics
    {
        #region Fields
        /// <summary>
        /// Field names read from the schema DataRows; the overriding properties below pass them to
        /// the base type.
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
        public DbMetadataSQLServer(DbProviderSpecifics provider)
            : base(provider)
        {
        }
        #endregion


        #region Column dependent methods

        /// <summary>
        /// Switches on DATA_TYPE exactly as given, so only lower-case names match; INT in upper
        /// case would fall to the internal-error default. The server version is read once before
        /// the switch for the ntext case. tableAutoIncrement is passed on only for the integer
        /// types.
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
            int       charMaxLength_;
            uint      nCharMaxLength;
            bool      is_notSupported = false;
            bool      is_deprecated = false;
            DbType    mcnDbType;
            MetadataAutoIncrement mAutoIncrement;
            DbProviderSpecifics.ProviderServerVersion provider;
            provider = m_provider.ServerVersion;

            columnDataType = (string)(drColumn[IxrColDataType]); 
            failureReason = null;


            switch (columnDataType)
            {
                // binary and integer data defined as decimal is stored in DataReader as SqlDecimal.

                case "tinyint":
                    // tinyint maps to DbType.Byte and, like int and bigint, asks
                    // GetColumnAutoIncrement for settings, which may be the table-level value.
                    mcnDbType = DbType.Byte;
                    result = new MetadataColumnNumeric(columnName, metadata, mcnDbType);
                    (result as MetadataColumnNumeric).autoIncrement = 
                        GetColumnAutoIncrement(drSchemaTableColumn, tableAutoIncrement);
                    CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    break;

                case "smallint":
                    // smallint continues into the integer branch as Int32 and is flagged
                    // deprecated.
                    failureReason = "Deprecated. Use 32-bit integer.";
                    is_deprecated = true;
                    goto case "integer";
                case "int":
                case "integer":
                    mcnDbType = DbType.Int32;
                    result = new MetadataColumnNumeric(columnName, metadata, mcnDbType);
                    (result as MetadataColumnNumeric).autoIncrement = 
                        GetColumnAutoIncrement(drSchemaTableColumn, tableAutoIncrement);
                    CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    break;

                case "bigint":
                    mcnDbType = DbType.Int64;
                    result = new MetadataColumnNumeric(columnName, metadata, mcnDbType);
                    (result as MetadataColumnNumeric).autoIncrement = 
                        GetColumnAutoIncrement(drSchemaTableColumn, tableAutoIncrement);
                    CheckPrecisionAndScale(columnDataType, mcnDbType, drColumn);
                    break;

                case "bit":
                    // Every bit column maps directly, with no length check.
                    result = new MetadataColumnBit(columnName, metadata);
                    break;

                case "decimal":
                case "numeric":
                    // Precision and scale are taken from the row, so decimal(18,2) yields 18 and
                    // 2.
                    result = new MetadataColumnNumeric(columnName, metadata, 
                        DbType.Decimal, GetColumnPrecision(drColumn), GetColumnScale(drColumn));
                    break;

                // smalldatetime is widened to the same DbType.DateTime as datetime.
                case "datetime":
                case "smalldatetime":
                    result = new MetadataColumnDateTime(columnName, metadata, 
                        DbType.DateTime);
                    break;

                case "nchar":
                    // nchar uses the three-argument text constructor with the reported maximum
                    // length.
                    result = new MetadataColumnText(columnName, metadata,
                        Convert.ToUInt32(drColumn[IxrColCharMaxLength]));
                    break;

                case "nvarchar": 
                    // The length is read as int because nvarchar(max) reports -1, which
                    // Convert.ToUInt32 would reject with OverflowException. In that case
                    // NVARCHAR_MAX_MAX from the DDL object is used, while nvarchar(50) keeps 50.
                    // The DDL object must be a DbDataDefinitionSQLSQLServer, otherwise the as-cast
                    // gives null and reading the value throws.
                    charMaxLength_ = Convert.ToInt32(drColumn[IxrColCharMaxLength]);
                    if (charMaxLength_ == -1)
                    {
                        charMaxLength = (m_provider.DDL as DbDataDefinitionSQLSQLServer).NVARCHAR_MAX_MAX;
                    }
                    else
                    {
                        charMaxLength = Convert.ToUInt32(charMaxLength_);
                    }
                    result = new MetadataColumnText(columnName, metadata,
                        0U, charMaxLength);
                    break;

                case "ntext":
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    result = new MetadataColumnText(columnName, metadata,
                        0, charMaxLength);

                    // On SQLServer2000 ntext is accepted, on 2005 and 2008 it is marked
                    // deprecated, and any other ServerVersion throws InvalidExpressionException,
                    // so a new version must be listed here and in the image case.
                    switch (provider)
                    {
                        case DbProviderSpecifics.ProviderServerVersion.SQLServer2000:
                            break;

                        case DbProviderSpecifics.ProviderServerVersion.SQLServer2005:
                        case DbProviderSpecifics.ProviderServerVersion.SQLServer2008:
                            failureReason = "Deprecated with SQL Server 2005. Use nvarchar(max)";
                            is_deprecated = true;
                            break;

                        default:
                            throw new InvalidExpressionException("ServerVersion = " + provider);
                    }
                    break;

                case "binary":
                    nCharMaxLength = Convert.ToUInt32(drColumn[IxrColCharMaxLength]);
                    result = new MetadataColumnBinary(columnName, metadata, nCharMaxLength, 0);
                    break;

                case "varbinary":
                    // The length comes from CHARACTER_OCTET_LENGTH rather than the character
                    // length. A value of -1, as for varbinary(max), is replaced by
                    // VARBINARY_MAX_MAX, while varbinary(16) keeps 16.
                    charMaxLength_ = Convert.ToInt32(drColumn[IxrColCharOctetLength]);
                    if (charMaxLength_ == -1)
                    {
                        charMaxLength = (m_provider.DDL as DbDataDefinitionSQLSQLServer).VARBINARY_MAX_MAX;
                    }
                    else
                    {
                        charMaxLength = Convert.ToUInt32(charMaxLength_);
                    }
                    result = new MetadataColumnBinary(columnName, metadata, charMaxLength);
                    break;

                case "image":
                    // image takes its size from the octet length and applies the same version
                    // rules as ntext.
                    charMaxLength = Convert.ToUInt32(drColumn[IxrColCharOctetLength]);
                    result = new MetadataColumnBinary(columnName, metadata, charMaxLength);

                    switch (m_provider.ServerVersion)
                    {
                        case DbProviderSpecifics.ProviderServerVersion.SQLServer2000:
                            break;

                        case DbProviderSpecifics.ProviderServerVersion.SQLServer2005:
                        case DbProviderSpecifics.ProviderServerVersion.SQLServer2008:
                            failureReason = "Deprecated with SQL Server 2005. Use varbinary(max)";
                            is_deprecated = true;                    
                            break;

                        default:
                            throw new InvalidExpressionException("ServerVersion = " + provider);
                    }
                    break;

                case "char":
                    // char, varchar and text are refused as non-Unicode; a text column with both
                    // lengths 0 is still built so that the problem can be attached to it.
                    failureReason = "This type is non-Unicode. Use nchar.";
                    is_notSupported = true;
                    result = new MetadataColumnText(columnName, metadata, 0, 0);
                    break;

                case "varchar":
                    failureReason = "This type is non-Unicode. Use nvarchar(n).";
                    is_notSupported = true;
                    result = new MetadataColumnText(columnName, metadata, 0, 0);
                    break;

                case "text":
                    failureReason = "This type is non-Unicode. Use nvarchar(max) (or ntext).";
                    is_notSupported = true;
                    result = new MetadataColumnText(columnName, metadata, 0, 0);
                    break;

                case "money":
                case "smallmoney":
                case "float":
                case "real":
                    // These monetary and floating types get a Decimal column with precision and
                    // scale 0, which carries the not-supported problem.
                    failureReason = "Use decimal.";
                    result = new MetadataColumnNumeric(columnName, metadata, 
                        DbType.Decimal, 0, 0);
                    is_notSupported = true;                    
                    break;

                // uniqueidentifier is represented as an Int64 numeric and receives no
                // auto-increment settings.
                case "uniqueidentifier":
                    failureReason = "Use some integer number datatype.";
                    is_notSupported = true;                    
                    result = new MetadataColumnNumeric(columnName, metadata, 
                        DbType.Int64);
                    break;

                case "xml":
                    // xml gets a zero-length text column flagged not supported.
                    failureReason = "Use some text datatype.";
                    is_notSupported = true;                    
                    result = new MetadataColumnText(columnName, metadata, 0, 0);
                    break;

                default:
                    failureReason = "Unexpected provider data type: " + columnDataType;
                    // Neither flag is set here, so no problem is attached after the switch.
                    result = new MetadataColumnInternalError(metadata , 
                                                            columnDataType, 
                                                            failureReason);
                    break;
            } // switch

            // In the switch only the integer branches assign autoIncrement. Permitted may write
            // its reason into failureReason through ref, and its negated result replaces
            // is_notSupported. For example, a smallint identity that is not permitted is recorded
            // as not supported rather than deprecated, because the not-supported test comes first
            // below.
            if (result is MetadataColumnNumeric) {
                mAutoIncrement = (result as MetadataColumnNumeric).autoIncrement; ;
                if (mAutoIncrement != null)
                {
                    is_notSupported = ! mAutoIncrement.Permitted(ref failureReason);
                }
            }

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

        // Specific for SQL Server: Based on IsAutoIncrement.
        protected override MetadataAutoIncrement GetColumnAutoIncrement(
            DataRow drSchemaTableColumn,
            MetadataAutoIncrement tableAutoIncrement)
        {
            // IsAutoIncrement must hold a bool; when it is false the method returns null. When it
            // is true, the base-class reading is used only if no table-level value was passed in.
            // Otherwise the table-level seed and step are returned, even when the base reading
            // differs.
            MetadataAutoIncrement result = null;

            bool isAutoByName = (bool)drSchemaTableColumn["IsAutoIncrement"];
            DataColumn dC = drSchemaTableColumn.Table.Columns["IsAutoIncrement"];
            bool is_auto = (bool)drSchemaTableColumn[dC];  // alternatively
            if (is_auto)
            {
                MetadataAutoIncrement mAutoIncrement = 
                    base.GetColumnAutoIncrement(drSchemaTableColumn, null);
                if (tableAutoIncrement == null)
                {
                    result = mAutoIncrement;
                }
                else
                {
                    if (mAutoIncrement != null)
                    {
                        long seed1 = mAutoIncrement.seed;
                        long seed2 = tableAutoIncrement.seed;
                        if (seed1 != seed2)
                        {
                            string.Concat(
                                "Warning: seed1=", seed1, " differs from seed2=", seed2);
                        }
                        long step1 = mAutoIncrement.step;
                        long step2 = tableAutoIncrement.step;
                        if (step1 != step2) 
                        {
                            string.Concat(
                                "Warning: step1=", step1, " differs from step2=", step2);
                        }
                    }
                    result = tableAutoIncrement;
                }
            }
            return result;
        }

        #endregion

        #region Constraint related methods

        protected override string 
            GetColumnDefaultConstraintName(
            string schemaName,
            string tableName,
            string columnName)
        {
            // Only tableName and columnName are asserted non-null; schemaName is passed on as it
            // is.
            Utilities.Assert(null != tableName, "Parameter 'tableName' must not be null.");
            Utilities.Assert(null != columnName, "Parameter 'columnName' must not be null.");

            string result = null;

            System.Data.Common.DbCommand cmd;
            // GetColumnDefaultConstraintNameCommand fills in the command's text and parameters and
            // receives the command by ref, so it may replace it. The provider then executes it as
            // a scalar query.
            cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = m_provider.CommandTimeout;

            GetColumnDefaultConstraintNameCommand(schemaName, tableName, columnName, ref cmd);

            object obj = m_provider.ExecuteSQLScalarCommand(cmd);
            // A null scalar result yields null; any other value is converted to its string form.
            if (obj != null)
            {
                result = Convert.ToString(obj);
            }
            return result;
        }

        protected override string 
            ColumnDefaultValueStripDelimiters(string input)
        {
            return ColumnDefaultValueStripDelimiters_(input);
        }

        /// <summary>
        /// Note! Only works for SQL Server!
        /// Characters used to delimit character based constant's values will be stripped off.
        /// Surround a string value with single quotes to make a character based constant,
        /// surround a date/time value with pound characters to make a date/time constant.
        /// There are two layers of delimiters, so two characters are stripped off.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ColumnDefaultValueStripDelimiters_(string input)
        {
            // Null passes straight through; otherwise the delimiter strip is applied twice in a
            // row.
            string result = input;
            if (null != result)
            {
                result = Utilities.StripEnclosingDelimiters(result);
                result = Utilities.StripEnclosingDelimiters(result);
            }
            return result;
        }

        protected override string
            ColumnDefaultValueStripDecimalPoint(string input, DbType dataType)
        {
            // Only Int64 defaults are changed. A bigint default of 42 arrives as 42. with a
            // trailing point and comes back as 42; TrimEnd removes every trailing point, so 42..
            // also becomes 42. Other types, e.g. a decimal 1.50, are returned unchanged. For Int64
            // the input must not be null, since EndsWith is called on it.
            if (dataType == DbType.Int64)
            {
                // bigint: N is displayed as N.

                string PT = ".";
                if (input.EndsWith(PT))
                {
                    char[] cs = PT.ToCharArray();
                    input = input.TrimEnd(cs);
                }
            }
            return input;
        }

        /// <summary>
        /// Queries IDENT_SEED and IDENT_INCR on the admin connection, reusing one command and one
        /// parameter that holds the table specifier from the DDL object. Both functions return a
        /// decimal, or NULL when the table has no identity column. A step of 0 is taken to mean no
        /// identity, so null is returned; IDENTITY(100,5) yields seed 100 and step 5.
        /// </summary>
        protected override MetadataAutoIncrement GetTableAutoIncrement(MetadataTable table)
        {
            MetadataAutoIncrement result = null;

            // Retrieving the seed and increment:
            const string sqlseed = "SELECT IDENT_SEED(@table_specifier)";
            const string sqlinc = "SELECT IDENT_INCR(@table_specifier)";

            DbCommand cmd = m_provider.ProviderFactory.CreateCommand();
            cmd.CommandTimeout = m_provider.CommandTimeout;
            cmd.Connection = m_provider.ConnectionAdmin;
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = "@table_specifier";
            param.Value = m_provider.DDL.GetTableSpecifier(table.schema, table.tableName);
            cmd.Parameters.Add(param);
            Object obj;
            Int64 seed = 0;
            Int64 step = 0;

            cmd.CommandText = sqlseed;
            obj = cmd.ExecuteScalar();
            if (obj != DBNull.Value)
            {
                // The boxed value is a Decimal, so it must be unboxed as Decimal before it is
                // narrowed to Int64; an (Int64) cast applied straight to the object would throw
                // InvalidCastException.
                seed = (Int64)(Decimal)obj;
            }

            cmd.CommandText = sqlinc;
            obj = cmd.ExecuteScalar();
            if (obj != DBNull.Value)
            {
                step = (Int64)(Decimal)obj;
            }

            if (step != 0)
            {
                result = new MetadataAutoIncrement(seed, step);
            }

            return result;
        }

        #endregion

        #region Statistics


        /// <summary>
        /// Runs sp_helpstats for one table on the admin connection and collects the statistics_name
        /// column of each row. Returns null, not an empty list, when there are no rows, so callers
        /// must test for null. Any failure is rethrown with the command details wrapped around it,
        /// and the reader is closed on every path.
        /// </summary>
        protected List<String> GetStatisticsNames(string tableSpecifier)
        {
            List<String> statisticsNames = null;
            DbDataReader dr = null;
            DbCommand cmd = null;

            try
            {
                cmd = m_provider.ProviderFactory.CreateCommand();
                cmd.CommandTimeout = m_provider.CommandTimeout;

                const string sql = "EXEC sp_helpstats @tableSpecifier";
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@tableSpecifier";
                param.Value = tableSpecifier;
                cmd.Parameters.Add(param);
                cmd.CommandText = sql;
                cmd.Connection = m_provider.ConnectionAdmin;
                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    statisticsNames = new List<String>();
                    while (dr.Read())
                    {
                        string statisticsName = Convert.ToString(dr["statistics_name"]);
                        statisticsNames.Add(statisticsName);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utilities.GetDbCommandInfo(cmd), e);
            }
            finally
            {
                if (dr != null) { dr.Close(); }
            }
            return statisticsNames;
        }

        #endregion


        #region Restrictions

        /// <summary>
        /// The fourth entry keeps only base tables; catalog, schema and table pass through
        /// unchanged.
        /// </summary>
        protected override string[] GetRestrictionsForTables(
            string catalogName,
            string schemaName,
            string tableName)
        {
            return new string[] {
                                    catalogName,
                                    schemaName,
                                    tableName,
                                    "BASE TABLE"
                                };
        }


        /// <summary>
        /// Unlike the table restrictions of the other providers, the catalog is kept and the schema
        /// keeps its case; the column-name slot stays null.
        /// </summary>
        protected override string[] GetRestrictionsForColumns(string catalog, string schema, string tableName)
        {
            return new string[] { 
                                    catalog, 
                                    schema, 
                                    tableName 
                                    , null
                                };

        }

        #endregion
        
    } // class DbMetadataSQLServer
} // namespace DatabaseAdministrator
