/*
 * Runs the main window's timers and menu commands. A refresh timer applies IP changes, monitor
 * changes, local refreshes and queued Briefcase updates to the remote tree and list. An inactivity
 * timer signs the user out, and many handlers restart it so that user activity moves that deadline
 * back. Action menu commands go to the Briefcase or the album depending on the selected tab. On
 * the Briefcase tab, delete and select-all also depend on which pane last had focus.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

#endregion

namespace elritor
{
	public partial class MainForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Names the four Briefcase panes that lastFocused can hold, so that menu actions can act
        /// on the pane the user last used.
        /// </summary>
        public enum FocusControls
        {
            LocalTree, LocalList, RemoteTree, RemoteList
        }
		
		/// <summary>
		/// The timer is stopped while a pass runs, so a slow pass (rebuilding the tree, fetching
		/// items) cannot start again partway through. The finally block restarts it on every exit,
		/// including the early return and exceptions.
		/// </summary>
		private void TimerRefreshTick(object sender, System.EventArgs e)
        {
            timerRefresh.Stop();
            try
            {
                // An IP change is handled alone: the pass ends there, and queued updates stay in
                // the queue for a later tick.
                if (SymphonyMain.TransferThreads.IPChangedFlag.GetValue())
                {
                    IPChanged();
                    return;
                }


                // Monitor data is reloaded from XML only when the monitor reports a change, not on
                // every tick.
                if (SymphonyMain.Monitor.Changed)
                {
                    SymphonyMain.Monitor.UpdateFromXml();
                    MonitorIndirect();
                }



                if (needLocalRefresh.GetValue())
                {
                    RefreshLocal();
                }

                BCaseUpdate update = null;
                // Drains the whole queue in one tick, reading until NextUpdate returns null.
                while ((update = updateQueue.NextUpdate()) != null)
                {
                    if (update.type == BCaseUpdateType.UpdateItem)
                    {
                        // add the item to the tree
                        TreeFolder parent = FindFolderNodeInTree(update.parentID);
                        // A folder that is not in the tree (deleted meanwhile) has no node to
                        // take the item.
                        if (parent == null)
                            continue;
                        // A replaced file arrives with the id it had, so it takes the place of
                        // the item the parent holds.
                        parent._BCItems.Remove(update.update);
                        parent._BCItems.Add(update.update);
                        // The list is fetched again only when the updated item belongs to the
                        // folder on screen. Updates to other folders only change that folder's
                        // item collection.
                        if (currentFolder._id.Equals(update.parentID))
                        {
                            // select the parent folder to get the new items..
                            getRemoteDirectoryItems();
                        }

                    }
                    else
                    {
                        // this is a case where tree was modified. Need to rebuild and
                        // select the new node.
                        // find the current node..
                        ConnectionOutputStream conStream = (ConnectionOutputStream)update.update;

                        // Any update that is not UpdateItem is read as a whole-tree change, and
                        // its payload is cast to ConnectionOutputStream.
                        TreeFolder newTree = conStream.BuildTree(remoteFoldersIds);
                        // The tree nodes are about to be replaced, so the current folder is
                        // remembered by id and looked up again in the new tree. If it no longer
                        // exists, the first root node is selected instead.
                        string nodeIDChosen = currentFolder._id;
                        // BeginUpdate and EndUpdate hold back repainting while the tree is cleared
                        // and filled again.
                        remoteTreeView.BeginUpdate();
                        remoteTreeView.Nodes.Clear();
                        remoteTreeView.Nodes.Add(newTree);
                        newTree.ExpandAll();
                        remoteTreeView.EndUpdate();
                        TreeFolder newNodeChosen = FindFolderNodeInTree(nodeIDChosen);
                        if (newNodeChosen == null)
                            newNodeChosen = (TreeFolder)remoteTreeView.Nodes[0];
                        remoteTreeView.SelectedNode = newNodeChosen;
                    }
                }
            }
            finally
            {
                timerRefresh.Start();
            }
        }
		
		/// <summary>
		/// Fires only when timerTimeout runs a full interval without being restarted. Sign-out, the
		/// switch to sign-in mode and tray cleanup all happen before the message box, so the form
		/// is already reset behind the message.
		/// </summary>
		private void TimerTimeoutTick(object sender, System.EventArgs e)
		{
			ForceSignOut();
			ChangeFormMode(MainFormMode.ModeSignIn);
			
			if (notifyIcon.Visible)
				RemoveFromTray();
			
			
			MessageBox.Show("Your Symphony has disconnected after a long time of inactivity.\nYou may sign in again.");
		}

		/// <summary>
		/// Stopping and then starting a Forms timer restarts its count, so the full interval is
		/// measured from this call.
		/// </summary>
		public void TimerTimeoutRestart()
		{
			// stop and re-start the timer
			timerTimeout.Stop();
			timerTimeout.Start();
		}

		private void MnuSymPrefClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			MnuPrefClick(sender, e);
		}

		private void BtUpgradeClick(object sender, System.EventArgs e)
		{
			SymphonyMain.BtUpgradeClick();
		}

		private void BtUserInfoClick(object sender, System.EventArgs e)
		{
			SymphonyMain.BtUserInfoClick();
		}

		private void BtAccountPrefClick(object sender, System.EventArgs e)
		{
			SymphonyMain.BtAccountPrefClick();
		}

		private void MnuAttachClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			
			// The array length comes from CountSelectedBCFiles. The loop fills it in selection
			// order with the ids of selected items of file type only, so selected folders are
			// skipped.
			string folderId = currentFolder._id;
			string[] selectedFiles = new string[CountSelectedBCFiles()];
			int index = 0;
			foreach (BCItem colItem in remoteListView.SelectedItems)
			{
				if (colItem._itemType == BCItemType.BCFileType)
				{
					selectedFiles[index] = colItem._id;
					index++;
				}
			}
			
			SymphonyURL attachURL = con.URLBuild_SendBCItemsAsAttachment(folderId, selectedFiles);
			// The LinksInNewWindow preference decides whether the send page opens in a new window.
			bool newWindow = pref.GetBool(PrefStrings.LinksInNewWindow);
			AccessWebSite(attachURL.url, "Send file(s)", attachURL.postData, attachURL.headers, newWindow);
		}

		private void MnuEulaClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			eulaFrm.Display();
		}

		/// <summary>
		/// Stats and link panels are refreshed on every update. Only after that does the mail count
		/// decide the tray state.
		/// </summary>
		private void MonitorUpdated(object sender, System.EventArgs e)
		{
			UpdateMailStats();
			newMailLinksPanel1.RefreshLinks();
			newMailLinksPanel1.Refresh();
			popupFrm.RefreshLinks();

			// The count is compared as the string "0". When it matches, MarkNoNewMails takes over
			// and the mail icon and Read menu are left alone.
			if (mon.TotalNewMessages.Equals("0"))
			{
				MarkNoNewMails();
				return;
			}


            try
            {
                // NotifyIcon.Text throws when it is longer than 63 characters. The fallback text
                // leaves out the user name to fit.
                notifyIcon.Text = string.Format("Symphony ({0}) - {1} new mail message(s)", con.username, mon.TotalNewMessages);
            }
            catch
            {
                notifyIcon.Text = string.Format("Symphony - {0} new mail message(s)", mon.TotalNewMessages);
            }

            // Once there is new mail, the tray shows the mail icon, Read is enabled and the
            // no-new-mail label is hidden.
            notifyIcon.Icon = mailIcon.Icon;
			mnuTrayRead.Enabled = true;
			lbNoNewMail.Visible = false;
		}

		/// <summary>
		/// Replaces generalBrowser with a new AxWebBrowser. The three tab controls are removed
		/// first and added back in the same order in the finally block, so the tab is rebuilt even
		/// if building the browser fails.
		/// </summary>
		private void BuildNewBrowser()
		{
			dbg.AddDebug("Building browser");
			ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.tabGeneral.SuspendLayout();
			this.tabGeneral.Controls.Remove(this.generalBrowser);
			this.tabGeneral.Controls.Remove(this.linkMenuPanel);
			this.tabGeneral.Controls.Remove(this.mailStatsPanel);
			try
			{
				this.generalBrowser = new AxSHDocVw.AxWebBrowser();
				this.generalBrowser.BeginInit();
				this.generalBrowser.ContainingControl = this;
				this.generalBrowser.Dock = DockStyle.Fill;
				this.generalBrowser.Enabled = true;
				// The control state is read from the form's resources under the key
				// generalBrowser.OcxState.
				this.generalBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("generalBrowser.OcxState")));
				this.generalBrowser.DownloadBegin +=
					new System.EventHandler(this.GeneralBrowserDownloadBegin);
				
				this.generalBrowser.TabIndex = 69;
			}
			catch(Exception ex)
			{
				// A failure is only logged. The finally block still adds whatever generalBrowser
				// holds at that point.
				dbg.AddDebug("error building browser", ex.Message + "\n" + ex.StackTrace);
			}
			finally 
			{
				this.tabGeneral.Controls.Add(this.generalBrowser);
				this.tabGeneral.Controls.Add(this.linkMenuPanel);
				this.tabGeneral.Controls.Add(this.mailStatsPanel);
				this.tabGeneral.ResumeLayout();
				try 
				{
					// EndInit is matched to the BeginInit above, and any exception it throws is
					// swallowed so the rest of the finally block still runs.
					this.generalBrowser.EndInit();
			
				}
				catch{}
			
		
				this.bigLogo.Visible = true;
				// Forces a full collection after the previous browser control has been dropped
				// from the tab.
				GC.Collect();
			}
		}

		/// <summary>
		/// Checks the same flag as the refresh tick, but on its own timer, so an IP change is
		/// caught even between refresh passes.
		/// </summary>
		private void TimerIPCheckTick(object sender, System.EventArgs e)
		{
			if (SymphonyMain.TransferThreads.IPChangedFlag.GetValue())
			{
				dbg.AddDebug("Timer found ip change");
				IPChanged();
			}
		}

		private void GeneralBrowserDownloadBegin(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
		}

		private void LnkOnlineHelpLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			MnuOnlineHelpClick(null, null);
		}

		public void SetSignInUsername(string username)
		{
			signInPanel.SetUserName(username);
		}

		/// <summary>
		/// On the Briefcase tab, a remote list or tree focus deletes remotely, and any other focus
		/// value deletes locally. On the album tab the action is forwarded. On any other tab
		/// nothing happens.
		/// </summary>
		private void MnuActionDelClick(object sender, System.EventArgs e)
		{
			if(mainTabControl.SelectedTab == tabBriefcase)
			{
				SymphonyMain.DebugWindow.AddDebug("del pressed: BC");
				if (lastFocused == FocusControls.RemoteList || lastFocused == FocusControls.RemoteTree)
				{
					RemoteDelete();
				}
				else
				{
					LocalDelete();
				}
			}		
			else if (mainTabControl.SelectedTab == tabAlbum)
			{
				SymphonyMain.DebugWindow.AddDebug("del pressed: Album");
				albumPanel1.ActionReceived(MenuAction.Delete);
			}
			
		}

		private void StatusBar1DrawItem(object sender, System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
		{
			SF_utils.DrawQuotaPanel(sender, sbdevent);
		}

		private void MnuActionSelectAllClick(object sender, System.EventArgs e)
		{
			if(mainTabControl.SelectedTab == tabBriefcase)
			{
				// Only the list views take select-all. If a tree had focus last, nothing is
				// selected.
				if (lastFocused == FocusControls.RemoteList)
				{
					SF_utils.SelectAll(remoteListView);
				}
				else if (lastFocused == FocusControls.LocalList)
				{
					SF_utils.SelectAll(localListView);
				}
			}
			else if (mainTabControl.SelectedTab == tabAlbum)
			{
				albumPanel1.ActionReceived(MenuAction.SelectAll);
			}
		}

		private void MnuActionDownloadClick(object sender, System.EventArgs e)
		{
			if(mainTabControl.SelectedTab == tabBriefcase)
			{
				BtDownloadClick(null, null);
			}
			else if (mainTabControl.SelectedTab == tabAlbum)
			{
				albumPanel1.ActionReceived(MenuAction.Download);
			}
		}

		private void MnuActionUploadClick(object sender, System.EventArgs e)
		{
			if(mainTabControl.SelectedTab == tabBriefcase)
			{
				BtUploadClick(null, null);
			}
			else if (mainTabControl.SelectedTab == tabAlbum)
			{
				albumPanel1.ActionReceived(MenuAction.Upload);
			}
		}

		/// <summary>
		/// Recomputed each time the menu opens. Album permissions need the album tab and a selected
		/// album, and folder permissions need the Briefcase tab and a current folder.
		/// </summary>
		private void MnuSharingPopup(object sender, System.EventArgs e)
		{
			mnuShrAlbumPerms.Enabled = mainTabControl.SelectedTab == tabAlbum &&
										albumPanel1.AlbumIsSelected();
			mnuShrBCaseFolderPerms.Enabled = mainTabControl.SelectedTab == tabBriefcase &&
				currentFolder != null;
		}

		private void MnuUserNameDrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			SymphonyMain.DebugWindow.AddDebug("drawing");
			// Draws the user name centred both ways in blue inside the bounds the menu gives.
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				SymphonyMain.DebugWindow.AddDebug(e.Bounds.Height.ToString());
				SymphonyMain.DebugWindow.AddDebug(e.Bounds.Width.ToString());
				e.Graphics.DrawString(con.username, e.Font,
					Brushes.Blue, e.Bounds, sf);
			}
		}

		private void MnuUserNameMeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			SymphonyMain.DebugWindow.AddDebug("measuring");
			SizeF stringSize;
			// Width is measured with a fixed 8.25 pt Microsoft Sans Serif rather than the menu
			// font, and the height is fixed at 20. Convert.ToInt32 rounds to the nearest integer
			// with ties to even, so a width of 56.5 becomes 56.
			using (Font font = new Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point))
			{
				stringSize = e.Graphics.MeasureString(con.username, font);
			}

			e.ItemWidth = Convert.ToInt32(stringSize.Width);
			e.ItemHeight = 20;

		}

		private void MnuShrAlbumConnectClick(object sender, System.EventArgs e)
		{
			mainTabControl.SelectedTab = tabAlbum;
			albumPanel1.ConnectOtherAlbum();
		}

		private void MnuShrAlbumPermsClick(object sender, System.EventArgs e)
		{
			if (mainTabControl.SelectedTab == tabAlbum)
			{
				albumPanel1.EditAlbumPermissions();
			}
		}

		/// <summary>
		/// Asks the user to enter a username and tries to connect to others
		/// Briefcase with it.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MnuShrBCaseConnectClick(object sender, System.EventArgs e)
		{
			mainTabControl.SelectedTab = tabBriefcase;
			string usernameOfOther = SymphonyMain.InputForm.GetStringFromUser("Connect to Briefcase", "Connect to the Briefcase of:");

			// Null input and the user's own name are ignored, so only another user's Briefcase is
			// requested.
			if (usernameOfOther != null && !usernameOfOther.Equals(con.username))
            {
                TreeFolder newTree = new TreeFolder();
                // Builds the other user's folder tree into a fresh root node.
                ConnectionStatus stat = con.BC_BuildUserTree(newTree, null, usernameOfOther);

                // ContinueFunc receives the status and a caption for failures, and the method
                // stops when it returns false.
                if (!ContinueFunc(stat, "Can't connect other Briefcase"))
                {
                    return;
                }

                // The tree is added as an extra root beside the user's own tree, and only when the
                // status is StatusOK.
                if (stat.Status == ConnectionStatusTypes.StatusOK)
                    remoteTreeView.Nodes.Add(newTree);
            }
		}

		/// <summary>
		/// Each menu caption is looked up from the language table by its Texts key, grouped by
		/// top-level menu.
		/// </summary>
		public void SetLanguage(LanguageConfig lang)
		{
			// Menu items..
			// Actions
			mnuActions.Text = lang[Texts.MenuActions];
			mnuActionDel.Text = lang[Texts.MenuActionsDelete];
			mnuActionSelectAll.Text = lang[Texts.MenuActionsSelectAll];
			mnuActionUpload.Text = lang[Texts.MenuActionsUpload];
			mnuActionDownload.Text = lang[Texts.MenuActionsDownload];
			// File
			mnuFile.Text = lang[Texts.MenuFile];
			mnuSignout.Text = lang[Texts.MenuFileSignOut];
			mnuExit.Text = lang[Texts.MenuFileExit];
			// Sharing
			mnuSharing.Text = lang[Texts.MenuSharing];
			mnuShrAlbumConnect.Text = lang[Texts.MenuSharingConnectAlbum];
			mnuShrAlbumPerms.Text = lang[Texts.MenuSharingShareAlbum];
			// Account
			mnuAccount.Text = lang[Texts.MenuAccount];
			mnuUpgrade.Text = lang[Texts.MenuAccountUpgrade];
			mnuUserInfo.Text = lang[Texts.MenuAccountUserInfo];
			mnuAccntPref.Text = lang[Texts.MenuAccountAccPrefs];
			mnuSymPref.Text = lang[Texts.MenuAccountSymPrefs];
			// Help
			mnuHelp.Text = lang[Texts.MenuHelp];
			mnuOnlineHelp.Text = lang[Texts.MenuHelpOnline];
			mnuEula.Text = lang[Texts.MenuHelpEula];
			mnuAbout.Text = lang[Texts.MenuHelpAbout];
		}
	}
}
