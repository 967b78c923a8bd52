// Stand-in for the service's server, written for this project's tests and trials.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace ServerStandIn
{
	/// <summary>
	/// Web mail: an inbox and a sent folder per user, the compose page and the folder list.
	/// </summary>
	public partial class StandInServer
	{
		private class Mail
		{
			public string From, To, Subject, Body;
			public long Time;
			public bool Read;
		}

		private static string FolderName(string id)
		{
			return id.Length == 0 ? id : char.ToUpperInvariant(id[0]) + id.Substring(1);
		}

		/// <summary>
		/// GET: the compose page. POST with To: delivers the message. POST with Attach.* only: the
		/// compose page listing the briefcase files to attach.
		/// </summary>
		private Reply SendMail(Req r)
		{
			Reply err;
			Account me = SignedIn(r, r.Arg(0), out err);
			if (me == null) return err;
			string to = r.Form["To"];
			if (string.IsNullOrWhiteSpace(to))
			{
				StringBuilder page = new StringBuilder();
				foreach (string key in r.Form.AllKeys.Where(k => k != null && k.StartsWith("Attach.") && k != "Attach.Folder"))
				{
					BcNode n = me.Root.Find(r.Form[key]);
					page.Append("<p>Attachment: " + HttpUtility.HtmlEncode(n != null ? n.Name : r.Form[key]) + "</p>");
				}
				page.Append("<form method=\"post\" action=\"sendmail?" + HttpUtility.HtmlAttributeEncode(r.Arg(0)) + "\">" +
					"To <input name=\"To\"/><br/>Subject <input name=\"Subject\"/><br/><textarea name=\"Body\"></textarea>" +
					"<br/><input type=\"submit\" value=\"Send\"/></form>");
				return Html(0, "Compose", page.ToString());
			}
			string[] names = to.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(n => n.Contains("@") ? n.Substring(0, n.IndexOf('@')) : n).ToArray();
			string unknown = names.FirstOrDefault(n => !accounts.ContainsKey(n));
			if (unknown != null)
			{
				return Html(7, "Compose", "<p>No such account: " + HttpUtility.HtmlEncode(unknown) + "</p>");
			}
			foreach (string name in names)
			{
				Account a = accounts[name];
				a.Mail["inbox"].Add(new Mail { From = me.Name, To = a.Name, Subject = r.Form["Subject"] ?? "",
					Body = r.Form["Body"] ?? "", Time = Now() });
				a.MailIn++;
			}
			me.Mail["sent"].Add(new Mail { From = me.Name, To = string.Join(", ", names),
				Subject = r.Form["Subject"] ?? "", Body = r.Form["Body"] ?? "", Time = Now(), Read = true });
			return Html(0, "Message sent", "<p>Sent to " + HttpUtility.HtmlEncode(string.Join(", ", names)) + ".</p>");
		}

		/// <summary>
		/// foldersmailbox?FirstMail&amp;{sid}&amp;{folderId}: the folder's messages; marks them read.
		/// </summary>
		private Reply MailFolder(Req r)
		{
			Reply err;
			Account me = SignedIn(r, r.Arg(1), out err);
			if (me == null) return err;
			string folder = r.Arg(2).Length > 0 ? r.Arg(2) : "inbox";
			List<Mail> list;
			if (!me.Mail.TryGetValue(folder, out list))
			{
				list = new List<Mail>();
			}
			StringBuilder page = new StringBuilder("<table border=\"1\"><tr><th>From</th><th>To</th><th>Subject</th><th>Date (GMT)</th><th>Text</th></tr>");
			foreach (Mail m in list)
			{
				page.AppendFormat("<tr{0}><td>{1}</td><td>{2}</td><td>{3}</td><td>{4:yyyy-MM-dd HH:mm}</td><td>{5}</td></tr>",
					m.Read ? "" : " style=\"font-weight:bold\"", HttpUtility.HtmlEncode(m.From), HttpUtility.HtmlEncode(m.To),
					HttpUtility.HtmlEncode(m.Subject), DateTimeOffset.FromUnixTimeSeconds(m.Time).UtcDateTime, HttpUtility.HtmlEncode(m.Body));
				m.Read = true;
			}
			page.Append("</table><p>" + list.Count + " message(s)</p>");
			return Html(0, FolderName(folder), page.ToString());
		}
	}
}
