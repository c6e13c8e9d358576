/*
 * Keeps the key/value entries of the system parameter table in memory and writes them to the
 * database through a DataTable and a command builder. ReadSystemTable loads the rows as entries
 * and remembers the provider. Add, Update and Remove change only the in-memory list.
 * UpdateSystemTable then reads the table again and turns the differences into delete, update and
 * insert rows on the provider's transaction. The provider has to be set by ReadSystemTable or
 * WriteSystemTable before UpdateSystemTable is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace DatabaseAdministrator
{
    /// <summary>
    /// The key/value table of the database (TSSystemParameters) holding version and installation facts.
    /// Entries are kept in memory; UpdateSystemTable makes the database rows equal to them.
    /// The prototype entry gives the entry type and its columns.
    /// </summary>
    public class SystemTable
    {
        public const string TableName = "TSSystemParameters";

        /// <summary>
        /// Supplies the concrete entry type for rows read from the database, the extra columns and
        /// the key column name. It is not itself stored as an entry.
        /// </summary>
        private readonly SystemTableEntry m_prototype;
        private readonly List<SystemTableEntry> m_entries = new List<SystemTableEntry>();
        /// <summary>
        /// Null until ReadSystemTable or WriteSystemTable sets it.
        /// </summary>
        private DbProviderSpecifics m_provider;

        public SystemTable(SystemTableEntry prototype)
        {
            Utilities.AssertNotNull(prototype, "prototype");
            m_prototype = prototype;
        }

        /// <summary>
        /// Uses a MySystemTableEntry as the prototype and then adds the client's entries, so a
        /// duplicate key among them fails the assertion in Add.
        /// </summary>
        public SystemTable(SystemTableClient client)
            : this(new MySystemTableEntry())
        {
            Add(client);
        }

        public static DatbaseObjectSpecification TableSpecification
        {
            // Builds a new object on every read, always in the product's default schema.
            get { return new DatbaseObjectSpecification(DbDataDefinitionSQLSpecifics.ProductDefaultSchemaName, TableName); }
        }

        public List<SystemTableEntry> Entries
        {
            // This is the live list, not a copy. Changes made through it skip the duplicate-key
            // check in Add.
            get { return m_entries; }
        }

        /// <summary>
        /// pk (identity, primary key), rowVersion, then the prototype's columns.
        /// </summary>
        public MetadataTable MetadataTable
        {
            get
            {
                string schema = DbDataDefinitionSQLSpecifics.ProductDefaultSchemaName;
                // A new MetadataTable is built on every read, so changes made to a returned table
                // are not kept.
                MetadataTable table = new MetadataTable(schema, TableName);
                MetadataColumnNumeric pk = new MetadataColumnNumeric("pk", null, DbType.Int32);
                pk.isNullable = false;
                pk.autoIncrement = new MetadataAutoIncrement(1, 1);
                table.AddColumn(pk);
                MetadataColumnNumeric rowVersion = new MetadataColumnNumeric("rowVersion", null, DbType.Int32);
                rowVersion.isNullable = false;
                table.AddColumn(rowVersion);
                m_prototype.BuildMetadataTableColumns(table);
                MetadataTable.AddPrimaryKey(table, schema, "PK_" + TableName);
                return table;
            }
        }

        public static bool IsPresent(Metadata metadata)
        {
            // Tables is checked for null first, so metadata with no table list gives false instead
            // of failing in the indexer.
            return metadata.Tables != null && metadata[TableName] != null;
        }

        public bool IsPresent(string key)
        {
            return Find(key) != null;
        }

        public SystemTableEntry GetEntryClone(string key)
        {
            SystemTableEntry entry = Find(key);
            // Returns a clone, so changes to it do not reach the stored entry.
            return entry == null ? null : (SystemTableEntry)entry.Clone();
        }

        private SystemTableEntry Find(string key)
        {
            // A linear search using == on strings, so keys match only with the same case and
            // characters. A null key matches an entry whose Key is null.
            return m_entries.Find(delegate(SystemTableEntry e) { return e.Key == key; });
        }

        public void Add(SystemTableEntry entry)
        {
            // A key already in the list fails this assertion instead of being added a second time.
            Utilities.Assert(!IsPresent(entry.Key), "System table key already present: " + entry.Key);
            m_entries.Add(entry);
        }

        public void Add(SystemTableClient client)
        {
            foreach (SystemTableEntry entry in client.EntryList)
            {
                Add(entry);
            }
        }

        /// <summary>
        /// Sets the client's values on present keys and adds the missing ones.
        /// </summary>
        public void Update(SystemTableClient client)
        {
            foreach (SystemTableEntry entry in client.EntryList)
            {
                // A present key is replaced by the client's entry object itself and keeps its
                // place in the list. For example, entries A, B updated with B' and C become A, B',
                // C.
                int i = m_entries.FindIndex(delegate(SystemTableEntry e) { return e.Key == entry.Key; });
                if (i < 0)
                    m_entries.Add(entry);
                else
                    m_entries[i] = entry;
            }
        }

        public bool Remove(string key)
        {
            SystemTableEntry entry = Find(key);
            // Returns false when the key is absent. The database row is deleted only on the next
            // UpdateSystemTable.
            return entry != null && m_entries.Remove(entry);
        }

        /// <summary>
        /// Null when the database has no system table.
        /// </summary>
        public static SystemTable ReadSystemTable(DbProviderSpecifics provider, SystemTableEntry prototype)
        {
            // Checked first, so a database without the table gives null instead of a failed read.
            if (!provider.TableExists(TableSpecification))
                return null;

            DbCommandBuilder cmdBuilder;
            // Only the command builder is requested. Writing later reads the table again in
            // UpdateSystemTable rather than reusing this adapter.
            DataTable dt = DataTableHandler.ReadDataTable(provider, TableSpecification, LoadOption.PreserveChanges, out cmdBuilder);
            SystemTable systemTable = new SystemTable(prototype);
            // Remembered so that UpdateSystemTable can later be called without passing a provider.
            systemTable.m_provider = provider;
            foreach (DataRow row in dt.Rows)
            {
                // The prototype's concrete type needs a public constructor that takes the DataRow;
                // otherwise Activator throws MissingMethodException. Rows are added to the list
                // directly, skipping the duplicate-key check.
                systemTable.m_entries.Add((SystemTableEntry)Activator.CreateInstance(prototype.GetType(), row));
            }
            return systemTable;
        }

        public bool WriteSystemTable(DbProviderSpecifics provider)
        {
            return WriteSystemTable(provider, true);
        }

        /// <summary>
        /// Creates the table first when createTable is set, then writes all entries.
        /// </summary>
        public bool WriteSystemTable(DbProviderSpecifics provider, bool createTable)
        {
            m_provider = provider;
            if (createTable)
            {
                // The table is created on the provider's transaction, so it exists when
                // UpdateSystemTable reads it again within that transaction.
                provider.DatabaseCreator.CreateDatabaseTable(provider.Transaction, this.MetadataTable);
            }
            // Returns true whenever it returns at all; failures surface as exceptions.
            return UpdateSystemTable();
        }

        /// <summary>
        /// Deletes rows of removed keys, rewrites present ones and inserts new ones.
        /// </summary>
        public bool UpdateSystemTable()
        {
            Utilities.AssertNotNull(m_provider, "provider");
            DbDataAdapter dataAdapter;
            DbCommandBuilder cmdBuilder;
            // Read fresh, so every row is Unchanged before this method marks any of them.
            DataTable dt = DataTableHandler.ReadDataTable(m_provider, TableSpecification, LoadOption.PreserveChanges,
                out dataAdapter, out cmdBuilder);

            string keyColumn = m_prototype.SystemTableColumnNameKey;
            List<string> written = new List<string>();
            // A row whose key has no entry is marked Deleted, and every other row is overwritten
            // from its entry, with its key noted. For example, database keys A and B with entries
            // B and C give a delete of A, an update of B and an insert of C.
            foreach (DataRow row in dt.Rows)
            {
                SystemTableEntry entry = Find((string)row[keyColumn]);
                if (entry == null)
                {
                    row.Delete();
                }
                else
                {
                    entry.DataTableWriteRow(row);
                    written.Add(entry.Key);
                }
            }
            foreach (SystemTableEntry entry in m_entries)
            {
                // Keys already written to an existing row are skipped, so an entry leads to an
                // insert only when no row held its key.
                if (!written.Contains(entry.Key))
                {
                    DataRow row = dt.NewRow();
                    entry.DataTableWriteRow(row);
                    dt.Rows.Add(row);
                }
            }

            // The commands are built from the select that filled dt, and each one is put on the
            // provider's transaction so that its changes join it.
            dataAdapter.InsertCommand = cmdBuilder.GetInsertCommand();
            dataAdapter.UpdateCommand = cmdBuilder.GetUpdateCommand();
            dataAdapter.DeleteCommand = cmdBuilder.GetDeleteCommand();
            foreach (DbCommand cmd in new DbCommand[] { dataAdapter.InsertCommand, dataAdapter.UpdateCommand, dataAdapter.DeleteCommand })
            {
                cmd.Transaction = m_provider.Transaction;
            }
            dataAdapter.Update(dt);
            return true;
        }

        public override string ToString()
        {
            // Produces text such as "TSSystemParameters: a; b;", using each entry's own ToString.
            StringBuilder sb = new StringBuilder(TableName + ":");
            foreach (SystemTableEntry entry in m_entries)
            {
                sb.Append(" ").Append(entry.ToString()).Append(";");
            }
            return sb.ToString();
        }
    }
}
