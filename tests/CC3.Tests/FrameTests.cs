/*
 * Checks that Converter, Frame and MessageFactory encode and decode the terminal protocol byte for
 * byte. Request lays out a whole frame as it travels on the wire. Decode splits those bytes the
 * way a received frame is split, and MessageFactory turns them into a Message, so a test can go
 * from payload bytes to parsed fields. The round-trip tests skip that path: they wrap a Buffer()
 * result in a Frame directly and call Converter.ParseFrame.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using LanvoTo.Component.CC3;
using LanvoTo.Component.CC3.FrameTypes;
using Xunit;

namespace CC3.Tests
{
	/// <summary>
	/// The frame encoding and decoding the terminal protocol rests on (034's Converter, Frame and MessageFactory).
	/// </summary>
	public class FrameTests
	{
		/// <summary>
		/// A received frame: the two length bytes (big-endian, counting themselves) then the rest, as the proxy reads it.
		/// </summary>
		static Message Decode(byte[] frame)
		{
			// Reading the length in host order, without swapping, gives the same ushort that
			// IPAddress.HostToNetworkOrder makes from the real length, which is the form the
			// round-trip tests also hand to Frame.
			ushort netLength = BitConverter.ToUInt16(frame, 0);
			byte[] rest = new byte[frame.Length - 2];
			Buffer.BlockCopy(frame, 2, rest, 0, rest.Length);
			return new MessageFactory(new Frame(netLength, rest)).GetMessage();
		}

		static byte[] Request(MsgPort_e port, byte msgType, byte protocolVer, params byte[] payload)
		{
			var mem = new MemoryStream();
			var w = new BinaryWriter(mem);
			// The length counts the whole frame: its own two bytes plus the seven header bytes
			// written before the payload. Six payload bytes therefore give 15.
			w.Write(IPAddress.HostToNetworkOrder((short)(payload.Length + 9)));
			w.Write(ProtocolEnum.LxHpeP2P);
			w.Write(protocolVer);
			w.Write((byte)Flags_e.FLAG_REQUEST);
			// The transaction number goes out big-endian as 01 02, and 0x0102 is read back, so
			// decoding swaps it again.
			w.Write(IPAddress.HostToNetworkOrder((short)0x0102));
			w.Write((byte)port);
			w.Write(msgType);
			w.Write(payload);
			return mem.ToArray();
		}

		[Fact]
		public void Numbers_are_written_in_network_order_and_read_back()
		{
			byte[] bytes = new ConnectReq { prodNo = 96000, serialNo = 4711 }.Buffer();
			// prodNo 96000 is 0x00017700, written as four big-endian bytes 00 01 77 00; serialNo
			// 4711 is 0x1267, written as two bytes 12 67.
			Assert.Equal(new byte[] { 0x00, 0x01, 0x77, 0x00, 0x12, 0x67 }, bytes);

			Message message = Decode(Request(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT, ProtocolVerEnum.Nap, bytes));
			// A payload that is consumed exactly reports neither a warning nor an error.
			Assert.Contains("Warning: no\nError: no\n", message.ToString());
			Assert.Equal(0x0102, message.Header.txNo);
			Assert.Equal(96000u, ((ConnectReq)message.PayLoad).prodNo);
			Assert.Equal(4711, ((ConnectReq)message.PayLoad).serialNo);
		}

		[Fact]
		public void Protocol_version_2_carries_an_extra_header_byte_before_the_payload()
		{
			byte[] payload = new byte[] { 7 }; // the header's version byte
			byte[] req = new EmpRegReq { empId = 12, time = 34 }.Buffer();
			// The version byte goes in front of the request bytes, where the longer version 2
			// header expects it.
			byte[] both = new byte[payload.Length + req.Length];
			Buffer.BlockCopy(payload, 0, both, 0, 1);
			Buffer.BlockCopy(req, 0, both, 1, req.Length);
			Message message = Decode(Request(MsgPort_e.MSG_PORT_TERMINAL, (byte)msgApplication_e.MSG_TERMINAL_EMPREG, 2, both));
			Assert.Equal(7, Assert.IsType<FrameHeader2>(message.Header).version);
			Assert.Equal(12u, ((EmpRegReq)message.PayLoad).empId);
			Assert.Equal(34u, ((EmpRegReq)message.PayLoad).time);
		}

		[Fact]
		public void Variable_length_texts_and_lists_round_trip()
		{
			var ack = new TextListAck { cultureId = 1053, progId = 16, tableId = 2, nrOfTexts = 2 };
			ack.list.Add(new TextEntryAck { txtNr = 3, varLengthText = new VarLengthText { length = 2, text = new byte[] { 0x4f, 0x4b } } });
			ack.list.Add(new TextEntryAck { txtNr = 4, varLengthText = new VarLengthText { length = 0, text = new byte[0] } });
			byte[] bytes = ack.Buffer();
			// Eight bytes of list header come first. Each entry then adds a four-byte number, a
			// two-byte length and that many text bytes, so the empty text adds only its length.
			Assert.Equal(8 + (4 + 2 + 2) + (4 + 2), bytes.Length);

			// As in Decode, the length counts its own two bytes and is passed in network order.
			var frame = new Frame((ushort)IPAddress.HostToNetworkOrder((short)(bytes.Length + 2)), bytes);
			frame.Reader.ReadUInt16();
			var back = (TextListAck)Converter.ParseFrame(typeof(TextListAck), frame);
			Assert.Equal(2, back.list.Count);
			Assert.Equal("OK", Converter.BytesToString(back.list[0].varLengthText.text));
			Assert.Equal(4u, back.list[1].txtNr);
		}

		[Fact]
		public void Swedish_texts_take_one_byte_a_character_as_their_length_counts()
		{
			byte[] text = Converter.StringToBytes("Frånvaro är registrerad");
			// å and ä take one byte each, so the 23-character text gives 23 bytes and a byte count
			// is also a character count.
			Assert.Equal("Frånvaro är registrerad".Length, text.Length);
			Assert.Equal("Frånvaro är registrerad", Converter.BytesToString(text));
		}

		[Fact]
		public void Unknown_short_and_long_frames_are_reported_in_the_message()
		{
			Message unknown = Decode(Request(MsgPort_e.MSG_PORT_WEB, 1, ProtocolVerEnum.Nap));
			// Port and type 1 have no payload type in the message map, so the message reports that
			// instead of throwing.
			Assert.Contains("Payload definition missing in message map", unknown.ToString());

			Message shortFrame = Decode(Request(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT, ProtocolVerEnum.Nap, 0, 1));
			// The connect request needs six payload bytes (four for prodNo, two for serialNo), so
			// two are too few.
			Assert.Contains("To few bytes in stream", shortFrame.ToString());

			Message longFrame = Decode(Request(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_HEARTBEAT, ProtocolVerEnum.Nap, 9, 9));
			// The heartbeat parses no payload, so both bytes are left over and reported.
			Assert.Contains("Warning: 2 bytes not parsed in message.", longFrame.ToString());
		}

		[Fact]
		public void A_NAK_echoes_the_request_and_flags_the_error()
		{
			var header = new FrameHeader { txNo = 77, msgPort = (byte)MsgPort_e.MSG_PORT_TERMINAL, msgType = (byte)msgApplication_e.MSG_TERMINAL_EMPREG };
			var mem = new MemoryStream();
			Converter.SendNack(new NackReason { ReasonCode = (byte)ErrorCode.REGISTRATION_FAILURE }.Buffer(), header, new BinaryWriter(mem));
			byte[] sent = mem.ToArray();
			// The NAK is nine bytes of header in Request's layout plus a one-byte payload at index
			// 9.
			Assert.Equal(10, sent.Length);
			Message nak = Decode(sent);
			Assert.Equal((byte)Flags_e.FLAG_NAK, nak.Header.flags);
			Assert.Equal(77, nak.Header.txNo);
			Assert.Equal((byte)msgApplication_e.MSG_TERMINAL_EMPREG, nak.Header.msgType);
			Assert.Equal((byte)Nack_e.NAK_InternalErrorException, sent[9]);
		}
	
		[Fact]
		public void List_entries_are_laid_out_by_their_field_order()
		{
			var entry = new EmpEntryAck_evt { empId = 5, seqNo = 6 };
			entry.name[0] = (byte)'A';
			var list = new EmpEntryListAck { nrOf = 1 };
			list.list.Add(entry);
			byte[] bytes = list.Buffer();
			// nrOf, then empId (1), seqNo (2) and the name (3), though the name is declared after fields 6 to 11
			Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 5, 0, 0, 0, 6, (byte)'A' }, bytes.Take(11).ToArray());

			// Parsing reads the fields back in the same order they were written, so seqNo and name
			// land in their places.
			var frame = new Frame((ushort)IPAddress.HostToNetworkOrder((short)(bytes.Length + 2)), bytes);
			frame.Reader.ReadUInt16();
			var back = (EmpEntryListAck)Converter.ParseFrame(typeof(EmpEntryListAck), frame);
			Assert.Equal(6u, back.list[0].seqNo);
			Assert.Equal("A", Converter.BytesToString(back.list[0].name));
		}
	}
}
