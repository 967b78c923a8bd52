// Stand-in for the service's server, written for this project's tests and trials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace ServerStandIn
{
	/// <summary>
	/// The briefcase: a tree of folders and files per user (root id "0").
	/// </summary>
	public partial class StandInServer
	{
		private class BcNode
		{
			public string Id, Name, Desc = "";
			public bool IsFolder;
			public byte[] Data;
			public long ModTime;
			public BcNode Parent;
			public List<BcNode> Children = new List<BcNode>();

			public long Size { get { return IsFolder ? Children.Sum(c => c.Size) : Data.Length; } }

			public IEnumerable<BcNode> AllNodes()
			{
				return new[] { this }.Concat(Children.SelectMany(c => c.AllNodes()));
			}

			public BcNode Find(string id)
			{
				return AllNodes().FirstOrDefault(n => n.Id == id);
			}

			public BcNode Child(string name)
			{
				return Children.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
			}

			public BcNode Add(BcNode n)
			{
				n.Parent = this;
				Children.Add(n);
				return n;
			}

			/// <summary>The name itself when free here, else `name (2).ext`, `name (3).ext`...</summary>
			public string FreeName(string name, bool folder)
			{
				string n = name;
				for (int i = 2; Child(n) != null; i++)
				{
					n = folder ? name + " (" + i + ")" : Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name);
				}
				return n;
			}
		}

		private static bool BadName(string name)
		{
			return string.IsNullOrWhiteSpace(name) || name.IndexOfAny(new char[] { '/', '\\' }) >= 0 || name == "." || name == "..";
		}

		private static string BaseName(string path)
		{
			return path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
		}

		/// <summary>A Folder (with all it holds) or File element; tag "Item" gives the node alone.</summary>
		private XElement NodeXml(BcNode n, string owner, string tag = null)
		{
			XElement e = new XElement(tag ?? (n.IsFolder ? "Folder" : "File"),
				new XElement("ID", n.Id), new XElement("Name", n.Name), new XElement("Desc", n.Desc), new XElement("Size", Hex(n.Size)),
				n.IsFolder ? null : new XElement("ModTime", Hex(n.ModTime)), new XElement("Owner", owner), new XElement("Perms", "ReadWrite"));
			if (n.IsFolder && tag == null)
			{
				e.Add(n.Children.Select(c => NodeXml(c, owner)));
			}
			return e;
		}

		/// <summary>
		/// bcase?{op}&amp;{sid}&amp;...: Tree, NewFolder, Delete, Move, Rename, SetDesc, Upload, Download.
		/// </summary>
		private Reply Briefcase(Req r)
		{
			Reply err;
			Account a = SignedIn(r, r.Arg(1), out err);
			if (a == null) return err;
			string op = r.Arg(0), fail = null, name = (r.Form["Name"] ?? "").Trim();
			BcNode parent = a.Root.Find(r.Form["Parent"] ?? "0"), item = a.Root.Find(r.Form["ID"] ?? "");
			switch (op)
			{
				case "Tree":
					string user = r.Arg(2).Length > 0 ? r.Arg(2) : a.Name;
					if (!string.Equals(user, a.Name, StringComparison.OrdinalIgnoreCase)) return Xml(9, "You may not read the briefcase of " + user);
					return Xml(0, "", Quota(a), NodeXml(a.Root, a.Name));
				case "Upload":
					return BcUpload(r, a, a.Root.Find(r.Arg(2)));
				case "Download":
					return BcDownload(a.Root.Find(r.Arg(3)));
				case "NewFolder":
					fail = parent == null || !parent.IsFolder ? "No such folder" : BadName(name) ? "Bad folder name"
						: parent.Child(name) != null ? "An item named " + name + " already exists here" : null;
					if (fail != null) break;
					BcNode f = parent.Add(new BcNode { Id = NewId("b"), Name = name, IsFolder = true, ModTime = Now() });
					return Xml(0, f.Id, new XElement("ID", f.Id), Quota(a));
				case "Delete":
				case "Move":
					BcNode dest = a.Root.Find(r.Form["Dest"] ?? "");
					if (op == "Move" && (dest == null || !dest.IsFolder))
					{
						fail = "No such folder";
						break;
					}
					foreach (BcNode n in r.Selected().Select(id => a.Root.Find(id)).ToList())
					{
						if (n == null || n.Parent == null || n.Parent != parent)
						{
							fail = "No such item";
						}
						else if (op == "Move" && n.AllNodes().Contains(dest))
						{
							fail = "A folder cannot go into itself";
						}
						else if (op == "Delete" || n.Parent != dest)
						{
							n.Parent.Children.Remove(n);
							if (op == "Move")
							{
								n.Name = dest.FreeName(n.Name, n.IsFolder);
								dest.Add(n);
							}
						}
					}
					break;
				case "Rename":
					BcNode same = item == null || item.Parent == null ? null : item.Parent.Child(name);
					fail = item == null || item.Parent == null || item.Parent != parent ? "No such item" : BadName(name) ? "Bad name"
						: same != null && same != item ? "An item named " + name + " already exists here" : null;
					if (fail == null)
					{
						item.Name = name;
					}
					break;
				case "SetDesc":
					fail = item == null || item.Parent != parent ? "No such item" : null;
					if (fail == null)
					{
						item.Desc = r.Form["Desc"] ?? "";
					}
					break;
				default:
					fail = "Unknown briefcase command " + op;
					break;
			}
			return Xml(fail == null ? 0 : 7, fail ?? "", Quota(a));
		}

		/// <summary>
		/// A file goes into dest (replacing one of the same name when Overwrite=1, else under a free
		/// name); a zip (Zip=1) is unpacked into a new folder named after the upload.
		/// </summary>
		private Reply BcUpload(Req r, Account a, BcNode dest)
		{
			Part file = r.Files.FirstOrDefault();
			string name = file == null ? "" : BaseName(file.FileName);
			if (dest == null || !dest.IsFolder || file == null || BadName(name))
			{
				return Refused(dest == null || !dest.IsFolder ? "No such folder" : file == null ? "No file was sent" : "Bad file name", a);
			}
			bool overwrite = r.Form["Overwrite"] == "1";
			BcNode old = dest.Child(name);
			if (r.Form["Zip"] != "1")
			{
				bool replace = overwrite && old != null && !old.IsFolder;
				if (!Fits(a, file.Data.Length - (replace ? old.Data.Length : 0))) return Refused("Not enough free space", a);
				if (!replace)
				{
					old = dest.Add(new BcNode { Id = NewId("b"), Name = dest.FreeName(name, false) });
				}
				old.Data = file.Data;
				old.ModTime = Now();
				return Xml(0, "", NodeXml(old, a.Name, "Item"), Quota(a));
			}

			BcNode folder = new BcNode { Id = NewId("b"), IsFolder = true, ModTime = Now() };
			try
			{
				using (ZipInputStream z = new ZipInputStream(new MemoryStream(file.Data)))
				{
					for (ZipEntry e = z.GetNextEntry(); e != null; e = z.GetNextEntry())
					{
						string[] parts = e.Name.Replace('\\', '/').Split('/').Where(p => p.Length > 0 && p != "." && p != "..").ToArray();
						BcNode at = folder;
						for (int i = 0; i < (e.IsDirectory ? parts.Length : parts.Length - 1); i++)
						{
							BcNode sub = at.Child(parts[i]);
							at = sub != null && sub.IsFolder ? sub : at.Add(new BcNode { Id = NewId("b"), Name = parts[i], IsFolder = true, ModTime = Now() });
						}
						if (e.IsDirectory || parts.Length == 0) continue;
						MemoryStream data = new MemoryStream();
						z.CopyTo(data);
						at.Children.RemoveAll(c => string.Equals(c.Name, parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase));
						at.Add(new BcNode { Id = NewId("b"), Name = parts[parts.Length - 1], Data = data.ToArray(), ModTime = Now() });
					}
				}
			}
			catch (Exception e)
			{
				return Refused("The folder could not be unpacked: " + e.Message, a);
			}
			bool replaceFolder = overwrite && old != null && old.IsFolder;
			if (!Fits(a, folder.Size - (replaceFolder ? old.Size : 0))) return Refused("Not enough free space", a);
			if (replaceFolder)
			{
				dest.Children.Remove(old);
			}
			folder.Name = dest.FreeName(name, true);
			dest.Add(folder);
			return Xml(0, "", NodeXml(a.Root, a.Name), Quota(a));
		}

		/// <summary>
		/// An upload refused: status Failed in the answer (the header stays OK, since the client
		/// reads an upload's answer only then) with the message and the quota.
		/// </summary>
		private Reply Refused(string message, Account a)
		{
			return XmlStatus(0, "Failed", message, Quota(a));
		}

		/// <summary>
		/// A file's bytes; a folder as a zip whose first entry is `Name/`.
		/// </summary>
		private Reply BcDownload(BcNode n)
		{
			if (n == null) return Xml(7, "No such item");
			if (!n.IsFolder) return new Reply(0, "application/octet-stream", n.Data);
			MemoryStream ms = new MemoryStream();
			using (ZipOutputStream z = new ZipOutputStream(ms))
			{
				z.IsStreamOwner = false;
				z.UseZip64 = UseZip64.Off;
				AddToZip(z, n, "");
			}
			return new Reply(0, "application/zip", ms.ToArray());
		}

		private static void AddToZip(ZipOutputStream z, BcNode folder, string prefix)
		{
			string path = prefix + folder.Name + "/";
			z.PutNextEntry(new ZipEntry(path) { IsUnicodeText = true });
			foreach (BcNode c in folder.Children)
			{
				if (c.IsFolder)
				{
					AddToZip(z, c, path);
					continue;
				}
				DateTime when = DateTimeOffset.FromUnixTimeSeconds(c.ModTime).LocalDateTime;
				z.PutNextEntry(new ZipEntry(path + c.Name) { IsUnicodeText = true, Size = c.Data.Length, DateTime = when });
				z.Write(c.Data, 0, c.Data.Length);
			}
		}
	}
}
