// Stand-in for a TimeR terminal (a device): a TCP client speaking the CC3 frames with 034's frame classes.
namespace TimeRTerminal
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using LanvoTo.Component.CC3;
	using LanvoTo.Component.CC3.FrameTypes;

	/// <summary>
	/// One terminal connection. Requests go out with the request flag and a running transaction number;
	/// Receive returns the next frame the server sends (a reply to a request, or an event/command).
	/// </summary>
	public class TerminalClient : IDisposable
	{
		readonly TcpClient client;
		readonly BinaryReader reader;
		readonly BinaryWriter writer;
		ushort txNo;

		public TerminalClient(string host, int port)
		{
			client = new TcpClient(host, port);
			client.ReceiveTimeout = 30000;
			reader = new BinaryReader(client.GetStream());
			writer = new BinaryWriter(client.GetStream());
		}

		/// <summary>
		/// Sends one request frame: the common header, then the payload's bytes.
		/// </summary>
		public ushort Send(MsgPort_e port, byte msgType, Payload payload)
		{
			return Send(port, msgType, payload == null ? new byte[0] : payload.Buffer());
		}

		public ushort Send(MsgPort_e port, byte msgType, byte[] body)
		{
			FrameHeader header = new FrameHeader
			{
				frameLen = (ushort)(body.Length + 9),
				protocol = ProtocolEnum.LxHpeP2P,
				protocolVer = ProtocolVerEnum.Nap,
				flags = (byte)Flags_e.FLAG_REQUEST,
				txNo = ++txNo,
				msgPort = (byte)port,
				msgType = msgType,
			};
			byte[] head = Converter.ObjectToBytes(typeof(FrameHeader), header, Converter.headerFieldInfos);
			lock (writer)
			{
				writer.Write(head);
				writer.Write(body);
				writer.Flush();
			}
			return txNo;
		}

		/// <summary>
		/// The next frame from the server, decoded through 034's message map (payload bytes kept in Raw).
		/// </summary>
		public Reply Receive()
		{
			ushort netLength = reader.ReadUInt16();
			ushort length = (ushort)IPAddress.NetworkToHostOrder((short)netLength);
			byte[] rest = reader.ReadBytes(length - 2);
			if (rest.Length != length - 2)
				throw new EndOfStreamException("The server closed the connection.");
			Message message = new MessageFactory(new Frame(netLength, rest)).GetMessage();
			byte[] raw = new byte[rest.Length - 7];
			Buffer.BlockCopy(rest, 7, raw, 0, raw.Length);
			return new Reply(message, raw);
		}

		/// <summary>
		/// Receives until a frame that is not an event or command arrives; those met on the way are kept in Events.
		/// </summary>
		public Reply ReceiveReply()
		{
			while (true)
			{
				Reply r = Receive();
				if (r.Flags != (byte)Flags_e.FLAG_EVENT)
					return r;
				Events.Add(r);
			}
		}

		public readonly List<Reply> Events = new List<Reply>();

		/// <summary>
		/// Connect request (MSG_SYSTEM_TIMERCONNECT) with the product and serial number; the reply is the ConnectAck or a NAK.
		/// </summary>
		public Reply Login(ushort serialNo, uint prodNo)
		{
			Send(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT, new ConnectReq { prodNo = prodNo, serialNo = serialNo });
			return ReceiveReply();
		}

		public Reply HeartBeat()
		{
			Send(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_HEARTBEAT, (Payload)null);
			return ReceiveReply();
		}

		/// <summary>
		/// A request on the terminal port with its payload; returns the reply.
		/// </summary>
		public Reply Request(msgApplication_e msgType, Payload payload)
		{
			Send(MsgPort_e.MSG_PORT_TERMINAL, (byte)msgType, payload);
			return ReceiveReply();
		}

		/// <summary>
		/// The text list request (MSG_TERMINAL_TEXTLISTBEGIN): its entries (TextEntryReq) are no Payload, so the
		/// frame is written here field by field in network order.
		/// </summary>
		public Reply TextList(ushort cultureId, ushort progId, ushort tableId, params uint[] txtNrs)
		{
			var mem = new MemoryStream();
			var w = new BinaryWriter(mem);
			foreach (ushort v in new[] { cultureId, progId, tableId, (ushort)txtNrs.Length })
				w.Write(IPAddress.HostToNetworkOrder((short)v));
			foreach (uint nr in txtNrs)
				w.Write(IPAddress.HostToNetworkOrder((int)nr));
			Send(MsgPort_e.MSG_PORT_TERMINAL, (byte)msgApplication_e.MSG_TERMINAL_TEXTLISTBEGIN, mem.ToArray());
			return ReceiveReply();
		}

		public void Dispose()
		{
			client.Close();
		}
	}

	/// <summary>
	/// A frame from the server: its header, the payload decoded by the message map (when it has an entry) and the raw payload bytes.
	/// </summary>
	public class Reply
	{
		public readonly Message Message;
		public readonly byte[] Raw;

		public Reply(Message message, byte[] raw)
		{
			Message = message;
			Raw = raw;
		}

		public byte Flags { get { return Message.Header.flags; } }
		public bool IsNak { get { return Flags == (byte)Flags_e.FLAG_NAK; } }
		public bool IsAck { get { return Flags == (byte)Flags_e.FLAG_ACK; } }
		public byte MsgPort { get { return Message.Header.msgPort; } }
		public byte MsgType { get { return Message.Header.msgType; } }
		public Payload Payload { get { return Message.PayLoad; } }

		/// <summary>
		/// The raw payload decoded as the given frame type.
		/// </summary>
		public T As<T>() where T : Payload
		{
			var frame = new Frame((ushort)IPAddress.HostToNetworkOrder((short)(Raw.Length + 2)), Raw);
			frame.Reader.ReadUInt16();
			return (T)Converter.ParseFrame(typeof(T), frame);
		}

		public override string ToString()
		{
			return Message.ToString();
		}
	}
}
