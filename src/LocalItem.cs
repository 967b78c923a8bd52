using System;
using System.IO;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the local list: a file, a folder, a file-system root or a shell folder. Transfers
	/// also make one on their worker threads to size or delete a path. Text is the name, the same
	/// as the tree node's; sub-item 1 is the size (files only) and sub-item 2 the date.
	/// </summary>
	public class LocalItem : ListViewItem
	{
		/// <summary>What the row is.</summary>
		public LocalItemType _itemType;
		/// <summary>The directory of a folder or root, else null.</summary>
		public DirectoryInfo _dirInfo;
		/// <summary>The file of a file row, else null.</summary>
		public FileInfo _fileInfo;
		/// <summary>The shell item the row was made from, or null.</summary>
		public Shell32.FolderItem _shellFolderInfo;
		/// <summary>A file's length in bytes; 0 for the others.</summary>
		public long _size;

		private static Random _random = new Random();

		/// <summary>
		/// A row for a file or directory on disk.
		/// </summary>
		public LocalItem(FileSystemInfo info, int imageIndex) : base(info.Name, imageIndex)
		{
			SetInfo(info);
			Refresh();
		}

		/// <summary>
		/// A row for a shell item (a node of the local tree): a folder, root or file when it is on
		/// disk, else a shell folder.
		/// </summary>
		public LocalItem(Shell32.FolderItem item, int imageIndex) : base(item.Name, imageIndex)
		{
			_shellFolderInfo = item;
			if (!item.IsFileSystem)
			{
				_itemType = LocalItemType.LocalSystemFolderType;
			}
			else if (item.IsFolder)
			{
				SetInfo(new DirectoryInfo(item.Path));
			}
			else
			{
				SetInfo(new FileInfo(item.Path));
			}
			Refresh();
		}

		private void SetInfo(FileSystemInfo info)
		{
			_dirInfo = info as DirectoryInfo;
			_fileInfo = info as FileInfo;
			if (_fileInfo != null)
			{
				_itemType = LocalItemType.LocalFileType;
			}
			else if (_dirInfo.Parent == null)
			{
				_itemType = LocalItemType.LocalVolumeType;
			}
			else
			{
				_itemType = LocalItemType.LocalFolderType;
			}
		}

		/// <summary>
		/// Rereads the file or directory and rewrites the name, size and date columns. Runs on the
		/// list's thread when the row is in a list.
		/// </summary>
		public void Refresh()
		{
			if (ListView != null && ListView.InvokeRequired)
			{
				ListView.Invoke(new MethodInvoker(Refresh));
				return;
			}
			string size = "";
			string date = "";
			FileSystemInfo info = _fileInfo != null ? (FileSystemInfo)_fileInfo : _dirInfo;
			try
			{
				if (info != null)
				{
					info.Refresh();
					if (info.Exists)
					{
						Text = info.Name;
						date = info.LastWriteTime.ToShortDateString() + " " + info.LastWriteTime.ToShortTimeString();
						if (_fileInfo != null)
						{
							_size = _fileInfo.Length;
						}
					}
				}
			}
			catch
			{
			}
			if (_itemType == LocalItemType.LocalFileType)
			{
				size = SF_utils.FileSizeToString(_size);
			}
			SF_utils.SetSubItems(this, size, date);
		}

		/// <summary>
		/// Deletes the file, or the folder with everything under it, from disk; no UI. A
		/// file-system root or a shell folder is refused. Returns whether the item is gone; never
		/// throws.
		/// </summary>
		public bool Delete()
		{
			try
			{
				if (_fileInfo != null)
				{
					DeleteFile(_fileInfo);
					return true;
				}
				if (_dirInfo != null && _itemType != LocalItemType.LocalVolumeType)
				{
					_dirInfo.Refresh();
					if (_dirInfo.Exists)
					{
						DeleteDirectory(_dirInfo);
					}
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Deletes what is under dir, then dir.
		/// </summary>
		private static void DeleteDirectory(DirectoryInfo dir)
		{
			foreach (FileSystemInfo entry in dir.GetFileSystemInfos())
			{
				if (entry is DirectoryInfo)
				{
					DeleteDirectory((DirectoryInfo)entry);
				}
				else
				{
					DeleteFile((FileInfo)entry);
				}
			}
			dir.Delete();
		}

		/// <summary>
		/// Deletes a file; nothing when it is missing. Throws when it cannot.
		/// </summary>
		public static void DeleteFile(FileInfo file)
		{
			file.Delete();
		}

		/// <summary>
		/// A new random file name (no folder, no extension) for a temporary file.
		/// </summary>
		public static string GetRandomName()
		{
			const string letters = "abcdefghijklmnopqrstuvwxyz0123456789";
			char[] name = new char[12];
			lock (_random)
			{
				for (int i = 0; i < name.Length; i++)
				{
					name[i] = letters[_random.Next(letters.Length)];
				}
			}
			return "~el" + new string(name);
		}

		/// <summary>
		/// The bytes the items hold: a file's length, a folder's files under it at every depth
		/// (what a folder upload zips). Unreadable parts count 0.
		/// </summary>
		public static long GetLocalItemsTotalSize(LocalItem[] items)
		{
			long total = 0;
			foreach (LocalItem item in items)
			{
				try
				{
					if (item._fileInfo != null)
					{
						item._fileInfo.Refresh();
						total += item._fileInfo.Exists ? item._fileInfo.Length : 0;
					}
					else if (item._dirInfo != null)
					{
						total += FolderSize(item._dirInfo.FullName);
					}
				}
				catch
				{
				}
			}
			return total;
		}

		private static long FolderSize(string path)
		{
			long total = 0;
			FileSystemInfo[] entries;
			try
			{
				entries = new DirectoryInfo(path).GetFileSystemInfos();
			}
			catch
			{
				return 0;
			}
			foreach (FileSystemInfo entry in entries)
			{
				try
				{
					if ((entry.Attributes & FileAttributes.Directory) != 0)
					{
						total += FolderSize(entry.FullName);
					}
					else
					{
						total += ((FileInfo)entry).Length;
					}
				}
				catch
				{
				}
			}
			return total;
		}
	}
}
