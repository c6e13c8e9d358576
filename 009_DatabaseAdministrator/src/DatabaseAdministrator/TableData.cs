namespace DatabaseAdministrator
{
    /// <summary>
    /// Row facts of one metadata table. The row count is unknown (-1, dirty) until read from the database.
    /// </summary>
    public class TableData
    {
        private readonly MetadataTable m_table;
        private int m_numRows = -1;
        public bool isDirty = true;

        public TableData(MetadataTable table)
        {
            m_table = table;
        }

        public int NumRows
        {
            get { return m_numRows; }
            set
            {
                m_numRows = value;
                isDirty = false;
            }
        }

        public string ToStringDecorated()
        {
            return Utilities.GetStringDecorated(isDirty ? "?" : m_numRows.ToString(), null, "Rows");
        }
    }
}
