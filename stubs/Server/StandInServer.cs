// Stand-in for the service's server, written for this project's tests and trials.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// The server stand-in: an HttpListener on 127.0.0.1 that speaks the client's wire format
	/// and keeps every account, session, file, album and mail in memory.
	/// </summary>
	public partial class StandInServer : IDisposable
	{
		private readonly ServerOptions options;
		private readonly object sync = new object();
		private readonly Random random = new Random();
		private HttpListener listener;
		private int nextId = 1;

		/// <summary>
		/// Makes a server from parsed options (the --user accounts are made here); nothing
		/// listens before Start.
		/// </summary>
		public StandInServer(ServerOptions options)
		{
			this.options = options;
			foreach (KeyValuePair<string, string> u in options.Users)
			{
				AddUser(u.Key, u.Value);
			}
		}

		/// <summary>
		/// Makes a server from a command line (the options of Program.Main).
		/// </summary>
		public StandInServer(string[] args) : this(ServerOptions.Parse(args))
		{
		}

		/// <summary>The options the server runs with.</summary>
		public ServerOptions Options { get { return options; } }

		/// <summary>The port listened on (known after Start).</summary>
		public int Port { get; private set; }

		/// <summary>The server address, ending in `/`, e.g. http://127.0.0.1:8420/.</summary>
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>
		/// Starts listening; port 0 in the options chooses a free port.
		/// </summary>
		public void Start()
		{
			int port = options.Port;
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Port = port;
			Thread loop = new Thread(Loop);
			loop.IsBackground = true;
			loop.Start(listener);
		}

		/// <summary>
		/// Stops listening; the data stays in memory.
		/// </summary>
		public void Stop()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null)
			{
				l.Close();
			}
		}

		/// <summary>Same as Stop.</summary>
		public void Dispose()
		{
			Stop();
		}

		private void Loop(object state)
		{
			HttpListener l = (HttpListener)state;
			while (l.IsListening)
			{
				try
				{
					HttpListenerContext ctx = l.GetContext();
					ThreadPool.QueueUserWorkItem(c => Handle((HttpListenerContext)c), ctx);
				}
				catch (Exception)
				{
					break;
				}
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			Reply reply;
			try
			{
				// The body is read outside the lock so that a slow upload holds up nobody.
				Req r = new Req(ctx);
				lock (sync)
				{
					reply = Dispatch(r);
				}
			}
			catch (Exception e)
			{
				reply = Xml(7, "Server error: " + e.Message);
			}
			try
			{
				HttpListenerResponse resp = ctx.Response;
				resp.StatusCode = 200;
				resp.AddHeader("X-Status-Code", reply.Code.ToString(CultureInfo.InvariantCulture));
				resp.ContentType = reply.ContentType;
				resp.ContentLength64 = reply.Body.Length;
				resp.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				resp.OutputStream.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		private Reply Dispatch(Req r)
		{
			switch (r.Path.ToLowerInvariant())
			{
				case "version": return Xml(0, "", new XElement("Version", options.Version));
				case "download":
					if (string.IsNullOrEmpty(options.Installer) || !File.Exists(options.Installer)) return Xml(7, "No installer to download");
					return new Reply(0, "application/octet-stream", File.ReadAllBytes(options.Installer));
				case "register": return Register(r);
				case "login": return Login(r);
				case "otaimage": return OtaImage(r);
				case "logout": return sessions.Remove(r.Arg(0)) ? Xml(0, "") : Xml(4, "You are not signed in");
				case "logoutall": return LogoutAll(r);
				case "relogin": return Relogin(r);
				case "prefs": return Prefs(r);
				case "timer": return Timer(r);
				case "sendmail": return SendMail(r);
				case "foldersmailbox": return MailFolder(r);
				case "bcase": return Briefcase(r);
				case "album": return AlbumRequest(r);
			}
			// Any other site page: a small page naming it.
			string name = r.Path.Length == 0 ? "home" : r.Path;
			return Html(0, name, "<p>Stand-in page <b>" + HttpUtility.HtmlEncode(name) + "</b>" +
				(r.Query.Length > 0 ? " (" + HttpUtility.HtmlEncode(r.Query) + ")" : "") + ".</p>");
		}

		// ---------------------------------------------------------------- requests and answers

		/// <summary>
		/// One request: path, positional query arguments, form fields and uploaded files.
		/// </summary>
		private class Req
		{
			public string Path, Address, Query;
			public string[] Args, RawArgs;
			public NameValueCollection Form = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
			public List<Part> Files = new List<Part>();

			public Req(HttpListenerContext ctx)
			{
				HttpListenerRequest q = ctx.Request;
				Address = q.RemoteEndPoint.Address.ToString();
				string raw = q.RawUrl;
				int mark = raw.IndexOf('?');
				Path = HttpUtility.UrlDecode(mark < 0 ? raw : raw.Substring(0, mark)).Trim('/');
				Query = mark < 0 ? "" : raw.Substring(mark + 1);
				RawArgs = Query.Length == 0 ? new string[0] : Query.Split('&');
				Args = RawArgs.Select(a => HttpUtility.UrlDecode(a)).ToArray();

				MemoryStream ms = new MemoryStream();
				q.InputStream.CopyTo(ms);
				byte[] body = ms.ToArray();
				Match b = Regex.Match(q.ContentType ?? "", "^multipart/.*boundary=\"?([^\";]+)", RegexOptions.IgnoreCase);
				if (b.Success)
				{
					ParseMultipart(body, b.Groups[1].Value.Trim());
				}
				else
				{
					AddFields(Encoding.UTF8.GetString(body).Split('&'));
				}
			}

			/// <summary>The positional argument i, or "" when absent.</summary>
			public string Arg(int i)
			{
				return i < Args.Length ? Args[i] : "";
			}

			/// <summary>Adds URL-encoded `name=value` pairs to the form.</summary>
			public void AddFields(IEnumerable<string> pairs)
			{
				foreach (string pair in pairs.Where(p => p.Length > 0))
				{
					int eq = pair.IndexOf('=');
					Form.Add(HttpUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(eq + 1)));
				}
			}

			/// <summary>The ids of the `Sel.{id}=on` fields (any case).</summary>
			public List<string> Selected()
			{
				return Form.AllKeys.Where(k => k != null && k.StartsWith("Sel.", StringComparison.OrdinalIgnoreCase) &&
					string.Equals(Form[k], "on", StringComparison.OrdinalIgnoreCase)).Select(k => k.Substring(4)).ToList();
			}

			private void ParseMultipart(byte[] raw, string boundary)
			{
				// A line break is put before the body so that every delimiter reads "\r\n--boundary".
				byte[] body = new byte[raw.Length + 2];
				body[0] = 13;
				body[1] = 10;
				Buffer.BlockCopy(raw, 0, body, 2, raw.Length);
				byte[] delim = Encoding.ASCII.GetBytes("\r\n--" + boundary);
				int pos = IndexOf(body, delim, 0);
				while (pos >= 0 && pos + delim.Length + 2 <= body.Length)
				{
					int start = pos + delim.Length;
					if (body[start] == '-' && body[start + 1] == '-') break;
					int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
					if (headEnd < 0) break;
					string head = Encoding.UTF8.GetString(body, start, headEnd - start);
					// a part cut short (no delimiter after it, as when an upload is cancelled) is dropped
					int end = IndexOf(body, delim, headEnd + 4);
					if (end < 0) break;
					byte[] data = new byte[end - headEnd - 4];
					Buffer.BlockCopy(body, headEnd + 4, data, 0, data.Length);
					string name = Regex.Match(head, "\\bname=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
					Match file = Regex.Match(head, "\\bfilename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
					if (file.Success)
					{
						Files.Add(new Part { Name = name, FileName = file.Groups[1].Value, Data = data });
					}
					else
					{
						Form.Add(name, Encoding.UTF8.GetString(data));
					}
					pos = end;
				}
			}

			private static int IndexOf(byte[] hay, byte[] needle, int from)
			{
				for (int i = from; i <= hay.Length - needle.Length; i++)
				{
					int j = 0;
					while (j < needle.Length && hay[i + j] == needle[j])
					{
						j++;
					}
					if (j == needle.Length) return i;
				}
				return -1;
			}
		}

		/// <summary>One uploaded file of a multipart form.</summary>
		private class Part
		{
			public string Name, FileName;
			public byte[] Data;
		}

		/// <summary>An answer: the status for X-Status-Code and the body.</summary>
		private class Reply
		{
			public int Code;
			public string ContentType;
			public byte[] Body;

			public Reply(int code, string contentType, byte[] body)
			{
				Code = code;
				ContentType = contentType;
				Body = body;
			}
		}

		/// <summary>The XML envelope; Status is "OK" for code 0, else "Failed".</summary>
		private static Reply Xml(int code, string message, params object[] content)
		{
			return XmlStatus(code, code == 0 ? "OK" : "Failed", message, content);
		}

		private static Reply XmlStatus(int code, string status, string message, params object[] content)
		{
			XElement root = new XElement("Response", new XElement("Status", status), new XElement("Message", message ?? ""), content);
			return new Reply(code, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)));
		}

		private static Reply Html(int code, string title, string bodyHtml)
		{
			string t = HttpUtility.HtmlEncode(title);
			string page = "<html><head><title>" + t + "</title></head><body><h1>" + t + "</h1>" + bodyHtml + "</body></html>";
			return new Reply(code, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(page));
		}

		// ---------------------------------------------------------------- small helpers

		private string NewId(string prefix)
		{
			return prefix + (nextId++).ToString(CultureInfo.InvariantCulture);
		}

		private string RandomText(string chars, int length)
		{
			return new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
		}

		private static string Hex(long v)
		{
			return v.ToString("X", CultureInfo.InvariantCulture);
		}

		private static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>"n KB" below 1 MB, else "n.n MB" or "n.n GB", rounded down.</summary>
		private static string SizeText(long bytes)
		{
			if (bytes < 1024 * 1024) return (bytes / 1024).ToString(CultureInfo.InvariantCulture) + " KB";
			bool gb = bytes >= 1024L * 1024 * 1024;
			double v = Math.Floor(bytes / Math.Pow(1024, gb ? 3 : 2) * 10) / 10;
			return v.ToString("0.0", CultureInfo.InvariantCulture) + (gb ? " GB" : " MB");
		}

		/// <summary>
		/// Bytes the user keeps: briefcase files plus each distinct picture of the user's albums
		/// (a linked copy shares its picture and costs nothing more).
		/// </summary>
		private long Used(Account a)
		{
			return a.Root.AllNodes().Where(n => !n.IsFolder).Sum(n => (long)n.Data.Length) + Pictures(a).Sum(p => (long)p.Data.Length);
		}

		private bool Fits(Account a, long extra)
		{
			return Used(a) + extra <= options.Quota;
		}

		/// <summary>
		/// The QuotaInfo of a user: folders/files count the briefcase, totalFolders and totalFiles
		/// add the albums' pages and photos.
		/// </summary>
		private XElement Quota(Account a)
		{
			long used = Used(a);
			int folders = a.Root.AllNodes().Count(n => n.IsFolder) - 1;
			int files = a.Root.AllNodes().Count(n => !n.IsFolder);
			IEnumerable<Page> pages = a.Albums.SelectMany(al => al.Pages);
			return new XElement("QuotaInfo",
				new XElement("TimeStamp", Hex(Now())),
				new XElement("totalQuota", SizeText(options.Quota)),
				new XElement("freeQuota", SizeText(Math.Max(0, options.Quota - used))),
				new XElement("usedQuota", SizeText(used)),
				new XElement("totalFolders", folders + pages.Count()),
				new XElement("totalFiles", files + pages.Sum(p => p.Photos.Count)),
				new XElement("folders", folders),
				new XElement("files", files),
				new XElement("percentageUsedQuota", options.Quota <= 0 ? 100 : Math.Min(100, used * 100 / options.Quota)));
		}
	}
}
