/*
 * Base class for all frame payloads. It provides a default ToString, helpers for fixed-size text
 * fields, and Buffer, which serializes the fields in FieldOrder order through Converter.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class Payload
    {
        public Payload() { }

        public override string ToString()
        {
            return "<No payload>\n";
        }

        protected void String2Byte(String source, byte[] dest)
        {
            byte[] b = Converter.StringToBytes(source);
            // At most dest.Length-1 bytes are copied, so "ABCDEF" into a 5-byte array fills ABCD
            // and the last byte keeps its old value. Bytes past shorter new text also keep their
            // previous content.
            System.Buffer.BlockCopy(b, 0, dest, 0, Math.Min(b.Length, dest.Length-1));
        }

        protected int GetHashCode(byte[] bytes)
        {
            int hashCode = 0;

            foreach (var b in bytes)
            {
                // XOR of all bytes, so the result is 0 to 255, and an empty array gives 0.
                hashCode = hashCode ^ b;
            }
            return hashCode;
        }

        public byte[] Buffer()
        {
            return Converter.ObjectToBytes(this.GetType(), this, FieldOrderReflection.GetFieldInfos(this.GetType()));
        }
    }
}
