/*
 * Payload holding one UInt32 time, shown as that many seconds after the local-kind epoch built in
 * ToString; for example, 86400 prints one day after it.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;

	public class TimeEvent : Payload
	{
		public TimeEvent() : base()
		{
		}

		[FieldOrder(1)]
		public UInt32 currentTime;

		public override string ToString()
		{
			DateTime dt = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Local );
			dt = dt.Add( new TimeSpan( 0, 0, (int)currentTime ));
			string s = dt.ToLongDateString() + " " + dt.ToLongTimeString() + "\n";

			return s;
		}
	};
};
