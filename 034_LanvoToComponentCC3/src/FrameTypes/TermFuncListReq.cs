/*
 * Request payload with one UInt16 count, which ToString shows as the maximum number of entries.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;

	public class TermFuncListReq : Payload
	{
		public TermFuncListReq() : base()
		{
		}

		[FieldOrder(1)]
		public UInt16 nrOfEntries;

		public override string ToString()
		{
			string s = String.Format("Max nr of entries: {0}", nrOfEntries);

			return s;
		}
	};
};
