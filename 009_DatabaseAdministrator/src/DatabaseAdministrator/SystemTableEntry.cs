/*
 * Represents one key/value row of a system table, and describes that table's layout. Column names
 * come from virtual properties, so a subclass such as MySystemTableEntry can rename them.
 * BuildMetadataTableColumns describes a non-null key text column followed by a nullable value text
 * column. Entries are read from and written to ADO.NET DataRows, and a nonzero debug level
 * suppresses writing the value.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Text;


namespace DatabaseAdministrator
{

[XmlInclude(typeof(MySystemTableEntry))]
public abstract class
                    SystemTableEntry
             :
                    System.ICloneable
                ,   System.IComparable<SystemTableEntry>
{
    ////////////////////////////////////////////////////////////////////////////
    // member variables
    ////////////////////////////////////////////////////////////////////////////

    private readonly short              m_debugLevel;
    /// <summary>
    /// Width constants for the two text columns built by BuildMetadataTableColumns; the key column
    /// is the narrower one.
    /// </summary>
    private static uint                 SystemTableColumnWidthKey
                                            =   400;
    private static uint                 SystemTableColumnWidthValue
                                            =   1073741823;

    protected string                    m_key;
    protected string                    m_value;

    virtual public String               SystemTableColumnNameKey
    {
        get
        {
            return "Key";
        }
    }
    virtual protected String            SystemTableColumnNameValue
    {
        get
        {
            return  "Value";
        }
    }

    virtual public string               Key
    {
        get
        {
            return m_key;
        }
    }
    virtual public string               Value
    {
        get
        {
            return m_value;
        }
        set
        {
            m_value = value;
        }
    }


    ////////////////////////////////////////////////////////////////////////////
    // member functions
    ////////////////////////////////////////////////////////////////////////////

    public SystemTableEntry()
        :   this("dummy_key", "dummy_value")
    {
    }

    public SystemTableEntry(string key, string value)
    {
        m_key = key;
        m_value = value;
    }

    /// <summary>
    /// The debug level is set only here; every other constructor leaves it 0, which makes
    /// DataTableWriteRow write the value.
    /// </summary>
    public SystemTableEntry(string key, string value, short debugLevel)
        :   this(key, value)
    {
        m_debugLevel = debugLevel;
    }

    public SystemTableEntry(DataRow row)
    {
        object              obj;

        // The column-name properties are virtual and read during construction, so a subclass
        // override runs before the subclass constructor body and must not rely on fields set
        // there. The key is required, while a missing or DBNull value leaves m_value null.
        obj = row[SystemTableColumnNameKey];
        Utilities.AssertNotNullOrDbNull(obj, "row[SystemTableColumnNameKey]");
        m_key = (string)obj;

        obj = row[SystemTableColumnNameValue];
        if  (obj != null && obj != DBNull.Value)
        {
            m_value = (string)obj;
        }
    }

    public virtual object Clone()
    {
        // Shallow copy: the clone shares the key and value string references.
        object              result = MemberwiseClone();

        return              result;
    }

    public virtual int CompareTo(SystemTableEntry rhs)
    {
        // Entries order by Value, not Key; a null Value on this entry throws
        // NullReferenceException.
        return this.Value.CompareTo(rhs.Value);
    }

    public virtual void DataTableWriteRow(DataRow dr)
    {
        // rowVersion is set to 0 on every write. The value is written only at debug level 0, so at
        // any other level that column keeps what the row already held.
        Utilities.SetValue(dr, "rowVersion", 0);

        Utilities.SetValue(dr, SystemTableColumnNameKey, this.Key);
        if  (m_debugLevel == 0)
        {
            Utilities.SetValue(dr, SystemTableColumnNameValue, this.Value);
        }
    }

    public virtual void BuildMetadataTableColumns
                            (
                            MetadataTable              table
                            )
    {
        MetadataColumnData                          column;
        Metadata                                    metadata = table.metadata;

        uint                                        width;
        width = SystemTableColumnWidthKey;
        column = new MetadataColumnText(SystemTableColumnNameKey, metadata, 0, width);
        // The key column is non-nullable, matching the DataRow constructor's demand for a key; the
        // value column is nullable because a DBNull value is accepted there.
        column.isNullable = false;
        table.AddColumn(column);

        width = SystemTableColumnWidthValue;
        column = new MetadataColumnText(SystemTableColumnNameValue, metadata, 0, width);
        column.isNullable = true;
        table.AddColumn(column);
    }

    public string               GetSelectExpressionEquals(String key)
    {
        String                  result;
        StringBuilder           sb = new StringBuilder();

        // Builds a row filter of the form <key column> LIKE <quoted key>, using the current key
        // column name and the quoting from Utilities.GetFilterExpressionQuotation.
        sb.Append(SystemTableColumnNameKey);
        sb.Append(" LIKE ");

        String                  quotedValue = Utilities.GetFilterExpressionQuotation(key);
        sb.Append(quotedValue);

        result = sb.ToString();

        return result;
    }

    public override string      ToString()
    {
        string                  result = Key + ": " + Value;

        return result;
    }
}
}
