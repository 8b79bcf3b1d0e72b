using System;
using System.Xml;

namespace ProPresenter
{
	/// <summary>
	/// Result of a server call (Api.Finished): Success, the error if one was thrown, and the
	/// server's XML answer.
	/// </summary>
	public class DownloadFinishedEventArgs : EventArgs
	{
		public bool Success { get; set; }
		public Exception Error { get; set; }
		public XmlDocument XmlDoc { get; set; }
	}
}
