using System;
using System.Collections.Generic;
using System.Text;

namespace DatabaseAdministrator
{

	//=============================================================================

	public class DatabaseVersionInfo : SystemTableClient
	{
		// =====================
        // Type members
        // =====================
		public const string SystemTableKeyNameProgramVersion = "db_version.ProgramVersion";
		public const string SystemTableKeyNameMetadataVersion = "db_version.MetadataVersion";

		public override List<string> RequiredKeys
		{
			// RequiredKeys only decide whether the system table is relevant: one present key is
			// enough, see IsPresentSystemTableClient.
			get {	// We don't necessarily need both for a DB to be regarded as versioned.
					// The versions must be both or none in that case.
				List<string> l = new List<string>();

				l.Add (SystemTableKeyNameProgramVersion);
				l.Add (SystemTableKeyNameMetadataVersion);

				return l;
			}
		}

		// ===================
        // Accessors
        // ===================

		public DatabaseVersion DatabaseVersion
		{
			get { return m_dbVersion; }
			set { m_dbVersion = value; }
		}

		public System.Version MetadataVersion
		{
			get {
				System.Version v = null;
				if (m_dbVersion != null)
					v = m_dbVersion.MetadataVersion;
				return v;
			}
		}

		public System.Version ProgramVersion
		{
			get {
				System.Version v = null;
				if (m_dbVersion != null)
					v = m_dbVersion.ProgramVersion;
				return v;
			}
		}

		/// <summary>
		/// Counts only the versions that are set, from 0 to 2.
		/// </summary>
		public override int NumEntries
		{
			get {
				int n = 0;
				if ((System.Version)null != ProgramVersion)
					n++;
				if ((System.Version)null != MetadataVersion)
					n++;
				return n;
			}
		}

		/// <summary>
		/// Builds a new list on each call; a null version produces no entry rather than an entry
		/// with an empty value.
		/// </summary>
		public override List<SystemTableEntry> EntryList
		{
			get {
				List<SystemTableEntry> entryList = new List<SystemTableEntry>();

				if (this.DatabaseVersion != null) {
					if ((System.Version)null != ProgramVersion)
						entryList.Add (new MySystemTableEntry
										(SystemTableKeyNameProgramVersion, ProgramVersion.ToString ()));

					if ((System.Version)null != MetadataVersion)
						entryList.Add (new MySystemTableEntry
										(SystemTableKeyNameMetadataVersion, MetadataVersion.ToString ()));
				}

				return entryList;
			}
		}

		// ==================
        // Private members
        // ==================

		private DatabaseVersion m_dbVersion;


		// ==================
		// Ctors and Factory
        // ==================

		public DatabaseVersionInfo ()
		{
			// nothing to do
		}

		public DatabaseVersionInfo (DatabaseVersion dbv)
		{
			this.DatabaseVersion = dbv;
		}

		public DatabaseVersionInfo (SystemTable systemTable) : base (systemTable)
		{
			// Check if the systemTable has the right entries and create DatabaseVersion object.
			System.Version progVer = null;
			System.Version metaVer = null;

			if (systemTable.IsPresent (SystemTableKeyNameProgramVersion)) {
				string valueString = systemTable.GetEntryClone (SystemTableKeyNameProgramVersion).Value;
				// System.Version throws on text it cannot parse, so a malformed stored value
				// aborts construction.
				progVer = new System.Version (valueString);
			}

			if (systemTable.IsPresent (SystemTableKeyNameMetadataVersion)) {
				string valueString = systemTable.GetEntryClone (SystemTableKeyNameMetadataVersion).Value;
				metaVer = new System.Version (valueString);
			}

			// Both keys must be present once the table is accepted, even though a single key is
			// enough for the relevance check.
			Utilities.Assert (progVer != null && metaVer != null);	// måste finnas!

			m_dbVersion = new DatabaseVersion (progVer, metaVer);
		}

		/// <summary>
		/// Create a database version object from information read from the specified database.
		/// If the reading fails, null is returned.
		/// </summary>
		/// <returns><see cref="null"/> or the instance.</returns>
		public static DatabaseVersionInfo Read (DbProviderSpecifics provider)
		{
			Type typeSystemTableClient = typeof (DatabaseVersionInfo);
			return (DatabaseVersionInfo) SystemTableClient.Read (provider, typeSystemTableClient);
		}

		/// <summary>
		/// Create a database version object from information read from the specified database.
		/// If the reading fails, null is returned.
		/// The systemTable is also returned.
		/// </summary>
		/// <returns><see cref="null"/> or the instance.</returns>
		public static DatabaseVersionInfo Read (DbProviderSpecifics provider, out SystemTable systemTable)
		{
			Type typeSystemTableClient = typeof (DatabaseVersionInfo);
			return (DatabaseVersionInfo) SystemTableClient.Read (provider, typeSystemTableClient, out systemTable);
		}

		// ===========
        // Functions
        // ===========


		public override void RemoveValue (string key)
		{
			// When there is no DatabaseVersion an unknown key is silently ignored as well.
			if (this.DatabaseVersion != null) {
				switch (key) {
				case SystemTableKeyNameProgramVersion:
					this.DatabaseVersion.ProgramVersion = null;
					break;
				case SystemTableKeyNameMetadataVersion:
					this.DatabaseVersion.MetadataVersion = null;
					break;
				default:
					RemoveValueKeyNotFound (key);
					break;
				}
			}
		}


		public override string ToString ()
		{
			StringBuilder returnString = null;

			if (this.DatabaseVersion != null) {
				returnString = new StringBuilder ();

				returnString.Append (this.DatabaseVersion.ToString ());
			}

			// Returns null instead of an empty string when there is no version.
			return (returnString == null) ? null : returnString.ToString ();
		}

	} // end class DatabaseVersionInfo
}	// end namespace DatabaseAdministrator
