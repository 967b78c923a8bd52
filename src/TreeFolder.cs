using System;
using System.Collections;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A folder of the remote briefcase as a node of the remote tree
	/// </summary>
	public class TreeFolder : TreeNode
	{
		/// <summary>
		/// Folder's unique ID ("0" for the root)
		/// </summary>
		public string _id;
		/// <summary>
		/// Name of the folder
		/// </summary>
		public string _name;
		/// <summary>
		/// The description
		/// </summary>
		public string _description;
		/// <summary>
		/// Size in bytes
		/// </summary>
		public long _size;
		/// <summary>
		/// The BCItems of the folder: one per file and one per subfolder
		/// </summary>
		public ArrayList _BCItems = new ArrayList();

		/// <summary>
		/// Constructs an empty folder node
		/// </summary>
		public TreeFolder()
		{
		}

		/// <summary>
		/// Constructs a folder node
		/// </summary>
		/// <param name="id">Folder's unique ID</param>
		/// <param name="name">Folder's name, also the node's text</param>
		/// <param name="hexSize">Size in bytes as hex, or null</param>
		/// <param name="desc">The description</param>
		public TreeFolder(string id, string name, string hexSize, string desc)
		{
			_id = id;
			_name = name;
			_description = desc;
			if (hexSize == null)
			{
				_size = 0;
			}
			else
			{
				_size = SF_utils.HexToLong(hexSize);
			}
			this.Text = _name;
		}

		/// <summary>
		/// Copies the node with its subtree; the copies keep id, name, description and size
		/// </summary>
		public override object Clone()
		{
			TreeFolder node = (TreeFolder)base.Clone();
			node._id = _id;
			node._name = _name;
			node._description = _description;
			node._size = _size;
			return node;
		}

		/// <summary>
		/// Copies the name and description to the folder's row in its parent's list
		/// </summary>
		public void UpdateParentRow()
		{
			foreach (BCItem item in ((TreeFolder)Parent)._BCItems)
			{
				if (item._id.Equals(_id))
				{
					item._name = item.Text = _name;
					item._description = _description;
				}
			}
		}
	}
}
