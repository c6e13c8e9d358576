/*
 * Builds an object tree that XmlSerializer turns into a ReportData XML document and reads back.
 * XmlReportData and XmlPageHeader each keep ArrayLists that their Add methods append to. Each list
 * is also exposed as a typed array property, which is what gets serialized. Tables carry a header
 * and rows, each a list of Column strings. Text and header entries share the id attribute and text
 * value of XmlReportNode.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace LanvoTo.Component.Reports
{
	/// <summary>
	/// The XmlReportData class holds all variables that are send to the xslt file
	/// It contains text, tables and header information
	/// </summary>
	[XmlRoot("ReportData")]
	public class XmlReportData
	{
		/// <summary>
		/// Each stored text becomes its own repeated Text element directly under ReportData, with
		/// no wrapping array element.
		/// </summary>
		[XmlElement("Text")]
		public XmlReportText[] TextData
		{
			get {
					// Every read builds a new array from the list, so replacing entries in the
					// returned array leaves the report unchanged, though the entry objects are
					// shared.
					XmlReportText[] texts = new XmlReportText[TextArray.Count];
					TextArray.CopyTo(texts);
					return texts;
				}
			set {
					// A null assignment is ignored and keeps the current entries; any other array
					// replaces all of them.
					if(value == null) return;
					XmlReportText[] texts = (XmlReportText[])value;
					TextArray.Clear();
					foreach(XmlReportText text in texts)
						TextArray.Add(text);
				}
		}
		
		[XmlElement("Table")]
		public XmlReportTable[] TableData
		{
			get {
					XmlReportTable[] tables = new XmlReportTable[TableArray.Count];
					TableArray.CopyTo(tables);
					return tables;
				}
			set {
					if(value == null) return;
					XmlReportTable[] tables = (XmlReportTable[])value;
					TableArray.Clear();
					foreach(XmlReportTable table in tables)
						TableArray.Add(table);
				}
		}
		
		/// <summary>
		/// XmlSerializer skips private fields, so these lists reach the XML only through the array
		/// properties.
		/// </summary>
		private ArrayList TextArray;
		private ArrayList HeaderArray;
		private ArrayList TableArray;
		private ArrayList PageHeaderArray;
		
		[XmlElement("PageHeader")]
		public XmlPageHeader[] PageHeaderData
		{
			get {
					XmlPageHeader[] headers = new XmlPageHeader[PageHeaderArray.Count];
					PageHeaderArray.CopyTo(headers);
					return headers;
				}
			set {
					if(value == null) return;
					XmlPageHeader[] headers = (XmlPageHeader[])value;
					PageHeaderArray.Clear();
					foreach(XmlPageHeader header in headers)
						PageHeaderArray.Add(header);
				}
		}
		
		[XmlElement("Header")]
		public XmlReportHeader[] HeaderData
		{
			get {
					XmlReportHeader[] headers = new XmlReportHeader[HeaderArray.Count];
					HeaderArray.CopyTo(headers);
					return headers;
				}
			set {
					if(value == null) return;
					XmlReportHeader[] headers = (XmlReportHeader[])value;
					HeaderArray.Clear();
					foreach(XmlReportHeader header in headers)
						HeaderArray.Add(header);
				}
		}
		
		/// <summary>
		/// All four lists must exist before any property or Add call, since each dereferences its
		/// list; the parameterless form is also what XmlSerializer uses when reading.
		/// </summary>
		public XmlReportData()
		{
			TextArray = new ArrayList();
			HeaderArray = new ArrayList();
			TableArray = new ArrayList();
			PageHeaderArray = new ArrayList();
		}

		/// <summary>
		/// Entries keep the order of the calls, and repeated ids are stored as separate entries.
		/// </summary>
		public void AddHeader(string id, string value)
		{
			HeaderArray.Add(new XmlReportHeader(id, value));
		}
		
		public void AddText(string id, string value)
		{
			XmlReportText text = new XmlReportText(id, value);
			TextArray.Add(text);
		}
		
		public void AddTable(XmlReportTable table)
		{
			TableArray.Add(table);
		}

		public void AddPageHeader(XmlPageHeader pageHeader)
		{
			PageHeaderArray.Add(pageHeader);
		}
	}

	public class XmlReportTable
	{
		/// <summary>
		/// Starts empty rather than null, so a table built without an id still has a defined id
		/// attribute.
		/// </summary>
		private string _id = "";

		[XmlAttribute("id")]
		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}
		
		/// <summary>
		/// Public field, so XmlSerializer writes it directly as the table's Header element.
		/// </summary>
		[XmlElement("Header")]
		public XmlReportTableHeader Header;

		[XmlElement("Row")]
		public XmlReportTableRow[] Row
		{
			get {
					// Each Row element holds one row; reading returns a fresh array in the order
					// AddRow was called.
					XmlReportTableRow[] row = new XmlReportTableRow[_row.Count];
					_row.CopyTo(row);
					return row;
				}
			set {
					if(value == null) return;
					XmlReportTableRow[] row = (XmlReportTableRow[])value;
					_row.Clear();
					foreach(XmlReportTableRow rowPart in row)
						_row.Add(rowPart);
				}
		}
		
		private ArrayList _row;

		public XmlReportTable()
		{
			Header = new XmlReportTableHeader();   
			_row = new ArrayList();
		}
		
		public XmlReportTable(string id)
		{
			_id = id;
			Header = new XmlReportTableHeader();
			_row = new ArrayList();
		}
		
		/// <summary>
		/// Header names become columns in enumeration order; a null sequence throws in the foreach.
		/// </summary>
		public XmlReportTable(string id, System.Collections.Generic.IEnumerable<string> headers)
		{
			_id = id;
			Header = new XmlReportTableHeader();
			_row = new ArrayList();
			foreach(string header in headers)
				Header.AddColumn(header);
		}

		/// <summary>
		/// For new XmlReportTable("t", "A", "B") the header gets columns A and B. A call with only
		/// "t" binds to the single-string constructor instead, which leaves the header empty.
		/// </summary>
		public XmlReportTable(string id, params string[] headers)
			: this(id, (System.Collections.Generic.IEnumerable<string>)headers)
		{
		}

		/// <summary>
		/// Appends to any existing columns rather than replacing them; an element that is not a
		/// string throws InvalidCastException in the foreach cast.
		/// </summary>
		public virtual void SetTableHeaders(ArrayList headers)
		{
			foreach(string header in headers)
			{
				Header.AddColumn(header);
			}
		}
		
		public void AddRow(XmlReportTableRow row)
		{
			_row.Add(row);
		}
	}

	public class XmlReportTableRow
	{
		/// <summary>
		/// Cell values come out as repeated Column elements, in AddColumn order, with no check that
		/// the count matches the table header.
		/// </summary>
		[XmlElement("Column")]
		public string[] column
		{
			get {
					string[] c = new string[Columns.Count];
					Columns.CopyTo(c);
					return c;
				}
			set {
					if(value == null) return;
					string[] c = (string[])value;
					Columns.Clear();
					foreach(string i in c)
						Columns.Add(i);
				}
		}
		private ArrayList Columns;
		
		public XmlReportTableRow()
		{
			Columns = new ArrayList();
		}
		
		public void AddColumn(string columnValue)
		{
			Columns.Add(columnValue);
		}
	}
	
	public class XmlReportTableHeader
	{
		/// <summary>
		/// Uses the same Column element shape as a row, so header and rows can be matched by
		/// position.
		/// </summary>
		[XmlElement("Column")]
		public string[] column
		{
			get {
					string[] c = new string[Columns.Count];
					Columns.CopyTo(c);
					return c;
				}
			set {
					if(value == null) return;
					string[] c = (string[])value;
					Columns.Clear();
					foreach(string i in c)
						Columns.Add(i);
				}
		}
		private ArrayList Columns;
		
		public XmlReportTableHeader()
		{
			Columns = new ArrayList();
		}

		public void AddColumn(string columnValue)
		{
			Columns.Add(columnValue);
		}
	}
	
	/// <summary>
	/// Shared base for texts and headers: the id goes to an attribute and the value becomes the
	/// element's text content.
	/// </summary>
	public class XmlReportNode
	{
		// Variables
		private string _value = "";
		private string id = "";

		// Constructors
		public XmlReportNode()
		{}
		
		public XmlReportNode(string id, string initvalue)
		{
			// The value is assigned through the property, so the field keeps its empty-string
			// default only when no value is passed.
			Value = initvalue;
			this.id = id;
		}

		public XmlReportNode(string id)
		{
			this.id = id;
		}

		// Properties

		[XmlAttribute("id")]
		public string Id
		{
			get {
					return id;
				}
			set {
					id = value;
				}
		}

		/// <summary>
		/// XmlText makes the value the element's inner text, so a null or empty value gives an
		/// element with no content.
		/// </summary>
		[XmlText]
		public string Value
		{
			set {
					_value = value;
				}
			get {
					return _value;
				}
		}


	} // XmlReportNode class


	/// <summary>
	/// Adds no members; it differs from XmlReportHeader only by the element name it is serialized
	/// under.
	/// </summary>
	public class XmlReportText : XmlReportNode
	{
		// constructors
		public XmlReportText(string id, string value) : base(id, value)
		{}
		/// <summary>
		/// A public parameterless constructor is needed for XmlSerializer to create instances while
		/// reading.
		/// </summary>
		public XmlReportText() : base()
		{}
		public XmlReportText(string id) : base(id)
		{}
	}

	public class XmlReportHeader : XmlReportNode
	{
		// constructors
		public XmlReportHeader(string id, string value) : base(id, value)
		{}
		public XmlReportHeader() : base()
		{}
		public XmlReportHeader(string id) : base(id)
		{}
	}

	/// <summary>
	/// Groups its own texts, headers and tables under one PageHeader element, using the same
	/// array-property pattern as XmlReportData.
	/// </summary>
	public class XmlPageHeader
	{
		private ArrayList contentText;
		private ArrayList contentHeader;
		private ArrayList contentTable;
		
		private string _id = "";
		[XmlAttribute("id")]
		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public XmlPageHeader(string id)
		{
			_id = id;
			contentText = new ArrayList();
			contentHeader = new ArrayList();
			contentTable = new ArrayList();
		}
		
		/// <summary>
		/// Leaves the id empty but still creates all three lists, so the properties and Add methods
		/// work on a deserialized instance.
		/// </summary>
		public XmlPageHeader()
		{
			contentText = new ArrayList();
			contentHeader = new ArrayList();
			contentTable = new ArrayList();
		}

		public void AddText(XmlReportText text)
		{
			contentText.Add(text);
		}
		
		public void AddHeader(XmlReportHeader header)
		{
			contentHeader.Add(header);
		}
		
		public void AddTable(XmlReportTable table)
		{
			contentTable.Add(table);
		}

		[XmlElement("Text")]
		public XmlReportText[] TextData
		{
			get {
					XmlReportText[] texts = new XmlReportText[contentText.Count];
					contentText.CopyTo(texts);
					return texts;
				}
			set {
					// As in the other setters, null keeps the existing entries instead of clearing
					// them.
					if(value == null) return;
					XmlReportText[] texts = (XmlReportText[])value;
					contentText.Clear();
					foreach(XmlReportText text in texts)
						contentText.Add(text);
				}
		}
		
		[XmlElement("Table")]
		public XmlReportTable[] TableData
		{
			get {
					XmlReportTable[] tables = new XmlReportTable[contentTable.Count];
					contentTable.CopyTo(tables);
					return tables;
				}
			set {
					if(value == null) return;
					XmlReportTable[] tables = (XmlReportTable[])value;
					contentTable.Clear();
					foreach(XmlReportTable table in tables)
						contentTable.Add(table);
				}
		}
		
		[XmlElement("Header")]
		public XmlReportHeader[] HeaderData
		{
			get {
					XmlReportHeader[] headers = new XmlReportHeader[contentHeader.Count];
					contentHeader.CopyTo(headers);
					return headers;
				}
			set {
					if(value == null) return;
					XmlReportHeader[] headers = (XmlReportHeader[])value;
					contentHeader.Clear();
					foreach(XmlReportHeader header in headers)
						contentHeader.Add(header);
				}
		}
	}
}
