/*
 * Payload that holds a single reason code byte; ToString prints it in angle brackets.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class NackReason : Payload
    {
        [FieldOrder(1)]
        public byte ReasonCode;

        public override string ToString()
        {
            String str = String.Format("<{0}>\n", ReasonCode);
            return str;
        }
    }
}
