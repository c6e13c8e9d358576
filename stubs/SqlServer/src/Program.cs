// SQL Server stand-in: listens for TDS on localhost and runs each statement on a SQLite database file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
	public class Settings
	{
		public int Port = 1433;
		public string File = "WebTime.db";
		public string User = "webtime";
		public string Password = "webtime";
		public string Schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TS_Metadata.sql");
		public bool Log;

		public static Settings Parse(string[] args)
		{
			var s = new Settings();
			for (int i = 0; i < args.Length; i++)
			{
				Func<string> value = () => ++i < args.Length ? args[i] : throw new ArgumentException("No value for " + args[i - 1]);
				switch (args[i])
				{
					case "-port": s.Port = int.Parse(value()); break;
					case "-file": s.File = value(); break;
					case "-user": s.User = value(); break;
					case "-password": s.Password = value(); break;
					case "-schema": s.Schema = value(); if (s.Schema == "none") s.Schema = null; break;
					case "-log": s.Log = true; break;
					default: throw new ArgumentException("Unknown setting " + args[i] + "; use -port -file -user -password -schema <file|none> -log");
				}
			}
			return s;
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			Settings settings = Settings.Parse(args);
			LoadSchema(settings);

			var listeners = new List<TcpListener>();
			foreach (IPAddress address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
			{
				try
				{
					var listener = new TcpListener(address, settings.Port);
					listener.Start();
					listeners.Add(listener);
					new Thread(() => Accept(listener, settings)) { IsBackground = true }.Start();
				}
				catch (SocketException ex)
				{
					if (address.Equals(IPAddress.Loopback)) { Console.Error.WriteLine(ex.Message); return 1; }
				}
			}
			Console.WriteLine("SQL Server stand-in on localhost:{0}, database {1}", settings.Port, Path.GetFullPath(settings.File));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		static void Accept(TcpListener listener, Settings settings)
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(() => new TdsSession(client, settings).Run()) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// Runs the schema script into a database file that holds no table yet.
		/// </summary>
		public static void LoadSchema(Settings settings)
		{
			using (var connection = SqliteEngine.Open(settings.File))
			{
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "PRAGMA journal_mode=WAL";
					command.ExecuteNonQuery();
					command.CommandText = "select count(*) from sqlite_master where type = 'table' and name <> '" + SqliteEngine.Constraints + "'";
					if (Convert.ToInt32(command.ExecuteScalar()) > 0 || settings.Schema == null) return;
				}
				var engine = new SqliteEngine(connection);
				foreach (string batch in SqlRewriter.SplitGo(File.ReadAllText(settings.Schema)))
				{
					engine.ExecuteBatch(batch, null, null);
				}
			}
			Console.WriteLine("Schema {0} loaded into {1}", settings.Schema, settings.File);
		}
	}
}
