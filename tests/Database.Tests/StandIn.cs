/*
 * Runs SqlServer.exe under mono as a child process, with a new database file in the temp folder
 * and a free loopback port. The constructor blocks until that port accepts TCP connections.
 * Dispose kills the process and deletes the file along with its -wal and -shm companions. Tests
 * create it in a using block and pass ConnectionString to their contexts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Database.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in (stubs/SqlServer) on a free port with its own database file, as the README
	/// starts it, and gives the connection string that reaches it.
	/// </summary>
	public sealed class StandIn : IDisposable
	{
		readonly Process process;
		public readonly string File;
		public readonly int Port;

		public StandIn(bool schema = true)
		{
			// Port 0 asks the OS for a free port; the listener is stopped at once so the child
			// process can bind that port itself.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			File = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".db");
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer.exe");
			process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} -file \"{2}\"{3}", exe, Port, File, schema ? "" : " -schema none"))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			});
			// Polls up to 300 times at 100 ms, about 30 seconds, and returns as soon as one TCP
			// connect succeeds.
			for (int i = 0; i < 300; i++)
			{
				try
				{
					using (var probe = new TcpClient("127.0.0.1", Port)) return;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			// Reached only when every poll failed; the child's error output goes into the
			// exception message.
			throw new InvalidOperationException("The stand-in did not start: " + process.StandardError.ReadToEnd());
		}

		public string ConnectionString(string database = "WebTime")
		{
			return "Data Source=localhost," + Port + ";Initial Catalog=" + database + ";User ID=webtime;Password=webtime";
		}

		public void Dispose()
		{
			// Empties SqlClient's connection pools first, so no pooled connection to this server
			// outlives it.
			System.Data.SqlClient.SqlConnection.ClearAllPools();
			if (!process.HasExited) process.Kill();
			// WaitForExit comes before the deletes so the child no longer holds the files; each
			// companion file is deleted only if it exists.
			process.WaitForExit();
			foreach (string f in new[] { File, File + "-wal", File + "-shm" }) if (System.IO.File.Exists(f)) System.IO.File.Delete(f);
		}
	}
}
