/*
 * Holds a database's metadata version, an optional digest and an optional data-converter type
 * name, and maps them to and from key/value entries of a system table through the
 * SystemTableClient base. Each field that is set becomes one entry under a fixed key: EntryList
 * and NumEntries agree on which entries are present, and the SystemTable constructor reads them
 * back by the same keys. The converter is stored as an assembly-qualified type name, created by
 * reflection the first time OptionalDataConverter is read, and then cached. Static helpers read
 * the stored record and rewrite its version, for example to mark an upgrade.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

using System.Xml;
using System.Xml.Serialization;

namespace DatabaseAdministrator {
    /// <summary>
    /// XmlSerializer writes the public version field as an attribute and digest as an element; the
    /// private cached converter is not among the fields it writes.
    /// </summary>
    [Serializable]
    public class VersionInfo : SystemTableClient, IComparable<VersionInfo>, ICloneable, ICustomizableObject {
        [XmlAttribute]
        public string version;
        [XmlElement]
        public string digest;
        public string dataConverterAssemblyQualifiedTypeName;

        /// <summary>
        /// Lazily created converter instance; it stays null until OptionalDataConverter builds it
        /// or a constructor receives one.
        /// </summary>
        private DataConverter m_dataConverter = null;

        /// <summary>
        /// Keys under which each field is stored in the system table; the same constants drive
        /// EntryList, the SystemTable constructor and RemoveValue.
        /// </summary>
        public const string SystemTableKeyNameMetadataVersion = "vi.MetadataVersion";
        public const string SystemTableKeyNameMetadataDigest = "vi.MetadataDigest";
        public const string SystemTableKeyNameDataConverterTypeName = "vi.DataConverterTypeName";

        [XmlIgnore]
        public override List<string> RequiredKeys {
            get {
                // Only the version key is required; the digest and converter entries may be
                // absent.
                return new List<string>(new string[] { SystemTableKeyNameMetadataVersion });
            }
        }
        public static string versionDefault {
            get { return "0.0"; }
        }
        public string DataConverterTypeName {
            get {
                return dataConverterAssemblyQualifiedTypeName;
            }
        }
        public string DataConverterTypeNameShort {
            get {
                string result = DataConverterTypeName;
                if (result != null) {
                    // Reduces the assembly-qualified name to the bare class name, so
                    // "Ns.MyConverter, MyAsm" gives "MyConverter".
                    result = Utilities.GetSimpleTypeName(result);
                }
                return result;
            }
        }
        public DataConverter OptionalDataConverter {
            get {
                // The instance is created on first access and then cached. A null type name leaves
                // the result null, and a name that cannot be resolved makes Type.GetType throw.
                if (m_dataConverter == null && dataConverterAssemblyQualifiedTypeName != null) {
                    m_dataConverter = CreateDataConverterInstance(dataConverterAssemblyQualifiedTypeName);
                }
                return m_dataConverter;
            }
        }
        /// <summary>
        /// Counts the same three fields that EntryList emits, so the count always equals that
        /// list's length.
        /// </summary>
        public override int NumEntries {
            get {
                int count = 0;
                if (version != null) {
                    ++count;
                }
                if (digest != null) {
                    ++count;
                }
                if (DataConverterTypeName != null) {
                    ++count;
                }
                return count;
            }
        }
        [XmlIgnore]
        public override List<SystemTableEntry> EntryList {
            get {
                List<SystemTableEntry> list = new List<SystemTableEntry>();
                if (version != null) {
                    list.Add(new MySystemTableEntry(SystemTableKeyNameMetadataVersion, version));
                }
                if (digest != null) {
                    list.Add(new MySystemTableEntry(SystemTableKeyNameMetadataDigest, digest));
                }
                if (DataConverterTypeName != null) {
                    list.Add(new MySystemTableEntry(SystemTableKeyNameDataConverterTypeName, 
                        DataConverterTypeName));
                }
                return list;
            }
        }

        public VersionInfo()
            : base() {
        }
        public VersionInfo(string version)
            : this() {
            // A null or empty version throws ArgumentException, so every instance built through
            // this constructor, or one chained to it, has a version.
            Utilities.AssertNotNullOrEmpty(version, "version");
            this.version = version;
        }
        public VersionInfo(string version, string digest)
            : this(version) {
            this.digest = digest;
        }
        public VersionInfo(string version, string digest, string dataConverterTypeName)
            : this(version, digest) {
            this.dataConverterAssemblyQualifiedTypeName = dataConverterTypeName;
        }
        /// <summary>
        /// A null type gives a null type name, which leaves the converter unset.
        /// </summary>
        public VersionInfo(string version, string digest, Type dataConverterType)
            : this(version, digest, GetDataConverterTypeQualifiedName(dataConverterType)) {
        }
        public VersionInfo(string version, string digest, DataConverter dataConverter)
            : this(version, digest, dataConverter.GetType()) {
            // Caches the given instance, so OptionalDataConverter returns it without using
            // reflection.
            m_dataConverter = dataConverter;
        }
        public VersionInfo(SystemTable systemTable)
            : base(systemTable) { 
            // Each key is read only if present, and its field stays null otherwise; values are
            // taken from cloned entries.
            if (systemTable.IsPresent(SystemTableKeyNameMetadataVersion)) {
                version = systemTable.GetEntryClone(SystemTableKeyNameMetadataVersion).Value;
            }
            if (systemTable.IsPresent(SystemTableKeyNameMetadataDigest)) {
                digest = systemTable.GetEntryClone(SystemTableKeyNameMetadataDigest).Value;
            }
            if (systemTable.IsPresent(SystemTableKeyNameDataConverterTypeName)) {
                dataConverterAssemblyQualifiedTypeName = 
                    systemTable.GetEntryClone(SystemTableKeyNameDataConverterTypeName).Value;
            }
        }

        private static DataConverter CreateDataConverterInstance(string assemblyQualifiedName) {
            DataConverter result;
            Type type = CreateDataConverterType(assemblyQualifiedName);
            if (type == null) {
                throw new ApplicationException("Could not locate type '" + assemblyQualifiedName + "'");
            }
            result = CreateDataConverterInstance(type);
            return result;
        }
        private static DataConverter CreateDataConverterInstance(Type dataConverterType) {
            DataConverter result;
            // Activator.CreateInstance needs a public parameterless constructor, and the cast
            // throws InvalidCastException when the type does not derive from DataConverter.
            object obj = Activator.CreateInstance(dataConverterType);
            result = (DataConverter)obj;
            return result;
        }
        private static Type CreateDataConverterType(string assemblyQualifiedName) {
            // Passing true, true makes the lookup throw when the type is missing and match the
            // name ignoring case.
            Type result = Type.GetType(assemblyQualifiedName, true, true);
            return result;
        }
        public static VersionInfo CreateInstance(string metadataVersion) {
            VersionInfo result = null;
            // Null input returns null instead of throwing; an empty string still throws in the
            // constructor.
            if (metadataVersion != null) {
                result = new VersionInfo(metadataVersion);
            }
            return result;
        }
        private static string GetDataConverterTypeQualifiedName(Type dataConverterType) {
            string result = null;
            if (dataConverterType != null) {
                result = dataConverterType.AssemblyQualifiedName;
            }
            return result;
        }        
        public static VersionInfo GetDefaultInstance() {
            // Pairs the default "0.0" version with a fixed digest string.
            VersionInfo result = new VersionInfo(versionDefault, "ABABABAB");
            return result;
        }

        public int CompareTo(VersionInfo other) {
            // Compares the version strings as text, not as numbers, so "1.10" sorts before "1.9".
            return version.CompareTo(other.version);
        }

        private static string IncrementSuffix {
            get { return "_*"; }
        }
        public static void IncrementVersion(VersionInfo vi) {
            // Appends "_*", so "1.0" becomes "1.0_*"; repeated calls keep appending.
            vi.version += IncrementSuffix;
        }

        public void PrepareForXMLSerialization() {
            // Drops the cached converter; the next read of OptionalDataConverter rebuilds it from
            // the stored type name.
            if (m_dataConverter != null) {
                m_dataConverter = null;
            }
        }
        public static VersionInfo Read(DbProviderSpecifics provider) {
            Type typeExpected = typeof(VersionInfo);
            // The base Read is given the expected type, and its result is cast back to
            // VersionInfo.
            return (VersionInfo)SystemTableClient.Read(provider, typeExpected);
        }
        public static VersionInfo Read(DbProviderSpecifics provider, out SystemTable systemTable) {
            Type typeExpected = typeof(VersionInfo);
            return (VersionInfo)SystemTableClient.Read(provider, typeExpected, out systemTable);
        }
        public override void RemoveValue(string key) {
            switch (key) {
                case SystemTableKeyNameMetadataVersion:
                    version = null;
                    break;
                case SystemTableKeyNameMetadataDigest:
                    digest = null;
                    break;
                case SystemTableKeyNameDataConverterTypeName:
                    dataConverterAssemblyQualifiedTypeName = null;
                    break;
                default:
                    // Keys not handled here go to the base handler.
                    RemoveValueKeyNotFound(key);
                    break;
            }
        }
        /// <summary>
        /// Prints the version and digest separated by ", ", then the cached converter, or a line
        /// break when none is cached, then the type name in brackets; for example "1.0, d" followed
        /// by a newline and "[Ns.Conv, Asm]".
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            if (version != null) {
                sb.Append(version);
            }
            if (digest != null) {
                sb.Append(", ");
                sb.Append(digest);
            }
            if (m_dataConverter != null) {
                sb.Append(", ");
                sb.Append(m_dataConverter.ToString());
            }
            else {
                sb.Append(Environment.NewLine);
            }
            if (dataConverterAssemblyQualifiedTypeName != null) {
                sb.Append("[");
                sb.Append(dataConverterAssemblyQualifiedTypeName);
                sb.Append("]");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Reads the stored record, appends the suffix to its version, writes it back with Update
        /// and returns the previous version. When no record is read it returns null and changes
        /// nothing.
        /// </summary>
        public static string SetVersionSuffix(DbProviderSpecifics provider, string versionSuffix) {
            string oldVersion = null;
            VersionInfo vi = null;
            Utilities.AssertNotNull(versionSuffix, "versionSuffix");
            vi = VersionInfo.Read(provider);
            if (vi != null) {
                oldVersion = vi.version;
                vi.version += versionSuffix;
                vi.Update();
            }
            return oldVersion;
        }
        public static void Upgrading(DbProviderSpecifics provider) {
            // A stored version "2.1" becomes "2.1__upgrading".
            SetVersionSuffix(provider, "__upgrading");
        }
    }
}
