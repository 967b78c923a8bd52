// Stand-in for the service's server, written for this project's tests and trials.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Accounts, sessions, the human check, preferences and the timer.
	/// </summary>
	public partial class StandInServer
	{
		private const string SidChars = "abcdefghijklmnopqrstuvwxyz0123456789";
		private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		private readonly Dictionary<string, int> failedSignIns = new Dictionary<string, int>();
		private readonly Dictionary<string, string> otaTexts = new Dictionary<string, string>();

		private class Account
		{
			public string Name, Password, FullName, RegisteredFrom;
			public Dictionary<string, string> Prefs = new Dictionary<string, string>();
			public BcNode Root;
			public List<Album> Albums = new List<Album>();
			public Perms DefaultPerms = new Perms();
			public Dictionary<string, List<Mail>> Mail = new Dictionary<string, List<Mail>>(StringComparer.OrdinalIgnoreCase);
			public long MailIn;
		}

		private class Session
		{
			public string Sid, User, Address;
		}

		/// <summary>
		/// Adds an account (as --user does); false when the name is taken.
		/// </summary>
		public bool AddUser(string name, string password)
		{
			lock (sync)
			{
				return CreateAccount(name, password, name, null) != null;
			}
		}

		/// <summary>
		/// Binds a session to another client address, as if the client had moved: the next request
		/// with that sid from its real address answers 11 (StatusIPChanged) until `relogin`.
		/// False when the sid is unknown.
		/// </summary>
		public bool RebindSession(string sid, string address)
		{
			lock (sync)
			{
				Session s;
				if (sid == null || !sessions.TryGetValue(sid, out s)) return false;
				s.Address = address;
				return true;
			}
		}

		/// <summary>
		/// The text the human-check picture of a FormID shows (null when unknown), so that a test
		/// can pass the check without reading the picture.
		/// </summary>
		public string HumanCheckText(string formId)
		{
			lock (sync)
			{
				string text;
				return formId != null && otaTexts.TryGetValue(formId, out text) ? text : null;
			}
		}

		private Account CreateAccount(string name, string password, string fullName, string from)
		{
			if (accounts.ContainsKey(name)) return null;
			Account a = new Account { Name = name, Password = password, FullName = fullName, RegisteredFrom = from };
			a.Root = new BcNode { Id = "0", Name = name, IsFolder = true };
			a.Mail["inbox"] = new List<Mail>();
			a.Mail["sent"] = new List<Mail>();
			return accounts[name] = a;
		}

		/// <summary>
		/// The account of a session; null with err set (4 or 11) when the sid may not be used from
		/// this address.
		/// </summary>
		private Account SignedIn(Req r, string sid, out Reply err)
		{
			Session s = null;
			err = null;
			if (string.IsNullOrEmpty(sid) || !sessions.TryGetValue(sid, out s))
			{
				err = Xml(4, "You are not signed in");
			}
			else if (s.Address != r.Address)
			{
				err = Xml(11, "Your address has changed; type your password again");
			}
			return err == null ? accounts[s.User] : null;
		}

		private Reply Register(Req r)
		{
			string name = (r.Form["Email"] ?? "").Trim();
			string pw = r.Form["Password"] ?? "";
			string full = ((r.Form["FirstName"] ?? "").Trim() + " " + (r.Form["LastName"] ?? "").Trim()).Trim();
			string fail = !Regex.IsMatch(name, "^[A-Za-z0-9._-]+$") ? "The name may hold only letters, digits, dots, dashes and underscores"
				: accounts.ContainsKey(name) ? "The name " + name + " is taken"
				: pw.Length == 0 ? "The password is empty"
				: pw != (r.Form["RetypePassword"] ?? "") ? "The passwords differ"
				: accounts.Values.Count(a => a.RegisteredFrom == r.Address) >= options.AccountsPerAddress ? "TooManyAccounts"
				: null;
			if (fail != null) return Xml(7, fail);
			CreateAccount(name, pw, full.Length > 0 ? full : name, r.Address);
			return Xml(0, "");
		}

		/// <summary>
		/// Sign-in. After 3 failures from one address every sign-in from there needs the human
		/// check: 14 without FormID, 15 when the text is wrong, 14 when the password is wrong.
		/// </summary>
		private Reply Login(Req r)
		{
			string formId = r.Form["FormID"], text;
			int failed;
			failedSignIns.TryGetValue(r.Address, out failed);
			if (failed >= 3)
			{
				if (string.IsNullOrEmpty(formId)) return HumanCheck(14, "Type the text shown in the picture");
				bool right = otaTexts.TryGetValue(formId, out text) &&
					string.Equals(text, (r.Form["OTAText"] ?? "").Trim(), StringComparison.Ordinal);
				otaTexts.Remove(formId);
				if (!right) return HumanCheck(15, "The text does not match the picture");
			}
			Account a;
			if (!accounts.TryGetValue((r.Form["Username"] ?? "").Trim(), out a) || a.Password != (r.Form["Password"] ?? ""))
			{
				failedSignIns[r.Address] = ++failed;
				return failed > 3 ? HumanCheck(14, "Bad username or password") : Xml(8, "Bad username or password");
			}
			failedSignIns.Remove(r.Address);
			if (sessions.Values.Count(s => s.User == a.Name) >= options.MaxSessions) return Xml(5, "You have too many open sessions");
			Session n = new Session { Sid = RandomText(SidChars, 24), User = a.Name, Address = r.Address };
			sessions[n.Sid] = n;
			bool old = OlderVersion(r.Form["Version"], options.Version);
			return XmlStatus(old ? 1 : 0, "OK", old ? "A newer version (" + options.Version + ") is available" : "",
				new XElement("SID", n.Sid), new XElement("UserName", a.Name), new XElement("FullName", a.FullName));
		}

		/// <summary>
		/// True when mine (x.y.z) is older than theirs; an unreadable version is never older.
		/// </summary>
		private static bool OlderVersion(string mine, string theirs)
		{
			int[] m, t;
			try
			{
				m = mine.Split('.').Select(int.Parse).ToArray();
				t = theirs.Split('.').Select(int.Parse).ToArray();
			}
			catch (Exception)
			{
				return false;
			}
			int i = 0;
			while (i < Math.Min(m.Length, t.Length) && m[i] == t[i])
			{
				i++;
			}
			return i < Math.Min(m.Length, t.Length) ? m[i] < t[i] : m.Length < t.Length;
		}

		private Reply HumanCheck(int code, string message)
		{
			string id = RandomText(SidChars, 16);
			otaTexts[id] = RandomText("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 5);
			return Xml(code, message, new XElement("FormID", id), new XElement("ImageURL", BaseUrl + "otaimage?" + id));
		}

		private Reply OtaImage(Req r)
		{
			string text;
			if (!otaTexts.TryGetValue(r.Arg(0), out text)) return Xml(7, "No such picture");
			using (Bitmap bmp = new Bitmap(150, 44))
			using (Graphics g = Graphics.FromImage(bmp))
			using (Font font = new Font(FontFamily.GenericSansSerif, 22, FontStyle.Bold, GraphicsUnit.Pixel))
			{
				g.Clear(Color.White);
				for (int i = 0; i < 10; i++)
				{
					g.DrawLine(Pens.Silver, random.Next(150), random.Next(44), random.Next(150), random.Next(44));
				}
				for (int i = 0; i < text.Length; i++)
				{
					g.DrawString(text[i].ToString(), font, Brushes.DarkBlue, 10 + i * 26, 6 + random.Next(8));
				}
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms, ImageFormat.Png);
				return new Reply(0, "image/png", ms.ToArray());
			}
		}

		private Reply LogoutAll(Req r)
		{
			Account a;
			if (!accounts.TryGetValue((r.Form["Username"] ?? "").Trim(), out a) || a.Password != (r.Form["Password"] ?? ""))
			{
				return Xml(8, "Bad username or password");
			}
			foreach (Session s in sessions.Values.Where(s => s.User == a.Name).ToList())
			{
				sessions.Remove(s.Sid);
			}
			return Xml(0, "");
		}

		private Reply Relogin(Req r)
		{
			Session s;
			if (!sessions.TryGetValue(r.Arg(0), out s)) return Xml(4, "You are not signed in");
			if (accounts[s.User].Password != (r.Form["Password"] ?? "")) return Xml(8, "Bad password");
			s.Address = r.Address;
			return Xml(0, "");
		}

		/// <summary>
		/// prefs?Get&amp;{sid} lists the kept pairs; prefs?Save&amp;{sid} keeps the posted ones.
		/// </summary>
		private Reply Prefs(Req r)
		{
			Reply err;
			Account a = SignedIn(r, r.Arg(1), out err);
			if (a == null) return err;
			if (!r.Arg(0).Equals("Save", StringComparison.OrdinalIgnoreCase))
			{
				return Xml(0, "", a.Prefs.Select(p => new XElement("Pref", new XElement("Key", p.Key), new XElement("Value", p.Value))));
			}
			foreach (string key in r.Form.AllKeys.Where(k => !string.IsNullOrEmpty(k) && k != "Prefs.Save"))
			{
				a.Prefs[key] = r.Form[key];
			}
			return Xml(0, "");
		}

		private Reply Timer(Req r)
		{
			Reply err;
			Account a = SignedIn(r, r.Arg(0), out err);
			if (a == null) return err;
			Func<string, object, XElement> rec = (k, v) => new XElement("TimerRec", new XElement("Key", k), new XElement("Value", v));
			List<XElement> recs = new List<XElement>
			{
				rec("TimerInterval", options.TimerSeconds),
				rec("InboxTotalMessages", a.Mail["inbox"].Count),
				rec("TotalMessages", a.Mail.Values.Sum(l => l.Count)),
				rec("TotalNewMessages", a.Mail.Values.Sum(l => l.Count(m => !m.Read))),
				rec("MailInCount", Hex(a.MailIn))
			};
			foreach (KeyValuePair<string, List<Mail>> f in a.Mail.Where(f => f.Value.Any(m => !m.Read)))
			{
				recs.Add(rec("NewMailData", new object[] { new XElement("FolderID", f.Key), new XElement("FolderName", FolderName(f.Key)),
					new XElement("NewMailsCount", f.Value.Count(m => !m.Read)) }));
			}
			recs.Add(rec("QuotaInfo", Quota(a).Elements()));
			return Xml(0, "", recs);
		}
	}
}
