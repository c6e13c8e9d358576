/*
 * Uploads one local file to a terminal over FTP on a background thread and answers through the
 * given response stream with a DownloadReady frame. That frame's status byte is 0 on success or 1
 * on failure. The constructor only prepares the FTP client and the thread, and Start runs
 * TheWorker on it. Both frames carry the remote file name and are serialized by
 * Converter.ObjectToBytes in the field order FieldOrderReflection returns, before
 * Converter.SendEvent writes them. A thread abort during the work is only logged.
 */
namespace LanvoTo.Component.CC3
{
	using System;
	using System.Threading;
	using PRITANEX.Logger;
	using FrameTypes;

	public class FTPUpload
	{
		enum FTPStatus
		{
			FTP_STATUS_OK = 0,
			FTP_STATUS_FAILED = 1
		};

		Thread thread;
		string localFilename;
		string remoteFilename;
		string name;
		System.IO.BinaryWriter responseStream;
		FTPLibrary.FTPclient client = null;
		string termIP;

		private Log logger = LogHandler.CreateLogger( "cc3.ftp" );

		public FTPUpload( string terminalIP, string name, string local, string remote, System.IO.BinaryWriter respStream )
		{
			termIP = terminalIP;
			this.name = name;
			thread = new Thread( TheWorker );
			// Background thread, so an upload still running does not keep the process alive when
			// it exits.
			thread.IsBackground = true;
			localFilename = local;
			remoteFilename = remote;
			client = new FTPLibrary.FTPclient( terminalIP );
			responseStream = respStream;
		}
	  
		public void TheWorker()
		{
			try
			{
				Thread.CurrentThread.Name = name;

				logger.Info( "Uploading {0} to {1}.", localFilename, remoteFilename );

				try
				{
					client.Upload( localFilename, remoteFilename );

					FrameTypes.DownloadReady downloadReady = new FrameTypes.DownloadReady();
					downloadReady.status = (byte)FTPStatus.FTP_STATUS_OK;
					// Buffer.BlockCopy throws ArgumentException when the name is longer than
					// fileName. The catch below logs this and sends a failed DownloadReady.
					Buffer.BlockCopy( Converter.StringToBytes( remoteFilename ), 0, downloadReady.fileName, 0, remoteFilename.Length );
						
					System.Reflection.FieldInfo[] fieldInfos = FieldOrderReflection.GetFieldInfos( typeof( FrameTypes.DownloadReady ) );
					byte[] txBuf = Converter.ObjectToBytes( typeof( FrameTypes.DownloadReady ), downloadReady, fieldInfos );

					Converter.SendEvent( txBuf, 0, 5, responseStream );
				}
				catch( Exception e )
				{
					// A failed upload is logged and a failed status frame is sent back.
					logger.Error( String.Format( "Exception: Couldn't upload {0} to terminal (IP={1})", remoteFilename, termIP ), e );
					// Sending is wrapped on its own so that a broken response stream is only
					// logged and does not escape the thread. Math.Min below cuts the name to fit
					// fileName, so this path cannot hit the length error of the success path.
					try
					{
						FrameTypes.DownloadReady failedReady = new FrameTypes.DownloadReady();
						failedReady.status = (byte)FTPStatus.FTP_STATUS_FAILED;
						byte[] nameBytes = Converter.StringToBytes( remoteFilename );
						Buffer.BlockCopy( nameBytes, 0, failedReady.fileName, 0, Math.Min( nameBytes.Length, failedReady.fileName.Length ) );

						System.Reflection.FieldInfo[] failedFieldInfos = FieldOrderReflection.GetFieldInfos( typeof( FrameTypes.DownloadReady ) );
						byte[] failedBuf = Converter.ObjectToBytes( typeof( FrameTypes.DownloadReady ), failedReady, failedFieldInfos );

						Converter.SendEvent( failedBuf, 0, 5, responseStream );
					}
					catch( Exception sendEx )
					{
						logger.Error( String.Format( "Exception: Couldn't send failed status for {0} to terminal (IP={1})", remoteFilename, termIP ), sendEx );
					}
				}
			}
			catch( ThreadAbortException tae )
			{
				logger.Error( String.Format( "ThreadAbortException: Couldn't upload {0} to terminal (IP={1})", remoteFilename, termIP ), tae );
			}
		}

		/// <summary>
		/// Call once per instance: starting the same Thread a second time throws
		/// ThreadStateException.
		/// </summary>
		public void Start()
		{
			thread.Start();
		}

		public virtual void Stop()
		{
		}
	}
}
