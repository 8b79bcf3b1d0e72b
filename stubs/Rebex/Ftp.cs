// Stand-in of Rebex.Net.Ftp (Rebex FTP client): the calls the app makes, carried out by FluentFTP.
using System;
using FluentFTP;

namespace Rebex.Net
{
	public class FtpException : Exception
	{
		public FtpException(string message, Exception inner) : base(message, inner) { }
	}

	public class Ftp : IDisposable
	{
		FtpClient client;
		string host;
		int port;

		/// <summary>
		/// After Connect this is true with no FTP session open, only a socket probe that was closed
		/// again; unlike Rebex, whose Connect keeps the control connection, commands fail until
		/// Login.
		/// </summary>
		public bool IsConnected { get { return client != null ? client.IsConnected : host != null; } }

		public void Connect(string serverName) { Connect(serverName, 21); }

		/// <summary>
		/// Checks that the server answers; the FTP session itself opens at Login (FluentFTP reads the
		/// working directory while connecting, which a server refuses before the login).
		/// </summary>
		public void Connect(string serverName, int serverPort)
		{
			Run(() =>
			{
				using (var probe = new System.Net.Sockets.TcpClient())
					if (!probe.ConnectAsync(serverName, serverPort).Wait(15000)) throw new TimeoutException("Timed out connecting to " + serverName);
			});
			host = serverName;
			port = serverPort;
		}

		public void Login(string userName, string password)
		{
			Run(() =>
			{
				client = new FtpClient(host, userName, password, port);
				client.Config.ConnectTimeout = 15000;
				client.Config.DataConnectionType = FtpDataConnectionType.AutoPassive;
				client.Connect();
			});
		}

		public bool FileExists(string remotePath) { return Run(() => client.FileExists(remotePath)); }

		public DateTime GetFileDateTime(string remotePath) { return Run(() => client.GetModifiedTime(remotePath)); }

		public long GetFile(string remotePath, string localPath)
		{
			Run(() =>
			{
				if (client.DownloadFile(localPath, remotePath, FtpLocalExists.Overwrite) != FtpStatus.Success) throw new FtpException("Download failed: " + remotePath, null);
			});
			return new System.IO.FileInfo(localPath).Length;
		}

		public long PutFile(string localPath, string remotePath)
		{
			Run(() =>
			{
				if (client.UploadFile(localPath, remotePath) != FtpStatus.Success) throw new FtpException("Upload failed: " + remotePath, null);
			});
			return new System.IO.FileInfo(localPath).Length;
		}

		public void Disconnect() { if (client != null && client.IsConnected) Run(() => client.Disconnect()); host = null; }

		public void Dispose() { if (client != null) client.Dispose(); client = null; }

		static void Run(Action action) { Run(() => { action(); return 0; }); }

		static T Run<T>(Func<T> action)
		{
			try { return action(); }
			catch (FtpException) { throw; }
			catch (Exception e) { throw new FtpException(e.Message, e); }
		}
	}
}
