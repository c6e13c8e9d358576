/*
 * Extends a system-table entry with an optional 32-bit integer that travels through construction,
 * row reading, metadata column building, ordering, row writing and text output. Writing the
 * integer back to a row depends on the stored debug level.
 */
using System;
using System.Data;

namespace DatabaseAdministrator
{
	public class MySystemTableEntry : SystemTableEntry
	{
		public Int32		IntValue;
		/// <summary>
		/// Set only by the constructors that take a debug level; any nonzero value makes
		/// DataTableWriteRow skip the IntValue column.
		/// </summary>
		private readonly Int16 m_debugLevelMask;
	
		public MySystemTableEntry()
		{
		}

		public MySystemTableEntry(string key, string value)
			: base(key, value)
		{
		}

		//------------------------------------------------------------------------------
		public MySystemTableEntry(string key, string value, Int16 debugLevel)
			: base(key, value, debugLevel)
		{
			m_debugLevelMask = debugLevel;
		}

		//------------------------------------------------------------------------------
		public MySystemTableEntry(string key, string value, int intValue)
			: this(key, value)
		{
			this.IntValue = intValue;
		}

		//------------------------------------------------------------------------------
		public MySystemTableEntry(string key, string value, int intValue, Int16 debugLevel)
			: this(key, value, intValue)
		{
			// The chain reaches the two-string base constructor, so the debug level is recorded
			// here rather than in the base.
			m_debugLevelMask = debugLevel;
		}

		//------------------------------------------------------------------------------
		public MySystemTableEntry(System.Data.DataRow row)
			: base(row)
		{
		object column = row[SystemTableColumnNameIntValue];
			
		// A DBNull cell leaves IntValue at its default of 0.
		if (column != null && column != DBNull.Value)
					IntValue = (Int32)column;
		}
	
		// BuildMetadataTableColumns
		//--------------------------------------------------------------------------------------------
		public override void BuildMetadataTableColumns(MetadataTable table)
		{
		MetadataColumnData column;

			base.BuildMetadataTableColumns(table);
			Metadata metadata = table.metadata;

			column = new MetadataColumnNumeric(SystemTableColumnNameIntValue, metadata, DbType.Int32) {
				isNullable = true	, } ;
			table.AddColumn(column);

		} // end BuildMetadataTableColumns

		//------------------------------------------------------------------------------
		public override int CompareTo(SystemTableEntry rhs)
		{
		Int32 retVal = base.CompareTo(rhs);

			if (retVal == 0)
				retVal = IntValue - ((MySystemTableEntry)rhs).IntValue;
			return (retVal);
		}
	
		//------------------------------------------------------------------------------
		public override void DataTableWriteRow(DataRow dr)
		{
			base.DataTableWriteRow(dr);

			if (m_debugLevelMask == 0)
			{
				Utilities.SetValue(dr, SystemTableColumnNameIntValue, this.IntValue);
			}
		}

		//--------------------------------------------------------------------------------------------
		public override string ToString()
		{
		// Appends the integer after a separator, e.g. the base text followed by "|42".
		string retVal = base.ToString() + "|" + IntValue;

			return (retVal);
		}
	
		/// <summary>
		/// Column name shared by row reading, metadata building and row writing.
		/// </summary>
		static string	SystemTableColumnNameIntValue	= "IntValue";
	}		
}
