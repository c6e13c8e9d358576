/*
 * Payload that carries one variable-length text from a log event; ToString shows the text in angle
 * brackets.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class LoggEvent : Payload
    {
        [FieldOrder(1)]
        public VarLengthText text;

        public override string ToString()
        {
            String str = String.Format("<{0}>\n", Converter.BytesToString(text.text));
            return str;
        }
    }
}
