using System;

namespace DatabaseAdministrator {

/// <summary>
/// A class to represent the version information for
/// separate program and metadata versions (version numbers) for a database.
/// One value is kept for the program version number
/// and one value is kept for the metadata version number.
/// </summary>
[Serializable]
public class DatabaseVersion
{
	// =================
	// Private members
	// =================
	private System.Version m_programVersion;
	private System.Version m_metadataVersion;


	//==================
	// Public members
	// =================

	public System.Version MetadataVersion {
		get { return m_metadataVersion; }
		set { m_metadataVersion = value; }
	}

	public System.Version ProgramVersion {
		get { return m_programVersion; }
		set { m_programVersion = value; }
	}

	/// <summary>
	/// Both versions stay null until set.
	/// </summary>
	public DatabaseVersion ()
	{
	}

	public DatabaseVersion (System.Version programVersion,
                                       System.Version metadataVersion)
	{
		m_programVersion = programVersion;
		m_metadataVersion = metadataVersion;
	}

	/// <summary>
	/// Check if another <see cref="DatabaseVersion"/> is equal to this one.
	/// </summary>
	/// <param name="obj">The <see cref="DatabaseVersion"/> to examine.</param>
	/// <returns><see langword="true"/> if the other 
	/// instance is equal to this one.</returns>
	public override bool Equals (object obj)
	{
		// Versions are compared with the System.Version equality operator, so two nulls are equal.
		if (obj == null)
			return false;
		if (obj.GetType () != this.GetType ())
			return false;

		DatabaseVersion other = (DatabaseVersion) obj;

		return
			(this.MetadataVersion == other.MetadataVersion &&
			 this.ProgramVersion == other.ProgramVersion);
	}

	/// <summary>
	/// Get a hash code for this <see cref="DatabaseVersion"/> instance.
	/// </summary>
	/// <returns>A hash code</returns>
	public override int GetHashCode ()
	{
		// A null version contributes zero to the hash, as Equals and ToString
		// accept nulls.
		int progVer = this.ProgramVersion == null ? 0 : this.ProgramVersion.GetHashCode ();
		int metaVer = this.MetadataVersion == null ? 0 : this.MetadataVersion.GetHashCode ();
		// Can overflow without a check only in a checked context; by default the sum wraps.
		return progVer + metaVer;
	}


	public override string ToString()
	{
		System.Text.StringBuilder versionString =
				new System.Text.StringBuilder ();

		// Example: program 2.1 and metadata 5.0 give "2.1 - 5.0"; with no metadata version the
		// text ends in " - ".
		if ((System.Version) ProgramVersion != null) {
			versionString.Append (ProgramVersion.ToString ());
			versionString.Append (" - ");
		}

		if ((System.Version) MetadataVersion != null) {
			versionString.Append (MetadataVersion.ToString ());
		}

		return versionString.ToString ();
	}

} // end public class DatabaseVersion
} // end namespace DatabaseAdministrator
