/*
 * Writes a titled, read-only table to the current Excel sheet: the title goes in the top cell,
 * then one row per row header and one numeric column per column header, all filled from a shared
 * data array.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace ExcelClient {
	// A class to generically allow for data with variable headings.
	public class WebTimeRawList : IWebTimeExcelList {
		public WebTimeRawList(string header, string[] columnHeaders, string[] rowHeaders, object[,] data) {

			Worksheet sheet = Globals.ThisAddIn.CurrentSheet;
			var table = new ExcelRawTable("rawtable", columnHeaders);
			
			// Every row shares the same data array and keeps only its own index, so the data must
			// be indexed as [column, row].
			table.AddRowRange(Enumerable.Range(0, rowHeaders.Length).Select(r => new RawExcelRow { Header = rowHeaders[r], Data = data, RowIndex = r }));
			// Write header
			sheet.SetValue(0,0,header,"@");
			table.WriteToSheet(sheet, 1);

		}
	
		public void Save() {

		}
		
	}

	

	public class RawExcelRow {
		public string Header;
		public object[,] Data;
		public int RowIndex;
	}


	public class ExcelRawTable : ExcelTable<RawExcelRow> {
		public ExcelRawTable(string name, string[] columnHeaders) : base(name) {
			AddReadOnlyColumn("", r => r.Header);
			for(int i = 0; i < columnHeaders.Length; i++) {
				// Copied so each lambda keeps its own column index.
				int columnIndex = i;
				// Unboxing to double? requires each cell to hold a double or null.
				AddReadOnlyColumn(columnHeaders[i], r => (double?)r.Data[columnIndex, r.RowIndex], "0.00");
			}
		}
	}
}
