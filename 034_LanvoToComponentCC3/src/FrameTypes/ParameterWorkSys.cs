/*
 * Fixed-layout parameter payload: eight single-byte values, ten text fields held as 21-byte
 * arrays, then three more bytes, numbered 1 to 21 by FieldOrder. The arrays are created at their
 * fixed lengths when the object is built, so each starts zero-filled. Each setter copies a string
 * into one array through the base class's String2Byte. ToString prints every field in the same
 * order, decoding the arrays with Converter.BytesToString.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;

	public class ParameterWorkSys : Payload
	{
		/// <summary>
		/// Three separate lengths, all 21: NAMELEN sizes only name, FNAME_LEN only
		/// nameRegistrateProject, and LABEL_LEN the other eight arrays, so changing one resizes
		/// just those fields.
		/// </summary>
		const int WORKSYS_NAMELEN = 21;
		const int WORKSYS_FNAME_LEN = 21;
		const int WORKSYS_LABEL_LEN = 21;

		[FieldOrder(1)]
		public byte _workSysNrLevels;

		[FieldOrder(2)]
		public byte _nProjStatus;

		[FieldOrder(3)]
		public byte _nProjAntal;

		/// <summary>
		/// workSys1Len to workSys5Len are stored apart from the workSys1 to workSys5 arrays. The
		/// setters below pass only the array to String2Byte, so callers set each length themselves.
		/// </summary>
		[FieldOrder(4)]
		public byte workSys1Len;

		[FieldOrder(5)]
		public byte workSys2Len;

		[FieldOrder(6)]
		public byte workSys3Len;

		[FieldOrder(7)]
		public byte workSys4Len;

		[FieldOrder(8)]
		public byte workSys5Len;

		[FieldOrder(9)]
		public byte[] name = new byte[WORKSYS_NAMELEN];

		[FieldOrder(10)]
		public byte[] nameRegistrateProject = new byte[WORKSYS_FNAME_LEN];

		[FieldOrder(11)]
		public byte[] nameNumber1Reg = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(12)]
		public byte[] nameNumber2Reg = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(13)]
		public byte[] nameStatusReg = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(14)]
		public byte[] workSys1 = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(15)]
		public byte[] workSys2 = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(16)]
		public byte[] workSys3 = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(17)]
		public byte[] workSys4 = new byte[WORKSYS_LABEL_LEN];

		[FieldOrder(18)]
		public byte[] workSys5 = new byte[WORKSYS_LABEL_LEN];

		/// <summary>
		/// These three bytes come after all ten arrays in FieldOrder, not with the single bytes at
		/// the top, so in the order they sit behind the arrays.
		/// </summary>
		[FieldOrder(19)]
		public byte _nProjStatusLen;

		[FieldOrder(20)]
		public byte _nProjAntal1Len;

		[FieldOrder(21)]
		public byte _nProjAntal2Len;

		public ParameterWorkSys() : base()
		{
		}

		/// <summary>
		/// Each setter hands its own field's array to String2Byte. The field keeps referring to
		/// that same array, so its length stays at the constant it was created with.
		/// </summary>
		public void SetName( string n )
		{
			String2Byte( n, name );
		}

		public void SetNameRegistrateProject( string n )
		{
			String2Byte( n, nameRegistrateProject );
		}

		public void SetNameNumber1Reg( string n )
		{
			String2Byte( n, nameNumber1Reg );
		}

		public void SetNameNumber2Reg( string n )
		{
			String2Byte( n, nameNumber2Reg );
		}

		public void SetNameStatusReg( string n )
		{
			String2Byte( n, nameStatusReg );
		}

		public void SetNameWorkSys1( string n )
		{
			String2Byte( n, workSys1 );
		}

		public void SetNameWorkSys2( string n )
		{
			String2Byte( n, workSys2 );
		}

		public void SetNameWorkSys3( string n )
		{
			String2Byte( n, workSys3 );
		}

		public void SetNameWorkSys4( string n )
		{
			String2Byte( n, workSys4 );
		}

		public void SetNameWorkSys5( string n )
		{
			String2Byte( n, workSys5 );
		}

		public override string ToString()
		{
			string s = String.Format("WorkSys parameters:\n")
				+ String.Format("_workSysNrLevels: {0}\n", _workSysNrLevels)
				+ String.Format("_nProjStatus: {0}\n", _nProjStatus)
				+ String.Format("_nProjAntal: {0}\n", _nProjAntal)
				+ String.Format("workSys1Len: {0}\n", workSys1Len)
				+ String.Format("workSys2Len: {0}\n", workSys2Len)
				+ String.Format("workSys3Len: {0}\n", workSys3Len)
				+ String.Format("workSys4Len: {0}\n", workSys4Len)
				+ String.Format("workSys5Len: {0}\n", workSys5Len)
				+ String.Format("name: {0}\n", Converter.BytesToString(name))
				+ String.Format("nameRegistrateProject: {0}\n", Converter.BytesToString(nameRegistrateProject))
				+ String.Format("nameNumber1Reg: {0}\n", Converter.BytesToString(nameNumber1Reg))
				+ String.Format("nameNumber2Reg: {0}\n", Converter.BytesToString(nameNumber2Reg))
				+ String.Format("nameStatusReg: {0}\n", Converter.BytesToString(nameStatusReg))
				+ String.Format("workSys1: {0}\n", Converter.BytesToString(workSys1))
				+ String.Format("workSys2: {0}\n", Converter.BytesToString(workSys2))
				+ String.Format("workSys3: {0}\n", Converter.BytesToString(workSys3))
				+ String.Format("workSys4: {0}\n", Converter.BytesToString(workSys4))
				+ String.Format("workSys5: {0}\n", Converter.BytesToString(workSys5))	
				+ String.Format("_nProjStatusLen: {0}\n", _nProjStatusLen)
				+ String.Format("_nProjAntal1Len: {0}\n", _nProjAntal1Len)
				+ String.Format("_nProjAntal2Len: {0}\n", _nProjAntal2Len);

			return s;
		}
	};
};
