/*
 * Wraps a received frame in a BinaryReader placed at its start. The constructor takes the length
 * in network byte order and sizes the buffer from its host-order value. It then writes the length
 * bytes exactly as received, followed by the body, so the reader sees the length prefix first.
 */
using System;
using System.IO;
using System.Net;

namespace LanvoTo.Component.CC3
{
    public class Frame
    {
        private UInt16 len;
        private byte[] buffer;
        private BinaryReader br;

        public Frame(UInt16 netOrderLen, byte[] buffer)
        {
            len = (UInt16) IPAddress.NetworkToHostOrder((Int16)netOrderLen);
            this.buffer = new byte[len];

            MemoryStream mem = new MemoryStream(this.buffer);

            BinaryWriter bw = new BinaryWriter(mem);
            bw.Write(netOrderLen);
            bw.Write(buffer);

            mem.Position = 0;
            br = new System.IO.BinaryReader(mem);
        }

        public System.IO.BinaryReader Reader
        {
            get
            {
                return br;
            }
        }
    }
}
