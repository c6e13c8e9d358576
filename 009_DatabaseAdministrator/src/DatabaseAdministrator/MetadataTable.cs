/*
 * Models a database table's schema: columns, search indexes, a primary key, unique constraints and
 * foreign-key constraints, serialized to XML with schema and name as attributes. As a worklist
 * data object it offers its children in two passes. Columns, indexes, primary and unique keys come
 * in the first pass and foreign keys in the second. Tables are compared only by identity, deletion
 * is refused, and the first pass scripts a creation through the provider. GetSchema turns the
 * model into an ADO.NET DataTable. AddPrimaryKey and AddUniqueConstraint each build a constraint
 * together with a matching search index. A TableData companion is created lazily and never
 * serialized.
 */
using System;
using System.Xml.Serialization;

using static DatabaseAdministrator.Metadata;
using WorkList;

using System.Data;
using System.Collections.Generic;
using System.Text;

namespace DatabaseAdministrator
{

/// <summary>
/// Summary description for MetadataTable
/// </summary>
/// 
[Serializable]
public class
                    MetadataTable
             :
                    MetadataCommon
             ,       IComparable <MetadataTable>
{
    ////////////////////////////////////////////////////////////////////////////
    // member variables
    ////////////////////////////////////////////////////////////////////////////

    [XmlAttribute] public String                    schema;
    [XmlAttribute] public String                    tableName;

    /// <summary>
    /// Created by each constructor shown; the other collections may stay null until
    /// PrepareForXMLSerialization or a helper creates them.
    /// </summary>
    public List<MetadataColumn>                     columns;
    public List<Metadata.SearchIndex>               indexes;

    /// <summary>
    /// Holds at most one primary key, stored as a plain Constraint; AddPrimaryKey replaces whatever
    /// is here.
    /// </summary>
    public Metadata.Constraint                      primaryKey;
    public List<Metadata.ForeignKeyConstraint>      foreignKeyConstraints;
    public List<Metadata.Constraint>                uniqueConstraints;

    /// <summary>
    /// Kept out of binary serialization, and out of XML through the XmlIgnore property; rebuilt on
    /// demand by TableData.
    /// </summary>
    [NonSerialized] private TableData               m_tableData;


    public DatbaseObjectSpecification           TableSpecification
    {
        get
        {
            // A new specification object is built on every read from the current schema and name.
            return new DatbaseObjectSpecification(schema, tableName);
        }
    }

    public int                                  AddColumn
                                                    (
                                                    MetadataColumn      column
                                                    )
    {
        // The back-reference is set before insertion, so the column knows its table as soon as it
        // is added here.
        column.table = this;

        if  (columns == null) columns = new List<MetadataColumn>();

        columns.Add(column);

        // IndexOf returns the first occurrence, which for a newly added column is its new last
        // position, e.g. 0 for the first column of an empty table, unless the same instance was
        // already in the list.
        int                         result = columns.IndexOf(column);

        return result;
    }

    override protected List<IDataObject>            GetChildrenFirstPass()
    {
        // Children come in a fixed order: all columns, then indexes, then the primary key, then
        // unique constraints. Null collections are skipped, so the list may be empty but is never
        // null.
        List<IDataObject>               result = new List<IDataObject>();

        if  ((columns != null))
        {
            foreach (MetadataColumn eff in columns)
            {
                result.Add(eff);
            }
        }
        if  ((indexes != null))
        {
            foreach (Metadata.SearchIndex eff in indexes)
            {
                result.Add(eff);
            }
        }
        if  ((primaryKey != null))
        {
            result.Add(primaryKey);
        }
        if  ((uniqueConstraints != null))
        {
            foreach (Metadata.Constraint eff in uniqueConstraints)
            {
                result.Add(eff);
            }
        }

        return result;
    }

    override protected List<IDataObject>            GetChildrenSecondPass()
    {
        // Foreign keys are left out of the first pass and returned only here. The result is null
        // rather than an empty list when foreignKeyConstraints is null, while an empty list gives
        // an empty result.
        List<IDataObject>               result = null;

        if  ((foreignKeyConstraints != null))
        {
            result = new List<IDataObject>();

            foreach (Metadata.Constraint eff in foreignKeyConstraints)
            {
                result.Add(eff);
            }
        }

        return result;
    }

    //
    // constructors
    //

    public MetadataTable()
    {
        // The parameterless constructor, which XmlSerializer needs, guarantees a non-null column
        // list; the named constructors chain to it.
        columns = new List<MetadataColumn>();
    }

    public MetadataTable
                        (
                        String              schema,
                        String              tableName
                        )
        :
        this()
    {
        this.tableName = tableName;
        this.schema = schema;
    }

    public MetadataTable
                        (
                        DatbaseObjectSpecification  tableSpec
                        )
        :
        this()
    {
        this.tableName = tableSpec.name;
        this.schema = tableSpec.schema;
    }

    public DataTable                            GetSchema()
    {
        // The DataTable carries only the table name; the schema part of Identifier is not set on
        // it.
        DataTable              dtResult = new DataTable(this.tableName);

        // Every column must be a MetadataColumnData, since the foreach casts each element and
        // throws InvalidCastException otherwise. Columns go in before any key, because the primary
        // and unique key builders receive this populated table.
        foreach (MetadataColumnData mdColumn in columns)
        {
            DataColumn          dcColumn = mdColumn.GetSchema();

            dtResult.Columns.Add(dcColumn);
        }

        if  (primaryKey != null)
        {
            // The constraint resolves its key columns against dtResult and returns them for the
            // PrimaryKey property.
            dtResult.PrimaryKey = primaryKey.GetSchemaForPrimaryKey(dtResult);
        }

        if  (uniqueConstraints != null)
        {
            foreach (Metadata.Constraint constraint in uniqueConstraints)
            {
                // Each unique constraint is built against dtResult and added to its Constraints
                // collection after the primary key is in place.
                UniqueConstraint     ucConstraint = constraint.GetSchemaForUniqueConstraint(dtResult);

                dtResult.Constraints.Add(ucConstraint);
            }
        }

        return dtResult;
    }


    ////////////////////////////////////////////////////////////////////////////
    // member functions
    ////////////////////////////////////////////////////////////////////////////

    #region IMetadataShared

    override public String                      Identifier
    {
        get
        {
            // Schema and name joined by a dot, e.g. schema "sales" and name "Orders" give
            // "sales.Orders". This string is also the sort key used by CompareTo.
            return schema + "." + tableName;
        }
    }

    override public String                      TypeAndIdentifier
    {
        get
        {
            return "Table:" + Identifier;
        }
    }

    override public string                      PropertiesSummary
    {
        get
        {

            // The summary starts with the column count and the decorated TableData text. An index
            // section follows only when there is at least one index.
            string                              result = columns.Count + " Columns " + Environment.NewLine;
                                                result += this.TableData.ToStringDecorated();

            if  (indexes != null && indexes.Count > 0)
            {
                result = result + Environment.NewLine + "Indexes (" + indexes.Count + "):";

                foreach (Metadata.SearchIndex index in indexes)
                {
                    result = result + Environment.NewLine + " " + index.Identifier;
                }
            }

            // Counts 1 for a primary key plus the sizes of the foreign-key and unique lists; e.g.
            // a primary key, two foreign keys and one unique constraint give "Constraints (4):".
            int                             keyCount = (primaryKey == null) ? 0 : 1;

            if  (foreignKeyConstraints != null)
            {
                keyCount = keyCount + foreignKeyConstraints.Count;
            }

            if  (uniqueConstraints != null)
            {
                keyCount = keyCount + uniqueConstraints.Count;
            }

            if  (keyCount > 0)
            {
                result = result + " " + Environment.NewLine + Environment.NewLine + "Constraints (" + keyCount + "):";
            }

            // The listing order differs from the counting order: primary key, then unique
            // constraints, then foreign keys, one identifier per line.
            if  ((primaryKey != null))
            {
                result = result + Environment.NewLine + " " + primaryKey.Identifier;
            }

            if  ((uniqueConstraints != null))
            {
                foreach (Metadata.Constraint eff in uniqueConstraints)
                {
                    result = result + Environment.NewLine + " " + eff.Identifier;
                }
            }

            if  ((foreignKeyConstraints != null))
            {
                foreach (Metadata.Constraint eff in foreignKeyConstraints)
                {
                    result = result + Environment.NewLine + " " + eff.Identifier;
                }
            }

            return result;
        }
    }

    [XmlIgnore]
    public TableData                            TableData
    {
        get
        {
            // Created on first read and reused afterwards; since the field is not serialized, a
            // deserialized table builds a fresh one here.
            if (m_tableData == null)
            {
                m_tableData = new TableData(this);
            }

            return m_tableData;
        }
    }

    #endregion IMetadataShared

    #region IComparable

    /// <summary>
    /// Required for sorting
    /// </summary>
    /// 
    public int                          CompareTo(MetadataTable rhs)
    {
        // Sorts by Identifier using string.CompareTo, a culture-sensitive comparison under the
        // current culture.
        return Identifier.CompareTo(rhs.Identifier);
    }

    #endregion IComparable

    #region IWorklistComparison

        //
        // IWorklistCompareProperties
        //

        override public WorkListItemType    CompareProperties
                                                (
                                                IDataObject     otherDataObject
                                                )
        {
            MetadataTable               otherTable = (MetadataTable)otherDataObject;

            // Only identity is compared: Equal when Equals holds and IdDifferent otherwise. A
            // table never comes out as ToChange.
            WorkListItemType            result = WorkListItemType.WorkListItemTypeUnknown;

            if  (this.Equals(otherTable))
            {
                result = WorkListItemType.Equal;
            }
            else
            {
                result = WorkListItemType.IdDifferent;
            }

            return result;
        }

        override protected bool IsChangePermitted
                                            (
                                            IDataObject             otherDataObject,
                                            WorkListItem            wlItem,
                                            WorkListItemType        type,
                                            ref String              explanation
                                            )
        {
            // The table's own rule applies only after the base check succeeds.
            bool                        result = base.IsChangePermitted(otherDataObject, wlItem, type, ref explanation);

            if  (result)
            {
                switch  (type)
                {
                case WorkListItemType.Equal:
                    {
                        break;
                    }
                case WorkListItemType.ToChange:
                    {
                        break;
                    }
                case WorkListItemType.ToCreate:
                    {
                        break;
                    }
                case WorkListItemType.ToDelete:
                    {
                        // A delete request is refused, with a message appended to any explanation
                        // already present; the other handled types pass unchanged.
                        explanation = explanation + "Deletion of tables is not permitted.";

                        result = false;

                        break;
                    }
                default:
                    {
                        throw new System.NotImplementedException("IsChangePermitted: " + type);
                    }
                }
            }

            return  result;
        }

    //
    // Action methods in passes
    // 

        override protected bool     DoWorkPassFirst
                                        (
                                        WorkPass                pass,
                                        WorkListItem            wlItem,
                                        bool                    previewOnly,
                                        MyWorkListContext       context,
                                        ref StringBuilder       sbResult
                                        )
        {
            bool                            verbose = true;

            IDataObject                     eitherDataObject = wlItem.GetEitherDataObjectReference();
            MetadataTable                   eitherTable = (MetadataTable)eitherDataObject;
            MetadataTable                   effectiveTable = (MetadataTable)wlItem.Source;
            MetadataTable                   otherTable = (MetadataTable)wlItem.Target;

            DbProviderSpecifics             providerSpecifics = context.Provider;
            DatabaseCreator                 databaseCreator = providerSpecifics.DatabaseCreator;

            sbResult.Append(Environment.NewLine);

            switch  (wlItem.Type)
            {
            // Only creation produces a script: the provider's CreateDatabaseTable generates the
            // whole table from the Source object.
            case WorkListItemType.ToCreate:
                {
                    //
                    // SQL scripting for individual items
                    //

                    sbResult.Append
                        (
                        providerSpecifics.CreateDatabaseTable
                            (
                            effectiveTable,
                            previewOnly
                            )
                        );
                    // False after a creation script; Equal returns true.
                    verbose = false;

                    break;
                }
            // Deletion, IdDifferent, ToChange (which has no case of its own) and unknown types all
            // throw; deletion is also refused earlier by IsChangePermitted.
            case WorkListItemType.ToDelete:
            case WorkListItemType.IdDifferent:
            default:
                {
                    //
                    // error
                    //
                    throw new System.NotImplementedException("wlItem.Type not yet handled: " + eitherTable.ToString() + " : " + wlItem.Type);
                }
            // Equal writes only the surrounding blank lines.
            case WorkListItemType.Equal:
                {
                    break;
                }
            }

            sbResult.Append(Environment.NewLine);

            return verbose;
        }

        override protected bool     DoWorkPassSecond
                                        (
                                        WorkPass                pass,
                                        WorkListItem            wlItem,
                                        bool                    previewOnly,
                                        MyWorkListContext       context,
                                        ref StringBuilder       sbResult
                                        )
        {
            IDataObject                     eitherDataObject = wlItem.GetEitherDataObjectReference();
            MetadataTable                   eitherTable = (MetadataTable)eitherDataObject;

            // The second pass writes nothing for the table itself and reports true.
            return true;
        }

        /// <summary>
        /// Turns null collections into empty lists before writing, so the three lists are non-null
        /// afterwards; the primary key is left as it is and may still be absent.
        /// </summary>
        public override void PrepareForXMLSerialization()
        {
            if (indexes == null)
            {
                indexes = new List<Metadata.SearchIndex>();
            }
            if (foreignKeyConstraints == null)
            {
                foreignKeyConstraints = new List<Metadata.ForeignKeyConstraint>();
            }
            if (uniqueConstraints == null)
            {
                uniqueConstraints = new List<Metadata.Constraint>();
            }
        }

    #endregion IWorklistComparison

        //
        // Summaries
        //

        override protected StringBuilder    GetMetadataInfo
                                                (
                                                MetadataCommon            metadataItem
                                                )
        {
            // Extends the common description with a space and the decorated TableData text; the
            // public overload below applies this to the table itself.
            StringBuilder                   sb = GetMetadataInfoDefault(metadataItem);

                                            sb.Append(" ");
                                            sb.Append(this.TableData.ToStringDecorated());
            return                          sb;
        }

        public String                       GetMetadataInfo()
        {
            StringBuilder                       sb = GetMetadataInfo(this);

            return                              sb.ToString();
        }

        public static Metadata.Constraint       AddPrimaryKey
                                                    (
                                                    MetadataTable       tbParent,
                                                    string              constraintSchema,
                                                    string              constraintName
                                                    )
        {
            // Only the first column becomes the key; a table with no columns makes this indexer
            // throw ArgumentOutOfRangeException.
            string                              columnName = tbParent.columns[0].columnName;

                                                // Create the Constraint

            Metadata.Constraint                 primaryConstraint
                                                    = new Metadata.Constraint
                                                            (
                                                            Metadata.MetadataConstraintType.PrimaryKey,
                                                            constraintSchema,
                                                            constraintName,
                                                            null
                                                            );

                                                // Create the column associated with the constraint

            int                                 o = DbMetadataSpecifics.SearchIndexColumnStartingOrdinal;
            // The single key column takes SearchIndexColumnStartingOrdinal as its position.
            Metadata.ConstraintColumn           constraintColumn = new Metadata.ConstraintColumn(o, columnName);

            primaryConstraint.columns.Add(constraintColumn);

            // Any existing primary key is replaced, while the index below is appended to the index
            // list.
            tbParent.primaryKey = primaryConstraint;

            // A search index named after the constraint is built over the same column and added to
            // the table's index list, which is created if null.
            Metadata.SearchIndex                searchIndex = Metadata.SearchIndex.BuildMetadataSearchIndex(constraintName, true, columnName);

            if  (tbParent.indexes == null)
            {
                tbParent.indexes = new List<Metadata.SearchIndex>();
            }

            tbParent.indexes.Add(searchIndex);

            return primaryConstraint;
        }

        public static Metadata.Constraint       AddUniqueConstraint
                                                    (
                                                    MetadataTable       mdTable,
                                                    string              constraintSchema,
                                                    string              constraintName,
                                                    string              columnName
                                                    )
        {
            // Wraps the single column name in a one-element list and delegates to the list
            // overload.
            List<string>                columnNames = new List<string>();

            columnNames.Add(columnName);

            return AddUniqueConstraint(mdTable, constraintSchema, constraintName, columnNames);

        }

        public static Metadata.Constraint       AddUniqueConstraint
                                                    (
                                                    MetadataTable       mdTable,
                                                    string              constraintSchema,
                                                    string              constraintName,
                                                    List<string>        columnNames
                                                    )
        {
                                                // Create the Constraint

            Metadata.Constraint                 constraint
                                                    = new Metadata.Constraint
                                                            (
                                                            Metadata.MetadataConstraintType.UniqueConstraint,
                                                            constraintSchema,
                                                            constraintName,
                                                            null
                                                            );

                                                // Create the columns associated with the constraint

            int                                 o = DbMetadataSpecifics.SearchIndexColumnStartingOrdinal;

            foreach (string columnName in columnNames)
            {
                // Ordinals rise by one per column, in list order, from the starting ordinal: with
                // start s and columns A, B and C they get s, s+1 and s+2. An empty list still adds
                // a constraint, but one with no columns.
                Metadata.ConstraintColumn       constraintColumn = new Metadata.ConstraintColumn(o++, columnName);

                constraint.columns.Add(constraintColumn);
            }

            if  (mdTable.uniqueConstraints == null)
            {
                mdTable.uniqueConstraints = new List<Metadata.Constraint>();
            }

            mdTable.uniqueConstraints.Add(constraint);

                                                // And the corresponding index
            {
                // The matching index takes the constraint's name and the same column list.
                Metadata.SearchIndex                searchIndex = Metadata.SearchIndex.BuildMetadataSearchIndex(constraintName, true, columnNames);

                if  (mdTable.indexes == null)
                {
                    mdTable.indexes = new List<Metadata.SearchIndex>();
                }

                mdTable.indexes.Add(searchIndex);
            }

            return constraint;
        }

}
}
