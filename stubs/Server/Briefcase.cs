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

			public void Add(BcNode n)
			{
				n.Parent = this;
				Children.Add(n);
			}

			/// <summary>
			/// The name itself when free here, else `name (2).ext`, `name (3).ext`...
			/// </summary>
			public string FreeName(string name, bool folder)
			{
				string stem = folder ? name : Path.GetFileNameWithoutExtension(name);
				string ext = folder ? "" : Path.GetExtension(name);
				string n = name;
				for (int i = 2; Child(n) != null; i++)
				{
					n = stem + " (" + i + ")" + ext;
				}
				return n;
			}
		}

		private static bool BadName(string name)
		{
			return string.IsNullOrWhiteSpace(name) || name.IndexOfAny(new char[] { '/', '\\' }) >= 0 || name == "." || name == "..";
		}

		private XElement NodeXml(BcNode n, string owner, string tag = null)
		{
			XElement e = new XElement(tag ?? (n.IsFolder ? "Folder" : "File"),
				new XElement("ID", n.Id), new XElement("Name", n.Name), new XElement("Desc", n.Desc), new XElement("Size", Hex(n.Size)));
			if (!n.IsFolder)
			{
				e.Add(new XElement("ModTime", Hex(n.ModTime)));
			}
			e.Add(new XElement("Owner", owner), new XElement("Perms", "ReadWrite"));
			if (n.IsFolder && tag == null)
			{
				e.Add(n.Children.Select(c => NodeXml(c, owner)));
			}
			return e;
		}

		/// <summary>
		/// bcase?{op}&amp;{sid}&amp;...
		/// </summary>
		private Reply Briefcase(Req r)
		{
			Reply err;
			Account a = SignedIn(r, r.Arg(1), out err);
			if (a == null)
			{
				return err;
			}
			string op = r.Arg(0);
			switch (op)
			{
				case "Tree":
					string user = r.Arg(2).Length > 0 ? r.Arg(2) : a.Name;
					if (!string.Equals(user, a.Name, StringComparison.OrdinalIgnoreCase))
					{
						return Xml(9, "You may not read the briefcase of " + user);
					}
					return Xml(0, "", Quota(a), NodeXml(a.Root, a.Name));
				case "Upload": return BcUpload(r, a, r.Arg(2));
				case "Download": return BcDownload(a, r.Arg(3));
			}
			string fail = null;
			BcNode parent = a.Root.Find(r.Form["Parent"] ?? "0");
			BcNode item = a.Root.Find(r.Form["ID"] ?? "");
			string name = (r.Form["Name"] ?? "").Trim();
			switch (op)
			{
				case "NewFolder":
					if (parent == null || !parent.IsFolder) { fail = "No such folder"; }
					else if (BadName(name)) { fail = "Bad folder name"; }
					else if (parent.Child(name) != null) { fail = "An item named " + name + " already exists here"; }
					else
					{
						BcNode f = new BcNode { Id = NewId("b"), Name = name, IsFolder = true, ModTime = Now() };
						parent.Add(f);
						return Xml(0, f.Id, new XElement("ID", f.Id), Quota(a));
					}
					break;
				case "Delete":
				case "Move":
					BcNode dest = op == "Move" ? a.Root.Find(r.Form["Dest"] ?? "") : null;
					if (op == "Move" && (dest == null || !dest.IsFolder))
					{
						fail = "No such folder";
						break;
					}
					foreach (string id in r.Selected())
					{
						BcNode n = a.Root.Find(id);
						if (n == null || n.Parent == null)
						{
							fail = "No such item";
						}
						else if (op == "Delete")
						{
							n.Parent.Children.Remove(n);
						}
						else if (n.AllNodes().Contains(dest))
						{
							fail = "A folder cannot go into itself";
						}
						else if (n.Parent != dest)
						{
							n.Parent.Children.Remove(n);
							n.Name = dest.FreeName(n.Name, n.IsFolder);
							dest.Add(n);
						}
					}
					break;
				case "Rename":
					if (item == null || item.Parent == null) { fail = "No such item"; }
					else if (BadName(name)) { fail = "Bad name"; }
					else if (item.Parent.Child(name) != null && item.Parent.Child(name) != item) { fail = "An item named " + name + " already exists here"; }
					else { item.Name = name; }
					break;
				case "SetDesc":
					if (item == null) { fail = "No such item"; }
					else { item.Desc = r.Form["Desc"] ?? ""; }
					break;
				default:
					fail = "Unknown briefcase command " + op;
					break;
			}
			return fail == null ? Xml(0, "", Quota(a)) : Xml(7, fail, Quota(a));
		}

		private Reply BcUpload(Req r, Account a, string destId)
		{
			BcNode dest = a.Root.Find(destId);
			Part file = r.Files.FirstOrDefault();
			if (dest == null || !dest.IsFolder)
			{
				return Xml(7, "No such folder", Quota(a));
			}
			if (file == null)
			{
				return Xml(7, "No file was sent", Quota(a));
			}
			bool overwrite = r.Form["Overwrite"] == "1";
			string name = file.FileName.Substring(file.FileName.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			if (BadName(name))
			{
				return Xml(7, "Bad file name", Quota(a));
			}
			BcNode old = dest.Child(name);
			if (r.Form["Zip"] != "1")
			{
				bool replace = overwrite && old != null && !old.IsFolder;
				if (!Fits(a, file.Data.Length - (replace ? old.Data.Length : 0)))
				{
					return Xml(7, "Not enough free space", Quota(a));
				}
				if (replace)
				{
					old.Data = file.Data;
					old.ModTime = Now();
				}
				else
				{
					old = new BcNode { Id = NewId("b"), Name = dest.FreeName(name, false), Data = file.Data, ModTime = Now() };
					dest.Add(old);
				}
				return Xml(0, "", NodeXml(old, a.Name, "Item"), Quota(a));
			}

			// A folder: unpack the zip into a new folder named after the upload.
			BcNode folder = new BcNode { Id = NewId("b"), IsFolder = true, ModTime = Now() };
			try
			{
				using (ZipInputStream z = new ZipInputStream(new MemoryStream(file.Data)))
				{
					for (ZipEntry e = z.GetNextEntry(); e != null; e = z.GetNextEntry())
					{
						string[] parts = e.Name.Replace('\\', '/').Split('/').Where(p => p.Length > 0 && p != "." && p != "..").ToArray();
						BcNode at = folder;
						int dirs = e.IsDirectory ? parts.Length : parts.Length - 1;
						for (int i = 0; i < dirs; i++)
						{
							BcNode sub = at.Child(parts[i]);
							if (sub == null || !sub.IsFolder)
							{
								sub = new BcNode { Id = NewId("b"), Name = parts[i], IsFolder = true, ModTime = Now() };
								at.Add(sub);
							}
							at = sub;
						}
						if (!e.IsDirectory && parts.Length > 0)
						{
							MemoryStream data = new MemoryStream();
							z.CopyTo(data);
							BcNode f = at.Child(parts[parts.Length - 1]);
							if (f != null)
							{
								at.Children.Remove(f);
							}
							at.Add(new BcNode { Id = NewId("b"), Name = parts[parts.Length - 1], Data = data.ToArray(), ModTime = Now() });
						}
					}
				}
			}
			catch (Exception e)
			{
				return Xml(7, "The folder could not be unpacked: " + e.Message, Quota(a));
			}
			bool replaceFolder = overwrite && old != null && old.IsFolder;
			if (!Fits(a, folder.Size - (replaceFolder ? old.Size : 0)))
			{
				return Xml(7, "Not enough free space", Quota(a));
			}
			if (replaceFolder)
			{
				dest.Children.Remove(old);
			}
			folder.Name = dest.FreeName(name, true);
			dest.Add(folder);
			return Xml(0, "", NodeXml(a.Root, a.Name), Quota(a));
		}

		private Reply BcDownload(Account a, string id)
		{
			BcNode n = a.Root.Find(id);
			if (n == null)
			{
				return Xml(7, "No such item");
			}
			if (!n.IsFolder)
			{
				return new Reply(0, "application/octet-stream", n.Data);
			}
			MemoryStream ms = new MemoryStream();
			using (ZipOutputStream z = new ZipOutputStream(ms))
			{
				z.IsStreamOwner = false;
				z.UseZip64 = UseZip64.Off;
				AddToZip(z, n, "");
				z.Finish();
			}
			return new Reply(0, "application/zip", ms.ToArray());
		}

		/// <summary>
		/// Writes a folder as `prefix + Name/` and then everything under it.
		/// </summary>
		private static void AddToZip(ZipOutputStream z, BcNode folder, string prefix)
		{
			string path = prefix + folder.Name + "/";
			z.PutNextEntry(new ZipEntry(path) { IsUnicodeText = true, DateTime = DateTime.Now });
			foreach (BcNode c in folder.Children)
			{
				if (c.IsFolder)
				{
					AddToZip(z, c, path);
					continue;
				}
				z.PutNextEntry(new ZipEntry(path + c.Name)
				{
					IsUnicodeText = true,
					Size = c.Data.Length,
					DateTime = DateTimeOffset.FromUnixTimeSeconds(c.ModTime).LocalDateTime
				});
				z.Write(c.Data, 0, c.Data.Length);
			}
		}
	}
}
