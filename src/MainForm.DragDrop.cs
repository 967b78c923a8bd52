/*
 * Moves files and folders between the local computer and the remote briefcase, through the toolbar
 * buttons and through drag and drop among four views: the local tree and list and the remote tree
 * and list. Uploads and downloads are not done here; each chosen item is handed to
 * SymphonyMain.TransferThreads with a target folder id or local path. Drag sources put typed
 * arrays (BCItem[], LocalItem[]) or single nodes (TreeFolder, DirectoryNode) into the drag data,
 * keyed by the type's name string, and each drop handler tries those keys to pick the action.
 * While dragging over a tree, the hovered node is selected as a highlight with the AfterSelect
 * handler detached, and the earlier selection is kept in a prev node field with a kept flag so it
 * can be restored. Signing out stops timers, saves preferences and stops worker threads before the
 * connection's session is ended and its sid cleared.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Shell32;

namespace elritor
{
    public partial class MainForm : System.Windows.Forms.Form
    {
		// Event Handlers
		private void BtUploadClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			int itemsCount = 0;
			bool isFolder = false; //flag: are we uploading folders or files?
				// The source follows lastFocused: the local list gives all its selected rows,
				// otherwise the local tree's selected node counts as one folder unless there is no
				// selection, it is the root (no parent), or its FolderItem is not on the file
				// system, which gives zero items.
				if (lastFocused == FocusControls.LocalList) 
				{
					//Upload is from list of files
					itemsCount = localListView.SelectedItems.Count;
				} 
				else if (localTreeView.SelectedNode == null || localTreeView.SelectedNode.Parent == null
					|| !((FolderItem)localTreeView.SelectedNode.Tag).IsFileSystem) 
				{
					//Upload is from tree - and it's root of directory
					itemsCount = 0;
				} 
				else 
				{
					//Upload is from tree - one folder -> convert to list
					itemsCount = 1;
					isFolder = true;
				}

				// With nothing to upload the user is prompted and the method returns before any
				// dialog opens.
				if (itemsCount == 0)
				{
					MessageBox.Show("To upload, please select item(s) from your local computer.");
					this.Cursor = Cursors.Default;
					return;
				}
				LocalItem[] localItemList = new LocalItem[itemsCount];
			// The default upload folder only preselects a node in the remote folder picker; the
			// folder chosen there replaces it.
			string uploadFolderId = pref.GetString(PrefStrings.DefaultUploadFolderId);


			if (isFolder) 
			{
				DirectoryNode targetDirNode = (DirectoryNode)localTreeView.SelectedNode;
                // A tree folder is wrapped as a single LocalItem built from the node's real path,
                // the same way the remote drop handler wraps a dropped local folder.
                localItemList[0] = new LocalItem(new DirectoryInfo(targetDirNode.GetRealPath()), -1);
			} 
			else 
			{
				//filling array from list upload
				for (int i = 0; i < itemsCount; i++) 
				{
					// The cast assumes every row of localListView is a LocalItem.
					localItemList[i] = (LocalItem)localListView.SelectedItems[i];
				}
			}

			if (localItemList != null) 
			{
				// opening remote tree
				if (prefForm.remoteTreeClosed) 
				{
					// The picker form lives on prefForm and is rebuilt only after it has been
					// closed; otherwise the same instance is reused, refreshed by UpdateTree and
					// moved to the default folder before ShowDialog blocks.
					prefForm.remTree = new RemoteTreeForm(remoteTreeView, prefForm);
					prefForm.remoteTreeClosed = false;
				}
				prefForm.remTree.UpdateTree();
				prefForm.remTree.setNode(uploadFolderId);
				prefForm.remTree.ShowDialog();
				// Cancelling the picker queues nothing.
				if (prefForm.remTree.Cancelled) 
				{
					return;
				}
				uploadFolderId = prefForm.remTree.folderID;
				// Selecting the chosen folder in the remote tree lets its node's _name be read
				// below as the parent folder name sent with each upload.
				remoteTreeView.SelectedNode = FindFolderNodeInTree(uploadFolderId);
				if (pref.GetBool(PrefStrings.NotifyTransfer)) 
				{
				    transferFrm.Text = "Uploading...";
				    transferFrm.Show();
				}
				
				// autoBCOverwrite is cleared before each upload batch, here and in every upload
				// branch of the remote drop handler.
				autoBCOverwrite = false;
				for (int i = 0; i < localItemList.Length; i++) 
				{
				    string parentFolderName = ((TreeFolder)remoteTreeView.SelectedNode)._name;
				    // The last argument is true only when the batch has more than one item: two
				    // selected files pass true, a single tree folder passes false.
				    SymphonyMain.TransferThreads.QueueUpload(localItemList[i], uploadFolderId, parentFolderName, localItemList.Length > 1);
				}
			}
			this.Cursor = Cursors.Default;
		}

		private void BtDownloadClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			int itemsCount = 0;
			bool isFolder = false; //flag: are we downloading folders or files?
			// Downloads come from the remote list's selection, or from the remote tree's selected
			// node when the tree was focused last; any other focus, or the tree's root, leaves
			// itemsCount at 0.
			if (lastFocused == FocusControls.RemoteList) 
			{
				//Download from list - get itemsCount
				itemsCount = remoteListView.SelectedItems.Count;
			}
			else if (lastFocused == FocusControls.RemoteTree) 
			{
				//Download is from tree 
				if (remoteTreeView.SelectedNode == null || remoteTreeView.SelectedNode.Parent == null) 
				{
					//it is root
					itemsCount = 0;
				} 
				else 
				{
					//Download is from tree - one folder -> convert to list
					itemsCount = 1;
					isFolder = true;
				}
			}

			// There is no return here; the itemsCount > 0 check below skips the download.
			if (itemsCount == 0) 
			{
				MessageBox.Show("To download, please select item(s) from your briefcase.");
				this.Cursor = Cursors.Default;
			}
			// Download 
			if (itemsCount > 0) 
			{
				this.Cursor = Cursors.WaitCursor;
				// The selected items are taken before the folder dialog opens, so a list re-read
				// by the refresh timer meanwhile does not change them.
				ListViewItem[] selItems = new ListViewItem[remoteListView.SelectedItems.Count];
				remoteListView.SelectedItems.CopyTo(selItems, 0);
				//Get Target Folder
				string targetFolderName = pref.GetString(PrefStrings.DefaultDownloadFolderPath);
				folderBrowserDialog.Description = "Select a target folder for download at local computer:";
				folderBrowserDialog.SelectedPath = targetFolderName;
				// The dialog starts at the default download folder; cancelling restores the cursor
				// and queues nothing.
				DialogResult retDialog = folderBrowserDialog.ShowDialog();
				if (retDialog==DialogResult.Cancel) 
				{
					this.Cursor = Cursors.Default;
					return;
				}
				targetFolderName = folderBrowserDialog.SelectedPath;
				if (pref.GetBool(PrefStrings.NotifyTransfer)) 
				{
				    transferFrm.Text = "Downloading...";
				    transferFrm.Show();
				}

				BCItem bcItem;
				if (isFolder) 
				{
                    // A tree folder is downloaded as one BCItem, with its parent node's id as the
                    // source folder; the root was already excluded when itemsCount was set, so
                    // Parent is present.
                    bcItem = new BCItem((TreeFolder)remoteTreeView.SelectedNode);
                    string parentFolderId = ((TreeFolder)remoteTreeView.SelectedNode.Parent)._id;
                    SymphonyMain.TransferThreads.QueueDownload(bcItem, parentFolderId, targetFolderName);
                } 
				else 
				{
					//filling array from list download
					for (int i = 0; i < itemsCount; i++) 
					{
						// Each list item is queued with currentFolder._id as its source folder,
						// the same folder the remote drop handler treats as the list's source.
						bcItem = (BCItem)selItems[i];
					    SymphonyMain.TransferThreads.QueueDownload(bcItem, currentFolder._id, targetFolderName);
					}
				}
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Performs the sign-out steps of SignOut without asking about unfinished transfers and
		/// without stopping the album thumbnails thread; a failing SignOut call is shown in a
		/// message box.
		/// </summary>
		private void ForceSignOut() 
		{
            StopTimers();
			// Timers are stopped before this check, so they end even when there is no session.
			if (con.sid==null)
				return;

			this.Cursor = Cursors.WaitCursor;
			if (popupFrm.Visible)
				popupFrm.Disappear();
            SavePrefs();
			symphonyStatusBar.StartAction("Signing out");
			
            SymphonyMain.TransferThreads.StopThreads();
			
			try 
			{
				con.SignOut();
			} 
			catch (Exception e1) 
			{
				MessageBox.Show(e1.Message);
			}

			// The sid is cleared whether or not SignOut threw, so later sign-out calls see no
			// session and return at once.
			con.sid = null;

			this.Cursor = Cursors.Default;
			symphonyStatusBar.StopAction();
		}

        /// <summary>
        /// Writes view modes, window bounds and panel widths into pref and passes pref to
        /// con.SetPref; any exception inside is swallowed, and pref.Reset runs in both cases
        /// because it sits after the try.
        /// </summary>
        private void SavePrefs() 
		{
			try
			{
				symphonyStatusBar.StartAction("Saving your preferences");
				
				//SAVE CURRENT SETTINGS
				//save current drive views
				if (mnuRemoteViewLarge.Checked) {
					pref.SetInt(PrefStrings.BCaseDefaultRemoteView, (int)Constants.ElriTorViewTypes.VirtFolderViewLarge);
				}
				if (mnuRemoteViewList.Checked) {
					pref.SetInt(PrefStrings.BCaseDefaultRemoteView, (int)Constants.ElriTorViewTypes.VirtFolderViewSmall);
				}
				if (mnuRemoteViewDetails.Checked) {
					pref.SetInt(PrefStrings.BCaseDefaultRemoteView, (int)Constants.ElriTorViewTypes.VirtFolderViewDetails);
				}
				if (mnuLocalViewLarge.Checked) {
					pref.SetInt(PrefStrings.BCaseDefaultLocalView, (int)Constants.ElriTorViewTypes.VirtFolderViewLarge);
				}
				if (mnuLocalViewList.Checked) {
					pref.SetInt(PrefStrings.BCaseDefaultLocalView, (int)Constants.ElriTorViewTypes.VirtFolderViewSmall);
				}
				if (mnuLocalViewDetails.Checked) {
					pref.SetInt(PrefStrings.BCaseDefaultLocalView, (int)Constants.ElriTorViewTypes.VirtFolderViewDetails);
				}
				
				//Main Window Size
				if (this.WindowState == System.Windows.Forms.FormWindowState.Normal) 
				{
					pref.SetInt(PrefStrings.XSize, this.Width);
					pref.SetInt(PrefStrings.YSize, this.Height);
					pref.SetInt(PrefStrings.XLocation, this.Location.X);
					pref.SetInt(PrefStrings.YLocation, this.Location.Y);
				}
				
				//Max window state
				bool isMaxWnd = this.WindowState == System.Windows.Forms.FormWindowState.Maximized;
				pref.SetBool(PrefStrings.MaxWindowState, isMaxWnd);

				pref.SetInt(PrefStrings.BCaseRemoteTreeWidth, remoteTreeView.Width);
				pref.SetInt(PrefStrings.BCaseRemoteListWidth, remoteListView.Width);
				pref.SetInt(PrefStrings.BCaseLocalTreeWidth, localTreeView.Width);
				pref.SetInt(PrefStrings.BCaseLocalListWidth, localListView.Width);

                albumPanel1.SetPrefs();

				con.SetPref(pref);
				symphonyStatusBar.StopAction();
			} 
			catch 
			{
			}
			pref.Reset();
		}

		// <summary>
		// returns true, if the user really chose to sign out
		// </summary>
		// <returns></returns>
		private bool SignOut() 
		{
			SymphonyMain.DebugWindow.AddDebug("signout 1");
			// Without a session there is nothing to end, and the caller may exit at once.
			if (con.sid == null) 
				return true;
			SymphonyMain.DebugWindow.AddDebug("signout 2");
            // Both transfer lists count active and waiting jobs; with 2 uploads and 0 downloads
            // the prompt reads "There are still 2 unfinished upload(s), " followed by the
            // question, with downloads placed before uploads when both exist.
            int activeUploads = transferListUploads.CountActiveAndWaiting(); 
            int activeDownloads = transferListDownloads.CountActiveAndWaiting();
            SymphonyMain.DebugWindow.AddDebug("signout 3");
			if (activeUploads > 0 || activeDownloads > 0) 
			{
				//there are unfinished tasks
				string upl = "";
				string down = "";
				if (activeUploads > 0) 
				{
					upl = System.String.Format("{0} unfinished upload(s), ", activeUploads);
				}
				if (activeDownloads > 0) 
				{
					down = System.String.Format("{0} unfinished download(s), ", activeDownloads);
				}
				string msg = System.String.Format("There are still {0}{1}\nAre you sure you want to signout?", 
					down, upl  );
				DialogResult res = MessageBox.Show(msg, "SignOut confirmation", MessageBoxButtons.YesNo, 
					MessageBoxIcon.Warning);
				// Answering No returns false with the session, timers and transfers untouched, so
				// BtSignoutClick does not exit.
				if (res == DialogResult.No) return false;
			}

            SymphonyMain.DebugWindow.AddDebug("signout 4");
            // From here the order is: timers stop, the popup is hidden, preferences are saved
            // through con while the session is still held, the transfer and thumbnail threads
            // stop, and only then is the session ended.
            StopTimers();


            SymphonyMain.DebugWindow.AddDebug("signout 5");
			this.Cursor = Cursors.WaitCursor;
			if (popupFrm.Visible) 
				popupFrm.Disappear();
            SymphonyMain.DebugWindow.AddDebug("signout 6");
			
            SavePrefs();


            SymphonyMain.DebugWindow.AddDebug("signout 7");
			symphonyStatusBar.StartAction("Signing out");
            SymphonyMain.DebugWindow.AddDebug("signout 8");
            SymphonyMain.TransferThreads.StopThreads();
            SymphonyMain.DebugWindow.AddDebug("signout 9");
            SymphonyMain.AlbumThumbnailsThread.StopThread();
            SymphonyMain.DebugWindow.AddDebug("signout 10");

            try 
			{
				// Failures are ignored here, unlike ForceSignOut, which shows the message.
				con.SignOut();
			} 
			catch 
			{
				//can't siqnout, it doesn't matter, we are closing app
			}
            SymphonyMain.DebugWindow.AddDebug("signout 11");
            con.sid = null;

			this.Cursor = Cursors.Default;
			symphonyStatusBar.StopAction();
            SymphonyMain.DebugWindow.AddDebug("signout 12");
			return true;
		}

		private void BtSignoutClick(object sender, System.EventArgs e)
		{
			// The application exits only when SignOut returns true, so declining the prompt keeps
			// it running.
			if (SignOut()) 
				SymphonyMain.Exit();
		}

		private void remoteListViewItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			//filling array from list "Remote"
			BCItem[] itemList = new BCItem[remoteListView.SelectedItems.Count];
			for (int i = 0; i < itemList.Length; i++) 
			{
				itemList[i] = (BCItem)remoteListView.SelectedItems[i];
			}
			// The selected rows travel as a BCItem[] keyed by that type's name, which the drop
			// handlers look up; DoDragDrop blocks until the drag ends, so EndListDrag runs after
			// any drop has been handled.
			remoteListView.DoDragDrop(itemList, DragDropEffects.Move 
				| DragDropEffects.Copy | DragDropEffects.Scroll);
			SF_utils.EndListDrag(remoteListView);
		}

		private void localTreeViewDragEnter(object sender, DragEventArgs e)
		{
			// Remote items or a remote folder entering the local tree mean a download (Copy),
			// local list items mean a move (Move), and other data is refused.
			localTreeView.Focus();

			//For Remote items drag
			object itemCont = e.Data.GetData(typeof(BCItem[]).ToString(), true);
			if (itemCont != null) 
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}
			//For local items drag
			itemCont = e.Data.GetData(typeof(LocalItem[]).ToString(), true);
			if (itemCont != null) 
			{
				// The selected node is recorded before DragOver starts moving the selection onto
				// hovered nodes; the drop handler rereads it as the folder the dragged items came
				// from.
				lastSelectedNode = (DirectoryNode)localTreeView.SelectedNode;
				e.Effect = DragDropEffects.Move;
				return;
			}
			//For remote folders drag
			itemCont = e.Data.GetData(typeof(TreeFolder).ToString(), true);
			if (itemCont != null) 
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}

			//Disable for other things
			e.Effect = DragDropEffects.None;
		}

		private void localTreeViewDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TimerTimeoutRestart();
            LocalTreeViewDragLeave(sender, e);
			// All four formats are read up front, and the branches below act on the first match in
			// this order: remote items or folder, local list items, local tree folder.
			BCItem[] itemListBCase = (BCItem[])e.Data.GetData(typeof(BCItem[]).ToString(), true);
            TreeFolder selectedTreeFolder = (TreeFolder)e.Data.GetData(typeof(TreeFolder).ToString(), true);
			LocalItem[] itemListLocal = (LocalItem[])e.Data.GetData(typeof(LocalItem[]).ToString(), true);
			DirectoryNode selectedDirectoryNode = (DirectoryNode)e.Data.GetData(typeof(DirectoryNode).ToString(), true);
			Point curPoint = localTreeView.PointToClient(new Point(e.X, e.Y));
			TreeNode targetNode = localTreeView.GetNodeAt(curPoint.X, curPoint.Y);
			// targetFolder stays null over empty space, and the check below returns before it is
			// read.
			FolderItem targetFolder = targetNode == null ? null : (FolderItem)targetNode.Tag;
			string prevPath = localTreeView.SelectedNode.FullPath;

			//1. "Downloading" from Briefcase
			if (targetNode == null || !targetFolder.IsFileSystem) return;
			
			this.Cursor = Cursors.WaitCursor;

			DirectoryInfo selectedDirInfo = null;

			// Moves build the destination as the target path, a backslash and the item's name:
			// dropping report.txt on C:\Docs moves it to C:\Docs\report.txt.
			string targetFullPath = targetFolder.Path;

			if (itemListBCase != null || selectedTreeFolder != null) 
			{

				if (itemListBCase != null) 
				{
				    string toPath = targetFullPath;
				    if (pref.GetBool(PrefStrings.NotifyTransfer)) 
				    {
				        transferFrm.Text = "Downloading...";
				        transferFrm.Show();
				    }
				    for (int i = 0; i < itemListBCase.Length; i++) 
				    {
					    // List items are downloaded with currentFolder._id as their source, as in
					    // the Download button.
					    SymphonyMain.TransferThreads.QueueDownload(itemListBCase[i], currentFolder._id, toPath);
				    }
				} 
				else if (selectedTreeFolder != null) 
				{

					BCItem folderItem = new BCItem(selectedTreeFolder);

				    string toPath = targetFullPath;
				    if (pref.GetBool(PrefStrings.NotifyTransfer)) {
				        transferFrm.Text = "Downloading...";
				        transferFrm.Show();
				    }
				    // A remote tree folder is downloaded with its parent's id;
				    // remoteTreeViewItemDrag never starts a drag for the root, so Parent is
				    // present.
				    SymphonyMain.TransferThreads.QueueDownload(folderItem, ((TreeFolder)selectedTreeFolder.Parent)._id, toPath);

				}

				this.Cursor = Cursors.Default;
				return;
			}

			//2. Moving on Local File System (move to Windows folder or to Briecase folder)
            //we are assuming that this move is not to the Briefcase, and we don't
            //support moving to Briefcase currently

			if (itemListLocal != null) 
			{
				for (int i = 0; i < itemListLocal.Length; i++) 
				{
					// A move the file system refuses (the name is taken there, or the item is in
					// use) is reported and the rest are still moved.
					try
					{
						if (itemListLocal[i]._itemType == LocalItemType.LocalFolderType) 
						{
							// Items that are neither folders nor files, such as the parent-folder
							// entry, match neither branch and are left alone.
							itemListLocal[i]._dirInfo.MoveTo(System.String.Format("{0}\\{1}", targetFolder.Path, itemListLocal[i]._dirInfo.Name));
						}
						else if (itemListLocal[i]._itemType == LocalItemType.LocalFileType) 
						{
							itemListLocal[i]._fileInfo.MoveTo(System.String.Format("{0}\\{1}", targetFolder.Path, itemListLocal[i]._fileInfo.Name));
						}
					}
					catch (Exception exceptionIO)
					{
						MessageBox.Show(exceptionIO.Message, "Can't move item", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				// The source folder is always reread, and the target only when it is a different
				// node, so a drop into the same folder reads it once.
				localTreeView.rereadNode(lastSelectedNode);
				if (!lastSelectedNode.Equals(targetNode))
					localTreeView.rereadNode(targetNode);
				// Rereading nodes can change the selection, so the path selected before the drop
				// is selected again, and its list reloaded as the moved items may have left it.
				localTreeView.selectPath(prevPath);
				ReadLocalDirectoryItems((DirectoryNode)localTreeView.SelectedNode);
				
				this.Cursor = Cursors.Default;
				return;
			}

			if (selectedDirectoryNode != null) 
			{
				// A dragged local tree folder is moved under the target; if the move fails, the
				// error is shown and the nodes are still reread.
				selectedDirInfo = new DirectoryInfo(((FolderItem)selectedDirectoryNode.Tag).Path);

				try 
				{
                    selectedDirInfo.MoveTo(System.String.Format("{0}\\{1}", targetFolder.Path, selectedDirInfo.Name));
				} 
				catch (Exception exceptionIO) 
				{
					MessageBox.Show(exceptionIO.Message, "Can't move item", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				localTreeView.rereadNode(targetNode);
				// After the reread, whichever node is selected is reread too when it is not the
				// target.
				if (!localTreeView.SelectedNode.Equals(targetNode))
					localTreeView.rereadNode(localTreeView.SelectedNode);
				localTreeView.selectPath(prevPath);
				ReadLocalDirectoryItems((DirectoryNode)localTreeView.SelectedNode);
			}
			
			this.Cursor = Cursors.Default;
		}

		private void localTreeViewDragOver(object sender, DragEventArgs e)
		{
			// AfterSelect stays detached for the whole handler so that selecting hovered nodes as
			// a highlight loads no directory; every return path attaches it again.
			localTreeView.AfterSelect -= localAfterSelectHandler;
			e.Effect = DragDropEffects.None;

			// Later matches overwrite earlier ones, so the last present format decides the effect:
			// local list items give Move even if a file drop is also present.
			if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop, false)) 
            {
				e.Effect = DragDropEffects.Move;
			}

            if (e.Data.GetDataPresent(typeof(TreeFolder).ToString(), true)) {
                e.Effect = DragDropEffects.Copy;
			}


			if (e.Data.GetDataPresent(typeof(BCItem[]).ToString(), true)) 
			{
				e.Effect = DragDropEffects.Copy;
			}

			if (e.Data.GetDataPresent(typeof(LocalItem[]).ToString(), true)) 
			{
				e.Effect = DragDropEffects.Move;
			}

			if (e.Data.GetDataPresent(typeof(DirectoryNode).ToString(), true)) 
			{
				e.Effect = DragDropEffects.Move;
			}

			Point curPosition = localTreeView.PointToClient(new Point(e.X, e.Y));
			TreeNode curNode = localTreeView.GetNodeAt(curPosition.X, curPosition.Y);
			//we can't drop to empty body or when operation is disabled
			if (curNode == null) 
			{
				// Off any node, the selection saved at the first highlight is restored and the
				// flag cleared.
				if (prevLocalNodeIsKept) 
				{
					localTreeView.SelectedNode = prevLocalTreeNode;
					prevLocalNodeIsKept = false;
				}
				localTreeView.AfterSelect += localAfterSelectHandler;
				return;
			}
			//operation is disabled - nothing to highlight
			if (e.Effect == DragDropEffects.None) 
			{
				localTreeView.AfterSelect += localAfterSelectHandler;
				return;
			}

			//we should not drop to the same node...
			DirectoryNode itemCont = (DirectoryNode)e.Data.GetData(typeof(DirectoryNode).ToString(), true);
			// A tree folder dragged onto its own node (same FullPath) is refused; any other node
			// allows Move.
			if (itemCont != null && curNode != null && 
				!curNode.FullPath.Equals(itemCont.FullPath)) 
			{
				e.Effect = DragDropEffects.Move;
			}
			else if (itemCont != null)
			{
				e.Effect = DragDropEffects.None;
			}

			// Virtual, non-file-system nodes refuse every drop.
			if (!((FolderItem)curNode.Tag).IsFileSystem) 
			{
				e.Effect = DragDropEffects.None;
			}

			//highlite
			if (!prevLocalNodeIsKept) 
			{
				// The earlier selection is saved only once per drag, so nodes passed over on the
				// way are not mistaken for it; the highlight is applied even when the drop is
				// refused.
				prevLocalTreeNode = localTreeView.SelectedNode;
				prevLocalNodeIsKept = true;
			}
            localTreeView.SelectedNode = curNode;
			localTreeView.AfterSelect += localAfterSelectHandler;
		}

		private void remoteListViewDragOver(object sender, DragEventArgs e)
		{
            // DragOver repeats while the pointer rests; comparing with the last coordinates skips
            // the work until the pointer moves, leaving the effect as set before.
            if (e.X == oldDragOverX && e.Y == oldDragOverY) return;
            oldDragOverX = e.X;
            oldDragOverY = e.Y;
			//Highlite record while dragging
            Point curPosition = remoteListView.PointToClient(new Point(e.X, e.Y));
            BCItem curItem = (BCItem)remoteListView.GetItemAt(curPosition.X, curPosition.Y);
			// Remote items may be dropped only on a folder row; other formats keep whatever effect
			// they had.
			if (e.Data.GetDataPresent(typeof(BCItem[]).ToString(), true)) 
			{
				if (curItem != null && curItem._itemType == BCItemType.BCFolderType)
				{
					e.Effect = DragDropEffects.Move;
				}
				else 
				{
					e.Effect = DragDropEffects.None;
				}
			}
			
			// The previous highlight is cleared on every move, and a folder row is highlighted
			// only if it was not already selected, so rows the user selected are never tracked and
			// stay selected.
			if (prevRemoteListItem != null) 
			{				
				prevRemoteListItem.Selected = false;
				prevRemoteListItem = null;
			}
			if (curItem != null && curItem._itemType == BCItemType.BCFolderType) 
			{
				if (!curItem.Selected)
				{
					curItem.Selected = true;
					prevRemoteListItem = curItem;
				}
			}
		}

		private void remoteTreeViewDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Data.GetFormats();
			remoteTreeView.Focus();

			//For Local items drag
			object itemCont = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop, false);
			if (itemCont != null) 
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}


			//For Remote items drag
			itemCont = e.Data.GetData(typeof(BCItem[]).ToString(), true);
			if (itemCont != null) 
			{
				e.Effect = DragDropEffects.Move;
				return;
			}

			//For Local items drag
			itemCont = e.Data.GetData(typeof(LocalItem[]).ToString(), true);
			if (itemCont != null) 
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}

			//For folders drag
			itemCont = e.Data.GetData(typeof(DirectoryNode).ToString(), true);
			if (itemCont != null) 
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}


			e.Effect = DragDropEffects.None;
		}

		private void remoteTreeViewDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TimerTimeoutRestart();
			this.Cursor = Cursors.WaitCursor;
			try 
			{
				// One drop can be any of five kinds, each handled by its own block below: outside
				// file paths, remote list items, local list items, a remote tree folder and a
				// local tree folder; the finally block resets the cursor and status bar on every
				// exit, early returns included.
				string[] fileList = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop, false);
				FileSystemInfo itemInfo = null;

				BCItem[] itemList = (BCItem[])e.Data.GetData(typeof(BCItem[]).ToString(), true);
                TreeFolder selectedTreeFolder = (TreeFolder)e.Data.GetData(typeof(TreeFolder).ToString(), true);
				LocalItem[] localItemList = (LocalItem[])e.Data.GetData(typeof(LocalItem[]).ToString(), true);

				DirectoryNode selectedDirectoryNode = (DirectoryNode)e.Data.GetData(typeof(DirectoryNode).ToString(), true);
				Point curPoint = remoteTreeView.PointToClient(new Point(e.X, e.Y));
				TreeFolder targetTreeFolder = (TreeFolder)remoteTreeView.GetNodeAt(curPoint.X, curPoint.Y);
				// A drop on empty space does nothing, and the finally block still runs.
				if (targetTreeFolder == null) 
				{
					//do disable, if we don't select a folder
					return;
				}

				this.Cursor = Cursors.WaitCursor;

				string targetFolderId = targetTreeFolder._id;
				string targetFolderName = targetTreeFolder._name;

				//Perform appropriate action based on types of dragged items

				//SORT OF DRAGDROP - UPLOADING FILES

				if (prevRemoteNodeIsKept) 
				{
					// The selection saved by DragOver is restored before any action, so the tree
					// does not stay on the hovered target.
					remoteTreeView.SelectedNode = prevRemoteTreeNode;
					prevRemoteNodeIsKept = false;
				}

				if (fileList != null) 
				{
					autoBCOverwrite = false;
					for (int i = 0; i < fileList.Length; i++) 
					{
						try 
						{
							// Paths that are neither an existing file nor an existing folder are
							// skipped, and an exception on one path is swallowed so the rest are
							// still queued.
							if (File.Exists(fileList[i])) 
							{
								itemInfo = new FileInfo(fileList[i]);
							} 
							else if (Directory.Exists(fileList[i])) 
							{
								itemInfo = new DirectoryInfo(fileList[i]);
							} 
							else 
							{
								continue;
							}

						    LocalItem localItem = new LocalItem(itemInfo, -1);
						    if (pref.GetBool(PrefStrings.NotifyTransfer)) 
						    {
						        transferFrm.Text = "Uploading...";
						        transferFrm.Show();
						    }

						    // The multi flag uses the count of dropped paths, skipped ones
						    // included: two paths with one missing still pass true.
						    SymphonyMain.TransferThreads.QueueUpload(localItem, targetFolderId, targetFolderName, fileList.Length > 1);
						}
						catch 
						{

						}
					}
				}

				//SORT OF DRAGDROP - MOVING REMOTE ITEMS
				if (itemList != null) 
				{

					symphonyStatusBar.StartAction("Moving item(s)");

					string[] itemListString = new string[itemList.Length];
					for (int i = 0; i < itemList.Length; i++) 
					{
						itemListString[i] = itemList[i]._id;
					}

					string sourceFolderId = currentFolder._id;
					// The move happens on the server first; when ContinueFunc does not accept the
					// status, the method stops before touching the local model.
					ConnectionStatus retValue = con.BC_MoveItems(itemListString, sourceFolderId, targetFolderId);
					if (!ContinueFunc(retValue, "Can't move item(s)")) 
					{
						symphonyStatusBar.StopAction();
						return;
					}

					//force changes for instant results
					for (int i = 0; i < itemList.Length; i++) 
					{
						BCItem currentItem = itemList[i];
						if (!currentItem._id.Equals(targetFolderId)) 
						{
							currentFolder._BCItems.Remove(currentItem);
							targetTreeFolder._BCItems.Add(currentItem);
							if (currentItem._itemType == BCItemType.BCFolderType) 
							{
								TreeFolder fld = currentItem.ThisFolder;
								if (fld == null) fld = FindFolderNode(currentItem._id, currentFolder);
								currentFolder.Nodes.Remove(fld);
								targetTreeFolder.Nodes.Add(fld);
							}
						}
					}
					getRemoteDirectoryItems();
				}
			
				//SORT OF DRAGNDROP - UPLOADING LOCAL FILES
				if (localItemList != null) 
				{
					autoBCOverwrite = false;
				    if (pref.GetBool(PrefStrings.NotifyTransfer)) 
				    {
				        transferFrm.Text = "Uploading...";
				        transferFrm.Show();
				    }
					for (int i = 0; i < localItemList.Length; i++) 
					{
						SymphonyMain.TransferThreads.QueueUpload(localItemList[i], targetFolderId, targetFolderName, localItemList.Length > 1);
					}
				}

				//SORT OF DRAGNDROP - MOVING FOLDER AND FILE
				if (selectedTreeFolder != null && !selectedTreeFolder._id.Equals(targetFolderId)) 
				{
					symphonyStatusBar.StartAction("Moving folder");
					string sourceFolderId = selectedTreeFolder._id;
					TreeFolder parentNode = (TreeFolder)selectedTreeFolder.Parent;
					string sourceParentFolderId = parentNode._id;
					ConnectionStatus retValue = 
						con.BC_MoveItems(new string[]{sourceFolderId}, sourceParentFolderId, targetFolderId);

					if (!ContinueFunc(retValue, "Can't move item")) 
					{
						symphonyStatusBar.StopAction();
						return;
					}

					//update tree
					BCItem curItem = null;
					for (int i = 0; i < parentNode._BCItems.Count; i++) 
					{
						// The moved folder's entry is found by id in the parent's item list; the
						// tree node is moved anyway, but the item list and the remote list are
						// updated only when that entry is found.
						BCItem item = (BCItem)parentNode._BCItems[i];
						if (sourceFolderId.Equals(item._id)) 
						{
							curItem = item;
							break;
						}
					}
					parentNode.Nodes.Remove(selectedTreeFolder);
					targetTreeFolder.Nodes.Add(selectedTreeFolder);
					if (curItem != null) 
					{
						parentNode._BCItems.Remove(curItem);
						targetTreeFolder._BCItems.Add(curItem);
						getRemoteDirectoryItems();
					}
				}

				//SORT OF DRAGNDROP - MOVING LOCAL FOLDER AND FILE
				if (selectedDirectoryNode != null) 
				{
					autoBCOverwrite = false;
					string path = selectedDirectoryNode.GetRealPath();
				    // A null real path queues nothing; a single folder passes false as the multi
				    // flag.
				    if (path != null) 
				    {
				        DirectoryInfo dirInfo = new DirectoryInfo(path);
				        LocalItem localItem = new LocalItem(dirInfo, -1);
				        if (pref.GetBool(PrefStrings.NotifyTransfer)) 
				        {
				            transferFrm.Text = "Uploading...";
				            transferFrm.Show();
				        }
				        SymphonyMain.TransferThreads.QueueUpload(localItem, targetFolderId, targetFolderName, false);
				    }
				}
			} 
			finally 
			{
				this.Cursor = Cursors.Default;
			    symphonyStatusBar.StopAction();
			}
		}

		private void remoteListViewAfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			TimerTimeoutRestart();
			string name = null;
			string newfolderid = null;
			if (e.Label != null) 
			{
				name = e.Label;
			} 
			else 
			{
				// A cancelled edit leaves Label null, so the row's current text is used as the
				// folder name.
				name = remoteListView.Items[e.Item].Text;
			}
			newfolderid = CreateNewFolder(name, currentFolder._id);
			remoteListView.LabelEdit = false;
			if (newfolderid == null) 
			{
				// When CreateNewFolder returns null the row is removed and the edit cancelled;
				// label editing is switched off in both outcomes.
				remoteListView.Items.RemoveAt(e.Item);
				e.CancelEdit = true;
			}
		}

		private void remoteTreeViewDragOver(object sender, System.Windows.Forms.DragEventArgs e) 
		{
            remoteTreeView.AfterSelect -= remoteAfterSelectHandler;
            Point curPosition = remoteTreeView.PointToClient(new Point(e.X, e.Y));
            TreeFolder curFolder = (TreeFolder)remoteTreeView.GetNodeAt(curPosition.X, curPosition.Y);

			//Highlight during draging...
			BCItem[] itemCont = (BCItem[])e.Data.GetData(typeof(BCItem[]).ToString(), true); ;
			TreeFolder selectedNode = (TreeFolder)e.Data.GetData(typeof(TreeFolder).ToString(), true);
			if (selectedNode != null) 
			{
				if (curFolder != null && curFolder._id != selectedNode._id) 
				{
					e.Effect = DragDropEffects.Move;
				}
				else 
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else if (itemCont != null) 
			{
				if (curFolder != null && curFolder._id != currentFolder._id) 
				{
					e.Effect = DragDropEffects.Move;
				}
				else 
				{
					e.Effect = DragDropEffects.None;
				}
			}

			if (curFolder == null) 
			{
				if (prevRemoteNodeIsKept)
				{
					remoteTreeView.SelectedNode = prevRemoteTreeNode;
					prevRemoteNodeIsKept = false;
				}
				remoteTreeView.AfterSelect += remoteAfterSelectHandler;
				return;
			} 

			if (!prevRemoteNodeIsKept) 
			{    //let's save last selected folder
				prevRemoteTreeNode = remoteTreeView.SelectedNode;
				prevRemoteNodeIsKept = true;
			}
			
			remoteTreeView.SelectedNode = curFolder;
            remoteTreeView.AfterSelect += remoteAfterSelectHandler;
		}

		private void remoteTreeViewItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			TreeFolder dragItem = (TreeFolder)e.Item;
			// The root cannot be dragged, which lets the drop handlers read Parent of a dragged
			// folder without checking it.
			if (dragItem.Parent == null) 
			{
				//root!
				return;
			}
			remoteListView.DoDragDrop(dragItem, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Scroll);
		}
		
		private void MainFormSizeChanged(object sender, System.EventArgs e)
		{
			//Get saved Max State
			if (this.WindowState == FormWindowState.Maximized) 
			{
				maxState = true;
				return;
			}
			if (this.WindowState != FormWindowState.Minimized) 
			{
				if (maxState) 
				{
					maxState = false;
					int x = pref.GetInt(PrefStrings.XSize);
					int y = pref.GetInt(PrefStrings.YSize);
					this.Size = new System.Drawing.Size(x, y);
				} 
				else if (this.FormBorderStyle == FormBorderStyle.Sizable)
				{
					pref.SetInt(PrefStrings.XSize, this.Width);
					pref.SetInt(PrefStrings.YSize, this.Height);
				}

				// The remote panel keeps its share of the width: a general panel 800 wide with
				// curPanelRatio 0.4 gives 320.
				int genW = generalPanel.Size.Width;
				int remW = (int)(genW * curPanelRatio);
				remotePanel.Width = remW;
			}
		}

		private void GeneralSplitterSplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			TimerTimeoutRestart();
			// The ratio is the splitter position over the panel width, so X 300 of 1000 gives 0.3,
			// which MainFormSizeChanged applies on resize.
			curPanelRatio = (double)e.X / (double)generalPanel.Width;
		}

		private void LocalTreeViewAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TimerTimeoutRestart();
			lbLocalDirectory.Text = System.String.Format("Local Directory: {0}", localTreeView.SelectedNode.Text);
			lbLocalDirectory.Refresh();
			ReadLocalDirectoryItems((DirectoryNode)localTreeView.SelectedNode);
			TreeNode parentNode = localTreeView.SelectedNode.Parent;
			// The Up command is enabled only when the selected node has a parent.
			if (parentNode == null) 
			{
                mnuUp2.Enabled = false;
			} 
			else 
			{
                mnuUp2.Enabled = true;
			}
		}

		private void LocalListViewItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			TimerTimeoutRestart();
			//filling array from list "Local"
			LocalItem[] itemList = new LocalItem[localListView.SelectedItems.Count];
			// The drag starts only if at least one selected row is not the parent-folder entry; a
			// selection holding only that entry starts nothing.
			bool dragAllowed = false;
			for (int i = 0; i < itemList.Length; i++) 
			{
				itemList[i] = (LocalItem)localListView.SelectedItems[i];
				if (itemList[i]._itemType != LocalItemType.LocalParentFolderType) 
				{
					dragAllowed = true;
				}
			}
			if (!dragAllowed) return; //empty directory - not allowed
			localListView.DoDragDrop(itemList, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Scroll);
			SF_utils.EndListDrag(localListView);
		}
	}
}
