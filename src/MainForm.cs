/*
 * Sets up the program's main window: it holds the menus, toolbars, panels, list and tree views,
 * dialogs and status controls, plus the state that the rest of the form reads and writes. The
 * constructor runs InitializeComponent and then MoreInit. MoreInit reads fields such as the list
 * views, splitters, panels and signInPanel, so it has to run after InitializeComponent has set
 * them. MoreInit takes shared form and service instances from SymphonyMain, subscribes to quota
 * and monitor updates, and fixes the docking order of the paired views. Several fields are
 * initialized straight from SymphonyMain, so this form shares those objects with the rest of the
 * program instead of owning private copies.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel ;
using System.Windows.Forms ;
using SHDocVw ;

namespace elritor
{
    /// <summary>
    /// Symphony main window
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        /////////
        /// calculated/exposed properties

        public TransferList UploadsList
        { get { return this.transferListUploads; } }

        /// <summary>
        /// Like UploadsList, this returns the control itself rather than a copy, so callers that
        /// add or remove transfers change what this window shows.
        /// </summary>
        public TransferList DownloadsList
        { get { return this.transferListDownloads; } }

        /// <summary>
        /// A single SyncBoolean is created with the form and exposed as a public field, so every
        /// caller that reads it through the form works with the same instance.
        /// </summary>
        public SyncBoolean needLocalRefresh = new SyncBoolean();
        
        /////////
        /// microsoft stuff:

        private System.ComponentModel.IContainer components;

       /////////
       /// microsoft UI stuff
	
		//menus
		public System.Windows.Forms.MainMenu mainMenu1;

		//menu structure
		private System.Windows.Forms.MenuItem mnuFile;
		/// <summary>
		/// These items make up the main menu, but MoreInit sets this.Menu to null, so the menu bar
		/// is not shown once construction finishes, although the items still exist.
		/// </summary>
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuUserName;
		private System.Windows.Forms.MenuItem mnuSymPref;
		private System.Windows.Forms.MenuItem mnuAccntPref;
		private System.Windows.Forms.MenuItem mnuSignout;
		private System.Windows.Forms.MenuItem mnuLocalView;
		private System.Windows.Forms.MenuItem mnuRemoteView;
		private System.Windows.Forms.MenuItem mnuLocalViewLarge;
		private System.Windows.Forms.MenuItem mnuLocalViewList;
		private System.Windows.Forms.MenuItem mnuLocalViewDetails;
		private System.Windows.Forms.MenuItem mnuRemoteViewLarge;
		private System.Windows.Forms.MenuItem mnuRemoteViewList;
		private System.Windows.Forms.MenuItem mnuRemoteViewDetails;
		private System.Windows.Forms.MenuItem mnuAccount;
		private System.Windows.Forms.MenuItem mnuPreferences;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuOnlineHelp;
		private System.Windows.Forms.MenuItem mnuEula;
		private System.Windows.Forms.MenuItem mnuUpgrade;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.MenuItem mnuTrayExit;
		private System.Windows.Forms.MenuItem mnuSharing;

		//seperators
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mnuSep;
		private System.Windows.Forms.MenuItem mnuSeperator;
		private System.Windows.Forms.MenuItem mnuSeperator2;
		private System.Windows.Forms.MenuItem mnuSep1;
		private System.Windows.Forms.MenuItem mnuSep2;
		private System.Windows.Forms.MenuItem mnuSep3;
		private System.Windows.Forms.MenuItem mnuSep4;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;

		//others
		private System.Windows.Forms.MenuItem mnuDeleteItem;
		private System.Windows.Forms.MenuItem mnuDeleteItem2;
		private System.Windows.Forms.MenuItem mnuUp;
		private System.Windows.Forms.MenuItem mnuUp2;
		private System.Windows.Forms.MenuItem mnuRefresh;
		private System.Windows.Forms.MenuItem mnuRefresh2;
		private System.Windows.Forms.MenuItem mnuNewFolder;
		private System.Windows.Forms.MenuItem mnuNewFolder2;
        private System.Windows.Forms.MenuItem mnuAttach;
        private System.Windows.Forms.MenuItem mnuBriefcase;
		private System.Windows.Forms.MenuItem mnuView;
        private System.Windows.Forms.MenuItem mnuRenameItem;
		private System.Windows.Forms.MenuItem mnuRenameItem2;
		private System.Windows.Forms.MenuItem mnuTrayRestore;
        private System.Windows.Forms.MenuItem mnuTrayRead;

		/// <summary>
		/// Right-click menus. Each is kept separate from mainMenu1, so hiding the main menu leaves
		/// these available.
		/// </summary>
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.ContextMenu contMnuLocal;
		private System.Windows.Forms.ContextMenu contMnuLocalView;

        /// <summary>
        /// The mnuBt items below switch a view between list, details and icon layouts for the local
        /// or remote side.
        /// </summary>
        private System.Windows.Forms.ContextMenu contextMenuRemoteView;
        private System.Windows.Forms.MenuItem mnuBtLocalList;
        private System.Windows.Forms.MenuItem mnuBtLocalDetails;
        private System.Windows.Forms.MenuItem mnuBtLocalIcons;
        private System.Windows.Forms.MenuItem mnuBtRemoteList;
        private System.Windows.Forms.MenuItem mnuBtRemoteDetails;

        /// <summary>
        /// The dialog is public, so code outside the form can open it and read the folder chosen.
        /// </summary>
        public System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

        private System.Windows.Forms.MenuItem mnuBtRemoteIcons;

		//toolbars
        private System.Windows.Forms.ImageList toolBarImages;

        /// <summary>
        /// MoreInit sets DropDownArrows to false on this toolbar and on localToolBar, so their
        /// drop-down buttons show no separate arrow and their menus open when the button itself is
        /// clicked.
        /// </summary>
        private System.Windows.Forms.ToolBar remoteToolBar;
        private System.Windows.Forms.ToolBarButton remoteToolBarRefresh;
        private System.Windows.Forms.ToolBarButton remoteToolBarNewFolder;
		private System.Windows.Forms.ToolBarButton remoteToolBarView;
		private System.Windows.Forms.ToolBarButton remoteToolBarUp;
        private System.Windows.Forms.ToolBarButton remoteToolBarDelete;
        private System.Windows.Forms.ToolBarButton remoteToolBarDownload;
        private System.Windows.Forms.ToolBarButton remoteToolBarHome;

        private System.Windows.Forms.ToolBar localToolBar;
        private System.Windows.Forms.ToolBarButton localToolBarRefresh;
        private System.Windows.Forms.ToolBarButton localToolBarNewFolder;
		private System.Windows.Forms.ToolBarButton localToolBarView;
		private System.Windows.Forms.ToolBarButton localToolBarUp;
        private System.Windows.Forms.ToolBarButton localToolBarDelete;
		private System.Windows.Forms.ToolBarButton localToolBarHome;
		private System.Windows.Forms.ToolBarButton localToolBarUpload;

		private System.Windows.Forms.ToolBar generalToolBar;
        private System.Windows.Forms.ToolBarButton toolBarTray;
		private System.Windows.Forms.ToolBarButton toolBarPref;
		private System.Windows.Forms.ToolBarButton toolBarSignout;
		private System.Windows.Forms.ToolBarButton toolBarHelp;
        private System.Windows.Forms.ToolBarButton toolBarUpgrade;
		
        //controls
        private System.Windows.Forms.Splitter localSplitter;
        /// <summary>
        /// Each splitter resizes the control docked next to it. Which control that is depends on
        /// the SendToBack order in MoreInit, not on the order of these declarations.
        /// </summary>
        private System.Windows.Forms.Splitter remoteSplitter;
        private System.Windows.Forms.Splitter transfersSplitter;
        private System.Windows.Forms.Splitter generalSplitter;

        /// <summary>
        /// The status bar is split into panels for the local side, the remote side and the remote
        /// quota, and symphonyStatusBar is public for use by other code.
        /// </summary>
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.StatusBarPanel localStatusBar;
        private System.Windows.Forms.StatusBarPanel remoteStatusBar;
        private System.Windows.Forms.StatusBarPanel remoteQuotaBar;
        public SymphonyStatusBar symphonyStatusBar;

        private System.Windows.Forms.PictureBox bigLogo;

        /// <summary>
        /// MoreInit docks these in pairs. localPanel fills the space left by remotePanel and
        /// generalSplitter, and uploadsPanel fills what downloadsPanel and transfersSplitter leave.
        /// </summary>
        private System.Windows.Forms.Panel remotePanel;
        private System.Windows.Forms.Panel localPanel;
        private System.Windows.Forms.Panel downloadsPanel;
        private System.Windows.Forms.Panel uploadsPanel;
        private System.Windows.Forms.Panel generalPanel;
        private System.Windows.Forms.Panel toolbarsPanel;

        /// <summary>
        /// mainTabControl and tabTransfers are public so that code outside the form can switch to
        /// or inspect the transfers tab.
        /// </summary>
        public System.Windows.Forms.TabControl mainTabControl;
        
        private System.Windows.Forms.TabPage tabGeneral;
        
        private System.Windows.Forms.TabPage tabBriefcase;

        public System.Windows.Forms.TabPage tabTransfers;
        
        private System.Windows.Forms.TabPage tabAlbum;

        /// <summary>
        /// smallIconsList and largeIconsList are handed to ShellIcon by ref in MoreInit. The remote
        /// lists are separate public fields and are not passed there.
        /// </summary>
        private System.Windows.Forms.ImageList smallIconsList;

        public System.Windows.Forms.ImageList remoteSmallIconsList;

        private System.Windows.Forms.ImageList largeIconsList;

        public System.Windows.Forms.ImageList remoteLargeIconsList;

        private System.Windows.Forms.Label lbTransferUploads;
        private System.Windows.Forms.Label lbTransferDownloads;
        private System.Windows.Forms.Label lbBriefcase;
        private System.Windows.Forms.Label lbCurDir;
        private System.Windows.Forms.Label lbLocalComputer;
        private System.Windows.Forms.Label lbLocalDirectory;
        
        private System.Windows.Forms.Label lbInboxCount;
        private System.Windows.Forms.Label lbTotalMessagesCount;
        private System.Windows.Forms.Label lbNoNewMail;
        private System.Windows.Forms.Label lbTotalMessages;
        private System.Windows.Forms.Label lbTotalNewMessagesCount;
        private System.Windows.Forms.Label lbTotalNewMessages;
        private System.Windows.Forms.LinkLabel lbInbox;
        
        private System.Windows.Forms.Button btUploadsCancelAll;
        private System.Windows.Forms.Button btUploadsCancel;
        private System.Windows.Forms.Button btUploadsClear;
        private System.Windows.Forms.Button btDownloadsCancelAll;
        private System.Windows.Forms.Button btDownloadCancel;
        private System.Windows.Forms.Button btDownloadsClear;

        private System.Windows.Forms.ColumnHeader nameHeaderLocal;
        private System.Windows.Forms.ColumnHeader dateHeaderLocal;
        private System.Windows.Forms.ColumnHeader sizeHeaderLocal;
        private System.Windows.Forms.ColumnHeader nameHeaderRemote;
        private System.Windows.Forms.ColumnHeader dateHeaderRemote;
        private System.Windows.Forms.ColumnHeader sizeHeaderRemote;

        // stats/message panel
        private System.Windows.Forms.Panel mailStatsPanel;
        
        private NewMailLinksPanel newMailLinksPanel1;
        
        private LinksPanel linkMenuPanel;
        /// <summary>
        /// MoreInit makes this panel's btSignIn the form's AcceptButton, so pressing Enter anywhere
        /// on the form presses sign-in.
        /// </summary>
        private SignInPanel signInPanel;
        
        private System.Windows.Forms.SaveFileDialog saveFileDialog;

        //frontier/html panel
        public AlbumPanel albumPanel1;
        /// <summary>
        /// The Timer fields here and further down are Windows Forms timers, so their Tick handlers
        /// run on the UI thread and may touch controls directly.
        /// </summary>
        private System.Windows.Forms.Timer timerRefresh;
        private AxSHDocVw.AxWebBrowser generalBrowser;
        
		//transfers control
        private TransferList transferListUploads;
        private TransferList transferListDownloads;
        
        //account info in menu
        private System.Windows.Forms.MenuItem mnuUserInfo;
		
        private System.Windows.Forms.MenuItem mnuShrBCaseConnect;
        private System.Windows.Forms.MenuItem mnuShrBCaseFolderPerms;
        private System.Windows.Forms.MenuItem mnuShrAlbumConnect;
        private System.Windows.Forms.MenuItem mnuShrAlbumPerms;

        // tooltips
        private System.Windows.Forms.ToolTip toolTip1;
        // notify icon
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenu trayIconMenu;
        public System.Windows.Forms.TreeView remoteTreeView;
        public FolderTreeView localTreeView;
        private EnterActivatedListView remoteListView;
        private EnterActivatedListView localListView;
        /// <summary>
        /// MoreInit creates these two delegates once. Keeping them in fields lets other code add
        /// and later remove the very same handler instances, because removing an event handler
        /// needs a delegate equal to the one that was added.
        /// </summary>
        public System.Windows.Forms.TreeViewEventHandler remoteAfterSelectHandler;
        public System.Windows.Forms.TreeViewEventHandler localAfterSelectHandler;

        /// <summary>
        /// lastSelectedNode starts as null until a node is recorded. transferredBytes is a long, so
        /// byte totals past the int range (about 2 GB) do not overflow.
        /// </summary>
        public DirectoryNode lastSelectedNode = null;
        public long transferredBytes = 0L;
        public int lastUploaded = 0;
        
        // The current tree folder
        public TreeFolder currentFolder;
        private System.Windows.Forms.MenuItem mnuEditDescription;
        public FocusControls lastFocused;

		// forms:
		private ProgressForm progressFrm;
		private TransferForm transferFrm;
		private AboutForm aboutForm;
		private InputForm frmDesc;
	  	private PopupForm popupFrm;
	  	private EULAForm eulaFrm;
	  	private PrefForm prefForm;

        /// <summary>
        /// The field initializer runs before the constructor body, so pref already holds
        /// SymphonyMain.Prefs when MoreInit assigns the same property to it again.
        /// </summary>
        private Pref pref = SymphonyMain.Prefs;
        private System.Windows.Forms.ImageList imageList2;
        public int itemIndex = 0 ;
		/// <summary>
		/// curPanelRatio starts at 0.5, an even split between the two sides. Both views start in
		/// LargeIcon mode, matching the icon entries in the view menus.
		/// </summary>
		public double curPanelRatio = 0.5 ;
		public System.Windows.Forms.View localView = System.Windows.Forms.View.LargeIcon ;
		public System.Windows.Forms.View remoteView = System.Windows.Forms.View.LargeIcon ;

	  // tray icon holder
	  private System.Windows.Forms.NotifyIcon mailIcon;
	  /// <summary>
	  /// These two tray icons sit beside notifyIcon.
	  /// </summary>
	  private System.Windows.Forms.NotifyIcon nomailIcon;
	  private System.Windows.Forms.MenuItem mnuItemViewDescription;
	  private System.Windows.Forms.MenuItem mnuActions;
	  private System.Windows.Forms.MenuItem mnuActionDownload;
	  private System.Windows.Forms.MenuItem mnuActionUpload;
	  private System.Windows.Forms.MenuItem mnuActionSelectAll;
	  private System.Windows.Forms.MenuItem mnuActionCut;
	  private System.Windows.Forms.MenuItem mnuActionCopy;
	  private System.Windows.Forms.MenuItem mnuActionPaste;
	  private System.Windows.Forms.MenuItem mnuActionDel;
        /// <summary>
        /// timerTimeout and timerIPCheck are declared here, but MoreInit neither configures nor
        /// starts them.
        /// </summary>
        private System.Windows.Forms.Timer timerTimeout;
        private System.Windows.Forms.Timer timerIPCheck;

		/// <summary>
		/// Each MainForm creates its own BCaseUpdateQueue, while dbg refers to the shared debug
		/// window from SymphonyMain.
		/// </summary>
		public BCaseUpdateQueue updateQueue = new BCaseUpdateQueue();
		DebugWindow dbg = SymphonyMain.DebugWindow;

		public System.Drawing.Point OriginalLocation;
		/// <summary>
		/// MoreInit sets firstSignIn to true, so it holds true from construction until other code
		/// changes it.
		/// </summary>
		public bool		firstSignIn;

        /// <summary>
        /// This constructor first builds the controls and then wires them up. Swapping the two
        /// calls would leave MoreInit reading fields that are still null.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Win Form Designer support
            //
            InitializeComponent();

            // Call it here, since the ...initializeComponent() stuff above calls only things
            // with no dependencies on others.
            MoreInit() ;
        }

        /////////
        /// basic windoze functions


        private BCItem prevRemoteListItem = null;
        /// <summary>
        /// Both previous-item fields start as null, meaning no list item has been recorded yet.
        /// </summary>
        private LocalItem prevLocalListItem = null;
        /// <summary>
        /// These field initializers run before the constructor body. con, mon and quotaInfo
        /// therefore already refer to the SymphonyMain objects when MoreInit subscribes to
        /// quotaInfo.Updated.
        /// </summary>
        private SymphonyConnection con = SymphonyMain.Connection;
        public MonitorInfo mon = SymphonyMain.Monitor;
        public QuotaInfo quotaInfo = SymphonyMain.Quota;
		/// <summary>
		/// autoBCOverwrite starts as false. bcOverwriteFrm is created once per MainForm and can be
		/// shown again without being rebuilt.
		/// </summary>
		private bool	autoBCOverwrite = false;
		BCaseOverwrite	bcOverwriteFrm = new BCaseOverwrite();

        private int oldDragOverX = -1;
        private int oldDragOverY = -1;

        // icons
        ShellIcon icons = null;
        /// <summary>
        /// maxState starts as false.
        /// </summary>
        private bool maxState = false;

        /// <summary>
        /// Hashtable stores keys and values as object, so anything read from remoteFoldersIds has
        /// to be cast back to its real type.
        /// </summary>
        private Hashtable remoteFoldersIds = new Hashtable();

        /// <summary>
        /// The kept flags start as false alongside the null previous nodes. pointX and pointY start
        /// at -1, like the drag-over coordinates above.
        /// </summary>
        private System.Windows.Forms.TreeNode prevRemoteTreeNode = null;
        private System.Windows.Forms.TreeNode prevLocalTreeNode = null;
        private bool prevRemoteNodeIsKept = false;
        private bool prevLocalNodeIsKept = false;
        private int pointX = -1;
        private int pointY = -1;

        /// <summary>
        /// Wires the form into the rest of the program. It first copies the shared dialogs and
        /// prefs, then subscribes to events, then docks the controls, and finally sets menu,
        /// toolbar and sign-in defaults.
        /// </summary>
        void MoreInit()
        {
            // Symphony-specific initializations:
            progressFrm = SymphonyMain.ProgressForm;
            // Each of these properties is read once here. If SymphonyMain later replaces one of
            // its forms, this window keeps the old reference.
            transferFrm = SymphonyMain.TransferForm;
            aboutForm = SymphonyMain.AboutForm;
            frmDesc = SymphonyMain.InputForm;
            popupFrm = SymphonyMain.PopupForm;
            eulaFrm = SymphonyMain.EULAForm;
            pref = SymphonyMain.Prefs;

            //get initial size the hard way
            this.Size = new System.Drawing.Size(288, 264);
            // After this point, each Updated event on the shared quota and monitor objects calls
            // UpdateQuotas or MonitorUpdated on this form. Each MainForm that is constructed adds
            // its own subscription.
            quotaInfo.Updated +=new QuotaUpdatedEventHandler(UpdateQuotas);
            SymphonyMain.Monitor.Updated += new MonitorUpdatedEventHandler(MonitorUpdated);
            // These delegates are only created here, not attached. Other code uses the stored
            // fields to hook them to the trees.
            remoteAfterSelectHandler = new TreeViewEventHandler(remoteTreeViewAfterSelect);
            localAfterSelectHandler = new TreeViewEventHandler(LocalTreeViewAfterSelect);

			// Order matters here. Windows Forms docks controls in reverse z-order. Each control is
			// sent to the back in turn (.NET's Controls.Add does so with a child, Mono's does not),
			// so the first one sits on top and is docked last. The list view goes first so it
			// fills whatever space is left once the tree and splitter have docked. The splitter
			// sits between them so dragging it resizes the tree, which is the control docked next
			// to it.
			foreach (System.Windows.Forms.Control c in new System.Windows.Forms.Control[] {remoteListView,
																			remoteSplitter,
																			remoteTreeView})
				c.SendToBack();
			foreach (System.Windows.Forms.Control c in new System.Windows.Forms.Control[] {localListView,
																			localSplitter,
																			localTreeView})
				c.SendToBack();
			// The two side-by-side views follow the same rule. localPanel comes first and takes
			// what remotePanel and generalSplitter leave, so the splitter resizes the remote side.
			foreach (System.Windows.Forms.Control c in new System.Windows.Forms.Control[] {localPanel,
																			   generalSplitter,
																			   remotePanel})
				c.SendToBack();
			// uploadsPanel comes first and fills the space left after downloadsPanel and
			// transfersSplitter dock. Reordering these changes which panel stretches when the tab
			// is resized.
			foreach (System.Windows.Forms.Control c in new System.Windows.Forms.Control[] {uploadsPanel,
				transfersSplitter,
				downloadsPanel})
				c.SendToBack();

			// Passing the image lists by ref lets ShellIcon assign different ImageList objects to
			// these two fields, not only add images to the current ones.
			icons = new ShellIcon(ref smallIconsList, ref largeIconsList);
			// Clearing Menu hides mainMenu1 but keeps its items, which are still reachable through
			// the fields.
			this.Menu = null;
			this.AcceptButton = this.signInPanel.btSignIn ;
			// This sets firstSignIn to true, so sign-in code can tell the first sign-in of this
			// window apart from later ones.
			firstSignIn = true;
			remoteToolBar.DropDownArrows = false;
			localToolBar.DropDownArrows = false;
        }

    }

}
