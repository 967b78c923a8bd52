// Stands in for the Windows COM library "Microsoft Shell Controls And Automation" (shell32.dll,
// namespace Shell32): the shell object, folders and their items, over System.IO. Only the members
// the client calls. Special folder 0 (Desktop) is a virtual root holding the home folder, the
// file-system root and the desktop directory's entries; 0x10 (DesktopDirectory) is $HOME/Desktop,
// else $HOME. Any other number gives null, as the shell does for a folder it does not know.
using System;
using System.Collections;
using System.IO;

namespace Shell32
{
	/// <summary>
	/// The shell object: hands out a folder for a special-folder number or a directory path.
	/// </summary>
	public interface Shell
	{
		/// <summary>
		/// The folder for vDir (a special-folder number, boxed enum or int, or a directory path);
		/// null when there is no such folder.
		/// </summary>
		Folder NameSpace(object vDir);
	}

	/// <summary>
	/// The creatable shell object.
	/// </summary>
	public class ShellClass : Shell
	{
		/// <summary>
		/// See <see cref="Shell.NameSpace"/>.
		/// </summary>
		public Folder NameSpace(object vDir)
		{
			try
			{
				string path = vDir as string;
				if (path != null)
				{
					return Directory.Exists(path) ? new Folder(FolderItem.Normalise(path)) : null;
				}
				switch (Convert.ToInt32(vDir))
				{
					case 0x0000:
						return new Folder(null);
					case 0x0010:
						return new Folder(Folder.DesktopDirectory);
				}
			}
			catch
			{
			}
			return null;
		}
	}

	/// <summary>
	/// A shell folder: a directory, or (path null) the virtual desktop root.
	/// </summary>
	public class Folder
	{
		private string _path;

		internal Folder(string path)
		{
			_path = path;
		}

		/// <summary>
		/// $HOME/Desktop when it exists, else $HOME.
		/// </summary>
		internal static string DesktopDirectory
		{
			get
			{
				string desktop = Path.Combine(Home, "Desktop");
				return FolderItem.Normalise(Directory.Exists(desktop) ? desktop : Home);
			}
		}

		private static string Home
		{
			get
			{
				string home = Environment.GetEnvironmentVariable("HOME");
				if (string.IsNullOrEmpty(home) || !Directory.Exists(home))
				{
					home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
				return FolderItem.Normalise(home);
			}
		}

		/// <summary>
		/// The folder's display name: "Desktop" for the virtual root, else the directory's name.
		/// </summary>
		public string Title
		{
			get { return _path == null ? "Desktop" : FolderItem.NameOf(_path); }
		}

		/// <summary>
		/// The folder above: the parent directory; the virtual desktop above a file-system root;
		/// null above the desktop.
		/// </summary>
		public Folder ParentFolder
		{
			get
			{
				if (_path == null)
				{
					return null;
				}
				DirectoryInfo parent = new DirectoryInfo(_path).Parent;
				return new Folder(parent == null ? null : FolderItem.Normalise(parent.FullName));
			}
		}

		/// <summary>
		/// The folder's visible entries (folders first, then files, each by name), read afresh on
		/// every call. Never throws: an unreadable directory has no items.
		/// </summary>
		public FolderItems Items()
		{
			ArrayList items = new ArrayList();
			if (_path == null)
			{
				string home = Home;
				string root = FolderItem.Normalise(Path.GetPathRoot(home));
				items.Add(new FolderItem(home));
				if (root != home)
				{
					items.Add(new FolderItem(root));
				}
				foreach (FolderItem item in ReadDirectory(DesktopDirectory))
				{
					if (item.Path != home && item.Path != root)
					{
						items.Add(item);
					}
				}
			}
			else
			{
				items.AddRange(ReadDirectory(_path));
			}
			return new FolderItems(items);
		}

		private static ArrayList ReadDirectory(string path)
		{
			ArrayList folders = new ArrayList();
			ArrayList files = new ArrayList();
			try
			{
				string[] entries = Directory.GetFileSystemEntries(path);
				Array.Sort(entries, StringComparer.CurrentCultureIgnoreCase);
				foreach (string entry in entries)
				{
					try
					{
						// Dot entries are the hidden ones here, which the shell leaves out.
						if (System.IO.Path.GetFileName(entry).StartsWith("."))
						{
							continue;
						}
						FolderItem item = new FolderItem(FolderItem.Normalise(entry));
						(item.IsFolder ? folders : files).Add(item);
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			folders.AddRange(files);
			return folders;
		}
	}

	/// <summary>
	/// One entry of a folder: a directory or a file.
	/// </summary>
	public class FolderItem
	{
		private string _path;
		private bool _isFolder;

		internal FolderItem(string path)
		{
			_path = path;
			_isFolder = Directory.Exists(path);
		}

		/// <summary>
		/// The full path, in the form DirectoryInfo.FullName gives (no trailing separator but on a
		/// root).
		/// </summary>
		public string Path
		{
			get { return _path; }
		}

		/// <summary>
		/// The entry's name; a root's name is its path.
		/// </summary>
		public string Name
		{
			get { return NameOf(_path); }
		}

		/// <summary>
		/// Whether the entry is a directory.
		/// </summary>
		public bool IsFolder
		{
			get { return _isFolder; }
		}

		/// <summary>
		/// Always true: every item here is a disk entry.
		/// </summary>
		public bool IsFileSystem
		{
			get { return true; }
		}

		/// <summary>
		/// Always false: no file here is browsed like a folder (the shell says true for archives).
		/// </summary>
		public bool IsBrowsable
		{
			get { return false; }
		}

		/// <summary>
		/// The entry as a <see cref="Folder"/>, or null for a file.
		/// </summary>
		public object GetFolder
		{
			get { return _isFolder ? new Folder(_path) : null; }
		}

		internal static string Normalise(string path)
		{
			string full = System.IO.Path.GetFullPath(path);
			string root = System.IO.Path.GetPathRoot(full);
			while (full.Length > root.Length && (full.EndsWith("/") || full.EndsWith("\\")))
			{
				full = full.Substring(0, full.Length - 1);
			}
			return full;
		}

		internal static string NameOf(string path)
		{
			string name = System.IO.Path.GetFileName(path);
			return string.IsNullOrEmpty(name) ? path : name;
		}
	}

	/// <summary>
	/// The entries of a folder, as read by <see cref="Folder.Items"/>.
	/// </summary>
	public class FolderItems : IEnumerable
	{
		private ArrayList _items;

		internal FolderItems(ArrayList items)
		{
			_items = items;
		}

		/// <summary>
		/// Enumerates the <see cref="FolderItem"/>s.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}
}
