// Stand-in for FTPLibrary's FTPclient (outside code no registry serves): the members 034 calls, handing on to FluentFTP.
namespace FTPLibrary
{
	using System;
	using System.IO;
	using FluentFTP;

	/// <summary>
	/// An FTP client for one host, logging in anonymously. The host is a name or address, optionally
	/// "host:port"; without a port it is the FTP_PORT environment variable, else 21.
	/// </summary>
	public class FTPclient
	{
		private readonly string hostname;
		private readonly int port = 21;

		public FTPclient(string Hostname)
		{
			string host = Hostname;
			if (host.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
				host = host.Substring(6).TrimEnd('/');
			int colon = host.LastIndexOf(':');
			if (colon > 0)
			{
				port = int.Parse(host.Substring(colon + 1));
				host = host.Substring(0, colon);
			}
			else if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FTP_PORT")))
				port = int.Parse(Environment.GetEnvironmentVariable("FTP_PORT"));
			hostname = host;
		}

		/// <summary>
		/// Uploads a local file to the target name (the local file's name when empty); throws when the
		/// file is missing or the server refuses.
		/// </summary>
		public bool Upload(string localFilename, string targetFilename)
		{
			if (!File.Exists(localFilename))
				throw new ApplicationException("File " + localFilename + " not found");
			if (string.IsNullOrEmpty(targetFilename))
				targetFilename = Path.GetFileName(localFilename);
			using (var client = new FtpClient(hostname, "anonymous", "anonymous@", port))
			{
				client.Connect();
				FtpStatus status = client.UploadFile(localFilename, targetFilename, FtpRemoteExists.Overwrite);
				if (status == FtpStatus.Failed)
					throw new ApplicationException("Upload of " + localFilename + " to " + hostname + " failed");
				return true;
			}
		}
	}
}
