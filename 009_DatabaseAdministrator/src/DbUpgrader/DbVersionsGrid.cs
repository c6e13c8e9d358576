using System;
using System.Collections.Generic;
using System.Text;

using DatabaseAdministrator;

namespace DbUpgrader
{
	/// <summary>
	/// A collection of DbVersionGridRow instances with support for 
	/// determining the version number of an arbitrary steady state
	/// metadata artifact, and support for locating the set of 
	/// DbVersionGridRow instances required to progress a database 
	/// from state A to state B.
	/// </summary>
	public abstract class DbVersionsGrid
	{
		/// <summary>
		/// The list of possible changes for the Db against which the upgrade is processing
		/// </summary>
		private List<DbVersionsGridRow> m_gridRows;

		/// <summary>
		/// Implementation is a where the custom coding to support version 
		/// grid entries are stored.
		/// </summary>
		protected abstract void BuildMyVersionsGrid();

		/// <summary>
		/// Provide read-only access to the list of steps
		/// </summary>
		public ICollection<DbVersionsGridRow> GridRows
		{
			get
			{
				return m_gridRows;
			}
		}

		/// <summary>
		/// Report the number of rows in this container
		/// </summary>
		public int NumRows
		{
			get
			{
				int rows = 0;

				if (m_gridRows != null)
					rows = m_gridRows.Count;

				return rows;
			}
		}

		/// <summary>
		/// Default ctor; builds and validates the grid
		/// </summary>
		public DbVersionsGrid()
		{
			// Call the subclass constructor to set up the database version states
			BuildMyVersionsGrid();

			// Sort does nothing, so rows stay in the order added; the upgrade path depends on
			// subclasses adding rows from oldest to newest.
			Sort();

			// Very important - validate the data
			Utilities.AssertNotNull(this.GetMetadataExpected());
		}

		/// <summary>
		/// Type-specific function for managing the data df this data object
		/// </summary>
		/// <param name="row"></param>
		protected void AddRow(DbVersionsGridRow row)
		{
			if (m_gridRows == null)
				m_gridRows = new List<DbVersionsGridRow>();

			m_gridRows.Add(row);
		}

		/// <summary>
		/// Access a GridRow instance matching the desired program version
		/// </summary>
		/// <param name="programVersion"></param>
		/// <returns></returns>
		public DbVersionsGridRow GetGridRow(Version programVersion)
		{
			DbVersionsGridRow row = null;

			if (m_gridRows != null)
			{
				// Version's == compares values, so any Version with the same components finds the
				// row; the first match is returned.
				row = m_gridRows.Find(delegate(DbVersionsGridRow param) { return param.ProgramVersion == programVersion; });
			}

			return row;
		}

		/// <summary>
		/// Retrieve the next grid row (source, target)
		/// </summary>
		/// <param name="programVersion">The SOURCE program version</param>
		/// <returns></returns>
		public DbVersionsGridRow GetGridRowNext(Version programVersion)
		{
			DbVersionsGridRow row = null;

			DbVersionsGridRow target = GetGridRow(programVersion);
			// An unknown source version has no next row, which UpgradeDatabase reports as an
			// unexpected loop exit.
			if (target != null)
			{
				// Look at next row, too
				int index = m_gridRows.IndexOf(target);
				if (++index < m_gridRows.Count)
				{
					row = m_gridRows[index];
				}
			}

			return row;
		}

		/// <summary>
		/// Based on an application (version) determine the Metadata instance 
		/// which will match the data content of that software release.  
		/// </summary>
		/// <param name="programVersion"></param>
		/// <returns></returns>
		public Metadata GetMetadata(Version programVersion)
		{
			DbVersionsGridRow row = GetGridRow(programVersion);
			return GetMetadata(row);
		}

		public Metadata GetMetadata(DbVersionsGridRow row)
		{
			Metadata metadata = null;

			if (m_gridRows != null)
			{
				// Walks back from the given row to the nearest earlier row with metadata, so a row
				// without metadata inherits its predecessor's structure. Example: rows 1.0 (M1),
				// 1.1 (none), 1.2 (M2); asking for 1.1 gives M1. A row not in the grid gives index
				// -1 and therefore null.
				for (int index = m_gridRows.IndexOf(row); index >= 0 && metadata == null; metadata = row.Metadata, index--)
				{
					row = m_gridRows[index];
				}
			}
			return metadata;
		}

		/// <summary>
		/// Given a ProgramVersion, retrieve the corresponding metadataVersion
		/// </summary>
		/// <param name="programVersion"></param>
		/// <returns></returns>
		public DatabaseVersion GetDatabaseVersion(Version programVersion)
		{
			DbVersionsGridRow row = GetGridRow(programVersion);
			// Throws if the program version is not in the grid, and again if no row up to it has
			// metadata.
			Version progVersion = row.ProgramVersion;
			Utilities.Assert(progVersion == programVersion);

			Metadata metadata = this.GetMetadata(row);
			Version metadataVersion = metadata.MetadataVersion;

			DatabaseVersion dbvExpected = new DatabaseVersion(programVersion, metadataVersion);

			return dbvExpected;
		}

		/// <summary>
		/// Return the DatabaseVersion instance associated with "just install" 
		/// </summary>
		public DatabaseVersion GetDatabaseVersionExpected()
		{
			DatabaseVersion dbVersion;
			Version programVersion = this.GetProgramVersionExpected();
			Version metadataVersion = this.GetMetadataVersionExpected();

			dbVersion = new DatabaseVersion(programVersion, metadataVersion);
			return dbVersion;
		}

		/// <summary>
		/// Return the MetadataVersion instance associated with "just install" 
		/// </summary>
		public Version GetMetadataVersionExpected()
		{
			Version version;

			Metadata metadata = this.GetMetadataExpected();
			version = metadata.MetadataVersion;

			return version;
		}

		/// <summary>
		/// Return highest metadata 
		/// </summary>
		/// <returns></returns>
		public Metadata GetMetadataExpected()
		{
			// Throws if the grid is empty or no row has metadata; the constructor checks this up
			// front.
			DbVersionsGridRow lastWithMetadata = m_gridRows.FindLast(delegate(DbVersionsGridRow param) { return param.Metadata != null; });
			Metadata metadata = lastWithMetadata.Metadata;

			return metadata;
		}

		/// <summary>
		/// Return the ProgramVersion instance associated with "just install" 
		/// </summary>
		public Version GetProgramVersionExpected()
		{
			// We need the final entry of the grid.
			int lastRow = m_gridRows.Count - 1;
			DbVersionsGridRow row = m_gridRows[lastRow];

			return row.ProgramVersion;
		}

		/// <summary>
		/// Ordering hook for the grid rows; rows are kept in the order added.
		/// </summary>
		private void Sort()
		{
		}

		/// <summary>
		/// Arrange for this instance to say glib stuff about itself
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string str = null;

			StringBuilder sb = new StringBuilder();
			sb.Append(base.ToString());
			if (GridRows != null)
			{
				sb.Append(" - ");
				sb.Append(GridRows.Count);
				sb.Append(" rows");
			}
			// Always true; str is the built text.
			if (sb != null)
			{
				str = sb.ToString();
			}

			return str;
		}
	}
}
