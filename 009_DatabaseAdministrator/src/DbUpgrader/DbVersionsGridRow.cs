using System;
using System.Text;

using DatabaseAdministrator;

namespace DbUpgrader
{
	/// <summary>
	/// The Metadata decorator; add version info to steady-state metadata 
	/// </summary>
	public class DbVersionsGridRow
	{
		/// <summary>
		/// Backing for ProgramVersion property
		/// </summary>
		private Version m_programVersion;
		
		/// <summary>
		/// Backing for Metadata property
		/// </summary>
		private DatabaseAdministrator.Metadata m_metadata;

		/// <summary>
		/// Converter steps, if any, to bring a database to the 
		/// this DatabaseVersion from the previous version step.
		/// </summary>
		private DbConverter m_converter;

		/// <summary>
		/// Conversion steps, if any, to apply after 
		/// this DatabaseVersion is put in place. 
		/// </summary>
		private DbConverter m_postStep;

		/// <summary>
		/// Provide read access to the program version
		/// </summary>
		public Version ProgramVersion
		{
			get
			{
				return m_programVersion;
			}
		}

		/// <summary>
		/// Provide read access to the metadata version
		/// </summary>
		internal Version MetadataVersion
		{
			get
			{
				// Null when the row carries no metadata; DbVersionsGrid.GetMetadata walks back to
				// an earlier row for those.
				Version version = null;

				if (this.Metadata != null)
				{
					version = this.Metadata.MetadataVersion;
				}

				return version;
			}
		}

		/// <summary>
		/// Provide read access to the metadata instance
		/// </summary>
		public Metadata Metadata
		{
			get
			{
				return m_metadata;
			}
		}

		/// <summary>
		/// Provided read access to the converter instance
		/// </summary>
		internal DbConverter Converter
		{
			get
			{
				return m_converter;
			}
		}

		/// <summary>
		/// Converter steps, if any, to apply after the steady state
		/// metadata is in place.  
		/// </summary>
		/// <value>The post step.</value>
		internal DbConverter PostStep
		{
			get
			{
				return m_postStep;
			}
		}

		/// <summary>
		/// Constructor when no conversion steps are needed.
		/// </summary>
		public DbVersionsGridRow(Version ProgramVersion, Metadata metadata)
			: this(ProgramVersion, metadata, null, null)
		{
		}

		/// <summary>
		/// Constructor when post-step(S) are not needed...
		/// </summary>
		/// <param name="ProgramVersion"></param>
		/// <param name="metadata"></param>
		/// <param name="converter"></param>
		public DbVersionsGridRow(Version ProgramVersion, Metadata metadata, DbConverter converter)
			: this(ProgramVersion, metadata, converter, null)
		{
		}

		/// <summary>
		/// Preferred CTOR
		/// </summary>
		/// <param name="ProgramVersion"></param>
		/// <param name="metadata"></param>
		/// <param name="converter"></param>
		/// <param name="postStep"></param>
		public DbVersionsGridRow(Version ProgramVersion, Metadata metadata, DbConverter converter, DbConverter postStep)
		{
			m_programVersion = ProgramVersion;
			m_metadata = metadata;
			m_converter = converter;
			m_postStep = postStep;
		}

		/// <summary>
		/// Override for unhelpfull Object.Tostring()
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// Null members are left out of the text, so the output shows only what this row
			// carries.
			sb.Append(this.ProgramVersion);
			if (this.Metadata != null)
			{
				sb.Append(", ");
				sb.Append(this.Metadata.ToString());
			}
			if (this.Converter != null)
			{
				sb.Append(", ");
				sb.Append(this.Converter.ToString());
			}
			if (this.PostStep != null)
			{
				sb.Append(", ");
				sb.Append(this.PostStep.ToString());
			}

			return sb.ToString();
		}
	}
}
