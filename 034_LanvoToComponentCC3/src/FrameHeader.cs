/*
 * Declares the fixed fields of a frame header in FieldOrder 1 to 7, a variant that appends a
 * version byte as field 8, and a plain length-plus-bytes holder. The header turns its port and
 * type bytes into readable names by casting them to the enums of the port in use, and ToString and
 * FrameName both build on that.
 */
using System;
using Microsoft.Win32;
using LanvoTo.Component.CC3.FrameTypes;
using PRITANEX.Logger;

namespace LanvoTo.Component.CC3
{
    /// <summary>
    /// Frame Header (when msgPort = MSG_PORT_SYSTEM)
    /// </summary>
    public class FrameHeader : Payload
    {
        /// <summary>
        /// The FieldOrder numbers run 1 to 7 here and FrameHeader2 continues with 8, so a field
        /// added to this class must not reuse 8.
        /// </summary>
        [FieldOrder(1)]
        public UInt16 frameLen;

        [FieldOrder(2)]
        public byte protocol;

        [FieldOrder(3)]
        public byte protocolVer;

        [FieldOrder(4)]
        public byte flags;

        [FieldOrder(5)]
        public UInt16 txNo;

        [FieldOrder(6)]
        public byte msgPort;

        [FieldOrder(7)]
        public byte msgType;

        public FrameHeader() : base() { }

        /// <summary>
        /// Copy ctor
        /// </summary>
        /// <param name="fh"></param>
        public FrameHeader(FrameHeader fh)
        {
            // Copies the seven header fields one by one, which lets FrameHeader2 start from an
            // already read header and add only its version.
            this.frameLen = fh.frameLen;
            this.protocol = fh.protocol;
            this.protocolVer = fh.protocolVer;
            this.flags = fh.flags;
            this.txNo = fh.txNo;
            this.msgPort = fh.msgPort;
            this.msgType = fh.msgType;
        }

        public override string ToString()
        {
            string res = string.Format("-----------------------------------");
            res += string.Format("Frame Header\n");
            res += string.Format("FrameLen: {0}\n", frameLen);
            res += string.Format("protocol {0}\n", protocol);
            res += string.Format("protocolver {0}\n", protocolVer);
            // Flags and port are cast to their enums so names print; a value with no enum member
            // prints as its number.
            res += string.Format("flags {0}\n", (Flags_e)flags);
            res += string.Format("txNo {0}\n", txNo);
            res += string.Format("msgPort {0}\n", (MsgPort_e)msgPort);
            res += string.Format("msgType {0} {1}\n", msgType, MsgName());
            return res;
        }

        public string FrameName
        {
            get 
            {
                // A one-line label such as
                // "p:MSG_PORT_SYSTEM,m:MSG_SYSTEM_HEARTBEAT,f:FLAG_REQUEST"; the m part comes from
                // MsgName.
                String ret = String.Format("p:{0},m:{1},f:{2}", (MsgPort_e)msgPort, MsgName(), (Flags_e)flags);
                return ret;
            }
        }

        public string MsgName()
        {
            // The same msgType byte is read as MsgSystem_e on the system port and as
            // msgApplication_e on the terminal port; any other port gives "Unsupported port".
            if (msgPort == (int)MsgPort_e.MSG_PORT_SYSTEM)
            {
                var msgName = (MsgSystem_e)msgType;
                return string.Format("{0}", msgName);
            }

            if (msgPort == (int)MsgPort_e.MSG_PORT_TERMINAL)
            {
                var msgName = (msgApplication_e)msgType;
                return string.Format("{0}", msgName);
            }
            return "Unsupported port";

        }


    }

    /// <summary>
    /// Frame Header (when msgPort = MSG_PORT_TERMINAL)
    /// </summary>
    public class FrameHeader2 : FrameHeader
    {
        [FieldOrder(8)]
        public byte version;

        public FrameHeader2() : base() { }

        public FrameHeader2(FrameHeader fh, byte version) : base(fh)
        {
            this.version = version;
        }

        public override string ToString()
        {
            string res = base.ToString() + string.Format("version {0}\n", version);
            return res;
        }

    }

    /// <summary>
    /// Pairs a 16-bit length with a byte array; nothing here ties the two together, and a new
    /// instance starts with length 0 and text null.
    /// </summary>
    public class VarLengthText
    {
        public UInt16 length;
        public byte[] text;

        public VarLengthText()
        {
        }
    }
}
