/*
 * Restart payload with no fields; ToString returns an empty string.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	public class RestartEvent : Payload
	{
		public RestartEvent() : base()
		{
		}

		public override string ToString()
		{
			return "";
		}
	};
};
