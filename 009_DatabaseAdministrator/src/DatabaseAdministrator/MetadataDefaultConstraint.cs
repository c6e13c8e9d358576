/*
 * Describes a column's default-value constraint for schema comparison and script generation. The
 * stored default is read back through defaultValue, which strips SQL Server delimiters when the
 * owning metadata's provider is System.Data.SqlClient, so comparison, summaries and XML output all
 * see that form. During worklist processing, CompareProperties reports a differing default as
 * ToChange. IsChangePermitted adds a column-level check only for creation. DoWorkPassFirst hands
 * the source and target constraints, with the parent table and column, to the provider's
 * DatabaseCreator to script the change. The column link is excluded from XML and is set only by
 * the four-argument constructor.
 */
using System;
using System.Data;
using System.Text;
using System.Xml.Serialization;

using static DatabaseAdministrator.Metadata;
using WorkList;

namespace DatabaseAdministrator
{

/// <summary>
/// Summary description for MetadataDefaultConstraint
/// </summary>
/// 
[Serializable]
public class
                    MetadataDefaultConstraint
             :
                    Metadata.Constraint
{
    ////////////////////////////////////////////////////////////////////////////
    // member variables
    ////////////////////////////////////////////////////////////////////////////

    protected String                    m_defaultValue;

    /// <summary>
    /// Owning column, kept out of XML output and set only by the four-argument constructor.
    /// IsChangePermitted casts it to MetadataColumnData, so it must be of that type whenever
    /// changes are checked.
    /// </summary>
    [XmlIgnore]
    public MetadataColumn               m_column;

    //
    // visible to XML serializer
    //

    public String                       defaultValue
    {
        get
        {
            // The stored text keeps its delimiters; stripping happens on each read, so the getter,
            // which the XML serializer and CompareProperties both use, yields the stripped form
            // under SqlClient and the raw form otherwise.
            String                      result = m_defaultValue;

            // Each link of the chain is tested, so a constraint without metadata, or metadata
            // without facts, returns the value unchanged instead of throwing.
            if  (   (result != null)
                &&  (metadata != null)
                &&  (metadata.m_root.facts != null)
                &&  metadata.m_root.facts.provider.Equals("System.Data.SqlClient")
                )
            {
                result = DbMetadataSQLServer.ColumnDefaultValueStripDelimiters_(result);
            }

            return result;
        }
        set
        {
            m_defaultValue = value;
        }
    }

    
    //
    // IMetadataShared
    //

    override public String              Identifier
    {
        get
        {
            return constraintName;
        }
    }

    override public String              PropertiesSummary
    {
        get
        {
            // The summary is the default as read through defaultValue, so it is the
            // delimiter-stripped form under SqlClient.
            return defaultValue;
        }
    }

    override public String              TypeAndIdentifier
    {
        get
        {
            return "MetadataDefaultConstraint: " + Identifier;
        }
    }


    ////////////////////////////////////////////////////////////////////////////
    // member functions
    ////////////////////////////////////////////////////////////////////////////

    public MetadataDefaultConstraint()
    {

    }

    public MetadataDefaultConstraint
                        (
                        String              constraintName,
                        String              defaultValue,
                        Metadata            metadata,
                        MetadataColumn      column
                        )
        :
        base
            (
            MetadataConstraintType.DefaultConstraint,
            null,
            constraintName,
            metadata
            )
    {
        m_defaultValue = defaultValue;
        m_column = column;
    }

    /// <summary>
    /// Any two instances of exactly the same runtime type count as equal, whatever their names or
    /// default values; differences in the default surface only through CompareProperties.
    /// </summary>
    override public bool Equals
                        (
                        Object      obj
                        )
    {
        bool            result;

        if  (   (obj == null)
            ||  (GetType() != obj.GetType())
            )
        {
            result = false;
        }
        else
        {
            result = true;
        }

        return result;
    }

    override public int GetHashCode()
    {
        return base.GetHashCode();
    }


    override public WorkListItemType    CompareProperties
                                            (
                                            IDataObject     otherDataObject
                                            )
    {
        // The base comparison runs first, and only when it reports Equal is the default compared,
        // so a base-level difference is returned as it is. Example: base Equal with defaults "(0)"
        // and "(1)" yields ToChange.
        WorkListItemType        result = base.CompareProperties(otherDataObject);

        if  (result == WorkListItemType.Equal)
        {
            // The worklist must pair constraints of the same type here; any other type of
            // otherDataObject throws InvalidCastException.
            MetadataDefaultConstraint       otherConstraint = (MetadataDefaultConstraint)otherDataObject;

            // Plain string equality on the values read through the property, so a null default and
            // an empty one count as different.
            if  (defaultValue != otherConstraint.defaultValue)
            {
                result = WorkListItemType.ToChange;
            }
        }

        return result;
    }

    //
    // Handling of preview
    //

    override protected bool             IsChangePermitted
                                            (
                                            IDataObject             otherDataObject,
                                            WorkListItem            wlItem,
                                            WorkListItemType        type,
                                            ref String              explanation
                                            )
    {
        // A direct cast of null yields null, which is why otherConstraint is tested before its
        // column is read.
        MetadataDefaultConstraint       otherConstraint = (MetadataDefaultConstraint)otherDataObject;
        MetadataColumnData              thisColumnData = (MetadataColumnData)m_column;
        MetadataColumnData              otherColumnData = null;

        if  (otherConstraint != null)
        {
            otherColumnData = (MetadataColumnData)otherConstraint.m_column;
        }

        // The extra checks run only when the base class allows the change; otherwise its refusal
        // and explanation stand.
        bool                            result = base.IsChangePermitted(otherDataObject, wlItem, type, ref explanation);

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
            case WorkListItemType.ToDelete:
                {
                    break;
                }
            case WorkListItemType.ToCreate:
                {
                    // Creating a default is allowed only if this constraint's column permits a
                    // default to be set, given the other side's column, which is null when there
                    // is no other constraint; that call may add to explanation.
                    result = thisColumnData.IsChangePermittedDefaultValueSet(otherColumnData, ref explanation);

                    break;
                }
            default:
                {
                    // Any type outside the four handled here throws, IdDifferent included, but
                    // only after the base check has passed.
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
        bool                    verbose = true;

        IDataObject             eitherDataObject = wlItem.GetEitherDataObjectReference();
        MetadataDefaultConstraint         eitherConstraint = (MetadataDefaultConstraint)eitherDataObject;
        MetadataDefaultConstraint         sourceConstraint = (MetadataDefaultConstraint)wlItem.Source;
        MetadataDefaultConstraint         targetConstraint = (MetadataDefaultConstraint)wlItem.Target;

        // The parent table and column items supply both the names for the script header and the
        // objects passed to the DatabaseCreator.
        WorkListItem            wlParentTable = GetParentTable(wlItem);
        WorkListItem            wlParentColumn = GetParentColumn(wlItem);

        MetadataTable                   eitherTable;
        MetadataColumn                  eitherColumn;

        eitherTable = (MetadataTable)wlParentTable.GetEitherDataObjectReference();
        eitherColumn = (MetadataColumn)wlParentColumn.GetEitherDataObjectReference();

        DbProviderSpecifics             providerSpecifics = context.Provider;
        DatabaseCreator                 databaseCreator = providerSpecifics.DatabaseCreator;

        // Writes an SQL comment line ('--') that labels the block with the table, column and
        // constraint names from whichever side exists.
        sbResult.Append(Environment.NewLine + "-- *** MetadataDefaultConstraint: " + eitherTable.tableName + " - " + eitherColumn.columnName + " - " + eitherConstraint.constraintName + Environment.NewLine);
        sbResult.Append(Environment.NewLine);

        switch  (wlItem.Type)
        {
        case WorkListItemType.ToChange:
        case WorkListItemType.ToCreate:
        case WorkListItemType.ToDelete:
            {
                //
                // SQL scripting for individual items
                //

                MetadataTable                       effectiveTable = (MetadataTable)wlParentTable.Source;
                // Table and column come from the Source side of their parent items, while both
                // constraint sides are passed, leaving the choice of create, change or drop to
                // AdjustMetadataDefaultConstraint.
                MetadataColumnData                  effectiveColumn = (MetadataColumnData)wlParentColumn.Source;

                sbResult.Append
                (
                databaseCreator.AdjustMetadataDefaultConstraint
                    (
                    effectiveTable,
                    effectiveColumn,
                    sourceConstraint,
                    targetConstraint,
                    previewOnly
                    )
                );

                // False is returned after scripting; Equal items return true with only the header
                // and blank lines written.
                verbose = false;

                break;
            }
        case WorkListItemType.IdDifferent:
        default:
            {
                //
                // error
                //
                throw new System.NotImplementedException("wlItem.Type not yet handled: " + eitherConstraint.ToString() + " : " + wlItem.Type);
            }
        case WorkListItemType.Equal:
            {
                break;
            }
        }

        sbResult.Append(Environment.NewLine);

        return verbose;
    }


}

}
