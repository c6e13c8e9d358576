/*
 * Converts between reflected frame objects and the terminal's big-endian byte layout, and writes
 * reply and event frames. ParseFrame reads a frame by recursing up to the class just below
 * Payload, so base fields are read before derived ones. ObjectToBytes writes in the same
 * base-first order. Both walk fields in the order given by FieldOrderReflection. The Send methods
 * build a 9-byte FrameHeader, add the payload and write the whole frame under a lock on the shared
 * writer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using LanvoTo.Component.CC3.FrameTypes;
using System.IO;
using PRITANEX.Logger;

namespace LanvoTo.Component.CC3
{
	public class Converter
	{
		public static Log log = LogHandler.CreateLogger("cc3.converter");

		/// <summary>
		/// Field list of the header, cached for every Send call; MyThread.Start assigns it again
		/// before each thread starts.
		/// </summary>
		public static FieldInfo[] headerFieldInfos = FieldOrderReflection.GetFieldInfos(typeof(FrameHeader));

		/// <summary>
		/// The terminal's texts are in the Windows system code page (1252, one byte a character, as the text lengths and
		/// fixed fields count them), the one Encoding.Default gives on Windows; under Mono Encoding.Default is UTF-8.
		/// </summary>
		public static byte[] StringToBytes(String str)
		{
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1252);
			byte[] bytes = enc.GetBytes(str);
			return bytes;
		}

		/// <summary>
		/// Decodes up to the first zero byte, or the whole buffer if none; a buffer of 8 bytes with
		/// the zero at index 3 yields 3 characters.
		/// </summary>
		public static string BytesToString(byte[] buf)
		{
			int len = 0;
			foreach (byte b in buf)
			{
				if (b == 0)
				{
					break;
				}
				len++;
			}
			string result = System.Text.Encoding.GetEncoding(1252).GetString(buf, 0, len);
			return result;
		}

		/// <summary>
		/// Returns a new instance of type whose fields have been read from frame.Reader in wire
		/// order. For a chain Payload &lt;- A &lt;- B, parsing B first parses A, then B is built
		/// with the A instance as constructor argument and reads only its own fields. Derived types
		/// therefore need a constructor taking their base instance.
		/// </summary>
		public static object ParseFrame(Type type, Frame frame)
		{
			object o = null;
			//type of payload, parse higer levels
			if (type.BaseType != typeof(Payload))
			{
				o = ParseFrame(type.BaseType, frame);
			}
			object instance = null;
			if (o == null)
			{
				// Direct subclasses of Payload need a parameterless constructor.
				instance = Activator.CreateInstance(type);
			}
			else
			{
				instance = Activator.CreateInstance(type, new object[] { o });
			}

			FieldInfo[] fieldInfos = FieldOrderReflection.GetFieldInfos(type);
			ProcessFields(type, frame, fieldInfos, instance);

			return instance;

		}

		/// <summary>
		/// Replies with the error flag set; transaction number, port and message type are copied
		/// from the request so the terminal can match the reply.
		/// </summary>
		public static void SendNack(byte[] payload, FrameHeader headerIn, System.IO.BinaryWriter responseStream)
		{
			FrameHeader frameHeader = new FrameHeader();
			// frameLen counts the header too: a 12-byte payload gives 21.
			frameHeader.frameLen = (ushort)(payload.Length + 9); //len of frame

			frameHeader.flags = Flags.Response|Flags.ErrorResponse;
			frameHeader.protocol = ProtocolEnum.LxHpeP2P;
			frameHeader.protocolVer = ProtocolVerEnum.Nap;
			frameHeader.txNo = headerIn.txNo;
			frameHeader.msgPort = headerIn.msgPort;
			frameHeader.msgType = headerIn.msgType; 

			byte[] headerBytes = ObjectToBytes(typeof(FrameHeader), frameHeader, headerFieldInfos);
			byte[] command = new byte[frameHeader.frameLen];
			System.Buffer.BlockCopy(headerBytes, 0, command, 0, headerBytes.Length);
			System.Buffer.BlockCopy(payload, 0, command, headerBytes.Length, payload.Length);
			// Locking the writer keeps frames from different threads from interleaving on the
			// stream.
			lock(responseStream)
			{
				responseStream.Write(command);
			}
        }
		
		/// <summary>
		/// Header-only reply, so frameLen is just the 9 header bytes.
		/// </summary>
		public static void SendEmptyAck(FrameHeader headerIn, System.IO.BinaryWriter responseStream)
		{
			FrameHeader frameHeader = new FrameHeader();
			frameHeader.frameLen =  9; //len of frame

			frameHeader.flags = Flags.Response;
			frameHeader.protocol = ProtocolEnum.LxHpeP2P;
			frameHeader.protocolVer = ProtocolVerEnum.Nap;
			frameHeader.txNo = headerIn.txNo;
			frameHeader.msgPort = headerIn.msgPort;
			frameHeader.msgType = headerIn.msgType;

			byte[] headerBytes = ObjectToBytes(typeof(FrameHeader), frameHeader, headerFieldInfos);
						
			lock(responseStream)
			{
				responseStream.Write(headerBytes);
			}
        }
		
		public static void SendAck(byte[] payload, FrameHeader headerIn, System.IO.BinaryWriter responseStream)
		{
			FrameHeader frameHeader = new FrameHeader();
			frameHeader.frameLen = (ushort)(payload.Length + 9); //len of frame

			frameHeader.flags = Flags.Response;
			frameHeader.protocol = ProtocolEnum.LxHpeP2P;
			frameHeader.protocolVer = ProtocolVerEnum.Nap;
			frameHeader.txNo = headerIn.txNo;
			frameHeader.msgPort = headerIn.msgPort;
			frameHeader.msgType = headerIn.msgType;

			byte[] headerBytes = ObjectToBytes(typeof(FrameHeader), frameHeader, headerFieldInfos);
			byte[] command = new byte[frameHeader.frameLen];
			System.Buffer.BlockCopy(headerBytes, 0, command, 0, headerBytes.Length);
			System.Buffer.BlockCopy(payload, 0, command, headerBytes.Length, payload.Length);
			lock(responseStream)
			{
				responseStream.Write(command);
			}
        }

		/// <summary>
		/// Unsolicited frame: no request to echo, so txNo is 0 and the caller picks port and
		/// message type.
		/// </summary>
		public static void SendEvent(byte[] payload,byte port,byte msgType, System.IO.BinaryWriter responseStream)
		{
			FrameHeader frameHeader = new FrameHeader();
			//payload can be empty, but not null
			frameHeader.frameLen = (ushort)(payload.Length + 9); //len of frame

			frameHeader.flags = Flags.Unknown;
			frameHeader.protocol = ProtocolEnum.LxHpeP2P;
			frameHeader.protocolVer = ProtocolVerEnum.Nap;
			frameHeader.txNo = 0;
			frameHeader.msgPort = port;
			frameHeader.msgType = msgType;

			
			byte[] headerBytes = ObjectToBytes(typeof(FrameHeader), frameHeader, headerFieldInfos);
			byte[] command = new byte[frameHeader.frameLen];
			System.Buffer.BlockCopy(headerBytes, 0, command, 0, headerBytes.Length);
			System.Buffer.BlockCopy(payload, 0, command, headerBytes.Length, payload.Length);
			lock(responseStream)
			{
				responseStream.Write(command);
			}
        }
		
		/// <summary>
		/// Serializes o as seen through type, base-class fields first, then the fields declared on
		/// type itself; inherited entries in fieldInfos are skipped by the DeclaringType test.
		/// Integers go out big-endian: a UInt16 of 0x0102 is written as 01 02. Byte arrays carry no
		/// length prefix. A VarLengthText is a 2-byte length followed by its bytes. Field types
		/// matching no branch are left out without notice.
		/// </summary>
		public static byte[] ObjectToBytes(Type type, object o, FieldInfo[] fieldInfos)
		{
			BinaryWriter writer = new BinaryWriter(new MemoryStream());

			//handle fields in super-class first
			if (type.BaseType != typeof(Payload))
			{
				FieldInfo[] baseFieldInfos = FieldOrderReflection.GetFieldInfos(type.BaseType);
				writer.Write(ObjectToBytes(type.BaseType, o, baseFieldInfos));
			}

			foreach (FieldInfo fieldInfo in fieldInfos)
			{
				if (fieldInfo.DeclaringType == type)
				{
					//UInt16
					if (fieldInfo.FieldType == typeof(UInt16))
					{
						UInt16 val = (UInt16)fieldInfo.GetValue(o);
						// The IPAddress order helpers take signed types, hence the casts; the bit
						// pattern is unchanged.
						writer.Write((UInt16)IPAddress.HostToNetworkOrder((Int16)val));
					}
					//byte
					else if (fieldInfo.FieldType == typeof(Byte))
					{
						Byte val = (Byte)fieldInfo.GetValue(o);
						writer.Write(val);
					}
					//UInt32
					else if (fieldInfo.FieldType == typeof(UInt32))
					{
						UInt32 val = (UInt32)fieldInfo.GetValue(o);
						writer.Write((UInt32)IPAddress.NetworkToHostOrder((Int32)val));
					}
					//int
					else if (fieldInfo.FieldType == typeof(int))
					{
						int val = (int)fieldInfo.GetValue(o);
						writer.Write(IPAddress.HostToNetworkOrder(val));
					}
					//byte[]
					else if (fieldInfo.FieldType == typeof(byte[]))
					{
						byte[] val = (byte[])fieldInfo.GetValue(o);
						writer.Write(val);
					}

					//list
					else if (fieldInfo.GetValue(o) is IList)
					{
						IList list = (IList)fieldInfo.GetValue(o);
						Type[] genericArgs = fieldInfo.FieldType.GetGenericArguments();
						
						// Entries are written back to back with no count; the reader finds the end
						// from the stream length.
						byte[] val = ParseListInObject(list, genericArgs[0]);
						writer.Write(val);
					}

					//varlengthtext
					else if (fieldInfo.FieldType == typeof(VarLengthText))
					{
						VarLengthText val = (VarLengthText)fieldInfo.GetValue(o);
						writer.Write((UInt16)IPAddress.HostToNetworkOrder((Int16)val.length));
						writer.Write(val.text);
					}

				}
			}
			return ((MemoryStream)writer.BaseStream).ToArray();		
		}

		private static byte[] ParseListInObject(IList list, Type entryType)
		{
			BinaryWriter writer = new BinaryWriter(new MemoryStream());
			FieldInfo[] fieldInfos = FieldOrderReflection.GetFieldInfos(entryType);

			for (int i = 0; i < list.Count; i++)
			{
				object o = list[i];
				writer.Write(ObjectToBytes(entryType, o, fieldInfos));
			}

			return ((MemoryStream)writer.BaseStream).ToArray();		
		}

		/// <summary>
		/// Sets the fields declared on type from the reader, mirroring ObjectToBytes branch for
		/// branch.
		/// </summary>
		private static void ProcessFields(Type type, Frame frame, FieldInfo[] fieldInfos, object o)
		{
			foreach (FieldInfo fieldInfo in fieldInfos)
			{
				if (fieldInfo.DeclaringType == type)
				{
					//UInt16
					if (fieldInfo.FieldType == typeof(UInt16))
					{
						UInt16 val = frame.Reader.ReadUInt16();
						UInt16 val2 = (UInt16)IPAddress.HostToNetworkOrder((Int16)val);
						fieldInfo.SetValue(o, val2);
					}
					//byte
					else if (fieldInfo.FieldType == typeof(Byte))
					{
						Byte val = frame.Reader.ReadByte();
						fieldInfo.SetValue(o, val);
					}
					//UInt32
					else if (fieldInfo.FieldType == typeof(UInt32))
					{
						UInt32 val = frame.Reader.ReadUInt32();
						UInt32 val2 = (UInt32)IPAddress.NetworkToHostOrder((Int32)val);
						fieldInfo.SetValue(o, val2);
					}
					//int
					else if (fieldInfo.FieldType == typeof(int))
					{
						int val = frame.Reader.ReadInt32();
						int val2 = IPAddress.HostToNetworkOrder(val);
						fieldInfo.SetValue(o, val2);
					}
					//byte[]
					else if (fieldInfo.FieldType == typeof(byte[]))
					{
						// The byte count comes from the array already in the field, so the
						// constructor must allocate it at its wire size; a null array throws here.
						int length = ((byte[])fieldInfo.GetValue(o)).Length;
						byte[] data = frame.Reader.ReadBytes(length);
						fieldInfo.SetValue(o, data);
					}

					//list
					else if (fieldInfo.GetValue(o) is IList) 
					{
						object list = fieldInfo.GetValue(o);
						Type[] genericArgs = fieldInfo.FieldType.GetGenericArguments();
						ParseListInFrame((IList)list, genericArgs[0], frame);
					}

					//varlengthtext
					else if (fieldInfo.FieldType == typeof(VarLengthText))
					{
						UInt16 length = frame.Reader.ReadUInt16();
						UInt16 lengthN = (UInt16)IPAddress.HostToNetworkOrder((Int16)length);
						VarLengthText vt = new VarLengthText();
						vt.length = lengthN;
						// ReadBytes returns fewer bytes than lengthN if the stream ends early.
						vt.text = frame.Reader.ReadBytes(lengthN);

						fieldInfo.SetValue(o, vt);
					}
					else
					{
						log.Error("Unsupported type {0} - in FrameParser", fieldInfo.FieldType.ToString());
					}


				}
			}
		}

		/// <summary>
		/// Adds entries until the frame stream is exhausted; the list is filled in place, so it
		/// must exist before parsing.
		/// </summary>
		private static void ParseListInFrame(IList list, Type entryType, Frame frame)
		{
			FieldInfo[] fieldInfos = FieldOrderReflection.GetFieldInfos(entryType);
			
			while (frame.Reader.BaseStream.Position < frame.Reader.BaseStream.Length)
			{
				// An entry of a derived payload type holds its base fields first, as ObjectToBytes writes them.
				if (entryType.BaseType != typeof(Payload) && typeof(Payload).IsAssignableFrom(entryType))
				{
					list.Add(ParseFrame(entryType, frame));
					continue;
				}
				object o = Activator.CreateInstance(entryType);
				ProcessFields(entryType, frame, fieldInfos, o);
				list.Add(o);
			}
			
		}
		
    }
}
