// Stand-in of the vendor's servers the app talks to: the FTP server of the mobile database (built at start from
// ProPresenter/Data/mobile.sql and seed.sql) and the web server (catalogue images as blank placeholders,
// reachability checks, the quote mail). Listens on 127.0.0.1 only; hosts entries point the code's names there.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;

namespace VendorServer
{
	public sealed class Server : IDisposable
	{
		/// <summary>The web names the code uses (vendor web and mail, the internet and time checks).</summary>
		public static readonly string[] HttpHosts = { "www.vendor.example", "google.com", "www.ntp.org" };
		/// <summary>The database account of the app; every other login (the licence account too) is refused.</summary>
		public const string DatabaseUser = "FTP_USER", DatabasePassword = "FTP_PASSWORD";
		public const string DatabaseFile = "mobile.db", MailPath = "/mail/send";

		public string FtpRoot, Outbox;
		ServiceProvider services;
		IFtpServerHost ftp;
		HttpListener http;
		int mails;
		static readonly byte[] Placeholder = BlankPng(200, 200);

		public static async Task Main(string[] args)
		{
			var dir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "vendorserver");
			using (var server = await StartAsync(dir))
			{
				Console.WriteLine("FTP on 127.0.0.1:21 serving " + Path.Combine(server.FtpRoot, DatabaseFile));
				Console.WriteLine("HTTP on 127.0.0.1:80 for " + string.Join(", ", server.http.Prefixes) + "; mail outbox " + server.Outbox);
				await Task.Delay(Timeout.Infinite);
			}
		}

		/// <summary>The mobile database: the shipped schema, then the seed rows.</summary>
		public static void BuildDatabase(string file)
		{
			if (File.Exists(file)) File.Delete(file);
			using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString()))
			using (var cmd = connection.CreateCommand())
			{
				connection.Open();
				cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "mobile.sql")) + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.sql"));
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>Builds the database under dataDir/ftp and starts both servers (mails go to dataDir/outbox).</summary>
		public static async Task<Server> StartAsync(string dataDir)
		{
			var s = new Server { FtpRoot = Path.Combine(dataDir, "ftp"), Outbox = Path.Combine(dataDir, "outbox") };
			Directory.CreateDirectory(s.FtpRoot);
			Directory.CreateDirectory(s.Outbox);
			BuildDatabase(Path.Combine(s.FtpRoot, DatabaseFile));
			var sc = new ServiceCollection();
			sc.Configure<DotNetFileSystemOptions>(o => o.RootPath = s.FtpRoot);
			sc.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = 21; });
			sc.AddFtpServer(b => b.UseDotNetFileSystem());
			sc.AddSingleton<IMembershipProvider, Membership>();
			s.services = sc.BuildServiceProvider();
			s.ftp = s.services.GetRequiredService<IFtpServerHost>();
			await s.ftp.StartAsync(CancellationToken.None);
			s.http = new HttpListener();
			// Only names that resolve to this machine are served, so nothing listens elsewhere.
			foreach (var host in new[] { "127.0.0.1" }.Concat(HttpHosts.Where(IsLoopback)))
				s.http.Prefixes.Add("http://" + host + ":80/");
			s.http.Start();
			_ = s.Serve();
			return s;
		}

		static bool IsLoopback(string host)
		{
			try { return Dns.GetHostAddresses(host).All(IPAddress.IsLoopback); }
			catch { return false; }
		}

		async Task Serve()
		{
			while (http.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await http.GetContextAsync(); }
				catch { return; }
				try { Answer(ctx); }
				catch (Exception e) { Console.WriteLine("http: " + e.Message); ctx.Response.StatusCode = 500; }
				ctx.Response.Close();
			}
		}

		/// <summary>POST MailPath: the quote mail; *.png: a placeholder image; anything else: a page (reachability).</summary>
		void Answer(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			byte[] body;
			if (req.HttpMethod == "POST" && req.Url.AbsolutePath == MailPath)
			{
				string name;
				using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) name = WriteMail(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				ctx.Response.ContentType = "text/xml";
				body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><Response><Status>OK</Status><ResponseDocument>" + name + "</ResponseDocument></Response>");
			}
			else if (req.Url.AbsolutePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
			{
				ctx.Response.ContentType = "image/png";
				body = Placeholder;
			}
			else
			{
				ctx.Response.ContentType = "text/html";
				body = Encoding.UTF8.GetBytes("<html><body>" + req.Url.Host + "</body></html>");
			}
			ctx.Response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>Writes the mail as outbox/mail-N.txt (headers, body, quote) and its image as mail-N.png.</summary>
		string WriteMail(System.Collections.Specialized.NameValueCollection form)
		{
			var name = "mail-" + Interlocked.Increment(ref mails);
			var text = new StringBuilder();
			foreach (var key in new[] { "From", "To", "Cc", "Salesperson", "Subject", "Action" }) text.AppendLine(key + ": " + form[key]);
			text.AppendLine().AppendLine(form["Body"]).AppendLine().AppendLine(form["Quote"]);
			File.WriteAllText(Path.Combine(Outbox, name + ".txt"), text.ToString());
			if (!string.IsNullOrEmpty(form["Image"])) File.WriteAllBytes(Path.Combine(Outbox, name + ".png"), Convert.FromBase64String(form["Image"]));
			Console.WriteLine("mail: " + name + " to " + form["To"]);
			return name;
		}

		static byte[] BlankPng(int width, int height)
		{
			using (var bmp = new SKBitmap(width, height))
			{
				bmp.Erase(SKColors.LightGray);
				using (var data = bmp.Encode(SKEncodedImageFormat.Png, 100)) return data.ToArray();
			}
		}

		public void Dispose()
		{
			if (http != null) http.Close();
			if (ftp != null) ftp.StopAsync(CancellationToken.None).Wait();
			if (services != null) services.Dispose();
		}

		sealed class Membership : IMembershipProvider
		{
			public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
			{
				if (username != DatabaseUser || password != DatabasePassword) return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
				var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "vendor"));
				return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, user));
			}
		}
	}
}
