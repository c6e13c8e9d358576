/*
 * Acknowledgement payload listing terminal functions: a UInt16 count followed by a list of
 * TermFuncEntryAck entries, each made of five bytes and a 21-byte text.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;
	using System.Collections.Generic;

	public class TermFuncEntryAck : Payload
	{
		[FieldOrder(1)]
		public byte C7GRP;

		[FieldOrder(2)]
		public byte C7TYP;

		[FieldOrder(3)]
		public byte C7POS;

		[FieldOrder(4)]
		public byte C7FRON;

		[FieldOrder(5)]
		public byte C7TO;

		/// <summary>
		/// SetText writes into this array, which keeps its 21-byte length.
		/// </summary>
		[FieldOrder(6)]
		public byte[] C7TEXT = new byte[21];

		public void SetText( string t )
		{
			String2Byte( t, C7TEXT );
		}

		public override string ToString()
		{
			string s = String.Format("grp: {0} typ: {1} pos: {2} fron: {3} to: {4} text: <{5}>",
				C7GRP, C7TYP, C7POS, C7FRON, C7TO, Converter.BytesToString( C7TEXT ) );

			return s;
		}
	};

	public class TermFuncListAck : Payload
	{
		public TermFuncListAck() : base()
		{
			list = new List<TermFuncEntryAck>();
		}

		/// <summary>
		/// nrOfEntries is set apart from list; ToString prints it as given, then every entry
		/// actually in list.
		/// </summary>
		[FieldOrder(1)]
		public UInt16 nrOfEntries;

		[FieldOrder(2)]
		public List<TermFuncEntryAck> list;

		public override string ToString()
		{
			string s = String.Format("#:{0} entries\n", nrOfEntries);
			foreach( TermFuncEntryAck entry in list )
			{
				s += String.Format("{0}\n", entry.ToString() );
			}

			return s;
		}
	};
};
