/*
 * Two sides of a session channel: the manager sends XML element arrays to a session id, and the
 * sink receives session and message events.
 */
using System;
using System.Xml;

namespace LanvoTo.WebTime.Bocif
{
	public interface IConnectionManager
	{
		void SendMessage(UInt64 sessionId, XmlElement[] data);
	}

	public interface IConnectionSink
	{
		void SessionCreated(UInt64 sessionId);
		void SessionDestroyed(UInt64 sessionId);
		void MessageRecieved(UInt64 sessionId, XmlElement[] data);
	}
}
