/*
 * Payload with no fields. Its ToString returns an empty string in place of the base "<No payload>"
 * text.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
    public class EmptyAck : Payload
    {
        public override string ToString()
        {
            return "";
        }
    }
}
