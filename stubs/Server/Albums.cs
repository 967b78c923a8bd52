// Stand-in for the service's server, written for this project's tests and trials.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Photo albums: album?{sid}&amp;{owner}&amp;{album|root}&amp;{page}&amp;{item}&amp;{command}[&amp;{template}][&amp;fields].
	/// </summary>
	public partial class StandInServer
	{
		private static readonly string[] FormActions = { "Album.Save", "Album.Remove", "Album.Reorder", "Album.DisplaySelected",
			"Page.Save", "Page.Remove", "Page.Move", "Page.Copy", "Pict.Save", "Pict.Remove", "Pict.Move", "Pict.Copy" };

		/// <summary>The image bytes and what was read from them; a linked copy shares its original's.</summary>
		private class Picture
		{
			public byte[] Data;
			public int Width, Height;
			public long PicDate;
			public string Flash = "", FocalLength = "", FNumber = "", ExposureTime = "", Producer = "", Model = "";

			public Picture Copy()
			{
				Picture p = (Picture)MemberwiseClone();
				p.Data = (byte[])Data.Clone();
				return p;
			}
		}

		private class Photo
		{
			public string Id, Title, Desc = "", FileName;
			public Picture Pic;
			public bool Link;
			public long Uploaded;
		}

		private class Page
		{
			public string Id, Title = "", Desc = "";
			public int Cols = 4, Rows = 4;
			public List<Photo> Photos = new List<Photo>();
		}

		private class Album
		{
			public string Id, Owner, Title = "", Desc = "";
			public List<Page> Pages = new List<Page>();
			public Perms Perms = new Perms();
		}

		/// <summary>Type is None, All or List; the lists hold names separated by spaces.</summary>
		private class Perms
		{
			public string ReadType = "None", ReadList = "", ReadAuth = "", WriteType = "None", WriteList = "", WriteAuth = "";

			public Perms Copy()
			{
				return (Perms)MemberwiseClone();
			}
		}

		/// <summary>What one album request addresses: the session user, the owner in the URL, and
		/// the album, page and photo found (or made) so far.</summary>
		private class AlbumCtx
		{
			public Account Me, Owner;
			public Album Album;
			public Page Page;
			public Photo Photo;
		}

		private static string[] Names(string s)
		{
			return (s ?? "").Split(new char[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// ReadWrite, ReadOnly or NoRead: what the user may do with the album. ReadAuth/WriteAuth
		/// are kept and shown but grant nothing here.
		/// </summary>
		private static string Access(Album al, Account me)
		{
			Func<string, string, bool> allows = (type, list) => type == "All" ||
				(type == "List" && Names(list).Contains(me.Name, StringComparer.OrdinalIgnoreCase));
			if (string.Equals(al.Owner, me.Name, StringComparison.OrdinalIgnoreCase) || allows(al.Perms.WriteType, al.Perms.WriteList)) return "ReadWrite";
			return allows(al.Perms.ReadType, al.Perms.ReadList) ? "ReadOnly" : "NoRead";
		}

		private static IEnumerable<Picture> Pictures(Account a)
		{
			return a.Albums.SelectMany(al => al.Pages).SelectMany(p => p.Photos).Select(p => p.Pic).Distinct();
		}

		/// <summary>Whether the pictures fit in the quota of the owner of the album they go to.</summary>
		private bool PicturesFit(IEnumerable<Photo> photos, Album dest)
		{
			Account owner = accounts[dest.Owner];
			return Fits(owner, photos.Select(p => p.Pic).Distinct().Except(Pictures(owner)).Sum(p => (long)p.Data.Length));
		}

		/// <summary>Inserts after the item with id `after`; "*" is the start, empty or unknown the end.</summary>
		private static void InsertAfter<T>(List<T> list, IEnumerable<T> items, string after, Func<T, string> id)
		{
			int k = string.IsNullOrEmpty(after) ? -1 : list.FindIndex(x => id(x) == after);
			list.InsertRange(after == "*" ? 0 : k >= 0 ? k + 1 : list.Count, items.ToList());
		}

		private Photo LinkTo(Photo p)
		{
			return new Photo { Id = NewId("f"), Title = p.Title, Desc = p.Desc, FileName = p.FileName, Pic = p.Pic, Link = true, Uploaded = p.Uploaded };
		}

		/// <summary>
		/// Album.Item.Read/Write (+List, +Auth): Registered is All, List with empty lists is None.
		/// Absent fields change nothing.
		/// </summary>
		private static void ApplyPerms(Perms p, NameValueCollection f)
		{
			if (f["Album.Item.Read"] != null)
			{
				p.ReadList = string.Join(" ", Names(f["Album.Item.ReadList"]));
				p.ReadAuth = string.Join(" ", Names(f["Album.Item.ReadAuth"]));
				p.ReadType = f["Album.Item.Read"] == "Registered" ? "All" : (p.ReadList + p.ReadAuth).Length == 0 ? "None" : "List";
			}
			if (f["Album.Item.Write"] != null)
			{
				p.WriteList = string.Join(" ", Names(f["Album.Item.WriteList"]));
				p.WriteAuth = string.Join(" ", Names(f["Album.Item.WriteAuth"]));
				p.WriteType = f["Album.Item.Write"] == "Registered" ? "All" : (p.WriteList + p.WriteAuth).Length == 0 ? "None" : "List";
			}
		}

		// ---------------------------------------------------------------- XML

		private static XElement PhotoXml(Photo p)
		{
			Picture x = p.Pic;
			return new XElement("Photo", new XElement("ID", p.Id), new XElement("Title", p.Title), new XElement("Desc", p.Desc),
				new XElement("FileName", p.FileName), new XElement("Size", Hex(x.Data.Length)), new XElement("Width", x.Width),
				new XElement("Height", x.Height), new XElement("link", p.Link ? "YES" : "NO"), new XElement("UploadTime", Hex(p.Uploaded)),
				new XElement("PicDate", Hex(x.PicDate)), new XElement("Flash", x.Flash), new XElement("FocalLength", x.FocalLength),
				new XElement("FNumber", x.FNumber), new XElement("ExposureTime", x.ExposureTime), new XElement("Producer", x.Producer),
				new XElement("Model", x.Model));
		}

		private static XElement PageXml(Page p)
		{
			return new XElement("Page", new XElement("ID", p.Id), new XElement("Title", p.Title), new XElement("Desc", p.Desc),
				new XElement("Size", Hex(p.Photos.Sum(f => (long)f.Pic.Data.Length))), new XElement("NumPics", p.Photos.Count));
		}

		private static XElement AlbumXml(Album al, Account me)
		{
			return new XElement("Album", new XElement("ID", al.Id), new XElement("Title", al.Title), new XElement("Desc", al.Desc),
				new XElement("Owner", al.Owner), new XElement("Perms", Access(al, me)),
				new XElement("Size", Hex(al.Pages.SelectMany(p => p.Photos).Sum(f => (long)f.Pic.Data.Length))),
				new XElement("NumPics", al.Pages.Sum(p => p.Photos.Count)), al.Pages.Select(PageXml));
		}

		private static XElement PermsXml(Perms p)
		{
			return new XElement("AlbumPermissions",
				new XElement("ReadPermissions", new XElement("Type", p.ReadType), new XElement("ReadList", p.ReadList), new XElement("ReadAuth", p.ReadAuth)),
				new XElement("WritePermissions", new XElement("Type", p.WriteType), new XElement("WriteList", p.WriteList), new XElement("WriteAuth", p.WriteAuth)));
		}

		// ---------------------------------------------------------------- requests

		private Reply AlbumRequest(Req r)
		{
			Reply err;
			Account me = SignedIn(r, r.Arg(0), out err);
			if (me == null) return err;
			r.AddFields(r.RawArgs.Skip(7));
			AlbumCtx c = new AlbumCtx { Me = me };
			string owner = r.Arg(1), albumId = r.Arg(2), pageId = r.Arg(3), item = r.Arg(4), command = r.Arg(5);
			accounts.TryGetValue(owner, out c.Owner);
			c.Album = c.Owner == null ? null : c.Owner.Albums.FirstOrDefault(a => a.Id == albumId);
			c.Page = c.Album == null ? null : c.Album.Pages.FirstOrDefault(p => p.Id == pageId);
			c.Photo = c.Page == null ? null : c.Page.Photos.FirstOrDefault(p => p.Id == item);
			string access = c.Album == null ? null : Access(c.Album, me);
			string fail = c.Owner == null ? "No such user: " + owner
				: albumId.Length > 0 && albumId != "root" && c.Album == null ? "No such album"
				: access == "NoRead" ? "You may not see this album"
				: pageId.Length > 0 && c.Page == null ? "No such page"
				: null;
			bool write = access == "ReadWrite";
			if (fail != null)
			{
				// answered below
			}
			else if (command == "Form")
			{
				fail = FormAction(r, c, item, write);
			}
			else if (command.StartsWith("Pict.Display") || command == "Pict.Detach" || command.StartsWith("Album.Rotate"))
			{
				fail = c.Photo == null ? "No such photo" : !write && !command.StartsWith("Pict.Display") ? "You may not change this album" : null;
				if (fail == null && command.StartsWith("Pict.Display"))
				{
					byte[] data = command.EndsWith(".Medium") ? Fit(c.Photo.Pic.Data, 400) : command.EndsWith(".Small") ? Fit(c.Photo.Pic.Data, 100) : c.Photo.Pic.Data;
					return new Reply(0, MimeOf(data), data);
				}
				if (fail == null && command.StartsWith("Album.Rotate"))
				{
					Rotate(c.Photo.Pic, command);
				}
				else if (fail == null && c.Photo.Link)
				{
					fail = Fits(c.Owner, c.Photo.Pic.Data.Length) ? null : "Not enough free space";
					c.Photo.Pic = fail == null ? c.Photo.Pic.Copy() : c.Photo.Pic;
					c.Photo.Link = fail != null;
				}
			}
			else if (command != "Album.Display")
			{
				fail = "Unknown album command " + command;
			}
			return fail != null ? Xml(13, fail, Quota(me)) : Render(r.Arg(6), c);
		}

		/// <summary>
		/// The answer a template names, from what the request addressed or made.
		/// </summary>
		private Reply Render(string template, AlbumCtx c)
		{
			string t = Path.GetFileNameWithoutExtension(template ?? "");
			if ((t == "showpage" || t == "savepage" || t == "rearrange") && c.Page == null) return Xml(13, "No such page", Quota(c.Me));
			switch (t)
			{
				case "full_tree":
					return Xml(0, "", Quota(c.Me), c.Owner.Albums.Where(a => Access(a, c.Me) != "NoRead").Select(a => AlbumXml(a, c.Me)));
				case "showpage":
					return XmlStatus(0, c.Page.Photos.Count > 0 ? "PhotosExist" : "OK", "", PageXml(c.Page), c.Page.Photos.Select(PhotoXml));
				case "savealbum":
					if (c.Album == null) return Xml(13, "No such album", Quota(c.Me));
					return Xml(0, "", new XElement("ID", c.Album.Id), new XElement("Title", c.Album.Title), new XElement("Desc", c.Album.Desc),
						c.Album.Pages.Select(PageXml), Quota(c.Me));
				case "savepage":
				case "rearrange":
					return Xml(0, "", PageXml(c.Page), t == "rearrange" ? c.Page.Photos.Select(PhotoXml) : null, Quota(c.Me));
				case "album_permissions":
					return Xml(0, "", PermsXml(c.Album != null ? c.Album.Perms : c.Owner.DefaultPerms));
				default:
					return Xml(0, "", c.Photo != null ? PhotoXml(c.Photo) : null, Quota(c.Me));
			}
		}

		/// <summary>
		/// Does the form's action (the field named as a command); gives null or the failure.
		/// </summary>
		private string FormAction(Req r, AlbumCtx c, string item, bool write)
		{
			NameValueCollection f = r.Form;
			string key = f.AllKeys.FirstOrDefault(k => k != null && (FormActions.Contains(k, StringComparer.OrdinalIgnoreCase) ||
				k.StartsWith("Pict.CutPaste/", StringComparison.OrdinalIgnoreCase)));
			if (key == null) return "No action in the form";
			string action = FormActions.FirstOrDefault(a => a.Equals(key, StringComparison.OrdinalIgnoreCase)) ?? "Pict.CutPaste";
			bool mine = c.Owner == c.Me, move = action.EndsWith(".Move");
			List<string> sel = r.Selected();
			string noWrite = c.Album == null ? "No album given" : "You may not change this album";
			string title = f["Album.Item.Title"], desc = f["Album.Item.Desc"], after = f["Album.Item.After"];
			string[] place = (f["Album.Place.After"] ?? "").Split('/');
			switch (action)
			{
				case "Album.Save":
					if (item == "root")
					{
						if (!mine) return "Only the owner may change the default permissions";
						ApplyPerms(c.Me.DefaultPerms, f);
						if (f["Album.Update.Albums"] == "on")
						{
							c.Me.Albums.ForEach(al => al.Perms = c.Me.DefaultPerms.Copy());
						}
						return null;
					}
					if (item.Length == 0)
					{
						if (!mine) return "Albums are made in one's own list only";
						c.Album = new Album { Id = NewId("a"), Owner = c.Me.Name, Title = title ?? "", Desc = desc ?? "", Perms = c.Me.DefaultPerms.Copy() };
						ApplyPerms(c.Album.Perms, f);
						c.Album.Pages.Add(new Page { Id = NewId("p"), Title = "Page 1" });
						InsertAfter(c.Me.Albums, new[] { c.Album }, after, a => a.Id);
						return null;
					}
					c.Album = c.Owner.Albums.FirstOrDefault(a => a.Id == item);
					if (c.Album == null) return "No such album";
					if (Access(c.Album, c.Me) != "ReadWrite") return noWrite;
					if (!mine && (after != null || f["Album.Item.Read"] != null || f["Album.Item.Write"] != null))
					{
						return "Only the owner may move an album or change its permissions";
					}
					c.Album.Title = title ?? c.Album.Title;
					c.Album.Desc = desc ?? c.Album.Desc;
					ApplyPerms(c.Album.Perms, f);
					if (after != null && after != c.Album.Id)
					{
						c.Owner.Albums.Remove(c.Album);
						InsertAfter(c.Owner.Albums, new[] { c.Album }, after, a => a.Id);
					}
					return null;
				case "Album.Remove":
					if (!mine) return "Only the owner may delete albums";
					return c.Owner.Albums.RemoveAll(a => sel.Contains(a.Id)) == sel.Count ? null : "No such album";
				case "Album.DisplaySelected":
					c.Album = sel.Count > 0 ? c.Owner.Albums.FirstOrDefault(a => a.Id == sel[0]) : c.Album;
					return c.Album == null ? "No such album" : Access(c.Album, c.Me) == "NoRead" ? "You may not see this album" : null;
				case "Album.Reorder":
					if (!write) return noWrite;
					int n;
					c.Album.Pages = c.Album.Pages.OrderBy(p => int.TryParse(f["ORD." + p.Id], out n) ? n : int.MaxValue).ToList();
					return null;
				case "Page.Save":
					if (!write) return noWrite;
					if (c.Page == null)
					{
						int cols, rows;
						c.Page = new Page { Id = NewId("p"), Title = title ?? "", Desc = desc ?? "",
							Cols = int.TryParse(f["Album.Item.Cols"], out cols) ? cols : 4, Rows = int.TryParse(f["Album.Item.Rows"], out rows) ? rows : 4 };
						InsertAfter(c.Album.Pages, new[] { c.Page }, after, p => p.Id);
					}
					c.Page.Title = title ?? c.Page.Title;
					c.Page.Desc = desc ?? c.Page.Desc;
					return null;
				case "Page.Remove":
					if (!write) return noWrite;
					return c.Album.Pages.RemoveAll(p => sel.Contains(p.Id)) == sel.Count ? null : "No such page";
				case "Page.Move":
				case "Page.Copy":
				{
					// Album.Place.After=/root/{album}/{after page or *}
					if (c.Album == null || (move && !write)) return noWrite;
					Album dest = place.Length > 2 ? accounts.Values.SelectMany(a => a.Albums).FirstOrDefault(al => al.Id == place[2]) : null;
					if (dest == null || Access(dest, c.Me) != "ReadWrite") return "No album to put the pages in that you may change";
					List<Page> pages = c.Album.Pages.Where(p => sel.Contains(p.Id)).ToList();
					if (!PicturesFit(pages.SelectMany(p => p.Photos), dest)) return "Not enough free space";
					if (move)
					{
						c.Album.Pages.RemoveAll(pages.Contains);
					}
					else
					{
						pages = pages.Select(p => new Page { Id = NewId("p"), Title = p.Title, Desc = p.Desc, Cols = p.Cols, Rows = p.Rows,
							Photos = p.Photos.Select(LinkTo).ToList() }).ToList();
					}
					InsertAfter(dest.Pages, pages, place.Length > 3 ? place[3] : "", p => p.Id);
					return null;
				}
				case "Pict.Save":
					if (c.Page == null) return "No such page";
					if (!write) return noWrite;
					if (r.Files.Count > 0) return SavePictures(r, c);
					if (c.Photo == null) return "No such photo";
					c.Photo.Title = title ?? c.Photo.Title;
					c.Photo.Desc = desc ?? c.Photo.Desc;
					return null;
				case "Pict.Remove":
					if (c.Page == null) return "No such page";
					if (!write) return noWrite;
					return c.Page.Photos.RemoveAll(p => sel.Contains(p.Id)) == sel.Count ? null : "No such photo";
				case "Pict.Move":
				case "Pict.Copy":
				{
					// Album.Place.After=/{album}/{page}/ : appended at the end of that page
					if (c.Page == null) return "No such page";
					if (move && !write) return noWrite;
					Album dest = place.Length > 2 ? accounts.Values.SelectMany(a => a.Albums).FirstOrDefault(al => al.Id == place[1]) : null;
					Page destPage = dest == null ? null : dest.Pages.FirstOrDefault(p => p.Id == place[2]);
					if (destPage == null || Access(dest, c.Me) != "ReadWrite") return "No page to put the photos in that you may change";
					List<Photo> photos = c.Page.Photos.Where(p => sel.Contains(p.Id)).ToList();
					if (!PicturesFit(photos, dest)) return "Not enough free space";
					if (move)
					{
						c.Page.Photos.RemoveAll(photos.Contains);
					}
					destPage.Photos.AddRange(move ? photos : photos.Select(LinkTo).ToList());
					return null;
				}
				default:
				{
					// Pict.CutPaste/{album}/{page}/{after}: the selected photos go after {after}.
					string[] parts = key.Split('/');
					Page page = (c.Album == null || parts.Length < 3 ? null : c.Album.Pages.FirstOrDefault(p => p.Id == parts[2])) ?? c.Page;
					if (page == null) return "No such page";
					if (!write) return noWrite;
					List<Photo> photos = page.Photos.Where(p => sel.Contains(p.Id)).ToList();
					page.Photos.RemoveAll(photos.Contains);
					InsertAfter(page.Photos, photos, parts.Length > 3 ? parts[3] : "", p => p.Id);
					c.Page = page;
					return null;
				}
			}
		}

		/// <summary>
		/// Stores the uploaded pictures of rows 1..Form.Matrix.Rows into the page.
		/// </summary>
		private string SavePictures(Req r, AlbumCtx c)
		{
			int rows;
			rows = int.TryParse(r.Form["Form.Matrix.Rows"], out rows) && rows > 1 ? rows : 1;
			for (int i = 1; i <= rows; i++)
			{
				Part part = r.Files.FirstOrDefault(p => p.Name == "Album.Item._CheckAttach(Pict[" + i + "])") ?? (rows == 1 ? r.Files[0] : null);
				if (part == null) continue;
				string name = BaseName(part.FileName), title = r.Form["Album.Item.Title[" + i + "]"];
				Picture pic = ReadPicture(part.Data);
				if (pic == null) return "'" + name + "' is not a picture";
				if (!Fits(c.Owner, part.Data.Length)) return "Not enough free space";
				c.Photo = new Photo { Id = NewId("f"), Title = string.IsNullOrEmpty(title) ? name : title, Desc = r.Form["Album.Item.Desc[" + i + "]"] ?? "",
					FileName = name, Pic = pic, Uploaded = Now() };
				InsertAfter(c.Page.Photos, new[] { c.Photo }, r.Form["Album.Item.After[" + i + "]"] ?? r.Form["Album.Item.After"], p => p.Id);
			}
			return c.Photo == null ? "No picture was sent" : null;
		}

		// ---------------------------------------------------------------- images

		private static string MimeOf(byte[] d)
		{
			string head = d.Length < 4 ? "" : Encoding.ASCII.GetString(d, 0, 4);
			return d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 ? "image/jpeg" : head.EndsWith("PNG") ? "image/png"
				: head.StartsWith("GIF") ? "image/gif" : head.StartsWith("BM") ? "image/bmp" : "application/octet-stream";
		}

		private static byte[] Encode(Image img, ImageFormat like)
		{
			MemoryStream ms = new MemoryStream();
			img.Save(ms, like.Equals(ImageFormat.Jpeg) ? ImageFormat.Jpeg : ImageFormat.Png);
			return ms.ToArray();
		}

		/// <summary>The picture scaled down to fit box x box (unchanged when it already fits).</summary>
		private static byte[] Fit(byte[] data, int box)
		{
			using (Image img = Image.FromStream(new MemoryStream(data)))
			{
				if (img.Width <= box && img.Height <= box) return data;
				double k = Math.Min((double)box / img.Width, (double)box / img.Height);
				using (Bitmap b = new Bitmap(Math.Max(1, (int)Math.Round(img.Width * k)), Math.Max(1, (int)Math.Round(img.Height * k))))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						g.InterpolationMode = InterpolationMode.HighQualityBicubic;
						g.DrawImage(img, 0, 0, b.Width, b.Height);
					}
					return Encode(b, img.RawFormat);
				}
			}
		}

		private static void Rotate(Picture pic, string command)
		{
			using (Image img = Image.FromStream(new MemoryStream(pic.Data)))
			{
				ImageFormat format = img.RawFormat;
				img.RotateFlip(command.EndsWith("90") ? RotateFlipType.Rotate90FlipNone :
					command.EndsWith("180") ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
				pic.Data = Encode(img, format);
				pic.Width = img.Width;
				pic.Height = img.Height;
			}
		}

		/// <summary>Reads size and camera data of an image; null when the bytes are no image.</summary>
		private static Picture ReadPicture(byte[] data)
		{
			// From a file: Mono's Image.FromStream leaves out the camera data.
			string tmp = Path.GetTempFileName();
			Picture p = new Picture { Data = data };
			try
			{
				File.WriteAllBytes(tmp, data);
				using (Image img = Image.FromFile(tmp))
				{
					p.Width = img.Width;
					p.Height = img.Height;
					foreach (PropertyItem pi in img.PropertyItems)
					{
						ReadExif(p, pi);
					}
				}
			}
			catch (Exception)
			{
				p = p.Width > 0 ? p : null;
			}
			File.Delete(tmp);
			return p;
		}

		private static void ReadExif(Picture p, PropertyItem pi)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			string text = pi.Type == 2 ? Encoding.ASCII.GetString(pi.Value).TrimEnd('\0', ' ') : "";
			double ratio = pi.Type == 5 && pi.Value.Length >= 8 && BitConverter.ToUInt32(pi.Value, 4) != 0 ?
				BitConverter.ToUInt32(pi.Value, 0) / (double)BitConverter.ToUInt32(pi.Value, 4) : 0;
			DateTime when;
			switch (pi.Id)
			{
				case 0x010F: p.Producer = text; break;
				case 0x0110: p.Model = text; break;
				case 0x9209: p.Flash = (pi.Value[0] & 1) != 0 ? "Yes" : "No"; break;
				case 0x920A: p.FocalLength = ratio.ToString("0.#", inv) + " mm"; break;
				case 0x829D: p.FNumber = "f/" + ratio.ToString("0.0", inv); break;
				case 0x829A: p.ExposureTime = ratio > 0 && ratio < 1 ? "1/" + Math.Round(1 / ratio).ToString(inv) + " s" : ratio.ToString("0.#", inv) + " s"; break;
				case 0x9003:
					if (DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", inv, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out when))
					{
						p.PicDate = new DateTimeOffset(when, TimeSpan.Zero).ToUnixTimeSeconds();
					}
					break;
			}
		}
	}
}
