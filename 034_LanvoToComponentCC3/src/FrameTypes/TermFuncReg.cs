/*
 * Terminal function registration payload: UInt32 empId and time, bytes c7Grp and c7Pos, then
 * UInt32 c7From and c7To, in that order; ToString shows empId only.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;

	public class TermFuncReg : Payload
	{
		public TermFuncReg() : base()
		{
		}

		[FieldOrder(1)]
		public UInt32 empId;

		[FieldOrder(2)]
		public UInt32 time;

		[FieldOrder(3)]
		public byte c7Grp;

		[FieldOrder(4)]
		public byte c7Pos;

		[FieldOrder(5)]
		public UInt32 c7From;

		[FieldOrder(6)]
		public UInt32 c7To;

		public override string ToString()
		{
			string s = String.Format("empId:{0}",empId);
			return s;
		}
	};
};
