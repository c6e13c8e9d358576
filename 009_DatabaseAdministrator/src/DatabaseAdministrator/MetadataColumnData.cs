/*
 * Describes table columns as typed metadata and decides whether a column differs from its
 * counterpart and whether that difference may be applied. The abstract data-column class holds the
 * DbType, nullability and an optional default constraint. It builds a DataColumn schema and a
 * one-line report, and drives comparison and permission checks that each concrete kind (numeric,
 * date/time, bit, text, binary) narrows through overrides. During a schema update, the first work
 * pass emits add or alter statements through the provider's DatabaseCreator and the second pass
 * emits drops. Auto-increment settings and default constraints are attached as child objects, and
 * problem classes record deprecated, unsupported or internal-error datatypes while counting them
 * on the root status.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using WorkList;


namespace DatabaseAdministrator
{
    /// <summary>
    /// Abstract base for every column that carries a data type. Subclass constructors set dataType.
    /// CompareProperties and IsChangePermitted here handle the checks common to all types.
    /// Type-specific rules are added by overriding IsChangePermittedColumn, CompareProperties and
    /// GetSchema.
    /// </summary>
    [Serializable]
    public abstract class MetadataColumnData : MetadataColumn
    {
        /// <summary>
        /// Assigned by the subclass constructors, for example DbType.Decimal or DbType.String. Read
        /// through the read-only DataType property.
        /// </summary>
        public DbType dataType;
        /// <summary>
        /// Both constructors set this to true, so a column is nullable unless changed afterwards.
        /// It is compared in CompareProperties and checked when a column is added to an existing
        /// table.
        /// </summary>
        public bool isNullable;
        /// <summary>
        /// A null value means the column has no default. When it is set, it supplies defaultValue
        /// and is returned as a child by GetChildrenFirstPass, so it is compared as its own
        /// work-list item.
        /// </summary>
        public MetadataDefaultConstraint defaultConstraint;

        public DbType DataType
        {
            get
            {
                return this.dataType;
            }
        }

        /// <summary>
        /// Maps dataType to a .NET type through TypeConvertor. GetSchema uses it as the DataColumn
        /// type.
        /// </summary>
        public Type Type
        {
            get
            {
                return TypeConvertor.ToNetType(this.dataType);
            }
        }

        /// <summary>
        /// Derived from defaultConstraint on each read. It is null when there is no constraint, and
        /// it is marked XmlIgnore so only the constraint itself is serialized.
        /// </summary>
        [XmlIgnore]
        public string defaultValue
        {
            get
            {
                string dv = null;
                if (this.defaultConstraint != null)
                    dv = this.defaultConstraint.defaultValue;

                return dv;
            }
        }

        protected MetadataColumnData()
        {
            isNullable = true;
        }

        protected MetadataColumnData(string columnName, Metadata metadata)
                  : base(columnName, metadata)
        {
            isNullable = true;
        }

        /// <summary>
        /// Builds a DataColumn from the name, the mapped .NET type, nullability and default value.
        /// Subclasses call this first and then adjust it: text sets MaxLength and binary replaces
        /// DataType.
        /// </summary>
        public virtual DataColumn GetSchema()
        {
            string columnName = base.columnName;

            DataColumn column = new DataColumn( columnName )
            {
                DataType        = this.Type,
                AllowDBNull     = this.isNullable,
                DefaultValue    = this.defaultValue
            };

            return column;
        }

        /// <summary>
        /// Adds the default constraint after whatever the base class returns. A null list from the
        /// base is replaced with an empty one, so callers always get a list.
        /// </summary>
        protected override List<IDataObject> GetChildrenFirstPass()
        {
            List<IDataObject> children = base.GetChildrenFirstPass();

            if (children == null)
                children = new List<IDataObject>();

            if (this.defaultConstraint != null)
                children.Add(this.defaultConstraint);
            
            return children;
        }

        #region Command-Line Reports

        /// <summary>
        /// Joins the type, the default, nullability and any problem text. Example: an Int32 column
        /// with default "0" that allows nulls gives "Int32, def:0, null".
        /// </summary>
        public override string PropertiesSummary
        {
            get
            {
                string isNull = this.isNullable ? ", null" : "";
                string def = (this.defaultValue != null) ? ", def:" + this.defaultValue : "";
                string problemStr = (this.problem != null) ? this.problem.PropertiesSummary : "";
                string result = this.DataType + def + isNull + problemStr;
                return result;
            }
        }

        #endregion

        #region Comparing Structures / Performing Updates of Schema

        /// <summary>
        /// Compare properties of this Column with that of a corresponding Source Column.
        /// </summary>
        /// <param name="otherDataObject">Source of comparison.</param>
        /// <returns></returns>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            // The base comparison runs first. Data type and nullability are checked only when the
            // base reports Equal, so a difference found by the base is never overwritten.
            WorkListItemType type = base.CompareProperties(otherDataObject);

            if (type == WorkListItemType.Equal)
            {
                MetadataColumnData oc = (MetadataColumnData) otherDataObject;
                if (this.DataType != oc.DataType || this.isNullable != oc.isNullable)
                    type = WorkListItemType.ToChange;
            }

            return type;
        }

        /// <summary>
        /// Combines the base permission with column rules chosen by the work-list item type. Any
        /// refusal leaves its reason in explanation. Once permitted becomes false, the later checks
        /// are skipped.
        /// </summary>
        protected override bool IsChangePermitted(IDataObject otherDataObject, WorkListItem wlItem, WorkListItemType type, ref string explanation)
        {
            bool permitted = base.IsChangePermitted(otherDataObject, wlItem, type, ref explanation);

            // The switch runs only when the base allowed the change. Otherwise false is returned
            // with the base's explanation.
            if (permitted)
                {
            // oc stays null when there is no counterpart object. Only the ToChange branch reads
            // it.
            MetadataColumnData oc = null;

                if (otherDataObject != null)
                    oc = (MetadataColumnData) otherDataObject;



            switch (type)
            {
                case WorkListItemType.Equal:
                    break;

                case WorkListItemType.ToDelete:
                    break;

                // Adding a column may fail for two reasons: an auto-increment setting other than
                // 1/1, or the column is NOT NULL with neither a default nor auto-increment. The
                // second case applies only while its table is not itself being created.
                case WorkListItemType.ToCreate:
                    bool ai = false;
                    if (this is MetadataColumnNumeric)
                    {
                        MetadataColumnNumeric mcn = this as MetadataColumnNumeric;

                        if (mcn.autoIncrement != null)
                        {
                            ai = true;

                            if (permitted)
                                permitted = mcn.autoIncrement.Permitted(ref explanation);
                        }
                    }

                    // The nested conditions read as: refuse when the column is non-nullable, has
                    // no default constraint, has no auto-increment, and the parent table item is
                    // not ToCreate. Example: adding a NOT NULL Int32 without a default to an
                    // existing table is refused.
                    if (permitted)
                        if (!this.isNullable)
                            if (this.defaultConstraint == null)
                                if (!ai)
                                    if (wlItem.Parent.Type != WorkListItemType.ToCreate)  // may have been get override to create during OPTION phase
                                    {
                                        explanation = string.Format("ALTER TABLE only allows columns to be added that can contain nulls or have a DEFAULT definition specified. [imposed by SQL Server 2000] ({0}.{1})", this.table.tableName, this.columnName);
                                        permitted = false;
                                    }

                    break;


                // A change between different concrete classes, such as text to numeric, is refused
                // outright. Otherwise the subclass decides through IsChangePermittedColumn.
                case WorkListItemType.ToChange:
                    if (this.GetType() != oc.GetType())
                    {
                        explanation = "Changing data type cardinally is not permitted.";
                        permitted = false;
                    }

                    if (permitted)
                        permitted = this.IsChangePermittedColumn(oc, ref explanation);

                    break;

                default:
                    // Item types other than Equal, ToDelete, ToCreate and ToChange, including
                    // ToFixWarning and ToFixError, end here with an exception.
                    throw new NotImplementedException("IsChangePermitted: " + type);
            }
            }

            return permitted;
        }

        /// <summary>
        /// Checks whether the adding of a Default Value is permitted for the target column.
        /// </summary>
        /// <param name="targetInput"></param>
        /// <returns></returns>
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/createdb/cm_8_des_08_6pfv.asp
        public virtual bool IsChangePermittedDefaultValueSet(MetadataColumnData targetInput, ref string explanation)
        {
            // The base allows every default value. The numeric override refuses it for
            // auto-increment columns.
            return true;
        }


        /// <summary>
        /// Checks whether the source column can be altered to match the target column.
        /// </summary>
        /// <param name="targetInput"></param>
        /// <returns></returns>
        protected virtual bool IsChangePermittedColumn(MetadataColumnData targetInput, ref string explanation)
        {
            // The base allows any change of the same concrete class. Bit columns do not override
            // this, so any change between two bit columns passes.
            bool permitted = true;
            return permitted;
        }

        #endregion

        /// <summary>
        /// A column counts as a warning only when its problem is a MetadataDeprecated.
        /// </summary>
        public override bool HasWarning()
        {
            bool found = false;

            if (this.problem != null)
                if (this.problem is MetadataDeprecated)
                    found = true;

            return found;
        }

        /// <summary>
        /// A column counts as an error only when its problem is a MetadataNotSupported. A
        /// MetadataInternalError makes neither HasWarning nor HasError true.
        /// </summary>
        public override bool HasError()
        {
            bool found = false;

            if (this.problem != null)
                if (this.problem is MetadataNotSupported)
                    found = true;

            return found;
        }

        #region Executing Changes to Schema

        /// <summary>
        /// First pass for add/alter of a Column.
        /// </summary>
        /// <param name="pass">First</param>
        /// <param name="wlItem">The WorkList item.</param>
        /// <param name="previewOnly">Update the database or simply record the work performed.</param>
        /// <param name="context">Contains common stuff that was factored out!</param>
        /// <returns>Is handled.</returns>
        protected override bool DoWorkPassFirst(
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            MyWorkListContext context,
            ref StringBuilder sbResult)
        {
            // Starts as true. Create and change items set it to false after emitting SQL, while
            // Equal and ToDelete keep true.
            bool handled = true;

            // The item holds a source, a target or both. This reference is used only for the
            // column name in the heading and in the error message.
            IDataObject sc = wlItem.GetEitherDataObjectReference();
            MetadataColumn comparedSC = (MetadataColumn)sc;

            MetadataColumnData source = (MetadataColumnData) wlItem.Source;
            MetadataColumnData target = (MetadataColumnData) wlItem.Target;

            // Writes a comment heading into the script, so each column's statements can be found
            // in the output.
            sbResult.Append( Environment.NewLine + "-- *** MetadataColumn: " + comparedSC.columnName + Environment.NewLine );

            // The owning table comes from the parent work-list item and is passed to the
            // DatabaseCreator, which needs the table to build ALTER TABLE statements.
            MetadataTable mt = (MetadataTable) wlItem.Parent.GetEitherDataObjectReference();
            DbProviderSpecifics provider = context.Provider;
            DatabaseCreator dbc = provider.DatabaseCreator;

            sbResult.Append(Environment.NewLine);

            switch (wlItem.Type)
            {
                case WorkListItemType.ToCreate:
                    // In preview mode the DatabaseCreator is asked only to return the statement
                    // text, and that text is appended to the result.
                    sbResult.Append(dbc.AddMetadataColumn(mt, source, previewOnly ));
                    handled = false;  // make sure we LeafFirst
                    goto case WorkListItemType.Equal;

                case WorkListItemType.ToChange:
                case WorkListItemType.ToFixWarning:
                case WorkListItemType.ToFixError:
                    sbResult.Append(dbc.AlterMetadataColumn(mt, source, target, previewOnly));
                    handled = false;  // make sure we LeafFirst
                    goto case WorkListItemType.Equal;

                // Deletes emit nothing in this pass. They are dropped in the second pass, after
                // creates and alters have been written.
                case WorkListItemType.Equal:
                case WorkListItemType.ToDelete:
                    sbResult.Append(Environment.NewLine);
                    break;

                default:
                    throw new NotImplementedException(wlItem.Type.ToString() + " not yet handled: " + sc.ToString() + " : " + wlItem.Type);
            }

            return handled;
        }


        /// <summary>
        /// Second pass for delete-only.
        /// </summary>
        /// <param name="pass">Second pass.</param>
        /// <param name="wlItem">The WorkList item.</param>
        /// <param name="previewOnly">Update the database or simply record the work performed.</param>
        /// <param name="context">Contains common stuff that was factored out!</param>
        /// <returns>Is handled.</returns>
        protected override bool DoWorkPassSecond(
            WorkPass pass,
            WorkListItem wlItem,
            bool previewOnly,
            MyWorkListContext context,
            ref StringBuilder sbResult)
        {
            // Mirrors the first pass. Only ToDelete emits SQL here, and create or change items
            // return false to report that this pass did not handle them.
            bool handled = true;

            IDataObject dataObject = wlItem.GetEitherDataObjectReference();
            MetadataColumn comparedSC = (MetadataColumn)dataObject;

            MetadataColumnData source = (MetadataColumnData)wlItem.Source;
            MetadataColumnData target = (MetadataColumnData)wlItem.Target;

            sbResult.Append(Environment.NewLine + "-- *** MetadataColumn: " + comparedSC.columnName + Environment.NewLine);

            MetadataTable parentTable = (MetadataTable)wlItem.Parent.GetEitherDataObjectReference();
            DbProviderSpecifics provider = context.Provider;
            DatabaseCreator dbc = provider.DatabaseCreator;

            sbResult.Append(Environment.NewLine);

            switch (wlItem.Type)
            {
                case WorkListItemType.ToCreate:
                    handled = false;
                    goto case WorkListItemType.Equal;

                case WorkListItemType.ToChange:
                case WorkListItemType.ToFixWarning:
                case WorkListItemType.ToFixError:
                    handled = false;
                    goto case WorkListItemType.Equal;

                case WorkListItemType.ToDelete:
                    // The drop uses the target column, and the parent table is looked up the same
                    // way as in the first pass.
                    sbResult.Append(dbc.DropMetadataColumn(parentTable, target, previewOnly));
                    goto case WorkListItemType.Equal;

                case WorkListItemType.Equal:
                    sbResult.Append(Environment.NewLine);
                    break;

                default:
                    throw new NotImplementedException(wlItem.Type.ToString() + " not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
            }

            return handled;
        }
        #endregion
    }




    /// <summary>
    /// Auto-increment setting stored as a child of a numeric column. Only a seed and step of 1/1
    /// pass Permitted.
    /// </summary>
    [Serializable]
    public class MetadataAutoIncrement : MetadataCommon
    {
        /// <summary>
        /// Serialized as an XML attribute, as is step. Both are compared by CompareProperties.
        /// </summary>
        [ XmlAttribute ]
        public long seed;

        [ XmlAttribute ]
        public long step;

        public override string TypeAndIdentifier
        {
            get
            {
                return "AutoIncrement";
            }
        }

        public override string PropertiesSummary
        {
            get
            {
                return " autoincr(" + seed + "/" + step + ")";
            }
        }

        /// <summary>
        /// The default is seed 1 and step 1, the only combination Permitted accepts.
        /// </summary>
        public MetadataAutoIncrement()
            : this(1, 1)
        {
        }

        /// <summary>
        /// An unsupported seed or step does not stop construction. The problem is only written to
        /// the console, and the object is refused later when IsChangePermitted calls Permitted.
        /// </summary>
        public MetadataAutoIncrement(long seed, long step)
        {
            this.seed = seed;
            this.step = step;
            string explanation = null;

            // assert availability
            if (!this.Permitted(ref explanation))
                Console.WriteLine("Unsupported " + this.ToString() + ": " + explanation);
        }

        /// <summary>
        /// Does not call the base. Any difference in seed or step makes the item ToChange, for
        /// example 1/1 against 1/2.
        /// </summary>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            WorkListItemType type = WorkListItemType.Equal;
            MetadataAutoIncrement otherAutoIncrement = (MetadataAutoIncrement) otherDataObject;

            if (this.seed != otherAutoIncrement.seed || this.step != otherAutoIncrement.step)
                type = WorkListItemType.ToChange;

            return type;
        }

        /// <summary>
        /// Example: seed 100 and step 1 fails and sets the explanation. The 1/1 instance built for
        /// the message passes its own check, so the constructor does not recurse further.
        /// </summary>
        public bool Permitted(ref string explanation)
        {
            bool result = (this.seed == 1 && this.step == 1);

            if (!result)
                explanation = "We only support " + (new MetadataAutoIncrement(1, 1)).ToString();

            return result;
        }


    }

    #region Column-Specific Types

    /// <summary>
    /// Numeric column restricted to Byte, Int32, Int64 and Decimal. Only Decimal carries an
    /// explicit precision and scale. The other types get precision from Metadata constants and
    /// scale 0.
    /// </summary>
    [Serializable]
    public class MetadataColumnNumeric : MetadataColumnData
    {
        [XmlIgnore]
        public ushort precisionRadix = 10;

        public ushort precision;
        public ushort scale;
        public MetadataAutoIncrement autoIncrement;

        public MetadataColumnNumeric()
        {
        }
        /// <summary>
        /// Decimal-only constructor. Both precision and scale come from the caller, such as 18 and
        /// 2.
        /// </summary>
        public MetadataColumnNumeric(string columnName, Metadata metadata, DbType dataType, ushort precision, ushort scale)
                  : base(columnName, metadata)
        {
            if (dataType != DbType.Decimal)
                throw new ApplicationException("Use this constructor for DbType.Decimal only. Column: " + columnName + ", " + dataType);

            AssertDataType(dataType);
            this.dataType = dataType;
            this.scale = scale;
            this.precision = precision;
        }

        /// <summary>
        /// Constructor for the integer types. Decimal is rejected, and precision is set from the
        /// type so that matching types always have matching precision.
        /// </summary>
        public MetadataColumnNumeric(string columnName, Metadata metadata, DbType dataType)
                  : base(columnName, metadata)
        {
            if (dataType == DbType.Decimal)
                throw new ApplicationException("Do not use this constructor for DbType.Decimal. Column: " + columnName + ", " + dataType);

            AssertDataType(dataType);
            this.dataType = dataType;

            this.scale = 0;
            switch (dataType)
            {
                case DbType.Byte:
                    this.precision = Metadata.PrecisionByte;
                    break;

                case DbType.Int32:
                    this.precision = Metadata.PrecisionInt32;
                    break;

                case DbType.Int64:
                    this.precision = Metadata.PrecisionInt64;
                    break;

                // Reached when AssertDataType lets an unsupported type through in debug mode. For
                // example, Int16 ends here with precision and scale still 0, so the message shows
                // "(0/0)".
                default:
                    throw new ApplicationException("Unexpected datatype: " + dataType + " " + GroupNumbers(this.precision, this.scale));
            }
        }


        /// <summary>
        /// Adds the auto-increment setting after the base children, including any default
        /// constraint, so it gets its own work-list item that TakeOverChildChanges can judge.
        /// </summary>
        protected override List<IDataObject> GetChildrenFirstPass()
        {
            List<IDataObject> children = base.GetChildrenFirstPass();

            if (children == null)
                children = new List<IDataObject>();

            if (this.autoIncrement != null)
                children.Add(this.autoIncrement);
            
            return children;
        }
        
        #region Command-Line Reports

        /// <summary>
        /// Appends precision/scale and any auto-increment text to the base summary. Example:
        /// "Int32, null (10/0) autoincr(1/1)" for a nullable identity column with precision 10.
        /// </summary>
        public override string PropertiesSummary
        {
            get
            {
                string autoresult = null;
                if (this.autoIncrement != null)
                    autoresult = this.autoIncrement.PropertiesSummary;

                return base.PropertiesSummary + " (" + this.precision + "/" + this.scale + ")" + autoresult;
            }
        }

        private void AssertPrecision(string columnName, ushort actual, ushort expected)
        {
            AssertColumnParameterMatch("Precision", columnName, actual, expected);
        }

        private void AssertScale(string columnName, ushort actual, ushort expected)
        {
            AssertColumnParameterMatch("Scale", columnName, actual, expected);
        }

        private void AssertColumnParameterMatch(
            string parameterName,
            string columnName, ushort actual, ushort expected)
        {
            bool match = (actual == expected);
        }

        #endregion

        public override DataColumn GetSchema()
        {
            DataColumn column = base.GetSchema();

            return column;
        }

        /// <summary>
        /// Formats two numbers in parentheses. For example, 18, 2 and '/' gives "(18/2)".
        /// </summary>
        private string GroupNumbers(ushort left, ushort right, char separator)
        {
            string temp = "(" + left + separator + right + ")";
            return temp;
        }

        private string GroupNumbers(ushort left, ushort right)
        {
            char slash = '/';
            return GroupNumbers(left, right, slash);
        }

        /// <summary>
        /// Accepts Byte, Decimal, Int32 and Int64. Int16, SByte and the unsigned types throw unless
        /// metadata is in debug mode. Any other type always throws.
        /// </summary>
        protected void AssertDataType(DbType dataType)
        {
            string temp;

            switch (dataType)
            {
                case DbType.Int16:
                case DbType.SByte:
                case DbType.UInt16:
                case DbType.UInt32:
                case DbType.UInt64:
                    temp = "MetadataColumnNumeric: Datatype not supported: " + dataType;
                    // In debug mode the unsupported type passes without an exception, so the
                    // caller continues with it.
                    if (this.metadata != null && this.metadata.DebugMode)
                    {
                        temp += Environment.NewLine + "This can be caused by using a not fully compatible metadata file." +
                                Environment.NewLine + Environment.NewLine + "** Click Ignore to continue. **";
                    }
                    else
                        throw new ApplicationException(temp);
                    break;

                case DbType.Byte:
                case DbType.Decimal:
                case DbType.Int32:
                case DbType.Int64:
                    // permitted datatypes
                    break;

                // Types outside the numeric family, such as DbType.Double, land here regardless of
                // mode.
                default:
                    throw new Exception("MetadataColumnNumeric: Datatype not expected: " + dataType);
            }
        }

        /// <summary>
        /// Compare properties of this Column with that of a corresponding Source Column.
        /// </summary>
        /// <param name="otherDataObject">Source of comparison.</param>
        /// <returns></returns>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            // When types and nullability match, precision or scale may still differ. Only Decimal
            // turns that into ToChange. For integer types precision is fixed by the constructor,
            // so a mismatch throws instead.
            WorkListItemType type = base.CompareProperties(otherDataObject);

            if (type == WorkListItemType.Equal)
            {
                MetadataColumnNumeric oc = (MetadataColumnNumeric) otherDataObject;
                if (this.precision != oc.precision || this.scale != oc.scale)
                {
                    if (this.DataType == DbType.Decimal)
                    {
                        type = WorkListItemType.ToChange;
                    }
                    else
                    {
                        throw new ApplicationException
                            ("Internal error!" + Environment.NewLine
                            +
                             this.dataType + GroupNumbers(this.precision, this.scale)
                            + Environment.NewLine
                            +
                             oc.dataType + GroupNumbers(oc.precision, oc.scale)
                            );
                    }
                }
            }

            return type;
        }



        #region Comparing Structures / Performing Updates of Schema

        /// <summary>
        /// Check if default value can be set.
        /// </summary>
        /// <param name="targetInput"></param>
        /// <param name="explanation"></param>
        /// <returns></returns>
        public override bool IsChangePermittedDefaultValueSet(MetadataColumnData targetInput, ref string explanation)
        {
            // Refuses a default value on a column with an auto-increment setting. The base result
            // is checked first.
            bool permitted = base.IsChangePermittedDefaultValueSet(targetInput, ref explanation);

            if (permitted)
            {
                // Explanation from MS.
                // DEFAULT definitions cannot be added to columns that have a timestamp data type,
                // an IDENTITY property, a default definition or are bound to a default object.
                explanation = string.Format("DEFAULT definitions cannot be added to columns that have a timestamp data type, an IDENTITY property ({0}.{1})", this.table.tableName, this.columnName);
                permitted &= this.autoIncrement == null;
            }

            return permitted;
        }

        /// <summary>
        /// Checks whether the source column can be altered to match the target column.
        /// </summary>
        /// <param name="targetInput"></param>
        /// <returns></returns>
        protected override bool IsChangePermittedColumn(MetadataColumnData targetInput, ref string explanation)
        {
            // delta stays at -1 (refused) unless a rule below raises it to 0 or 1. The result is
            // permitted exactly when delta is 0 or more.
            bool permitted = false;
            MetadataColumnNumeric target = (MetadataColumnNumeric) targetInput;
            MetadataColumnNumeric source = this;

            int delta = -1;  // >=0 Permitted...

            // Both types are checked again, so an unexpected type throws here instead of falling
            // through the rules.
            AssertDataType(source.dataType);
            AssertDataType(target.dataType);

            // For the same type, only precision is compared. Decimal(18,2) to Decimal(18,4) gives
            // delta 0 and is permitted, while Decimal(18,2) to Decimal(20,2) stays at -1 and is
            // refused.
            if (source.dataType == target.dataType)
            {
                if (source.precision == target.precision)
                    delta = 0;
                //else shortening of columns is not permitted
            }
            else
            {
                // Rules for different types: a Byte target is permitted from an Int32 or Int64
                // source, and an Int32 target from an Int64 source. A Decimal target is permitted
                // when the source precision is at least the target's. Every other pairing stays
                // refused.
                switch (target.dataType)
                {
                    case DbType.Byte:
                        switch (source.dataType)
                        {
                            case DbType.Int32:
                            case DbType.Int64:
                                delta = 1;
                                break;
                        }
                        break;

                    case DbType.Int32:
                        switch (source.dataType)
                        {
                            case DbType.Int64:
                                delta = 1;
                                break;
                        }
                        break;

                    case DbType.Int64:
                        switch (source.dataType)
                        {
                            case DbType.Int64:
                                delta = 0;
                                break;

                        }
                        break;

                    case DbType.Decimal:
                        if (source.precision >= target.precision)
                        {
                            delta = 1;
                        }
                        break;

                    // Reached only for a target type that passed AssertDataType in debug mode,
                    // such as Int16.
                    default:
                        throw new Exception("IsChangePermittedColumn: Datatype not yet handled: " + target.dataType.ToString());
                }
            }

            permitted = (delta >= 0);

            if (!permitted)
                explanation = "Shortening of columns is not permitted.";

            return permitted;
        }
        #endregion
 
        /// <summary>
        /// Restrict changing auto increment properties.
        /// </summary>
        /// <param name="wliChild"></param>
        /// <returns></returns>
        public override bool TakeOverChildChanges(WorkListItem wliChild)
        {
            // Handles changes to a numeric column's auto-increment child. A refused child and its
            // non-Equal parent are both marked not permitted and disabled. The return value tells
            // the caller whether this method dealt with the child.
            bool tookOverChanges = false;

            IDataObject sc = wliChild.GetEitherDataObjectReference();

            // Only auto-increment children are judged here. For any other child the method returns
            // false.
            if (sc is MetadataAutoIncrement)
            {
                bool permitted = true;
                WorkListItem wliParent = wliChild.Parent;

                switch (wliChild.Type)
                {
                    // Creating an auto-increment setting is allowed only together with creating
                    // its column.
                    case WorkListItemType.ToCreate:
                        // Can't create an autoincrement column yet.
                        if (wliParent.Type != WorkListItemType.ToCreate)
                            permitted = false;
                        break;

                    case WorkListItemType.ToChange:
                        // Can't change an exisitng autoincrement column yet.
                        permitted = false;
                        break;

                    // Deleting an auto-increment setting is allowed only when its column is
                    // deleted too.
                    case WorkListItemType.ToDelete:
                        // Can't delete an autoincrement column yet.
                        if (wliParent.Type != WorkListItemType.ToDelete)
                            permitted = false;
                        break;

                    // Placing default before the Equal case does not change which case runs. Any
                    // type other than the four listed, such as ToFixWarning, throws.
                    default:
                        throw new ApplicationException("not yet impl.");

                    case WorkListItemType.Equal:
                        break;
                }

                // A refused child is switched off. The parent column is switched off too unless it
                // is Equal, so its change cannot run without the child.
                if (!permitted)
                {
                    wliChild.PermittedWLItem = false;
                    wliChild.EnabledWLItem = false;

                    if (wliParent.Type != WorkListItemType.Equal)
                    {
                        wliParent.PermittedWLItem = false;
                        wliParent.EnabledWLItem = false;
                    }

                    tookOverChanges = true;
                }
            }

            return tookOverChanges;
        }
    }

    /// <summary>
    /// Date/time column accepting Date, DateTime, Time, DateTime2 and DateTimeOffset. A change is
    /// permitted only when the exact DbType stays the same.
    /// </summary>
    [Serializable]
    public class MetadataColumnDateTime : MetadataColumnData
    {
        [XmlIgnore]
        public ushort yearPrecision = 4;

        public MetadataColumnDateTime()
            : base()
        {
        }
        public MetadataColumnDateTime(
              string columnName, Metadata metadata,
              DbType dataType)
              : base(columnName, metadata)
        {
            AssertDataType(dataType);
            this.dataType = dataType;
        }

        /// <summary>
        /// Any DbType outside the date/time group throws at construction.
        /// </summary>
        protected void AssertDataType(DbType dataType)
        {
            switch (dataType)
            {
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    break;
                default:
                    throw new Exception("MetadataColumnDateTime: Datatype not expected: " + dataType);
            }
        }

        /// <summary>
        /// Adds nothing to the base comparison, so only data type and nullability decide the
        /// result.
        /// </summary>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            WorkListItemType type = base.CompareProperties(otherDataObject);

            return type;
        }

        /// <summary>
        /// Example: DateTime to DateTime2 is refused with an explanation naming both types.
        /// Same-type changes, such as nullability only, pass.
        /// </summary>
        protected override bool IsChangePermittedColumn(MetadataColumnData targetInput, ref string explanation)
        {
            bool permitted = true;
            MetadataColumnDateTime target = (MetadataColumnDateTime) targetInput;
            MetadataColumnDateTime source = this;

            if (source.dataType != target.dataType)
            {
                permitted = false;
                explanation = "Differing column types; source is " + source.dataType + ", target is " + target.dataType;
            }

            return permitted;
        }
    }

    #region Boolean

    /// <summary>
    /// Boolean column. The named constructor sets DbType.Boolean, while the parameterless one
    /// leaves dataType at default(DbType).
    /// </summary>
    [Serializable]
    public class MetadataColumnBit : MetadataColumnData
    {
        public MetadataColumnBit()
            : base()
        {
        }
        public MetadataColumnBit(string columnName, Metadata metadata)
                  : base(columnName, metadata)
        {
            this.dataType = DbType.Boolean;
        }
    }

    /// <summary>
    /// Subclass with only a parameterless constructor, so dataType starts at default(DbType).
    /// </summary>
    public class MetadataColumnBitField : MetadataColumnBit
    {
        public MetadataColumnBitField()
            : base()
        {
        }
    }

    #endregion

    /// <summary>
    /// String column. Exactly one of fixedLength and maxLength is nonzero, and it chooses
    /// DbType.StringFixedLength or DbType.String.
    /// </summary>
    [Serializable]
    public class MetadataColumnText : MetadataColumnData
    {
        public uint fixedLength;
        public uint maxLength;

        public MetadataColumnText()
            : base()
        {
        }
        /// <summary>
        /// Rejects both lengths nonzero and both lengths zero. Example: (10, 0) is fixed-length 10,
        /// (0, 255) is variable up to 255, and (10, 255) throws.
        /// </summary>
        public MetadataColumnText(string columnName, Metadata metadata, uint fixedLength, uint maxLength)
                  : base(columnName, metadata)
        {
            this.fixedLength = fixedLength;
            this.maxLength = maxLength;

            if (fixedLength != 0 && maxLength != 0)
            {
                throw new ArgumentException("MetadataColumnText(" + columnName + ", " + fixedLength + ", " + maxLength + ")");
            }
            if (fixedLength == 0 && maxLength == 0)
            {
                throw new ArgumentException("MetadataColumnText(" + columnName + ", " + fixedLength + ", " + maxLength + ")");
            }

            // fixedLength wins when set. Otherwise maxLength is known to be nonzero after the
            // checks above.
            if (this.fixedLength != 0)
                this.dataType = DbType.StringFixedLength;
            else if (this.maxLength != 0)
                this.dataType = DbType.String;
        }

        /// <summary>
        /// Fixed-length shortcut that passes maxLength 0. A fixedLength of 0 therefore throws in
        /// the main constructor.
        /// </summary>
        public MetadataColumnText(string columnName, Metadata metadata, uint fixedLength)
                  : this(columnName, metadata, fixedLength, 0)
        {
        }

        #region Command-Line Reports

        /// <summary>
        /// Returns whichever length is nonzero. If both are nonzero, the result is 0.
        /// </summary>
        public uint Length
        {
            get
            {
                uint length = 0;
                if (this.fixedLength == 0)
                    length = this.maxLength;
                else if (this.maxLength == 0)
                    length = this.fixedLength;

                return length;
            }
        }

        public override string PropertiesSummary
        {
            get
            {
                return base.PropertiesSummary + " (" + this.Length + ")";
            }
        }

        #endregion

        #region Comparing Structures / Performing Updates of Schema

        /// <summary>
        /// Compare properties of this Column with that of a corresponding Source Column.
        /// </summary>
        /// <param name="otherDataObject">Source of comparison.</param>
        /// <returns></returns>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            // A length difference is checked only when the base found the type and nullability
            // equal. Switching between fixed and variable length already differs in DbType.
            WorkListItemType type = base.CompareProperties(otherDataObject);

            if (type == WorkListItemType.Equal)
            {
                MetadataColumnText oc = (MetadataColumnText) otherDataObject;
                if (this.fixedLength != oc.fixedLength || this.maxLength != oc.maxLength)
                    type = WorkListItemType.ToChange;
            }

            return type;
        }

        public override DataColumn GetSchema()
        {
            DataColumn column = base.GetSchema();
            // Uses the nonzero length as the DataColumn's MaxLength. The uint is cast to int.
            column.MaxLength = (int) this.Length;
            return column;
        }

        /// <summary>
        /// Checks whether the source column can be altered to match the target column.
        /// </summary>
        /// <param name="targetInput"></param>
        /// <returns></returns>
        protected override bool IsChangePermittedColumn(MetadataColumnData targetInput, ref string explanation)
        {
            // Same DbType is required. The length may then stay the same or grow, measured on
            // fixedLength or maxLength according to the type.
            bool permitted;
            MetadataColumnText target = (MetadataColumnText) targetInput;
            MetadataColumnText source = this;

            if (source.dataType != target.dataType)
            {
                permitted = false;
                explanation = "Differing column types; source is " + source.dataType + ", target is " + target.dataType;
            }
            else
            {
                int delta;
                switch (source.dataType)
                {
                    case DbType.StringFixedLength:
                        // The uint subtraction wraps when the target is longer. In the default
                        // unchecked context the cast back to int restores the sign: source 50 and
                        // target 100 give -50, which is refused.
                        delta = (int) (source.fixedLength - target.fixedLength);
                        break;

                    case DbType.String:
                        delta = (int) (source.maxLength - target.maxLength);
                        break;

                    default:
                        throw new ArgumentException("MetadataColumnText: " + source + ", " + target);
                }

                permitted = (delta >= 0);
                if (!permitted)
                    explanation = "Shortening of columns is not permitted.";
            }

            return permitted;
        }
        #endregion
    }
    /// <summary>
    /// Binary column with either a fixed or a variable length. Comparisons require exactly one of
    /// the two lengths to be nonzero.
    /// </summary>
    [Serializable]
    public class MetadataColumnBinary : MetadataColumnData
    {
        public uint fixedLength;
        public uint maxLength;

        public MetadataColumnBinary()
            : base()
        {
        }
        public MetadataColumnBinary(string columnName, Metadata metadata, uint fixedLength, uint maxLength)
                  : base(columnName, metadata)
        {
            // Only the both-nonzero case is rejected here. Both lengths zero is rejected later by
            // AssertConsistency during comparison.
            if (fixedLength != 0 && maxLength != 0)   throw new ArgumentException("MetadataColumnBinary(" + columnName + ", " + fixedLength + ", " + maxLength + ")");

            this.fixedLength = fixedLength;
            this.maxLength = maxLength;

            // Stored as DbType.Byte. GetSchema replaces the resulting .NET type with byte[] so the
            // DataColumn holds whole binary values.
            this.dataType = DbType.Byte;
        }

        /// <summary>
        /// Variable-length shortcut that passes fixedLength 0.
        /// </summary>
        public MetadataColumnBinary(string columnName, Metadata metadata, uint maxLength)
                  : this(columnName, metadata, 0, maxLength)
        {
        }

        public override DataColumn GetSchema()
        {
            DataColumn column = base.GetSchema();
            column.DataType = typeof(byte[]);
            return column;
        }

        #region Command-Line Reports

        /// <summary>
        /// Uses the same nonzero-length choice as the text column's Length. For example, maxLength
        /// 8000 gives " (8000)".
        /// </summary>
        public override string PropertiesSummary
        {
            get
            {
                uint length = 0;
                if (this.fixedLength == 0)
                    length = this.maxLength;
                else if (this.maxLength == 0)
                    length = this.fixedLength;

                return base.PropertiesSummary + " (" + length + ")";
            }
        }

        #endregion

        #region Comparing Structures / Performing Updates of Schema

        /// <summary>
        /// Compare properties of this Column with that of a corresponding Source Column.
        /// </summary>
        /// <param name="otherDataObject">Source of comparison.</param>
        /// <returns></returns>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            WorkListItemType type = base.CompareProperties(otherDataObject);

            if (type == WorkListItemType.Equal)
            {
                MetadataColumnBinary oc = (MetadataColumnBinary) otherDataObject;
                
                // Both columns must have exactly one nonzero length before the lengths are
                // compared, otherwise an exception is thrown.
                AssertConsistency(this);
                AssertConsistency(oc);

                if (this.fixedLength != oc.fixedLength || this.maxLength != oc.maxLength)
                    type = WorkListItemType.ToChange;
            }

            return type;
        }


        /// <summary>
        /// True when both columns are variable-length (fixedLength 0) or both are fixed-length
        /// (maxLength 0). A fixed/variable mix is refused with an explanation.
        /// </summary>
        private bool SameSubType(
            MetadataColumnBinary columnSource,
            MetadataColumnBinary columnTarget,
            ref string explanation)
        {
            bool Permitted = false;

            AssertConsistency(columnSource);
            AssertConsistency(columnTarget);

            // both variable len or both fixed len
            if (columnSource.fixedLength == 0 && columnTarget.fixedLength == 0)
                // variable/variable
                Permitted = true;
            else if (columnSource.maxLength == 0 && columnTarget.maxLength == 0)
                // fixed/fixed
                Permitted = true;
            // else mismatch

            if (!Permitted)
                explanation = "Mismatch regarding binary column with fixed versus variable length.";

            return Permitted;
        }

        /// <summary>
        /// Throws when both lengths are zero or both are nonzero. For example, (0, 0) and (16, 100)
        /// both fail.
        /// </summary>
        public void AssertConsistency(MetadataColumnBinary column)
        {
            if ((column.fixedLength == 0 && column.maxLength == 0) ||
                (column.fixedLength != 0 && column.maxLength != 0))
                throw new Exception("Inconsistency in MetadataColumnBinary: " + column.ToString());
        }

        /// <summary>
        /// Checks whether the source column can be altered to match the target column.
        /// </summary>
        /// <param name="targetInput"></param>
        /// <returns></returns>
        protected override bool IsChangePermittedColumn(MetadataColumnData targetInput, ref string explanation)
        {
            bool permitted;
            MetadataColumnBinary target = (MetadataColumnBinary) targetInput;
            MetadataColumnBinary source = this;

            // Assigns and tests in one step. The length check runs only when both columns share a
            // subtype, and it measures delta on the length that subtype uses.
            if (permitted = SameSubType(source, target, ref explanation))
            {
                int delta = 0;
                if (source.fixedLength == 0)
                    delta = (int) (source.maxLength - target.maxLength);
                else if (source.maxLength == 0)
                    delta = (int) (source.fixedLength - target.fixedLength);

                permitted = (delta >= 0);
                if (!permitted)
                    explanation = "Shortening of columns is not permitted.";
            }

            return permitted;
        }
        #endregion
    }
    #endregion

    #region Column metadata problems and designated types.

    /// <summary>
    /// Column that carries only a MetadataInternalError problem and no data type. It is used when
    /// the provider's datatype could not be mapped.
    /// </summary>
    [Serializable]
    public class MetadataColumnInternalError : MetadataColumn
    {
        public MetadataColumnInternalError()
        {
        }

        public MetadataColumnInternalError(Metadata metadata, string providerDataType, string recommendedDataType)
        {
            problem = new MetadataInternalError(metadata, providerDataType, recommendedDataType);
        }

        #region Command-Line Reports

        public override string PropertiesSummary
        {
            get
            {
                // The summary is entirely the problem's text, so the parameterless constructor
                // leaves nothing to report until problem is assigned.
                return problem.PropertiesSummary;
            }
        }
        #endregion
    }

    #endregion

    #region problem

    /// <summary>
    /// Base for column datatype problems. The severity and message are shown through
    /// MetadataColumn.GetSeverityMessage, and constructing one counts it on the root status.
    /// </summary>
    [Serializable]
    public abstract class MetadataProblem
    {
        [XmlAttribute]
        public Metadata.MetadataStatusSeverity severity;
        public string providerDataType;
        public string recommendedDataType;
        public string message;

        public string PropertiesSummary
        {
            get
            {
                // The message is wrapped between "<<< " and ">>>" on its own line, so it stands
                // out when appended to a column summary.
                return Environment.NewLine + "<<< " + MetadataColumn.GetSeverityMessage(this.severity, this.providerDataType, this.recommendedDataType, this.message) + ">>>" + Environment.NewLine;
            }
        }

        public MetadataProblem()
        {
        }

        /// <summary>
        /// Increments the root status counter for this severity when metadata, its Root and the
        /// status all exist. Each constructed problem therefore counts once. The parameterless
        /// constructor does not count.
        /// </summary>
        public MetadataProblem(Metadata.MetadataStatusSeverity severity, Metadata metadata, string providerDataType, string recommendedDataType)
        {
            this.severity = severity;
            if (metadata != null)
                if (metadata.Root != null)
                    if (metadata.Root.status != null)
                        metadata.Root.status.Increment(this.severity);

            this.providerDataType = providerDataType;
            this.recommendedDataType = recommendedDataType;
        }
    }

    [Serializable]
    public class MetadataDeprecated : MetadataProblem
    {
        public MetadataDeprecated()
            : base()
        {
        }


        public MetadataDeprecated(Metadata metadata, string providerDataType, string recommendedDataType)
                  : base(Metadata.MetadataStatusSeverity.Warning, metadata, providerDataType, recommendedDataType)
        {
            // Deprecated datatypes are Warning severity, which makes HasWarning true on the owning
            // column.
            this.message = "This provider datatype has been deprecated.";
        }
    }

    [Serializable]
    public class MetadataNotSupported : MetadataProblem
    {
        public MetadataNotSupported()
            : base()
        {
        }

        public MetadataNotSupported(Metadata metadata, string providerDataType, string recommendedDataType)
                  : base(Metadata.MetadataStatusSeverity.Error, metadata, providerDataType, recommendedDataType)
        {
            // Unsupported datatypes are Error severity, which makes HasError true on the owning
            // column.
            this.message = "This provider datatype is not supported.";
        }
    }

    [Serializable]
    public class MetadataInternalError : MetadataProblem
    {
        public MetadataInternalError()
            : base()
        {
        }

        public MetadataInternalError(Metadata metadata, string providerDataType, string recommendedDataType)
                  : base(Metadata.MetadataStatusSeverity.InternalError, metadata, providerDataType, recommendedDataType)
        {
            // Internal errors use their own severity, and neither HasWarning nor HasError on a
            // data column reports them.
            this.message = "INTERNAL ERROR!";
        }
    }
    #endregion
}
