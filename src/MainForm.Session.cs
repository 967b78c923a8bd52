/*
 * Runs the main window's session user interface. ChangeFormMode switches between the small sign-in
 * form and the full active window; it restores layout and views from preferences and starts or
 * stops the transfer threads and timers. ContinueFunc turns each ConnectionStatus into continue or
 * stop, and shows dialogs only when called on the main thread. The tray methods hide and restore
 * the window, and AccessWebSite sends pages to a new Internet Explorer or to the embedded browser.
 * Most handlers call TimerTimeoutRestart first, and both tray methods lock the two transfer lists,
 * downloads before uploads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Microsoft.Win32;

using ICSharpCode.SharpZipLib.Zip;


using SHDocVw;
using Shell32;
using System.Xml.XPath;
using System.Threading;

namespace elritor
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Puts the remote list in details view and fills column 1 with the size and column 2 with
		/// the modification date. A subitem is added when missing and overwritten when present, so
		/// repeated calls never grow an item. For an item holding only its text (one subitem), the
		/// size is added as index 1 and then the date as index 2; the size must be handled first
		/// for those indexes to line up.
		/// </summary>
		void UpdateRemoteListDetails()
		{
			remoteListView.View=View.Details;												
			string size_str="";
			string mod_date_str="";
			foreach (BCItem item in remoteListView.Items)
			{
				// Only files show a size; folders and other item types get an empty size column.
				if (item._itemType==BCItemType.BCFileType)
				{
					size_str=SF_utils.FileSizeToString(item._size);
				}
				else
				{
					size_str="";
				}

				if (item.SubItems.Count<2)
				{
					item.SubItems.Add(size_str);
				}
				else
				{
					item.SubItems[1].Text=size_str;
				}
				
				// A null or empty date gives an empty column instead of being passed to
				// TimeStamp2String.
				if ((item._modDate==null)||(item._modDate.Equals(String.Empty)))
				{
					mod_date_str="";
				}
				else
				{
					mod_date_str=SF_utils.TimeStamp2String(item._modDate);
				}

				if (item.SubItems.Count<3)
				{
					item.SubItems.Add(mod_date_str);
				}
				else
				{
					item.SubItems[2].Text=mod_date_str;
				}
				
			}
			
		}

		/// <summary>
		/// One handler serves the menu items and their toolbar buttons. Each menu/button pair is
		/// kept checked together, so exactly one of the three pairs ends up checked. ChangeFormMode
		/// also calls it with a null EventArgs, which is never read.
		/// </summary>
		void MnuLocalViewChildClick(object sender, EventArgs e)
		{
			TimerTimeoutRestart();
			if ((sender==mnuLocalViewLarge) || (sender==mnuBtLocalIcons))
			{
				mnuLocalViewLarge.Checked=true;
				mnuBtLocalIcons.Checked=true;
				mnuLocalViewList.Checked=false;
				mnuBtLocalList.Checked=false;
				mnuLocalViewDetails.Checked=false;
				mnuBtLocalDetails.Checked=false;
				localListView.View=View.LargeIcon;
				// Clearing the sort order and comparer drops any ordering left by
				// LocalListViewColumnClick.
				localListView.Sorting=SortOrder.None;
				localListView.ListViewItemSorter=null;
			}
			
			if ((sender==mnuLocalViewList) || (sender==mnuBtLocalList))
			{
				mnuLocalViewLarge.Checked=false;
				mnuBtLocalIcons.Checked=false;
				mnuLocalViewList.Checked=true;
				mnuBtLocalList.Checked=true;
				mnuLocalViewDetails.Checked=false;
				mnuBtLocalDetails.Checked=false;
				localListView.View=View.List;
				localListView.Sorting=SortOrder.None;
				localListView.ListViewItemSorter=null;

			}

			// The details branch does not set View here; it calls UpdateLocalListDetails instead.
			if ((sender==mnuLocalViewDetails) || (sender==mnuBtLocalDetails))
			{
				mnuLocalViewLarge.Checked=false;
				mnuBtLocalIcons.Checked=false;
				mnuLocalViewList.Checked=false;
				mnuBtLocalList.Checked=false;
				mnuLocalViewDetails.Checked=true;
				mnuBtLocalDetails.Checked=true;
				localListView.Sorting=SortOrder.None;
				localListView.ListViewItemSorter=null;
				UpdateLocalListDetails();
			}
			
		}

		/// <summary>
		/// Remote counterpart of MnuLocalViewChildClick with the same pairing of menu items and
		/// buttons. Unlike the local handler, it leaves sorting alone. Its details branch relies on
		/// UpdateRemoteListDetails, which sets View.Details and fills the columns.
		/// </summary>
		void MnuRemoteViewChildClick(object sender, EventArgs e)
		{
			TimerTimeoutRestart();
			if ((sender==mnuRemoteViewLarge) || (sender==mnuBtRemoteIcons))
			{
				mnuRemoteViewLarge.Checked=true;
				mnuBtRemoteIcons.Checked=true;
				mnuRemoteViewList.Checked=false;
				mnuBtRemoteList.Checked=false;
				mnuRemoteViewDetails.Checked=false;
				mnuBtRemoteDetails.Checked=false;
				remoteListView.View=View.LargeIcon;
			}
			
			if ((sender==mnuRemoteViewList) || (sender==mnuBtRemoteList))
			{
				mnuRemoteViewLarge.Checked=false;
				mnuBtRemoteIcons.Checked=false;
				mnuRemoteViewList.Checked=true;
				mnuBtRemoteList.Checked=true;
				mnuRemoteViewDetails.Checked=false;
				mnuBtRemoteDetails.Checked=false;
				remoteListView.View=View.List;
			}

			if ((sender==mnuRemoteViewDetails) || (sender==mnuBtRemoteDetails))
			{
				mnuRemoteViewLarge.Checked=false;
				mnuBtRemoteIcons.Checked=false;
				mnuRemoteViewList.Checked=false;
				mnuBtRemoteList.Checked=false;
				mnuRemoteViewDetails.Checked=true;
				mnuBtRemoteDetails.Checked=true;

				UpdateRemoteListDetails();
			}

			
		}

		void MnuAboutClick(object sender, EventArgs e)
		{
			TimerTimeoutRestart();		
			aboutForm.ShowDialog();
		}

		// ***************************************************************************************************
		public bool AccessWebSite (string url, string title)
		{
			bool new_window=pref.GetBool(PrefStrings.LinksInNewWindow); 
			return AccessWebSite(url,title, null, null, new_window);

		}
		// ***************************************************************************************************
		public bool AccessWebSite (string url, string title, object postData, object headers, bool newWindow)
		{
			
			object o=null;
			SHDocVw.IWebBrowserApp webBrowser=null;
			string msg=null;

			try
			{
				if ( newWindow )
				{
					symphonyStatusBar.StartAction("Launching Internet Explorer");
											
					o=new SHDocVw.InternetExplorerClass();
					
				}	
				else
				{

					// try to restore
					if (notifyIcon.Visible == true)
					{
						RemoveFromTray();
					}
					
					// just in case it's minimized to window
					if (this.WindowState==FormWindowState.Minimized)
					{
						this.WindowState=FormWindowState.Normal;
					}

					if (! mainTabControl.SelectedTab.Equals(tabGeneral))
					{
						mainTabControl.SelectedTab=tabGeneral;
					}
						
				
				}			
			}
			catch (Exception e )
			{
				msg=String.Format(String.Format("Cannot start Internet Explorer:\n {0}",e  ),new object[0]);				
				MessageBox.Show(msg, "Can't start Internet Explorer" , MessageBoxButtons.OK, MessageBoxIcon.Error);
				symphonyStatusBar.StopAction();
				return false;

			}

			try
			{
				symphonyStatusBar.StartAction("Accessing web site");
				if ( newWindow )
				{
					// The new Internet Explorer object is used through IWebBrowserApp; it is made
					// visible before it navigates.
					webBrowser=(SHDocVw.IWebBrowserApp)o;
					
					webBrowser.Visible=true;
										
					// The same null variable is passed by reference as both the flags and the
					// target frame arguments of Navigate.
					object o2=null;
				
					webBrowser.Navigate(url,ref o2,ref o2,ref postData, ref headers);
				}
				else
				{
					// Hides bigLogo, which ChangeFormMode shows on entering active mode, before
					// the embedded browser loads the page.
					bigLogo.Visible=false;
					object o2=null;
					generalBrowser.Navigate(url,ref o2,ref o2,ref postData, ref headers);


				}
				symphonyStatusBar.StopAction();
				
			}
			catch (Exception e )
			{
				msg=String.Format(String.Format("Internet Explorer error:\n {0}",e  ),new object[0]);
				MessageBox.Show(msg, "Internet Explorer Error" , MessageBoxButtons.OK, MessageBoxIcon.Error);
				symphonyStatusBar.StopAction();
				return false;

			}
			return true;
	
		}

		
		
		/// <summary>
		/// Online help always opens a new window, whatever the LinksInNewWindow preference says.
		/// The wait cursor covers the launch.
		/// </summary>
		void MnuOnlineHelpClick(object sender, EventArgs e)
		{
			TimerTimeoutRestart();
			string url="http://www.vendor.example/site/help/Symphony/Symphony-FAQ.html";
			this.Cursor = Cursors.WaitCursor;
			AccessWebSite(url,"Online help", null, null, true);			
			this.Cursor = Cursors.Default;
		}


		void MnuPrefClick(object sender, EventArgs e)
		{
			TimerTimeoutRestart();
			prefForm.ShowDialog();

		}
		
		/// <summary>
		/// Counts the selected remote items that are files; folders and other types are not
		/// counted.
		/// </summary>
		private int CountSelectedBCFiles()
		{
			int count=0;
			foreach (BCItem item in remoteListView.SelectedItems)
			{
				if (item._itemType == BCItemType.BCFileType)
				{
					count++;
				}
			}
			
			return count;
		}
		/// <summary>
		/// All five items start disabled and are enabled according to the control that raised the
		/// menu. In the list, any selection enables delete, at least one file enables attach, and
		/// only a single selection enables rename and the description items. For example, three
		/// files plus a folder selected enables delete and attach but not rename.
		/// </summary>
		void ContextMenu1Popup(object sender, EventArgs e)
		{
			TimerTimeoutRestart();
			SymphonyMain.DebugWindow.AddDebug(sender.GetType().Name);
			mnuRenameItem.Enabled=false;
			mnuDeleteItem.Enabled=false;
			mnuItemViewDescription.Enabled=false;
			mnuEditDescription.Enabled=false;
			mnuAttach.Enabled=false;
			// The items act on the control clicked: under Mono a right-click does not always focus it.
			lastFocused=(contextMenu1.SourceControl==remoteTreeView) ? FocusControls.RemoteTree : FocusControls.RemoteList;

			if ((contextMenu1.SourceControl==remoteListView) && 
				(remoteListView.SelectedItems.Count > 0))
			{	
				mnuDeleteItem.Enabled=true;
				if (CountSelectedBCFiles()>0)
				{
					mnuAttach.Enabled=true;
				}

				// first check if we are multiple select
				if (remoteListView.SelectedItems.Count==1)
				{
					mnuRenameItem.Enabled=true;			
					mnuItemViewDescription.Enabled=true;
					mnuEditDescription.Enabled=true;
				}				
			}
			else if (contextMenu1.SourceControl==remoteTreeView)
			{
				// pointX and pointY were saved by the tree MouseDown handlers on a right click.
				// Both trees share these fields, so they hold the last right-click position in
				// either tree.
				TreeNode node2 = remoteTreeView.GetNodeAt(pointX,pointY);

				if (node2!=null)
				{
					// Selecting the node under the pointer makes the menu actions apply to it
					// rather than to the previous selection. A root node (no parent) enables
					// nothing.
					remoteTreeView.SelectedNode=node2;
					if (remoteTreeView.SelectedNode.Parent != null)
					{				
						mnuRenameItem.Enabled=true;	
						mnuDeleteItem.Enabled=true;
						mnuItemViewDescription.Enabled=true;
						mnuEditDescription.Enabled=true;
					}
				}
			}

		}

		/// <summary>
		/// Rename and delete for the local side. In the list, only the first selected item's type
		/// is checked: if it is a volume, nothing is enabled. In the tree, the top node never
		/// enables anything, and other nodes do only when the FolderItem in their Tag is part of
		/// the file system.
		/// </summary>
		void ContMnuLocalPopup(object sender, EventArgs e)
		{
			TimerTimeoutRestart();
			mnuRenameItem2.Enabled=false;
			mnuDeleteItem2.Enabled=false;	
			lastFocused=(contMnuLocal.SourceControl==localTreeView) ? FocusControls.LocalTree : FocusControls.LocalList;

			if ((contMnuLocal.SourceControl==localListView) && 
				(localListView.SelectedItems.Count>0))
			{
				if (((LocalItem)localListView.SelectedItems[0])._itemType !=
					LocalItemType.LocalVolumeType)
				{
					mnuDeleteItem2.Enabled=true;

					// first check if we are multiple select
					if (localListView.SelectedItems.Count==1)
					{
						mnuRenameItem2.Enabled=true;
					}
				}
																
			}
			else if (contMnuLocal.SourceControl==localTreeView)
			{
				TreeNode node2 = localTreeView.GetNodeAt(pointX,pointY);

				if (node2!=null)
				{
					if (node2!=localTreeView.Nodes[0])
					{
						// cannot trust the property variable here (problem
						// with MyDocuments)
						FolderItem fitem=(FolderItem)node2.Tag;
						if (fitem.IsFileSystem)
						{
							mnuRenameItem2.Enabled=true;	
							mnuDeleteItem2.Enabled=true;
						}							
					}

				}

			}
		}
				
		
		// right click
		void RemoteTreeViewMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button==MouseButtons.Right)
			{
				// Saves the pointer position so ContextMenu1Popup can find the tree node that was
				// right-clicked.
				pointX=e.X;
				pointY=e.Y;
			}
		}


		// right click
		void LocalTreeViewMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button==MouseButtons.Right)
			{
				// Saves the pointer position so ContMnuLocalPopup can find the tree node that was
				// right-clicked.
				pointX=e.X;
				pointY=e.Y;
			}
		}


		/// <summary>
		/// Both sizes are 264 high. 580 wide leaves room for the image shown by ShowTextImage; 288
		/// matches the sign-in size that ChangeFormMode sets.
		/// </summary>
		public void SetOTA(bool ota, string id, string imgSrc)
		{
			signInPanel.OTAon=ota;
			if (ota)
			{
				this.Size=new Size(580, 264);
				signInPanel.ShowTextImage(imgSrc, id);											
						
			}
			else
			{
				this.Size=new Size(288, 264);
				
			}
		}

		private void ChangeFormMode(MainFormMode mode)
		{
			// Shorthand that passes false for ota.
			ChangeFormMode(mode, false);
		}

		/// <summary>
		/// Both modes first blank the embedded browser. Active mode restores the menu, border,
		/// size, location and maximized state, the list views, panel widths and default tab, and
		/// then starts the transfer threads, the thumbnail thread and the timers. Sign-in mode
		/// stops timers and threads first, shrinks the form back, clears the session caches and
		/// drops the session id. The shared tail sets visibility and lays out the toolbar and tab
		/// control for the new size.
		/// </summary>
		private void ChangeFormMode(MainFormMode mode, bool ota)
		{

			bool active=false;
			object o=null;
			generalBrowser.Navigate("about:blank",ref o,ref o,ref o,ref o);
			if (mode==MainFormMode.ModeActive)
			{
				active=true;

				int size_x=pref.GetInt(PrefStrings.XSize);
				int size_y=pref.GetInt(PrefStrings.YSize);

				// Under Mono setting the menu restores the client size last set, and a form made
				// sizable keeps the sign-in panel's fixed size hints (min = max) until a maximum size
				// replaces them, so the size is set after both and a maximum is set and cleared.
				this.Menu=mainMenu1;
				this.FormBorderStyle=FormBorderStyle.Sizable;
				this.MaximumSize=new Size(short.MaxValue, short.MaxValue);
				this.MaximumSize=Size.Empty;
				this.Size=new Size(size_x, size_y);

				int loc_x=pref.GetInt(PrefStrings.XLocation);
				int loc_y=pref.GetInt(PrefStrings.YLocation);

				this.Location=new Point(loc_x, loc_y);

				if (pref.GetBool(PrefStrings.MaxWindowState))
				{
					this.WindowState=FormWindowState.Maximized;
					// A maximized window replaces the saved width with the working area width
					// minus 4, so curPanelRatio is taken against the visible width.
					size_x=Screen.PrimaryScreen.WorkingArea.Width-4;
				}
				else
				{									
					// reset pref from possible maximized window
					pref.SetBool(PrefStrings.MaxWindowState, false);
				}

				symphonyStatusBar.ShowTransfers();

				this.Text= String.Format("Symphony - {0}", con.fullUsername);							
				
				lbBriefcase.Text=String.Format("{0}'s briefcase", con.username);


				// set remote
				
				int defaultView=pref.GetInt(PrefStrings.BCaseDefaultRemoteView);
				// Calling the view handlers keeps the menu checks consistent with the view. A
				// preference value that matches no case leaves the current view as it is.
				switch (defaultView)
				{
					case (int)Constants.ElriTorViewTypes.VirtFolderViewLarge:
						MnuRemoteViewChildClick(mnuRemoteViewLarge, null);
						break;
					case (int)Constants.ElriTorViewTypes.VirtFolderViewSmall:
						MnuRemoteViewChildClick(mnuRemoteViewList, null);
						break;
					case (int)Constants.ElriTorViewTypes.VirtFolderViewDetails:
						MnuRemoteViewChildClick(mnuRemoteViewDetails, null);
						break;
				}

				// set local
				defaultView=pref.GetInt(PrefStrings.BCaseDefaultLocalView);
				
			
			

				switch (defaultView)
				{
					case (int)Constants.ElriTorViewTypes.VirtFolderViewLarge:
						MnuLocalViewChildClick(mnuLocalViewLarge, null);						
						break;
					case (int)Constants.ElriTorViewTypes.VirtFolderViewSmall:
						MnuLocalViewChildClick(mnuLocalViewList, null);						
						break;
					case (int)Constants.ElriTorViewTypes.VirtFolderViewDetails:
						MnuLocalViewChildClick(mnuLocalViewDetails, null);						
						break;
				}

				int remoteTreeWidth=pref.GetInt(PrefStrings.BCaseRemoteTreeWidth);
				int remoteListWidth=pref.GetInt(PrefStrings.BCaseRemoteListWidth);

				// The remote panel width is the tree width plus the list width plus 3; for
				// example, 200 and 400 give 603.
				remotePanel.Size=new Size(remoteTreeWidth+remoteListWidth+3,0);
				remoteTreeView.Width=remoteTreeWidth;
				remoteListView.Width=remoteListWidth;			

				localTreeView.Width=pref.GetInt(PrefStrings.BCaseLocalTreeWidth);
				localListView.Width=pref.GetInt(PrefStrings.BCaseLocalListWidth);	

				albumPanel1.ApplyPrefs();

				// Remote panel width as a fraction of the form width; for example, 603 over 800
				// gives 0.75375.
				curPanelRatio=((double)remotePanel.Width)/((double)size_x);
				bigLogo.Visible=true;


				string tl=pref.GetString(PrefStrings.DefaultTab);

	
				// Any DefaultTab value other than these three keeps the current tab.
				if (tl=="General")
				{
					mainTabControl.SelectedTab=tabGeneral;
				}
				else if (tl=="Briefcase")
				{
					mainTabControl.SelectedTab=tabBriefcase;
				}
				else if (tl=="Album")
				{
					mainTabControl.SelectedTab=tabAlbum;
				}


				// The threads and timers start only after the layout and views are in place.
				SymphonyMain.TransferThreads.InitThreads();
				SymphonyMain.AlbumThumbnailsThread.StartThread();

				StartTimers();
									


			}
			else if (mode==MainFormMode.ModeSignIn)
			{				
				// Timers stop before the threads, so no refresh, monitor or timeout tick runs
				// while the session is being torn down.
				StopTimers();
				SymphonyMain.TransferThreads.StopThreads();				

				SymphonyMain.AlbumThumbnailsThread.StopThread();

				// if in full screen full photo mode, stop and wait for transfer threads to 
				// finish -- howeve, a transfer thread cannot call a method in
				// photo viewer, so, signout will hang until photoviewer responds
				SymphonyMain.PhotoViewer.PrepareDispose();



				this.FormBorderStyle=FormBorderStyle.FixedDialog;
				this.WindowState=FormWindowState.Normal;
				symphonyStatusBar.HideTransfers();							

				this.Size=new Size(288,264);
				// Returns the window to the position StartLogin saved at the first sign-in.
				this.Location=new Point(OriginalLocation.X, OriginalLocation.Y);

								
				this.Text="Symphony";
				this.Menu=null;

				// Cached remote folder ids, images and albums belong to the old session and are
				// cleared before anyone signs in again.
				remoteFoldersIds.Clear();

				SymphonyMain.RemoteImages.Clear();
				albumPanel1.Clear();
				SymphonyMain.UserAlbums.Clear();
				

				symphonyStatusBar.StopAction();
				this.Cursor = Cursors.Default;
				// A null sid marks the session as signed out; RemoveFromTray and MainFormClosing
				// test it.
				con.sid=null;

				// Forces a collection once the session caches have been cleared.
				GC.Collect();
			}


			// The sign-in panel shows only in sign-in mode, and the maximize box appears only in
			// active mode.
			signInPanel.Visible=!active;
			this.MaximizeBox=active;
			// Mono lays out no hidden control: these stayed put while the form shrank and took
			// their edge offsets from there, so they are placed against its right and bottom edges.
			generalToolBar.Left=this.ClientSize.Width-generalToolBar.Width;
			mainTabControl.Size=new Size(this.ClientSize.Width, this.ClientSize.Height-mainTabControl.Top-symphonyStatusBar.Height);
			generalToolBar.Visible=active;
			mainTabControl.Visible=active;
			
			this.Refresh();

			this.Cursor = Cursors.Default;
		}

		private void LocalListViewAfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			TimerTimeoutRestart();
			// Label editing is on only while a new folder is named (MnuNewFolder2Click).
			localListView.LabelEdit=false;
			string labelToTry;
			LocalItem item=(LocalItem)(localListView.Items[e.Item]);
			// A null label means the edit was cancelled, so the folder keeps its current name.
			if (e.Label!=null)
			{
				labelToTry=e.Label;
			}
			else
			{	// name wasn't changed
				labelToTry=item.Text;
				
			}
			
			string dir_str=((DirectoryNode)localTreeView.SelectedNode).GetRealPath();

			// The edited label renames the new folder under the selected tree node.
			if (labelToTry!=item.Text)
			{
				try
				{
					// The new path joins the selected tree node's real path, a backslash and the
					// label; for example, C:\Data and Photos give C:\Data\Photos. If MoveTo
					// throws, the edit is cancelled so the item keeps its old label, and the error
					// is shown.
					item._dirInfo.MoveTo(dir_str+"\\"+labelToTry);
				}
				catch(Exception eee)
				{
					e.CancelEdit=true;
					MessageBox.Show("An error has occured: " + eee.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			// just in case...
			localTreeView.rereadNode(localTreeView.SelectedNode);
			item._itemType=LocalItemType.LocalFolderType;
			item._size=0;
						
		}

		/// <summary>
		/// Routes each remote toolbar button to its handler by comparing button identity; a button
		/// that matches none does nothing.
		/// </summary>
		private void RemoteToolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			TimerTimeoutRestart();
			if (e.Button==remoteToolBarDelete)
			{
				RemoteDelete();
			}						
			else if (e.Button==remoteToolBarNewFolder)
			{				
				BtNewFolderClick(sender, e);
			}						
			else if (e.Button==remoteToolBarRefresh)
			{				
				RefreshRemote();				
			}						
			else if (e.Button==remoteToolBarUp)
			{				
				BtUpClick(sender, e);
			}						
			else if (e.Button==remoteToolBarDownload)
			{				
				BtDownloadClick(sender, e);
			}
			else if (e.Button==remoteToolBarHome)
			{						
				BtHomeClick(sender, e);								
			}
		}

		/// <summary>
		/// Local toolbar routing works the same way as RemoteToolBarButtonClick.
		/// </summary>
		private void LocalToolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			TimerTimeoutRestart();
			if (e.Button==localToolBarNewFolder)
			{
				MnuNewFolder2Click(sender, e);
			}						
			else if (e.Button==localToolBarDelete)
			{				
				LocalDelete();				
			}						
			else if (e.Button==localToolBarRefresh)
			{					
					RefreshLocal();				
			}						
			else if (e.Button==localToolBarUp)
			{							
				MnuUp2Click(sender, e);				
			}						
			else if (e.Button==localToolBarHome)
			{			
					MnuHome2Click(sender,e);				
				
			}			
			else if (e.Button==localToolBarUpload)
			{
				BtUploadClick(sender, e);
			}
		}
		/// <summary>
		/// General toolbar routing; upgrade passes null sender and arguments to BtUpgradeClick.
		/// </summary>
		private void GeneralToolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			TimerTimeoutRestart();
			if (e.Button==toolBarPref)
			{
				MnuPrefClick(sender, e);
			}						
			else if (e.Button==toolBarHelp)
			{				
				MnuOnlineHelpClick(sender, e);
			}							
			else if (e.Button==toolBarSignout)
			{				
				BtSignoutClick(sender, e);
			}
			else if (e.Button==toolBarTray)
			{
				minimizeToTray();
			}
			else if (e.Button==toolBarUpgrade)
			{
				BtUpgradeClick(null, null);
			}
			
		}

		/// <summary>
		/// Locks downloads before uploads, in the same order as RemoveFromTray, so neither method
		/// waits on a lock the other holds. Each UI step has its own try, so a failure in one still
		/// lets the window hide.
		/// </summary>
		private void minimizeToTray()
		{
			lock (transferListDownloads)
			{
				lock(transferListUploads)
				{
					notifyIcon.Visible=true;
					
					// turn-off for one additional syncronization if it was there
					localTreeView.AfterSelect-=localAfterSelectHandler;

					try
					{
						generalBrowser.Visible=false;
					}
					catch
					{
						dbg.AddDebug("caught exception");
					}
					try
					{
						this.ShowInTaskbar=false;
					}
					catch
					{					
					}
					
					try
					{
						this.Visible=false;
					}
					catch
					{
						dbg.AddDebug("caught exception 2");
					}
				}
			}
		}


		/// <summary>
		/// Clicking a column toggles the order, and the first click after None gives Ascending. A
		/// new comparer carries the column index and the order before Sort runs.
		/// </summary>
		void LocalListViewColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			TimerTimeoutRestart();
			// handle this in case the double visualization in details mode doesn't work
			localListView.Columns[0].Width=localListView.Columns[0].Width;

			// Same toggling logic as the remote list; Sorting was cleared to None when the view
			// mode changed.
			if (localListView.Sorting==SortOrder.Ascending)
			{
				localListView.Sorting=SortOrder.Descending;
			}
			else
			{
				localListView.Sorting=SortOrder.Ascending;
			}

			
			localListView.ListViewItemSorter=new LocalListViewItemComparer(e.Column,localListView.Sorting);
			localListView.Sort();
		}

		void RemoteListViewColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			TimerTimeoutRestart();

			// handle this in case the double visualization in details mode doesn't work
			remoteListView.Columns[0].Width=remoteListView.Columns[0].Width;

			if (remoteListView.Sorting==SortOrder.Ascending)
			{
				remoteListView.Sorting=SortOrder.Descending;
			}
			else
			{
				remoteListView.Sorting=SortOrder.Ascending;
			}

			
			remoteListView.ListViewItemSorter=new RemoteListViewItemComparer(e.Column,remoteListView.Sorting);
			remoteListView.Sort();
		}

		private void UpdatePref(Pref pref)
		{
			if (pref==null)
			{
				return;
			}
			
			return;
		}


		/// <summary>
		/// Main-thread overload: dialogs and mode changes are allowed.
		/// </summary>
		public bool ContinueFunc(ConnectionStatus stat, string failureMsg)
		{
			return ContinueFunc(stat, failureMsg, true);
		}

		/// <summary>
		/// ContinueFunc for worker threads: no message, no UI
		/// </summary>
		public bool ContinueFunc(ConnectionStatus stat)
		{
			// Passes a null message and false for mainThread, so the status branches change no UI.
			return ContinueFunc(stat, null, false);
		}

		/// <summary>
		/// Shows that a sign-in is in progress, and keeps the window's place of the first sign-in
		/// </summary>
		public void StartLogin()
		{
			this.Cursor = Cursors.WaitCursor;
			symphonyStatusBar.StartAction("Signing in");
			if (firstSignIn)
			{
				// Only the first sign-in saves the location, and ChangeFormMode restores it on
				// every return to sign-in mode.
				OriginalLocation = Location;
				firstSignIn = false;
			}
		}

		/// <summary>
		/// Returns true for OK, OldVersion and BadEncoding; the last also shows a warning. Every
		/// other status returns false. LoggedOut, Timeout and FatalError switch to sign-in mode,
		/// and Retry only shows a message. On a worker thread (mainThread false) none of this UI
		/// runs; for example, a worker seeing Timeout just gets false.
		/// </summary>
		public bool ContinueFunc(ConnectionStatus stat, string failureMsg, bool mainThread)
		{					
			// regular
			if ((stat.Status==ConnectionStatusTypes.StatusOK) || (stat.Status==ConnectionStatusTypes.StatusOldVersion))
			{
				return true;
			}
			
			else if (stat.Status==ConnectionStatusTypes.StatusBadEncoding)
			{
				if (mainThread)
				{
					string s="Some items may not have been presented due to encoding errors.\n";
					s+="Some descriptions for shown items may not be displayed due to encoding errors.";
					MessageBox.Show(s, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);				
				}
					
				return true;
			}
			// pre-determined errors
			else if (stat.Status==ConnectionStatusTypes.StatusLoggedOut)
			{				
				if (mainThread)
				{
					string s="Sorry, but you are already logged out of your account.\n";
					s+="To login again you'll have to re-enter your username and password.";
					MessageBox.Show(s, "Already Logged Out", MessageBoxButtons.OK, MessageBoxIcon.Error);				
					ChangeFormMode(MainFormMode.ModeSignIn);
				}
				return false;
			}
			else if (stat.Status==ConnectionStatusTypes.StatusTimeout)
			{
				if (mainThread)
				{
					string s="Sorry, but your account has timed out.\n";
					s+="To login again you'll have to re-enter your username and password.";
					MessageBox.Show(s, "Already Logged Out", MessageBoxButtons.OK, MessageBoxIcon.Error);				
					ChangeFormMode(MainFormMode.ModeSignIn);
				}
				return false;
			}
			// unpredictable error
			else if (stat.Status==ConnectionStatusTypes.StatusFatalError)
			{
				if (mainThread)
				{
					string s="Server doesn't respond. Please try to login again in a few seconds.\n";
					s+="If login still doesn't succeed, send mail to symphony@vendor.example";
				
					MessageBox.Show(s, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);				
					ChangeFormMode(MainFormMode.ModeSignIn);
				}
				return false;
			}
			// hanging thread
			else if (stat.Status==ConnectionStatusTypes.StatusRetry)
			{
				if (mainThread)
				{
					String errorMsg = "Server doesn't respond. Please try again in a few seconds.\n"+
						              "If you don't succeed, sign out and then try again to sign in.";
					MessageBox.Show(errorMsg, "Please retry", MessageBoxButtons.OK, MessageBoxIcon.Error);				
				}
					
				return false;
			}
			else if (stat.Status==ConnectionStatusTypes.StatusIPChanged)
			{
				// On the main thread, IPChanged runs the password dialog loop; a worker only
				// raises the flag for the transfer threads.
				if (mainThread)
				{
					IPChanged();
				}
				else
				{
					SymphonyMain.TransferThreads.IPChangedFlag.SetValue(true);
				}
				return false;

			}
			
			else if (failureMsg!=null)
			{
				if (mainThread)
				{
					MessageBox.Show(stat.Message, failureMsg, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			
			return false;
		}


		private void MnuSignoutClick(object sender, EventArgs e)
		{			
			// The form returns to sign-in mode only if SignOut succeeds.
			if (SignOut())			
			{
				ChangeFormMode(MainFormMode.ModeSignIn);				
			}
			
		}

		private void MnuExitClick(object sender, EventArgs e)
		{
			// Exit takes the same path as the sign-out button.
			BtSignoutClick(sender,e);
		}

		public void MarkNoNewMails()
		{			
			// Sets the tray tooltip and the no-mail icon, disables the tray read item and hides
			// the popup.
			notifyIcon.Text=String.Format("Symphony ({0}) - double click to restore", con.username);
			notifyIcon.Icon=nomailIcon.Icon;
			mnuTrayRead.Enabled=false;

			lbNoNewMail.Visible=true;

			popupFrm.Disappear();
		}

		public void UpdateMailStats()
		{
			lbInboxCount.Text=mon.InboxTotalMessages;
			lbTotalMessagesCount.Text=mon.TotalMessages;
			lbTotalNewMessagesCount.Text=mon.TotalNewMessages;
		}

		/// <summary>
		/// Polls the server. A failing status stops here after ContinueFunc has shown its message
		/// or changed mode; otherwise the popup logic runs. Any exception is swallowed, so a failed
		/// poll changes nothing.
		/// </summary>
		public void MonitorDirect()
		{
			try
			{
				ConnectionStatus stat=con.Monitor();
				
				if (! ContinueFunc(stat, "Can't check for new mail"))
				{
					return;
				}

				MonitorIndirect();				
			}
			catch
			{
			}
		
		}

		public void MonitorIndirect()
		{
			// Junk mail is ignored unless PopupOnJunk is set.
			mon.IgnoreJunk=! pref.GetBool(PrefStrings.PopupOnJunk);
			
			int popupTimeout=pref.GetInt(PrefStrings.PopupAutoClose);
			popupFrm.ChangeLifeTime(popupTimeout);

			string popupType=pref.GetString(PrefStrings.PopupOnNewMail);
			if (popupType!=null)
			{
				// "always" shows the popup whenever there is new mail. "tray" shows it only while
				// the tray icon is visible. Null or any other value never shows it.
				if ((popupType.Equals("always")) ||
					((popupType.Equals("tray")) && 
					  (notifyIcon.Visible)))
				{
					if (mon.HasNewMail())
					{
						popupFrm.Appear();
						this.Activate();
					}
				}
			}
		}

		private void LbInboxLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			TimerTimeoutRestart();
			// The session id is placed in the query of the inbox address built from con.website.
			string url=String.Format("{0}foldersmailbox?FirstMail&{1}&inbox", con.website, con.sid);
			AccessWebSite(url, "Inbox");			
		}

		private void LnkSignUpLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			TimerTimeoutRestart();
			// The main form stays hidden while the agreement dialog is open.
			this.Hide();
			SymphonyMain.AgreementForm.ShowDialog();
			this.Show();
		}


		// ***********************************************************

		private void NotifyIconDoubleClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			RemoveFromTray();
		}

		/// <summary>
		/// Stops the same four as StartTimers starts: the refresh timer, monitor thread, timeout
		/// timer and IP check timer.
		/// </summary>
		private void StopTimers()
		{
			timerRefresh.Stop();
			SymphonyMain.MonitorThread.Stop();
			timerTimeout.Stop();
			timerIPCheck.Stop();
		}

		private void StartTimers()
		{
			timerRefresh.Start();
			SymphonyMain.MonitorThread.Start();
			timerTimeout.Start();
			timerIPCheck.Start();
		}

		/// <summary>
		/// Stops the transfer threads and timers, then shows the password dialog again until a
		/// re-sent password returns OK. A wrong password or another error shows a message and
		/// loops. A null PassResult means leaving: the user is signed out and the program exits,
		/// and if SignOut fails the dialog appears again. After success the flag is cleared and the
		/// threads and timers restart.
		/// </summary>
		public void IPChanged()
		{			
			SymphonyMain.TransferThreads.StopThreads("IP has changed", false);
						
			// stop timers
			StopTimers();		
				

			IPChangedForm ipForm=new IPChangedForm(this);
			
			bool done=false;
						
			while (!done)
			{
				ipForm.ShowDialog();
				string pass=ipForm.PassResult;
				if (pass!=null)	
				{
					
					ConnectionStatus stat=con.ReSendPassword(pass);					
										

					if (stat.Status==ConnectionStatusTypes.StatusOK)
					{
						done=true;
					}					
					else if (stat.Status==ConnectionStatusTypes.StatusBadUserPassword)
					{
						MessageBox.Show("Sorry, but password is wrong. Please re-enter the password", "Wrong password" , MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{						
						MessageBox.Show(stat.Message, "Error" , MessageBoxButtons.OK, MessageBoxIcon.Error);						
					}
				}				
				else if (SignOut()) // exit, signed out first as every exit is
				{
					SymphonyMain.Exit();
					
					return;
					
				}
			}


			SymphonyMain.TransferThreads.IPChangedFlag.SetValue(false);
			
			// start the threads
			SymphonyMain.TransferThreads.InitThreads();
			
			// timers
			StartTimers();						
			
		}

		private void RemoveFromTray()
		{
			lock (transferListDownloads)
			{
				lock(transferListUploads)
				{
					// below is a fix in case it's minimized
					if (this.WindowState==FormWindowState.Minimized)
					{
						this.WindowState=FormWindowState.Normal;
					}
					notifyIcon.Visible=false;
					this.ShowInTaskbar=true;
					this.Visible=true;
					// Mono makes the window anew for ShowInTaskbar and stacks the tab control over the toolbar;
					// its BringToFront does nothing for the first control, which the toolbar is from the
					// first restore on, so the toolbar goes to the back first
					generalToolBar.SendToBack();
					generalToolBar.BringToFront();
				
					// The embedded browser is rebuilt only while a session is open.
					if (con.sid!=null)
					{
						BuildNewBrowser();
					}
					this.Activate();
						
					// Adds back the handler that minimizeToTray removed.
					localTreeView.AfterSelect+=localAfterSelectHandler;
				}
			}

		}

		private void MnuTrayRestoreClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();
			RemoveFromTray();
		}

		private void MnuTrayReadClick(object sender, System.EventArgs e)
		{
			TimerTimeoutRestart();

			// Does nothing unless the monitor has links. Otherwise it restores the window, shows
			// the General tab and opens the first new-mail link.
			if (mon.CountLinks()>0)
			{
				RemoveFromTray();
				if (! mainTabControl.SelectedTab.Equals(tabGeneral))
				{
					mainTabControl.SelectedTab=tabGeneral;
				}


				newMailLinksPanel1.ClickFirstLink();
			}
		}

		private void MnuTrayExitClick(object sender, System.EventArgs e)
		{
			// Exits only after a successful sign-out, hiding the tray icon first.
			if (SignOut())
			{
				notifyIcon.Visible=false;
				SymphonyMain.Exit();
			}			
		}



		private void MainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SymphonyMain.DebugWindow.AddDebug("MainForm Closing...");
			// A signed-in session must sign out before closing, and a failed sign-out cancels the
			// close. With no session the form closes directly.
			if (con.sid!=null)
			{
				this.Cursor = Cursors.WaitCursor;
				if (!SignOut())
				{					
					e.Cancel=true;
					this.Cursor = Cursors.Default;
					SymphonyMain.DebugWindow.AddDebug("MainForm Closing Cancelled...");
					return;
				}
				else
				{
					
					this.Cursor = Cursors.Default;
				}
			}
			SymphonyMain.DebugWindow.AddDebug("Done MainForm Closing...");
		}


		private void BtDownloadsClearClick(object sender, System.EventArgs e)
		{
			// Delegates to RemoveNonWaitingOrActive on the download list.
			transferListDownloads.RemoveNonWaitingOrActive();
		}

		private void BtDownloadCancelClick(object sender, System.EventArgs e)
		{		
			if (transferListDownloads.SelectedItems.Count==0)
			{
				return;
			}
			// Cancels each selected download; an empty selection returns at once.
			foreach (ListViewItem item in transferListDownloads.SelectedItems)
			{					
				transferListDownloads.CancelTransfer(item);		
			}
		}

		private void BtDownloadsCancelAllClick(object sender, System.EventArgs e)
		{
			if (transferListDownloads.Items.Count==0)
			{
				return;
			}
			// Cancels every download in the list.
			foreach (ListViewItem item in transferListDownloads.Items)
			{					
					transferListDownloads.CancelTransfer(item);
			}
		}

		private void BtUploadsClearClick(object sender, System.EventArgs e)
		{
			transferListUploads.RemoveNonWaitingOrActive();
		}

		private void BtUploadsCancelClick(object sender, System.EventArgs e)
		{
			if (transferListUploads.SelectedItems.Count==0)
			{
				return;
			}
			// Cancels each selected upload; an empty selection returns at once.
			foreach (ListViewItem item in transferListUploads.SelectedItems)
			{
					transferListUploads.CancelTransfer(item);							
			}
		}

		private void BtUploadsCancelAllClick(object sender, System.EventArgs e)
		{
			if (transferListUploads.Items.Count==0)
			{
				return;
			}
			// Cancels every upload in the list.
			foreach (ListViewItem item in transferListUploads.Items)
			{
					transferListUploads.CancelTransfer(item);
			
			}
		}
				
	}
}
