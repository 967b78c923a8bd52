namespace elritor
{
	using System;
	using System.Web;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;
	using System.IO;
	using Shell32;
	using ICSharpCode.SharpZipLib.Zip;
	using AxSHDocVw;
	using SHDocVw;

	public partial class MainForm : System.Windows.Forms.Form
	{
		#region EventHandlers

		/// <summary>Handles double-click on a local item: Invokes local folder expansion or Shell32 node expansion.</summary>
		private void LocalListViewDoubleClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			
			int numSelected = this.localListView.SelectedItems.Count;
			// Do we have an unique selected object?
			if(numSelected != 1)
				return;

			LocalItem selItem = (LocalItem)localListView.SelectedItems[0];
			if(selItem._itemType == LocalItemType.LocalFolderType || selItem._itemType == LocalItemType.LocalVolumeType)
			{
				// The path of the selected folder.
				string fName = selItem._dirInfo.FullName;

				/* Get the currently selected node. */
				TreeNode lnTreeNode = localTreeView.SelectedNode;

				// Look for the node that represents the new selected (double-clicked) item.
				TreeNode curNode = lnTreeNode.FirstNode;
				// Child nodes of local folders carry a Shell32 FolderItem in Tag, so the match is
				// by full path rather than by display text. The first child whose path equals the
				// double-clicked folder's path wins.
				while (curNode != null && !((FolderItem)curNode.Tag).Path.Equals(fName))
				{
					curNode = curNode.NextNode;
				}

				// If a node isn't found for the selected folder, then we likely don't have that node yet expanded. Reread the node.
				if (curNode == null)
				{
					// The wanted child may not be in the tree yet, so the node is re-read from
					// disk and the search runs exactly once more. If it still fails, an error is
					// shown and the selection stays as it was.
					localTreeView.rereadNode(lnTreeNode);

					// Now try looking for the node that represents the selected (double-clicked) item for a second time.
					curNode = lnTreeNode.FirstNode;
					while (curNode != null && !((FolderItem)curNode.Tag).Path.Equals(fName))
					{
						curNode = curNode.NextNode;
					}

					if (curNode == null)
					{
						string eMsg = String.Format("Could not find folder {0}", fName);
						MessageBox.Show(eMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}

				// Selecting the tree node is what navigates. The AfterSelect handling on the local
				// tree reloads the list for the new folder.
				localTreeView.SelectedNode = curNode;
			}
			else if (selItem._itemType == LocalItemType.LocalSystemFolderType)
			{
				FolderItem selFolderItem = selItem._shellFolderInfo;
				String nodeLabel = selItem.Text;

				// Get the currently selected node.
				TreeNode lnTreeNode = localTreeView.SelectedNode;

				// Look for the node that represents the new selected (double-clicked) item.
				TreeNode curNode = lnTreeNode.FirstNode;
				// Shell folders are not matched by path but by node text, which equals the list
				// item's label. If two siblings show the same label, the first one is taken.
				while (curNode != null && !curNode.Text.Equals(nodeLabel))
				{
					curNode = curNode.NextNode;
				}

				// If a node isn't found for the selected folder, then we likely don't have that node yet expanded. Reread the node.
				if (curNode == null)
				{
					// Same single re-read and retry as for disk folders.
					localTreeView.rereadNode(lnTreeNode);

					// Now try looking for the node that represents the selected (double-clicked) item for a second time.
					curNode = lnTreeNode.FirstNode;
					while (curNode != null && !curNode.Text.Equals(nodeLabel))
					{
						curNode = curNode.NextNode;
					}

					if (curNode == null)
					{
						// If we couldn't find the folder in the tree somehow, put up a message.
						String eMsg = String.Format("Could not find folder {0}", selFolderItem.Name);
						MessageBox.Show(eMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}

				localTreeView.SelectedNode = curNode;
			}
		}

		/// <summary>
		/// While dragging over the tree, hovering can select a different node and remember the
		/// earlier one. When the drag leaves, that earlier selection is put back.
		/// </summary>
		private void LocalTreeViewDragLeave(object sender, System.EventArgs e)
		{
			if (prevLocalNodeIsKept)
			{
				// AfterSelect is detached while the selection is restored, so returning to the
				// remembered node does not trigger a folder reload. It is reattached straight
				// afterwards.
				localTreeView.AfterSelect -= localAfterSelectHandler;
				localTreeView.SelectedNode = prevLocalTreeNode;
				prevLocalNodeIsKept = false;
				localTreeView.AfterSelect += localAfterSelectHandler;
			}
		}



        /// <summary>Initiates drag/drop operation of a directory in local tree view.</summary>
        private void LocalTreeViewItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			TimerTimeoutRestart();

			DirectoryNode curNode = (DirectoryNode)e.Item;
			// Nodes without a real disk path, such as shell-only nodes, cannot be dragged.
			if (curNode.GetRealPath() == null)
				return;

            // Initiate the drag operation on local drive directory.
            localTreeView.DoDragDrop(curNode, DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy);
		}


        private void RemoteTreeViewDragLeave(object sender, System.EventArgs e)
        {
            // Same restore as on the local side, except that the remembered remote node is also
            // cleared.
            if (prevRemoteNodeIsKept)
            {
                remoteTreeView.AfterSelect -= remoteAfterSelectHandler;
                remoteTreeView.SelectedNode = prevRemoteTreeNode;
                prevRemoteTreeNode = null;
                prevRemoteNodeIsKept = false;
                remoteTreeView.AfterSelect += remoteAfterSelectHandler;
            }
        }

		/// <summary>Ensures that each file control is recognized as such when drag/drop is initiated upon it.</summary>
		private void LocalListViewDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// We want the control with focus for doing multiple selections 
			this.localListView.Focus();

			// OLE drag&drop with files?
            String[] fileItems = (String[]) e.Data.GetData(DataFormats.FileDrop, false);
            // Custom drag formats are keyed by the type's full name, so drag sources must register
            // data under the same name.
            Object treeNodeItem = e.Data.GetData(typeof(TreeFolder).ToString());
            Object bcItems = e.Data.GetData(typeof(BCItem[]).ToString());
			// The first matching format decides the effect. A drop of Explorer files is a move,
			// while a drop of briefcase folders or items is a copy, meaning a download.
			if (fileItems != null)
			{
				e.Effect = DragDropEffects.Move;
			}
			else if (treeNodeItem != null)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if (bcItems != null)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>Determines whether a receiving control currently accepts drag/drop.</summary>
		private void LocalListViewDragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// DragOver fires repeatedly at the same screen point. Skipping unchanged coordinates
			// avoids re-evaluating the effect and toggling the highlight on every tick.
			if (e.X == oldDragOverX && e.Y == oldDragOverY)
				return;

			oldDragOverX = e.X;
			oldDragOverY = e.Y;

			Point p = this.localListView.PointToClient(new Point(e.X, e.Y));
			LocalItem selectedItem = (LocalItem)localListView.GetItemAt(p.X, p.Y);
			e.Effect = DragDropEffects.None;

			// OLE drag&drop with files?
            bool isFiles = e.Data.GetDataPresent(DataFormats.FileDrop, false);
            bool isTreeNode = e.Data.GetDataPresent(typeof(TreeFolder).ToString());
            bool isBCItems = e.Data.GetDataPresent(typeof(BCItem[]).ToString());
            bool isLocalFile = e.Data.GetDataPresent(typeof(LocalItem[]).ToString());
			// These checks are not exclusive. A later match overrides an earlier one, so
			// LocalItem[] data always ends up as Move, and a shell folder under the cursor
			// overrides everything with None.
			if (isFiles)
			{
				// Default is file move.
				e.Effect = DragDropEffects.Move;
			}
			if (isTreeNode)
			{
				e.Effect = DragDropEffects.Copy;
			}
			if (isBCItems)
			{
				e.Effect = DragDropEffects.Copy;
			}
			if (isLocalFile)
			{
				e.Effect = DragDropEffects.Move;
			}
			// Shell folders are no legal drop point.
			if ((selectedItem != null) && selectedItem._itemType == LocalItemType.LocalSystemFolderType)
			{
				e.Effect = DragDropEffects.None;
			}

			// Remove the highlight from the previous item.
			if (prevLocalListItem != null)
			{
				// The drop target is shown by selecting the list item. The item highlighted on the
				// previous move is unselected first, so only one target is highlighted at a time.
				prevLocalListItem.Selected = false;
				prevLocalListItem = null;
			}
            // Are we dragging over a drive or a folder?
            if ((selectedItem == null) || (selectedItem._itemType != LocalItemType.LocalFolderType))
			{
				// Only disk folders are highlighted. Over files, shell folders or empty space, the
				// drop goes to the current folder instead.
				return;
			}
			
			// Highlight the currently selected item.
			if (!selectedItem.Selected)
			{
				selectedItem.Selected = true;
				// The item is remembered only if this method selected it. An item the user had
				// already selected is left selected when the cursor moves on.
				prevLocalListItem = selectedItem;
			}
		}

		/// <summary>Performs move on drag/drop in local area.</summary>
        private void LocalListViewDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TimerTimeoutRestart();

			bool needPaneRefresh = false;
			String[] fileItems = (String[]) e.Data.GetData(DataFormats.FileDrop, false);
            TreeFolder treeNodeItem = (TreeFolder)e.Data.GetData(typeof(TreeFolder).ToString());
			BCItem[] bItems = (BCItem[]) e.Data.GetData(typeof(BCItem[]).ToString());
			LocalItem[] lItems = (LocalItem[]) e.Data.GetData(typeof(LocalItem[]).ToString());
			FileInfo sourceFileInfo = null;

			/* Get dropped-on item. */
			Point p = this.localListView.PointToClient(new Point(e.X, e.Y));
			LocalItem dropItem = (LocalItem)localListView.GetItemAt(p.X, p.Y);
			String destPath = null;

			/* Figure out where to drop. */
			if (dropItem != null && dropItem._itemType == LocalItemType.LocalFolderType)
			{
				destPath = dropItem._dirInfo.FullName;
			}
			// Dropping on an item but said item isn't a valid drop point for folders, abort.
			else if ((dropItem != null) && (dropItem._itemType == LocalItemType.LocalSystemFolderType))
			{
				return;
			}
			// We're dragging to an empty part of our tree view.
			else
			{
				destPath = ((FolderItem)localTreeView.SelectedNode.Tag).Path;
			}

			/* If the drop was for some LOCAL ITEMS. */
			if (fileItems != null)
			{
				/* Start UI action. */
				symphonyStatusBar.StartAction("Moving file(s)");

				// For each file that was dragged and dropped.
				for (int i = 0; i < fileItems.Length; i++)
				{
					// Each file is moved on its own. A failure is reported and the remaining
					// files are still moved; a refresh happens only if at least one move
					// succeeded.
					try
					{
						sourceFileInfo = new FileInfo(fileItems[i]);

						// The file keeps its name under the destination folder. For example,
						// C:\a\x.txt dropped on C:\b becomes C:\b\x.txt.
						sourceFileInfo.MoveTo(string.Format("{0}\\{1}", destPath, sourceFileInfo.Name));

						needPaneRefresh = true;
					}
					catch (Exception exceptionIO)
					{
						MessageBox.Show(exceptionIO.Message, "Can't move item", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			/* Drop was for some BRIEFCASE ITEMS? */
			if (bItems != null)
			{
                this.Cursor = Cursors.WaitCursor;

                // Show some notification if needed.
				if (pref.GetBool(PrefStrings.NotifyTransfer))
				{
					transferFrm.Text = "Downloading...";
					transferFrm.Show();
				}

				// Download each one of them.
                for (int i = 0; i < bItems.Length; i++)
                {
                    // Downloads are only queued here, so the local pane is not refreshed for them
                    // in this method.
                    SymphonyMain.TransferThreads.QueueDownload(bItems[i], currentFolder._id, destPath);
                }
            }

			/* DND local file(s) and/or folder(s)? */
			if (lItems != null)
			{
				for (int i = 0; i < lItems.Length; i++)
				{
					// A move the file system refuses (the name is taken there, or the item is in
					// use) is reported and the rest are still moved. Items dropped onto the folder
					// they are in stay where they are.
					try
					{
						if (lItems[i]._itemType == LocalItemType.LocalFolderType && lItems[i]._dirInfo.Parent.FullName != destPath)
						{
							lItems[i]._dirInfo.MoveTo(string.Format("{0}\\{1}", destPath, lItems[i]._dirInfo.Name));
							needPaneRefresh = true;
						}
						else if (lItems[i]._itemType == LocalItemType.LocalFileType && lItems[i]._fileInfo.DirectoryName != destPath)
						{
							lItems[i]._fileInfo.MoveTo(string.Format("{0}\\{1}", destPath, lItems[i]._fileInfo.Name));
							needPaneRefresh = true;
						}
					}
					catch (Exception exceptionIO)
					{
						MessageBox.Show(exceptionIO.Message, "Can't move item", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

            /* Drop is a Briefcase folder. */
            if (treeNodeItem != null)
            {
                this.Cursor = Cursors.WaitCursor;

                BCItem citem = new BCItem(treeNodeItem);

                // Show some notification if needed.
                if (pref.GetBool(PrefStrings.NotifyTransfer))
                {
                    transferFrm.Text = "Downloading...";
                    transferFrm.Show();
                }

                // Download the folder.
                SymphonyMain.TransferThreads.QueueDownload(citem, ((TreeFolder)treeNodeItem.Parent)._id, destPath);
            }

			if (needPaneRefresh)
			{
				RefreshLocal();
			}

			// Change back to the default cursor.
			this.Cursor = Cursors.Default;
		}

		/// <summary>Applies universally needed changes at resize.</summary>
		private void updateLocations(object sender, System.EventArgs e)
		{
			// Avoid drawing problems.
			lbBriefcase.Location = new Point(8, this.generalPanel.Location.Y - 19);
			lbBriefcase.Width = remoteTreeView.Width;

			lbCurDir.Location = new Point(remoteListView.Location.X, this.generalPanel.Location.Y - 19);
			lbCurDir.Width = remoteListView.Width;

			lbLocalComputer.Location = new Point(localPanel.Location.X, this.generalPanel.Location.Y - 19);
			lbLocalComputer.Width = localTreeView.Width;

			lbLocalDirectory.Location = new Point(localPanel.Location.X + localListView.Location.X, this.generalPanel.Location.Y - 19);
			lbLocalDirectory.Width = localListView.Width;

			// Resize the status bar panels.
			int statusw = this.generalPanel.Width;
			// Each status panel takes a third of the panel width but never less than its MinWidth.
			// For example, a width of 600 gives 200 each.
			this.statusBar1.Panels[0].Width = Math.Max(statusw / 3, this.statusBar1.Panels[0].MinWidth);
			this.statusBar1.Panels[1].Width = Math.Max(statusw / 3, this.statusBar1.Panels[1].MinWidth);
			this.statusBar1.Panels[2].Width = Math.Max(statusw / 3, this.statusBar1.Panels[2].MinWidth);

			// move the local toolbar to the right if needed
			int lbw = Math.Max(localPanel.Location.X, this.remoteToolBar.Width);
			// The local toolbar starts at the local panel's left edge or just past the remote
			// toolbar, whichever is further right, so the two never overlap.
			this.localToolBar.Location = new Point(lbw, this.localToolBar.Location.Y);
		}

		/// <summary>Applies selection bar update rule.</summary>
		private void RemoteTreeViewEnter(object sender, System.EventArgs e)
		{
			lastFocused = MainForm.FocusControls.RemoteTree;
		}

		/// <summary>Applies selection bar update rule.</summary>
		private void LocalTreeViewEnter(object sender, System.EventArgs e)
		{
			lastFocused = MainForm.FocusControls.LocalTree;
		}

		/// <summary>Applies selection bar update rule.</summary>
		private void LocalListViewEnter(object sender, System.EventArgs e)
		{
			lastFocused = MainForm.FocusControls.LocalList;
			// The selection handler is called with null arguments so the selection bar reflects
			// this list as soon as it gains focus.
			this.localListViewSelectedIndexChanged(null, null);
		}

		/// <summary>Applies selection bar update rule.</summary>
		private void RemoteListViewEnter(object sender, System.EventArgs e)
		{
			lastFocused = MainForm.FocusControls.RemoteList;
			this.remoteListViewSelectedIndexChanged(null, null);
		}

		/// <summary>Views an item description.</summary>
		private void MnuItemViewDescriptionClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();

			// If the remote list view has focus
			if (lastFocused == MainForm.FocusControls.RemoteList)
			{
				// Ensure only one item is selected
				if (this.remoteListView.SelectedItems.Count != 1)
				{
					MessageBox.Show("To view an item description, make sure only one item is selected.");
					return;
				}

				// Get the selected item and verify it has a description
				BCItem selectedItem = (BCItem) remoteListView.SelectedItems[0];
				// A null description means none is set. An empty string would still be shown.
				if (selectedItem._description == null)
				{
					MessageBox.Show("No description is available");
					return;
				}

				// Show the description.
				MessageBox.Show(string.Format("Description of '{0}':\r\n\r\n{1}", selectedItem._name, selectedItem._description), "View description");
			}
			// Else, if the remote tree view has focus
			else if (lastFocused == MainForm.FocusControls.RemoteTree)
			{
				// Ensure a folder is selected.
				TreeFolder selectedFolder = (TreeFolder) remoteTreeView.SelectedNode;
				if (selectedFolder == null)
				{
                    MessageBox.Show("No folder is selected!");
					return;
				}

				// Ensure the folder has a description.
                if (selectedFolder._description == null)
				{
					MessageBox.Show("No description is available");
					return;
				}

				// Show the description.
                MessageBox.Show(string.Format("Description of '{0}' :\r\n\r\n{1}", selectedFolder._name, selectedFolder._description), "View description");
			}
		}

		/// <summary>Invokes the rename action.</summary>
		private void MnuRenameItemClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();

			if (lastFocused == MainForm.FocusControls.RemoteList)
			{
				if (this.remoteListView.SelectedItems.Count != 1)
				{
					MessageBox.Show("To rename an item, make sure only one item is selected.");
					return;
				}

				this.symphonyStatusBar.StartAction("Renaming item");

				BCItem selItem = (BCItem) this.remoteListView.SelectedItems[0];

				// Take the form class first.
				if (selItem._itemType == BCItemType.BCFileType)
				{
					frmDesc.Text = "Rename a File";
				}
				else
				{
					frmDesc.Text = "Rename a Folder";
				}			
				frmDesc.lbDescription.Text = String.Format("Enter new name for '{0}':", selItem._name);
				frmDesc.txtDescription.Text = selItem._name;

				// Open the rename window.
				frmDesc.ShowDialog();
				frmDesc.Visible = false;

				// A null description means the dialog was cancelled. Nothing is sent in that case.
				if(frmDesc.description != null)
				{
					this.Cursor = Cursors.WaitCursor;

					// Call SF update and check for errors.
					ConnectionStatus status = this.con.BC_RenameItem(selItem._id, currentFolder._id, frmDesc.description);
					if (!this.ContinueFunc(status, "Can't rename item"))
					{
						this.symphonyStatusBar.StopAction();
						this.Cursor = Cursors.Default;
						return;
					}

					// Update items into the treeview and listview.
					selItem._name = frmDesc.description;
					selItem.Text = frmDesc.description;

					// If it's a folder as well.
					if (selItem._itemType == BCItemType.BCFolderType)
					{
						// A renamed folder also appears in the remote tree, so the tree node is
						// found by id and kept in step with the list.
						TreeFolder tFolder = this.FindFolderNodeInTree(selItem._id);
						if (tFolder != null)
						{
							tFolder._name = frmDesc.description;
							tFolder.Text = frmDesc.description;
						}
					}
					// A row taken before a re-read of the briefcase is no longer in the list: the
					// briefcase is then read again, so that the list shows the new name.
					if (selItem.ListView == null)
						RefreshRemote();

					this.Cursor = Cursors.Default;
				}

				this.symphonyStatusBar.StopAction();
				return;
			}

			if (lastFocused == MainForm.FocusControls.RemoteTree)
			{
				TreeFolder tFolder = (TreeFolder) remoteTreeView.SelectedNode;
				if( tFolder == null)
				{
					MessageBox.Show("No folder is selected!");
                    this.Cursor = Cursors.Default;
					return;
				}
				
				// Id "0" is the account root, whose name cannot be changed.
				if (tFolder._id == "0")
				{
					MessageBox.Show("Cannot change account name!");
                    this.Cursor = Cursors.Default;
					return;
				}

				this.symphonyStatusBar.StartAction("Renaming item");

				// Open the rename form.
				frmDesc = new InputForm();
				frmDesc.Text = "Rename a Folder";
				frmDesc.lbDescription.Text = String.Format("Enter new name for folder '{0}':", tFolder._name);
				frmDesc.txtDescription.Text = tFolder._name;

                frmDesc.ShowDialog();
                frmDesc.Visible = false;

                if (frmDesc.description != null)
                {
                    // Call SF and check for errors.
                    ConnectionStatus status = this.con.BC_RenameItem(tFolder._id, ((TreeFolder)tFolder.Parent)._id, frmDesc.description);
                    if (!this.ContinueFunc(status, "Can't rename item"))
                    {
                        this.symphonyStatusBar.StopAction();
                        this.Cursor = Cursors.Default;
                        return;
                    }

                    // Update the new name in the tree and in the parent's list.
                    tFolder._name = frmDesc.description;
                    tFolder.Text = frmDesc.description;
                    tFolder.UpdateParentRow();
                    // A node taken before a re-read of the briefcase is no longer in the tree:
                    // the briefcase is then read again, so that the tree shows the new name.
                    if (tFolder.TreeView == null)
                        RefreshRemote();
                }

                this.symphonyStatusBar.StopAction();
                this.Cursor = Cursors.Default;
            }
		}

		/// <summary>Performs the delete action.</summary>
		private void MnuDeleteItemClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();

			this.RemoteDelete();
		}

		/// <summary>Invokes the preferences form.</summary>
		private void MnuPreferencesClick(object sender, System.EventArgs e)
		{
			SymphonyMain.BCFolderPref.ShowDialog();
		}

		/// <summary>Changes an item description.</summary>
		private void MnuEditDescriptionClick(object sender, System.EventArgs e)
		{
		
			TimerTimeoutRestart();

			if (lastFocused == MainForm.FocusControls.RemoteList)
			{
				// Ensure single selection.
				if (this.remoteListView.SelectedItems.Count != 1)
				{
					MessageBox.Show("To edit an item description, make sure only one item is selected.");
					return;
				}

				// Show status message.
				symphonyStatusBar.StartAction("Changing item description");

				// Get the item object.
				BCItem selectedItem = (BCItem) remoteListView.SelectedItems[0];

				// Display the current item description.
				if (selectedItem._description == null)
				{
					frmDesc.txtDescription.Text = "";
				}
				else
				{
					frmDesc.txtDescription.Text = selectedItem._description;
				}
				frmDesc.Text = "Edit description";
				frmDesc.lbDescription.Text = String.Format("Enter new description for item '{0}':", selectedItem._name);
														   
				// Allow the user to enter the new description.
				frmDesc.ShowDialog();
				frmDesc.Visible = false;

				//Check whether the user closes the form by clicking on cancel button
				if(frmDesc.description != null)
				{
					this.Cursor = Cursors.WaitCursor;

					// Perform the SF call and check for errors.
					ConnectionStatus status = this.con.BC_RenameDescription(selectedItem._id, currentFolder._id, frmDesc.description);
					if (!this.ContinueFunc(status, "Can't change description"))
					{
						this.symphonyStatusBar.StopAction();
						this.Cursor = Cursors.Default;
						return;
					}

					// Change the item description in memory.
					selectedItem._description = frmDesc.description;

					// Update also the folder if it is any folder.
					if (selectedItem._itemType == BCItemType.BCFolderType)
					{
						TreeFolder tFolder = this.FindFolderNodeInTree(selectedItem._id);
						if (tFolder != null)
						{
                            tFolder._description = frmDesc.description;
                        }
                    }
                    // A row taken before a re-read of the briefcase is no longer in the list: the
                    // briefcase is then read again, so that the row holds the new description.
                    if (selectedItem.ListView == null)
                        RefreshRemote();
                    this.Cursor = Cursors.Default;
                }

                this.symphonyStatusBar.StopAction();
                return;
            }

            if (lastFocused == MainForm.FocusControls.RemoteTree)
            {
                TreeFolder tFolder = (TreeFolder)remoteTreeView.SelectedNode;

                if (tFolder == null)
                {
                    MessageBox.Show("No folder is selected!");
                    return;
                }

                // The account root has no editable description.
                if (tFolder._id == "0")
                {
                    MessageBox.Show("Account root has no description");
                    return;
                }

                symphonyStatusBar.StartAction("Changing item description");

                // Display the current description.
                if (tFolder._description == null)
                {
                    frmDesc.txtDescription.Text = "";
                }
                else
                {
                    frmDesc.txtDescription.Text = tFolder._description;
                }

                frmDesc.Text = "Edit description";
                frmDesc.lbDescription.Text = String.Format("Enter new description for folder '{0}':", tFolder._name);

                frmDesc.ShowDialog();
                frmDesc.Visible = false;

                if (frmDesc.description != null)
                {
                    ConnectionStatus status = this.con.BC_RenameDescription(tFolder._id, ((TreeFolder)tFolder.Parent)._id, frmDesc.description);
                    if (!this.ContinueFunc(status, "Can't change description"))
                    {
                        this.symphonyStatusBar.StopAction();
                        return;
                    }

                    // Change the description of the folder and of its row in the parent's list.
                    tFolder._description = frmDesc.description;
                    tFolder.UpdateParentRow();
                    // A node taken before a re-read of the briefcase is no longer in the tree:
                    // the briefcase is then read again, so that it holds the new description.
                    if (tFolder.TreeView == null)
                        RefreshRemote();
                }

                this.symphonyStatusBar.StopAction();
            }
        }

        private void MnuRefreshRemoteClick(object sender, System.EventArgs e)
        {
            TimerTimeoutRestart();
            this.RefreshRemote();
        }

		/// <summary>Refreshes the remote Briefcase view.</summary>
		private void RefreshRemote()
		{
			// The refresh timer is stopped during a manual refresh. The finally block restarts it
			// on every exit path, including the early return when reading fails.
			this.timerRefresh.Stop();

			try
			{
				this.Cursor = Cursors.WaitCursor;

				// UI action.
				this.symphonyStatusBar.StartAction("Receiving briefcase data");

				// Get the data from the new tree structure.
				if (this.readTreeStructure() == false)
					return;

				// Empty the queue.
				this.updateQueue.EmptyQueue();

				// Update the last visited folder.
				this.currentFolder = this.FindFolderNodeInTree(currentFolder._id);
				if (this.currentFolder == null)
				{
					this.remoteTreeView.SelectedNode = this.remoteTreeView.Nodes[0];
				}
				else
				{
					this.remoteTreeView.SelectedNode = this.currentFolder;
				}
			}
			finally
			{
				this.symphonyStatusBar.StopAction();
				this.Cursor = Cursors.Default;
				this.timerRefresh.Start();
			}
		}

		/// <summary>Invokes the up action.</summary>
		private void MnuUpClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			this.BtUpClick(sender, e);
		}

		/// <summary>Creates a folder.</summary>
		private void MnuNewFolderClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			this.BtNewFolderClick(sender, e);
		}

		/// <summary>Invokes the rename dialog.</summary>
		private void MnuRenameItem2Click(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();

			if (lastFocused == MainForm.FocusControls.LocalList)
			{
				// This assumes at least one local item is selected. The first selected item is the
				// one renamed.
				LocalItem selItem = (LocalItem) this.localListView.SelectedItems[0];

				// Take the form class first.
				if (selItem._itemType == LocalItemType.LocalFileType)
				{
					frmDesc.Text = "Rename a File";
				}
				else
				{
					frmDesc.Text = "Rename a Folder";
				}
				frmDesc.lbDescription.Text = String.Format("Enter new name for '{0}':", selItem.Text);
				frmDesc.txtDescription.Text = selItem.Text;

				// Open the rename window.
				frmDesc.ShowDialog();
				frmDesc.Visible = false;

				if(frmDesc.description != null)
				{
					this.Cursor = Cursors.WaitCursor;

					try
					{
						if(selItem._itemType == LocalItemType.LocalFileType)
						{
							FileInfo sourceFileInfo = selItem._fileInfo;
							// The file stays in its own directory and only its name changes, for
							// example C:\a\old.txt becomes C:\a\new.txt.
							string fileName = sourceFileInfo.DirectoryName + "\\" + frmDesc.description;
							sourceFileInfo.MoveTo(fileName);
							selItem.Text = frmDesc.description;
							// A row taken before a re-read of the list is no longer in it: the list is
							// then read again, so that it shows the new name.
							if (selItem.ListView == null)
								RefreshLocal();
						}
						else
						{
							DirectoryInfo folderInfo = selItem._dirInfo;
							string folderName = folderInfo.Parent.FullName + "\\" + frmDesc.description;
							folderInfo.MoveTo(folderName);
							selItem.Text = frmDesc.description;
							// The list shows the selected tree node's folder. Collapsing and
							// re-reading that node makes the tree show the new name; the list is
							// then read again from it, so its rows point at the new nodes.
							TreeNode fNode = this.localTreeView.SelectedNode;
							fNode.Collapse();
							this.localTreeView.rereadNode(fNode);
							this.ReadLocalDirectoryItems((DirectoryNode)fNode);
						}
					}
						// On error tell the user.
					catch(Exception eee)
					{
						String eMsg = "An error has occured: " + eee.Message;
						MessageBox.Show(eMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						this.Cursor = Cursors.Default;
					}
				}
			}

			if(lastFocused == MainForm.FocusControls.LocalTree)
			{
                // The node is taken from the last recorded mouse position over the tree, not from
                // the current selection.
                TreeNode nnode = localTreeView.GetNodeAt(this.pointX, this.pointY);
				// Open the define-a-description form.
				frmDesc = new InputForm();
				frmDesc.Text = "Rename a Folder";
				frmDesc.lbDescription.Text = String.Format("Enter new name for folder '{0}':", nnode.Text);
				frmDesc.txtDescription.Text = nnode.Text;

				// Open the rename window.
				frmDesc.ShowDialog();
				frmDesc.Visible = false;

				if(frmDesc.description != null)
				{
					try
					{
						// find the node
						DirectoryNode dnode = (DirectoryNode)nnode;
						string path = dnode.GetRealPath();

						// rename it on the disk
						DirectoryInfo dInfo = new DirectoryInfo(path);
						dInfo.MoveTo( dInfo.Parent.FullName + "\\" + frmDesc.description);

						// collapse and expand the parent node
						DirectoryNode parent = (DirectoryNode)nnode.Parent;
						// The parent is collapsed, re-read and expanded so the renamed child
						// appears. The list is then reloaded only when it is showing the parent
						// folder.
						parent.Collapse();
						this.localTreeView.rereadNode(parent);
						parent.Expand();
						if( parent.IsSelected)
							this.ReadLocalDirectoryItems(parent);
					}
						// On error tell the user.
					catch(Exception eee)
					{
						String eMsg = "An error has occured: " + eee.Message;
						MessageBox.Show(eMsg, "Error",	MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>Performs an item delete action.</summary>
		private void MnuDeleteItem2Click(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			// In the tree the folder deleted is the one right-clicked, as for rename.
			if (lastFocused == MainForm.FocusControls.LocalTree)
			{
				this.localTreeView.SelectedNode = this.localTreeView.GetNodeAt(this.pointX, this.pointY);
			}
			this.LocalDelete();
		}

		/// <summary>Refreshes the local view.</summary>
		private void MnuRefreshLocalClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			this.RefreshLocal();
		}

		/// <summary>Performs a refresh on the local items list.</summary>
		private void RefreshLocal()
		{
			try
			{
				// Change the cursor to progress.
				this.Cursor = Cursors.WaitCursor;

				// One moment, please while the selected folder is being re-read from disk.
				symphonyStatusBar.StartAction("Reading from local computer");
				// The pending-refresh flag is cleared before reading, so a change signalled during
				// the read requests another refresh.
				this.needLocalRefresh.SetValue(false);

				// Reread the local shell's directory from disk.
				this.localTreeView.rereadNode(this.localTreeView.SelectedNode);

				DirectoryInfo folderInfo = localTreeView.getSelectedDirectoryInfo();
				// A selected node with no disk directory, such as a shell node, shows an empty
				// list.
				if (folderInfo == null)
				{
					this.localListView.Items.Clear();
					symphonyStatusBar.StopAction();
					this.Cursor = Cursors.Default;
					return;
				}

				// Load any sub-items of the folder being loaded.
				ReadLocalDirectoryItems((DirectoryNode)localTreeView.SelectedNode);

				// Stop the action.
				symphonyStatusBar.StopAction();

				// Restore the cursor to normal.
				this.Cursor = Cursors.Default;

			}
			catch (Exception)
			{
				MessageBox.Show("An error has occured reading from local computer.");
				symphonyStatusBar.StopAction();
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>Invokes the up action.</summary>
		private void MnuUp2Click(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			this.Cursor = Cursors.WaitCursor;

            TreeNode selNode = this.localTreeView.SelectedNode.Parent;
			if (selNode == null)
			{
				// At a root node there is nothing above, so the Up menu item is disabled.
				this.mnuUp2.Enabled = false;
			}
			else
			{
				this.localTreeView.SelectedNode = selNode;
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>Invokes the home action.</summary>
		private void MnuHome2Click(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			// Selecting the root when it is already selected would neither reload nor re-read it,
			// so nothing is done.
			if (this.localTreeView.SelectedNode == this.localTreeView.Nodes[0])
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			this.localTreeView.SelectedNode = this.localTreeView.Nodes[0];
            this.localTreeView.rereadNode(this.localTreeView.SelectedNode);
			this.Cursor = Cursors.Default;
		}

		/// <summary>Creates a local folder.</summary>
		private void MnuNewFolder2Click(object sender, System.EventArgs e)
		{
            TimerTimeoutRestart();
            this.Cursor = Cursors.WaitCursor;
            // GetRealPath returns null for nodes without a disk folder, where no folder can be
            // created.
            string fName = ((DirectoryNode)this.localTreeView.SelectedNode).GetRealPath();
            if (fName == null)
            {
                string eMsg = "Cannot create a folder here.";
                MessageBox.Show(eMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Cursor = Cursors.Default;
                return;
            }

            DirectoryInfo curDir = new DirectoryInfo(fName);
			if (!curDir.Exists)
			{
				string eMsg = String.Format("The folder '{0}' doesn't exist.", curDir.Name);
				MessageBox.Show(eMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Cursor = Cursors.Default;
				return;
			}

			// make sure there's no other folder named "New Folder" in this folder.
			string name = "New Folder";
			string FolderName = name;
			int i = 0;
			// Names are tried in order, "New Folder", "New Folder (1)", "New Folder (2)", and so
			// on, until an unused one is found.
			DirectoryInfo temp = new DirectoryInfo(curDir.FullName + "//" + FolderName);

			while (temp.Exists)
			{
				i++;
				FolderName = String.Format("{0} ({1})", name, i);
				temp = new DirectoryInfo(curDir.FullName + "//" + FolderName);
			}
			curDir.CreateSubdirectory(FolderName);

			// Find the first file for placing the new folder in.
			i = 0;
			// The loop stops at the first file, or runs to Count when there are none, so the new
			// folder goes after the existing folders if the list shows folders first.
			for (i = 0; i < localListView.Items.Count; i++)
			{
				LocalItem item = (LocalItem)localListView.Items[i];
				if (item._itemType == LocalItemType.LocalFileType)
				{
					break;
				}
			}

			// Just for getting the icon of the folder created a smalle and a large icon has to be created cause flickering.
            this.smallIconsList.Images.Add(ExtractIcons.GetIcon(temp.FullName, false, true));
            this.largeIconsList.Images.Add(ExtractIcons.GetIcon(temp.FullName, false, false));

			// New text for the new folder.
			LocalItem newSubDir = new LocalItem(temp, smallIconsList.Images.Count - 1);
			newSubDir._dirInfo = temp;
			newSubDir._itemType = LocalItemType.LocalFolderType;
			newSubDir._size = 0;
			this.localListView.Items.Insert(i, newSubDir);
			// A sorted list has placed the new item by its sort order, so it is reached by itself.
			newSubDir.EnsureVisible();

			// Now you can edit the folder name.
			this.localListView.LabelEdit = true;
			newSubDir.BeginEdit();
			this.Cursor = Cursors.Default;
		}

		/// <summary>Updates local views the way that the details of the items become displayed.</summary>
		private void UpdateLocalListDetails()
		{
			this.localListView.View = View.Details;
			String fSize = "";
			String fDate = "";
			foreach(LocalItem curItem in localListView.Items)
			{
				if (curItem._itemType == LocalItemType.LocalFileType)
				{
					fSize = SF_utils.FileSizeToString(curItem._size);
				}
				else
				{
					// Folders show no size.
					fSize = "";
				}
				// Sub-item 1 holds the size and sub-item 2 the date. They are added on first use
				// and overwritten afterwards, so repeated calls do not add extra columns.
				if (curItem.SubItems.Count < 2)
				{
					curItem.SubItems.Add(fSize);
				}
				else
				{
					curItem.SubItems[1].Text = fSize;
				}
				if (curItem._dirInfo != null)
				{
					fDate = curItem._dirInfo.LastWriteTime.ToShortDateString() + " " + curItem._dirInfo.LastWriteTime.ToShortTimeString();
				}
				else if (curItem._fileInfo != null)
				{
					fDate = curItem._fileInfo.LastWriteTime.ToShortDateString() + " " + curItem._fileInfo.LastWriteTime.ToShortTimeString();
				}
				else
				{
					fDate = "";
				}
				if (curItem.SubItems.Count < 3)
				{
					curItem.SubItems.Add(fDate);
				}
				else
				{
					curItem.SubItems[2].Text = fDate;
				}
			}
		}
		#endregion EventHandlers

	

	}
}
