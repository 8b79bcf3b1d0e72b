using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Android.Graphics;

namespace ProPresenter
{
	/// <summary>
	/// Calls to the vendor's servers; the result comes through Finished, on the caller's thread
	/// (its SynchronizationContext) when it has one.
	/// </summary>
	public class Api
	{
		public static string MailUrl = "http://www.vendor.example/mail/send";

		public event EventHandler<DownloadFinishedEventArgs> Finished;

		/// <summary>
		/// Posts the quote mail (form fields, the image as base64 PNG) to the vendor's mail server;
		/// Finished gets its XML answer, or the error.
		/// </summary>
		public void SendEmail(string sTo, string sSubject, string sBody, string sQuote, string sFrom, Bitmap image, int nAction, string sCC, string sSalespersonEmail)
		{
			string sImage = string.Empty;
			if (image != null)
				using (var stream = new MemoryStream())
				{
					image.Compress(Bitmap.CompressFormat.Png, 100, stream);
					sImage = Convert.ToBase64String(stream.ToArray());
				}
			var form = new Dictionary<string, string>
			{
				{ "To", sTo }, { "Subject", sSubject }, { "Body", sBody }, { "Quote", sQuote }, { "From", sFrom },
				{ "Action", nAction.ToString() }, { "Cc", sCC }, { "Salesperson", sSalespersonEmail }, { "Image", sImage }
			};
			var context = SynchronizationContext.Current;
			Task.Run(async () =>
			{
				var result = new DownloadFinishedEventArgs();
				try
				{
					using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
					using (var response = await client.PostAsync(MailUrl, new FormUrlEncodedContent(form)))
					{
						response.EnsureSuccessStatusCode();
						var xml = new XmlDocument();
						xml.LoadXml(await response.Content.ReadAsStringAsync());
						result.XmlDoc = xml;
						result.Success = true;
					}
				}
				catch (Exception e)
				{
					result.Error = e;
				}
				if (context != null) context.Post(_ => OnFinished(result), null);
				else OnFinished(result);
			});
		}

		protected void OnFinished(DownloadFinishedEventArgs e)
		{
			var handler = Finished;
			if (handler != null) handler(this, e);
		}
	}
}
