// SQL Server stand-in: one client connection speaking TDS 7.4 (prelogin, login7, SQL batch, RPC sp_executesql, transaction manager, attention).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServer
{
	/// <summary>
	/// Serves one client socket. Run reads whole TDS messages, joining packets until the
	/// end-of-message status bit, and dispatches each message by its packet type. A successful
	/// login checks the configured user and password and opens the SqliteEngine that later batches,
	/// sp_executesql calls and transaction requests all share. Results go back as token streams cut
	/// into packets of at most 4096 bytes. When the loop ends, any open transaction is rolled back
	/// and both the database connection and the socket are closed.
	/// </summary>
	public class TdsSession
	{
		const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06, Login7 = 0x10, TransactionManager = 0x0E, PreLogin = 0x12;
		const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		static long transactionIds;

		readonly TcpClient client;
		readonly Stream stream;
		readonly Settings settings;
		SqliteEngine engine;
		long transactionId;
		byte packetId;

		public TdsSession(TcpClient client, Settings settings)
		{
			this.client = client;
			this.stream = client.GetStream();
			this.settings = settings;
		}

		void Log(string text)
		{
			if (settings.Log) Console.WriteLine("[{0}] {1}", ((System.Net.IPEndPoint)client.Client.RemoteEndPoint).Port, text);
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] message;
				while ((message = ReadMessage(out type)) != null)
				{
					switch (type)
					{
						case PreLogin: WritePreLogin(); break;
						case Login7: if (!HandleLogin(message)) return; break;
						case SqlBatch: HandleBatch(message); break;
						case Rpc: HandleRpc(message); break;
						case TransactionManager: HandleTransaction(message); break;
						case Attention: Send(Done(0xFD, DoneAttention, 0)); break;
						default: throw new InvalidDataException("Unknown TDS message type " + type);
					}
				}
			}
			catch (IOException) { }
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
			}
			finally
			{
				if (engine != null)
				{
					engine.Rollback();
					engine.Connection.Dispose();
				}
				client.Close();
			}
		}

		byte[] ReadMessage(out byte type)
		{
			var message = new MemoryStream();
			var header = new byte[8];
			type = 0;
			while (true)
			{
				if (!ReadFully(header)) return null;
				type = header[0];
				int length = (header[2] << 8) | header[3];
				var body = new byte[length - 8];
				if (!ReadFully(body)) return null;
				message.Write(body, 0, body.Length);
				// Status 0x08/0x10: the client resets the pooled connection; an open transaction ends as sp_reset_connection ends it.
				if ((header[1] & 0x18) != 0 && engine != null) { engine.Rollback(); engine.BrowseMode = engine.FormatOnly = false; }
				if ((header[1] & 0x01) != 0) return message.ToArray();
			}
		}

		bool ReadFully(byte[] buffer)
		{
			int read = 0;
			while (read < buffer.Length)
			{
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n <= 0) return false;
				read += n;
			}
			return true;
		}

		void Send(params byte[][] tokens)
		{
			Send(TabularResult, tokens.SelectMany(t => t).ToArray());
		}

		void Send(byte type, byte[] data)
		{
			const int size = 4096;
			int offset = 0;
			do
			{
				int chunk = Math.Min(size - 8, data.Length - offset);
				bool last = offset + chunk >= data.Length;
				var packet = new byte[chunk + 8];
				packet[0] = type;
				packet[1] = (byte)(last ? 1 : 0);
				packet[2] = (byte)((chunk + 8) >> 8);
				packet[3] = (byte)(chunk + 8);
				packet[5] = 51;
				packet[6] = ++packetId;
				Buffer.BlockCopy(data, offset, packet, 8, chunk);
				stream.Write(packet, 0, packet.Length);
				offset += chunk;
			} while (offset < data.Length);
			stream.Flush();
		}

		void WritePreLogin()
		{
			// VERSION 11.0.2100, ENCRYPTION not supported, INSTOPT 0, THREADID, MARS off.
			var options = new[] { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			var data = new List<byte>();
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				data.AddRange(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)(options[i].Length >> 8), (byte)options[i].Length });
				offset += options[i].Length;
			}
			data.Add(0xFF);
			foreach (byte[] option in options) data.AddRange(option);
			Send(TabularResult, data.ToArray());
		}

		bool HandleLogin(byte[] login)
		{
			Func<int, string> field = position =>
			{
				int at = BitConverter.ToUInt16(login, position), length = BitConverter.ToUInt16(login, position + 2);
				return Encoding.Unicode.GetString(login, at, length * 2);
			};
			string user = field(40), database = field(68);
			int passwordAt = BitConverter.ToUInt16(login, 44), passwordLength = BitConverter.ToUInt16(login, 46) * 2;
			var password = new byte[passwordLength];
			for (int i = 0; i < passwordLength; i++)
			{
				byte b = (byte)(login[passwordAt + i] ^ 0xA5);
				password[i] = (byte)((b << 4) | (b >> 4));
			}
			if (user != settings.User || Encoding.Unicode.GetString(password) != settings.Password)
			{
				Log("login failed for " + user);
				Send(Error(18456, 14, "Login failed for user '" + user + "'."), Done(0xFD, DoneError, 0));
				return false;
			}
			engine = new SqliteEngine(SqliteEngine.Open(settings.File)) { Database = database.Length > 0 ? database : "master" };
			engine.CreateCatalogViews();
			Log("login " + user + " to " + engine.Database);

			var ack = new Writer();
			ack.Byte(1);
			ack.Bytes(0x74, 0x00, 0x00, 0x04);
			ack.BVarChar("Microsoft SQL Server");
			ack.Bytes(11, 0, 0x08, 0x34);
			// The packet-size change always reports 4096, and Send always splits at 4096 bytes,
			// whatever size the client asked for in LOGIN7; SQL Server agrees to the requested
			// size instead.
			Send(EnvChange(1, Writer.BVarCharBytes(engine.Database), Writer.BVarCharBytes("master")),
				EnvChange(7, Writer.BVarByte(Collation), Writer.BVarByte(new byte[0])),
				EnvChange(4, Writer.BVarCharBytes("4096"), Writer.BVarCharBytes("4096")),
				Token(0xAD, ack.ToArray()),
				Done(0xFD, 0, 0));
			return true;
		}

		void HandleBatch(byte[] message)
		{
			int at = BitConverter.ToInt32(message, 0);
			string text = Encoding.Unicode.GetString(message, at, message.Length - at);
			Log("batch: " + text);
			if (HandleUse(text)) return;
			SendResults(engine.ExecuteBatch(text, null, settings.Log ? (Action<string>)Log : null), false);
		}

		/// <summary>USE [db]: the one database file serves every name; the client is told of the change.</summary>
		bool HandleUse(string text)
		{
			var words = SqlRewriter.Words(SqlRewriter.Tokenize(text));
			if (words.Count < 2 || !words[0].Is("use")) return false;
			string old = engine.Database;
			engine.Database = words[1].Name;
			Send(EnvChange(1, Writer.BVarCharBytes(engine.Database), Writer.BVarCharBytes(old)), Done(0xFD, 0, 0));
			return true;
		}

		void HandleRpc(byte[] message)
		{
			var reader = new Reader(message, BitConverter.ToInt32(message, 0));
			ushort nameLength = reader.UShort();
			string procedure = nameLength == 0xFFFF ? "#" + reader.UShort() : reader.Chars(nameLength);
			reader.UShort();
			var parameters = new List<KeyValuePair<string, object>>();
			while (!reader.End)
			{
				string name = reader.Chars(reader.Byte());
				reader.Byte();
				parameters.Add(new KeyValuePair<string, object>(name, reader.Value()));
			}
			// Only sp_executesql runs here, called by name or by procedure ID 10. Any other
			// procedure gets error 2812, where SQL Server would run it if it exists.
			if (procedure != "#10" && !procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				Send(Error(2812, 16, "Could not find stored procedure '" + procedure + "'."), Done(0xFE, DoneError, 0));
				return;
			}
			string text = (string)parameters[0].Value;
			var values = parameters.Skip(2).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
			Log("rpc: " + text + " [" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "]");
			SendResults(engine.ExecuteBatch(text, values, settings.Log ? (Action<string>)Log : null), true);
		}

		void HandleTransaction(byte[] message)
		{
			var reader = new Reader(message, BitConverter.ToInt32(message, 0));
			ushort request = reader.UShort();
			try
			{
				// Only begin, commit, rollback and save are served here; other transaction manager
				// requests, such as the distributed-transaction ones, get error 40000. The
				// isolation level sent with a begin request is ignored, where SQL Server applies
				// it.
				switch (request)
				{
					case 5: // begin
						engine.Begin();
						transactionId = System.Threading.Interlocked.Increment(ref transactionIds);
						Send(EnvChange(8, Writer.BVarByte(BitConverter.GetBytes(transactionId)), Writer.BVarByte(new byte[0])), Done(0xFD, 0, 0));
						break;
					case 7: // commit
						engine.Commit();
						Send(EnvChange(9, Writer.BVarByte(new byte[0]), Writer.BVarByte(BitConverter.GetBytes(transactionId))), Done(0xFD, 0, 0));
						break;
					case 8: // rollback, to a savepoint when it names one
						string name = reader.End ? "" : reader.Chars(reader.Byte() / 2);
						if (name.Length > 0)
						{
							engine.ExecuteBatch("rollback transaction [" + name + "]", null, null);
							Send(Done(0xFD, 0, 0));
						}
						else
						{
							engine.Rollback();
							Send(EnvChange(10, Writer.BVarByte(new byte[0]), Writer.BVarByte(BitConverter.GetBytes(transactionId))), Done(0xFD, 0, 0));
						}
						break;
					case 9: // save
						engine.ExecuteBatch("save transaction [" + reader.Chars(reader.Byte() / 2) + "]", null, null);
						Send(Done(0xFD, 0, 0));
						break;
					default:
						Send(Error(40000, 16, "Transaction request " + request + " is not supported."), Done(0xFD, DoneError, 0));
						break;
				}
				Log("transaction request " + request);
			}
			catch (SqliteException ex)
			{
				Send(Error(1205, 13, ex.Message), Done(0xFD, DoneError, 0));
			}
		}

		void SendResults(List<Result> results, bool rpc)
		{
			var tokens = new List<byte[]>();
			long total = 0;
			foreach (Result result in results)
			{
				if (result.Error != null)
				{
					tokens.Add(Error(result.Error.Number, result.Error.Number == 2627 || result.Error.Number == 2601 ? (byte)14 : (byte)16, result.Error.Message));
					tokens.Add(Done(rpc ? (byte)0xFF : (byte)0xFD, (ushort)(DoneError | DoneMore), 0));
					continue;
				}
				if (result.Columns != null)
				{
					tokens.Add(ColumnMetadata(result.Columns));
					if (result.Browse) tokens.AddRange(BrowseInfo(result.Columns));
					foreach (object[] row in result.Rows) tokens.Add(Row(result.Columns, row));
					tokens.Add(Done(rpc ? (byte)0xFF : (byte)0xFD, DoneCount | DoneMore, result.Rows.Count));
				}
				else if (result.RecordsAffected >= 0)
				{
					total = result.RecordsAffected;
					tokens.Add(Done(rpc ? (byte)0xFF : (byte)0xFD, DoneCount | DoneMore, total));
				}
				else
				{
					tokens.Add(Done(rpc ? (byte)0xFF : (byte)0xFD, DoneMore, 0));
				}
			}
			if (rpc)
			{
				tokens.Add(new byte[] { 0x79, 0, 0, 0, 0 });
				tokens.Add(Done(0xFE, 0, 0));
			}
			else if (tokens.Count == 0)
			{
				tokens.Add(Done(0xFD, 0, 0));
			}
			else
			{
				// The last DONE of the batch carries no "more" flag.
				byte[] last = tokens[tokens.Count - 1];
				last[1] &= unchecked((byte)~DoneMore);
			}
			Send(tokens.ToArray());
		}

		static byte[] Token(byte token, byte[] data)
		{
			var w = new Writer();
			w.Byte(token);
			w.UShort(data.Length);
			w.Bytes(data);
			return w.ToArray();
		}

		static byte[] EnvChange(byte type, byte[] newValue, byte[] oldValue)
		{
			var w = new Writer();
			w.Byte(type);
			w.Bytes(newValue);
			w.Bytes(oldValue);
			return Token(0xE3, w.ToArray());
		}

		public static byte[] Done(byte token, ushort status, long count)
		{
			var w = new Writer();
			w.Byte(token);
			w.UShort(status);
			w.UShort(0xC1);
			w.Bytes(BitConverter.GetBytes(count));
			return w.ToArray();
		}

		static byte[] Error(int number, byte severity, string message)
		{
			var w = new Writer();
			w.Bytes(BitConverter.GetBytes(number));
			w.Byte(1);
			w.Byte(severity);
			w.UShort(message.Length);
			w.Bytes(Encoding.Unicode.GetBytes(message));
			// The server name in every error is fixed to localhost, where SQL Server sends its own
			// name.
			w.BVarChar("localhost");
			w.BVarChar("");
			w.Bytes(BitConverter.GetBytes(1));
			return Token(0xAA, w.ToArray());
		}

		// Result sets: each SQL Server type as the TDS type that carries it.

		static byte[] ColumnMetadata(List<Column> columns)
		{
			var w = new Writer();
			w.Byte(0x81);
			w.UShort(columns.Count);
			foreach (Column c in columns)
			{
				w.Bytes(0, 0, 0, 0);
				w.UShort(0x0001 | 0x0008 | (c.IsIdentity ? 0x0010 : 0));
				switch (TdsType(c.Type))
				{
					case 'i': w.Bytes(0x26, (byte)IntSize(c.Type)); break;
					case 'b': w.Bytes(0x68, 1); break;
					case 'f': w.Bytes(0x6D, (byte)(c.Type == "real" ? 4 : 8)); break;
					case 'd': w.Bytes(0x6A, 17, 38, (byte)c.Scale); break;
					// Every date and time type goes out as an 8-byte DATETIME, and money and
					// smallmoney go out as DECIMAL(38, scale). SQL Server sends date, datetime2
					// and money in their own TDS types.
					case 't': w.Bytes(0x6F, 8); break;
					case 'g': w.Bytes(0x24, 16); break;
					case 'x': w.Bytes(0xA5, 0xFF, 0xFF); break;
					// Every remaining type, including char, varchar and nchar, is reported as
					// NVARCHAR(MAX), whatever its declared type and length.
					default: w.Bytes(0xE7, 0xFF, 0xFF); w.Bytes(Collation); break;
				}
				w.BVarChar(c.Name ?? "");
			}
			return w.ToArray();
		}

		static char TdsType(string type)
		{
			switch (type)
			{
				case "int": case "bigint": case "smallint": case "tinyint": return 'i';
				case "bit": return 'b';
				case "float": case "real": return 'f';
				case "decimal": case "numeric": case "money": case "smallmoney": return 'd';
				case "datetime": case "smalldatetime": case "date": case "datetime2": return 't';
				case "uniqueidentifier": return 'g';
				case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": case "blob": return 'x';
				default: return 's';
			}
		}

		static int IntSize(string type)
		{
			return type == "bigint" ? 8 : type == "smallint" ? 2 : type == "tinyint" ? 1 : 4;
		}

		static byte[] Row(List<Column> columns, object[] row)
		{
			var w = new Writer();
			w.Byte(0xD1);
			for (int i = 0; i < columns.Count; i++)
			{
				object v = row[i];
				Column c = columns[i];
				char kind = TdsType(c.Type);
				if (v == null)
				{
					if (kind == 's' || kind == 'x') w.Bytes(BitConverter.GetBytes(ulong.MaxValue));
					else w.Byte(0);
					continue;
				}
				switch (kind)
				{
					case 'i':
						int size = IntSize(c.Type);
						w.Byte((byte)size);
						w.Bytes(BitConverter.GetBytes(Convert.ToInt64(v)).Take(size).ToArray());
						break;
					case 'b': w.Bytes(1, (byte)(Convert.ToInt64(v is string ? (((string)v).Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0) : v) != 0 ? 1 : 0)); break;
					case 'f':
						if (c.Type == "real") { w.Byte(4); w.Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); }
						else { w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
						break;
					case 'd':
						decimal d = Math.Round(Convert.ToDecimal(v), c.Scale);
						var scaled = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale));
						var bytes = new byte[16];
						byte[] raw = scaled.ToByteArray();
						Buffer.BlockCopy(raw, 0, bytes, 0, Math.Min(16, raw.Length));
						w.Bytes(17, (byte)(d < 0 ? 0 : 1));
						w.Bytes(bytes);
						break;
					case 't':
						DateTime t = v is DateTime ? (DateTime)v : DateTime.Parse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture);
						w.Byte(8);
						w.Bytes(BitConverter.GetBytes((int)(t.Date - new DateTime(1900, 1, 1)).TotalDays));
						w.Bytes(BitConverter.GetBytes((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3)));
						break;
					case 'g':
						w.Byte(16);
						w.Bytes((v is Guid ? (Guid)v : v is byte[] ? new Guid((byte[])v) : new Guid(v.ToString())).ToByteArray());
						break;
					case 'x':
						Plp(w, v is byte[] ? (byte[])v : Encoding.UTF8.GetBytes(v.ToString()));
						break;
					default:
						Plp(w, Encoding.Unicode.GetBytes(v is bool ? ((bool)v ? "1" : "0") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
						break;
				}
			}
			return w.ToArray();
		}

		static void Plp(Writer w, byte[] data)
		{
			w.Bytes(BitConverter.GetBytes((ulong)data.Length));
			if (data.Length > 0)
			{
				w.Bytes(BitConverter.GetBytes(data.Length));
				w.Bytes(data);
			}
			w.Bytes(0, 0, 0, 0);
		}

		/// <summary>Browse mode (SET NO_BROWSETABLE ON): TABNAME and COLINFO tell the base table and its key columns.</summary>
		static IEnumerable<byte[]> BrowseInfo(List<Column> columns)
		{
			var tables = columns.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct().ToList();
			var names = new Writer();
			foreach (string table in tables)
			{
				names.Byte(1);
				names.UShort(table.Length);
				names.Bytes(Encoding.Unicode.GetBytes(table));
			}
			yield return Token(0xA4, names.ToArray());
			var info = new Writer();
			for (int i = 0; i < columns.Count; i++)
			{
				Column c = columns[i];
				bool expression = c.BaseTable == null;
				bool renamed = !expression && c.BaseColumn != null && c.BaseColumn != c.Name;
				info.Bytes((byte)(i + 1), (byte)(expression ? 0 : tables.IndexOf(c.BaseTable) + 1),
					(byte)((expression ? 0x04 : 0) | (c.IsKey ? 0x08 : 0) | (renamed ? 0x20 : 0)));
				if (renamed) info.BVarChar(c.BaseColumn);
			}
			yield return Token(0xA5, info.ToArray());
		}

		class Writer
		{
			readonly MemoryStream data = new MemoryStream();
			public void Byte(byte b) { data.WriteByte(b); }
			public void Bytes(params byte[] bytes) { data.Write(bytes, 0, bytes.Length); }
			public void UShort(int value) { Bytes((byte)value, (byte)(value >> 8)); }
			public void BVarChar(string s) { Bytes(BVarCharBytes(s)); }
			public byte[] ToArray() { return data.ToArray(); }
			public static byte[] BVarCharBytes(string s) { return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray(); }
			public static byte[] BVarByte(byte[] b) { return new[] { (byte)b.Length }.Concat(b).ToArray(); }
		}

		/// <summary>Reads RPC parameters: TYPE_INFO and the value that follows it.</summary>
		class Reader
		{
			readonly byte[] data;
			int at;
			public Reader(byte[] data, int at) { this.data = data; this.at = at; }
			public bool End { get { return at >= data.Length || data[at] == 0x80 || data[at] == 0xFF; } }
			public byte Byte() { return data[at++]; }
			public ushort UShort() { at += 2; return BitConverter.ToUInt16(data, at - 2); }
			public byte[] Take(int n) { var b = new byte[n]; Buffer.BlockCopy(data, at, b, 0, n); at += n; return b; }
			public string Chars(int n) { return Encoding.Unicode.GetString(Take(n * 2)); }

			public object Value()
			{
				byte type = Byte();
				switch (type)
				{
					case 0x30: return Take(1)[0];
					case 0x32: return Take(1)[0] != 0;
					case 0x34: return BitConverter.ToInt16(Take(2), 0);
					case 0x38: return BitConverter.ToInt32(Take(4), 0);
					case 0x7F: return BitConverter.ToInt64(Take(8), 0);
					case 0x3E: return BitConverter.ToDouble(Take(8), 0);
					case 0x3B: return BitConverter.ToSingle(Take(4), 0);
					case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
					{
						Byte();
						int length = Byte();
						if (length == 0) return null;
						byte[] b = Take(length);
						switch (type)
						{
							case 0x26: return length == 1 ? (object)b[0] : length == 2 ? (object)BitConverter.ToInt16(b, 0) : length == 4 ? (object)BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
							case 0x68: return b[0] != 0;
							case 0x6D: return length == 4 ? (object)(double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
							case 0x6E: return length == 4 ? BitConverter.ToInt32(b, 0) / 10000m : ((long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
							case 0x6F:
								return length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
									: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
							default: return new Guid(b);
						}
					}
					case 0x6A: case 0x6C:
					{
						Byte(); Byte();
						byte scale = Byte();
						int length = Byte();
						if (length == 0) return null;
						byte sign = Byte();
						var magnitude = new BigInteger(Take(length - 1).Concat(new byte[] { 0 }).ToArray());
						decimal value = (decimal)magnitude / (decimal)Math.Pow(10, scale);
						return sign == 0 ? -value : value;
					}
					case 0x28:
					{
						int length = Byte();
						if (length == 0) return null;
						byte[] b = Take(3);
						return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
					}
					case 0x2A:
					{
						byte scale = Byte();
						int length = Byte();
						if (length == 0) return null;
						byte[] b = Take(length);
						var time = new byte[8];
						Buffer.BlockCopy(b, 0, time, 0, length - 3);
						long ticks = BitConverter.ToInt64(time, 0) * (long)Math.Pow(10, 7 - scale);
						return new DateTime(1, 1, 1).AddDays(b[length - 3] | b[length - 2] << 8 | b[length - 1] << 16).AddTicks(ticks);
					}
					case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
					{
						ushort max = UShort();
						bool text = type != 0xA5 && type != 0xAD;
						if (text) Take(5);
						byte[] b;
						if (max == 0xFFFF)
						{
							ulong total = BitConverter.ToUInt64(Take(8), 0);
							if (total == ulong.MaxValue) return null;
							var all = new MemoryStream();
							int chunk;
							while ((chunk = BitConverter.ToInt32(Take(4), 0)) != 0) all.Write(Take(chunk), 0, chunk);
							b = all.ToArray();
						}
						else
						{
							ushort length = UShort();
							if (length == 0xFFFF) return null;
							b = Take(length);
						}
						if (!text) return b;
						return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
					}
					case 0x63: case 0x23: case 0x22:
					{
						Take(4);
						if (type != 0x22) Take(5);
						int length = BitConverter.ToInt32(Take(4), 0);
						if (length < 0) return null;
						byte[] b = Take(length);
						return type == 0x22 ? (object)b : type == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
					}
					default: throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
				}
			}
		}
	}
}
