/*
 * Builds a folder TreeView from the Windows shell through Shell32. The root is a synthetic Desktop
 * node, and each folder node's Tag holds its FolderItem. Children load lazily: a node with
 * subfolders gets one placeholder child tagged "DUMMYNODE" so it shows an expand sign, and
 * ExpandBranch swaps that placeholder for real children. Each node's icons are appended to the
 * shared ImageList as a pair. A running index is passed by ref so that every node points at its
 * own normal and selected image.
 */
using System.Windows.Forms;
using List = System.Collections.SortedList;
using System.Collections;
using System.IO;

namespace elritor
{
	/// <summary>
	/// Summary description for ShellOperations.
	/// </summary>
	public class ShellOperations
	{
		/// <summary>
		/// Each value is passed to Shell.NameSpace to open the matching special folder.
		/// </summary>
		public enum ShellFolder
		{
			Desktop				= 0x0000,
			DesktopDirectory	= 0x0010,
			MyComputer			= 0x0011,
			MyDocuments			= 0x0005,
			MyPictures			= 0x0027,
			History				= 0x0022,
			Favorites			= 0x0006,
			Fonts				= 0x0014,
			ControlPanel		= 0x0003,
			TemporaryInternetFiles	= 0x0020,
			MyNetworkPlaces		= 0x0013,
			NetworkNeighborhood	= 0x0012,
			ProgramFiles			= 0x0026,
			RecentFiles			= 0x0008,
			StartMenu			= 0x000b,
			Windows				= 0x0024,
			Printers			= 0x0004,
			RecycleBin			= 0x000a,
			Cookies				= 0x0021,
			ApplicationData		= 0x001a,
			SendTo				= 0x0009,
			StartUp				= 0x0007
		}
		/// <summary>
		/// Returns a path only for an existing directory. A virtual shell item, or a placeholder
		/// node whose string Tag fails the cast, yields an empty string, as does any other failure.
		/// </summary>
		public static string GetFilePath(TreeNode tn)
		{
			try
			{
				Shell32.FolderItem folderItem = (Shell32.FolderItem) tn.Tag;
				string pth = folderItem.Path;
				if( Directory.Exists(pth) )
					return pth;
				return "";
			}
			catch
			{
				return "";
			}
		}
		public static void PopulateTree(TreeView tree, ImageList imageList)
		{
			// Starting at the last existing index lets AddTreeNode increment to the first free
			// slot. For example, with 3 images nImage is 2 and the first new node gets indices 3
			// and 4.
			int nImage = imageList.Images.Count - 1;
			
			tree.Nodes.Clear();
			//add the special folders to our treeview
			AddRootNode(tree, ref nImage, imageList, ShellOperations.ShellFolder.Desktop, true);

			if (tree.Nodes.Count > 1)
			{
				tree.SelectedNode = tree.Nodes[1];
				ExpandBranch(tree.Nodes[1],imageList);
			}
		}
		private static void AddRootNode(TreeView tree,
				ref int imageCount,
				ImageList imageList,
				ShellOperations.ShellFolder shellFolder,
				bool getIcons)
		{
			Shell32.Shell shell = new Shell32.ShellClass();
			Shell32.Folder customFolder;
			Shell32.FolderItems items;

			customFolder = shell.NameSpace(shellFolder);
			items = customFolder.Items();

			// Clearing here too means every caller, rereadNode included, ends up with a
			// single-root tree.
			tree.Nodes.Clear(); // Clear the tree

			DirectoryNode desktop = new DirectoryNode("Desktop",0,0);

			Shell32.Folder dd = shell.NameSpace(ShellFolder.DesktopDirectory);
			
			// The Desktop node's FolderItem is found by matching the DesktopDirectory folder's
			// title among its parent's items. If nothing matches, the Tag is not set here.
			foreach (Shell32.FolderItem fi in dd.ParentFolder.Items())
			{
				if(fi.Name==dd.Title)
				{
					desktop.Tag = fi;
					break;
				}
			}
			tree.Nodes.Add(desktop);

			foreach (Shell32.FolderItem item in items)
				{
					try
					{
						// Unlike deeper levels, this top level does not require IsFileSystem, so
						// folders that are not on disk can appear under the Desktop.
						if (item.IsFolder && !item.IsBrowsable)
						{
							TreeNode customNode;
							customNode	= AddTreeNode(item,ref imageCount, imageList,getIcons); 
							desktop.Nodes.Add(customNode);
							//Now get the sub folders
							CheckForSubDirs(customNode, imageList);
						}
					}
					catch{}
				}
			
			tree.SelectedNode = desktop;
			desktop.Expand();
		}
		public static void rereadNode(TreeView tv,TreeNode tn, ImageList imageList) {
			tn.Nodes.Clear();
			int nImage = imageList.Images.Count -1;

			// The root has no parent; rereading it rebuilds the whole tree. Its icons are appended
			// like any others, after the images already in the list.
			if (tn.Parent == null) // first node
			{
				AddRootNode(tv,ref nImage,imageList,
					ShellOperations.ShellFolder.Desktop, true);
				return;
			}
			
			// Other nodes are refilled at once rather than through a placeholder, and their
			// grandchildren get placeholders.
			FillSubDirectories(tn, ref nImage, imageList,true);
		}
		private static void FillSubDirectories(TreeNode tn,
			ref int imageCount,
			ImageList imageList,
			bool getIcons)
		{
			// These lines sit outside the try, so a Tag that is not a FolderItem throws to the
			// caller.
			Shell32.FolderItem folderItem = (Shell32.FolderItem) tn.Tag;
			Shell32.Folder folder = (Shell32.Folder) folderItem.GetFolder;
			
			try
			{
				foreach (Shell32.FolderItem item in folder.Items())
				{
					try
					{
						if (item.IsFileSystem && item.IsFolder && !item.IsBrowsable)
						{
							TreeNode newNode;
							newNode	= AddTreeNode(item,ref imageCount, imageList,getIcons); 
							tn.Nodes.Add(newNode);
							//Now get the sub folders
							CheckForSubDirs(newNode, imageList);
						}
					}
					catch{}
				}
			}
			catch{}
		}
		private static void CheckForSubDirs(TreeNode tn, ImageList imageList)
		{
			// Only childless nodes are probed. The scan stops at the first qualifying subfolder,
			// because one is enough to show the expand sign.
			if (tn.Nodes.Count == 0)
			{
				try
				{
					Shell32.FolderItem folderItem = (Shell32.FolderItem) tn.Tag;
					Shell32.Folder folder = (Shell32.Folder) folderItem.GetFolder;
					
					bool nFolders = false;

					foreach (Shell32.FolderItem item in folder.Items())
					{
						if (item.IsFileSystem && item.IsFolder && !item.IsBrowsable)
						{
							nFolders = true;
							break;
						}
					}
					if (nFolders)
					{
						TreeNode newTN = new DirectoryNode();
						newTN.Tag = "DUMMYNODE";
						tn.Nodes.Add(newTN);
					}
				}
				catch{}
			}
		}
		public static void ExpandBranch(TreeNode tn,ImageList imageList)
		{
			// Only a node still holding just the placeholder is filled, so expanding it again does
			// not duplicate its children.
			if (tn.Nodes.Count == 1 && tn.Nodes[0].Tag.ToString() == "DUMMYNODE")
			{
				try
				{
					tn.Nodes.Clear();
				}
				catch{}
				Shell32.FolderItem folderItem = (Shell32.FolderItem) tn.Tag;
				Shell32.Folder folder = (Shell32.Folder) folderItem.GetFolder;
				int nImage = imageList.Images.Count - 1;

				foreach (Shell32.FolderItem item in folder.Items())
				{
					try
					{
						if (item.IsFileSystem && item.IsFolder && !item.IsBrowsable)
						{
							TreeNode newTN;
							newTN = AddTreeNode(item, ref nImage, imageList, true); 
							tn.Nodes.Add(newTN);
							//Now get the sub folders
							CheckForSubDirs(newTN,imageList);
						}
					}
					catch{}
				}
			}
		}
		private static TreeNode AddTreeNode(Shell32.FolderItem item,
			ref int imageCount,
			ImageList imageList,
			bool getIcons)
		{
			TreeNode node = new DirectoryNode();
			node.Text = item.Name;
			node.Tag = item;
			if (getIcons)
			{
				try
				{
					// Two slots are reserved before the two images are added in that order. For
					// example, with imageCount 4 the node gets ImageIndex 5 and SelectedImageIndex
					// 6.
					imageCount = imageCount + 1;
					node.ImageIndex = imageCount;
					imageCount = imageCount + 1;
					node.SelectedImageIndex = imageCount;

					//Add the normal icon
					imageList.Images.Add(ExtractIcons.GetIcon(item.Path, false, true));

					//Add the selected icon
					imageList.Images.Add(ExtractIcons.GetIcon(item.Path, true, true));
				}
				catch
				{
					//Just put in default icons
					node.ImageIndex = 1; 
					node.SelectedImageIndex = 2;
					// The count follows the images really added, so later nodes point at their own.
					imageCount = imageList.Images.Count - 1;
				}
			}
			else
			{
				//Just put in default icons
				node.ImageIndex = 1; 
				node.SelectedImageIndex = 2;
			}

			return node;
		}
	}
}
