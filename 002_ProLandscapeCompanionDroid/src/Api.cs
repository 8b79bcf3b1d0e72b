using System;
using Android.Graphics;

namespace ProPresenter
{
	/// <summary>
	/// Calls to the vendor's servers; the result comes through Finished.
	/// </summary>
	public class Api
	{
		public event EventHandler<DownloadFinishedEventArgs> Finished;

		// issue 6: HTTP POST of the quote mail to the vendor's mail host, Finished with its XML answer.
		public void SendEmail(string sTo, string sSubject, string sBody, string sQuote, string sFrom, Bitmap image, int nAction, string sCC, string sSalespersonEmail)
		{
			throw new NotImplementedException();
		}

		protected void OnFinished(DownloadFinishedEventArgs e)
		{
			var handler = Finished;
			if (handler != null) handler(this, e);
		}
	}
}
