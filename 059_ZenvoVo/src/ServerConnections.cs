/*
 * Holds a list of server connection entries and writes or reads the whole list as XML through
 * XmlSerializer. Each entry keeps a name, host, port, authentication mode and logo path. The logo
 * is loaded from that path on first request and cached until the path changes; the cached image is
 * a private field, so it is not written to the XML.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZenvoVo
{
	public class ServerConnections
	{
		private List<ServerConnection> connections = 
			new List<ServerConnection>();

		public ServerConnections()
		{
		}

		public List<ServerConnection> Connections
		{
			get { return connections; }
			set { connections = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			XmlSerializer ser = new XmlSerializer(typeof(ServerConnections));
			ser.Serialize(writer, this);
		}

		public static ServerConnections Deseriaize(XmlReader reader)
		{
			XmlSerializer ser = new XmlSerializer(typeof(ServerConnections));

			return (ServerConnections)ser.Deserialize(reader);
		}
	}

	public class ServerConnection
	{
		private string name;
		private string logoFileName;
		private string hostName;
		private int port; 
		private AuthenticationMode authenticationMode;
		private Image image;

		public ServerConnection()
		{
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string LogoFileName
		{
			get { return logoFileName; }
			set 
			{ 
				logoFileName = value; 
				// Drops the cached logo so the next GetLogo call loads from the new path.
				image = null;
			}
		}

		public Image GetLogo()
		{
			// A missing file or a failed load leaves image null, so null is returned and the load
			// is tried again on the next call.
			if (image == null && File.Exists(logoFileName))
			{
				try
				{
					using (FileStream fs = new FileStream(
						logoFileName, FileMode.Open, 
						FileAccess.Read, FileShare.Read))
					{
						using (Image loaded = Image.FromStream(fs))
						{
							// Copying into a new Bitmap lets the stream and the loaded image be
							// disposed, since an image made by FromStream needs its stream to stay
							// open.
							image = new Bitmap(loaded);
						}
					}
				}
				catch { }
			}

			return image;
		}

		public string HostName
		{
			get { return hostName; }
			set { hostName = value; }
		}

		public int Port
		{
			get { return port; }
			set { port = value; }
		}
		
		public AuthenticationMode AuthenicationMode
		{
			get { return authenticationMode; }
			set { authenticationMode = value; }
		}

		public override string ToString()
		{
			// Gives the name, which may be null.
			return name;
		}
	}
}
