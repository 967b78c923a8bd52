using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;

namespace elritor
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region event handlers

		private void remoteListViewDragEnter(object sender, DragEventArgs e) 
		{
			remoteListView.Focus();	// just in case

			// A drop from Explorer carries FileDrop and is offered as a copy (upload). It is
			// checked before the internal types so an outside drop never turns into a move.
			string[]	filenames	=	(string[])e.Data.GetData(DataFormats.FileDrop, false);
			if (filenames != null) 
			{
				e.Effect	=	DragDropEffects.Copy;
				return;
			}

			Object		obj;

			// A dragged remote tree folder is the only source offered as a move. Its drop handler
			// relocates the node on the server and in the tree.
			obj	=	e.Data.GetData(typeof(TreeFolder).ToString());
			if (obj != null) 
			{
				e.Effect	=	DragDropEffects.Move;
				return;
			}

			obj	=	e.Data.GetData(typeof(LocalItem[]).ToString());
			if (obj != null) 
			{
				e.Effect	=	DragDropEffects.Copy;
				return;
			}

			obj	=	e.Data.GetData(typeof(DirectoryNode).ToString());
			if (obj != null) 
			{
				e.Effect	=	DragDropEffects.Copy;
				return;
			}

			// Any other payload is refused, so remoteListViewDragDrop is not raised for it.
			e.Effect	=	DragDropEffects.None;
		}
		#endregion

		public void	InitLogin()	
		{
			this.mnuUserName.Text = con.username;

			symphonyStatusBar.StartAction("Receiving briefcase data");

			readTreeStructure();
			if (this.remoteTreeView.Nodes.Count == 0)
			{
				symphonyStatusBar.StopAction();
				con.SignOut();			// log out now and don't want to re-login
				this.Cursor = Cursors.Default;
				return;		// error or nothing to read
			}
			currentFolder = (TreeFolder)remoteTreeView.Nodes[0];
			getRemoteDirectoryItems();
			localTreeView.InitFolderTreeView();
			localTreeView.SelectedNode = localTreeView.Nodes[0];

			symphonyStatusBar.StartAction("Receiving album data");
			albumPanel1.Reload();

			symphonyStatusBar.StartAction("Reading your preferences");

			// Read all relevant prefs for display

			con.GetPref(pref);
			SymphonyMain.RebuildPrefForm();
			prefForm	=	SymphonyMain.PrefForm;

			SymphonyConnection.DefaultTimeOut	=	pref.GetInt(PrefStrings.TimeoutRequests);
			
			ChangeFormMode(MainFormMode.ModeActive);

			this.Visible = true;
			bool	startMinimized	=	pref.GetBool(PrefStrings.StartMinimized);
			if (startMinimized)
			{
				minimizeToTray();
			}
			
			symphonyStatusBar.StartAction("Checking for new mail");
			MonitorDirect();

			symphonyStatusBar.StopAction();

			StartTimers();
		}

		private TreeFolder FindFolderNodeInTree(string id)
		{
			return FindFolderNode(id, (TreeFolder)this.remoteTreeView.Nodes[0], true);
		}
		private TreeFolder FindFolderNode(string id, TreeFolder node)
		{
			return FindFolderNode(id, node, true);
		}
		/// <summary>
		/// Searches the subtree under node for the folder with this id. The id table is consulted
		/// only on the first call. Recursive calls pass false, so the table lookup is not repeated
		/// for every node visited.
		/// </summary>
		private TreeFolder FindFolderNode(string id, TreeFolder node, bool checkTable)
		{
			TreeFolder		n;

			if (checkTable)
			{
				n = (TreeFolder) remoteFoldersIds[id];
				if (n != null)
				{
					return n;
				}
			}
			if (node == null)
			{
				return null;
			}
			if (node._id.Equals(id))
			{
				return node;
			}
			TreeFolder		retval	=	null;

			// Depth-first walk over the children. The first match found is returned; null means
			// the id is not under node.
			for (TreeFolder	tf = (TreeFolder)node.FirstNode; tf != null; tf = (TreeFolder)tf.NextNode)
			{
				retval = FindFolderNode(id, tf, false);
				if (retval != null)
				{
					return retval;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the new folder's id, or null if the server refused. On success the server's
		/// reply Message holds that id. The id is used as the tree node key, in the BCItem list and
		/// in remoteFoldersIds, so all three stay in step.
		/// </summary>
		private string CreateNewFolder(string folder_name, string addToFolderId)
		{
			ConnectionStatus	serverStatus;

			symphonyStatusBar.StartAction("Creating new folder");

			serverStatus = con.BC_CreateNewFolder(folder_name, addToFolderId);

			if (!ContinueFunc(serverStatus, "Can't create new folder"))
			{
				symphonyStatusBar.StopAction();
				return null;
			}

			TreeFolder	addedNode;

			addedNode	=	new TreeFolder(serverStatus.Message, folder_name, "0", folder_name);
			BCItem addedItem = new BCItem(addedNode);

			// Attaches the node to the parent found by id, not to currentFolder, so the result is
			// correct even when the target is not the folder on display.
			TreeFolder	folder	=	FindFolderNodeInTree(addToFolderId);

			folder.Nodes.Add(addedNode);
			folder._BCItems.Add(addedItem);

			this.remoteFoldersIds.Add(serverStatus.Message, addedNode);

			// Rebuilds the list from currentFolder._BCItems, so the new folder appears if its
			// parent is the folder on display.
			getRemoteDirectoryItems();
			symphonyStatusBar.StopAction();
			return serverStatus.Message;
		}

		/// <summary>
		/// Asks the overwrite question when the upload's destination folder already holds a file
		/// of its name, unless Yes to All was answered earlier in this batch. False when the file
		/// is to be skipped.
		/// </summary>
		public bool AskBCOverwrite(TransferDetails trans, bool multiFile)
		{
			foreach (BCItem item in FindFolderNodeInTree(trans.dest)._BCItems)
			{
				if ((item._itemType == BCItemType.BCFileType) && (String.Compare(item._name, trans.displayName, true) == 0))
				{
					BCaseOverwriteResponse answer = BCaseOverwriteResponse.OverwriteAll;
					if (!autoBCOverwrite)
					{
						answer = bcOverwriteFrm.Display(item, new FileInfo(trans.uniqueId), multiFile);
					}
					return BCOverwriteAnswer(answer, trans);
				}
			}
			return true;
		}

		/// <summary>
		/// Applies an answer to the overwrite question: Yes replaces the file, Yes to All also the
		/// rest of the batch, No uploads it under a free name and Cancel skips it (false).
		/// </summary>
		public bool BCOverwriteAnswer(BCaseOverwriteResponse answer, TransferDetails trans)
		{
			if (answer == BCaseOverwriteResponse.OverwriteAll)
			{
				autoBCOverwrite = true;
			}
			trans.overwrite = (answer == BCaseOverwriteResponse.Overwrite) || (answer == BCaseOverwriteResponse.OverwriteAll);
			return (answer != BCaseOverwriteResponse.Cancel);
		}

		/// <summary>
		/// Adds a placeholder item and opens its label for editing.
		/// </summary>
		private void BtNewFolderClick(object sender, System.EventArgs e) 
		{
			TimerTimeoutRestart();
			this.Cursor		=	Cursors.WaitCursor;

			const string		generic_name = "New Folder";
			string				real_name;
			bool				match;
			int					i,j;

			// attempt to make sure we create a new folder with a unique name
			real_name	=	generic_name;
			match		=	true;
			// Picks the first free name: "New Folder", then "New Folder (1)", "New Folder (2)" and
			// so on. After each clash the scan restarts from the top with the next suffix. For
			// example, if "New Folder" and "New Folder (1)" both exist, the result is "New Folder
			// (2)".
			for (j = 0; match;)
			{
				i		=	0;
				match	=	false;
				// Only the leading run of folder items is scanned, so the list must have folders
				// before files. With an empty list, or one that starts with a file, the loop body
				// never runs and the generic name is kept.
				while ((i < this.remoteListView.Items.Count) && 
					(((BCItem)this.remoteListView.Items[i])._itemType == BCItemType.BCFolderType))
				{
					if (remoteListView.Items[i].Text.Equals(real_name))
					{
						j++;
						real_name = string.Format("{0} ({1})", generic_name, j);
						match = true;
						break;
					}
					else if (i == this.remoteListView.Items.Count - 1)
					{
					// got to the end of the folders and nothing bad found
						match = false;
						break;
					}
					i++;
				}
			}
			BCItem newFolder		= new BCItem(null, real_name, BCItemType.BCFolderType, null, "0", null);
			this.remoteListView.Items.Add(newFolder);
			newFolder.ImageIndex	= 0;
			this.remoteListView.LabelEdit = true;
			newFolder.BeginEdit();

			this.Cursor =	Cursors.Default;
		}

		/// <summary>
		/// Handles every payload accepted on the remote list. The finally block restores the cursor
		/// and the status bar on every exit path, including the early returns.
		/// </summary>
		private void remoteListViewDragDrop(object sender, DragEventArgs e) 
		{
			TimerTimeoutRestart();
			this.Cursor		=	Cursors.WaitCursor;

			try
			{
				FileSystemInfo fsobj	=	null;
				string[]	filenames	=	(string[])e.Data.GetData(DataFormats.FileDrop, false);
				TreeFolder	srcFolder	=	(TreeFolder)e.Data.GetData(typeof(TreeFolder).ToString());
				BCItem[]	srcBCItemArray	=	(BCItem[])	e.Data.GetData(typeof(BCItem[]).ToString());
				LocalItem[]	srcLocalItemArray	=	(LocalItem[])	e.Data.GetData(typeof(LocalItem[]).ToString());
				DirectoryNode	srcDirNode	=	(DirectoryNode)	e.Data.GetData(typeof(DirectoryNode).ToString());

				System.Drawing.Point	pt;
				pt	=	remoteListView.PointToClient(new Point(e.X, e.Y));

				BCItem destBCItem	=	(BCItem)remoteListView.GetItemAt(pt.X, pt.Y);
				string	dest	=	currentFolder._id;
				TreeFolder	destFolder	=	currentFolder;
				string	destName	=	currentFolder._name;	// for dragged local items only
				// Dropping onto a folder icon targets that folder. Dropping anywhere else targets
				// the folder on display.
				if ((destBCItem != null) && (destBCItem._itemType == BCItemType.BCFolderType))
				{
					// should be the folder icon image below the cursor
					destName	=	destBCItem._name;
					dest		=	destBCItem._id;
					destFolder	=	FindFolderNode(dest, currentFolder);
				}

				if (srcBCItemArray != null)
				{	// it needs to also not be moving to its own folder
					// A move within the same folder is not sent. In that case execution falls
					// through to the other payload checks below.
					if (!dest.Equals(currentFolder._id))
					{	// then it's good to go
						symphonyStatusBar.StartAction("Moving item(s)");
						string[]	ids	=	new string[srcBCItemArray.Length];
						for (int i = 0; i < srcBCItemArray.Length; i++)
						{
							ids[i]	=	srcBCItemArray[i]._id;
						}
						string srcId	=	currentFolder._id;
						ConnectionStatus serverStatus = con.BC_MoveItems(ids, srcId, dest);
						if (!ContinueFunc(serverStatus, "Can't move item(s)"))
						{
							symphonyStatusBar.StopAction();
							return;
						}

						for (int i = 0; i < srcBCItemArray.Length; i++)
						{
							BCItem	currentBCItem = srcBCItemArray[i];
							// A folder dropped onto itself is left where it is in the local model.
							if (!currentBCItem._id.Equals(dest))
							{

								TreeFolder		insertFolder	;

								// The local model is changed only after the server accepts the
								// move. Both the item list and the tree node are transferred, so a
								// later getRemoteDirectoryItems call matches the server.
								currentFolder._BCItems.Remove(currentBCItem);
								destFolder._BCItems.Add(currentBCItem);
								if (currentBCItem._itemType == BCItemType.BCFolderType)
								{
									insertFolder	=	currentBCItem.ThisFolder;
									if (insertFolder == null)
									{
										insertFolder	=	FindFolderNode(currentBCItem._id, currentFolder);
									}
									currentFolder.Nodes.Remove(insertFolder);
									destFolder.Nodes.Add(insertFolder);
								}
							}
						}
						getRemoteDirectoryItems();
						symphonyStatusBar.StopAction();
						return;
					}
				}


				if (filenames != null)
				{
					// Reset for each drop, so an earlier "overwrite all" answer does not carry
					// over to this batch.
					autoBCOverwrite = false;
					for (int i= 0; i < filenames.Length; i++)
					{
						try
						{
							// Is it a file system object?
							if (File.Exists(filenames[i]))
							{
								fsobj = new FileInfo(filenames[i]);
							}
							else if (Directory.Exists(filenames[i]))
							{
								fsobj = new DirectoryInfo(filenames[i]);
							}
							else
							{
								// Paths that are neither a file nor a directory are skipped. An
								// exception, such as an item deleted mid-drop, also only skips
								// that path.
								continue;
							}

							// An icon index of -1 means this item has no icon in the local image
							// lists.
							LocalItem	item	=	new LocalItem(fsobj, -1);

							if (pref.GetBool(PrefStrings.NotifyTransfer))
							{
								transferFrm.Text	=	"Uploading...";
								transferFrm.Show();
							}
							SymphonyMain.TransferThreads.QueueUpload(item, dest, destName, filenames.Length > 1);
						}	//	will throw an exception if the object is no longer there
						catch
						{
							continue;
						}
					}
				}

				if (srcLocalItemArray != null)
				{
					autoBCOverwrite = false;
					if (pref.GetBool(PrefStrings.NotifyTransfer))
					{
						transferFrm.Text	=	"Uploading...";
						transferFrm.Show();
					}
					for (int i = 0; i < srcLocalItemArray.Length; i++)
					{
						SymphonyMain.TransferThreads.QueueUpload(srcLocalItemArray[i], dest, destName, srcLocalItemArray.Length > 1);
					}
				}

				if (srcDirNode != null)
				{
					autoBCOverwrite = false;
					string	topLevelPath	=	srcDirNode.GetRealPath();
					// A null path (non-file-system node) uploads nothing.
					if (topLevelPath != null)
					{
						fsobj	=	new DirectoryInfo(topLevelPath);
						LocalItem	item	=	new LocalItem(fsobj, -1);

						if (pref.GetBool(PrefStrings.NotifyTransfer))
						{
							transferFrm.Text	=	"Uploading...";
							transferFrm.Show();
						}
						SymphonyMain.TransferThreads.QueueUpload(item, dest, destName, false);
					}
				}

				if (srcFolder != null)
				{
					symphonyStatusBar.StartAction("Moving folder");
					string	srcId	=	srcFolder._id;
					// The server move needs both the source and the old parent id, so the parent
					// is read before the node is moved.
					TreeFolder	origParent	=	(TreeFolder)srcFolder.Parent;
					string	origParentId	=	origParent._id;
					ConnectionStatus serverStatus = con.BC_MoveItems(new string[1]{srcId}, origParentId, dest);
					if (!ContinueFunc(serverStatus, "Can't move item"))
					{
						symphonyStatusBar.StopAction();
						return;
					}

					BCItem	bcItemToDel	=	null;
					for (int i = 0; i < origParent._BCItems.Count; i++)
					{
						BCItem	bci	=	(BCItem)(origParent._BCItems[i]);

						// A folder may have no matching BCItem in its parent. In that case only
						// the tree node moves, and the list is not rebuilt.
						if (srcId.Equals(bci._id))
						{
							bcItemToDel	=	bci;
							break;
						}
					}
					origParent.Nodes.Remove(srcFolder);
					destFolder.Nodes.Add(srcFolder);
					// check if it had a corresponding BCItem
					if (bcItemToDel != null)
					{
						origParent._BCItems.Remove(bcItemToDel);
						destFolder._BCItems.Add(bcItemToDel);
						getRemoteDirectoryItems();
					}
				}
			}
			finally
			{
				this.Cursor	=	Cursors.Default;
				symphonyStatusBar.StopAction();
			}
		}

		private void UpdateQuotas(object sender, System.EventArgs e)
		{
			quotaInfo	=	(QuotaInfo) sender;
			this.statusBar1.Refresh();
			this.albumPanel1.statusAlbum.Refresh();
		}

		private void MainFormClosed(object sender, System.EventArgs e)
		{
			SymphonyMain.Exit();
		}


		private void remoteListViewSelectedIndexChanged(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			int	numItemsSelected;
			numItemsSelected	=	this.remoteListView.SelectedItems.Count;

			if (numItemsSelected == 0)
			{
				this.statusBar1.Panels[0].Text	=	string.Format("{0} item(s)", remoteListView.Items.Count);
				return;
			}
			long		totalSize;
			// The total comes from whichever list has focus. A zero total shows only the count,
			// for example "3 item(s) selected".
			totalSize	=	totalSelectedSize()	;
			if (totalSize > 0)
			{
				this.statusBar1.Panels[0].Text	=	string.Format("{0} item(s) selected. Total size: {1}",
					numItemsSelected,
					SF_utils.FileSizeToString(totalSize));
				return;
			}
			this.statusBar1.Panels[0].Text	=	string.Format("{0} item(s) selected", numItemsSelected);
		}
		private void localListViewSelectedIndexChanged(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			int	numItemsSelected;
			numItemsSelected	=	this.localListView.SelectedItems.Count;

			if (numItemsSelected == 0)
			{
				this.statusBar1.Panels[2].Text	=	string.Format("{0} item(s)", localListView.Items.Count);
				return;
			}
			long		totalSize;
			totalSize	=	totalSelectedSize()	;
			if (totalSize > 0)
			{
				this.statusBar1.Panels[2].Text	=	string.Format("{0} item(s) selected. Total size: {1}",
					numItemsSelected,
					SF_utils.FileSizeToString(totalSize));
				return;
			}
			this.statusBar1.Panels[2].Text	=	string.Format("{0} item(s) selected", numItemsSelected);
		}

		public long totalSelectedSize()
		{
			long		size	=	0;

			if (remoteListView .Focused)
			{
				for (int i = 0; i < remoteListView.SelectedItems.Count; i++)
				{
					size	+=	((BCItem)remoteListView.SelectedItems[i])._size;
				}
			}
			else if (localListView.Focused)
			{
				for (int i = 0; i < localListView.SelectedItems.Count; i++)
				{
					size	+=	((LocalItem)localListView.SelectedItems[i])._size;
				}
			}
			return size;
		}

		/// <summary>
		/// Fills the local list with the node's subfolders first, then its files.
		/// </summary>
		private void ReadLocalDirectoryItems(DirectoryNode node)
		{
			localListView.BeginUpdate();
			// save lists state to allow us to modify lists
			SortOrder		sortOrder		= this.localListView.Sorting;
			// The caller's sort settings are saved and restored in the finally block, so sorting
			// is off only while items are added.
			IComparer		comparer		= this.localListView.ListViewItemSorter;	

			try
			{
				this.localListView.Items.Clear();
				this.largeIconsList.Images.Clear();
				this.smallIconsList.Images.Clear();

				// set unsorted mode — we don't want any processing
				// while adding items
				this.localListView.Sorting = SortOrder.None;
				this.localListView.ListViewItemSorter = null;

				if (node == null)
				{
					return;
				}

				// A node with fewer than two children is reread first, so its subfolders are
				// current.
				if (node.Nodes.Count < 2)// assume that only if we are looking at a vault contents
				{						// that we have only the dummy directory
					localTreeView.rereadNode(node);
				}

				bool		done;
				done = false;

				Shell32.FolderItem	srcFolder	=	(Shell32.FolderItem)	node.Tag;

				while (!done)
				{
					try
					{
						foreach(TreeNode	tn	in	node.Nodes)
						{
							Shell32.FolderItem	item	=	(Shell32.FolderItem)	tn.Tag;
							// Icons are added to both image lists in the same order. This keeps
							// Count-1 a valid index into both the small and the large list.
							this.smallIconsList.Images.Add(ExtractIcons.GetIcon(item.Path, false, true));
							this.largeIconsList.Images.Add(ExtractIcons.GetIcon(item.Path, false, false));
							LocalItem	lItem	=	new LocalItem(item,
									this.smallIconsList.Images.Count-1);
							lItem.Tag	=	tn;
							this.localListView.Items.Add(lItem);
						}
						done = true;
					}
					catch (Exception)
					{		
						// local fs components are not updated when they are added,
						// so we have to reread the parent directory
						if (node.Parent != null)
						{
							node	=	(DirectoryNode)node.Parent;
							node.Collapse();
							localTreeView.rereadNode(node);
							return;
						}
						throw;
					}
				}
		
				// Non-file-system nodes, such as virtual shell folders, show subfolders only.
				if (!srcFolder.IsFileSystem)
				{
					if (localListView.View == View.Details)
					{
						UpdateLocalListDetails();
					}
					localListView.Sorting = sortOrder;
					localListView.ListViewItemSorter = comparer;
					return;
				}

				// check for files
				DirectoryInfo	dInfo	=	null;
				FileInfo[]		files	=	null;

				try
				{
					dInfo	=	new DirectoryInfo(srcFolder.Path);
					files	=	dInfo.GetFiles();
				}
				catch
				{
					// If the directory cannot be read, only the subfolders are shown. The finally
					// block still restores sorting.
					return;	// bail if this fails
				}

				for (int i = 0; i < files.Length; i++)
				{
					// add file name and icon
					this.smallIconsList.Images.Add(ExtractIcons.GetIcon(files[i].FullName, false, true));
					this.largeIconsList.Images.Add(ExtractIcons.GetIcon(files[i].FullName, false, false));
					this.localListView.Items.Add(new LocalItem(files[i],
						this.smallIconsList.Images.Count-1));
				}
				if (localListView.View == View.Details)
				{
					UpdateLocalListDetails();
				}
			}
			finally
			{
				this.localListView.Sorting = sortOrder;
				this.localListView.ListViewItemSorter	=	comparer;
				this.localListView.EndUpdate();
				this.localListView.Refresh();
			}
		}
		
		/// <summary>
		/// For the remote directory
		/// </summary>
		private void getRemoteDirectoryItems()
		{
			// get current directory contents
			try
			{
				// Nothing is shown until a session exists and a folder is current.
				if (con.sid == null || con.username == null || currentFolder == null)
				{
					return;
				}

				// save lists state to allow us to modify lists
				SortOrder		sortOrder		= this.remoteListView.Sorting;
				IComparer		comparer		= this.remoteListView.ListViewItemSorter;	

				// set unsorted mode — we don't want any processing
				// while adding items
				this.remoteListView.Sorting = SortOrder.None;
				this.remoteListView.ListViewItemSorter = null;
				this.remoteListView.BeginUpdate();
				this.remoteListView.Items.Clear();

				SymphonyMain.RemoteImages.EnsureExistence();
				// The list items are the same BCItem objects held in currentFolder._BCItems, so
				// edits to either are shared.
				foreach (ListViewItem	item in currentFolder._BCItems)
				{
					this.remoteListView.Items.Add(item);
				}
			
				BCItem item2;
				for (int i=0; i<this.remoteListView.Items.Count; i++)
				{
					item2	=	(BCItem)this.remoteListView.Items[i];
					
					if (item2._itemType == BCItemType.BCFolderType)
					{
						// Image 0 is the folder icon. File icons are looked up by name.
						item2.ImageIndex	=	0;
					}
					else
					{
						item2.ImageIndex	=	SymphonyMain.RemoteImages.GetImageIndex(item2._name);
					}
				}
				this.remoteListView.EndUpdate();
			
				// Id "0" is the root folder.
				if (currentFolder._id.Equals("0"))
				{
					lbCurDir.Text	=	"Directory: Top Level";
				}
				else
				{
				// display selected folder
					lbCurDir.Text = "Directory: " + currentFolder._name;		
				}
				this.statusBar1.Panels[0].Text = string.Format("{0} items", remoteListView.Items.Count);

				if (this.remoteListView.View == View.Details)
				{
					UpdateRemoteListDetails();
				}
				// bring to original, in every view, so a sort made in Details outlasts a reload
				this.remoteListView.ListViewItemSorter = comparer;
				this.remoteListView.Sorting = sortOrder;

			}
			catch (System.Exception es)
			{
				MessageBox.Show(es.Message, "Problems reading remote directory", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// read all folders to keep track of last time stamp in
		/// order to check for changes.
		/// </summary>
		private bool readTreeStructure() 
		{
			if (con.sid == null || con.username == null)
			{
				return	false;
			}
			TreeFolder rootNode	=	new TreeFolder();

			ConnectionStatus	serverStatus;

			serverStatus = con.BC_BuildTree(rootNode, this.remoteFoldersIds);

			if (!ContinueFunc(serverStatus, "Can't read tree structure"))
			{
				return false;
			}
					
			remoteTreeView.BeginUpdate();
			remoteTreeView.Nodes.Clear();
			remoteTreeView.Nodes.Add(rootNode);
			remoteTreeView.ExpandAll();
			remoteTreeView.EndUpdate();
			remoteTreeView.Refresh();
			return true;
		}

		public static void WriteLog(string msg)
		{
		}

		#region functions that emulate UI activity

		/// <summary>
		/// Index 0 selects large icons, 1 selects list and 2 selects details. Other values are
		/// ignored.
		/// </summary>
		public void SetDefaultRemoteView(int index)
		{
			switch (index)
			{
				case 0:
					MnuRemoteViewChildClick(this.mnuRemoteViewLarge, null);
					break;
				case 1:
					MnuRemoteViewChildClick(this.mnuRemoteViewList, null);
					break;
				case 2:
					MnuRemoteViewChildClick(this.mnuRemoteViewDetails, null);
					break;
				default:
					break;
			}
		}

		public void SetDefaultLocalView(int index)
		{
			switch (index)
			{
				case 0:
					MnuLocalViewChildClick(this.mnuLocalViewLarge, null);
					break;
				case 1:
					MnuLocalViewChildClick(this.mnuLocalViewList, null);
					break;
				case 2:
					MnuLocalViewChildClick(this.mnuLocalViewDetails, null);
					break;
				default:
					break;
			}
		}

		public void SetMaxWindowState(bool show)
		{
			if (show)
			{
				this.WindowState	=	FormWindowState.Maximized;
			}
			else
			{
				int x,y;

				// The saved size and position apply only when not maximized.
				x	=	pref.GetInt(PrefStrings.XSize);
				y	=	pref.GetInt(PrefStrings.YSize);

				this.Size	=	new Size(x,y);

				x	=	pref.GetInt(PrefStrings.XLocation);
				y	=	pref.GetInt(PrefStrings.YLocation);

				this.Location	=	new Point(x, y);

				this.WindowState	=	FormWindowState.Normal;
			}
		}

		/// <summary>
		/// Deletes from whichever remote control last had focus. The server call comes first, and
		/// the local model is updated only if the server accepts.
		/// </summary>
		private void RemoteDelete()
		{
			try
			{
				int					numObj			= 0;
				string				title			= null;
				string				prompt			= null;
				string				toBeDeletedId	= null;
				string				containerId		= null;
				bool				isFolderType	= false;

				this.Cursor				=	Cursors.WaitCursor;

				if	(lastFocused == FocusControls.RemoteList)
				{
					numObj	=	remoteListView.SelectedItems.Count;
				}
				else if (lastFocused == FocusControls.RemoteTree)
				{
					// make sure it's not the root directory
					if ((remoteTreeView.SelectedNode == null)	||
						(remoteTreeView.SelectedNode.Parent == null))
					{
						numObj	=	0;
					}
					else
					{
						numObj	=	1;
						isFolderType	=	true;
					}
				}
				else
				{
					Cursor	=	Cursors.Default;
					return;
				}
				if (numObj == 0)
				{
					Cursor	=	Cursors.Default;
					return;
				}
		
				if (numObj > 1)
				{
					symphonyStatusBar.StartAction("Deleting from briefcase");
					// The selected items are taken before the question, so a list re-read by the
					// refresh timer meanwhile does not change them.
					ListViewItem[]	selItems	=	new ListViewItem[numObj];
					remoteListView.SelectedItems.CopyTo(selItems, 0);
					title	=	"Confirm Multiple Remote File Delete";
					prompt	=	string.Format(
						"Are you sure you want to delete these {0} items from your Cylerex briefcase?",
						numObj);
					
					// confirm delete
					DialogResult		result	=	MessageBox.Show( prompt, title, 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					// check result
					if (result ==	DialogResult.Yes) 
					{
						string[]			itemIds;

						itemIds	=	new string[numObj];
						for (int i = 0; i < numObj; i++)
						{
							itemIds[i]	=	((BCItem)selItems[i])._id;
						}

						ConnectionStatus	serverStatus;
						serverStatus = con.BC_DeleteItems(itemIds, currentFolder._id);
						if (!ContinueFunc(serverStatus, "Can't delete item(s)"))
						{
							symphonyStatusBar.StopAction();							
							this.Cursor				=	Cursors.Default;
							return;
						}
						
						// Rows taken before a re-read of the briefcase are no longer in the list:
						// the briefcase is then read again, so that the deleted items and their
						// folders go from the list and the tree.
						bool		reread	=	selItems[0].ListView == null;
						for (int i = 0; i < numObj; i++)
						{
							BCItem		currentBCItem	=	(BCItem)(selItems[i]);
							currentFolder._BCItems.Remove(currentBCItem);
							if (currentBCItem._itemType == BCItemType.BCFolderType)
							{
								TreeFolder	rem	=	currentBCItem.ThisFolder;
								if (rem == null)
								{
									rem = FindFolderNode(currentBCItem._id, currentFolder);
								}
								currentFolder.Nodes.Remove(rem);
								this.remoteFoldersIds.Remove(currentBCItem._id);
							}
						}
						
						getRemoteDirectoryItems();
						if (reread)
							RefreshRemote();
					}
				}
				else
				{
				// Get the name of the object to be deleted
					symphonyStatusBar.StartAction("Deleting from briefcase");
					string				itemName;
					TreeFolder			toBeDeletedFolder	=	null;

					TreeFolder				container;
					BCItem					testItem;
					BCItem					itemToDel	=	null;

					if (isFolderType)
					{
						toBeDeletedFolder	=	(TreeFolder)remoteTreeView.SelectedNode;
						toBeDeletedId	=	toBeDeletedFolder._id;
						container		=	(TreeFolder)remoteTreeView.SelectedNode.Parent;
						containerId		=	container._id;

						itemName	=	((TreeFolder)remoteTreeView.SelectedNode)._name;
						// A folder chosen in the tree may have a list item in its parent. That
						// item is removed too, so the parent's list stays in step.
						for (int i = 0; i < container._BCItems.Count; i++)
						{
							testItem	=	(BCItem)container._BCItems[i];
							if (toBeDeletedId.Equals(testItem._id))
							{
								itemToDel	=	testItem;
								break;
							}
						}
					}
					else
					{
						itemToDel		=	(BCItem)remoteListView.SelectedItems[0];
						toBeDeletedId	=	itemToDel._id;
						if (itemToDel._itemType == BCItemType.BCFolderType)
						{
							toBeDeletedFolder	=	itemToDel.ThisFolder;
							if (toBeDeletedFolder == null)
							{
								toBeDeletedFolder	=	FindFolderNode(itemToDel._id, currentFolder);
							}
						}
						container		=	currentFolder;
						containerId		=	container._id;
										
						itemName	=	((BCItem)this.remoteListView.SelectedItems[0])._name;
					}

					if ((isFolderType) || 
						(((BCItem)this.remoteListView.SelectedItems[0])._itemType == BCItemType.BCFolderType))
					{
						title	=	"Confirm Remote Folder Delete";
						prompt	=	string.Format(
							"Are you sure you want to remove the folder '{0}'\nand all its contents from your Cylerex briefcase?",
							itemName);
					}
					else
					{
						title	=	"Confirm Remote File Delete";
						prompt	=	string.Format(
							"Are you sure you want to delete '{0}' from your Cylerex briefcase?",
							itemName);
					}
					// confirm delete
					DialogResult		result	=	MessageBox.Show( prompt, title, 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					// check result
					if (result ==	DialogResult.Yes) 
					{
						ConnectionStatus	serverStatus;
						serverStatus = con.BC_DeleteItems(new string[1]{toBeDeletedId}, containerId);
						if (!ContinueFunc(serverStatus, "Can't delete item"))
						{
							symphonyStatusBar.StopAction();
							this.Cursor				=	Cursors.Default;
							return;
						}
						// A row or node taken before a re-read of the briefcase is no longer in
						// the list or the tree: the briefcase is then read again, so that the
						// deleted item goes from both.
						bool		reread	=	isFolderType ? toBeDeletedFolder.TreeView == null : itemToDel.ListView == null;
						if (toBeDeletedFolder != null)
						{
							container.Nodes.Remove(toBeDeletedFolder);
							this.remoteFoldersIds.Remove(toBeDeletedId);
						}
						if (isFolderType)
						{
							// The deleted folder may have been the one on display, so the view
							// moves to its container (after the removal, which can clear the
							// tree's selection and with it currentFolder).
							currentFolder	=	FindFolderNodeInTree(containerId);
							remoteTreeView.SelectedNode	=	currentFolder;
						}
						
						if (itemToDel != null)
						{
							container._BCItems.Remove(itemToDel);
							getRemoteDirectoryItems();
						}
						if (reread)
							RefreshRemote();
					}
				}
			}
			finally
			{
				this.Cursor	=	Cursors.Default;
				symphonyStatusBar.StopAction();
			}
		}

		/// <summary>
		/// Deletes files from the local disk. This cannot be undone from the app.
		/// </summary>
		private void LocalDelete()
		{
			if ((lastFocused != FocusControls.LocalList) &&
				(lastFocused != FocusControls.LocalTree))
			{
				return;
			}
			
			int					numObj			= 0;
			string				title			= null;
			string				prompt			= null;
			bool				isFolderType	= false;

			this.Cursor		=	Cursors.WaitCursor;

			if (lastFocused == FocusControls.LocalList)
			{
				numObj	=	localListView.SelectedItems.Count;
			}
			else if (lastFocused == FocusControls.LocalTree)
			{
				// make sure it's a valid file system object
				// if we are sitting back in the listview the treeview doesn't get a chance
				// to highlight the proper stuff. so there could be a mixup in what has focus
				if ((this.localTreeView.SelectedNode == null)	||
					(this.localTreeView.SelectedNode.Parent == null) ||
					(!((Shell32.FolderItem)localTreeView.SelectedNode.Tag).IsFileSystem))
				{
					numObj	=	0;
				}
				else
				{
					numObj			=	1;
					isFolderType	=	true;
				}
			}
			else
			{
				return;
			}
			if (numObj == 0)
			{
				Cursor	=	Cursors.Default;
				return;
			}
		
			if (numObj > 1)
			{
				symphonyStatusBar.StartAction("Deleting files");
				// Deleting multiple items
				// The selected items are taken before the question, so a list re-read by the
				// refresh timer meanwhile does not change them.
				LocalItem[]		selItems	=	new LocalItem[numObj];
				localListView.SelectedItems.CopyTo(selItems, 0);

				title		=	"Confirm Multiple Local File Delete";
				prompt		=	string.Format(
					"Are you sure you want to permanently delete \nthese {0} items from your local computer?",
					numObj);
					
				// confirm delete
				DialogResult		result	=	MessageBox.Show( prompt, title, 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			
				// check result
				if (result ==	DialogResult.Yes) 
				{
					// Rows taken before a re-read of the list are no longer in it: the list is
					// then read again, so that the deleted items' rows go.
					bool		reread	=	selItems[0].ListView == null;
					// The "up" entry, and an item Delete refuses such as a file-system root,
					// keep their rows.
					foreach (LocalItem item in selItems)
					{
						if (item._itemType == LocalItemType.LocalParentFolderType || !item.Delete())
						{
							continue;
						}
						item.Remove();
						// A deleted folder also has its node removed from the local tree.
						if ((item._itemType == LocalItemType.LocalFolderType) && (item.Tag != null))
						{
							((TreeNode)item.Tag).Remove();
						}
					}
					if (reread)
						RefreshLocal();
				}
			}
			else
			{
				// Deleting only a single item
				string			itemName;
				// The selected item is taken before the question, so a list re-read by the
				// refresh timer meanwhile does not change it.
				LocalItem		selItem	=	null;
				if (isFolderType)
				{
					itemName		=	this.localTreeView.SelectedNode.Text;
				}
				else
				{
					selItem			=	(LocalItem)this.localListView.SelectedItems[0];
					itemName		=	selItem.Text;
				}
				if ((isFolderType) ||
					(selItem._itemType == LocalItemType.LocalFolderType))
				{
					symphonyStatusBar.StartAction("Deleting folder");
					title	=	"Confirm Local Folder Delete";
					prompt	=	string.Format(
						"Are you sure you want to permanently delete the folder '{0}'\nand all its contents from your local computer?",
						itemName);
				}
				else
				{
					symphonyStatusBar.StartAction("Deleting file");
					title	=	"Confirm Local File Delete";
					prompt	=	string.Format(
						"Are you sure you want to permanently delete '{0}' from your local computer?",
						itemName);
				}
				// confirm delete
				DialogResult		result	=	MessageBox.Show( prompt, title, 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			
				// check result
				if (result ==	DialogResult.Yes) 
				{
					if (isFolderType)
					{
						string				dirname;
						dirname	=	((DirectoryNode)localTreeView.SelectedNode).GetRealPath();
						DirectoryInfo		info;
						info	=	new DirectoryInfo(dirname);
						
						LocalItem			item;
						item	=	new LocalItem(info, localTreeView.SelectedNode.ImageIndex);

						TreeNode	node	=	localTreeView.SelectedNode;
						try
						{
							// A file-system root, which Delete refuses, keeps its node.
							if (item.Delete())
								node.Remove();
						}
						catch
						{	// it may fail if it tries to remove the root node
						}
					}
					else
					{
						LocalItem		item;
						item	=	selItem;
						// A row taken before a re-read of the list is no longer in it: the list is
						// then read again, so that the deleted item's row goes.
						bool			reread	=	item.ListView == null;
						// A file-system root, which Delete refuses, keeps its row.
						if (item.Delete())
							item.Remove();
						if ((item._itemType == LocalItemType.LocalFolderType) && (item.Tag != null))
						{
							((TreeNode)item.Tag).Remove();
						}
						if (reread)
							RefreshLocal();
					}
				}
				else
				{
					symphonyStatusBar.StopAction();
					Cursor	=	Cursors.Default;
					return;
				}
			}
			if (isFolderType)
			{
				// Rereads the newly selected tree node after a folder is removed.
				this.localTreeView.rereadNode(localTreeView.SelectedNode);
			}

			symphonyStatusBar.StopAction();
			Cursor	=	Cursors.Default;
		}

		private void remoteListViewDoubleClick(object sender, System.EventArgs e) 
		{
			SymphonyMain.DebugWindow.AddDebug("double");
			TimerTimeoutRestart();
			int			numSelected	=	remoteListView.SelectedItems.Count;

			// At this point if there is a double click it is for a folder since that is
			// where remote and local drilldown occurs
			
			// find the TreeFolder matching the list item ID
			if (numSelected == 1)
			{
				BCItem		item	=	(BCItem)(remoteListView.SelectedItems[0]);
				if (item._itemType != BCItemType.BCFolderType)
				{
					// files are not opened on double click
					Cursor	=	Cursors.Default;
					return;
				}
				else
				{
					TreeFolder		tf;
					string			destId	=	item._id;
					// Only direct children of currentFolder are searched, since double-click
					// drills down one level.
					for (	tf = (TreeFolder)currentFolder.FirstNode;
						(tf != null) && (!tf._id.Equals(destId));
						tf = (TreeFolder)tf.NextNode)
					{
					}
					// linear search, these lists are smallish
					if (tf	==	null)
					{
						this.Cursor	=	Cursors.Default;
						return;
					}
					currentFolder	=	tf;
					this.remoteTreeView.SelectedNode	=	currentFolder;
					this.mnuUp.Enabled = true;
					getRemoteDirectoryItems();
				}
			}
			this.Cursor	=	Cursors.Default;
		}

		private void BtHomeClick(object sender, System.EventArgs e) 
		{
			TimerTimeoutRestart();
			this.Cursor = Cursors.WaitCursor;
			// Changing SelectedNode raises remoteTreeViewAfterSelect, which reloads the list. Home
			// and Up therefore do not reload it themselves.
			currentFolder	=	(TreeFolder)this.remoteTreeView.Nodes[0];

			this.remoteTreeView.SelectedNode	=	currentFolder;
			this.Cursor = Cursors.Default;
		}
		private void BtUpClick(object sender, System.EventArgs e) 
		{
			TimerTimeoutRestart();
			// The root has no parent, so Up at the top level does nothing.
			if (currentFolder.Parent != null)
			{
				this.Cursor = Cursors.WaitCursor;
				currentFolder = (TreeFolder)currentFolder.Parent;
				this.remoteTreeView.SelectedNode	=	currentFolder;
			}
			this.Cursor = Cursors.Default;
		}

		private void remoteTreeViewAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) 
		{
			TimerTimeoutRestart();
			currentFolder	=	(TreeFolder)remoteTreeView.SelectedNode;
			getRemoteDirectoryItems();
			remoteListView.Refresh();
		}

		#endregion
	}
}
