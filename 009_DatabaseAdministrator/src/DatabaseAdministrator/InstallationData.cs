using System.Collections.Generic;

namespace DatabaseAdministrator
{
	/// <summary>
	/// Data for "Installation" part of
	/// SystemTable manipulation
	/// </summary>
	public class InstallationData : SystemTableClient
	{
		/// <summary>
		/// Const for name of entry
		/// </summary>
		public const string SystemTableKeyNameGUID = "installation.GUID";

		private string m_installationGUID;


		/// <summary>
		/// Provide the key list for the InstallationData class
		/// </summary>
		public override List<string> RequiredKeys
		{
			get
			{
				// A new list on every call, so callers may change it freely.
				return new List<string>(new string[]{
					SystemTableKeyNameGUID
				});
			}
		}

		/// <summary>
		/// Installation GUID property backing
		/// </summary>
		public string InstallationGUID
		{
			get
			{
				return m_installationGUID;
			}
			set
			{
				m_installationGUID = value;
			}
		}

		/// <summary>
		/// NumEntries implementation
		/// </summary>
		public override int NumEntries
		{
			get
			{
				int ret = 0;
				// A null GUID counts as no entry, so an instance without a GUID writes nothing to
				// the system table.
				if (this.InstallationGUID != null)
					ret++;
				return ret;
			}
		}

		/// <summary>
		/// Override of abstract in base class
		/// </summary>
		public override List<SystemTableEntry> EntryList
		{
			get
			{
				List<SystemTableEntry> l = new List<SystemTableEntry>();

				// Kept in step with NumEntries: one entry only when the GUID is set.
				if (InstallationGUID != null)
				{
					l.Add(new MySystemTableEntry(SystemTableKeyNameGUID, this.InstallationGUID));
				}

				return l;
			}
		}

		/// <summary>
		/// Default CTOR
		/// </summary>
		public InstallationData()
		{
		}

		/// <summary>
		/// Preferred CTOR
		/// </summary>
		/// <param name="guid"></param>
		public InstallationData(string guid) : this()
		{
			m_installationGUID = guid;
		}

		/// <summary>
		/// Use to manufacture a value for a "custom" (PlaformNeutral)
		/// conversion target DBMS.   A valid "none value" is used.
		/// </summary>
		/// <returns></returns>
		public static InstallationData GetDefaultInstance()
		{
			// Fixed placeholder GUID for targets with no real installation identity.
			InstallationData data = new InstallationData("FFFFFFFFFF");
			return data;
		}

		/// <summary>
		/// Override implementation
		/// </summary>
		/// <param name="key"></param>
		public override void RemoveValue(string key)
		{
			switch (key)
			{
				// Clearing the field means the GUID is no longer reported through NumEntries or
				// EntryList.
				case SystemTableKeyNameGUID:
					m_installationGUID = null;
					break;

				default:
					// Unknown keys go to the base class handler rather than being ignored here.
					RemoveValueKeyNotFound(key);
					break;
			}
		}

		/// <summary>
		/// Intended for use in an interactive situation where "echo" needed; 
		/// otherwise callers use the collection/properties to read the data 
		/// element(s).
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// May be null when no GUID is set.
			return this.InstallationGUID;
		}
	}
}
