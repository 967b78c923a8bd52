/*
 * Wraps one remote file or folder as a list-view row, keeping its id, name, size, type,
 * modification stamp, description, owner and permissions beside the displayed text. File items are
 * built from raw strings with the size given in hex. Folder items are built from an existing
 * TreeFolder, whose values are copied and whose reference is kept for ThisFolder. Refresh must be
 * called after construction, or after fields change, to fill the icon and the size and date
 * columns. Equality and hashing rest on the id alone, so two rows built separately for the same
 * item compare equal.
 */
using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A class to hold a Backup-Center item
	/// </summary>
	public class BCItem : System.Windows.Forms.ListViewItem
	{
		/// <summary>
		/// Item's unique ID
		/// </summary>
		public String _id;
		/// <summary>
		/// Name of the item
		/// </summary>
		public String _name;
		/// <summary>
		/// Size (in bytes) of the file or 0 if folder
		/// </summary>
		public long _size;
		/// <summary>
		/// Whether this is a file or a folder
		/// </summary>
		public BCItemType _itemType;
		/// <summary>
		/// Date in which the file was modified at the source, or null if not known. formatted as "2004-11-07 17:48:07"
		/// </summary>
		public String _modDate;
		/// <summary>
		/// The description
		/// </summary>
		public String _description;
		/// <summary>
		/// Owning user
		/// </summary>
		public String Owner;
		/// <summary>
		/// Parent folder of this item
		/// </summary>
		public TreeFolder Parent;
		/// <summary>
		/// if item is a folder, saves the TreeFolder of this folder
		/// </summary>
		private TreeFolder _thisFolder = null;
		/// <summary>
		/// Gets the folder of this item if item is a folder
		/// </summary>
		public TreeFolder ThisFolder
		{
			get 
			{
				// Set only by the folder constructor, so this is null for every item built with
				// the file constructor.
				return _thisFolder;
			}
		}
		/// <summary>
		/// Whether item is mine
		/// </summary>
		public bool IsMine
		{
			// Compares the connection's current username with Owner, so a null Owner gives false.
			// The Connection property creates the connection if none exists yet.
			get {return SymphonyMain.Connection.username.Equals(Owner);}
		}
		/// <summary>
		/// Permissions user has on the folder
		/// </summary>
		public AccessPermissions Perms = AccessPermissions.ReadWrite;
		/// <summary>
		/// Whether we don't have permission to edit this folder
		/// </summary>
		public bool ReadOnly
		{
			// Any permission other than ReadWrite counts as read-only. Perms defaults to
			// ReadWrite, so items start editable.
			get {return Perms != AccessPermissions.ReadWrite;}
		}
		/// <summary>
		/// Constructor for files
		/// </summary>
		/// <param name="id">Unique id of item</param>
		/// <param name="name">Name of the item</param>
		/// <param name="itemType">File or Folder</param>
		/// <param name="modDate">Date in which the file was modified at the source, or null if not known. formatted as "2004-11-07 17:48:07"</param>
		/// <param name="size">Item's size as hex, or null if not known</param>
		/// <param name="desc">Item's description if any</param>
		public BCItem(String id, String name, BCItemType itemType,
						String modDate, String size, String desc)
		{
			_id = id;
			_name = name;
			_itemType = itemType;
			_modDate = modDate;
			_description = desc;
			
			// A missing size is stored as 0, the same value folders hold, so the size alone cannot
			// tell an unknown-size file from a folder.
			if (size == null)
			{
				_size = 0;
			} 
			else
			{
				_size = SF_utils.HexToLong(size);
			}
			this.Text = _name;
		}

		/// <summary>
		/// Constructor for folders
		/// </summary>
		/// <param name="fold">The folder to hold in this item</param>
		public BCItem(TreeFolder fold)
		{
			_id = fold._id;
			_name = fold._name;
			// The folder's size is kept, but Refresh shows an empty size column for folders.
			_size = fold._size;
			_description = fold._description;
			_itemType = BCItemType.BCFolderType;
			_modDate = null;
			this.Text = _name;
			_thisFolder = fold;
		}

		/// <summary>
		/// Subitem 0 is the item's own text, so a new item has a count of 1. Starting from subIndex
		/// 1, the first Refresh appends columns 1 and 2, and later calls overwrite them in place
		/// instead of adding duplicates. subIndex is advanced so that successive calls fill
		/// consecutive columns.
		/// </summary>
		private void UpdateSubItem(String val, ref int subIndex)
		{
			if (this.SubItems.Count <= subIndex)
			{
				this.SubItems.Add(val);
			}
			else
			{
				this.SubItems[subIndex].Text = val;
			}
			subIndex++;
		}

		/// <summary>
		/// Refreshes the item
		/// </summary>
		public void Refresh()
		{
			this.Text = _name;
			if (_itemType == BCItemType.BCFolderType)
			{
				this.ImageIndex = 0;
			} 
			else 
			{
				this.ImageIndex = 
					SymphonyMain.RemoteImages.GetImageIndex(_name);
			}
	
			// Columns start at 1 because column 0 holds the name set above.
			int col = 1;
			String val = "";
			if (_itemType == BCItemType.BCFileType)
			{
				val = SF_utils.FileSizeToString(_size);
			}
			UpdateSubItem(val, ref col);
			UpdateSubItem(SF_utils.TimeStamp2String(_modDate), ref col);
		}

		/// <summary>
		/// Checks if another object equals this one (two BCItems are equal if their type and ID are the same)
		/// </summary>
		/// <param name="o">Other object</param>
		/// <returns>true if the objects are equal</returns>
		public override bool Equals(object o)
		{
			if (o == null) {return false;}
			// Requires an exact type match, so an instance of a subclass never equals a BCItem
			// even when the ids match.
			if (!o.GetType().Equals(typeof(BCItem))) {return false;}
			BCItem bci = (BCItem)o;
			// Only the id is compared, and the static String.Equals treats two null ids as equal.
			return String.Equals(_id, bci._id);
		}

		/// <summary>
		/// Gets the hashcode representing this object (because we override Equals)
		/// </summary>
		/// <returns>The hashcode</returns>
		public override int GetHashCode()
		{
			// Equal items share an id and therefore a hash, which keeps this consistent with
			// Equals.
			return _id.GetHashCode() + typeof(BCItem).GetHashCode();
		}
	}
}
