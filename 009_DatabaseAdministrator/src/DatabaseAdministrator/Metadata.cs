/*
 * Describes a database schema (tables, constraints, indexes, version info, export facts and status
 * counters) that is read from and written to XML through MetadataRoot, and drives SQL script
 * generation in a two-pass work-list run. Each constructor that reads a stream deserializes a
 * MetadataRoot and then runs CreateCrossReferencesAndCleanUp, which links columns back to their
 * table and Metadata and turns empty lists into null. In the work-list passes, Metadata and the
 * nested Constraint, ForeignKeyConstraint and SearchIndex types append SQL text to a shared
 * StringBuilder and return a doContinue flag. Foreign keys and indexes are dropped in the first
 * pass and created in the second, after the tables they refer to have been created. The static
 * GetMetadataVersions loads every embedded resource that parses as metadata with VersionInfo and
 * sorts the results by VersionInfo.
 */
using static DatabaseAdministrator.MetadataUpgrader;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using static DatabaseAdministrator.MyDebug;
using System.Reflection;
using WorkList;


namespace DatabaseAdministrator
{
    /// <summary>
    /// Wraps one MetadataRoot and adds counting, lookup, export and work-list behaviour on top of
    /// it; ordering between instances (IComparable) comes from VersionInfo only.
    /// </summary>
    [Serializable]
    public class Metadata : MetadataCommon, IDisposable, IMyDebuggable, IComparable<Metadata>
    {
        /// <summary>
        /// Backing field of DebugMode; because it is private, the XmlSerializer used for export
        /// never writes it, and only m_root is exported anyway.
        /// </summary>
        private bool m_debugMode;

        /// <summary>
        /// Runtime-only reference, excluded from both binary and XML serialization, so it is null
        /// on any freshly loaded instance.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public WorkList.WorkList MyWorkList;

        /// <summary>
        /// Runtime-only upgrade state; like MyWorkList it is not persisted and starts at the enum
        /// default after loading.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public MetadataUpgrader.Status UpgradeStatus;

        /// <summary>
        /// Holds all persisted content; deserialization replaces it and Dispose sets it to null,
        /// after which Tables returns null and the Root-based properties dereference null.
        /// </summary>
        public MetadataRoot m_root;

        /// <summary>
        /// Only a copy of the last NumColumns result; the getter recomputes the sum on every read
        /// and overwrites this field, so nothing reads it as a cache.
        /// </summary>
        private int m_numColumns;

        /// <summary>
        /// -1 means "not computed"; NumRows fills it once, and it stays -1 (so the sum is tried
        /// again on the next read) when any table reports dirty data.
        /// </summary>
        private int m_numRows = -1;

        /// <summary>
        /// Number of decimal digits in Byte.MaxValue (255), i.e. 3.
        /// </summary>
        public static ushort PrecisionByte
        {
            get { return 3; }
        }

        /// <summary>
        /// Number of decimal digits in Int32.MaxValue (2147483647), i.e. 10.
        /// </summary>
        public static ushort PrecisionInt32
        {
            get { return 10; }
        }

        /// <summary>
        /// Number of decimal digits in Int64.MaxValue (9223372036854775807), i.e. 19.
        /// </summary>
        public static ushort PrecisionInt64
        {
            get { return 19; }
        }

        public bool DebugMode
        {
            get { return m_debugMode; }
            set { m_debugMode = value; }
        }

        /// <summary>
        /// Tables become the work-list children of the metadata item; an empty list rather than
        /// null is returned when there is no root or no table list.
        /// </summary>
        protected override List<IDataObject> GetChildrenFirstPass()
        {
            List<IDataObject> children = new List<IDataObject>();
            if (Tables != null)
            {
                foreach (MetadataTable table in Tables)
                {
                    children.Add(table);
                }
            }
            return children;
        }

        /// <summary>
        /// Empty on purpose for the root, so TypeIdentifierAndSummary leaves out the "type: "
        /// prefix.
        /// </summary>
        public override string TypeAndIdentifier
        {
            get { return ""; }
        }

        /// <summary>
        /// Adds "TypeAndIdentifier: " only when that text is non-empty; for Metadata it is empty,
        /// so the result is PropertiesSummary alone.
        /// </summary>
        public override string TypeIdentifierAndSummary
        {
            get
            {
                string summary = null;
                if (TypeAndIdentifier != null && TypeAndIdentifier.Length > 0)
                {
                    summary = TypeAndIdentifier + ": ";
                }
                summary += PropertiesSummary;
                return summary;
            }
        }

        /// <summary>
        /// Example: 3 tables with 4+5+3 columns and clean data give "3 Tables, 12 Columns "
        /// followed by the decorated row count; the rows part is left out when NumRows is -1.
        /// </summary>
        public string PropertiesSummaryShort
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(NumTables);
                sb.Append(" Tables, ");
                sb.Append(NumColumns);
                sb.Append(" Columns ");
                if (NumRows >= 0)
                {
                    sb.Append(Utilities.GetStringDecorated(NumRows.ToString(), (string)null, "Rows"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Puts the version string and "; " in front of the short summary when VersionInfo has a
        /// version, e.g. "&lt;version&gt;; 3 Tables, 12 Columns ...".
        /// </summary>
        public override string PropertiesSummary
        {
            get
            {
                string summary = null;
                if (VersionInfoVersion != null)
                {
                    summary = summary + VersionInfoVersion + "; ";
                }
                summary += PropertiesSummaryShort;
                return summary;
            }
        }

        /// <summary>
        /// Used by List.Sort in GetMetadataVersions; throws when either side lacks VersionInfo, and
        /// GetMetadataVersions only keeps instances whose VersionInfo is set, so the sort there
        /// does not reach the throw.
        /// </summary>
        public int CompareTo(Metadata rhs)
        {
            if (this.VersionInfo == null || rhs.VersionInfo == null)
            {
                throw new ApplicationException("Both metadata objects must have VersionInfo to be comparable.");
            }
            return this.VersionInfo.CompareTo(rhs.VersionInfo);
        }

        /// <summary>
        /// The root's own properties never produce a change type; the item's type is decided
        /// elsewhere in the work list.
        /// </summary>
        public override WorkListItemType CompareProperties(IDataObject otherDataObject)
        {
            return WorkListItemType.Equal;
        }

        /// <summary>
        /// Runs the base hook first and adds text only when it allows continuing; in preview mode
        /// on the second pass it appends a note with the number of first-pass children, because
        /// relation SQL cannot be fully previewed before the tables exist.
        /// </summary>
        public override bool DoWorkPassInformationBefore(WorkPass pass, WorkListItem wlItem, bool previewOnly, WorkListContext context, ref object result)
        {
            bool doContinue = base.DoWorkPassInformationBefore(pass, wlItem, previewOnly, context, ref result);
            if (doContinue)
            {
                if (previewOnly && WorkPass.Second == pass)
                {
                    StringBuilder sb = new StringBuilder();
                    // A null child list counts as zero items in the note.
                    List<WorkListItem> children = wlItem.GetWorkPassChildren(WorkPass.First);
                    int numChildren = 0;
                    if (children != null)
                    {
                        numChildren = children.Count;
                    }
                    sb.Append(Environment.NewLine + "-- *** Second pass has " + numChildren + " top level items." + Environment.NewLine
                        + "-- *** However, a full preview cannot be generated unless referred tables are already existing." + Environment.NewLine
                        + Environment.NewLine);
                    (result as StringBuilder).Append(sb);
                }
            }
            return doContinue;
        }

        /// <summary>
        /// Both passes share one implementation, which switches on the pass value itself.
        /// </summary>
        protected override bool DoWorkPassFirst(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
        {
            return DoWorkPassCommon(pass, wlItem, previewOnly, context, ref sbResult);
        }

        protected override bool DoWorkPassSecond(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
        {
            return DoWorkPassCommon(pass, wlItem, previewOnly, context, ref sbResult);
        }

        /// <summary>
        /// Handles the whole database in one step: for ToCreate the first pass creates every table
        /// and the second every relation, and doContinue becomes false; Equal keeps doContinue
        /// true; any other item type throws NotImplementedException.
        /// </summary>
        private bool DoWorkPassCommon(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
        {
            bool doContinue = true;
            // Takes whichever data object reference the work item exposes; the cast to Metadata
            // throws InvalidCastException for any other type.
            IDataObject dataObject = wlItem.GetEitherDataObjectReference();
            Metadata metadata = (Metadata)dataObject;
            // Source is used only for the label text; the ToCreate branch calls ToString on it, so
            // that branch expects the item to have a source.
            Metadata source = (Metadata)wlItem.Source;
            DbProviderSpecifics provider = context.Provider;
            // Writes an SQL line comment ("-- ...") as a header before any generated statements,
            // so the script stays runnable.
            sbResult.Append(Environment.NewLine + "-- " + WorkList.WorkList.WorkPassDelimited(pass) + " ****** Metadata: " + metadata + Environment.NewLine);
            switch (wlItem.Type)
            {
                case WorkListItemType.ToCreate:
                    switch (pass)
                    {
                        case WorkPass.First:
                            sbResult.Append("-- Metadata: Create the database tables from scratch: " + source.ToString());
                            // The DatabaseCreator returns the SQL text for all tables of this
                            // metadata; previewOnly is passed through unchanged.
                            sbResult.Append(provider.DatabaseCreator.CreateDatabaseTables(metadata, previewOnly));
                            break;
                        case WorkPass.Second:
                            sbResult.Append("-- Metadata: Create the database relations from scratch: " + source.ToString());
                            // Relations are created only in the second pass, after every table has
                            // been created in the first.
                            sbResult.Append(provider.DatabaseCreator.CreateDatabaseRelations(metadata, previewOnly));
                            // The provider's target metadata is removed once the relations have
                            // been written, as the last step of creating from scratch.
                            provider.RemoveMetadataTarget();
                            break;
                    }
                    // Set for both passes of ToCreate, because the tables and relations were all
                    // emitted above in one call.
                    doContinue = false;
                    break;
                case WorkListItemType.Equal:
                    break;
                default:
                    throw new NotImplementedException("wlItem.Type not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
            }
            sbResult.Append(Environment.NewLine);
            return doContinue;
        }

        public MetadataRoot Root
        {
            get { return m_root; }
        }

        /// <summary>
        /// Returns 0 instead of throwing when the root or its table list is null, e.g. after
        /// Dispose or Clear.
        /// </summary>
        public int NumTables
        {
            get
            {
                int numTables = 0;
                if (m_root != null && m_root.tables != null)
                {
                    numTables = m_root.tables.Count;
                }
                return numTables;
            }
        }

        /// <summary>
        /// Recomputes the sum on every read, e.g. tables with 4, 5 and 3 columns give 12; it reads
        /// table.columns directly, and that list can be set to null by
        /// CreateCrossReferencesAndCleanUp.
        /// </summary>
        public int NumColumns
        {
            get
            {
                int numColumns = 0;
                if (m_root != null && m_root.tables != null)
                {
                    foreach (MetadataTable table in m_root.tables)
                    {
                        numColumns += table.columns.Count;
                    }
                }
                m_numColumns = numColumns;
                return m_numColumns;
            }
        }

        /// <summary>
        /// Example: two clean tables with 5 and 7 rows give 12, which is cached and returned from
        /// then on; if any table's TableData is dirty, the loop stops and -1 is stored, so the next
        /// read tries again.
        /// </summary>
        public int NumRows
        {
            get
            {
                if (m_numRows == -1)
                {
                    int numRows = 0;
                    foreach (MetadataTable table in Tables)
                    {
                        if (table.TableData.isDirty)
                        {
                            numRows = -1;
                            break;
                        }
                        numRows += table.TableData.NumRows;
                    }
                    m_numRows = numRows;
                }
                return m_numRows;
            }
        }

        /// <summary>
        /// XmlIgnore because the same list is already serialized through m_root; the getter returns
        /// the root's live list, so Add or Remove on it changes the metadata directly.
        /// </summary>
        [XmlIgnore]
        public List<MetadataTable> Tables
        {
            get
            {
                List<MetadataTable> tables = null;
                if (m_root != null)
                {
                    tables = m_root.tables;
                }
                return tables;
            }
        }

        /// <summary>
        /// Produces an array in the same order as Tables, one specification per table; null when
        /// there is no root.
        /// </summary>
        public DatbaseObjectSpecification[] TableSpecifications
        {
            get
            {
                DatbaseObjectSpecification[] specifications = null;
                if (Tables != null)
                {
                    specifications = new DatbaseObjectSpecification[Tables.Count];
                    for (int i = 0; i < specifications.Length; i++)
                    {
                        MetadataTable table = Tables[i];
                        specifications[i] = table.TableSpecification;
                    }
                }
                return specifications;
            }
        }

        /// <summary>
        /// Reads and writes the root directly, with no null check on Root.
        /// </summary>
        public Version MetadataVersion
        {
            get { return Root.metadataVersion; }
            set { Root.metadataVersion = value; }
        }

        /// <summary>
        /// Setting a non-null VersionInfo first adds a system table when SystemTable.IsPresent
        /// reports none, so versioned metadata carries one; setting null stores null and leaves the
        /// tables as they are.
        /// </summary>
        public VersionInfo VersionInfo
        {
            get { return Root.versionInfo; }
            set
            {
                if (value != null && !SystemTable.IsPresent(this))
                {
                    MetadataTable systemTable = new SystemTable(new MySystemTableEntry()).MetadataTable;
                    Tables.Add(systemTable);
                }
                Root.versionInfo = value;
            }
        }

        /// <summary>
        /// Like Digest and VersionInfoVersion below, this passes a VersionInfo member through and
        /// gives null when VersionInfo is null.
        /// </summary>
        public string DataConverterTypeName
        {
            get
            {
                string typeName = null;
                if (this.VersionInfo != null)
                {
                    typeName = this.VersionInfo.DataConverterTypeName;
                }
                return typeName;
            }
        }

        public string DataConverterTypeNameShort
        {
            get
            {
                string typeName = null;
                if (this.VersionInfo != null)
                {
                    typeName = this.VersionInfo.DataConverterTypeNameShort;
                }
                return typeName;
            }
        }

        public string Digest
        {
            get
            {
                string digest = null;
                if (this.VersionInfo != null)
                {
                    digest = this.VersionInfo.digest;
                }
                return digest;
            }
        }

        public string VersionInfoVersion
        {
            get
            {
                string version = null;
                if (this.VersionInfo != null)
                {
                    version = this.VersionInfo.version;
                }
                return version;
            }
        }

        /// <summary>
        /// Lookup by specification, using its schema and name.
        /// </summary>
        public MetadataTable this[DatbaseObjectSpecification tableSpec]
        {
            get { return this[tableSpec.schema, tableSpec.name]; }
        }

        /// <summary>
        /// Lookup by name only: the null schema matches a table in any schema, so with tables a.T
        /// and b.T the one earlier in Tables is returned.
        /// </summary>
        public MetadataTable this[string tableName]
        {
            get { return this[null, tableName]; }
        }

        /// <summary>
        /// Linear search in Tables order using ordinal, case-sensitive string equality; the first
        /// table whose name matches (and whose schema matches, when a schema is given) wins, and
        /// null is returned when none does.
        /// </summary>
        public MetadataTable this[string tableSchema, string tableName]
        {
            get
            {
                MetadataTable found = null;
                foreach (MetadataTable table in Tables)
                {
                    if (table.tableName == tableName)
                    {
                        if (tableSchema == null || table.schema == tableSchema)
                        {
                            found = table;
                            break;
                        }
                    }
                }
                return found;
            }
        }

        /// <summary>
        /// Starts empty: the root gets a back reference to this instance, a fresh status and an
        /// empty table list.
        /// </summary>
        public Metadata()
        {
            m_root = new MetadataRoot(this);
        }

        /// <summary>
        /// XmlSerializer builds MetadataRoot through its parameterless constructor, so the root's
        /// private m_metadata back reference stays null after loading; the stream is closed here
        /// only when this constructor opened it.
        /// </summary>
        private Metadata(Stream metadataStream, bool closeStream)
        {
            // A malformed or foreign document makes Deserialize throw InvalidOperationException,
            // which GetMetadataVersions relies on to skip resources that are not metadata.
            XmlSerializer serializer = new XmlSerializer(typeof(MetadataRoot));
            m_root = (MetadataRoot)serializer.Deserialize(metadataStream);
            if (closeStream)
            {
                metadataStream.Close();
            }
            // Must run after deserialization, because the loaded columns and default constraints
            // have no links to their table or Metadata until this call sets them.
            CreateCrossReferencesAndCleanUp();
        }

        /// <summary>
        /// The caller keeps ownership of the stream; it is left open.
        /// </summary>
        public Metadata(Stream metadataStream)
            : this(metadataStream, false)
        {
        }

        /// <summary>
        /// Opens the file read-only, closes it after loading, and then records the path as Origin.
        /// </summary>
        public Metadata(string filePath)
            : this(File.OpenRead(filePath), true)
        {
            Origin = filePath;
        }

        /// <summary>
        /// For every table: an empty column list becomes null, otherwise each column gets links to
        /// this metadata and its table and its default constraint is pointed back at it; empty
        /// index, included-column, foreign-key and unique-constraint lists also become null, so
        /// later code only has to test for null.
        /// </summary>
        private void CreateCrossReferencesAndCleanUp()
        {
            MetadataDefaultConstraint defaultConstraint;
            foreach (MetadataTable table in Tables)
            {
                if (table.columns != null)
                {
                    if (table.columns.Count == 0)
                    {
                        table.columns = null;
                    }
                    else
                    {
                        foreach (MetadataColumn column in table.columns)
                        {
                            column.metadata = this;
                            column.table = table;
                            // Each column is treated as MetadataColumnData to reach its default
                            // constraint; a column of another type gives null from the "as" cast.
                            defaultConstraint = (column as MetadataColumnData).defaultConstraint;
                            if (defaultConstraint != null)
                            {
                                defaultConstraint.m_column = column;
                            }
                        }
                    }
                }
                // Done before the index loop so that loop only runs over a non-empty list.
                if (table.indexes != null && table.indexes.Count == 0)
                {
                    table.indexes = null;
                }
                if (table.indexes != null)
                {
                    foreach (SearchIndex index in table.indexes)
                    {
                        // This is the reverse of SearchIndex.PrepareForXMLSerialization, which
                        // fills null lists with empty ones before writing.
                        if (index.includedColumns != null && index.includedColumns.Count == 0)
                        {
                            index.includedColumns = null;
                        }
                    }
                }
                if (table.foreignKeyConstraints != null && table.foreignKeyConstraints.Count == 0)
                {
                    table.foreignKeyConstraints = null;
                }
                if (table.uniqueConstraints != null && table.uniqueConstraints.Count == 0)
                {
                    table.uniqueConstraints = null;
                }
            }
        }

        /// <summary>
        /// Writes m_root as is; PrepareForXMLSerialization is not called here.
        /// </summary>
        public void ExportToFile(string filePath)
        {
            Utilities.XmlSerializeToFile(filePath, m_root);
        }

        /// <summary>
        /// The using block disposes the StreamWriter, which also closes outputStream, so the caller
        /// cannot write to that stream afterwards.
        /// </summary>
        public void ExportToStream(Stream outputStream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MetadataRoot));
            using (TextWriter writer = new StreamWriter(outputStream))
            {
                serializer.Serialize(writer, m_root);
            }
        }

        /// <summary>
        /// Only drops the root reference; the tables themselves are left untouched.
        /// </summary>
        public void Dispose()
        {
            m_root = null;
        }

        /// <summary>
        /// Disposes the root (its table list becomes null) but keeps the root object, so NumTables
        /// and NumColumns read 0 afterwards; the cached m_numRows is not reset.
        /// </summary>
        public void Clear()
        {
            m_root.Dispose();
            m_numColumns = 0;
        }

        public string GetDebugFilenameBase()
        {
            return "metadata";
        }

        /// <summary>
        /// Null when there are no facts; otherwise the facts' text (null plus a string gives that
        /// string in C#).
        /// </summary>
        public string GetDatabaseInfo()
        {
            string info = null;
            if (Root.facts != null)
            {
                info += Root.facts.GetDatabaseInfo();
            }
            return info;
        }

        /// <summary>
        /// One DataTable per metadata table, added in Tables order; the DataSet throws if two
        /// tables produce the same DataTable name.
        /// </summary>
        public DataSet GetSchema()
        {
            DataSet dataSet = new DataSet();
            DataTable dataTable;
            foreach (MetadataTable table in Tables)
            {
                dataTable = table.GetSchema();
                dataSet.Tables.Add(dataTable);
            }
            return dataSet;
        }

        /// <summary>
        /// Null when the root has no status or when every counter is zero.
        /// </summary>
        public string GetStatusSummary()
        {
            string summary = null;
            if (Root.status != null)
            {
                summary += Root.status.GetStatusSummary();
            }
            return summary;
        }

        /// <summary>
        /// The argument is not used; the text is always this metadata's PropertiesSummary.
        /// </summary>
        protected override StringBuilder GetMetadataInfo(MetadataCommon metadataItem)
        {
            StringBuilder sb = new StringBuilder(PropertiesSummary);
            return sb;
        }

        /// <summary>
        /// A null assembly selects the assembly that contains this code.
        /// </summary>
        public static List<Metadata> GetMetadataVersions()
        {
            return GetMetadataVersions((Assembly)null);
        }

        /// <summary>
        /// Assembly.Load throws when no assembly with that full name can be loaded.
        /// </summary>
        public static List<Metadata> GetMetadataVersions(string assemblyFullName)
        {
            Assembly assembly = Assembly.Load(assemblyFullName);
            return GetMetadataVersions(assembly);
        }

        /// <summary>
        /// Every manifest resource is tried as metadata; the ones that parse and have VersionInfo
        /// are kept, with the resource name as Origin. The result is null, not an empty list, when
        /// none qualify, and otherwise it is sorted ascending by VersionInfo.
        /// </summary>
        public static List<Metadata> GetMetadataVersions(Assembly assembly)
        {
            List<Metadata> versions = null;
            if (assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            string[] resourceNames = assembly.GetManifestResourceNames();
            if (resourceNames != null && resourceNames.Length != 0)
            {
                foreach (string resourceName in resourceNames)
                {
                    // The using block closes each resource stream, which the Metadata(Stream)
                    // constructor itself leaves open.
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        // GetManifestResourceStream returns null for a name it cannot open; this
                        // is checked before parsing.
                        Utilities.Assert(stream != null, "Resource '" + resourceName + "' was expected, but not found in assembly :" + assembly.FullName);
                        try
                        {
                            Metadata metadata = new Metadata(stream);
                            metadata.Origin = resourceName;
                            // Metadata without version info is skipped.
                            if (metadata.VersionInfo != null)
                            {
                                if (versions == null)
                                {
                                    versions = new List<Metadata>();
                                }
                                versions.Add(metadata);
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // Resources that are not metadata are ignored.
                        }
                    }
                }
            }
            if (versions != null)
            {
                // Sort calls CompareTo, which is safe here because every kept entry has
                // VersionInfo.
                versions.Sort();
            }
            return versions;
        }

        /// <summary>
        /// Walks every data object reachable from this metadata and lets each ICustomizableObject
        /// prepare itself, e.g. SearchIndex swaps null lists for empty ones before writing.
        /// </summary>
        public override void PrepareForXMLSerialization()
        {
            WorkList.WorkList.ProcessAllObjects(this, new WorkList.WorkList.ProcessDataObject(PrepareForXMLSerializationAction));
        }

        private static void PrepareForXMLSerializationAction(IDataObject obj)
        {
            if (obj != null && obj is ICustomizableObject)
            {
                (obj as ICustomizableObject).PrepareForXMLSerialization();
            }
        }

        /// <summary>
        /// Position of one column inside a constraint; both fields are written as XML attributes,
        /// and sorting is by ordinal alone.
        /// </summary>
        [Serializable]
        public class ConstraintColumn : IComparable<ConstraintColumn>
        {
            [XmlAttribute]
            public int ordinal;

            [XmlAttribute]
            public string columnName;

            public ConstraintColumn()
            {
            }

            public ConstraintColumn(int ordinalNumber, string columnName)
                : this()
            {
                this.columnName = columnName;
                ordinal = ordinalNumber;
            }

            /// <summary>
            /// Ordinals only; two columns with the same ordinal compare as 0 whatever their names.
            /// </summary>
            public int CompareTo(ConstraintColumn other)
            {
                return ordinal.CompareTo(other.ordinal);
            }

            public string Name
            {
                get { return columnName; }
            }

            /// <summary>
            /// The DataTable must already contain a column with this name; DataColumnCollection
            /// returns null for an unknown name, and setting AllowDBNull on null then throws.
            /// Constraint columns are made non-nullable.
            /// </summary>
            public DataColumn GetSchema(DataTable dt)
            {
                DataColumn column = dt.Columns[columnName];
                column.AllowDBNull = false;
                return column;
            }
        }

        /// <summary>
        /// A named table constraint with its type and ordered columns; ForeignKeyConstraint extends
        /// it with referential rules.
        /// </summary>
        [Serializable]
        public class Constraint : MetadataCommon, IComparable<Constraint>, ICloneable
        {
            public MetadataConstraintType constraintType;

            /// <summary>
            /// XmlIgnore, so after loading from XML this is null, and GetDelimitedSpecifier is
            /// passed a null catalog.
            /// </summary>
            [XmlIgnore]
            public string constraintCatalog;

            public string constraintSchema;

            public string constraintName;

            /// <summary>
            /// Set to an empty list by the parameterless constructor, which the longer constructors
            /// chain to.
            /// </summary>
            public List<ConstraintColumn> columns;

            public string GetDelimitedSpecifier(DbProviderSpecifics provider)
            {
                return provider.GetDelimitedSpecifier(constraintCatalog, constraintSchema, constraintName);
            }

            /// <summary>
            /// "schema.name" when a schema is set, else just the name, e.g. schema "s" and name
            /// "PK_T" give "s.PK_T".
            /// </summary>
            public override string Identifier
            {
                get
                {
                    string identifier;
                    if (constraintSchema == null)
                    {
                        identifier = constraintName;
                    }
                    else
                    {
                        identifier = constraintSchema + "." + constraintName;
                    }
                    return identifier;
                }
            }

            public override string TypeAndIdentifier
            {
                get { return "Constraint:" + Identifier; }
            }

            /// <summary>
            /// The constraint type name, followed, when columns exist, by a new line starting with
            /// "-- " and the column count and names, so multi-line output stays an SQL comment.
            /// </summary>
            public override string PropertiesSummary
            {
                get
                {
                    string summary = constraintType.ToString();
                    if (columns != null)
                    {
                        summary = summary + Environment.NewLine + "-- ";
                        summary = summary + " Columns (" + columns.Count + "): " + Utilities.GetDelimitedListOfNames(ColumnNames);
                    }
                    return summary;
                }
            }

            /// <summary>
            /// After the base comparison says Equal, a different constraint type or
            /// schema-qualified name turns the result into ToChange; the column lists are not
            /// compared here.
            /// </summary>
            public override WorkListItemType CompareProperties(IDataObject otherDataObject)
            {
                WorkListItemType type = base.CompareProperties(otherDataObject);
                if (type == WorkListItemType.Equal)
                {
                    Constraint other = (Constraint)otherDataObject;
                    if (constraintType != other.constraintType || !Identifier.Equals(other.Identifier))
                    {
                        type = WorkListItemType.ToChange;
                    }
                }
                return type;
            }

            /// <summary>
            /// First pass: for create, change and both fix types the constraint is created on the
            /// table that is the parent item's Source, and doContinue becomes false; Equal
            /// continues and other types throw.
            /// </summary>
            protected override bool DoWorkPassFirst(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
            {
                bool doContinue = true;
                IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                Constraint constraint = (Constraint)dataObject;
                sbResult.Append(Environment.NewLine + "-- *** Constraint: " + constraint.ToString() + Environment.NewLine);
                // Constraint items are expected to sit under a table item, whose Source is cast to
                // MetadataTable.
                WorkListItem parentTable = GetParentTable(wlItem);
                DbProviderSpecifics provider = context.Provider;
                DatabaseCreator creator = provider.DatabaseCreator;
                sbResult.Append(Environment.NewLine);
                switch (wlItem.Type)
                {
                    case WorkListItemType.ToChange:
                    case WorkListItemType.ToCreate:
                    case WorkListItemType.ToFixWarning:
                    case WorkListItemType.ToFixError:
                        MetadataTable table = (MetadataTable)parentTable.Source;
                        sbResult.Append(creator.CreateDatabaseTableConstraint(table, constraint, previewOnly));
                        doContinue = false;
                        break;
                    case WorkListItemType.ToDelete:
                        StringBuilder comment = new StringBuilder();
                        comment.Append("**** TODO: Drop a constraint: ");
                        comment.Append(ToString());
                        comment = provider.DDL.GetSQLBlockComment(comment);
                        sbResult.Append(comment);
                        doContinue = false;
                        break;
                    case WorkListItemType.Equal:
                        break;
                    default:
                        throw new NotImplementedException("wlItem.Type not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
                }
                sbResult.Append(Environment.NewLine);
                return doContinue;
            }

            /// <summary>
            /// Second pass only writes a label with the constraint name and returns false.
            /// </summary>
            protected override bool DoWorkPassSecond(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
            {
                bool doContinue = false;
                IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                Constraint constraint = (Constraint)dataObject;
                sbResult.Append(Environment.NewLine + "-- *** Constraint(snd): " + constraint.constraintName + Environment.NewLine);
                return doContinue;
            }

            /// <summary>
            /// Orders by constraintName with string.CompareTo, which is culture-sensitive and
            /// throws on a null name on the left side.
            /// </summary>
            public int CompareTo(Constraint rhs)
            {
                return constraintName.CompareTo(rhs.constraintName);
            }

            public Constraint()
            {
                columns = new List<ConstraintColumn>();
            }

            /// <summary>
            /// A null constraintName is reported through Utilities.Assert and then assigned anyway.
            /// </summary>
            public Constraint(MetadataConstraintType constraintType, string constraintCatalog, string constraintSchema, string constraintName, Metadata metadata)
                : this()
            {
                this.constraintType = constraintType;
                this.constraintCatalog = constraintCatalog;
                this.constraintSchema = constraintSchema;
                if (constraintName == null)
                {
                    Utilities.Assert(constraintName != null, "Constraint constructor: constraintName is null");
                }
                this.constraintName = constraintName;
                this.metadata = metadata;
            }

            /// <summary>
            /// Same as the full constructor with a null catalog.
            /// </summary>
            public Constraint(MetadataConstraintType constraintType, string constraintSchema, string constraintName, Metadata metadata)
                : this(constraintType, null, constraintSchema, constraintName, metadata)
            {
            }

            /// <summary>
            /// The parameterless Clone gives a deep copy.
            /// </summary>
            public object Clone()
            {
                return Clone(true);
            }

            /// <summary>
            /// A shallow copy shares the columns list with the original, so changes to one list
            /// show in both.
            /// </summary>
            public object Clone(bool doDeepCopy)
            {
                object clone = null;
                if (doDeepCopy)
                {
                    clone = Utilities.DeepClone(this);
                }
                else
                {
                    clone = MemberwiseClone();
                }
                return clone;
            }

            /// <summary>
            /// Names in column-list order; null when columns is null.
            /// </summary>
            [XmlIgnore]
            public List<string> ColumnNames
            {
                get
                {
                    List<string> names = null;
                    if (columns != null)
                    {
                        names = new List<string>();
                        foreach (ConstraintColumn column in columns)
                        {
                            names.Add(column.Name);
                        }
                    }
                    return names;
                }
            }

            /// <summary>
            /// One DataColumn per constraint column, in list order, each taken from dt and marked
            /// as not allowing DBNull.
            /// </summary>
            protected DataColumn[] GetSchemaConstraintColumns(DataTable dt)
            {
                int count = columns.Count;
                DataColumn[] dataColumns = new DataColumn[count];
                for (int i = 0; i < count; i++)
                {
                    ConstraintColumn column = columns[i];
                    dataColumns[i] = column.GetSchema(dt);
                }
                return dataColumns;
            }

            /// <summary>
            /// The returned array matches the form of DataTable.PrimaryKey.
            /// </summary>
            public DataColumn[] GetSchemaForPrimaryKey(DataTable dt)
            {
                return GetSchemaConstraintColumns(dt);
            }

            /// <summary>
            /// Builds a UniqueConstraint named after this constraint over the resolved columns; it
            /// is not added to dt here.
            /// </summary>
            public UniqueConstraint GetSchemaForUniqueConstraint(DataTable dt)
            {
                DataColumn[] dataColumns = GetSchemaConstraintColumns(dt);
                UniqueConstraint uniqueConstraint = new UniqueConstraint(constraintName, dataColumns);
                return uniqueConstraint;
            }
        }

        /// <summary>
        /// Foreign key with the referenced unique constraint and its match, update and delete
        /// rules; it is dropped in the first pass and created in the second.
        /// </summary>
        [Serializable]
        public class ForeignKeyConstraint : Constraint
        {
            public DatbaseObjectSpecification relatedUniqueConstraint;
            public string matchOption;
            public string updateRule;
            public string deleteRule;

            /// <summary>
            /// Static, so it is shared by all instances and kept between calls and between
            /// work-list runs; it decides whether the table header is written again.
            /// </summary>
            private static MetadataTable m_tableSaved;

            public ForeignKeyConstraint()
            {
            }

            public ForeignKeyConstraint(string constraintCatalog, string constraintSchema, string constraintName, Metadata metadata)
                : base(MetadataConstraintType.ForeignKey, constraintCatalog, constraintSchema, constraintName, metadata)
            {
            }

            public ForeignKeyConstraint(string constraintSchema, string constraintName, Metadata metadata)
                : this(null, constraintSchema, constraintName, metadata)
            {
            }

            /// <summary>
            /// Each rule that is set adds one line, e.g. only deleteRule "CASCADE" adds "
            /// deleteRule=CASCADE" on a new line.
            /// </summary>
            public override string PropertiesSummary
            {
                get
                {
                    string summary = base.PropertiesSummary;
                    if (relatedUniqueConstraint != null)
                    {
                        summary = summary + Environment.NewLine + " Related unique constr: " + relatedUniqueConstraint.ToString();
                    }
                    if (matchOption != null)
                    {
                        summary = summary + Environment.NewLine + " matchOption=" + matchOption;
                    }
                    if (updateRule != null)
                    {
                        summary = summary + Environment.NewLine + " updateRule=" + updateRule;
                    }
                    if (deleteRule != null)
                    {
                        summary = summary + Environment.NewLine + " deleteRule=" + deleteRule;
                    }
                    return summary;
                }
            }

            /// <summary>
            /// Adds the three rule strings to the base checks; any difference gives ToChange, while
            /// relatedUniqueConstraint is not compared.
            /// </summary>
            public override WorkListItemType CompareProperties(IDataObject otherDataObject)
            {
                WorkListItemType type = base.CompareProperties(otherDataObject);
                if (type == WorkListItemType.Equal)
                {
                    ForeignKeyConstraint other = (ForeignKeyConstraint)otherDataObject;
                    if (matchOption != other.matchOption || updateRule != other.updateRule || deleteRule != other.deleteRule)
                    {
                        type = WorkListItemType.ToChange;
                    }
                }
                return type;
            }

            /// <summary>
            /// First pass only drops: ToDelete writes the drop statement against the provider's
            /// target metadata, ToCreate is left to the second pass and stops descent, Equal
            /// continues, and other types throw.
            /// </summary>
            protected override bool DoWorkPassFirst(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
            {
                bool doContinue = true;
                // The parent work item holds the table, so foreign-key items must sit directly
                // under a table item.
                MetadataTable table = (MetadataTable)wlItem.Parent.GetEitherDataObjectReference();
                // The table header is written only when the table differs from the previous
                // foreign key's, so consecutive keys of one table share one header.
                if (m_tableSaved == null || !table.Equals(m_tableSaved))
                {
                    ShowMetadataInfo(context, pass, table, ref sbResult);
                }
                m_tableSaved = table;
                DbProviderSpecifics provider = context.Provider;
                DatabaseCreator creator = provider.DatabaseCreator;
                sbResult.Append(Environment.NewLine);
                switch (wlItem.Type)
                {
                    case WorkListItemType.ToCreate:
                        doContinue = false;
                        break;
                    case WorkListItemType.ToDelete:
                        Metadata target = provider.MetadataTarget;
                        sbResult.Append(creator.DropDatabaseTableForeignKeyConstraint(target, table, this, previewOnly));
                        sbResult.Append(Environment.NewLine);
                        doContinue = false;
                        break;
                    case WorkListItemType.Equal:
                        break;
                    default:
                        IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                        throw new NotImplementedException("wlItem.Type not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
                }
                return doContinue;
            }

            /// <summary>
            /// Second pass only creates: new keys are written once the referenced tables exist,
            /// ToDelete was handled in the first pass, Equal continues, and other types throw.
            /// </summary>
            protected override bool DoWorkPassSecond(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
            {
                bool doContinue = true;
                MetadataTable table = (MetadataTable)wlItem.Parent.GetEitherDataObjectReference();
                if (m_tableSaved == null || !table.Equals(m_tableSaved))
                {
                    ShowMetadataInfo(context, pass, table, ref sbResult);
                }
                m_tableSaved = table;
                DbProviderSpecifics provider = context.Provider;
                DatabaseCreator creator = provider.DatabaseCreator;
                sbResult.Append(Environment.NewLine);
                switch (wlItem.Type)
                {
                    case WorkListItemType.ToCreate:
                        Metadata target = provider.MetadataTarget;
                        sbResult.Append(creator.CreateDatabaseTableForeignKeyConstraint(target, table, this, previewOnly));
                        sbResult.Append(Environment.NewLine);
                        doContinue = false;
                        break;
                    case WorkListItemType.ToDelete:
                        doContinue = false;
                        break;
                    case WorkListItemType.Equal:
                        break;
                    default:
                        IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                        throw new NotImplementedException("wlItem.Type not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
                }
                return doContinue;
            }
        }

        /// <summary>
        /// Key column of an index; the XmlInclude attributes register the related nested types with
        /// the XmlSerializer.
        /// </summary>
        [Serializable]
        [XmlInclude(typeof(SearchIndexExtension))]
        [XmlInclude(typeof(SearchIndexColumn))]
        [XmlInclude(typeof(ConstraintColumn))]
        [XmlInclude(typeof(SearchIndex))]
        public class SearchIndexColumn : MetadataCommon, IComparable<SearchIndexColumn>
        {
            [XmlAttribute]
            public int ordinal;

            [XmlAttribute]
            public string columnName;

            [XmlAttribute]
            public bool isDescending;

            public override string Identifier
            {
                get { return columnName; }
            }

            public override string TypeAndIdentifier
            {
                get { return "SearchIndexColumn:" + Identifier; }
            }

            /// <summary>
            /// Example: ordinal 2, ascending gives "#2  ASC", with two spaces because the direction
            /// text starts with a space.
            /// </summary>
            public override string PropertiesSummary
            {
                get { return "#" + ordinal + " " + TranslateIsDescending(isDescending); }
            }

            public SearchIndexColumn()
            {
            }

            /// <summary>
            /// A null column name throws ArgumentException, so every column built through this
            /// constructor has a name.
            /// </summary>
            public SearchIndexColumn(int columnOrdinal, string columnName, bool isDescending)
                : this()
            {
                if (columnName == null)
                {
                    throw new ArgumentException("SearchIndexColumn requires a name.");
                }
                ordinal = columnOrdinal;
                this.columnName = columnName;
                this.isDescending = isDescending;
            }

            /// <summary>
            /// Beyond the base checks, a different position or sort direction gives ToChange.
            /// </summary>
            public override WorkListItemType CompareProperties(IDataObject otherDataObject)
            {
                WorkListItemType type = base.CompareProperties(otherDataObject);
                if (type == WorkListItemType.Equal)
                {
                    SearchIndexColumn other = (SearchIndexColumn)otherDataObject;
                    if (ordinal != other.ordinal || isDescending != other.isDescending)
                    {
                        type = WorkListItemType.ToChange;
                    }
                }
                return type;
            }

            /// <summary>
            /// Ordinal only, so a sorted column list follows key order.
            /// </summary>
            public int CompareTo(SearchIndexColumn rhs)
            {
                return ordinal.CompareTo(rhs.ordinal);
            }

            public string TranslateIsDescending()
            {
                return TranslateIsDescending(isDescending);
            }

            /// <summary>
            /// The leading space lets callers append the text straight after a column name, e.g.
            /// "Id" + " DESC".
            /// </summary>
            public string TranslateIsDescending(bool isDescending)
            {
                if (!isDescending)
                {
                    return " ASC";
                }
                return " DESC";
            }
        }

        /// <summary>
        /// Empty base for provider-specific index details; CompareProperties checks for the
        /// SearchIndexExtensionSQLServer2000 subtype.
        /// </summary>
        [Serializable]
        public class SearchIndexExtension
        {
            public SearchIndexExtension()
            {
            }
        }

        /// <summary>
        /// An index with ordered key columns, optional included columns and a uniqueness flag;
        /// indexes are dropped in the first pass and created or altered in the second.
        /// </summary>
        [Serializable]
        public class SearchIndex : MetadataCommon, IComparable<SearchIndex>, ICloneable
        {
            public string indexName;

            /// <summary>
            /// Private and exposed only through an XmlIgnore property, so the extension is not
            /// written to XML and is null after loading.
            /// </summary>
            private SearchIndexExtension m_extension;

            [XmlAttribute]
            public bool isUniqueIndex;

            public List<SearchIndexColumn> columns;

            /// <summary>
            /// Null after loading when the list was empty, because CreateCrossReferencesAndCleanUp
            /// turns empty lists into null.
            /// </summary>
            public List<string> includedColumns;

            /// <summary>
            /// Public but XmlIgnore, so this is a runtime flag only; the constructor starts it at
            /// false.
            /// </summary>
            [XmlIgnore]
            public bool m_processedAsUniqueConstraint;

            [XmlIgnore]
            public SearchIndexExtension Extension
            {
                get { return m_extension; }
                set { m_extension = value; }
            }

            /// <summary>
            /// Key columns become the work-list children, so differences in position or direction
            /// show up as child items; included columns do not.
            /// </summary>
            protected override List<IDataObject> GetChildrenFirstPass()
            {
                List<IDataObject> children = new List<IDataObject>();
                if (columns != null)
                {
                    foreach (SearchIndexColumn column in columns)
                    {
                        children.Add(column);
                    }
                }
                return children;
            }

            public override string Identifier
            {
                get { return indexName; }
            }

            public override string TypeAndIdentifier
            {
                get { return "SearchIndex:" + Identifier; }
            }

            public override string PropertiesSummary
            {
                get
                {
                    string unique = isUniqueIndex ? " (unique)" : string.Empty;
                    // Example: a unique index with columns 1-Id and 2-Name gives " (unique) with 2
                    // columns: " followed by those names joined by Utilities, and then " including
                    // ..." when included columns exist.
                    string keyColumns = columns != null ? " with " + columns.Count + " columns: " + Utilities.GetDelimitedListOfNames(ColumnNamesWithOrdinal) : string.Empty;
                    string included = includedColumns != null ? " including " + Utilities.GetDelimitedListOfNames(includedColumns) : string.Empty;
                    return unique + keyColumns + included;
                }
            }

            [XmlIgnore]
            public List<string> ColumnNames
            {
                get
                {
                    List<string> names = null;
                    if (columns != null)
                    {
                        names = new List<string>();
                        foreach (SearchIndexColumn column in columns)
                        {
                            names.Add(column.columnName);
                        }
                    }
                    return names;
                }
            }

            [XmlIgnore]
            public List<string> ColumnNamesWithOrdinal
            {
                get
                {
                    // Each entry is ordinal, "-", then name, e.g. ordinal 1 and column "Id" give
                    // "1-Id".
                    string separator = "-";
                    List<string> names = null;
                    if (columns != null)
                    {
                        names = new List<string>();
                        string name;
                        foreach (SearchIndexColumn column in columns)
                        {
                            name = column.ordinal + separator + column.columnName;
                            names.Add(name);
                        }
                    }
                    return names;
                }
            }

            public SearchIndex()
            {
                m_processedAsUniqueConstraint = false;
            }

            /// <summary>
            /// Leaves columns and includedColumns null; the builders and the longer constructors
            /// fill them.
            /// </summary>
            public SearchIndex(string indexName, bool isUniqueIndex)
                : this()
            {
                this.indexName = indexName;
                this.isUniqueIndex = isUniqueIndex;
            }

            public SearchIndex(string indexName, bool isUniqueIndex, SearchIndexExtension extension)
                : this(indexName, isUniqueIndex)
            {
                Extension = extension;
            }

            public SearchIndex(string indexName, List<SearchIndexColumn> keyColumns, List<string> includedColumns, bool isUniqueIndex)
                : this(indexName, isUniqueIndex)
            {
                columns = keyColumns;
                this.includedColumns = includedColumns;
            }

            /// <summary>
            /// Key columns get consecutive ascending ordinals from
            /// DbMetadataSpecifics.SearchIndexColumnStartingOrdinal, e.g. from a start of s, "A"
            /// and "B" get s and s+1.
            /// </summary>
            public SearchIndex(string indexName, List<string> keyColumns, List<string> includedColumns, bool isUniqueIndex)
                : this(indexName, isUniqueIndex)
            {
                columns = new List<SearchIndexColumn>();
                int ordinal = DbMetadataSpecifics.SearchIndexColumnStartingOrdinal;
                SearchIndexColumn column;
                foreach (string columnName in keyColumns)
                {
                    column = new SearchIndexColumn(ordinal++, columnName, false);
                    columns.Add(column);
                }
                this.includedColumns = includedColumns;
            }

            /// <summary>
            /// After the base checks, a different uniqueness gives ToChange; otherwise the
            /// included-column lists are compared, unless the other index carries a
            /// SearchIndexExtensionSQLServer2000 extension, in which case they are not compared.
            /// </summary>
            public override WorkListItemType CompareProperties(IDataObject otherDataObject)
            {
                WorkListItemType type = base.CompareProperties(otherDataObject);
                if (type == WorkListItemType.Equal)
                {
                    SearchIndex other = (SearchIndex)otherDataObject;
                    if (isUniqueIndex != other.isUniqueIndex)
                    {
                        type = WorkListItemType.ToChange;
                    }
                    else if (!(other.m_extension is SearchIndexExtensionSQLServer2000))
                    {
                        int comparison = Utilities.CompareLists(includedColumns, other.includedColumns);
                        if (comparison != 0)
                        {
                            type = WorkListItemType.ToChange;
                        }
                    }
                }
                return type;
            }

            /// <summary>
            /// Always a deep copy, so the clone shares no column lists with the original.
            /// </summary>
            public object Clone()
            {
                return Utilities.DeepClone(this);
            }

            /// <summary>
            /// Orders by index name, culture-sensitive, and throws on a null name on the left side.
            /// </summary>
            public int CompareTo(SearchIndex rhs)
            {
                return indexName.CompareTo(rhs.indexName);
            }

            /// <summary>
            /// First pass drops an index that is ToDelete, using the target-side index; creation
            /// waits for the second pass; change, fix and Equal items continue to their children;
            /// other types throw.
            /// </summary>
            protected override bool DoWorkPassFirst(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
            {
                bool doContinue = true;
                IDataObject target = wlItem.Target;
                MetadataTable table = (MetadataTable)wlItem.Parent.GetEitherDataObjectReference();
                IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                SearchIndex index = dataObject as SearchIndex;
                SearchIndex targetIndex = null;
                if (target != null)
                {
                    // The "as" cast yields null if Target is not a SearchIndex.
                    targetIndex = target as SearchIndex;
                }
                DbProviderSpecifics provider = context.Provider;
                DatabaseCreator creator = provider.DatabaseCreator;
                sbResult.Append(Environment.NewLine + "-- ***** SearchIndex: " + index.indexName + Environment.NewLine);
                sbResult.Append(Environment.NewLine);
                switch (wlItem.Type)
                {
                    case WorkListItemType.ToCreate:
                        doContinue = false;
                        break;
                    case WorkListItemType.ToDelete:
                        sbResult.Append(creator.DropDatabaseTableSearchIndex(table, targetIndex, previewOnly));
                        doContinue = false;
                        break;
                    case WorkListItemType.Equal:
                    case WorkListItemType.ToChange:
                    case WorkListItemType.ToFixWarning:
                    case WorkListItemType.ToFixError:
                        break;
                    default:
                        throw new NotImplementedException("wlItem.Type not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
                }
                sbResult.Append(Environment.NewLine);
                return doContinue;
            }

            /// <summary>
            /// Second pass creates new indexes and alters changed or flagged ones from the
            /// source-side definition; deletions were already handled in the first pass.
            /// </summary>
            protected override bool DoWorkPassSecond(WorkPass pass, WorkListItem wlItem, bool previewOnly, MyWorkListContext context, ref StringBuilder sbResult)
            {
                bool doContinue = true;
                IDataObject source = wlItem.Source;
                MetadataTable table = (MetadataTable)wlItem.Parent.GetEitherDataObjectReference();
                IDataObject dataObject = wlItem.GetEitherDataObjectReference();
                SearchIndex index = dataObject as SearchIndex;
                SearchIndex sourceIndex = null;
                if (source != null)
                {
                    sourceIndex = source as SearchIndex;
                }
                DbProviderSpecifics provider = context.Provider;
                DatabaseCreator creator = provider.DatabaseCreator;
                sbResult.Append(Environment.NewLine + "-- ***** SearchIndex: " + index.indexName + Environment.NewLine);
                sbResult.Append(Environment.NewLine);
                switch (wlItem.Type)
                {
                    case WorkListItemType.ToCreate:
                        sbResult.Append(creator.CreateDatabaseTableSearchIndex(table, sourceIndex, previewOnly));
                        doContinue = false;
                        break;
                    case WorkListItemType.ToDelete:
                        doContinue = false;
                        break;
                    case WorkListItemType.ToChange:
                    case WorkListItemType.ToFixWarning:
                    case WorkListItemType.ToFixError:
                        sbResult.Append(creator.AlterDatabaseTableSearchIndex(table, sourceIndex, previewOnly));
                        doContinue = false;
                        break;
                    case WorkListItemType.Equal:
                        break;
                    default:
                        throw new NotImplementedException("wlItem.Type not yet handled: " + dataObject.ToString() + " : " + wlItem.Type);
                }
                sbResult.Append(Environment.NewLine);
                return doContinue;
            }

            /// <summary>
            /// Any column child that is not Equal returns true, so a column-level difference is
            /// taken over by the whole index (for example an ALTER on the index) rather than
            /// handled per column.
            /// </summary>
            public override bool TakeOverChildChanges(WorkListItem wliChild)
            {
                IDataObject child = wliChild.GetEitherDataObjectReference();
                Utilities.Assert(child is SearchIndexColumn);
                bool takeOver = wliChild.Type != WorkListItemType.Equal;
                return takeOver;
            }

            /// <summary>
            /// Single-column shortcut for the list builder below.
            /// </summary>
            public static SearchIndex BuildMetadataSearchIndex(string indexName, bool isUniqueIndex, string columnName)
            {
                List<string> columnNames = new List<string>() { columnName };
                SearchIndex index = BuildMetadataSearchIndex(indexName, isUniqueIndex, columnNames);
                return index;
            }

            /// <summary>
            /// Builds ascending key columns with consecutive ordinals from the provider's starting
            /// value; includedColumns stays null.
            /// </summary>
            public static SearchIndex BuildMetadataSearchIndex(string indexName, bool isUniqueIndex, List<string> columnNames)
            {
                SearchIndex index = new SearchIndex(indexName, isUniqueIndex);
                if (index.columns == null)
                {
                    index.columns = new List<SearchIndexColumn>();
                }
                int ordinal = DbMetadataSpecifics.SearchIndexColumnStartingOrdinal;
                SearchIndexColumn column;
                foreach (string columnName in columnNames)
                {
                    column = new SearchIndexColumn(ordinal++, columnName, false);
                    index.columns.Add(column);
                }
                return index;
            }

            /// <summary>
            /// Swaps null lists for empty ones before XML export; after the next load,
            /// CreateCrossReferencesAndCleanUp turns an empty includedColumns back into null.
            /// </summary>
            public override void PrepareForXMLSerialization()
            {
                if (includedColumns == null)
                {
                    includedColumns = new List<string>();
                }
                if (columns == null)
                {
                    columns = new List<SearchIndexColumn>();
                }
            }

            /// <summary>
            /// Marks indexes as optional objects in the work-list comparison.
            /// </summary>
            public override bool IsOptionalObject()
            {
                return true;
            }
        }

        /// <summary>
        /// The XML document root: version data, status, export facts and the table list.
        /// </summary>
        [Serializable]
        public class MetadataRoot : IDisposable, IMyDebuggable, ICustomizableObject
        {
            public Version metadataVersion;
            public VersionInfo versionInfo;
            /// <summary>
            /// Private, so it is not serialized; it is set only by the constructor that takes a
            /// Metadata.
            /// </summary>
            private Metadata m_metadata;
            public MetadataStatus status;
            public MetadataFacts facts;
            public List<MetadataTable> tables;

            /// <summary>
            /// Used by XmlSerializer; status and tables stay null unless the XML provides them.
            /// </summary>
            public MetadataRoot()
            {
            }

            public MetadataRoot(Metadata metadata)
            {
                m_metadata = metadata;
                status = new MetadataStatus();
                tables = new List<MetadataTable>();
            }

            /// <summary>
            /// Only the table list is dropped; version data, status and facts remain.
            /// </summary>
            public void Dispose()
            {
                tables = null;
            }

            public string GetDebugFilenameBase()
            {
                return "metadata_root";
            }

            /// <summary>
            /// Runs the owning metadata's preparation first when a back reference exists, which is
            /// not the case for a deserialized root, and then makes sure tables is not null.
            /// </summary>
            public void PrepareForXMLSerialization()
            {
                if (m_metadata != null)
                {
                    m_metadata.PrepareForXMLSerialization();
                }
                if (tables == null)
                {
                    tables = new List<MetadataTable>();
                }
            }
        }

        /// <summary>
        /// Count of messages per severity; unsigned fields, starting at zero.
        /// </summary>
        [Serializable]
        public class MetadataStatus
        {
            public uint numInfos;
            public uint numWarnings;
            public uint numErrors;
            public uint numInternalErrors;

            /// <summary>
            /// Values outside the four named severities match no case and are ignored.
            /// </summary>
            public void Increment(MetadataStatusSeverity severity)
            {
                switch (severity)
                {
                    case MetadataStatusSeverity.Error:
                        numErrors++;
                        break;
                    case MetadataStatusSeverity.Warning:
                        numWarnings++;
                        break;
                    case MetadataStatusSeverity.Info:
                        numInfos++;
                        break;
                    case MetadataStatusSeverity.InternalError:
                        numInternalErrors++;
                        break;
                }
            }

            /// <summary>
            /// Lists only non-zero counters, in the order internal errors, errors, warnings, infos,
            /// e.g. 2 errors and 1 info give " Errors: 2 Infos: 1" with a leading space; null when
            /// all are zero.
            /// </summary>
            public string GetStatusSummary()
            {
                string summary = null;
                if (numInternalErrors > 0u)
                {
                    summary = summary + " Internal errors: " + numInternalErrors;
                }
                if (numErrors > 0u)
                {
                    summary = summary + " Errors: " + numErrors;
                }
                if (numWarnings > 0u)
                {
                    summary = summary + " Warnings: " + numWarnings;
                }
                if (numInfos > 0u)
                {
                    summary = summary + " Infos: " + numInfos;
                }
                return summary;
            }

            public MetadataStatus()
            {
            }
        }

        /// <summary>
        /// Describes where and when an export was taken; all fields are strings written to XML.
        /// </summary>
        [Serializable]
        public class MetadataFacts
        {
            public string provider;
            public string computerName;
            public string serverInstance;
            public string catalog;
            public string schema;
            public string integratedSecurity;
            public string user;
            public string exportDateLocal;
            public string exportDateUTC;

            public MetadataFacts()
            {
            }

            /// <summary>
            /// Copies connection parameters and stamps the current time twice, as local time and
            /// converted to UTC, both formatted with DateTime.ToString under the current culture.
            /// </summary>
            public MetadataFacts(DatabaseParameters p)
            {
                provider = p.ProviderInvariantName;
                computerName = p.ComputerName;
                serverInstance = p.ServerInstance;
                catalog = p.Catalog;
                schema = p.Schema;
                integratedSecurity = p.IntegratedSecurity.ToString();
                user = p.User;
                exportDateLocal = DateTime.Now.ToString();
                exportDateUTC = DateTime.Now.ToUniversalTime().ToString();
            }

            /// <summary>
            /// Example: catalog "Sales", schema "dbo", UTC date d gives "Sales.dbo [d UTC]"; with
            /// no date the text ends in a single trailing space.
            /// </summary>
            public string GetDatabaseInfo()
            {
                return GetCatalogAndSchemaFormatted(catalog, schema) + " " + GetExportDateFormatted(exportDateUTC, "UTC");
            }

            /// <summary>
            /// The parameters shadow the fields of the same name; the dot is always there, e.g. a
            /// null catalog and schema "s" give ".s", and both null give ".".
            /// </summary>
            public string GetCatalogAndSchemaFormatted(string catalog, string schema)
            {
                string formatted = "";
                if (catalog != null)
                {
                    formatted += catalog;
                }
                formatted += ".";
                if (schema != null)
                {
                    formatted += schema;
                }
                return formatted;
            }

            /// <summary>
            /// Empty when date is null; a null suffix leaves out the space and the suffix, e.g.
            /// "[d]".
            /// </summary>
            public string GetExportDateFormatted(string date, string suffix)
            {
                string formatted = "";
                if (date != null)
                {
                    formatted = formatted + "[" + date;
                    if (suffix != null)
                    {
                        formatted = formatted + " " + suffix;
                    }
                    formatted += "]";
                }
                return formatted;
            }

            public override string ToString()
            {
                return GetDatabaseInfo();
            }
        }

        /// <summary>
        /// Wraps a version string as a Predicate&lt;Metadata&gt;, e.g. for List.Find over the
        /// result of GetMetadataVersions.
        /// </summary>
        public class VersionIs
        {
            private string m_version;

            public string Version
            {
                get { return m_version; }
                set { m_version = value; }
            }

            public VersionIs(string version)
            {
                m_version = version;
            }

            /// <summary>
            /// Reads versionInfo.version directly, so a null argument throws
            /// NullReferenceException.
            /// </summary>
            public VersionIs(VersionInfo versionInfo)
            {
                m_version = versionInfo.version;
            }

            public Predicate<Metadata> Match
            {
                // Each read creates a new delegate bound to this instance, so a later change to
                // Version affects delegates that already exist.
                get { return new Predicate<Metadata>(IsMatch); }
            }

            /// <summary>
            /// False when either version is null; otherwise exact, case-sensitive string equality.
            /// </summary>
            private bool IsMatch(Metadata md)
            {
                bool isMatch = false;
                if (Version != null && md.VersionInfoVersion != null)
                {
                    isMatch = Version.Equals(md.VersionInfoVersion);
                }
                return isMatch;
            }
        }

        /// <summary>
        /// Values are fixed explicitly; XmlSerializer writes enum members by name, so renaming a
        /// member changes the XML format.
        /// </summary>
        [Serializable]
        public enum MetadataConstraintType
        {
            PrimaryKey = 0,
            ForeignKey = 1,
            UniqueConstraint = 2,
            CheckConstraint = 3,
            DefaultConstraint = 4,
        }

        /// <summary>
        /// Each value selects one counter in MetadataStatus.Increment.
        /// </summary>
        public enum MetadataStatusSeverity
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            InternalError = 3,
        }
    }
}
