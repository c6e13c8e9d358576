using System;
using System.Xml.Serialization;

namespace DatabaseAdministrator
{
	/// <summary>
	/// A managed representation of a SqlColumn.
	/// A column exists by column name in a single table.
	/// Though similarly named columns may exist in more 
	/// than one table in the same database, the schema
	/// for the column will be different for each.
	/// </summary>
	[XmlInclude(typeof(MetadataColumnNumeric))]
	[XmlInclude(typeof(MetadataColumnBinary))]
	[XmlInclude(typeof(MetadataColumnDateTime))]
	[XmlInclude(typeof(MetadataDeprecated))]
	[XmlInclude(typeof(MetadataColumnText))]
	[XmlInclude(typeof(MetadataColumnBitField))]
	[XmlInclude(typeof(MetadataColumnBit))]
	[XmlInclude(typeof(MetadataColumnInternalError))]
	[XmlInclude(typeof(MetadataNotSupported))]
	[XmlInclude(typeof(MetadataInternalError))]
	[Serializable]
	public abstract class MetadataColumn : MetadataCommon
	{
		/// <summary>
		/// Name of column
		/// </summary>
		[XmlAttribute]
		public string columnName;

		/// <summary>
		/// Check(s) to apply to this column
		/// </summary>
		public MetadataProblem problem;

		/// <summary>
		/// Reference up to the container 
		/// </summary>
		[XmlIgnore]
		public MetadataTable table;

		/// <summary>
		/// Default ctor
		/// </summary>
		protected MetadataColumn() : base()
		{
		}

		/// <summary>
		/// Preferred ctor
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="metadata"></param>
		protected MetadataColumn(string columnName, Metadata metadata) : this()
		{
			// An empty name is accepted; only null is rejected, since the name is the column's
			// identifier in worklists.
			if (columnName == null)
			{
				throw new ArgumentException("MetadataColumn requires a column name.");
			}

			this.columnName = columnName;
			// The metadata reference is stored even when null.
			this.metadata = metadata;
		}

		/// <summary>
		/// Provide the worklist identifier of this object
		/// </summary>
		public override string Identifier
		{
			get
			{
				return columnName;
			}
		}

		/// <summary>
		/// Provide the Type string with the column name
		/// </summary>
		public override string TypeAndIdentifier
		{
			get
			{
				// Prefix keeps column identifiers distinct from other object types in worklist
				// output.
				return "Column:" + Identifier;
			}
		}

		/// <summary>
		/// Subclass must override
		/// </summary>
		public override string PropertiesSummary
		{
			get
			{
				return "MetadataColumn.PropertiesSummary(to override)";
			}
		}

		/// <summary>
		/// Implement member-wise comparison
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			bool bRet;

			// Non-column objects never compare equal, including different subclasses' comparison,
			// which is left to the two-argument Equals.
			if (obj is MetadataColumn)
			{
				bRet = this.Equals(obj, false);
			}
			else
			{
				bRet = false;
			}

			return bRet;
		}

		/// <summary>
		/// Too lazy to write hash for all the members
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Using the base hash keeps it unrelated to the member-wise Equals, so equal columns
			// may hash differently in hashed collections.
			return base.GetHashCode();
		}

		/// <summary>
		/// Format Column metadata messages for display
		/// </summary>
		/// <param name="severity">"Critical", "Recommend", "Advise"</param>
		/// <param name="providerDataType"></param>
		/// <param name="recommendedDataType"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static string GetSeverityMessage(Metadata.MetadataStatusSeverity severity, string providerDataType, string recommendedDataType, string message)
		{
			// Severity appears upper-cased on its own line, followed by the message and both data
			// types.
			return severity.ToString().ToUpper() + Environment.NewLine + message + Environment.NewLine + "Provider DataType: " + providerDataType + Environment.NewLine + "Recommended DataType: " + recommendedDataType + Environment.NewLine;
		}

	}
}
