// =========================================================================
// FILE:		SystemTableClient.cs
//
// DESCRIPTION:
// Purpose of this class is to make SystemTable easier to use.
// It will parse a SystemTable into its components, but doesn't have to
// contain all the information that exists in the SystemTable.
// Different classes (subclasses of this class) may be used for different
// needs. E.g. DatabaseVersionInfo.
//
// ========================================================================

using System.Collections.Generic;
using System.Xml.Serialization;

namespace DatabaseAdministrator {
[System.Serializable]
public abstract class SystemTableClient
{
	[XmlIgnore]
	public abstract List<string> RequiredKeys
	{
		get;
	}

	[XmlIgnore]
    public abstract List<SystemTableEntry> EntryList
    {
        get;
    }

	public abstract int NumEntries
	{
		get;
	}

	// ===================
    // Functions
    // ===================

	/// <summary>
	/// Remove the specified entry from this SystemTable client both in memory and on
	/// disk in the database.
	/// </summary>
	/// <param name="entry">The entry that is to be removed.</param>
	public bool Remove (SystemTableEntry entry)
	{
		return Remove (entry.Key);
	}

	/// <summary>
	/// Remove the specified entry from this SystemTable client both in memory and on
    /// disk in the database.
	/// </summary>
	/// <param name="key">The entry key is to be removed.</param>
	public bool Remove (string key)
	{
		// The in-memory value is cleared even when the key is missing from the table; the database
		// is updated only if the table removal succeeded.
		RemoveValue (key);
		bool rc = this.m_st.Remove (key);
		if (rc == true)
			rc = this.m_st.UpdateSystemTable ();

		return rc;
	}

	public abstract void RemoveValue (string key);

	public void RemoveValueKeyNotFound (string key)
	{
		// nothing to do
	}

	public bool Update()
	{
	    m_st.Update(this);
	    return m_st.UpdateSystemTable();
	}

	protected SystemTableClient ()
	{
	}

	protected SystemTableClient (SystemTable systemTable)
	{
		m_st = systemTable;
	}

	public object Clone()
	{
		// Shallow copy: the clone shares the same SystemTable.
		object o = this.MemberwiseClone();
		return o;
	}

	/// <summary>
	/// Reads the system table.
	/// </summary>
	/// <param name="provider">The provider.</param>
	/// <param name="typeSystemTableClient">The type system table client.</param>
	/// <returns></returns>
	protected static SystemTableClient Read
            (DbProviderSpecifics provider, System.Type typeSystemTableClient)
	{
		SystemTable systemTable;
		return Read (provider, typeSystemTableClient, out systemTable);
	}   // end public static SystemTableClient Read (provider, typeSystemTableClient)

	protected static SystemTableClient Read
            (DbProviderSpecifics provider, System.Type typeSystemTableClient,
			out SystemTable systemTable)
	{
		SystemTableClient stc = null;

		// A null result means no system table exists; the client is then null as well.
		systemTable = SystemTable.ReadSystemTable (provider, new MySystemTableEntry());

		if (systemTable != null)
			stc = Read (typeSystemTableClient, systemTable);

		return stc;
	}   // end public static SystemTableClient Read (provider, typeSystemTableClient, out systemTable)
	
    private static SystemTableClient Read(System.Type typeSystemTableClient, SystemTable systemTable)
	{
		SystemTableClient df = null;

		// Check if the systemTable is relevant
		SystemTableClient dfr =
                (SystemTableClient) System.Activator.CreateInstance(typeSystemTableClient);
		List<string> requiredKeys = dfr.RequiredKeys;

		// A null key list accepts any system table.
		if (requiredKeys == null || IsPresentSystemTableClient (systemTable, requiredKeys))
		{
		// Create instance and call constructor for this new SystemTableClient.
			object[] arguments = new object[] {systemTable};
			df = (SystemTableClient)
                System.Activator.CreateInstance(typeSystemTableClient, arguments);
		}

		return df;
	}


	private static bool IsPresentSystemTableClient
                (SystemTable systemTable, List<string> requiredKeys)
	{
		bool rc = false;

		// Be generous and accept if any one of these entries are present.
		foreach (string key in requiredKeys)
		{
			rc = systemTable.IsPresent (key);
			if (rc == true)
				break;
		}

		return rc;
	}

	protected SystemTable m_st;

	public static SystemTableClient Update (DbProviderSpecifics provider, SystemTableClient stcAfter)
	{
		SystemTableClient stcBefore = null;

		Utilities.AssertNotNull (stcAfter, "stcAfter");
		SystemTable systemTable;
		System.Type stcType = stcAfter.GetType ();
		// The old client is returned so the caller can compare it with the new values; it is null
		// when no matching entries existed.
		stcBefore = SystemTableClient.Read (provider, stcType, out systemTable);

		if (systemTable == null) {
			// Without a system table a new one is created from the client and written whole;
			// otherwise the entries are added or updated in place.
			systemTable = new SystemTable (stcAfter);
			systemTable.WriteSystemTable (provider);
		}
		else {
			if (stcBefore == null)
				systemTable.Add (stcAfter);
			else
				systemTable.Update (stcAfter);
			systemTable.UpdateSystemTable ();
		}

		return stcBefore;
	}
}
}
