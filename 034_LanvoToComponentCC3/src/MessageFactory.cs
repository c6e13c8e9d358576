using System;
using System.Linq;
using LanvoTo.Component.CC3;
using LanvoTo.Component.CC3.FrameTypes;
using PRITANEX.Logger;

namespace LanvoTo.Component.CC3
{
    /// <summary>
    /// A Message contains the result of parsing an frame. It consists of three parts: Header, PayLoad and Status.
    /// Header and PayLoad is a direct translation of data in the frame. 
    /// Status is built from this data and contains the result of parsing the frame.
    /// </summary>
    public class Message
    {

        /// <summary>
        /// Frameheader part of the message
        /// </summary>
        public FrameHeader Header { get; set; }
        /// <summary>
        /// PayLoad part of the message
        /// </summary>
        public Payload PayLoad { get; set; }
        /// <summary>
        /// Describing type of frame from decoded data
        /// </summary>
        public Type FrameType { get; set; }
        /// <summary>
        /// The key as is build by the messageMap
        /// </summary>
        public MessageKey Key { get; set; }

        string errorMessage;
        string warningMessage;

        public Message(FrameHeader header, Payload payload, string warningMessage, string errorMessage)
        {
            this.Header = header;
            this.PayLoad = payload;
            this.errorMessage = errorMessage;
            this.warningMessage = warningMessage;
        }

        public Message(FrameHeader header, Payload payload)
            : this(header, payload, null, null)
        {
        }

        public Message(FrameHeader header, Payload payload, string warningMessage, string errorMessage, MessageKey key)
            : this(header, payload, warningMessage, errorMessage)
        {
            this.Key = key;
        }

        public override string ToString()
        {
            return Header.ToString() + "\n" + PayLoad.ToString() +
                "--- Status ---\n" +
                "Warning: " + (warningMessage == null ? "no" : warningMessage) + "\n" +
                "Error: " + (errorMessage == null ? "no" : errorMessage) + "\n" +
                ">>>";
        }
    }

    public class MessageFactory
    {
        FrameHeader frameHeader;
        Payload payload;
        string warningMessage;
        string errorMessage;

        /// <summary>
        /// Utility struct as key in the messageMap
        /// </summary>
        MessageKey key;

        /// <summary>
        /// Constructor wich will do all the work. DeSerialize the frame to the correct type of frame as presented
        /// in the messageMap. The frame names point out the structure as described in "CC3 NEW REMOTE MESSAGES"
        /// <see cref="LanvoTo.Component.CC3.MessageMap"/> for details on the mapping.
        /// </summary>
        /// <param name="frame">A frame as received by the <see cref="LanvoTo.Component.CC3.Listener"/></param>
        public MessageFactory(Frame frame)
        {
            payload = new Payload();
            // The common header is parsed first and advances the frame reader. The payload parse
            // below continues from where the header ended.
            frameHeader = (FrameHeader)Converter.ParseFrame(typeof(FrameHeader), frame);

            // protocol version is needed to decide the size of the headers
            if (frameHeader.protocolVer == 2)
            {
                // Version 2 headers carry one extra byte, read right after the base header. It
                // must be read before the payload, or every payload field would be shifted by one
                // byte.
                byte mobCnt = frame.Reader.ReadByte();
                FrameHeader2 framehDr2 = new FrameHeader2(frameHeader, mobCnt);
                frameHeader = framehDr2;
            }

            MessageMap msgMap = MessageMap.GetMap();
            // The key is built from port, type and flags, so frames that differ only in flags map
            // to separate payload types.
            key = new MessageKey(frameHeader.msgPort, frameHeader.msgType, frameHeader.flags);

            if (msgMap.Map.ContainsKey(key))
            {
                Type payLoadType = msgMap.Map[key];
                // A key mapped to null is a known message with no payload. It keeps the empty
                // Payload set in the constructor and gives no error.
                if (payLoadType != null)
                {
                    try
                    {
                        payload = (Payload)Converter.ParseFrame(payLoadType, frame);
                    }
                    catch (System.IO.EndOfStreamException)
                    {
                        // On a short frame the payload stays as the empty Payload or what was set
                        // before, and the error goes into the Message instead of throwing.
                        this.errorMessage = string.Format("---To few bytes in stream, for message {0}", frameHeader.FrameName);
                    }
                }

                // Leftover bytes are only a warning. The message is still used, with trailing data
                // ignored.
                if (frame.Reader.BaseStream.Position < frame.Reader.BaseStream.Length)
                {
                    this.warningMessage = string.Format("{0} bytes not parsed in message.", frame.Reader.BaseStream.Length - frame.Reader.BaseStream.Position);
                }
            }
            else
            {
                // An unknown key is kept as an error in the Message. The flags value is shown cast
                // to MsgPort_e.
                this.errorMessage = string.Format("---Payload definition missing in message map for message(port:{0} msgType:{1} flags:{2})",
                        (MsgPort_e)frameHeader.msgPort, frameHeader.MsgName(), (MsgPort_e)frameHeader.flags);
            }
        }

        public Message GetMessage()
        {
            return new Message(frameHeader, payload, warningMessage, errorMessage, key);
        }

    }


    public class MessageKey : IComparable<MessageKey>, IEquatable<MessageKey>
    {
        public byte MsgPort { get; set; }
        public byte MsgType { get; set; }
        public byte Flags { get; set; }

        public MessageKey(MsgPort_e msgPort, MsgSystem_e msgType, Flags_e flags)
            : this((byte)msgPort, (byte)msgType, (byte)flags)
        {
        }

        public MessageKey(MsgPort_e msgPort, msgApplication_e msgType, Flags_e flags)
            : this((byte)msgPort, (byte)msgType, (byte)flags)
        {
        }

        public MessageKey(byte msgPort, byte msgType, byte flags)
        {
            this.MsgPort = msgPort;
            this.MsgType = msgType;
            this.Flags = flags;
        }

        public override int GetHashCode()
        {
            // The three bytes are summed, so keys with the same byte sum share a hash. Equals
            // still tells them apart, and dictionary lookups stay correct.
            return this.MsgPort.GetHashCode() + this.MsgType.GetHashCode() + this.Flags.GetHashCode();
        }

        #region IComparable<MessageKey> Members

        /// <summary>
        /// Ordered by port, then type, then flags. It agrees with Equals, giving 0 exactly when all
        /// three bytes match.
        /// </summary>
        public int CompareTo(MessageKey other)
        {
            if (this.MsgPort != other.MsgPort)
            {
                return this.MsgPort < other.MsgPort ? -1 : 1;
            }

            if (this.MsgType != other.MsgType)
            {
                return this.MsgType < other.MsgType ? -1 : 1;
            }

            if (this.Flags != other.Flags)
            {
                return this.Flags < other.Flags ? -1 : 1;
            }

            return 0;
        }

        #endregion

        #region IEquatable<MessageKey> Members

        /// <summary>
        /// A null argument throws NullReferenceException here. Object.Equals is not overridden, so
        /// Dictionary lookups through the default comparer use this method, as MessageKey
        /// implements IEquatable.
        /// </summary>
        public bool Equals(MessageKey other)
        {
            if (this.MsgPort == other.MsgPort &&
                this.MsgType == other.MsgType &&
                this.Flags == other.Flags)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
