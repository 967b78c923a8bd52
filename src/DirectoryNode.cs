using System.IO;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A node of the local tree. Its Tag is the folder's Shell32.FolderItem (or "DUMMYNODE" on the
	/// placeholder child of a folder not yet expanded).
	/// </summary>
	public class DirectoryNode : TreeNode
	{
		/// <summary>
		/// An empty node.
		/// </summary>
		public DirectoryNode()
		{
		}

		/// <summary>
		/// A node with text and its normal and selected image indexes.
		/// </summary>
		public DirectoryNode(string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex)
		{
		}

		/// <summary>
		/// The disk directory of the node's folder, or null when it has none (no FolderItem, a
		/// shell-only folder, or a directory that no longer exists).
		/// </summary>
		public string GetRealPath()
		{
			Shell32.FolderItem item = Tag as Shell32.FolderItem;
			if (item == null || !item.IsFileSystem || !Directory.Exists(item.Path))
			{
				return null;
			}
			return item.Path;
		}
	}
}
