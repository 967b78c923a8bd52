#region needed usings

using System;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;
using Shell32;

#endregion

namespace elritor
{
	/// <summary>
	/// MainForm is the "meat" of the application
	///  - displays the desktop view
	///  - displays the remote view
	///  - moves and renames files client-side and via the server
	///  - asynchronusly uploads and downloads files
	///  - displays mail and folder stats from the remote server
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Designer-built layout. Controls stay hidden except the sign-in panel: mainTabControl and
		/// generalToolBar start with Visible false, so other code must reveal them after sign-in.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.components = new System.ComponentModel.Container();
			this.remoteToolBarUp = new System.Windows.Forms.ToolBarButton();
			this.remoteToolBarDelete = new System.Windows.Forms.ToolBarButton();
			this.mnuRefresh = new System.Windows.Forms.MenuItem();
			this.remoteSmallIconsList = new System.Windows.Forms.ImageList(this.components);
			this.remoteToolBarView = new System.Windows.Forms.ToolBarButton();
			this.mnuBtRemoteList = new System.Windows.Forms.MenuItem();
			this.lbTransferUploads = new System.Windows.Forms.Label();
			this.mnuRemoteViewList = new System.Windows.Forms.MenuItem();
			this.mnuActionPaste = new System.Windows.Forms.MenuItem();
			this.nomailIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mnuActionCut = new System.Windows.Forms.MenuItem();
			this.lbTotalNewMessages = new System.Windows.Forms.Label();
			this.mnuSep4 = new System.Windows.Forms.MenuItem();
			this.lbTotalMessages = new System.Windows.Forms.Label();
			this.mnuSep3 = new System.Windows.Forms.MenuItem();
			this.mnuAttach = new System.Windows.Forms.MenuItem();
			this.mnuUpgrade = new System.Windows.Forms.MenuItem();
			this.mnuSharing = new System.Windows.Forms.MenuItem();
			this.mnuSymPref = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.contMnuLocalView = new System.Windows.Forms.ContextMenu();
			this.toolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.mnuBtLocalDetails = new System.Windows.Forms.MenuItem();
			this.mnuBtLocalIcons = new System.Windows.Forms.MenuItem();
			this.mnuBtLocalList = new System.Windows.Forms.MenuItem();
			this.lbLocalComputer = new System.Windows.Forms.Label();
			this.mnuPreferences = new System.Windows.Forms.MenuItem();
			this.mnuRemoteView = new System.Windows.Forms.MenuItem();
			this.mnuRemoteViewLarge = new System.Windows.Forms.MenuItem();
			this.btUploadsCancel = new System.Windows.Forms.Button();
			this.mnuSep1 = new System.Windows.Forms.MenuItem();
			this.nameHeaderRemote = new System.Windows.Forms.ColumnHeader();
			this.mnuShrAlbumPerms = new System.Windows.Forms.MenuItem();
			this.contextMenuRemoteView = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuSeperator = new System.Windows.Forms.MenuItem();
			this.mnuTrayExit = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.lbLocalDirectory = new System.Windows.Forms.Label();
			this.mnuRenameItem = new System.Windows.Forms.MenuItem();
			this.mnuLocalViewDetails = new System.Windows.Forms.MenuItem();
			this.mnuShrBCaseFolderPerms = new System.Windows.Forms.MenuItem();
			this.mnuUserName = new System.Windows.Forms.MenuItem();
			this.localToolBarHome = new System.Windows.Forms.ToolBarButton();
			this.mailIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.sizeHeaderLocal = new System.Windows.Forms.ColumnHeader();
			this.mnuRemoteViewDetails = new System.Windows.Forms.MenuItem();
			this.sizeHeaderRemote = new System.Windows.Forms.ColumnHeader();
			this.lbTotalNewMessagesCount = new System.Windows.Forms.Label();
			this.btUploadsClear = new System.Windows.Forms.Button();
			this.uploadsPanel = new System.Windows.Forms.Panel();
			this.dateHeaderLocal = new System.Windows.Forms.ColumnHeader();
			this.generalPanel = new System.Windows.Forms.Panel();
			this.mnuUp = new System.Windows.Forms.MenuItem();
			this.mnuDeleteItem2 = new System.Windows.Forms.MenuItem();
			this.timerIPCheck = new System.Windows.Forms.Timer(this.components);
			this.mnuShrBCaseConnect = new System.Windows.Forms.MenuItem();
			this.mnuAccount = new System.Windows.Forms.MenuItem();
			this.contMnuLocal = new System.Windows.Forms.ContextMenu();
			this.localToolBarRefresh = new System.Windows.Forms.ToolBarButton();
			this.mnuEula = new System.Windows.Forms.MenuItem();
			this.remoteToolBarRefresh = new System.Windows.Forms.ToolBarButton();
			this.newMailLinksPanel1 = new elritor.NewMailLinksPanel();
			this.localToolBarView = new System.Windows.Forms.ToolBarButton();
			this.remoteToolBarNewFolder = new System.Windows.Forms.ToolBarButton();
			this.generalSplitter = new System.Windows.Forms.Splitter();
			this.remoteQuotaBar = new System.Windows.Forms.StatusBarPanel();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.transfersSplitter = new System.Windows.Forms.Splitter();
			this.mnuUp2 = new System.Windows.Forms.MenuItem();
			this.localSplitter = new System.Windows.Forms.Splitter();
			this.tabAlbum = new System.Windows.Forms.TabPage();
			this.localToolBarUp = new System.Windows.Forms.ToolBarButton();
			this.lbInbox = new System.Windows.Forms.LinkLabel();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.mnuItemViewDescription = new System.Windows.Forms.MenuItem();
			this.localToolBarUpload = new System.Windows.Forms.ToolBarButton();
			this.localStatusBar = new System.Windows.Forms.StatusBarPanel();
			this.localToolBarNewFolder = new System.Windows.Forms.ToolBarButton();
			this.mnuShrAlbumConnect = new System.Windows.Forms.MenuItem();
			this.mnuBriefcase = new System.Windows.Forms.MenuItem();
			this.mnuActionUpload = new System.Windows.Forms.MenuItem();
			this.mnuLocalView = new System.Windows.Forms.MenuItem();
			this.tabBriefcase = new System.Windows.Forms.TabPage();
			this.remoteTreeView = new System.Windows.Forms.TreeView();
			this.timerTimeout = new System.Windows.Forms.Timer(this.components);
			this.toolBarTray = new System.Windows.Forms.ToolBarButton();
			this.mnuBtRemoteDetails = new System.Windows.Forms.MenuItem();
			this.mnuEditDescription = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.trayIconMenu = new System.Windows.Forms.ContextMenu();
			this.mnuActions = new System.Windows.Forms.MenuItem();
			this.remoteStatusBar = new System.Windows.Forms.StatusBarPanel();
			this.albumPanel1 = new elritor.AlbumPanel();
			this.downloadsPanel = new System.Windows.Forms.Panel();
			this.smallIconsList = new System.Windows.Forms.ImageList(this.components);
			this.lbNoNewMail = new System.Windows.Forms.Label();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.lbTransferDownloads = new System.Windows.Forms.Label();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.mainTabControl = new System.Windows.Forms.TabControl();
			this.bigLogo = new System.Windows.Forms.PictureBox();
			this.localPanel = new System.Windows.Forms.Panel();
			this.localTreeView = new elritor.FolderTreeView();
			this.generalToolBar = new System.Windows.Forms.ToolBar();
			this.toolBarUpgrade = new System.Windows.Forms.ToolBarButton();
			this.toolBarPref = new System.Windows.Forms.ToolBarButton();
			this.toolBarHelp = new System.Windows.Forms.ToolBarButton();
			this.toolBarSignout = new System.Windows.Forms.ToolBarButton();
			this.remoteToolBarHome = new System.Windows.Forms.ToolBarButton();
			this.mailStatsPanel = new System.Windows.Forms.Panel();
			this.transferListUploads = new elritor.TransferList();
			this.lbBriefcase = new System.Windows.Forms.Label();
			this.remoteToolBar = new System.Windows.Forms.ToolBar();
			this.lbCurDir = new System.Windows.Forms.Label();
			this.mnuBtRemoteIcons = new System.Windows.Forms.MenuItem();
			this.remoteToolBarDownload = new System.Windows.Forms.ToolBarButton();
			this.tabTransfers = new System.Windows.Forms.TabPage();
			this.mnuActionDownload = new System.Windows.Forms.MenuItem();
			this.btDownloadsClear = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.lbInboxCount = new System.Windows.Forms.Label();
			this.mnuUserInfo = new System.Windows.Forms.MenuItem();
			this.localListView = new elritor.EnterActivatedListView();
			this.mnuView = new System.Windows.Forms.MenuItem();
			this.mnuDeleteItem = new System.Windows.Forms.MenuItem();
			this.mnuLocalViewLarge = new System.Windows.Forms.MenuItem();
			this.mnuNewFolder = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.symphonyStatusBar = new elritor.SymphonyStatusBar();
			this.btDownloadsCancelAll = new System.Windows.Forms.Button();
			this.mnuTrayRead = new System.Windows.Forms.MenuItem();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.btDownloadCancel = new System.Windows.Forms.Button();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.remoteLargeIconsList = new System.Windows.Forms.ImageList(this.components);
			this.generalBrowser = new AxSHDocVw.AxWebBrowser();
			this.remoteSplitter = new System.Windows.Forms.Splitter();
			this.mnuRefresh2 = new System.Windows.Forms.MenuItem();
			this.mnuRenameItem2 = new System.Windows.Forms.MenuItem();
			this.remotePanel = new System.Windows.Forms.Panel();
			this.localToolBarDelete = new System.Windows.Forms.ToolBarButton();
			this.timerRefresh = new System.Windows.Forms.Timer(this.components);
			this.mnuAccntPref = new System.Windows.Forms.MenuItem();
			this.mnuActionSelectAll = new System.Windows.Forms.MenuItem();
			this.mnuActionCopy = new System.Windows.Forms.MenuItem();
			this.localToolBar = new System.Windows.Forms.ToolBar();
			this.mnuNewFolder2 = new System.Windows.Forms.MenuItem();
			this.lbTotalMessagesCount = new System.Windows.Forms.Label();
			this.mnuTrayRestore = new System.Windows.Forms.MenuItem();
			this.toolbarsPanel = new System.Windows.Forms.Panel();
			this.signInPanel = new elritor.SignInPanel();
			this.nameHeaderLocal = new System.Windows.Forms.ColumnHeader();
			this.mnuLocalViewList = new System.Windows.Forms.MenuItem();
			this.mnuSignout = new System.Windows.Forms.MenuItem();
			this.mnuSep = new System.Windows.Forms.MenuItem();
			this.mnuSep2 = new System.Windows.Forms.MenuItem();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuOnlineHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.transferListDownloads = new elritor.TransferList();
			this.remoteListView = new elritor.EnterActivatedListView();
			this.btUploadsCancelAll = new System.Windows.Forms.Button();
			this.mnuActionDel = new System.Windows.Forms.MenuItem();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuSeperator2 = new System.Windows.Forms.MenuItem();
			this.dateHeaderRemote = new System.Windows.Forms.ColumnHeader();
			this.largeIconsList = new System.Windows.Forms.ImageList(this.components);
			this.linkMenuPanel = new elritor.LinksPanel();
			this.uploadsPanel.SuspendLayout();
			this.generalPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.remoteQuotaBar)).BeginInit();
			this.tabAlbum.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.localStatusBar)).BeginInit();
			this.tabBriefcase.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.remoteStatusBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.generalBrowser)).BeginInit();
			this.downloadsPanel.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.mainTabControl.SuspendLayout();
			this.localPanel.SuspendLayout();
			this.mailStatsPanel.SuspendLayout();
			this.tabTransfers.SuspendLayout();
			this.remotePanel.SuspendLayout();
			this.toolbarsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// remoteToolBarUp
			// 
			this.remoteToolBarUp.ImageIndex = 3;
			this.remoteToolBarUp.ToolTipText = "Go up one folder in the briefcase";
			// 
			// remoteToolBarDelete
			// 
			this.remoteToolBarDelete.ImageIndex = 1;
			this.remoteToolBarDelete.ToolTipText = "Delete selected item(s) from the briefcase";
			// 
			// mnuRefresh
			// 
			this.mnuRefresh.Index = 5;
			this.mnuRefresh.Text = "Refresh";
			this.mnuRefresh.Click += new System.EventHandler(this.MnuRefreshRemoteClick);
			// 
			// remoteSmallIconsList
			// 
			this.remoteSmallIconsList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.remoteSmallIconsList.ImageSize = new System.Drawing.Size(16, 16);
			this.remoteSmallIconsList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// remoteToolBarView
			// 
			this.remoteToolBarView.DropDownMenu = this.contextMenuRemoteView;
			this.remoteToolBarView.ImageIndex = 5;
			this.remoteToolBarView.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.remoteToolBarView.ToolTipText = "Change briefcase view";
			// 
			// mnuBtRemoteList
			// 
			this.mnuBtRemoteList.Index = 1;
			this.mnuBtRemoteList.RadioCheck = true;
			this.mnuBtRemoteList.Text = "List";
			this.mnuBtRemoteList.Click += new System.EventHandler(this.MnuRemoteViewChildClick);
			// 
			// lbTransferUploads
			// 
			this.lbTransferUploads.Location = new System.Drawing.Point(2, 4);
			this.lbTransferUploads.Name = "lbTransferUploads";
			this.lbTransferUploads.Size = new System.Drawing.Size(100, 16);
			this.lbTransferUploads.TabIndex = 3;
			this.lbTransferUploads.Text = "Uploads queue:";
			// 
			// mnuRemoteViewList
			// 
			this.mnuRemoteViewList.Index = 1;
			this.mnuRemoteViewList.RadioCheck = true;
			this.mnuRemoteViewList.Text = "List";
			this.mnuRemoteViewList.Click += new System.EventHandler(this.MnuRemoteViewChildClick);
			// 
			// mnuActionPaste
			// 
			this.mnuActionPaste.Enabled = false;
			this.mnuActionPaste.Index = 3;
			this.mnuActionPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.mnuActionPaste.Text = "Paste";
			this.mnuActionPaste.Visible = false;
			// 
			// nomailIcon
			// 
			this.nomailIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("nomailIcon.Icon")));
			this.nomailIcon.Text = "";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			this.menuItem6.Visible = false;
			// 
			// mnuActionCut
			// 
			this.mnuActionCut.Enabled = false;
			this.mnuActionCut.Index = 2;
			this.mnuActionCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.mnuActionCut.Text = "Cut";
			this.mnuActionCut.Visible = false;
			// 
			// lbTotalNewMessages
			// 
			this.lbTotalNewMessages.BackColor = System.Drawing.Color.Transparent;
			this.lbTotalNewMessages.Location = new System.Drawing.Point(16, 48);
			this.lbTotalNewMessages.Name = "lbTotalNewMessages";
			this.lbTotalNewMessages.Size = new System.Drawing.Size(108, 13);
			this.lbTotalNewMessages.TabIndex = 50;
			this.lbTotalNewMessages.Text = "Total new messages";
			// 
			// mnuSep4
			// 
			this.mnuSep4.Index = 4;
			this.mnuSep4.Text = "-";
			// 
			// lbTotalMessages
			// 
			this.lbTotalMessages.BackColor = System.Drawing.Color.Transparent;
			this.lbTotalMessages.Location = new System.Drawing.Point(16, 32);
			this.lbTotalMessages.Name = "lbTotalMessages";
			this.lbTotalMessages.Size = new System.Drawing.Size(84, 13);
			this.lbTotalMessages.TabIndex = 49;
			this.lbTotalMessages.Text = "Total messages";
			// 
			// mnuSep3
			// 
			this.mnuSep3.Index = 1;
			this.mnuSep3.Text = "-";
			// 
			// mnuAttach
			// 
			this.mnuAttach.Index = 4;
			this.mnuAttach.Text = "Send as attachment";
			this.mnuAttach.Click += new System.EventHandler(this.MnuAttachClick);
			// 
			// mnuUpgrade
			// 
			this.mnuUpgrade.Index = 0;
			this.mnuUpgrade.Text = "Upgrade your account";
			this.mnuUpgrade.Click += new System.EventHandler(this.BtUpgradeClick);
			// 
			// mnuSharing
			// 
			this.mnuSharing.Index = 3;
			this.mnuSharing.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.mnuShrBCaseConnect,
                                                                                       this.mnuShrBCaseFolderPerms,
                                                                                       this.menuItem6,
                                                                                       this.mnuShrAlbumConnect,
                                                                                       this.mnuShrAlbumPerms});
			this.mnuSharing.Text = "&Sharing";
			this.mnuSharing.Popup += new System.EventHandler(this.MnuSharingPopup);
			// 
			// mnuSymPref
			// 
			this.mnuSymPref.Index = 5;
			this.mnuSymPref.Text = "Symphony preferences";
			this.mnuSymPref.Click += new System.EventHandler(this.MnuSymPrefClick);
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 1;
			this.mnuExit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.MnuExitClick);
			// 
			// contMnuLocalView
			// 
			this.contMnuLocalView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                            this.mnuBtLocalIcons,
                                                                                            this.mnuBtLocalList,
                                                                                            this.mnuBtLocalDetails});
			// 
			// toolBarImages
			// 
			this.toolBarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.toolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolBarImages.ImageStream")));
			this.toolBarImages.TransparentColor = System.Drawing.SystemColors.ControlLight;
			// 
			// mnuBtLocalDetails
			// 
			this.mnuBtLocalDetails.Index = 2;
			this.mnuBtLocalDetails.RadioCheck = true;
			this.mnuBtLocalDetails.Text = "Details";
			this.mnuBtLocalDetails.Click += new System.EventHandler(this.MnuLocalViewChildClick);
			// 
			// mnuBtLocalIcons
			// 
			this.mnuBtLocalIcons.Checked = true;
			this.mnuBtLocalIcons.Index = 0;
			this.mnuBtLocalIcons.RadioCheck = true;
			this.mnuBtLocalIcons.Text = "Icons";
			this.mnuBtLocalIcons.Click += new System.EventHandler(this.MnuLocalViewChildClick);
			// 
			// mnuBtLocalList
			// 
			this.mnuBtLocalList.Index = 1;
			this.mnuBtLocalList.RadioCheck = true;
			this.mnuBtLocalList.Text = "List";
			this.mnuBtLocalList.Click += new System.EventHandler(this.MnuLocalViewChildClick);
			// 
			// lbLocalComputer
			// 
			this.lbLocalComputer.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbLocalComputer.Location = new System.Drawing.Point(342, 28);
			this.lbLocalComputer.Name = "lbLocalComputer";
			this.lbLocalComputer.Size = new System.Drawing.Size(144, 19);
			this.lbLocalComputer.TabIndex = 33;
			this.lbLocalComputer.Text = "Local Computer";
			this.toolTip1.SetToolTip(this.lbLocalComputer, "Items on your local computer");
			// 
			// mnuPreferences
			// 
			this.mnuPreferences.Index = 8;
			this.mnuPreferences.Text = "Preferences...";
			this.mnuPreferences.Click += new System.EventHandler(this.MnuPreferencesClick);
			// 
			// mnuRemoteView
			// 
			this.mnuRemoteView.Index = 0;
			this.mnuRemoteView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                          this.mnuRemoteViewLarge,
                                                                                          this.mnuRemoteViewList,
                                                                                          this.mnuRemoteViewDetails});
			this.mnuRemoteView.Text = "Remote Briefcase";
			// 
			// mnuRemoteViewLarge
			// 
			this.mnuRemoteViewLarge.Checked = true;
			this.mnuRemoteViewLarge.Index = 0;
			this.mnuRemoteViewLarge.RadioCheck = true;
			this.mnuRemoteViewLarge.Text = "Icons";
			this.mnuRemoteViewLarge.Click += new System.EventHandler(this.MnuRemoteViewChildClick);
			// 
			// btUploadsCancel
			// 
			this.btUploadsCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btUploadsCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btUploadsCancel.Location = new System.Drawing.Point(80, 1);
			this.btUploadsCancel.Name = "btUploadsCancel";
			this.btUploadsCancel.Size = new System.Drawing.Size(75, 22);
			this.btUploadsCancel.TabIndex = 5;
			this.btUploadsCancel.Text = "Cancel";
			this.btUploadsCancel.Click += new System.EventHandler(this.BtUploadsCancelClick);
			// 
			// mnuSep1
			// 
			this.mnuSep1.Index = 1;
			this.mnuSep1.Text = "-";
			// 
			// nameHeaderRemote
			// 
			this.nameHeaderRemote.Text = "Name";
			this.nameHeaderRemote.Width = 150;
			// 
			// mnuShrAlbumPerms
			// 
			this.mnuShrAlbumPerms.Index = 4;
			this.mnuShrAlbumPerms.Text = "Share Current Album Contents";
			this.mnuShrAlbumPerms.Click += new System.EventHandler(this.MnuShrAlbumPermsClick);
			// 
			// contextMenuRemoteView
			// 
			this.contextMenuRemoteView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                          this.mnuBtRemoteIcons,
                                                                                          this.mnuBtRemoteList,
                                                                                          this.mnuBtRemoteDetails});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			// 
			// mnuSeperator
			// 
			this.mnuSeperator.Index = -1;
			this.mnuSeperator.Text = "-";
			// 
			// mnuTrayExit
			// 
			this.mnuTrayExit.Index = 5;
			this.mnuTrayExit.Text = "Signout and E&xit";
			this.mnuTrayExit.Click += new System.EventHandler(this.MnuTrayExitClick);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 298);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                                                          this.remoteStatusBar,
                                                                                          this.remoteQuotaBar,
                                                                                          this.localStatusBar});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(456, 20);
			this.statusBar1.TabIndex = 35;
			this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.StatusBar1DrawItem);
			// 
			// lbLocalDirectory
			// 
			this.lbLocalDirectory.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbLocalDirectory.Location = new System.Drawing.Point(484, 28);
			this.lbLocalDirectory.Name = "lbLocalDirectory";
			this.lbLocalDirectory.Size = new System.Drawing.Size(107, 19);
			this.lbLocalDirectory.TabIndex = 43;
			this.lbLocalDirectory.Text = "Local Directory";
			// 
			// mnuRenameItem
			// 
			this.mnuRenameItem.Index = 0;
			this.mnuRenameItem.Text = "Rename";
			this.mnuRenameItem.Click += new System.EventHandler(this.MnuRenameItemClick);
			// 
			// mnuLocalViewDetails
			// 
			this.mnuLocalViewDetails.Index = 2;
			this.mnuLocalViewDetails.RadioCheck = true;
			this.mnuLocalViewDetails.Text = "Details";
			this.mnuLocalViewDetails.Click += new System.EventHandler(this.MnuLocalViewChildClick);
			// 
			// mnuShrBCaseFolderPerms
			// 
			this.mnuShrBCaseFolderPerms.Index = 1;
			this.mnuShrBCaseFolderPerms.Text = "Share Current Briefcase Folder";
			this.mnuShrBCaseFolderPerms.Visible = false;
			// 
			// mnuUserName
			// 
			this.mnuUserName.Enabled = false;
			this.mnuUserName.Index = 0;
			this.mnuUserName.Text = "username";
			// 
			// localToolBarHome
			// 
			this.localToolBarHome.ImageIndex = 7;
			this.localToolBarHome.ToolTipText = "Go to local desktop";
			// 
			// mailIcon
			// 
			this.mailIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("mailIcon.Icon")));
			this.mailIcon.Text = "";
			// 
			// sizeHeaderLocal
			// 
			this.sizeHeaderLocal.Text = "Size";
			this.sizeHeaderLocal.Width = 75;
			// 
			// mnuRemoteViewDetails
			// 
			this.mnuRemoteViewDetails.Index = 2;
			this.mnuRemoteViewDetails.RadioCheck = true;
			this.mnuRemoteViewDetails.Text = "Details";
			this.mnuRemoteViewDetails.Click += new System.EventHandler(this.MnuRemoteViewChildClick);
			// 
			// sizeHeaderRemote
			// 
			this.sizeHeaderRemote.Text = "Size";
			this.sizeHeaderRemote.Width = 75;
			// 
			// lbTotalNewMessagesCount
			// 
			this.lbTotalNewMessagesCount.BackColor = System.Drawing.Color.Transparent;
			this.lbTotalNewMessagesCount.Location = new System.Drawing.Point(128, 48);
			this.lbTotalNewMessagesCount.Name = "lbTotalNewMessagesCount";
			this.lbTotalNewMessagesCount.Size = new System.Drawing.Size(48, 13);
			this.lbTotalNewMessagesCount.TabIndex = 53;
			// 
			// btUploadsClear
			// 
			this.btUploadsClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btUploadsClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btUploadsClear.Location = new System.Drawing.Point(292, 1);
			this.btUploadsClear.Name = "btUploadsClear";
			this.btUploadsClear.Size = new System.Drawing.Size(160, 22);
			this.btUploadsClear.TabIndex = 5;
			this.btUploadsClear.Text = "Clear completed and failed";
			this.btUploadsClear.Click += new System.EventHandler(this.BtUploadsClearClick);
			// 
			// uploadsPanel
			// 
			this.uploadsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.btUploadsCancelAll,
                                                                                       this.btUploadsCancel,
                                                                                       this.btUploadsClear,
                                                                                       this.lbTransferUploads,
                                                                                       this.transferListUploads});
			this.uploadsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uploadsPanel.Location = new System.Drawing.Point(0, 0);
			this.uploadsPanel.Name = "uploadsPanel";
			this.uploadsPanel.Size = new System.Drawing.Size(456, 318);
			this.uploadsPanel.TabIndex = 5;
			// 
			// dateHeaderLocal
			// 
			this.dateHeaderLocal.Text = "Last Modified";
			this.dateHeaderLocal.Width = 100;
			// 
			// generalPanel
			// 
			this.generalPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.generalPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.localPanel,
                                                                                       this.remotePanel,
                                                                                       this.generalSplitter});
			this.generalPanel.Location = new System.Drawing.Point(0, 48);
			this.generalPanel.Name = "generalPanel";
			this.generalPanel.Size = new System.Drawing.Size(456, 250);
			this.generalPanel.TabIndex = 39;
			// 
			// mnuUp
			// 
			this.mnuUp.Enabled = false;
			this.mnuUp.Index = 6;
			this.mnuUp.Text = "Up";
			this.mnuUp.Click += new System.EventHandler(this.MnuUpClick);
			// 
			// mnuDeleteItem2
			// 
			this.mnuDeleteItem2.Enabled = false;
			this.mnuDeleteItem2.Index = 1;
			this.mnuDeleteItem2.Text = "Delete";
			this.mnuDeleteItem2.Click += new System.EventHandler(this.MnuDeleteItem2Click);
			// 
			// timerIPCheck
			// 
			this.timerIPCheck.Interval = 500;
			this.timerIPCheck.Tick += new System.EventHandler(this.TimerIPCheckTick);
			// 
			// mnuShrBCaseConnect
			// 
			this.mnuShrBCaseConnect.Index = 0;
			this.mnuShrBCaseConnect.Text = "Connect to Another Briefcase";
			this.mnuShrBCaseConnect.Visible = false;
			this.mnuShrBCaseConnect.Click += new System.EventHandler(this.MnuShrBCaseConnectClick);
			// 
			// mnuAccount
			// 
			this.mnuAccount.Index = 4;
			this.mnuAccount.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.mnuUpgrade,
                                                                                       this.mnuSep3,
                                                                                       this.mnuUserInfo,
                                                                                       this.mnuAccntPref,
                                                                                       this.mnuSep4,
                                                                                       this.mnuSymPref});
			this.mnuAccount.Text = "&Account";
			// 
			// contMnuLocal
			// 
			this.contMnuLocal.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.mnuRenameItem2,
                                                                                         this.mnuDeleteItem2,
                                                                                         this.mnuSeperator2,
                                                                                         this.mnuRefresh2,
                                                                                         this.mnuUp2,
                                                                                         this.mnuNewFolder2});
			this.contMnuLocal.Popup += new System.EventHandler(this.ContMnuLocalPopup);
			// 
			// localToolBarRefresh
			// 
			this.localToolBarRefresh.ImageIndex = 2;
			this.localToolBarRefresh.ToolTipText = "Refresh local computer contents";
			// 
			// mnuEula
			// 
			this.mnuEula.Index = 2;
			this.mnuEula.Text = "Read end user license agreement";
			this.mnuEula.Click += new System.EventHandler(this.MnuEulaClick);
			// 
			// remoteToolBarRefresh
			// 
			this.remoteToolBarRefresh.ImageIndex = 2;
			this.remoteToolBarRefresh.ToolTipText = "Refresh briefcase contents";
			// 
			// newMailLinksPanel1
			// 
			this.newMailLinksPanel1.AutoScroll = true;
			this.newMailLinksPanel1.BackColor = System.Drawing.Color.Transparent;
			this.newMailLinksPanel1.Location = new System.Drawing.Point(208, 8);
			this.newMailLinksPanel1.Name = "newMailLinksPanel1";
			this.newMailLinksPanel1.Size = new System.Drawing.Size(264, 56);
			this.newMailLinksPanel1.TabIndex = 65;
			// 
			// localToolBarView
			// 
			this.localToolBarView.DropDownMenu = this.contMnuLocalView;
			this.localToolBarView.ImageIndex = 5;
			this.localToolBarView.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.localToolBarView.ToolTipText = "Change local computer view";
			// 
			// remoteToolBarNewFolder
			// 
			this.remoteToolBarNewFolder.ImageIndex = 0;
			this.remoteToolBarNewFolder.ToolTipText = "Create a new folder in the briefcase";
			// 
			// generalSplitter
			// 
			this.generalSplitter.BackColor = System.Drawing.SystemColors.ControlDark;
			this.generalSplitter.Location = new System.Drawing.Point(0, 0);
			this.generalSplitter.Name = "generalSplitter";
			this.generalSplitter.Size = new System.Drawing.Size(3, 250);
			this.generalSplitter.TabIndex = 37;
			this.generalSplitter.TabStop = false;
			this.generalSplitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.GeneralSplitterSplitterMoved);
			// 
			// remoteQuotaBar
			// 
			this.remoteQuotaBar.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.remoteQuotaBar.Width = 70;
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// transfersSplitter
			// 
			this.transfersSplitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.transfersSplitter.Location = new System.Drawing.Point(0, 0);
			this.transfersSplitter.Name = "transfersSplitter";
			this.transfersSplitter.Size = new System.Drawing.Size(456, 3);
			this.transfersSplitter.TabIndex = 4;
			this.transfersSplitter.TabStop = false;
			// 
			// mnuUp2
			// 
			this.mnuUp2.Enabled = false;
			this.mnuUp2.Index = 4;
			this.mnuUp2.Text = "Up";
			this.mnuUp2.Click += new System.EventHandler(this.MnuUp2Click);
			// 
			// localSplitter
			// 
			this.localSplitter.Location = new System.Drawing.Point(0, 0);
			this.localSplitter.Name = "localSplitter";
			this.localSplitter.Size = new System.Drawing.Size(2, 250);
			this.localSplitter.TabIndex = 40;
			this.localSplitter.TabStop = false;
			// 
			// tabAlbum
			// 
			this.tabAlbum.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.albumPanel1});
			this.tabAlbum.Location = new System.Drawing.Point(4, 22);
			this.tabAlbum.Name = "tabAlbum";
			this.tabAlbum.Size = new System.Drawing.Size(456, 318);
			this.tabAlbum.TabIndex = 3;
			this.tabAlbum.Text = "Album";
			// 
			// localToolBarUp
			// 
			this.localToolBarUp.ImageIndex = 3;
			this.localToolBarUp.ToolTipText = "Go up one folder in local computer";
			// 
			// lbInbox
			// 
			this.lbInbox.BackColor = System.Drawing.Color.Transparent;
			this.lbInbox.Location = new System.Drawing.Point(16, 16);
			this.lbInbox.Name = "lbInbox";
			this.lbInbox.Size = new System.Drawing.Size(33, 13);
			this.lbInbox.TabIndex = 48;
			this.lbInbox.TabStop = true;
			this.lbInbox.Text = "Inbox";
			this.lbInbox.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LbInboxLinkClicked);
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.trayIconMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "Symphony - double click to open.";
			this.notifyIcon.DoubleClick += new System.EventHandler(this.NotifyIconDoubleClick);
			// 
			// mnuItemViewDescription
			// 
			this.mnuItemViewDescription.Index = 2;
			this.mnuItemViewDescription.Text = "View description";
			this.mnuItemViewDescription.Click += new System.EventHandler(this.MnuItemViewDescriptionClick);
			// 
			// localToolBarUpload
			// 
			this.localToolBarUpload.ImageIndex = 10;
			this.localToolBarUpload.ToolTipText = "Upload selected item(s) from local computer to briefcase";
			// 
			// localStatusBar
			// 
			this.localStatusBar.Text = "local computer";
			this.localStatusBar.Width = 140;
			// 
			// localToolBarNewFolder
			// 
			this.localToolBarNewFolder.ImageIndex = 0;
			this.localToolBarNewFolder.ToolTipText = "Create a new local folder";
			// 
			// mnuShrAlbumConnect
			// 
			this.mnuShrAlbumConnect.Index = 3;
			this.mnuShrAlbumConnect.Text = "Connect to Another Album";
			this.mnuShrAlbumConnect.Click += new System.EventHandler(this.MnuShrAlbumConnectClick);
			// 
			// mnuBriefcase
			// 
			this.mnuBriefcase.Index = 0;
			this.mnuBriefcase.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.mnuRemoteView,
                                                                                         this.mnuLocalView});
			this.mnuBriefcase.Text = "&Briefcase";
			// 
			// mnuActionUpload
			// 
			this.mnuActionUpload.Index = 7;
			this.mnuActionUpload.Shortcut = System.Windows.Forms.Shortcut.CtrlU;
			this.mnuActionUpload.Text = "Upload";
			this.mnuActionUpload.Click += new System.EventHandler(this.MnuActionUploadClick);
			// 
			// mnuLocalView
			// 
			this.mnuLocalView.Index = 1;
			this.mnuLocalView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.mnuLocalViewLarge,
                                                                                         this.mnuLocalViewList,
                                                                                         this.mnuLocalViewDetails});
			this.mnuLocalView.Text = "Local Computer";
			// 
			// tabBriefcase
			// 
			this.tabBriefcase.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.toolbarsPanel,
                                                                                      this.statusBar1,
                                                                                      this.generalPanel,
                                                                                      this.lbLocalComputer,
                                                                                      this.lbLocalDirectory,
                                                                                      this.lbCurDir,
                                                                                      this.lbBriefcase});
			this.tabBriefcase.Location = new System.Drawing.Point(4, 22);
			this.tabBriefcase.Name = "tabBriefcase";
			this.tabBriefcase.Size = new System.Drawing.Size(456, 318);
			this.tabBriefcase.TabIndex = 0;
			this.tabBriefcase.Text = "Briefcase";
			// 
			// remoteTreeView
			// 
			this.remoteTreeView.AllowDrop = true;
			this.remoteTreeView.ContextMenu = this.contextMenu1;
			this.remoteTreeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.remoteTreeView.HideSelection = false;
			this.remoteTreeView.HotTracking = true;
			this.remoteTreeView.ImageList = this.imageList2;
			this.remoteTreeView.Location = new System.Drawing.Point(0, 0);
			this.remoteTreeView.Name = "remoteTreeView";
			this.remoteTreeView.ShowLines = false;
			this.remoteTreeView.Size = new System.Drawing.Size(144, 250);
			this.remoteTreeView.TabIndex = 18;
			this.remoteTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RemoteTreeViewMouseDown);
			this.remoteTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.remoteTreeViewDragDrop);
			this.remoteTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.remoteTreeViewDragOver);
			this.remoteTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.remoteTreeViewAfterSelect);
			this.remoteTreeView.LocationChanged += new System.EventHandler(this.updateLocations);
			this.remoteTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.remoteTreeViewItemDrag);
			this.remoteTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.remoteTreeViewDragEnter);
			this.remoteTreeView.DragLeave += new System.EventHandler(this.RemoteTreeViewDragLeave);
			this.remoteTreeView.SizeChanged += new System.EventHandler(this.updateLocations);
			this.remoteTreeView.Enter += new System.EventHandler(this.RemoteTreeViewEnter);
			// 
			// timerTimeout
			// 
			this.timerTimeout.Interval = 43200000;
			this.timerTimeout.Tick += new System.EventHandler(this.TimerTimeoutTick);
			// 
			// toolBarTray
			// 
			this.toolBarTray.ImageIndex = 11;
			this.toolBarTray.ToolTipText = "Minimize to tray";
			// 
			// mnuBtRemoteDetails
			// 
			this.mnuBtRemoteDetails.Index = 2;
			this.mnuBtRemoteDetails.RadioCheck = true;
			this.mnuBtRemoteDetails.Text = "Details";
			this.mnuBtRemoteDetails.Click += new System.EventHandler(this.MnuRemoteViewChildClick);
			// 
			// mnuEditDescription
			// 
			this.mnuEditDescription.Index = 3;
			this.mnuEditDescription.Text = "Edit description";
			this.mnuEditDescription.Click += new System.EventHandler(this.MnuEditDescriptionClick);
			// 
			// trayIconMenu
			// 
			this.trayIconMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.mnuUserName,
                                                                                         this.mnuSep,
                                                                                         this.mnuTrayRestore,
                                                                                         this.mnuTrayRead,
                                                                                         this.mnuSep2,
                                                                                         this.mnuTrayExit});
			// 
			// mnuActions
			// 
			this.mnuActions.Index = 1;
			this.mnuActions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.mnuActionDel,
                                                                                       this.mnuActionCopy,
                                                                                       this.mnuActionCut,
                                                                                       this.mnuActionPaste,
                                                                                       this.menuItem1,
                                                                                       this.mnuActionSelectAll,
                                                                                       this.menuItem2,
                                                                                       this.mnuActionUpload,
                                                                                       this.mnuActionDownload});
			this.mnuActions.Text = "A&ctions";
			// 
			// remoteStatusBar
			// 
			this.remoteStatusBar.Text = "remote briefcase";
			this.remoteStatusBar.Width = 70;
			// 
			// albumPanel1
			// 
			this.albumPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.albumPanel1.ForeColor = System.Drawing.Color.Black;
			this.albumPanel1.Location = new System.Drawing.Point(0, 0);
			this.albumPanel1.Name = "albumPanel1";
			this.albumPanel1.Size = new System.Drawing.Size(456, 318);
			this.albumPanel1.TabIndex = 0;
			// 
			// generalBrowser
			// 
			this.generalBrowser.ContainingControl = this;
			this.generalBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.generalBrowser.Enabled = true;
			this.generalBrowser.Location = new System.Drawing.Point(136, 72);
			this.generalBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("generalBrowser.OcxState")));
			this.generalBrowser.Size = new System.Drawing.Size(320, 246);
			this.generalBrowser.TabIndex = 69;
			this.generalBrowser.DownloadBegin += new System.EventHandler(this.GeneralBrowserDownloadBegin);
			// 
			// downloadsPanel
			// 
			this.downloadsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.btDownloadsCancelAll,
                                                                                         this.btDownloadCancel,
                                                                                         this.btDownloadsClear,
                                                                                         this.lbTransferDownloads,
                                                                                         this.transferListDownloads});
			this.downloadsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.downloadsPanel.Location = new System.Drawing.Point(0, 3);
			this.downloadsPanel.Name = "downloadsPanel";
			this.downloadsPanel.Size = new System.Drawing.Size(456, 180);
			this.downloadsPanel.TabIndex = 4;
			// 
			// smallIconsList
			// 
			this.smallIconsList.ImageSize = new System.Drawing.Size(16, 16);
			this.smallIconsList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lbNoNewMail
			// 
			this.lbNoNewMail.BackColor = System.Drawing.Color.Transparent;
			this.lbNoNewMail.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbNoNewMail.ForeColor = System.Drawing.Color.Firebrick;
			this.lbNoNewMail.Location = new System.Drawing.Point(216, 16);
			this.lbNoNewMail.Name = "lbNoNewMail";
			this.lbNoNewMail.Size = new System.Drawing.Size(100, 20);
			this.lbNoNewMail.TabIndex = 66;
			this.lbNoNewMail.Text = "No new mail";
			// 
			// tabGeneral
			// 
			this.tabGeneral.BackColor = System.Drawing.Color.Transparent;
			this.tabGeneral.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.bigLogo,
                                                                                     this.generalBrowser,
                                                                                     this.linkMenuPanel,
                                                                                     this.mailStatsPanel});
			this.tabGeneral.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(456, 318);
			this.tabGeneral.TabIndex = 1;
			this.tabGeneral.Text = "General";
			// 
			// lbTransferDownloads
			// 
			this.lbTransferDownloads.Location = new System.Drawing.Point(2, 5);
			this.lbTransferDownloads.Name = "lbTransferDownloads";
			this.lbTransferDownloads.Size = new System.Drawing.Size(103, 16);
			this.lbTransferDownloads.TabIndex = 2;
			this.lbTransferDownloads.Text = "Downloads queue:";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.AddExtension = false;
			this.saveFileDialog.Title = "Save As...";
			// 
			// mainTabControl
			// 
			this.mainTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.mainTabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.tabGeneral,
                                                                                         this.tabBriefcase,
                                                                                         this.tabAlbum,
                                                                                         this.tabTransfers});
			this.mainTabControl.HotTrack = true;
			this.mainTabControl.ItemSize = new System.Drawing.Size(42, 18);
			this.mainTabControl.Location = new System.Drawing.Point(0, 8);
			this.mainTabControl.Name = "mainTabControl";
			this.mainTabControl.SelectedIndex = 0;
			this.mainTabControl.Size = new System.Drawing.Size(464, 344);
			// Mono's tab control gives its pages its display area when the font is set, and the pages'
			// ResumeLayout(false) below takes their anchored children's edge distances from there, so
			// the font comes after the size and the tab height (before them the pages were 193x95).
			this.mainTabControl.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.mainTabControl.TabIndex = 56;
			this.mainTabControl.Visible = false;
			// 
			// bigLogo
			// 
			this.bigLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.bigLogo.BackColor = System.Drawing.Color.Transparent;
			this.bigLogo.Image = ((System.Drawing.Image)(resources.GetObject("bigLogo.Image")));
			this.bigLogo.Location = new System.Drawing.Point(136, 72);
			this.bigLogo.Name = "bigLogo";
			this.bigLogo.Size = new System.Drawing.Size(320, 246);
			this.bigLogo.TabIndex = 70;
			this.bigLogo.TabStop = false;
			// 
			// localPanel
			// 
			this.localPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.localListView,
                                                                                     this.localTreeView,
                                                                                     this.localSplitter});
			this.localPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.localPanel.Location = new System.Drawing.Point(147, 0);
			this.localPanel.Name = "localPanel";
			this.localPanel.Size = new System.Drawing.Size(309, 250);
			this.localPanel.TabIndex = 38;
			// 
			// localTreeView
			// 
			this.localTreeView.AllowDrop = true;
			this.localTreeView.ContextMenu = this.contMnuLocal;
			this.localTreeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.localTreeView.HideSelection = false;
			this.localTreeView.HotTracking = true;
			this.localTreeView.ImageList = this.imageList2;
			this.localTreeView.Location = new System.Drawing.Point(2, 0);
			this.localTreeView.Name = "localTreeView";
			this.localTreeView.Size = new System.Drawing.Size(164, 250);
			this.localTreeView.TabIndex = 31;
			this.localTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LocalTreeViewMouseDown);
			this.localTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.localTreeViewDragDrop);
			this.localTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.localTreeViewDragOver);
			this.localTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.LocalTreeViewAfterSelect);
			this.localTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.LocalTreeViewItemDrag);
			this.localTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.localTreeViewDragEnter);
			this.localTreeView.DragLeave += new System.EventHandler(this.LocalTreeViewDragLeave);
			this.localTreeView.LocationChanged += new System.EventHandler(this.updateLocations);
			this.localTreeView.SizeChanged += new System.EventHandler(this.updateLocations);
			this.localTreeView.Enter += new System.EventHandler(this.LocalTreeViewEnter);
			// 
			// generalToolBar
			// 
			this.generalToolBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.generalToolBar.AutoSize = false;
			this.generalToolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.generalToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                              this.toolBarUpgrade,
                                                                                              this.toolBarPref,
                                                                                              this.toolBarHelp,
                                                                                              this.toolBarTray,
                                                                                              this.toolBarSignout});
			this.generalToolBar.Divider = false;
			this.generalToolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.generalToolBar.DropDownArrows = true;
			this.generalToolBar.ImageList = this.toolBarImages;
			this.generalToolBar.Location = new System.Drawing.Point(348, 0);
			this.generalToolBar.Name = "generalToolBar";
			this.generalToolBar.ShowToolTips = true;
			this.generalToolBar.Size = new System.Drawing.Size(116, 24);
			this.generalToolBar.TabIndex = 47;
			this.generalToolBar.Visible = false;
			this.generalToolBar.Wrappable = false;
			this.generalToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.GeneralToolBarButtonClick);
			// 
			// toolBarUpgrade
			// 
			this.toolBarUpgrade.ImageIndex = 12;
			this.toolBarUpgrade.ToolTipText = "Upgrade your account";
			// 
			// toolBarPref
			// 
			this.toolBarPref.ImageIndex = 9;
			this.toolBarPref.ToolTipText = "Preferences";
			// 
			// toolBarHelp
			// 
			this.toolBarHelp.ImageIndex = 8;
			this.toolBarHelp.ToolTipText = "Online Help";
			// 
			// toolBarSignout
			// 
			this.toolBarSignout.ImageIndex = 6;
			this.toolBarSignout.ToolTipText = "Sign out and exit";
			// 
			// remoteToolBarHome
			// 
			this.remoteToolBarHome.ImageIndex = 7;
			this.remoteToolBarHome.ToolTipText = "Go to briefcase root folder";
			// 
			// mailStatsPanel
			// 
			this.mailStatsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.lbNoNewMail,
                                                                                         this.newMailLinksPanel1,
                                                                                         this.lbInbox,
                                                                                         this.lbTotalMessages,
                                                                                         this.lbTotalNewMessages,
                                                                                         this.lbTotalNewMessagesCount,
                                                                                         this.lbTotalMessagesCount,
                                                                                         this.lbInboxCount});
			this.mailStatsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mailStatsPanel.Location = new System.Drawing.Point(0, 0);
			this.mailStatsPanel.Name = "mailStatsPanel";
			this.mailStatsPanel.Size = new System.Drawing.Size(456, 72);
			this.mailStatsPanel.TabIndex = 67;
			// 
			// transferListUploads
			// 
			this.transferListUploads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.transferListUploads.FullRowSelect = true;
			this.transferListUploads.Location = new System.Drawing.Point(0, 24);
			this.transferListUploads.Name = "transferListUploads";
			this.transferListUploads.Size = new System.Drawing.Size(456, 294);
			this.transferListUploads.TabIndex = 1;
			this.transferListUploads.View = System.Windows.Forms.View.Details;
			// 
			// lbBriefcase
			// 
			this.lbBriefcase.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbBriefcase.Location = new System.Drawing.Point(8, 28);
			this.lbBriefcase.Name = "lbBriefcase";
			this.lbBriefcase.Size = new System.Drawing.Size(144, 19);
			this.lbBriefcase.TabIndex = 32;
			this.toolTip1.SetToolTip(this.lbBriefcase, "Directories in remote briefcase");
			// 
			// remoteToolBar
			// 
			this.remoteToolBar.AutoSize = false;
			this.remoteToolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.remoteToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                             this.remoteToolBarNewFolder,
                                                                                             this.remoteToolBarDelete,
                                                                                             this.remoteToolBarRefresh,
                                                                                             this.remoteToolBarUp,
                                                                                             this.remoteToolBarHome,
                                                                                             this.remoteToolBarDownload,
                                                                                             this.remoteToolBarView});
			this.remoteToolBar.Divider = false;
			this.remoteToolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.remoteToolBar.DropDownArrows = true;
			this.remoteToolBar.ImageList = this.toolBarImages;
			this.remoteToolBar.Location = new System.Drawing.Point(0, 0);
			this.remoteToolBar.Name = "remoteToolBar";
			this.remoteToolBar.ShowToolTips = true;
			this.remoteToolBar.Size = new System.Drawing.Size(162, 24);
			this.remoteToolBar.TabIndex = 45;
			this.remoteToolBar.Wrappable = false;
			this.remoteToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.RemoteToolBarButtonClick);
			// 
			// lbCurDir
			// 
			this.lbCurDir.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbCurDir.Location = new System.Drawing.Point(144, 28);
			this.lbCurDir.Name = "lbCurDir";
			this.lbCurDir.Size = new System.Drawing.Size(200, 19);
			this.lbCurDir.TabIndex = 34;
			this.toolTip1.SetToolTip(this.lbCurDir, "Current directory in remote briefcase");
			// 
			// mnuBtRemoteIcons
			// 
			this.mnuBtRemoteIcons.Checked = true;
			this.mnuBtRemoteIcons.Index = 0;
			this.mnuBtRemoteIcons.RadioCheck = true;
			this.mnuBtRemoteIcons.Text = "Icons";
			this.mnuBtRemoteIcons.Click += new System.EventHandler(this.MnuRemoteViewChildClick);
			// 
			// remoteToolBarDownload
			// 
			this.remoteToolBarDownload.ImageIndex = 4;
			this.remoteToolBarDownload.ToolTipText = "Download selected item(s) from briefcase to local computer";
			// 
			// tabTransfers
			// 
			this.tabTransfers.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.downloadsPanel,
                                                                                       this.transfersSplitter,
                                                                                       this.uploadsPanel});
			this.tabTransfers.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.tabTransfers.Location = new System.Drawing.Point(4, 22);
			this.tabTransfers.Name = "tabTransfers";
			this.tabTransfers.Size = new System.Drawing.Size(456, 318);
			this.tabTransfers.TabIndex = 4;
			this.tabTransfers.Text = "Transfers";
			// 
			// mnuActionDownload
			// 
			this.mnuActionDownload.Index = 8;
			this.mnuActionDownload.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.mnuActionDownload.Text = "Download";
			this.mnuActionDownload.Click += new System.EventHandler(this.MnuActionDownloadClick);
			// 
			// btDownloadsClear
			// 
			this.btDownloadsClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btDownloadsClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btDownloadsClear.Location = new System.Drawing.Point(292, 1);
			this.btDownloadsClear.Name = "btDownloadsClear";
			this.btDownloadsClear.Size = new System.Drawing.Size(160, 22);
			this.btDownloadsClear.TabIndex = 3;
			this.btDownloadsClear.Text = "Clear completed and failed";
			this.btDownloadsClear.Click += new System.EventHandler(this.BtDownloadsClearClick);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.mnuFile,
                                                                                     this.mnuActions,
                                                                                     this.mnuView,
                                                                                     this.mnuSharing,
                                                                                     this.mnuAccount,
                                                                                     this.mnuHelp});
			// 
			// lbInboxCount
			// 
			this.lbInboxCount.BackColor = System.Drawing.Color.Transparent;
			this.lbInboxCount.Location = new System.Drawing.Point(128, 16);
			this.lbInboxCount.Name = "lbInboxCount";
			this.lbInboxCount.Size = new System.Drawing.Size(48, 13);
			this.lbInboxCount.TabIndex = 51;
			// 
			// mnuUserInfo
			// 
			this.mnuUserInfo.Index = 2;
			this.mnuUserInfo.Text = "User information";
			this.mnuUserInfo.Click += new System.EventHandler(this.BtUserInfoClick);
			// 
			// localListView
			// 
			this.localListView.AllowColumnReorder = true;
			this.localListView.AllowDrop = true;
			this.localListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.nameHeaderLocal,
                                                                                            this.sizeHeaderLocal,
                                                                                            this.dateHeaderLocal});
			this.localListView.ContextMenu = this.contMnuLocal;
			this.localListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.localListView.ForeColor = System.Drawing.SystemColors.WindowText;
			this.localListView.LargeImageList = this.largeIconsList;
			this.localListView.Location = new System.Drawing.Point(166, 0);
			this.localListView.Name = "localListView";
			this.localListView.Size = new System.Drawing.Size(143, 250);
			this.localListView.SmallImageList = this.smallIconsList;
			this.localListView.TabIndex = 39;
			this.localListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.LocalListViewDragDrop);
			this.localListView.SelectedIndexChanged += new System.EventHandler(this.localListViewSelectedIndexChanged);
			this.localListView.DoubleClick += new System.EventHandler(this.LocalListViewDoubleClick);
			this.localListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.LocalListViewAfterLabelEdit);
			this.localListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.LocalListViewItemDrag);
			this.localListView.ItemActivate += new System.EventHandler(this.LocalListViewDoubleClick);
			this.localListView.DragOver += new System.Windows.Forms.DragEventHandler(this.LocalListViewDragOver);
			this.localListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.LocalListViewDragEnter);
			this.localListView.LocationChanged += new System.EventHandler(this.updateLocations);
			this.localListView.SizeChanged += new System.EventHandler(this.updateLocations);
			this.localListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.LocalListViewColumnClick);
			this.localListView.Enter += new System.EventHandler(this.LocalListViewEnter);
			// 
			// mnuView
			// 
			this.mnuView.Index = 2;
			this.mnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.mnuBriefcase});
			this.mnuView.Text = "&View";
			// 
			// mnuDeleteItem
			// 
			this.mnuDeleteItem.Enabled = false;
			this.mnuDeleteItem.Index = 1;
			this.mnuDeleteItem.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.mnuDeleteItem.Text = "Delete";
			this.mnuDeleteItem.Click += new System.EventHandler(this.MnuDeleteItemClick);
			// 
			// mnuLocalViewLarge
			// 
			this.mnuLocalViewLarge.Checked = true;
			this.mnuLocalViewLarge.Index = 0;
			this.mnuLocalViewLarge.RadioCheck = true;
			this.mnuLocalViewLarge.Text = "Icons";
			this.mnuLocalViewLarge.Click += new System.EventHandler(this.MnuLocalViewChildClick);
			// 
			// mnuNewFolder
			// 
			this.mnuNewFolder.Index = 7;
			this.mnuNewFolder.Text = "New Folder";
			this.mnuNewFolder.Click += new System.EventHandler(this.MnuNewFolderClick);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 6;
			this.menuItem2.Text = "-";
			// 
			// symphonyStatusBar
			// 
			this.symphonyStatusBar.Location = new System.Drawing.Point(0, 352);
			this.symphonyStatusBar.Name = "symphonyStatusBar";
			this.symphonyStatusBar.ShowPanels = true;
			this.symphonyStatusBar.Size = new System.Drawing.Size(464, 22);
			this.symphonyStatusBar.TabIndex = 57;
			this.symphonyStatusBar.Text = "symphonyStatusBar1";
			// 
			// btDownloadsCancelAll
			// 
			this.btDownloadsCancelAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btDownloadsCancelAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btDownloadsCancelAll.Location = new System.Drawing.Point(190, 1);
			this.btDownloadsCancelAll.Name = "btDownloadsCancelAll";
			this.btDownloadsCancelAll.Size = new System.Drawing.Size(75, 22);
			this.btDownloadsCancelAll.TabIndex = 5;
			this.btDownloadsCancelAll.Text = "Cancel All";
			this.btDownloadsCancelAll.Click += new System.EventHandler(this.BtDownloadsCancelAllClick);
			// 
			// mnuTrayRead
			// 
			this.mnuTrayRead.Index = 3;
			this.mnuTrayRead.Text = "Read new mail";
			this.mnuTrayRead.Click += new System.EventHandler(this.MnuTrayReadClick);
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "Choose a folder to download to:";
			// 
			// btDownloadCancel
			// 
			this.btDownloadCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btDownloadCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btDownloadCancel.Location = new System.Drawing.Point(80, 1);
			this.btDownloadCancel.Name = "btDownloadCancel";
			this.btDownloadCancel.Size = new System.Drawing.Size(88, 22);
			this.btDownloadCancel.TabIndex = 4;
			this.btDownloadCancel.Text = "Cancel";
			this.btDownloadCancel.Click += new System.EventHandler(this.BtDownloadCancelClick);
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 3;
			this.mnuAbout.Text = "About...";
			this.mnuAbout.Click += new System.EventHandler(this.MnuAboutClick);
			// 
			// remoteLargeIconsList
			// 
			this.remoteLargeIconsList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.remoteLargeIconsList.ImageSize = new System.Drawing.Size(32, 32);
			this.remoteLargeIconsList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// remoteSplitter
			// 
			this.remoteSplitter.Location = new System.Drawing.Point(144, 0);
			this.remoteSplitter.Name = "remoteSplitter";
			this.remoteSplitter.Size = new System.Drawing.Size(2, 250);
			this.remoteSplitter.TabIndex = 36;
			this.remoteSplitter.TabStop = false;
			// 
			// mnuRefresh2
			// 
			this.mnuRefresh2.Index = 3;
			this.mnuRefresh2.Text = "Refresh";
			this.mnuRefresh2.Click += new System.EventHandler(this.MnuRefreshLocalClick);
			// 
			// mnuRenameItem2
			// 
			this.mnuRenameItem2.Index = 0;
			this.mnuRenameItem2.Text = "Rename";
			this.mnuRenameItem2.Click += new System.EventHandler(this.MnuRenameItem2Click);
			// 
			// remotePanel
			// 
			this.remotePanel.AllowDrop = true;
			this.remotePanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.remoteListView,
                                                                                      this.remoteSplitter,
                                                                                      this.remoteTreeView});
			this.remotePanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.remotePanel.Location = new System.Drawing.Point(3, 0);
			this.remotePanel.Name = "remotePanel";
			this.remotePanel.Size = new System.Drawing.Size(144, 250);
			this.remotePanel.TabIndex = 37;
			// 
			// localToolBarDelete
			// 
			this.localToolBarDelete.ImageIndex = 1;
			this.localToolBarDelete.ToolTipText = "Delete selected item(s) from local computer";
			// 
			// timerRefresh
			// 
			this.timerRefresh.Interval = 10000;
			this.timerRefresh.Tick += new System.EventHandler(this.TimerRefreshTick);
			// 
			// mnuAccntPref
			// 
			this.mnuAccntPref.Index = 3;
			this.mnuAccntPref.Text = "Account preferences";
			this.mnuAccntPref.Click += new System.EventHandler(this.BtAccountPrefClick);
			// 
			// mnuActionSelectAll
			// 
			this.mnuActionSelectAll.Index = 5;
			this.mnuActionSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.mnuActionSelectAll.Text = "Select All";
			this.mnuActionSelectAll.Click += new System.EventHandler(this.MnuActionSelectAllClick);
			// 
			// mnuActionCopy
			// 
			this.mnuActionCopy.Enabled = false;
			this.mnuActionCopy.Index = 1;
			this.mnuActionCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.mnuActionCopy.Text = "Copy";
			this.mnuActionCopy.Visible = false;
			// 
			// localToolBar
			// 
			this.localToolBar.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.localToolBar.AutoSize = false;
			this.localToolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.localToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                            this.localToolBarNewFolder,
                                                                                            this.localToolBarDelete,
                                                                                            this.localToolBarRefresh,
                                                                                            this.localToolBarUp,
                                                                                            this.localToolBarHome,
                                                                                            this.localToolBarUpload,
                                                                                            this.localToolBarView});
			this.localToolBar.Divider = false;
			this.localToolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.localToolBar.DropDownArrows = true;
			this.localToolBar.ImageList = this.toolBarImages;
			this.localToolBar.Location = new System.Drawing.Point(256, 0);
			this.localToolBar.Name = "localToolBar";
			this.localToolBar.ShowToolTips = true;
			this.localToolBar.Size = new System.Drawing.Size(162, 24);
			this.localToolBar.TabIndex = 46;
			this.localToolBar.Wrappable = false;
			this.localToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.LocalToolBarButtonClick);
			// 
			// mnuNewFolder2
			// 
			this.mnuNewFolder2.Index = 5;
			this.mnuNewFolder2.Text = "New Folder";
			this.mnuNewFolder2.Click += new System.EventHandler(this.MnuNewFolder2Click);
			// 
			// lbTotalMessagesCount
			// 
			this.lbTotalMessagesCount.BackColor = System.Drawing.Color.Transparent;
			this.lbTotalMessagesCount.Location = new System.Drawing.Point(128, 32);
			this.lbTotalMessagesCount.Name = "lbTotalMessagesCount";
			this.lbTotalMessagesCount.Size = new System.Drawing.Size(48, 13);
			this.lbTotalMessagesCount.TabIndex = 52;
			// 
			// mnuTrayRestore
			// 
			this.mnuTrayRestore.Index = 2;
			this.mnuTrayRestore.Text = "&Restore";
			this.mnuTrayRestore.Click += new System.EventHandler(this.MnuTrayRestoreClick);
			// 
			// toolbarsPanel
			// 
			this.toolbarsPanel.BackColor = System.Drawing.SystemColors.Control;
			this.toolbarsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.localToolBar,
                                                                                       this.remoteToolBar});
			this.toolbarsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.toolbarsPanel.Location = new System.Drawing.Point(0, 0);
			this.toolbarsPanel.Name = "toolbarsPanel";
			this.toolbarsPanel.Size = new System.Drawing.Size(456, 24);
			this.toolbarsPanel.TabIndex = 47;
			// 
			// signInPanel
			// 
			this.signInPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.signInPanel.Location = new System.Drawing.Point(0, 0);
			this.signInPanel.Name = "signInPanel";
			this.signInPanel.Size = new System.Drawing.Size(464, 374);
			this.signInPanel.TabIndex = 58;
			this.signInPanel.lnkSignUp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkSignUpLinkClicked);
			this.signInPanel.lnkOnlineHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkOnlineHelpLinkClicked);
			// 
			// nameHeaderLocal
			// 
			this.nameHeaderLocal.Text = "Name";
			this.nameHeaderLocal.Width = 150;
			// 
			// mnuLocalViewList
			// 
			this.mnuLocalViewList.Index = 1;
			this.mnuLocalViewList.RadioCheck = true;
			this.mnuLocalViewList.Text = "List";
			this.mnuLocalViewList.Click += new System.EventHandler(this.MnuLocalViewChildClick);
			// 
			// mnuSignout
			// 
			this.mnuSignout.Index = 0;
			this.mnuSignout.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuSignout.Text = "Sign out";
			this.mnuSignout.Click += new System.EventHandler(this.MnuSignoutClick);
			// 
			// mnuSep
			// 
			this.mnuSep.Index = 1;
			this.mnuSep.Text = "-";
			// 
			// mnuSep2
			// 
			this.mnuSep2.Index = 4;
			this.mnuSep2.Text = "-";
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.mnuSignout,
                                                                                    this.mnuExit});
			this.mnuFile.Text = "&File";
			// 
			// mnuOnlineHelp
			// 
			this.mnuOnlineHelp.Index = 0;
			this.mnuOnlineHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.mnuOnlineHelp.Text = "Online Help";
			this.mnuOnlineHelp.Click += new System.EventHandler(this.MnuOnlineHelpClick);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 5;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.mnuOnlineHelp,
                                                                                    this.mnuSep1,
                                                                                    this.mnuEula,
                                                                                    this.mnuAbout});
			this.mnuHelp.Text = "&Help";
			// 
			// transferListDownloads
			// 
			this.transferListDownloads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.transferListDownloads.FullRowSelect = true;
			this.transferListDownloads.Location = new System.Drawing.Point(0, 24);
			this.transferListDownloads.Name = "transferListDownloads";
			this.transferListDownloads.Size = new System.Drawing.Size(456, 156);
			this.transferListDownloads.TabIndex = 0;
			this.transferListDownloads.View = System.Windows.Forms.View.Details;
			// 
			// remoteListView
			// 
			this.remoteListView.AllowColumnReorder = true;
			this.remoteListView.AllowDrop = true;
			this.remoteListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                             this.nameHeaderRemote,
                                                                                             this.sizeHeaderRemote,
                                                                                             this.dateHeaderRemote});
			this.remoteListView.ContextMenu = this.contextMenu1;
			this.remoteListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.remoteListView.HideSelection = false;
			this.remoteListView.LargeImageList = this.remoteLargeIconsList;
			this.remoteListView.Location = new System.Drawing.Point(146, 0);
			this.remoteListView.Name = "remoteListView";
			this.remoteListView.Size = new System.Drawing.Size(-2, 250);
			this.remoteListView.SmallImageList = this.remoteSmallIconsList;
			this.remoteListView.TabIndex = 0;
			this.remoteListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.remoteListViewDragDrop);
			this.remoteListView.SelectedIndexChanged += new System.EventHandler(this.remoteListViewSelectedIndexChanged);
			this.remoteListView.DoubleClick += new System.EventHandler(this.remoteListViewDoubleClick);
			this.remoteListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.remoteListViewAfterLabelEdit);
			this.remoteListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.remoteListViewItemDrag);
			this.remoteListView.ItemActivate += new System.EventHandler(this.remoteListViewDoubleClick);
			this.remoteListView.DragOver += new System.Windows.Forms.DragEventHandler(this.remoteListViewDragOver);
			this.remoteListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.remoteListViewDragEnter);
			this.remoteListView.LocationChanged += new System.EventHandler(this.updateLocations);
			this.remoteListView.SizeChanged += new System.EventHandler(this.updateLocations);
			this.remoteListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.RemoteListViewColumnClick);
			this.remoteListView.Enter += new System.EventHandler(this.RemoteListViewEnter);
			// 
			// btUploadsCancelAll
			// 
			this.btUploadsCancelAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btUploadsCancelAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btUploadsCancelAll.Location = new System.Drawing.Point(190, 1);
			this.btUploadsCancelAll.Name = "btUploadsCancelAll";
			this.btUploadsCancelAll.Size = new System.Drawing.Size(75, 22);
			this.btUploadsCancelAll.TabIndex = 5;
			this.btUploadsCancelAll.Text = "Cancel All";
			this.btUploadsCancelAll.Click += new System.EventHandler(this.BtUploadsCancelAllClick);
			// 
			// mnuActionDel
			// 
			this.mnuActionDel.Index = 0;
			this.mnuActionDel.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.mnuActionDel.Text = "Delete";
			this.mnuActionDel.Click += new System.EventHandler(this.MnuActionDelClick);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.mnuRenameItem,
                                                                                         this.mnuDeleteItem,
                                                                                         this.mnuItemViewDescription,
                                                                                         this.mnuEditDescription,
                                                                                         this.mnuAttach,
                                                                                         this.mnuRefresh,
                                                                                         this.mnuUp,
                                                                                         this.mnuNewFolder,
                                                                                         this.mnuPreferences});
			this.contextMenu1.Popup += new System.EventHandler(this.ContextMenu1Popup);
			// 
			// mnuSeperator2
			// 
			this.mnuSeperator2.Index = 2;
			this.mnuSeperator2.Text = "-";
			// 
			// dateHeaderRemote
			// 
			this.dateHeaderRemote.Text = "Last Modified";
			this.dateHeaderRemote.Width = 100;
			// 
			// largeIconsList
			// 
			this.largeIconsList.ImageSize = new System.Drawing.Size(32, 32);
			this.largeIconsList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// linkMenuPanel
			// 
			this.linkMenuPanel.BackColor = System.Drawing.Color.Transparent;
			this.linkMenuPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.linkMenuPanel.Location = new System.Drawing.Point(0, 72);
			this.linkMenuPanel.Name = "linkMenuPanel";
			this.linkMenuPanel.Size = new System.Drawing.Size(136, 246);
			this.linkMenuPanel.TabIndex = 71;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(464, 374);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.symphonyStatusBar,
                                                                          this.generalToolBar,
                                                                          this.mainTabControl,
                                                                          this.signInPanel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Symphony";
			this.SizeChanged += new System.EventHandler(this.MainFormSizeChanged);
			this.Closed += new System.EventHandler(this.MainFormClosed);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainFormClosing);
			this.uploadsPanel.ResumeLayout(false);
			this.generalPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.remoteQuotaBar)).EndInit();
			this.tabAlbum.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.localStatusBar)).EndInit();
			this.tabBriefcase.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.remoteStatusBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.generalBrowser)).EndInit();
			this.downloadsPanel.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.mainTabControl.ResumeLayout(false);
			this.localPanel.ResumeLayout(false);
			this.mailStatsPanel.ResumeLayout(false);
			this.tabTransfers.ResumeLayout(false);
			this.remotePanel.ResumeLayout(false);
			this.toolbarsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
