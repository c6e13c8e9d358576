/*
 * Accepts terminal TCP connections on a background thread and starts one Proxy thread for each
 * connection, named by the remote host without its port. It also holds a process-wide registry of
 * terminals keyed by ushort id. The registry is locked on every access, so threads can add, look
 * up and remove terminals at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using LanvoTo.Component.CC3.FrameTypes;
using PRITANEX.Logger;

namespace LanvoTo.Component.CC3
{
	public class Listener : MyThread
	{
		private static Log logger = LogHandler.CreateLogger("cc3.listener");

		private int tcpPortListen;
		private TcpListener listener;

		private static Dictionary<ushort, Terminal> connectedTerminals = new Dictionary<ushort, Terminal>();

		/// <summary>
		/// True while at least one registered terminal has not finished initializing; false when
		/// the registry is empty.
		/// </summary>
		public static bool IsInConnect()
		{
			lock (connectedTerminals)
			{
				foreach (Terminal t in connectedTerminals.Values)
				{
					if (t.isInitialized == false)
					{
						return true;
					}
				}
				return false;
			}
		}

		public static Boolean TryRemoveTerminal(ushort id)
		{
			lock (connectedTerminals)
			{
				if (! connectedTerminals.ContainsKey(id))
				{
					return false;
				}

				connectedTerminals.Remove(id);
			}
			return true;
		}

		public static void AddTerminal(ushort id, Terminal terminal)
		{
			lock (connectedTerminals)
			{
				// Dictionary.Add throws if the id is already registered.
				connectedTerminals.Add(id, terminal);
			}
		}

		public static Terminal GetTerminal(ushort id)
		{
			Terminal t;
			lock (connectedTerminals)
			{
				// The indexer throws KeyNotFoundException for an unknown id; check IsKnownTerminal
				// first.
				t = connectedTerminals[id];
			}
			return t;
		}

		public static Boolean IsKnownTerminal(ushort id)
		{
			lock(connectedTerminals)
			{
				return connectedTerminals.ContainsKey(id);
			}
		}

		public static IEnumerable<Terminal> ConnectedTerminals
		{
			get
			{
				IEnumerable<Terminal> terminals;
				lock (connectedTerminals)
				{
					// Returns a copy, so callers can enumerate it while other threads change the
					// registry.
					terminals = new List<Terminal>(connectedTerminals.Values);
				}
				return terminals;
			}
		}

		public Listener(int tcpPortListen)
			: base("Listener")
		{
			this.tcpPortListen = tcpPortListen;
		}

		public override void Run()
		{
			try
			{
				logger.Info("Starting");
				listener = new TcpListener(IPAddress.Any, tcpPortListen);
				listener.Start();
				Sender sender = new Sender();

				while (Isrunning)
				{

					// Blocks until a client connects, so Isrunning is checked only between
					// connections.
					TcpClient terminal = listener.AcceptTcpClient();
					
					String id = String.Format("{0}", terminal.Client.RemoteEndPoint);
					
					int idx = id.IndexOf(":");
					if (idx > 0)
					{
						id = id.Substring(0, idx);
					}
					
					Proxy proxy = new Proxy(id, terminal);
					proxy.Start();
					Thread.Sleep(100); //add time for frames

				}
			}
			catch (SocketException se)
			{
				logger.Error("socket exception listener", se);
			}
			
		}

		public override void Stop()
		{
			logger.Info("Stop");
			// Stopping the TcpListener makes a blocked AcceptTcpClient throw a SocketException,
			// which ends Run through its catch block.
			listener.Stop();
			base.Stop();
		}

	}
}
