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

		public bool IsConnected { get { return client != null && client.IsConnected; } }

		public void Connect(string serverName) { Connect(serverName, 21); }

		public void Connect(string serverName, int serverPort)
		{
			Run(() =>
			{
				client = new FtpClient(serverName, serverPort);
				client.Config.ConnectTimeout = 15000;
				client.Config.DataConnectionType = FtpDataConnectionType.AutoPassive;
				// Connect with no login: Login sends USER/PASS, as Rebex does.
				client.Credentials = null;
				client.Connect();
			});
		}

		public void Login(string userName, string password)
		{
			Run(() =>
			{
				client.Credentials = new System.Net.NetworkCredential(userName, password);
				var reply = client.Execute("USER " + userName);
				if (reply.Code == "331") reply = client.Execute("PASS " + password);
				if (!reply.Success) throw new FtpException(reply.Code + " " + reply.Message, null);
			});
		}

		public bool FileExists(string remotePath) { return Run(() => client.FileExists(remotePath)); }

		public DateTime GetFileDateTime(string remotePath) { return Run(() => client.GetModifiedTime(remotePath)); }

		public long GetFile(string remotePath, string localPath)
		{
			Run(() =>
			{
				if (client.DownloadFile(localPath, remotePath) != FtpStatus.Success) throw new FtpException("Download failed: " + remotePath, null);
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

		public void Disconnect() { if (IsConnected) Run(() => client.Disconnect()); }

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
