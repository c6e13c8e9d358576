/*
 * Request and reply payloads for numbered texts. Both carry culture, program and table ids plus a
 * text count as UInt16 values, followed by a list of entries. Request entries hold only a UInt32
 * text number, while reply entries add a VarLengthText. The counts are fields of their own and are
 * not derived from the list lengths.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;
	using System.Collections.Generic;

	public class TextEntryReq
	{
		public TextEntryReq() : base()
		{
		}

		[FieldOrder(1)]
		public UInt32 txtNr;
	};

	public class TextListReq : Payload
	{
		public TextListReq() : base()
		{
			list = new List<TextEntryReq>();
		}

		[FieldOrder(1)]
		public UInt16 cultureId;

		[FieldOrder(2)]
		public UInt16 progId;

		[FieldOrder(3)]
		public UInt16 tableId;

		[FieldOrder(4)]
		public UInt16 nrOfTexts;

		[FieldOrder(5)]
		public List<TextEntryReq> list;

		public override string ToString()
		{
			string s = String.Format("Culture: {0} ProgId: {1} TableId: {2} NrOf: {3}\n", cultureId, progId, tableId, nrOfTexts);
			foreach( TextEntryReq entry in list )
			{
				s += String.Format("#:{0}\n", entry.txtNr.ToString() );
			}

			return s;
		}
	};

	public class TextEntryAck : Payload
	{
		public TextEntryAck() : base()
		{
		}

		[FieldOrder(1)]
		public UInt32 txtNr;

		[FieldOrder(2)]
		public VarLengthText varLengthText;
	}

	public class TextListAck : Payload
	{
		[FieldOrder(6)]
		public TextListAck() : base()
		{
			list = new List<TextEntryAck>();
		}

		[FieldOrder(1)]
		public UInt16 cultureId;

		[FieldOrder(2)]
		public UInt16 progId;

		[FieldOrder(3)]
		public UInt16 tableId;

		[FieldOrder(4)]
		public UInt16 nrOfTexts;

		[FieldOrder(5)]
		public List<TextEntryAck> list;

		public override string ToString()
		{
			string s = String.Format("Culture: {0} ProgId: {1} TableId: {2} NrOf: {3}\n", cultureId, progId, tableId, nrOfTexts);
			foreach( TextEntryAck entry in list )
			{
				// Each entry's varLengthText is dereferenced here, so every entry in list needs it
				// assigned before ToString is called.
				s += String.Format("#:{0} <{1}>\n", entry.txtNr, Converter.BytesToString(entry.varLengthText.text) );
			}

			return s;
		}
	};
};
