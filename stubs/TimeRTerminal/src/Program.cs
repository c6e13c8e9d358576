// Stand-in for a TimeR terminal (a device): connects, logs in and keeps the heartbeat, printing what the server sends.
namespace TimeRTerminal
{
	using System;
	using System.Threading;
	using LanvoTo.Component.CC3;
	using LanvoTo.Component.CC3.FrameTypes;

	public static class Program
	{
		/// <summary>
		/// TimeRTerminal.exe host port serialNo [heartbeatSeconds]: logs in, then sends a heartbeat every
		/// heartbeatSeconds (default 30) and prints every frame received; a restart command makes it log in again.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: TimeRTerminal.exe host port serialNo [heartbeatSeconds]");
				return 2;
			}
			string host = args[0];
			int port = int.Parse(args[1]);
			ushort serial = ushort.Parse(args[2]);
			int heartbeat = args.Length > 3 ? int.Parse(args[3]) : 30;
			while (true)
			{
				using (var terminal = new TerminalClient(host, port))
				{
					Reply login = terminal.Login(serial, 96000);
					Console.WriteLine(login);
					if (login.IsNak)
						return 1;
					var timer = new Timer(_ => { try { terminal.Send(MsgPort_e.MSG_PORT_SYSTEM, (byte)MsgSystem_e.MSG_SYSTEM_HEARTBEAT, (Payload)null); } catch (Exception) { } }, null, heartbeat * 1000, heartbeat * 1000);
					try
					{
						while (true)
						{
							Reply r = terminal.Receive();
							Console.WriteLine(r);
							if (r.MsgPort == (byte)MsgPort_e.MSG_PORT_SYSTEM && r.MsgType == (byte)CommandTypes.RESTART && r.Flags == (byte)Flags_e.FLAG_EVENT)
							{
								Console.WriteLine("Restart");
								break;
							}
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("Connection ended: " + e.Message);
						return 0;
					}
					finally
					{
						timer.Dispose();
					}
				}
				Thread.Sleep(1000);
			}
		}
	}
}
