using System;
using System.IO;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// The local computer's folder tree: the desktop at the root, folders loaded as they are
	/// expanded (ShellOperations). Uses its own image list: desktop, closed and open folder at
	/// 0-2, then a normal and a selected icon per node.
	/// </summary>
	public class FolderTreeView : TreeView
	{
		private ImageList _folderImages;

		/// <summary>
		/// An empty tree; InitFolderTreeView fills it.
		/// </summary>
		public FolderTreeView()
		{
			_folderImages = new ImageList();
			_folderImages.ColorDepth = ColorDepth.Depth32Bit;
			_folderImages.ImageSize = new System.Drawing.Size(16, 16);
			BeforeExpand += new TreeViewCancelEventHandler(FolderTreeViewBeforeExpand);
		}

		/// <summary>
		/// Builds the tree afresh from the desktop, with the desktop selected and expanded.
		/// </summary>
		public void InitFolderTreeView()
		{
			BeginUpdate();
			try
			{
				_folderImages.Images.Clear();
				_folderImages.Images.Add(ExtractIcons.MakeIcon(true));
				_folderImages.Images.Add(ExtractIcons.MakeIcon(true));
				_folderImages.Images.Add(ExtractIcons.MakeIcon(true));
				ImageList = _folderImages;
				ShellOperations.PopulateTree(this, _folderImages);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Rereads node's subfolders from disk; the root rebuilds the whole tree. Null does nothing.
		/// </summary>
		public void rereadNode(TreeNode node)
		{
			if (node != null)
			{
				ShellOperations.rereadNode(this, node, _folderImages);
			}
		}

		/// <summary>
		/// The selected node's disk directory, or null when it has none.
		/// </summary>
		public DirectoryInfo getSelectedDirectoryInfo()
		{
			DirectoryNode node = SelectedNode as DirectoryNode;
			string path = node == null ? null : node.GetRealPath();
			return path == null ? null : new DirectoryInfo(path);
		}

		/// <summary>
		/// Selects the node at fullPath (a TreeNode.FullPath), loading folders on the way; when a
		/// part is missing, the deepest node found.
		/// </summary>
		public void selectPath(string fullPath)
		{
			if (fullPath == null)
			{
				return;
			}
			TreeNode found = null;
			TreeNodeCollection nodes = Nodes;
			foreach (string part in fullPath.Split(new string[] { PathSeparator }, StringSplitOptions.None))
			{
				TreeNode match = null;
				foreach (TreeNode node in nodes)
				{
					if (node.Text == part)
					{
						match = node;
						break;
					}
				}
				if (match == null)
				{
					break;
				}
				found = match;
				ShellOperations.ExpandBranch(found, _folderImages);
				nodes = found.Nodes;
			}
			if (found != null)
			{
				SelectedNode = found;
			}
		}

		private void FolderTreeViewBeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			ShellOperations.ExpandBranch(e.Node, _folderImages);
		}
	}
}
