/*
 * A Windows Forms control for browsing remote photo albums in three linked tiers: albums, the
 * pages of the selected album, and the photos of the selected page. The photos are shown either in
 * a thumbnail viewer or in a list view. A selection flows downward through the fields curAlbum and
 * curPage: picking an album fills the page list, and picking a page reads its photos once and
 * fills both photo views. Each edit (create, delete, move, copy, rotate, rename) first calls
 * SymphonyMain.AlbumFunctions, and local lists and list views change only when the returned status
 * is StatusOK. Handlers detach and reattach the selection-changed delegates around selection
 * changes the code makes itself. Photo updates arriving from outside are queued and applied by a
 * 5000 ms timer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;
using System.Threading;

namespace elritor {
    public class AlbumPanel: System.Windows.Forms.UserControl {
		private System.ComponentModel.IContainer components;
		private EnterActivatedListView pictureListView;
        private System.Windows.Forms.ColumnHeader hdrAlbumNumPages;
		private System.Windows.Forms.ToolBarButton tlbtUpload;
		private System.Windows.Forms.ToolBarButton tlbtSlide;
		private System.Windows.Forms.ContextMenu pageContextMenu;
		private System.Windows.Forms.MenuItem mnuAlbumFirst;
		private System.Windows.Forms.MenuItem mnuPhotoView;
		private System.Windows.Forms.MenuItem mnuPhotoRotateLeft;
		private AlbumDescTitlePanel pageDetails;
		private System.Windows.Forms.ColumnHeader hdrOwner;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.ColumnHeader hdrAlbumNumPhotos;
		private System.Windows.Forms.ImageList toolBarImages;
		private System.Windows.Forms.MenuItem mnuPhotoSlideHere;
        public System.Windows.Forms.StatusBar statusAlbum;
		private System.Windows.Forms.ColumnHeader hdrResolution;
		private System.Windows.Forms.MenuItem mnuNewPage;
		private System.Windows.Forms.ToolBarButton tlbtView;
		private System.Windows.Forms.ColumnHeader hdrTitle;
		private System.Windows.Forms.ColumnHeader hdrPagePhotosNum;
		private System.Windows.Forms.Splitter containerSplitter;
		private System.Windows.Forms.MenuItem mnuViewIcons;
		private System.Windows.Forms.GroupBox grpPages;
		private System.Windows.Forms.MenuItem mnuViewThumbs;
		private System.Windows.Forms.ColumnHeader hdrFileName;
		private System.Windows.Forms.StatusBarPanel statAction;
		private System.Windows.Forms.ColumnHeader hdrFileSize;
		private System.Windows.Forms.MenuItem mnuAlbumDelete;
		private System.Windows.Forms.ContextMenu mnuNew;
		private System.Windows.Forms.MenuItem mnuPhotoRotate180;
		private System.Windows.Forms.StatusBarPanel statPhotos;
		private System.Windows.Forms.MenuItem mnuPageFirst;
		private System.Windows.Forms.MenuItem mnuPhotoRotateRight;
		private System.Windows.Forms.ToolBarButton tlbtDownload;
		private AlbumDescTitlePanel albumDetails;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.ImageList albumsIcons;
		private System.Windows.Forms.MenuItem mnuAlbumEditPerms;
		private ThumbnailViewer thumbnailViewer1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.MenuItem mnuAlbumEditDetails;
		private System.Windows.Forms.ColumnHeader hdrPageTitle;
		private System.Windows.Forms.ColumnHeader hdrAlbumTitle;
		private System.Windows.Forms.MenuItem mnuPhotoRefresh;
		private System.Windows.Forms.Panel containersPanel;
		private System.Windows.Forms.MenuItem mnuPhotoDel;
		private System.Windows.Forms.ColumnHeader hdrDescription;
		private System.Windows.Forms.Timer refreshTimer;
        private System.Windows.Forms.Panel photosPanel;
		private System.Windows.Forms.ToolBarButton tlbtDelete;
		private System.Windows.Forms.MenuItem mnuNewAlbum;
		private System.Windows.Forms.ToolBarButton tlbtNew;
		private System.Windows.Forms.ColumnHeader hdrUploadTime;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.MenuItem mnuViewDetails;
		private System.Windows.Forms.ToolBarButton tlbtRefresh;
		private System.Windows.Forms.MenuItem mnuPhotoSlide;
		private System.Windows.Forms.ColumnHeader hdrPageSize;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnuPhotoProps;
		private System.Windows.Forms.ColumnHeader hdrAlbumSize;
		private System.Windows.Forms.MenuItem mnuPageDel;
		private System.Windows.Forms.Splitter mainSplitter;
		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.ColumnHeader hdrPageDesc;
		private System.Windows.Forms.MenuItem mnuViewList;
		private System.Windows.Forms.ListView albumList;
		private System.Windows.Forms.ContextMenu albumContextMenu;
		private System.Windows.Forms.ColumnHeader hdrAlbumDesc;
		private System.Windows.Forms.GroupBox grpAlbums;
		private System.Windows.Forms.ListView pageList;
		private System.Windows.Forms.MenuItem mnuAlbumDisconnect;
		private System.Windows.Forms.StatusBarPanel statQuotas;
		private System.Windows.Forms.MenuItem mnuPageDetails;
        private ContextMenu photoContextMenu;
        private System.Windows.Forms.MenuItem mnuPageSlide;
        private System.Windows.Forms.ContextMenu mnuPhotosViews;
		private System.Windows.Forms.MenuItem mnuPhotoDownload;

		/// <summary>
		/// Which of the three lists last received focus, so DeleteClick knows what to delete. It is
		/// never initialized, so it starts at AlbumList, the enum's first member, and a Delete
		/// before any list got focus targets the selected album.
		/// </summary>
		private AlbumPanelFocus lastFocus;
        /// <summary>
        /// Page whose photos are shown, or null when no page is selected. Photo handlers, deletes,
        /// uploads and the refresh timer all read it.
        /// </summary>
        private AlbumPage curPage;
        /// <summary>
        /// Album whose pages fill pageList, or null when none is selected.
        /// AlbumListSelectedIndexChanged compares the new selection against it to skip reloading
        /// the same album.
        /// </summary>
        private AlbumData curAlbum;
        /// <summary>
        /// Delegates are kept in fields so the same instance can be removed with -= and added back
        /// with += around code that changes a selection itself.
        /// </summary>
        private EventHandler albumChanged;
        private EventHandler pageChanged;
        private EventHandler pictureIndexChanged;

        /// <summary>
        /// Set by AlbumListDragOver when files or photos hover over a writable album. When it is
        /// not None, AlbumListDragDrop opens the page popup instead of acting directly.
        /// AlbumListDragLeave resets it.
        /// </summary>
        private AlbumHoverMode HoverMode;

        /// <summary>
        /// Selection that was in place before a drag began highlighting the item under the cursor.
        /// The drag handlers restore it on leave or drop and then set it back to null.
        /// </summary>
        private AlbumListItem keptAlbum = null;
        private AlbumPageListItem keptPage = null;

        /// <summary>
        /// Popup for choosing a page of the album that files or photos were dropped on. Its
        /// Selected event leads to AlbumPagePopupSelected.
        /// </summary>
        private AlbumPagesListMenu pagesPopup = new AlbumPagesListMenu();
        /// <summary>
        /// Drop-down menu attached to the refresh button once more than one user's albums are
        /// listed (see UpdateRefreshButtonState).
        /// </summary>
        private AlbumUsersMenu usersPopup = new AlbumUsersMenu();

        /// <summary>
        /// Filled by UpdatePhoto and drained by RefreshTimerTick on the UI thread.
        /// </summary>
        AlbumUpdateQueue updates = new AlbumUpdateQueue();

        /// <summary>
        /// Screen point and effect of the last PictureListViewDragOver call that was fully
        /// evaluated. -1 means no position has been seen yet.
        /// </summary>
        int oldDragOverX = -1;
        int oldDragOverY = -1;
        DragDropEffects oldDragOverEffect = DragDropEffects.None;

        /// <summary>
        /// Builds the child controls, then attaches the selection, popup and details-panel handlers
        /// that the rest of the class relies on.
        /// </summary>
        public AlbumPanel() {

			// Must come first: every control field is null until this call creates it.
			InitializeComponent();

			// init event handlers
            albumChanged = new EventHandler(AlbumListSelectedIndexChanged);
			// Stored as fields (see their declarations) so later code can detach exactly these
			// handlers.
			pageChanged = new EventHandler(PageListSelectedIndexChanged);
			pictureIndexChanged = new EventHandler(PictureListViewSelectedIndexChanged);

			// init events
			albumList.SelectedIndexChanged += albumChanged;
			// These three subscriptions are the ones that Reload, the drag handlers and
			// ActionReceived temporarily remove and add back.
			pageList.SelectedIndexChanged += pageChanged;
			pictureListView.SelectedIndexChanged += pictureIndexChanged;

            // more init
            pagesPopup.Selected += new PageSelectedEventHandler(AlbumPagePopupSelected);
            // The popup selection handlers finish drag-and-drop and refresh actions that were
            // started elsewhere in this class.
            usersPopup.Selected += new AlbumUserSelectedEventHandler(UserPopupSelected);
			// thumbnailViewer1 and pictureListView occupy the same area of photosPanel. Bringing
			// the viewer to the front matches the Thumbnails view item, which starts checked.
			thumbnailViewer1.BringToFront();

            // set events to the details panels
			pageDetails.Appeared += new EventHandler(PageDetailsAppearance);
			// Both showing and hiding run the same handler, which reflows the list above the
			// details bar.
			pageDetails.Disappeared += new EventHandler(PageDetailsAppearance);
			pageDetails.Updating += new UpdateEventHandler(PageDetailsUpdating);

			albumDetails.Appeared += new EventHandler(AlbumDetailsAppearance);
			albumDetails.Disappeared += new EventHandler(AlbumDetailsAppearance);
			// Updating fires when the user commits edited title or description text. The handler
			// sends it to the server and sets e.Success to false on failure.
			albumDetails.Updating += new UpdateEventHandler(AlbumDetailsUpdating);

            // hide toolbar dropdown buttons
            toolBar1.DropDownArrows = false;

            //keep the button off by default
            DisableNewPage();
		}

        /// <summary>
        /// Creates every child control, fixes the layout, menu order (via Index), columns, dialogs
        /// and images, and attaches most event handlers. The refresh timer is created with a 5000
        /// ms interval but is not started here; Reload starts it. Both photo views start disabled
        /// until a page is selected. Layout is suspended at the start and resumed at the end so the
        /// controls are arranged once.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlbumPanel));
            this.mnuPhotoDownload = new System.Windows.Forms.MenuItem();
            this.mnuPhotosViews = new System.Windows.Forms.ContextMenu();
            this.mnuPageSlide = new System.Windows.Forms.MenuItem();
            this.photoContextMenu = new System.Windows.Forms.ContextMenu();
            this.mnuPageDetails = new System.Windows.Forms.MenuItem();
            this.statQuotas = new System.Windows.Forms.StatusBarPanel();
            this.mnuAlbumDisconnect = new System.Windows.Forms.MenuItem();
            this.pageList = new System.Windows.Forms.ListView();
            this.grpAlbums = new System.Windows.Forms.GroupBox();
            this.hdrAlbumDesc = new System.Windows.Forms.ColumnHeader();
            this.albumContextMenu = new System.Windows.Forms.ContextMenu();
            this.albumList = new System.Windows.Forms.ListView();
            this.mnuViewList = new System.Windows.Forms.MenuItem();
            this.hdrPageDesc = new System.Windows.Forms.ColumnHeader();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.mainSplitter = new System.Windows.Forms.Splitter();
            this.mnuPageDel = new System.Windows.Forms.MenuItem();
            this.hdrAlbumSize = new System.Windows.Forms.ColumnHeader();
            this.mnuPhotoProps = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.hdrPageSize = new System.Windows.Forms.ColumnHeader();
            this.mnuPhotoSlide = new System.Windows.Forms.MenuItem();
            this.tlbtRefresh = new System.Windows.Forms.ToolBarButton();
            this.mnuViewDetails = new System.Windows.Forms.MenuItem();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.hdrUploadTime = new System.Windows.Forms.ColumnHeader();
            this.tlbtNew = new System.Windows.Forms.ToolBarButton();
            this.mnuNewAlbum = new System.Windows.Forms.MenuItem();
            this.tlbtDelete = new System.Windows.Forms.ToolBarButton();
            this.photosPanel = new System.Windows.Forms.Panel();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.hdrDescription = new System.Windows.Forms.ColumnHeader();
            this.mnuPhotoDel = new System.Windows.Forms.MenuItem();
            this.containersPanel = new System.Windows.Forms.Panel();
            this.mnuPhotoRefresh = new System.Windows.Forms.MenuItem();
            this.hdrAlbumTitle = new System.Windows.Forms.ColumnHeader();
            this.hdrPageTitle = new System.Windows.Forms.ColumnHeader();
            this.mnuAlbumEditDetails = new System.Windows.Forms.MenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.thumbnailViewer1 = new elritor.ThumbnailViewer();
            this.mnuAlbumEditPerms = new System.Windows.Forms.MenuItem();
            this.albumsIcons = new System.Windows.Forms.ImageList(this.components);
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.albumDetails = new elritor.AlbumDescTitlePanel();
            this.tlbtDownload = new System.Windows.Forms.ToolBarButton();
            this.mnuPhotoRotateRight = new System.Windows.Forms.MenuItem();
            this.mnuPageFirst = new System.Windows.Forms.MenuItem();
            this.statPhotos = new System.Windows.Forms.StatusBarPanel();
            this.mnuPhotoRotate180 = new System.Windows.Forms.MenuItem();
            this.mnuNew = new System.Windows.Forms.ContextMenu();
            this.mnuAlbumDelete = new System.Windows.Forms.MenuItem();
            this.hdrFileSize = new System.Windows.Forms.ColumnHeader();
            this.statAction = new System.Windows.Forms.StatusBarPanel();
            this.hdrFileName = new System.Windows.Forms.ColumnHeader();
            this.mnuViewThumbs = new System.Windows.Forms.MenuItem();
            this.grpPages = new System.Windows.Forms.GroupBox();
            this.mnuViewIcons = new System.Windows.Forms.MenuItem();
            this.containerSplitter = new System.Windows.Forms.Splitter();
            this.hdrPagePhotosNum = new System.Windows.Forms.ColumnHeader();
            this.hdrTitle = new System.Windows.Forms.ColumnHeader();
            this.tlbtView = new System.Windows.Forms.ToolBarButton();
            this.mnuNewPage = new System.Windows.Forms.MenuItem();
            this.hdrResolution = new System.Windows.Forms.ColumnHeader();
            this.statusAlbum = new System.Windows.Forms.StatusBar();
            this.mnuPhotoSlideHere = new System.Windows.Forms.MenuItem();
            this.toolBarImages = new System.Windows.Forms.ImageList(this.components);
            this.hdrAlbumNumPhotos = new System.Windows.Forms.ColumnHeader();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.hdrOwner = new System.Windows.Forms.ColumnHeader();
            this.pageDetails = new elritor.AlbumDescTitlePanel();
            this.mnuPhotoRotateLeft = new System.Windows.Forms.MenuItem();
            this.mnuPhotoView = new System.Windows.Forms.MenuItem();
            this.mnuAlbumFirst = new System.Windows.Forms.MenuItem();
            this.pageContextMenu = new System.Windows.Forms.ContextMenu();
            this.tlbtSlide = new System.Windows.Forms.ToolBarButton();
            this.tlbtUpload = new System.Windows.Forms.ToolBarButton();
            this.hdrAlbumNumPages = new System.Windows.Forms.ColumnHeader();
            this.pictureListView = new elritor.EnterActivatedListView();
            ((System.ComponentModel.ISupportInitialize)(this.statQuotas)).BeginInit();
            this.grpAlbums.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.photosPanel.SuspendLayout();
            this.containersPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statPhotos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statAction)).BeginInit();
            this.grpPages.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuPhotoDownload
            // 
            this.mnuPhotoDownload.Index = 3;
            this.mnuPhotoDownload.Text = "Download";
            this.mnuPhotoDownload.Click += new System.EventHandler(this.MnuPhotoDownloadClick);
            // 
            // mnuPhotosViews
            // 
            this.mnuPhotosViews.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuViewThumbs,
            this.mnuViewList,
            this.mnuViewDetails,
            this.mnuViewIcons});
            // 
            // mnuPageSlide
            // 
            this.mnuPageSlide.Index = 3;
            this.mnuPageSlide.Text = "Slide Show";
            this.mnuPageSlide.Click += new System.EventHandler(this.MnuPageSlideClick);
            // 
            // photoContextMenu
            // 
            this.photoContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuPhotoRefresh,
            this.menuItem5,
            this.mnuPhotoDel,
            this.mnuPhotoDownload,
            this.mnuPhotoView,
            this.mnuPhotoSlide,
            this.mnuPhotoSlideHere,
            this.menuItem2,
            this.mnuPhotoRotateRight,
            this.mnuPhotoRotateLeft,
            this.mnuPhotoRotate180,
            this.menuItem1,
            this.mnuPhotoProps});
            this.photoContextMenu.Popup += new System.EventHandler(this.PhotoContextMenuPopup);
            // 
            // mnuPageDetails
            // 
            this.mnuPageDetails.Index = 4;
            this.mnuPageDetails.Text = "Edit Details";
            this.mnuPageDetails.Click += new System.EventHandler(this.MnuPageDetailsClick);
            // 
            // statQuotas
            // 
            this.statQuotas.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statQuotas.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            this.statQuotas.Width = 200;
            // 
            // mnuAlbumDisconnect
            // 
            this.mnuAlbumDisconnect.Index = 6;
            this.mnuAlbumDisconnect.Text = "Disconnect User";
            this.mnuAlbumDisconnect.Click += new System.EventHandler(this.MnuAlbumDisconnectClick);
            // 
            // pageList
            // 
            this.pageList.AllowColumnReorder = true;
            this.pageList.AllowDrop = true;
            this.pageList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.pageList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrPageTitle,
            this.hdrPagePhotosNum,
            this.hdrPageSize,
            this.hdrPageDesc});
            this.pageList.ContextMenu = this.pageContextMenu;
            this.pageList.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.pageList.FullRowSelect = true;
            this.pageList.Location = new System.Drawing.Point(3, 17);
            this.pageList.MultiSelect = false;
            this.pageList.Name = "pageList";
            this.pageList.Size = new System.Drawing.Size(280, 134);
            this.pageList.SmallImageList = this.albumsIcons;
            this.pageList.TabIndex = 15;
            this.toolTip1.SetToolTip(this.pageList, "Choose a page");
            this.pageList.View = System.Windows.Forms.View.Details;
            this.pageList.ItemActivate += new System.EventHandler(this.PageListItemActivate);
            this.pageList.DragOver += new System.Windows.Forms.DragEventHandler(this.PageListDragOver);
            this.pageList.DragDrop += new System.Windows.Forms.DragEventHandler(this.PageListDragDrop);
            this.pageList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.PageListAfterLabelEdit);
            this.pageList.DragEnter += new System.Windows.Forms.DragEventHandler(this.PageListDragEnter);
            this.pageList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.PageListItemDrag);
            this.pageList.DragLeave += new System.EventHandler(this.PageListDragLeave);
            this.pageList.Enter += new System.EventHandler(this.PageListEnter);
            // 
            // grpAlbums
            // 
            this.grpAlbums.Controls.Add(this.albumList);
            this.grpAlbums.Controls.Add(this.albumDetails);
            this.grpAlbums.Dock = System.Windows.Forms.DockStyle.Left;
            this.grpAlbums.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
            this.grpAlbums.Location = new System.Drawing.Point(0, 0);
            this.grpAlbums.Name = "grpAlbums";
            this.grpAlbums.Size = new System.Drawing.Size(320, 176);
            this.grpAlbums.TabIndex = 16;
            this.grpAlbums.TabStop = false;
            this.grpAlbums.Text = "Album list";
            // 
            // hdrAlbumDesc
            // 
            this.hdrAlbumDesc.Text = "Description";
            this.hdrAlbumDesc.Width = 90;
            // 
            // albumContextMenu
            // 
            this.albumContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAlbumDelete,
            this.menuItem3,
            this.mnuAlbumEditDetails,
            this.mnuAlbumEditPerms,
            this.mnuAlbumFirst,
            this.menuItem6,
            this.mnuAlbumDisconnect});
            this.albumContextMenu.Popup += new System.EventHandler(this.AlbumContextMenuPopup);
            // 
            // albumList
            // 
            this.albumList.AllowDrop = true;
            this.albumList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.albumList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrAlbumTitle,
            this.hdrOwner,
            this.hdrAlbumNumPages,
            this.hdrAlbumNumPhotos,
            this.hdrAlbumSize,
            this.hdrAlbumDesc});
            this.albumList.ContextMenu = this.albumContextMenu;
            this.albumList.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.albumList.FullRowSelect = true;
            this.albumList.Location = new System.Drawing.Point(3, 17);
            this.albumList.MultiSelect = false;
            this.albumList.Name = "albumList";
            this.albumList.Size = new System.Drawing.Size(314, 134);
            this.albumList.SmallImageList = this.albumsIcons;
            this.albumList.TabIndex = 14;
            this.toolTip1.SetToolTip(this.albumList, "Choose an album");
            this.albumList.View = System.Windows.Forms.View.Details;
            this.albumList.ItemActivate += new System.EventHandler(this.AlbumListItemActivate);
            this.albumList.DragOver += new System.Windows.Forms.DragEventHandler(this.AlbumListDragOver);
            this.albumList.DragDrop += new System.Windows.Forms.DragEventHandler(this.AlbumListDragDrop);
            this.albumList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.AlbumListAfterLabelEdit);
            this.albumList.DragEnter += new System.Windows.Forms.DragEventHandler(this.AlbumListDragEnter);
            this.albumList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.AlbumListItemDrag);
            this.albumList.DragLeave += new System.EventHandler(this.AlbumListDragLeave);
            this.albumList.Enter += new System.EventHandler(this.AlbumListEnter);
            // 
            // mnuViewList
            // 
            this.mnuViewList.Index = 1;
            this.mnuViewList.RadioCheck = true;
            this.mnuViewList.Text = "List";
            this.mnuViewList.Click += new System.EventHandler(this.MnuViewOptionClick);
            // 
            // hdrPageDesc
            // 
            this.hdrPageDesc.Text = "Description";
            this.hdrPageDesc.Width = 90;
            // 
            // mainPanel
            // 
            this.mainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mainPanel.Controls.Add(this.photosPanel);
            this.mainPanel.Controls.Add(this.mainSplitter);
            this.mainPanel.Controls.Add(this.containersPanel);
            this.mainPanel.Location = new System.Drawing.Point(0, 28);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(608, 352);
            this.mainPanel.TabIndex = 16;
            // 
            // mainSplitter
            // 
            this.mainSplitter.BackColor = System.Drawing.SystemColors.Control;
            this.mainSplitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.mainSplitter.Location = new System.Drawing.Point(0, 176);
            this.mainSplitter.Name = "mainSplitter";
            this.mainSplitter.Size = new System.Drawing.Size(608, 2);
            this.mainSplitter.TabIndex = 1;
            this.mainSplitter.TabStop = false;
            // 
            // mnuPageDel
            // 
            this.mnuPageDel.Index = 1;
            this.mnuPageDel.Text = "Delete";
            this.mnuPageDel.Click += new System.EventHandler(this.MnuPageDelClick);
            // 
            // hdrAlbumSize
            // 
            this.hdrAlbumSize.Text = "Size";
            this.hdrAlbumSize.Width = 45;
            // 
            // mnuPhotoProps
            // 
            this.mnuPhotoProps.Index = 12;
            this.mnuPhotoProps.Text = "Properties";
            this.mnuPhotoProps.Click += new System.EventHandler(this.MnuPhotoPropsClick);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "-";
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "-";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 5;
            this.menuItem6.Text = "-";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 11;
            this.menuItem1.Text = "-";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 7;
            this.menuItem2.Text = "-";
            // 
            // hdrPageSize
            // 
            this.hdrPageSize.Text = "Size";
            this.hdrPageSize.Width = 45;
            // 
            // mnuPhotoSlide
            // 
            this.mnuPhotoSlide.Index = 5;
            this.mnuPhotoSlide.Text = "Slide Show";
            this.mnuPhotoSlide.Click += new System.EventHandler(this.MnuPhotoSlideClick);
            // 
            // tlbtRefresh
            // 
            this.tlbtRefresh.ImageIndex = 0;
            this.tlbtRefresh.ToolTipText = "Reload all the albums";
            // 
            // mnuViewDetails
            // 
            this.mnuViewDetails.Index = 2;
            this.mnuViewDetails.RadioCheck = true;
            this.mnuViewDetails.Text = "Details";
            this.mnuViewDetails.Click += new System.EventHandler(this.MnuViewOptionClick);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tlbtNew,
            this.tlbtRefresh,
            this.tlbtDelete,
            this.tlbtView,
            this.tlbtDownload,
            this.tlbtUpload,
            this.tlbtSlide});
            this.toolBar1.ButtonSize = new System.Drawing.Size(18, 18);
            this.toolBar1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.toolBarImages;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(176, 50);
            this.toolBar1.TabIndex = 20;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBar1ButtonClick);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
            this.openFileDialog.Multiselect = true;
            this.openFileDialog.Title = "Choose photos to upload";
            // 
            // hdrUploadTime
            // 
            this.hdrUploadTime.Text = "Upload Time";
            this.hdrUploadTime.Width = 80;
            // 
            // tlbtNew
            // 
            this.tlbtNew.DropDownMenu = this.mnuNew;
            this.tlbtNew.ImageIndex = 3;
            this.tlbtNew.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.tlbtNew.ToolTipText = "Create a new album or page";
            // 
            // mnuNewAlbum
            // 
            this.mnuNewAlbum.Index = 1;
            this.mnuNewAlbum.Text = "New Album";
            this.mnuNewAlbum.Click += new System.EventHandler(this.MnuNewAlbumClick);
            // 
            // tlbtDelete
            // 
            this.tlbtDelete.ImageIndex = 1;
            this.tlbtDelete.ToolTipText = "Delete";
            // 
            // photosPanel
            // 
            this.photosPanel.BackColor = System.Drawing.Color.Transparent;
            this.photosPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.photosPanel.Controls.Add(this.pictureListView);
            this.photosPanel.Controls.Add(this.thumbnailViewer1);
            this.photosPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.photosPanel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(157)), ((System.Byte)(185)));
            this.photosPanel.Location = new System.Drawing.Point(0, 178);
            this.photosPanel.Name = "photosPanel";
            this.photosPanel.Size = new System.Drawing.Size(608, 174);
            this.photosPanel.TabIndex = 2;
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 5000;
            this.refreshTimer.Tick += new System.EventHandler(this.RefreshTimerTick);
            // 
            // hdrDescription
            // 
            this.hdrDescription.Text = "Description";
            this.hdrDescription.Width = 150;
            // 
            // mnuPhotoDel
            // 
            this.mnuPhotoDel.Index = 2;
            this.mnuPhotoDel.Text = "Delete";
            this.mnuPhotoDel.Click += new System.EventHandler(this.MnuPhotoDelClick);
            // 
            // containersPanel
            // 
            this.containersPanel.BackColor = System.Drawing.Color.Transparent;
            this.containersPanel.Controls.Add(this.grpPages);
            this.containersPanel.Controls.Add(this.containerSplitter);
            this.containersPanel.Controls.Add(this.grpAlbums);
            this.containersPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.containersPanel.Location = new System.Drawing.Point(0, 0);
            this.containersPanel.Name = "containersPanel";
            this.containersPanel.Size = new System.Drawing.Size(608, 176);
            this.containersPanel.TabIndex = 0;
            // 
            // mnuPhotoRefresh
            // 
            this.mnuPhotoRefresh.Index = 0;
            this.mnuPhotoRefresh.Text = "Refresh";
            this.mnuPhotoRefresh.Click += new System.EventHandler(this.MnuPhotoRefreshClick);
            // 
            // hdrAlbumTitle
            // 
            this.hdrAlbumTitle.Text = "Title";
            this.hdrAlbumTitle.Width = 110;
            // 
            // hdrPageTitle
            // 
            this.hdrPageTitle.Text = "Title";
            this.hdrPageTitle.Width = 90;
            // 
            // mnuAlbumEditDetails
            // 
            this.mnuAlbumEditDetails.Index = 2;
            this.mnuAlbumEditDetails.Text = "Edit Details";
            this.mnuAlbumEditDetails.Click += new System.EventHandler(this.MnuAlbumEditDetailsClick);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 300;
            // 
            // thumbnailViewer1
            // 
            this.thumbnailViewer1.AllowDrop = true;
            this.thumbnailViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.thumbnailViewer1.AutoScroll = true;
            this.thumbnailViewer1.BackColor = System.Drawing.SystemColors.Window;
            this.thumbnailViewer1.ContextMenu = this.photoContextMenu;
            this.thumbnailViewer1.Enabled = false;
            this.thumbnailViewer1.Location = new System.Drawing.Point(0, 0);
            this.thumbnailViewer1.Name = "thumbnailViewer1";
            this.thumbnailViewer1.Size = new System.Drawing.Size(608, 174);
            this.thumbnailViewer1.TabIndex = 3;
            this.thumbnailViewer1.DragDrop += new System.Windows.Forms.DragEventHandler(this.ThumbnailViewer1DragDrop);
            this.thumbnailViewer1.DragOver += new System.Windows.Forms.DragEventHandler(this.ThumbnailViewer1DragOver);
            this.thumbnailViewer1.Enter += new System.EventHandler(this.ThumbnailViewer1Enter);
            this.thumbnailViewer1.DragEnter += new System.Windows.Forms.DragEventHandler(this.ThumbnailViewer1DragEnter);
            this.thumbnailViewer1.DragLeave += new System.EventHandler(this.ThumbnailViewer1DragLeave);
            // 
            // mnuAlbumEditPerms
            // 
            this.mnuAlbumEditPerms.Index = 3;
            this.mnuAlbumEditPerms.Text = "Edit Permissions";
            this.mnuAlbumEditPerms.Click += new System.EventHandler(this.MnuAlbumEditPermsClick);
            // 
            // albumsIcons
            // 
            this.albumsIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.albumsIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("albumsIcons.ImageStream")));
            this.albumsIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // albumDetails
            // 
            this.albumDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.albumDetails.BackColor = System.Drawing.Color.Navy;
            this.albumDetails.BarIsTop = false;
            this.albumDetails.BarName = "Change Album Details";
            this.albumDetails.Description = "";
            this.albumDetails.Location = new System.Drawing.Point(3, 153);
            this.albumDetails.Name = "albumDetails";
            this.albumDetails.Size = new System.Drawing.Size(314, 20);
            this.albumDetails.TabIndex = 15;
            this.albumDetails.Title = "";
            // 
            // tlbtDownload
            // 
            this.tlbtDownload.ImageIndex = 4;
            this.tlbtDownload.ToolTipText = "Download selected photos";
            // 
            // mnuPhotoRotateRight
            // 
            this.mnuPhotoRotateRight.Index = 8;
            this.mnuPhotoRotateRight.Text = "Rotate Right";
            this.mnuPhotoRotateRight.Click += new System.EventHandler(this.MnuPhotoRotateRightClick);
            // 
            // mnuPageFirst
            // 
            this.mnuPageFirst.Index = 0;
            this.mnuPageFirst.Text = "Place as first page";
            this.mnuPageFirst.Click += new System.EventHandler(this.MnuPageFirstClick);
            // 
            // statPhotos
            // 
            this.statPhotos.Text = "0 items";
            this.statPhotos.Width = 200;
            // 
            // mnuPhotoRotate180
            // 
            this.mnuPhotoRotate180.Index = 10;
            this.mnuPhotoRotate180.Text = "Rotate 180°";
            this.mnuPhotoRotate180.Click += new System.EventHandler(this.MnuPhotoRotate180Click);
            // 
            // mnuNew
            // 
            this.mnuNew.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuNewPage,
            this.mnuNewAlbum});
            // 
            // mnuAlbumDelete
            // 
            this.mnuAlbumDelete.Index = 0;
            this.mnuAlbumDelete.Text = "Delete";
            this.mnuAlbumDelete.Click += new System.EventHandler(this.MnuAlbumDeleteClick);
            // 
            // hdrFileSize
            // 
            this.hdrFileSize.Text = "File Size";
            // 
            // statAction
            // 
            this.statAction.Width = 200;
            // 
            // hdrFileName
            // 
            this.hdrFileName.Text = "File Name";
            this.hdrFileName.Width = 80;
            // 
            // mnuViewThumbs
            // 
            this.mnuViewThumbs.Checked = true;
            this.mnuViewThumbs.Index = 0;
            this.mnuViewThumbs.RadioCheck = true;
            this.mnuViewThumbs.Text = "Thumbnails";
            this.mnuViewThumbs.Click += new System.EventHandler(this.MnuViewOptionClick);
            // 
            // grpPages
            // 
            this.grpPages.Controls.Add(this.pageDetails);
            this.grpPages.Controls.Add(this.pageList);
            this.grpPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpPages.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
            this.grpPages.Location = new System.Drawing.Point(322, 0);
            this.grpPages.Name = "grpPages";
            this.grpPages.Size = new System.Drawing.Size(286, 176);
            this.grpPages.TabIndex = 18;
            this.grpPages.TabStop = false;
            this.grpPages.Text = "Pages in album:";
            // 
            // mnuViewIcons
            // 
            this.mnuViewIcons.Index = 3;
            this.mnuViewIcons.RadioCheck = true;
            this.mnuViewIcons.Text = "Icons";
            this.mnuViewIcons.Click += new System.EventHandler(this.MnuViewOptionClick);
            // 
            // containerSplitter
            // 
            this.containerSplitter.BackColor = System.Drawing.SystemColors.Control;
            this.containerSplitter.Location = new System.Drawing.Point(320, 0);
            this.containerSplitter.Name = "containerSplitter";
            this.containerSplitter.Size = new System.Drawing.Size(2, 176);
            this.containerSplitter.TabIndex = 17;
            this.containerSplitter.TabStop = false;
            // 
            // hdrPagePhotosNum
            // 
            this.hdrPagePhotosNum.Text = "#Photos";
            // 
            // hdrTitle
            // 
            this.hdrTitle.Text = "Title";
            this.hdrTitle.Width = 100;
            // 
            // tlbtView
            // 
            this.tlbtView.DropDownMenu = this.mnuPhotosViews;
            this.tlbtView.ImageIndex = 2;
            this.tlbtView.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.tlbtView.ToolTipText = "Photo list views";
            // 
            // mnuNewPage
            // 
            this.mnuNewPage.Index = 0;
            this.mnuNewPage.Text = "New Page";
            this.mnuNewPage.Click += new System.EventHandler(this.MnuNewPageClick);
            // 
            // hdrResolution
            // 
            this.hdrResolution.Text = "Resolution";
            // 
            // statusAlbum
            // 
            this.statusAlbum.Location = new System.Drawing.Point(0, 380);
            this.statusAlbum.Name = "statusAlbum";
            this.statusAlbum.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statPhotos,
            this.statQuotas,
            this.statAction});
            this.statusAlbum.ShowPanels = true;
            this.statusAlbum.Size = new System.Drawing.Size(608, 20);
            this.statusAlbum.TabIndex = 19;
            this.statusAlbum.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.StatusAlbumDrawItem);
            // 
            // mnuPhotoSlideHere
            // 
            this.mnuPhotoSlideHere.Index = 6;
            this.mnuPhotoSlideHere.Text = "Start Slide Show with this photo";
            this.mnuPhotoSlideHere.Click += new System.EventHandler(this.MnuPhotoSlideHereClick);
            // 
            // toolBarImages
            // 
            this.toolBarImages.ImageSize = new System.Drawing.Size(16, 16);
            this.toolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolBarImages.ImageStream")));
            this.toolBarImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // hdrAlbumNumPhotos
            // 
            this.hdrAlbumNumPhotos.Text = "#Photos";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // hdrOwner
            // 
            this.hdrOwner.Text = "Owner";
            // 
            // pageDetails
            // 
            this.pageDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageDetails.BackColor = System.Drawing.Color.DarkBlue;
            this.pageDetails.BarIsTop = false;
            this.pageDetails.BarName = "Change Page Details";
            this.pageDetails.Description = "";
            this.pageDetails.Location = new System.Drawing.Point(3, 153);
            this.pageDetails.Name = "pageDetails";
            this.pageDetails.Size = new System.Drawing.Size(280, 20);
            this.pageDetails.TabIndex = 16;
            this.pageDetails.Title = "";
            // 
            // mnuPhotoRotateLeft
            // 
            this.mnuPhotoRotateLeft.Index = 9;
            this.mnuPhotoRotateLeft.Text = "Rotate Left";
            this.mnuPhotoRotateLeft.Click += new System.EventHandler(this.MnuPhotoRotateLeftClick);
            // 
            // mnuPhotoView
            // 
            this.mnuPhotoView.Index = 4;
            this.mnuPhotoView.Text = "View Photo";
            this.mnuPhotoView.Click += new System.EventHandler(this.MnuPhotoViewClick);
            // 
            // mnuAlbumFirst
            // 
            this.mnuAlbumFirst.Index = 4;
            this.mnuAlbumFirst.Text = "Place as first album";
            this.mnuAlbumFirst.Click += new System.EventHandler(this.MnuAlbumFirstClick);
            // 
            // pageContextMenu
            // 
            this.pageContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuPageFirst,
            this.mnuPageDel,
            this.menuItem4,
            this.mnuPageSlide,
            this.mnuPageDetails});
            this.pageContextMenu.Popup += new System.EventHandler(this.PageContextMenuPopup);
            // 
            // tlbtSlide
            // 
            this.tlbtSlide.ImageIndex = 6;
            this.tlbtSlide.ToolTipText = "View slide show of this page";
            // 
            // tlbtUpload
            // 
            this.tlbtUpload.ImageIndex = 5;
            this.tlbtUpload.ToolTipText = "Upload photos to selected page";
            // 
            // hdrAlbumNumPages
            // 
            this.hdrAlbumNumPages.Text = "#Pages";
            this.hdrAlbumNumPages.Width = 55;
            // 
            // pictureListView
            // 
            this.pictureListView.AllowColumnReorder = true;
            this.pictureListView.AllowDrop = true;
            this.pictureListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.pictureListView.BackColor = System.Drawing.SystemColors.Window;
            this.pictureListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrTitle,
            this.hdrFileSize,
            this.hdrDescription,
            this.hdrUploadTime,
            this.hdrResolution,
            this.hdrFileName});
            this.pictureListView.ContextMenu = this.photoContextMenu;
            this.pictureListView.Enabled = false;
            this.pictureListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.pictureListView.HideSelection = false;
            this.pictureListView.Location = new System.Drawing.Point(0, 0);
            this.pictureListView.Name = "pictureListView";
            this.pictureListView.Size = new System.Drawing.Size(608, 174);
            this.pictureListView.TabIndex = 2;
            this.pictureListView.DragOver += new System.Windows.Forms.DragEventHandler(this.PictureListViewDragOver);
            this.pictureListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.PictureListViewDragDrop);
            this.pictureListView.ItemActivate += new System.EventHandler(this.PictureListViewItemActivate);
            this.pictureListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.PictureListViewItemDrag);
            this.pictureListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.PictureListViewDragEnter);
            this.pictureListView.DragLeave += new System.EventHandler(this.PictureListViewDragLeave);
            this.pictureListView.Enter += new System.EventHandler(this.PictureListViewEnter);
            // 
            // AlbumPanel
            // 
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.statusAlbum);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "AlbumPanel";
            this.Size = new System.Drawing.Size(608, 400);
            this.SizeChanged += new System.EventHandler(this.AlbumPanelSizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.statQuotas)).EndInit();
            this.grpAlbums.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.photosPanel.ResumeLayout(false);
            this.containersPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statPhotos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statAction)).EndInit();
            this.grpPages.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the panel to an empty state without contacting the server. The timer is stopped
        /// and stays stopped until Reload runs again.
        /// </summary>
        public void Clear() {
            // Stopping first means no tick can apply a queued update while curPage is being set to
            // null.
            refreshTimer.Stop();
            updates.EmptyQueue();
            albumList.Items.Clear();
            curPage = null;
            curAlbum = null;
            keptPage = null;
            pageList.Items.Clear();
            // Header text without an album name, since no album is selected.
            grpPages.Text = "Pages:";
            thumbnailViewer1.Clear();
            pictureListView.Items.Clear();
            // Drops pending thumbnail work for the photos that are about to disappear.
            SymphonyMain.AlbumThumbnailsThread.ClearList();
        }

        /// <summary>
        /// Discards everything shown, asks the server for the album tree again, and refills the
        /// album list. If any album exists, the first one is selected, which cascades into loading
        /// its pages.
        /// </summary>
        public void Reload() {
            // Restarted only after the tree has been read successfully, so no queued update runs
            // against half-cleared lists.
            refreshTimer.Stop();

            // change the shown user
            grpAlbums.Text = String.Format("{0}'s albums", SymphonyMain.Connection.username);
            // Kept detached while the lists are emptied, so clearing a selected page does not run
            // the page-selection handler during the reset. It is added back once pageList is
            // empty.
            pageList.SelectedIndexChanged -= pageChanged;

            // The photo list view uses the main form's shared icon lists for its large and small
            // views.
            pictureListView.LargeImageList = SymphonyMain.MainForm.remoteLargeIconsList;
            pictureListView.SmallImageList = SymphonyMain.MainForm.remoteSmallIconsList;

            // clean everything
            albumList.Items.Clear();
            updates.EmptyQueue();
            curPage = null;
            curAlbum = null;
            pageList.Items.Clear();
            pageList.SelectedIndexChanged += pageChanged;
            thumbnailViewer1.Clear();
            pictureListView.Items.Clear();
            SymphonyMain.AlbumThumbnailsThread.ClearList();

            // build a tree
            ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_BuildTree();
            // ContinueFunc decides whether the status allows going on. On refusal the method
            // returns with the lists empty and the timer stopped.
            if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't read album data")) return;

            // The timer serves the queued photo updates, also while there are no albums yet.
            refreshTimer.Start();
            // With no albums there is nothing to add, and selecting Items[0] would throw, so it
            // returns here with the timer already running.
            if (SymphonyMain.AlbumsList.Count == 0) return;

            try {
                // BeginUpdate and EndUpdate bracket the bulk add. EndUpdate sits in finally so the
                // list redraws even if building an item throws; such exceptions are only logged.
                albumList.BeginUpdate();
                foreach (AlbumData album in SymphonyMain.AlbumsList) {
                    albumList.Items.Add(new AlbumListItem(album));
                }
            } catch (Exception e) {
                SymphonyMain.DebugWindow.AddDebug(e);
            } finally {
                // After this, the first item is selected. That raises SelectedIndexChanged and
                // loads the first album's pages through AlbumListSelectedIndexChanged.
                albumList.EndUpdate();
            }

            // select the first album
            albumList.Items[0].Selected = true;
        }

        private void SetReadOnly(bool readOnly) {
            if (readOnly) {
            }
        }

        /// <summary>
        /// Runs whenever the album selection changes. It refreshes every album icon, then either
        /// clears the tiers below when nothing valid is selected, or loads the newly selected
        /// album's pages. The page handler is detached for the whole run and reattached on every
        /// exit path (directly in the empty branch, in finally otherwise). This way filling
        /// pageList does not load a page.
        /// </summary>
        private void AlbumListSelectedIndexChanged(object sender, EventArgs e) {
            // don't hide controls immediately
            SymphonyMain.MainForm.TimerTimeoutRestart();

            // Prevents the page list clearing and refilling below from re-entering
            // PageListSelectedIndexChanged.
            pageList.SelectedIndexChanged -= pageChanged;
            grpPages.ForeColor = Color.Black;

            // FORCE the panel to be enabled even if a read only album is clicked before
            albumDetails.Enable();

            
            // Upper bound for a valid index. An idx outside 0..numAlbums-1, including the negative
            // value for "no selection", takes the clearing branch.
            int numAlbums = SymphonyMain.UserAlbums.CountAll();
            int idx = SF_utils.ListViewSelectedIndex(albumList);

            

            // update icons for owned/read only/writable
            AlbumData album;
            // Icon pairs in albumsIcons: owned 0/1, read-only 4/5, writable 6/7, with the selected
            // state one higher. For example, a selected read-only album gets image 5. Ownership is
            // tested before read-only, so an owned album always uses 0/1.
            int img;
            foreach (AlbumListItem item in albumList.Items) {
                album = item.Album;
                img = 0;
                if (album.IsMine)       img = 0;
                else if (album.ReadOnly)    img = 4;
                else                        img = 6;
                if (item.Selected)  img++;
                item.ImageIndex = img;
            }



            // No valid selection: forget the current album and page, empty both lower tiers,
            // disable details and photo views, and block New Page.
            if (idx < 0 || idx >= numAlbums) {
                curAlbum = null;
                curPage = null;
                pageList.Items.Clear();
                thumbnailViewer1.Clear();
                pictureListView.Items.Clear();
                albumDetails.Disable();
                SetPhotosEnabled(false);
                // Reattached here because this return skips the finally below.
                pageList.SelectedIndexChanged += pageChanged;
                pageList.Enabled = false;
                DisableNewPage();
                grpPages.Text = "Pages:";

                UpdateRefreshButtonState();
                return;
            }

            try {
                // A valid album allows picking a page and creating a new one.
                pageList.Enabled = true;
                EnableNewPage();

                AlbumData item = ((AlbumListItem)albumList.Items[idx]).Album;
                string rs = "";
                // A read-only album shows a red header with " (Read Only)" appended, for example
                // "Pages in <owner>'s album '<title>' (Read Only):", and both details bars are
                // disabled.
                if (item.Perms == AccessPermissions.ReadOnly) {
                    rs = " (Read Only)";
                    grpPages.ForeColor = Color.Red;
                    albumDetails.Disable();
                    pageDetails.Disable();
                }
                grpPages.Text = String.Format("Pages in {0}'s album '{1}'{2}:", item.Owner, item.Title, rs);
                // Header, colors and permissions above are refreshed even when the same album is
                // selected again. Only the page reload is skipped. The finally still reattaches
                // the page handler.
                if (item.Equals(curAlbum)) return;

				// always disable
				pageDetails.Disable();
                albumDetails.Title = item.Title;
                albumDetails.Description = item.desc;

                // The new album becomes current and no page is selected, so both photo views are
                // emptied before the pages are listed.
                curAlbum = item;
                curPage = null;
                pageList.Items.Clear();
                thumbnailViewer1.Clear();
                pictureListView.Items.Clear();
                // An album without pages leaves the page list empty; the finally still runs.
                if (item.Pages.Count == 0) return;
                
                // add pages
                pageList.BeginUpdate();
                // One list item per page, in the album's page order. Later code such as
                // MovePageAfter relies on list indices matching curAlbum.Pages.
                foreach (AlbumPage page in item.Pages) {
                    pageList.Items.Add(new AlbumPageListItem(page));
                }

            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            } finally {
                pageList.EndUpdate();
                pageList.SelectedIndexChanged += pageChanged;
                UpdateRefreshButtonState();
            }
            
        }

		/// <summary>
		/// Runs when the page selection changes. It sets the page icons, then either clears the
		/// photo views or reads and shows the selected page. curAlbum must be set; if it is null,
		/// the Count access throws and the exception is only logged. The finally always re-enables
		/// and refocuses pageList.
		/// </summary>
		private void PageListSelectedIndexChanged(object sender, EventArgs e) {
			try {
                // don't allow outside action because:
                // click on (next album) -> click on (last page) -> next page changed...

				pageList.Enabled = false;
				// Enabled here and disabled again below when no page is selected or the album is
				// read-only.
				pageDetails.Enable();

                SymphonyMain.MainForm.TimerTimeoutRestart();

                // Bounds check against the album's page count, not the list view's item count.
                int numPages = curAlbum.Pages.Count;
                int idx = SF_utils.ListViewSelectedIndex(pageList);

                // update icons
                foreach (AlbumPageListItem pageItem in pageList.Items) {
                    // Image 3 marks the selected page, image 2 every other page.
                    if (pageItem.Selected)  pageItem.ImageIndex = 3;
                    else                pageItem.ImageIndex = 2;
                }

                // No valid page: clear both photo views and disable details and photo input.
                if (idx < 0 || idx >= numPages) {
                    curPage = null;
                    thumbnailViewer1.Clear();
                    pictureListView.Items.Clear();
                    pageDetails.Disable();
                    SetPhotosEnabled(false);
                    return;
                }
                
                // Read-only albums still allow viewing photos, but not editing page details.
                if (curAlbum.ReadOnly) pageDetails.Disable();

                SetPhotosEnabled(true);

                AlbumPage item = (AlbumPage)curAlbum.Pages[idx];
                // Reselecting the shown page keeps the existing views and pending thumbnail work.
                if (item.Equals(curPage)) return;

                // Pending thumbnail work for the previous page is dropped before the new page is
                // shown.
                SymphonyMain.AlbumThumbnailsThread.ClearList();

				pageDetails.Title = item.Title;
                pageDetails.Description = item.desc;

                // Set before reading and showing, so UpdatePhoto entries that arrive for this page
                // pass the page check in RefreshTimerTick.
                curPage = item;

                // read photos
                if (!item.PhotosRead) {
                    // Photos are fetched from the server only the first time a page is shown.
                    // After that, the cached list is reused until MnuPhotoRefreshClick rereads it.
                    SymphonyMain.AlbumFunctions.Album_ReadPage(item);
                }

                // update thumbnails
                UpdateListView(item);
                thumbnailViewer1.ShowPage(item);
			} catch (Exception ex) {
				SymphonyMain.DebugWindow.AddDebug(ex);
			} finally {
				pageList.Enabled = true;
	            pageList.Focus();
			}
		}

        /// <summary>
        /// Callable from outside the selection flow. It only queues the photo and its list
        /// position; RefreshTimerTick applies it to both views later.
        /// </summary>
        public void UpdatePhoto(AlbumPhoto photo, int index) {
			// update queue, serve it in the timer real soon :-)
			updates.AddUpdate(photo, index);
		}

        /// <summary>
        /// Rebuilds the photo list view from page.Photos, one AlbumPhotoListItem per photo in page
        /// order. Item i therefore always stands for page.Photos[i].
        /// </summary>
        public void UpdateListView(AlbumPage page) {
            try {
                pictureListView.BeginUpdate();
                pictureListView.Items.Clear();
                
                AlbumPhotoListItem listItem;
                foreach (AlbumPhoto item in page.Photos) {
                    listItem = new AlbumPhotoListItem(item);
                    pictureListView.Items.Add(listItem);
                }
                pictureListView.EndUpdate();
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Runs when the list view selection changes, and is also called directly with null
        /// arguments by UpdateSelectionFromThumbs and SelectAll. It updates thumbnail highlighting,
        /// then rewrites status panel 0.
        /// </summary>
        private void PictureListViewSelectedIndexChanged(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();

            // set thumbnail colors
            foreach (AlbumPhotoListItem item in pictureListView.Items) {
                // Each list item pushes its selected state to its thumbnail, so both views agree
                // before SelectedPhotos is read below.
                item.UpdateThumbnailSelection();
            }

            // update status bar
            int numSelected = pictureListView.SelectedItems.Count;
            // The count comes from the list view, but details come from
            // thumbnailViewer1.SelectedPhotos. Example: with one photo selected, panel 0 reads
            // "Dimensions:<w>x<h> Size:<formatted size>".
            if (numSelected == 0) {
                statusAlbum.Panels[0].Text = 
                    String.Format("{0} photo(s)", pictureListView.Items.Count);
            } else if (numSelected == 1) {
                AlbumPhoto photo = thumbnailViewer1.SelectedPhotos[0];
                statusAlbum.Panels[0].Text =
                    String.Format("Dimensions:{0}x{1} Size:{2}",
                        photo.width,
                        photo.height,
                        SF_utils.FileSizeToString(photo.fileSize));

            } else {
                 // With several photos selected, the total size is shown only when it is positive.
                 // Otherwise only the count is shown, for example "3 photo(s) selected".
                 int totalSize = TotalSelectedSize();
                 if (totalSize > 0) {
                     statusAlbum.Panels[0].Text =
                         String.Format("{0} photo(s) selected. Total size: {1}",
                            numSelected,
                            SF_utils.FileSizeToString(totalSize));                
                 } else {
                     statusAlbum.Panels[0].Text = 
                         String.Format("{0} photo(s) selected", numSelected);
                 }
            }
        }

        /// <summary>
        /// Sums fileSize over the thumbnail viewer's selection in an int. It returns 0 when nothing
        /// is selected or when all sizes are 0.
        /// </summary>
        private int TotalSelectedSize() {
            int ret = 0;
            foreach (AlbumPhoto photo in thumbnailViewer1.SelectedPhotos) {
                ret += photo.fileSize;
            }
            return ret;
        }

        /// <summary>
        /// Opening the photo viewer needs exactly one selected item; activating a multiple
        /// selection does nothing.
        /// </summary>
        private void PictureListViewItemActivate(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();

            // view picture
			if (pictureListView.SelectedItems.Count == 1) {
				AlbumPhotoListItem item = (AlbumPhotoListItem)pictureListView.SelectedItems[0];
				SymphonyMain.PhotoViewer.SetPhoto(item.Photo);
			}
        }

        /// <summary>
        /// Sets the initial drop effect when a drag enters pageList: Copy for dropped files, Move
        /// for dragged photos or a page, None otherwise. It is also None whenever there is no album
        /// or it is read-only. PageListDragOver later refines the effect per item under the cursor.
        /// </summary>
        private void PageListDragEnter(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            pageList.Focus();
            e.Effect = DragDropEffects.None;

            // Dragged photos and pages are stored under their type's full name, which
            // typeof(...).ToString() returns. This matches the key DoDragDrop uses for a plain
            // object.
            Object dropHDrop    = e.Data.GetData(DataFormats.FileDrop, false);
            Object dropPhotos   = e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
            Object dropPage     = e.Data.GetData(typeof(AlbumPage).ToString(), false);

            if (curAlbum == null || curAlbum.ReadOnly) {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (dropHDrop != null) {
                e.Effect = DragDropEffects.Copy;
            } else if (dropPhotos != null) {
                e.Effect = DragDropEffects.Move;
            } else if (dropPage != null) {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Completes a drop on pageList against the page under the cursor. Dropped files are queued
        /// for upload. Photos are copied with Ctrl held and moved otherwise. A dragged page is
        /// moved after the target page. A drop that misses every item does nothing beyond restoring
        /// the selection.
        /// </summary>
        private void PageListDragDrop(object sender, DragEventArgs e) {
            ResetStatusHint();

            try {
                SymphonyMain.MainForm.TimerTimeoutRestart();

                // forget the kept page
                if (keptPage != null) {
                    // Restoring the selection saved by PageListDragOver happens with the page
                    // handler attached, so the original page is loaded again.
                    keptPage.Selected = true;
                    keptPage = null;
                }

                pageList.Focus();

                // find who is clicked on
                Point clientPoint = pageList.PointToClient(new Point(e.X, e.Y));
                // e.X and e.Y are screen coordinates; they must be converted to client coordinates
                // before hit-testing.
                AlbumPageListItem listItem = (AlbumPageListItem)pageList.GetItemAt(clientPoint.X, clientPoint.Y);
                if (listItem == null) return;

                // drag files
                AlbumPage page = listItem.Page;
            
                string[] dropHDrop = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                // Every dropped file path is queued as a separate upload into the target page, and
                // the drop ends here.
                if (dropHDrop != null) {
                    foreach (string hdFile in dropHDrop) {
                        SymphonyMain.TransferThreads.QueueAlbumUpload(hdFile, page);
                    }
                    return;
                }


                // drag photos
                AlbumPhoto[] dropPhotos = (AlbumPhoto[])e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
                if (dropPhotos != null) {
                    // Bit 8 of KeyState is the Ctrl key, which turns a move into a copy.
                    if ((e.KeyState & 8) == 8) {
                        CopyPhotos(dropPhotos, page);
                    } else {
                        MovePhotos(dropPhotos, page);
                    }
                }

                // drag page
                AlbumPage dropPage = (AlbumPage)e.Data.GetData(typeof(AlbumPage).ToString(), false);
                // Checked independently of the photos branch; a drop carries at most one kind in
                // practice because each drag source offers one type.
                if (dropPage != null) {
                    MovePageAfter(dropPage, page);
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Moves one page into destAlbum on the server. This differs from CopyPage only in the
        /// third Album_MovePages argument. On success the page is taken out of curAlbum, added to
        /// destAlbum, and its list item removed. It therefore expects the page to belong to the
        /// currently shown album.
        /// </summary>
        private void MovePage(AlbumPage page, AlbumData destAlbum) {
            try {
                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_MovePages(new AlbumPage[] { page }, destAlbum, false, true, null);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't move page")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {

                    // Deselecting before removal lets the list view report an empty selection
                    // rather than a removed item.
                    page.ListItem.Selected = false;
                    curAlbum.RemovePage(page);
                    destAlbum.AddPage(page);
                    pageList.Items.Remove(page.ListItem);
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Moves an album after afterAlbum on the server, then repeats the move in
        /// SymphonyMain.AlbumsList and in albumList at the same index. This relies on both holding
        /// albums in the same order. Example: A,B,C with A moved after C: removing A gives B,C;
        /// IndexOf(C) is 1, so A is inserted at 2, giving B,C,A.
        /// </summary>
        private void MoveAlbumAfter(AlbumData album, AlbumData afterAlbum) {
            try {
                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_MoveAlbum(album, afterAlbum);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't move album")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {

                    SymphonyMain.AlbumsList.Remove(album);
                    // With afterAlbum null (MnuAlbumFirstClick), IndexOf finds no match and
                    // returns -1, so idx is 0 and the album goes first.
                    int idx = SymphonyMain.AlbumsList.IndexOf(afterAlbum) + 1;
                    SymphonyMain.AlbumsList.Insert(idx, album);

                    albumList.Items.Remove(album.ListItem);
                    albumList.Items.Insert(idx, album.ListItem);
                }
                
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Copies a page into destAlbum on the server, then rebuilds everything with Reload,
        /// because the copy's data comes only from the server.
        /// </summary>
        private void CopyPage(AlbumPage page, AlbumData destAlbum) {
            try {
                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_MovePages(new AlbumPage[] { page }, destAlbum, true, true, null);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't copy page")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {
                    //refresh!
                    string albumID = curAlbum.id;
                    Reload();
                    AlbumListItem item = FindAlbum(albumID);
                    if (item != null) {
                        item.Selected = true;
                        AlbumPageListItem pageItem = FindPage(page.id);
                        if (pageItem != null) {
                            pageItem.Selected = true;
                        }
                    }
                }

            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Moves photos to destPage on the server and then in the local model. Afterwards it
        /// rebuilds both views for curPage, the page being shown. Null, empty or missing arguments
        /// return before any server call.
        /// </summary>
        private void MovePhotos(AlbumPhoto[] photos, AlbumPage destPage) {
            try {
                if (photos == null || photos.Length == 0 || destPage == null) return;

                // the photos' source page
                AlbumPage srcPage = photos[0].Parent;

                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_MovePhotos(photos, destPage, false);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't move photos")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {

                    // move to dest page
                    foreach (AlbumPhoto photo in photos) {
                        srcPage.RemovePhoto(photo);
                        destPage.AddPhoto(photo);
                    }

                    // update listview
                    UpdateListView(curPage);
                    thumbnailViewer1.ShowPage(curPage);
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Copies photos to destPage on the server. The copies exist only on the server, so the
        /// destination page is reread. Then its list item and its album's page items are refreshed
        /// to show new counts.
        /// </summary>
        private void CopyPhotos(AlbumPhoto[] photos, AlbumPage destPage) {
            try {
                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_MovePhotos(photos, destPage, true);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't copy photos")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {
                    SymphonyMain.AlbumFunctions.Album_ReadPage(destPage);
                    if (destPage.ListItem != null) destPage.ListItem.Refresh();
                    destPage.Parent.RefreshPages();
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }

        }

        /// <summary>
        /// Linear search by album id over albumList; it returns the first match or null.
        /// </summary>
        private AlbumListItem FindAlbum(string id) {
            foreach (AlbumListItem item in albumList.Items) {
                if (item.Album.id.Equals(id)) return item;
            }
            return null;
        }

        /// <summary>
        /// Linear search by page id over the current pageList items; it returns the first match or
        /// null.
        /// </summary>
        private AlbumPageListItem FindPage(string id) {
            foreach (AlbumPageListItem item in pageList.Items) {
                if (item.Page.id.Equals(id)) return item;
            }
            return null;
        }

        /// <summary>
        /// Rechecks the drop effect and status hint on every move over pageList. It also highlights
        /// the page under the cursor. The page handler is detached for the whole call, and
        /// reattached in finally, so these temporary highlights never load a page.
        /// </summary>
        private void PageListDragOver(object sender, DragEventArgs e) {
            try {
                SymphonyMain.MainForm.TimerTimeoutRestart();

                // stop drag listview events
                pageList.SelectedIndexChanged -= pageChanged;

                Object dropHDrop        = e.Data.GetData(DataFormats.FileDrop, false);
                AlbumPhoto[] dropPhotos = (AlbumPhoto[])e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
                AlbumPage dropPage      = (AlbumPage)e.Data.GetData(typeof(AlbumPage).ToString(), false);

                // find the current item
                Point clientPoint = pageList.PointToClient(new Point(e.X, e.Y));
                AlbumPageListItem listItem = (AlbumPageListItem)pageList.GetItemAt(clientPoint.X, clientPoint.Y);

                // NONE
                if (dropHDrop == null && dropPhotos == null && dropPage == null) {
                    e.Effect = DragDropEffects.None;
                    ResetStatusHint();
                    return;
                }

                // read only page
                if (curAlbum == null || curAlbum.ReadOnly) {
                    e.Effect = DragDropEffects.None;
                    SetStatusHint("This page is read only");
                    return;
                }

                // found listview item
                if (listItem != null) {

                    if (dropHDrop != null) {
                        e.Effect = DragDropEffects.Copy;
                        SetStatusHint("Upload file(s) to this page");
                    } else if (dropPhotos != null) {
                        // Photos dragged onto the page they already belong to are refused; the
                        // first photo's page stands for all.
                        AlbumPage currPage = dropPhotos[0].Parent;
                        if (currPage.id.Equals(listItem.Page.id)) {
                            e.Effect = DragDropEffects.None;
                            SetStatusHint("Photo(s) already in this page");
                        } else {
                            if ((e.KeyState & 8) == 8) {
                                e.Effect = DragDropEffects.Copy;
                                SetStatusHint("Copy photo(s) to this page");
                            } else {
                                e.Effect = DragDropEffects.Move;
                                SetStatusHint("Move photo(s) to this page (Ctrl to copy)");                                
                            }
                        }
                    } else if (dropPage != null) {
                        // Example with pages P0,P1,P2: dragging P2 over P1 gives dropIdx 2 and
                        // currIdx 1. Since currIdx == dropIdx - 1, the move is refused as already
                        // in place. Dragging P0 over P2 gives 0 and 2, so Move is allowed.
                        AlbumPage destPage = listItem.Page;
                        AlbumData destAlbum = destPage.Parent;
                        int dropIdx = destAlbum.Pages.IndexOf(dropPage);
                        int currIdx = curAlbum.Pages.IndexOf(destPage);
                        if (destPage.id.Equals(dropPage.id)) {
                            e.Effect = DragDropEffects.None;
                            SetStatusHint("Page already in this location");
                        } else if (currIdx == dropIdx - 1) {
                            e.Effect = DragDropEffects.None;
                            SetStatusHint("Page already after this page");
                        } else {
                            e.Effect = DragDropEffects.Move;
                            SetStatusHint("Move page after this page");
                        }
                    }

                    // Only the first hover stores the original selection, so later highlights do
                    // not overwrite it.
                    if (keptPage == null) keptPage = (AlbumPageListItem)SF_utils.ListViewSelectedItem(pageList);
                    listItem.Selected = true;

                } else {
                    ResetStatusHint();
                    e.Effect = DragDropEffects.None;
                    // Leaving all items puts the original selection back and forgets it.
                    if (keptPage != null) {
                        keptPage.Selected = true;
                        keptPage = null;
                    }
                }
            } finally {
                // restart drag listview events
                pageList.SelectedIndexChanged += pageChanged;
            }
        }

        /// <summary>
        /// Reloads everything with a wait cursor and a status-bar action. finally restores both
        /// even when Reload throws. It does the same as the toolbar refresh branch.
        /// </summary>
        private void BtRefreshClick(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            try {
                SymphonyMain.MainForm.symphonyStatusBar.StartAction("Reading Album Data...");
                SymphonyMain.MainForm.Cursor = Cursors.WaitCursor;
                Reload();
            } finally {
                SymphonyMain.MainForm.symphonyStatusBar.StopAction();
                SymphonyMain.MainForm.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Every path leaves Effect at None, so drags entering the thumbnail viewer are not
        /// accepted through this handler. Only focus moves to the viewer.
        /// </summary>
        private void ThumbnailViewer1DragEnter(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            thumbnailViewer1.Focus();
            e.Effect = DragDropEffects.None;

            if (curPage == null) return;

            if (curAlbum == null || curAlbum.ReadOnly) {
                e.Effect = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// As with DragEnter, each path ends with Effect None.
        /// </summary>
        private void ThumbnailViewer1DragOver(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            e.Effect = DragDropEffects.None;

            if (curPage == null) return;

            if (curAlbum == null || curAlbum.ReadOnly) {
                e.Effect = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// Clears the status hint and makes no change to the album data.
        /// </summary>
        private void ThumbnailViewer1DragDrop(object sender, DragEventArgs e) {
            ResetStatusHint();
            SymphonyMain.MainForm.TimerTimeoutRestart();
            if (curPage == null) return;
        }

		/// <summary>
		/// Applies queued photo updates to the shown page: each updates its thumbnail and inserts a
		/// list item at the update's index. The timer is stopped while draining and restarted in
		/// finally, so the next tick comes 5000 ms after this batch finishes.
		/// </summary>
		private void RefreshTimerTick(object sender, EventArgs e) {
			// update gui
			try {
				refreshTimer.Stop();
				
                AlbumUpdate aup;
                while ((aup = updates.NextUpdate()) != null) {

                    // stop when the update belongs to another page
                    AlbumPhoto photo = aup.Photo;
                    // An update for a different page ends this tick. If curPage is null, this line
                    // throws, and the empty catch ends the tick the same way.
                    if (! curPage.id.Equals(photo.Parent.id)) {
                        return;
                    }

                    // update thumbnail
                    thumbnailViewer1.UpdatePhoto(aup);

                    // add to list view
                    AlbumPhotoListItem listItem = new AlbumPhotoListItem(aup.Photo);
                    // Insert throws when aup.Index exceeds the current item count; that exception
                    // is also swallowed by the catch.
                    pictureListView.Items.Insert(aup.Index, listItem);
                }
            } catch { // out of bounds or something
            } finally {
				refreshTimer.Start();
			}
		}

        /// <summary>
        /// Deletes curPage after a read-only check and, when the page holds photos, a Yes/No
        /// confirmation. The page is removed from its album and from pageList only after the server
        /// reports StatusOK. With no current page it does nothing.
        /// </summary>
        private void DelSelectedPage() {
            try {
                SymphonyMain.MainForm.TimerTimeoutRestart();

                if (curPage != null) {
                    if (curAlbum != null && curAlbum.ReadOnly) {
                        MessageBox.Show("You cannot delete this page since its album is Read Only.",
                                        "Error Deleting Page",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        return;
                    }
                    
                    // confirmations
                    if (curPage.Photos.Count > 0) {
                        // Example: a page with 12 photos asks "This page contains 12 photos. Are
                        // you sure you want to delete it?". Empty pages are deleted without
                        // asking.
                        string s = String.Format("This page contains {0} photos. Are you sure you want to delete it?", curPage.Photos.Count);
                        DialogResult dr = MessageBox.Show(s, "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dr == DialogResult.No) return;
                    }
                    
                    // kill it
                    ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_DeletePages(new AlbumPage[] { curPage });
                    if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't delete page")) return;

                    if (status.Status == ConnectionStatusTypes.StatusOK) {
                        AlbumData parentAlbum = curPage.Parent;
                        parentAlbum.RemovePage(curPage);

                        pageList.Items.Remove(curPage.ListItem);
                    }
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Deletes the photos selected in the thumbnail viewer after a read-only check and a
        /// confirmation. On success they are removed from curPage and both views are rebuilt. The
        /// thumbnail scroll position is saved and restored around ShowPage so the view does not
        /// jump.
        /// </summary>
        private void DelSelectedPhotos() {
            try {
                SymphonyMain.MainForm.TimerTimeoutRestart();

                if (curPage == null) return;

                if (curAlbum != null && curAlbum.ReadOnly) {
                    MessageBox.Show("You cannot delete these photos since their album is Read Only.",
                                    "Error Deleting Photos",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    return;
                }


                ThumbnailItem[] items = thumbnailViewer1.SelectedItems;
                // Nothing selected means no dialog and no server call.
                if (items.Length == 0) return;

                // confirm
                string s = String.Format("Are you sure you want to delete these {0} photos?", items.Length);
                DialogResult dr = MessageBox.Show(s, "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr == DialogResult.No) return;

                // get photos
                AlbumPhoto[] photos = new AlbumPhoto[items.Length];
                for (int i = 0; i < items.Length; i++) {
                    photos[i] = items[i].Photo;
                }

                // delete
                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_DeletePhotos(photos);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Problems deleting photos")) return;
                
                if (status.Status == ConnectionStatusTypes.StatusOK) {
                    // update structures
                    foreach (AlbumPhoto photo in photos) {
                        curPage.RemovePhoto(photo);
                    }

                    // update page list
                    UpdateListView(curPage);
                    thumbnailViewer1.KeepScrollPosition();
                    thumbnailViewer1.ShowPage(curPage);
                    thumbnailViewer1.RestoreScrollPosition();
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// Deletes curAlbum, but only if the current user owns it. A confirmation is asked when
        /// numPics is positive. On success the album leaves SymphonyMain.AlbumsList and albumList.
        /// </summary>
        private void DelSelectedAlbum() {
            try {
                SymphonyMain.MainForm.TimerTimeoutRestart();

                if (curAlbum != null) {
                    if (! curAlbum.IsMine) {
                        MessageBox.Show("You cannot delete this album since you are not its owner.",
                                        "Error Deleting Album",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        return;
                    }
                    
                    // confirmations
                    if (curAlbum.numPics > 0) {
                        string s = String.Format("This album contains {0} photos. Are you sure you want to delete it?", curAlbum.numPics);
                        DialogResult dr = MessageBox.Show(s, "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dr == DialogResult.No) return;
                    }
                    
                    // kill it
                    ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_DeleteAlbums(new AlbumData[] { curAlbum } );
                    if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't delete album")) return;
                    
                    if (status.Status == ConnectionStatusTypes.StatusOK) {
                        SymphonyMain.AlbumsList.Remove(curAlbum);
                        albumList.Items.Remove(curAlbum.ListItem);
                    }
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

		/// <summary>
		/// Toggles only the New Page menu item. AlbumListSelectedIndexChanged enables it when a
		/// valid album is selected and disables it otherwise.
		/// </summary>
		public void EnableNewPage() { mnuNewPage.Enabled = true; }
		public void DisableNewPage() { mnuNewPage.Enabled = false; }

        /// <summary>
        /// The four Enter handlers record which tier has focus for DeleteClick.
        /// </summary>
        private void AlbumListEnter(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            lastFocus = AlbumPanelFocus.AlbumList;
        }

        private void PageListEnter(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            lastFocus = AlbumPanelFocus.PageList;
        }

        private void PictureListViewEnter(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            lastFocus = AlbumPanelFocus.PhotoList;
        }

        /// <summary>
        /// The thumbnail viewer and list view show the same photos, so both map to PhotoList.
        /// </summary>
        private void ThumbnailViewer1Enter(object sender, EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            lastFocus = AlbumPanelFocus.PhotoList;
        }

        /// <summary>
        /// Both photo views are enabled or disabled together.
        /// </summary>
        private void SetPhotosEnabled(bool val) {
            pictureListView.Enabled = val;
            thumbnailViewer1.Enabled = val;
        }

        /// <summary>
        /// Ends the name edit started by MnuNewAlbumClick on a placeholder item. The chosen name is
        /// sent as both title and description to create the album. On success the placeholder is
        /// replaced by an item bound to the server's album. On failure the placeholder is removed
        /// and the edit cancelled.
        /// </summary>
        private void AlbumListAfterLabelEdit(object sender, LabelEditEventArgs e) {
            string newName = null;
            // Turned off at once, so only the placeholder created by MnuNewAlbumClick was ever
            // editable.
            albumList.LabelEdit = false;

            // e.Label is null when the text was left unchanged, so the generated unique name on
            // the item is used.
            if (e.Label != null) {
                newName = e.Label;
            } else {
                newName = albumList.Items[e.Item].Text;
            }            


			SymphonyMain.MainForm.TimerTimeoutRestart();

            ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_CreateNewAlbum(newName, newName);
            if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't create new album")) {
                albumList.Items.RemoveAt(e.Item);
                e.CancelEdit = true;
                return;
            }

            if (status.Status == ConnectionStatusTypes.StatusOK) {
                AlbumData album = (AlbumData)status.Tag;
                // Owner and permissions are set locally so the new album counts as the user's own
                // and writable.
                album.Owner = SymphonyMain.Connection.username;
                album.Perms = AccessPermissions.ReadWrite;
                SymphonyMain.AlbumsList.Add(album);
                
                AlbumListItem listItem = new AlbumListItem(album);

                try {
                    // Replacing the placeholder keeps the position MnuNewAlbumClick chose; failure
                    // is only logged.
                    albumList.Items[e.Item] = listItem;
                } catch (Exception ex) { SymphonyMain.DebugWindow.AddDebug(ex); }

                listItem.Selected = true;
                albumList.Focus();
            } else {
                albumList.Items.RemoveAt(e.Item);
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Ends the name edit started by MnuNewPageClick. It works like AlbumListAfterLabelEdit,
        /// but creates the page in curAlbum and replaces the placeholder page item.
        /// </summary>
        private void PageListAfterLabelEdit(object sender, LabelEditEventArgs e) {
            string newName = null;
            pageList.LabelEdit = false;

            if (e.Label != null) {
                newName = e.Label;
            } else {
                newName = pageList.Items[e.Item].Text;
            }            

			SymphonyMain.MainForm.TimerTimeoutRestart();

            ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_CreateNewPage(curAlbum, newName, newName);
            if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't create new page")) {
                pageList.Items.RemoveAt(e.Item);
                e.CancelEdit = true;
                return;
            }

            if (status.Status == ConnectionStatusTypes.StatusOK) {
                AlbumPage page = (AlbumPage)status.Tag;
                AlbumPageListItem listItem = new AlbumPageListItem(page);
                try {
                    pageList.Items[e.Item] = listItem;
                } catch (Exception ex) { SymphonyMain.DebugWindow.AddDebug(ex); }
                listItem.Selected = true;
                pageList.Focus();
            } else {
                pageList.Items.RemoveAt(e.Item);
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Starts dragging the thumbnail viewer's selected photos as an AlbumPhoto[], the type the
        /// drop handlers look for. DoDragDrop returns only when the drag ends, then EndListDrag
        /// finishes the list view's drag state.
        /// </summary>
        private void PictureListViewItemDrag(object sender, ItemDragEventArgs e) {
            DoDragDrop(thumbnailViewer1.SelectedPhotos, DragDropEffects.All);
            SF_utils.EndListDrag(pictureListView);
        }

        /// <summary>
        /// Drags the single selected page as an AlbumPage. Without a selection no drag starts.
        /// </summary>
        private void PageListItemDrag(object sender, ItemDragEventArgs e) {
            if (pageList.SelectedItems.Count < 1) return;
            AlbumPageListItem listItem = (AlbumPageListItem)pageList.SelectedItems[0];
            AlbumPage page = listItem.Page;
            DoDragDrop(page, DragDropEffects.All);
            SF_utils.EndListDrag(pageList);
        }

        /// <summary>
        /// Drops on the photo list view accept only files. Each path is queued for upload to
        /// curPage.
        /// </summary>
        private void PictureListViewDragDrop(object sender, DragEventArgs e) {
            ResetStatusHint();

            SymphonyMain.MainForm.TimerTimeoutRestart();

            if (curPage == null)
                return;
            
            // drags into the album area is only allowed by dragging files
            string[] dropHDrop = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if (dropHDrop != null) {
                foreach (string hdFile in dropHDrop) {
                    SymphonyMain.TransferThreads.QueueAlbumUpload(hdFile, curPage);
                }
            }
        }

        /// <summary>
        /// Accepts only file drops, as Copy, and only when a page is shown in a writable album.
        /// </summary>
        private void PictureListViewDragEnter(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            pictureListView.Focus();

            e.Effect = DragDropEffects.None;
            if (curPage == null) return;

            if (curAlbum == null || curAlbum.ReadOnly) {
                e.Effect = DragDropEffects.None;
                return;
            }
            
            Object dropHDrop = e.Data.GetData(DataFormats.FileDrop, false);
            if (dropHDrop != null) {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Refines the effect while dragging over the photo list view. Files get Copy and an upload
        /// hint. Dragged photos stay at None with a hint pointing to the thumbnail view.
        /// </summary>
        private void PictureListViewDragOver(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();

            e.Effect = DragDropEffects.None;
            if (curPage == null || curAlbum == null || curAlbum.ReadOnly) return;
            // A repeated drag-over event at the same screen point keeps the first one's answer, so
            // the status hint is not rewritten on every poll.
            if (e.X == oldDragOverX && e.Y == oldDragOverY) {
                e.Effect = oldDragOverEffect;
                return;
            }

            oldDragOverX = e.X;
            oldDragOverY = e.Y;
            // The cached effect starts at None, so a refused drag at the same point stays refused.
            oldDragOverEffect = DragDropEffects.None;
            
            // drags into the album area is only allowed by dragging files
            Object dropHDrop = e.Data.GetData(DataFormats.FileDrop, false);
            if (dropHDrop != null) {
                e.Effect = oldDragOverEffect = DragDropEffects.Copy;
                SetStatusHint("Upload photo(s) to this page");
                return;
            }

            Object dropPhotos = e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
            if (dropPhotos != null) {
                SetStatusHint("Use 'thumbnails' view for rearranging photos");
            }            
        }

        /// <summary>
        /// Leaving pageList clears the hint and restores the pre-drag page selection with the
        /// handler attached, so that page is shown again.
        /// </summary>
        private void PageListDragLeave(object sender, EventArgs e) {
            ResetStatusHint();
            // forget the kept page
            if (keptPage != null) {
                keptPage.Selected = true;
                keptPage = null;
            }
        }

        /// <summary>
        /// Completes a drop on albumList. A page is copied (Ctrl) or moved into the album under the
        /// cursor, and an album is moved after it. Files or photos open pagesPopup so a page can be
        /// chosen. A drop that misses every item throws at listItem.Album, and the empty catch
        /// ignores the drop.
        /// </summary>
        private void AlbumListDragDrop(object sender, DragEventArgs e) {
            ResetStatusHint();

            // forget the kept album
            if (keptAlbum != null) {
                // The original selection is restored with the handler detached, so the target
                // album's pages are not loaded by the restore itself.
                albumList.SelectedIndexChanged -= albumChanged;
                keptAlbum.Selected = true;
                albumList.SelectedIndexChanged += albumChanged;
                keptAlbum = null;
            }

            try {

                Object dropHDrop    = e.Data.GetData(DataFormats.FileDrop, false);
                Object dropPhotos   = e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
                Object dropPage     = e.Data.GetData(typeof(AlbumPage).ToString(), false);
                Object dropAlbum    = e.Data.GetData(typeof(AlbumData).ToString(), false);

                // find the current item
                Point clientPoint = albumList.PointToClient(new Point(e.X, e.Y));
                AlbumListItem listItem = (AlbumListItem)albumList.GetItemAt(clientPoint.X, clientPoint.Y);

                if (dropPage != null) {
                    AlbumPage page = (AlbumPage)dropPage;
                    if ((e.KeyState & 8) == 8) {
                        CopyPage(page, listItem.Album);
                    } else {
                        MovePage(page, listItem.Album);
                    }
                } else if (dropAlbum != null) {
                    AlbumData album = (AlbumData)dropAlbum;
                    MoveAlbumAfter(album, listItem.Album);
                } else if (HoverMode != AlbumHoverMode.None) {
                    pagesPopup.Show(listItem, clientPoint, e);
                }


            } catch {
            }
        }

        /// <summary>
        /// Accepts a drag of files, photos, a page or an album with Move as the starting effect;
        /// AlbumListDragOver refines it per item.
        /// </summary>
        private void AlbumListDragEnter(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            albumList.Focus();

            Object dropHDrop    = e.Data.GetData(DataFormats.FileDrop, false);
            Object dropPhotos   = e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
            Object dropPage     = e.Data.GetData(typeof(AlbumPage).ToString(), false);
            Object dropAlbum    = e.Data.GetData(typeof(AlbumData).ToString(), false);

            if (dropHDrop == null && dropPhotos == null && dropPage == null && dropAlbum == null) {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Leaving the album list clears the hint and drops the hover mode, so a later drop does
        /// not open the page popup. The kept selection is restored with the handler attached.
        /// </summary>
        private void AlbumListDragLeave(object sender, EventArgs e) {
            ResetStatusHint();
            // forget the kept album
            if (keptAlbum != null) {
                keptAlbum.Selected = true;
                keptAlbum = null;
            }
            HoverMode = AlbumHoverMode.None;
        }

        /// <summary>
        /// Rechecks effect, hint and hover mode on each move over albumList and highlights the
        /// album under the cursor. The album handler is detached throughout, so highlighting does
        /// not load pages; finally reattaches it.
        /// </summary>
        private void AlbumListDragOver(object sender, DragEventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();

            albumList.SelectedIndexChanged -= albumChanged;

            try {
                // -------------------------------------------------
                // pretty much copied :: PageListDragOver ::
                // -------------------------------------------------

                Object dropHDrop    = e.Data.GetData(DataFormats.FileDrop, false);
                Object dropPhotos   = e.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
                Object dropPage     = e.Data.GetData(typeof(AlbumPage).ToString(), false);
                Object dropAlbum    = e.Data.GetData(typeof(AlbumData).ToString(), false);

                // find the current item
                Point clientPoint = albumList.PointToClient(new Point(e.X, e.Y));
                AlbumListItem listItem = (AlbumListItem)albumList.GetItemAt(clientPoint.X, clientPoint.Y);

                // NONE
                if (dropHDrop == null && dropPhotos == null && dropPage == null && dropAlbum == null) {
                    e.Effect = DragDropEffects.None;
                    ResetStatusHint();
                    return;
                }

                // found listview item
                if (listItem != null) {
                    AlbumData destAlbum = listItem.Album;
                    if (dropAlbum != null) {
                        AlbumData album = (AlbumData)dropAlbum;

                        // moving drop album? (all albums in list are mine)
                        if (destAlbum.IsMine) {
                            int dropIdx = album.ListItem.Index;
                            int currIdx = destAlbum.ListItem.Index;
                            if (dropIdx == currIdx) {
                                e.Effect = DragDropEffects.None;
                                SetStatusHint("Album already in this location");
                            } else if (currIdx == dropIdx - 1) {
                                e.Effect = DragDropEffects.None;
                                SetStatusHint("Album already after this album");
                            } else {
                                e.Effect = DragDropEffects.Move;
                                SetStatusHint("Move album after this album");
                            }
                        } else {
                            SetStatusHint("You cannot place your album there");
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    // read only album
                    else if (destAlbum.ReadOnly) {
                        e.Effect = DragDropEffects.None;
                        SetStatusHint("This album is Read Only");
                    } else if (dropHDrop != null) {
                        e.Effect = DragDropEffects.Copy;
                        HoverMode = AlbumHoverMode.DragFiles;
                        SetStatusHint("Upload file(s) to this album");
                    } else if (dropPhotos != null) {
                        // curPage is the page the photos were dragged from. Dropping them back on
                        // its own album (same id and owner) is refused.
                        if (curPage.Parent.id.Equals(destAlbum.id) &&
                            curPage.Parent.Owner.Equals(destAlbum.Owner)) {
                            e.Effect = DragDropEffects.None;
                            SetStatusHint("Photo(s) already in this album");
                        } else {
                            if ((e.KeyState & 8) == 8) {
                                e.Effect = DragDropEffects.Copy;
                                SetStatusHint("Copy photo(s) to this album");
                            } else {
                                e.Effect = DragDropEffects.Move;
                                SetStatusHint("Move photo(s) to this album (Ctrl to copy)");                                
                            }
                            HoverMode = AlbumHoverMode.DragPhotos;
                        }
                    } else if (dropPage != null) {
                        AlbumPage itemPage = (AlbumPage)dropPage;
                        if (itemPage.Parent.id.Equals(destAlbum.id)) {
                            e.Effect = DragDropEffects.None;
                            SetStatusHint("Page already in this album");
                        } else {
                            if ((e.KeyState & 8) == 8) {
                                e.Effect = DragDropEffects.Copy;
                                SetStatusHint("Copy page to this album");
                            } else {
                                e.Effect = DragDropEffects.Move;
                                SetStatusHint("Move page to this album (Ctrl to copy)");                                
                            }
                        }
                        // Page drops are handled directly by AlbumListDragDrop, so no page popup
                        // mode is set.
                        HoverMode = AlbumHoverMode.None;
                    }

                    // As in PageListDragOver, only the first hover saves the original album
                    // selection.
                    if (keptAlbum == null) keptAlbum = (AlbumListItem)SF_utils.ListViewSelectedItem(albumList);
                    listItem.Selected = true;

                } else {
                    e.Effect = DragDropEffects.None;
                    ResetStatusHint();
                    if (keptAlbum != null) {
                        keptAlbum.Selected = true;
                        keptAlbum = null;
                    }
                }
            } finally {
                albumList.SelectedIndexChanged += albumChanged;
            }
        }

        private void AlbumListItemActivate(object sender, System.EventArgs e) {
        }

        /// <summary>
        /// Finishes an album drop after a page was picked in pagesPopup, using the original
        /// DragEventArgs passed back. Photos are copied with Ctrl held at drop time or moved
        /// otherwise. Files are queued for upload to the chosen page.
        /// </summary>
        private void AlbumPagePopupSelected(object sender, AlbumPopupEventArgs e) {
            DragEventArgs drag = e.DragArgs;
            AlbumPage page = e.Page;


            AlbumPhoto[] dropPhotos   = (AlbumPhoto[])drag.Data.GetData(typeof(AlbumPhoto[]).ToString(), false);
            string[] dropHDrop = (string[])drag.Data.GetData(DataFormats.FileDrop, false);

            // drag photos
            if (dropPhotos != null) {
                if ((drag.KeyState & 8) == 8) {
                    CopyPhotos(dropPhotos, page);
                } else {
                    MovePhotos(dropPhotos, page);
                }
                return;
            } 
            
            // drag files
            if (dropHDrop != null) {
                foreach (string hdFile in dropHDrop) {
                    SymphonyMain.TransferThreads.QueueAlbumUpload(hdFile, page);
                }
            }
        }

        private void DeleteClick() {
            // Deletes from whichever tier last had focus.
            if (lastFocus == AlbumPanelFocus.PageList) {
                DelSelectedPage();
            } else if (lastFocus == AlbumPanelFocus.AlbumList) {
                DelSelectedAlbum();
            } else if (lastFocus == AlbumPanelFocus.PhotoList) {
                DelSelectedPhotos();
            }
        }

        // called form outside
        public void UpdateSelectionFromThumbs() {
            // Lets the thumbnail viewer resync list selection and the status bar after its own
            // selection changes.
            PictureListViewSelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Runs menu commands from outside the panel. Delete and Download use the current
        /// selection; Upload asks for files.
        /// </summary>
        public void ActionReceived(MenuAction action) {
            switch (action) {
                case MenuAction.Delete:
                    DeleteClick();
                    break;
                case MenuAction.SelectAll:
                    if (pictureListView.Enabled) {
                        // Selecting every item one by one would raise SelectedIndexChanged per
                        // item, so the handler is detached and run once afterwards.
                        DetachPictureListEvent();
                        SF_utils.SelectAll(pictureListView);
                        AttachPictureListEvent();
                        PictureListViewSelectedIndexChanged(null, null);
                    }
                    break;
                case MenuAction.Upload:
                    UploadClick();
                    break;
                case MenuAction.Download:
                    MnuPhotoDownloadClick(null, null);
                    break;
            }
        }

        /// <summary>
        /// Queues one upload per file chosen in the multi-select dialog into curPage. Without a
        /// page it only shows a message.
        /// </summary>
        private void UploadClick() {
            if (curPage == null) {
                MessageBox.Show("No page is selected!");
                return;
            }
            DialogResult dr = openFileDialog.ShowDialog();
            if (dr == DialogResult.Cancel) return;

            if (openFileDialog.FileNames.Length > 0) {
                foreach (string hdFile in openFileDialog.FileNames) {
                    SymphonyMain.TransferThreads.QueueAlbumUpload(hdFile, curPage);
                }
            }
        }

        private void MnuPhotoDelClick(object sender, System.EventArgs e) {
            DelSelectedPhotos();
        }

        /// <summary>
        /// Opens the viewer only when exactly one thumbnail is selected.
        /// </summary>
        private void MnuPhotoViewClick(object sender, System.EventArgs e) {
            // view picture
			if (thumbnailViewer1.SelectedPhotos.Length == 1) {
				AlbumPhoto item = thumbnailViewer1.SelectedPhotos[0];
				SymphonyMain.PhotoViewer.SetPhoto(item);
			}
        }

        /// <summary>
        /// Shows details only for a single selected photo.
        /// </summary>
        private void MnuPhotoPropsClick(object sender, System.EventArgs e) {
            if (thumbnailViewer1.SelectedPhotos.Length == 1) {
                AlbumPhoto photo = thumbnailViewer1.SelectedPhotos[0];
                SymphonyMain.PhotoDetailsViewer.ShowPhoto(photo);
            }
        }

        /// <summary>
        /// Rereads curPage from the server even if it was read before, then rebuilds both views.
        /// Exceptions are swallowed.
        /// </summary>
        private void MnuPhotoRefreshClick(object sender, System.EventArgs e) {
            try {
                if (curPage != null) {
                    SymphonyMain.AlbumFunctions.Album_ReadPage(curPage);
                    UpdateListView(curPage);
                    thumbnailViewer1.ShowPage(curPage);
                }
            } catch {}
        }

        /// <summary>
        /// Enables photo menu items by selection size and album write access. Example: two photos
        /// selected in a writable album enable Delete, Download and Slide Show. Properties, View,
        /// Slide Here and the rotations stay disabled because they need exactly one photo. curAlbum
        /// must be set when this runs.
        /// </summary>
        private void PhotoContextMenuPopup(object sender, System.EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();

            bool allowEdit = !curAlbum.ReadOnly;
            int numSelected = thumbnailViewer1.SelectedPhotos.Length;
            bool hasSelected = numSelected > 0;
            bool singleSelected = numSelected == 1;

            mnuPhotoProps.Enabled       = singleSelected;
            mnuPhotoView.Enabled        = singleSelected;
            mnuPhotoDel.Enabled         = hasSelected       && allowEdit;
            mnuPhotoDownload.Enabled    = hasSelected;
            mnuPhotoSlide.Enabled       = curPage != null;
            mnuPhotoSlideHere.Enabled   = curPage != null   && singleSelected;

            mnuPhotoRotateRight.Enabled = singleSelected   && allowEdit;
            mnuPhotoRotateLeft.Enabled  = singleSelected    && allowEdit;
            mnuPhotoRotate180.Enabled   = singleSelected    && allowEdit;
        }

        /// <summary>
        /// Keeps the page details bar 3 px above the group's bottom and sizes the list to fill the
        /// rest. With a 176 px group and a 20 px bar, the bar goes to y=153 and the list is 134 px
        /// tall.
        /// </summary>
        private void PageDetailsAppearance(object sender, EventArgs e) {
            pageDetails.Location = new Point(3, grpPages.Height - 3 - pageDetails.Height);
            pageList.Height = grpPages.Height - 22 - pageDetails.Height;
        }

        /// <summary>
        /// Saves edited page details. With no page the bar is disabled and nothing is sent. A
        /// refused or failed update sets e.Success to false; on StatusOK the page's fields and list
        /// item are updated.
        /// </summary>
        private void PageDetailsUpdating(object sender, UpdateEventArgs e) {
			if (curPage == null) {
				pageDetails.Disable();
				return;
			}

			ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_UpdatePage(curPage, pageDetails.Title, pageDetails.Description);
			if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't update details")) { e.Success = false; return; }

			if (status.Status == ConnectionStatusTypes.StatusOK) {
				curPage.title = pageDetails.Title;
                curPage.desc = pageDetails.Description;
				if (curPage.ListItem != null) curPage.ListItem.Refresh();
			} else {
                e.Success = false;
            }
        }

        /// <summary>
        /// Same layout rule as PageDetailsAppearance for the album group: 176 px group and 20 px
        /// bar give y=153 and a 134 px list.
        /// </summary>
        private void AlbumDetailsAppearance(object sender, EventArgs e) {
            albumDetails.Location = new Point(3, grpAlbums.Height - 3 - albumDetails.Height);
            albumList.Height = grpAlbums.Height - 22 - albumDetails.Height;
        }

		/// <summary>
		/// Saves edited album details the same way PageDetailsUpdating does for pages, through
		/// Album_UpdateAlbumNames.
		/// </summary>
		private void AlbumDetailsUpdating(object sender, UpdateEventArgs e) {
			if (curAlbum == null) {
				albumDetails.Disable();
				return;
			}

			ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_UpdateAlbumNames(curAlbum, albumDetails.Title, albumDetails.Description);
			if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't update details")) { e.Success = false; return; }

			if (status.Status == ConnectionStatusTypes.StatusOK) {
				curAlbum.title = albumDetails.Title;
                curAlbum.desc = albumDetails.Description;
				if (curAlbum.ListItem != null) curAlbum.ListItem.Refresh();
			} else {
                e.Success = false;
            }
        }

        /// <summary>
        /// statQuotas is owner-drawn, so its content is painted by this handler.
        /// </summary>
        private void StatusAlbumDrawItem(object sender, System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent) {
            SF_utils.DrawQuotaPanel(sender, sbdevent);
        }

        /// <summary>
        /// Splits the status bar into three equal panels, each at least its MinWidth. A 608 px
        /// panel gives 202 px each.
        /// </summary>
        public void UpdateStatusBarLocations() {
            int width = this.Width;

            statusAlbum.Panels[0].Width = Math.Max(width / 3, statusAlbum.Panels[0].MinWidth);
            statusAlbum.Panels[1].Width = Math.Max(width / 3, statusAlbum.Panels[1].MinWidth);
            statusAlbum.Panels[2].Width = Math.Max(width / 3, statusAlbum.Panels[2].MinWidth);
        }

        private void AlbumPanelSizeChanged(object sender, EventArgs e) {
            UpdateStatusBarLocations();
        }

        public void ResetStatusHint() {
            SetStatusHint("");
        }

        /// <summary>
        /// Panel 2 is statAction, the panel the drag handlers use for hints.
        /// </summary>
        public void SetStatusHint(string msg) {
            statusAlbum.Panels[2].Text = msg;
        }

        private void PictureListViewDragLeave(object sender, EventArgs e) {
            ResetStatusHint();
        }

        private void ThumbnailViewer1DragLeave(object sender, EventArgs e) {
            ResetStatusHint();
        }

        /// <summary>
        /// Adds a placeholder page with a unique default name and starts editing its label.
        /// Committing the edit creates the page on the server in PageListAfterLabelEdit.
        /// </summary>
        private void MnuNewPageClick(object sender, System.EventArgs e) {
			SymphonyMain.MainForm.TimerTimeoutRestart();

            if (curAlbum == null) return;

            // create a unique name for this page
            string pageName = "New Page";
            string curName = pageName;
            bool found = true;
            int idx = 0;
            // Scans again from the start after every rename. Example: with "New Page" and "New
            // Page (1)" present, the name becomes "New Page (1)", then "New Page (2)", which
            // matches nothing and is used.
            while (found) {
                found = false;
                foreach (AlbumPage page in curAlbum.Pages) {
                    if (curName.Equals(page.title)) {
                        idx++;
                        curName = String.Format("{0} ({1})", pageName, idx);
                        found = true;
                        break;
                    }
                }
            }

            // create new page, and start edit
            AlbumPage newPage = new AlbumPage(curAlbum);
            newPage.title = curName;
            
            AlbumPageListItem listItem = new AlbumPageListItem(newPage);
            pageList.Items.Add(listItem);
            pageList.LabelEdit = true;
            listItem.BeginEdit();
        }

        /// <summary>
        /// Adds a placeholder album with a unique default name and starts editing its label;
        /// AlbumListAfterLabelEdit creates it on the server.
        /// </summary>
        private void MnuNewAlbumClick(object sender, System.EventArgs e) {
			SymphonyMain.MainForm.TimerTimeoutRestart();

            // create a unique name for this album
            string albumName = "New Album";
            string curName = albumName;
            bool found = true;
            int idx = 0;
            // Same renaming loop as MnuNewPageClick, checked against every album in
            // SymphonyMain.AlbumsList.
            while (found) {
                found = false;
                foreach (AlbumData album in SymphonyMain.AlbumsList) {
                    if (album.title.Equals(curName)) {
                        idx++;
                        curName = String.Format("{0} ({1})", albumName, idx);
                        found = true;
                        break;
                    }
                }
            }

			AlbumData newAlbum = new AlbumData();
            newAlbum.title = curName;
            
            AlbumListItem listItem = new AlbumListItem(newAlbum);
            // insert after the user owned albums
            int i = 0;
            // The new item goes right after the leading run of owned albums. Example: with items
            // [owned, owned, other], i stops at 2.
            while (i < albumList.Items.Count && ((AlbumListItem)albumList.Items[i]).Album.IsMine) {
                i++;
            }
                
            albumList.Items.Insert(i, listItem);
            albumList.LabelEdit = true;
            listItem.BeginEdit();
        }

		/// <summary>
		/// Dispatches toolbar clicks by button identity. The New and View buttons open their
		/// drop-down menus, whose items have their own handlers.
		/// </summary>
		private void ToolBar1ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			SymphonyMain.DebugWindow.AddDebug("tool bar clicked");
			if (e.Button == tlbtDelete) {
                DeleteClick();

			} else if (e.Button == tlbtRefresh) {
				SymphonyMain.MainForm.TimerTimeoutRestart();
                try  {
                    SymphonyMain.MainForm.symphonyStatusBar.StartAction("Reading Album Data...");
                    SymphonyMain.MainForm.Cursor = Cursors.WaitCursor;
                    Reload();
                } finally {
                    SymphonyMain.MainForm.symphonyStatusBar.StopAction();
                    SymphonyMain.MainForm.Cursor = Cursors.Default;
                }
			} else if (e.Button == tlbtDownload) {
                MnuPhotoDownloadClick(null, null);
            } else if (e.Button == tlbtUpload) {
                UploadClick();
            } else if (e.Button == tlbtSlide) {
                if (curPage != null) {
                    SymphonyMain.PhotoSlideShow.ShowPage(curPage, null);
                }
            }
		}

		/// <summary>
		/// Radio-checks the chosen view item. Thumbnails shows the viewer; the other three show the
		/// list view in Details, List or LargeIcon mode. The visible control gets focus.
		/// </summary>
		private void MnuViewOptionClick(object sender, System.EventArgs e) {
			SymphonyMain.MainForm.TimerTimeoutRestart();

            bool useThumbs = false;
            mnuViewThumbs.Checked = sender == mnuViewThumbs;
            mnuViewList.Checked = sender == mnuViewList;
            mnuViewDetails.Checked = sender == mnuViewDetails;
            mnuViewIcons.Checked = sender == mnuViewIcons;

            if (sender == mnuViewThumbs) {
                useThumbs = true;
            } else if (sender == mnuViewDetails) {
                pictureListView.View = View.Details;
            } else if (sender == mnuViewList) {
                pictureListView.View = View.List;
            } else if (sender == mnuViewIcons) {
                pictureListView.View = View.LargeIcon;
            }

            thumbnailViewer1.Visible = useThumbs;
            pictureListView.Visible = !useThumbs;

            if (useThumbs) {
                thumbnailViewer1.Focus();
            } else {
                pictureListView.Focus();
            }
        }

        /// <summary>
        /// Downloads the thumbnail viewer's selected photos. A folder dialog starts at the
        /// preferred download folder, then each photo is queued for download into the chosen
        /// folder. Cancel stops without queuing. The transfer window is shown only when the
        /// NotifyTransfer preference is set.
        /// </summary>
        private void MnuPhotoDownloadClick(object sender, System.EventArgs e) {
        
            int numPhotos = thumbnailViewer1.SelectedPhotos.Length;
            if (numPhotos == 0) {
                MessageBox.Show("There are no selected photos!");
                return;
            }
            
            // get a new path to save
            string prefPath = SymphonyMain.Prefs.GetString(PrefStrings.DefaultDownloadFolderPath);
            if (numPhotos > 1) {
                folderBrowserDialog.Description = String.Format("Where do you want to save these {0} photos?", numPhotos);
            } else {
                folderBrowserDialog.Description = String.Format("Where do you want to save '{0}'?", thumbnailViewer1.SelectedPhotos[0].fileName);
            }


            folderBrowserDialog.SelectedPath = prefPath;
            DialogResult rDialog = folderBrowserDialog.ShowDialog();
            if (rDialog == DialogResult.Cancel) {
                this.Cursor = Cursors.Default;
                return;
            }
            
            prefPath = folderBrowserDialog.SelectedPath;

            // notify transfer?
            if (SymphonyMain.Prefs.GetBool(PrefStrings.NotifyTransfer)) {
                SymphonyMain.TransferForm.Text = "Downloading...";
                SymphonyMain.TransferForm.Show();
            }

            // queue 
            foreach (AlbumPhoto photo in thumbnailViewer1.SelectedPhotos) {
                SymphonyMain.TransferThreads.QueueAlbumDownload(photo, prefPath);
            }
        }

        /// <summary>
        /// Detach and Attach must be called in pairs; adding the delegate twice would make each
        /// selection change run the handler twice.
        /// </summary>
        public void DetachPictureListEvent() {
            pictureListView.SelectedIndexChanged -= pictureIndexChanged;
        }

        public void AttachPictureListEvent() {
            pictureListView.SelectedIndexChanged += pictureIndexChanged;
        }

        /// <summary>
        /// Replaces one user's albums in place. The position of the user's first listed album is
        /// remembered, all of their items are removed, and the fresh list is inserted there.
        /// Example: [own A, user B, user C, own D] becomes [own A, new albums..., own D]. A user
        /// not yet listed gets appended at the end.
        /// </summary>
        public void UpdateAlbumsOfUser(string user) {
            albumList.BeginUpdate();
            try {
                // remove old albums
                int idx = -1;
                AlbumListItem item;
                for (int i=0; i<albumList.Items.Count; i++) {
                    item = (AlbumListItem)albumList.Items[i];
                    if (user.Equals(item.Album.Owner)) {
                        if (idx == -1) idx = i;
                        // Removing shifts later items down, so i is stepped back to check the item
                        // that moved into slot i.
                        albumList.Items.RemoveAt(i);
                        i--;
                    }
                }
                // if its not found add to bottom
                if (idx == -1) idx = albumList.Items.Count;

                // get the new albums
                ArrayList albums = SymphonyMain.UserAlbums.GetUserAlbums(user);
                // With no visible albums, a message is shown and the method returns; finally still
                // ends the update and refreshes the button.
                if (albums.Count == 0) {
                    MessageBox.Show("You do not have permissions to view any of " + user + "'s albums.", "No permissions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                foreach (AlbumData album in albums) {
                    albumList.Items.Insert(idx, new AlbumListItem(album));
                    idx++;
                }
            } catch {
            } finally {
                albumList.EndUpdate();
                UpdateRefreshButtonState();
            }

        }

		private void BtOtherClick(object sender, System.EventArgs e) {
			ConnectOtherAlbum();
		}

		/// <summary>
		/// Asks for a user name and loads that user's albums into the list. Cancelling (null) or
		/// entering one's own name does nothing.
		/// </summary>
		public void ConnectOtherAlbum() {
            string userName = SymphonyMain.InputForm.GetStringFromUser("Connect to album", "Connect to the Albums of:");
            if (userName != null && (! userName.Equals(SymphonyMain.Connection.username))) {
				ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_BuildTree(userName);
				if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't connect other album")) return;

				if (status.Status == ConnectionStatusTypes.StatusOK) {
                    UpdateAlbumsOfUser(userName);
				}
			}
		}

		/// <summary>
		/// Fetches default permissions by passing a null album, and opens the permissions dialog
		/// with no album.
		/// </summary>
		public void EditDefaultAlbumPermissions() {
			ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_GetPermissions(null);
			if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't read album permissions")) return;

			if (status.Status == ConnectionStatusTypes.StatusOK) {
				SymphonyPermissions perms = (SymphonyPermissions)status.Tag;
				SymphonyMain.AlbumPermissionsForm.UpdateFromPerms(perms);
				SymphonyMain.AlbumPermissionsForm.ShowDialog(null);
			}
		}

        /// <summary>
        /// Enables album menu items for the selection: delete, edit permissions and move-first only
        /// for owned albums, disconnect only for other users' albums, edit details only for
        /// read-write albums. Move-first also needs the album not to be first already.
        /// </summary>
        private void AlbumContextMenuPopup(object sender, System.EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            
            if (curAlbum == null) {
                mnuAlbumDelete.Enabled = false;
                mnuAlbumDisconnect.Enabled = false;
                mnuAlbumEditDetails.Enabled = false;
                mnuAlbumEditPerms.Enabled = false;
                mnuAlbumFirst.Enabled = false;
                return;
            }
            mnuAlbumDelete.Enabled = curAlbum.IsMine;
            mnuAlbumDisconnect.Enabled = !curAlbum.IsMine;
            mnuAlbumEditDetails.Enabled = (curAlbum.Perms == AccessPermissions.ReadWrite);
            mnuAlbumEditPerms.Enabled = curAlbum.IsMine;
            mnuAlbumFirst.Enabled = curAlbum.IsMine && curAlbum.ListItem.Index > 0;
        }

        /// <summary>
        /// Rechecks ownership, since the menu item can also be reached while the selection changes.
        /// </summary>
        private void MnuAlbumDeleteClick(object sender, System.EventArgs e) {
            if (curAlbum != null && curAlbum.IsMine) {
                DelSelectedAlbum();
            }
        }

        private void MnuAlbumEditDetailsClick(object sender, System.EventArgs e) {
            if (curAlbum != null && curAlbum.Perms == AccessPermissions.ReadWrite) {
                albumDetails.StartEdit();
            }
        }

        private void MnuAlbumEditPermsClick(object sender, System.EventArgs e) {
			EditAlbumPermissions();
        }

		/// <summary>
		/// Loads the selected album's permissions and opens the dialog for it; only owned albums
		/// qualify.
		/// </summary>
		public void EditAlbumPermissions() {
            if (curAlbum != null && curAlbum.IsMine) {
				ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_GetPermissions(curAlbum);
				if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't read album permissions")) return;

				if (status.Status == ConnectionStatusTypes.StatusOK) {
					SymphonyPermissions perms = (SymphonyPermissions)status.Tag;
					SymphonyMain.AlbumPermissionsForm.UpdateFromPerms(perms);
					SymphonyMain.AlbumPermissionsForm.ShowDialog(curAlbum);
				}
			}
		}

        public bool AlbumIsSelected() {
            return curAlbum != null;
        }

        /// <summary>
        /// Disconnecting applies to every album of the selected album's owner, not just this one.
        /// </summary>
        private void MnuAlbumDisconnectClick(object sender, System.EventArgs e) {
            if (curAlbum != null && (! curAlbum.IsMine)) {
                RemoveUserAlbums(curAlbum.Owner);
            }
        }

        /// <summary>
        /// Drops a user from UserAlbums and removes all of their items from albumList, stepping i
        /// back after each removal. Exceptions are swallowed; the finally ends the update and
        /// refreshes the button style.
        /// </summary>
        private void RemoveUserAlbums(string user) {
            albumList.BeginUpdate();
            try {
                SymphonyMain.UserAlbums.RemoveUser(user);
                for (int i=0; i<albumList.Items.Count; i++) {
                    AlbumListItem item = (AlbumListItem)albumList.Items[i];
                    if (user.Equals(item.Album.Owner)) {
                        albumList.Items.RemoveAt(i);
                        i--;
                    }
                }
            } catch {
            } finally {
                albumList.EndUpdate();
                UpdateRefreshButtonState();
            }
        }

        /// <summary>
        /// With exactly one user the refresh button is a plain push button. Any other count turns
        /// it into a drop-down using usersPopup, which is refreshed through BeforePopup.
        /// </summary>
        private void UpdateRefreshButtonState() {
            string[] users = SymphonyMain.UserAlbums.GetUsers();
            
            // no groups? put it back to button mode
            if (users.Length == 1) {
                tlbtRefresh.Style = ToolBarButtonStyle.PushButton;
                return;
            }

            // lots of albums..
            tlbtRefresh.Style = ToolBarButtonStyle.DropDownButton;
            tlbtRefresh.DropDownMenu = usersPopup;
            usersPopup.BeforePopup();
        }

        /// <summary>
        /// Rebuilds the album tree for the user picked in usersPopup, or for every listed user when
        /// All is chosen, and replaces their items. With All, the first status ContinueFunc refuses
        /// stops the remaining users.
        /// </summary>
        private void UserPopupSelected(object sender, AlbumUserEventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            try {
                // multiple users albums?
                if (e.All) {
                    string[] users = SymphonyMain.UserAlbums.GetUsers();
                    string msg;
                    foreach (string u in users) {
                        ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_BuildTree(u);
                        msg = SymphonyMain.Connection.username.Equals(u) ? "Can't refresh album" : "Can't connect other album";
                        if (! SymphonyMain.MainForm.ContinueFunc(status, msg)) return;

                        if (status.Status == ConnectionStatusTypes.StatusOK) {
                            UpdateAlbumsOfUser(u);
                        }
                    }

                // single user
                } else {
                    ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_BuildTree(e.User);
                    string msg = SymphonyMain.Connection.username.Equals(e.User) ? "Can't refresh album" : "Can't connect other album";
                    if (! SymphonyMain.MainForm.ContinueFunc(status, msg)) return;

                    if (status.Status == ConnectionStatusTypes.StatusOK) {
                        UpdateAlbumsOfUser(e.User);
                    }
                
                }
            } catch {
            } finally {
                this.Cursor = Cursors.Default;
            }     
         
        }

        /// <summary>
        /// Enables page menu items for the current page: delete, details and move-first need a
        /// read-write album, and move-first also needs the page not to be first. Slide Show only
        /// needs a page.
        /// </summary>
        private void PageContextMenuPopup(object sender, System.EventArgs e) {
            SymphonyMain.MainForm.TimerTimeoutRestart();
            
            if (curPage == null) {
                mnuPageDel.Enabled = false;
                mnuPageDetails.Enabled = false;
                mnuPageSlide.Enabled = false;
                mnuPageFirst.Enabled = false;
                return;
            }
            mnuPageDel.Enabled = (curAlbum.Perms == AccessPermissions.ReadWrite);
            mnuPageDetails.Enabled = (curAlbum.Perms == AccessPermissions.ReadWrite);
            mnuPageFirst.Enabled = (curAlbum.Perms == AccessPermissions.ReadWrite) && (curPage.ListItem.Index > 0);
            mnuPageSlide.Enabled = true;
        }

        /// <summary>
        /// Rechecks page, album and permission before deleting.
        /// </summary>
        private void MnuPageDelClick(object sender, System.EventArgs e) {
            if (curPage != null && curAlbum != null && curAlbum.Perms == AccessPermissions.ReadWrite) {
                DelSelectedPage();
            }
        }

        private void MnuPageDetailsClick(object sender, System.EventArgs e) {
            if (curPage != null && curAlbum != null && curAlbum.Perms == AccessPermissions.ReadWrite) {
                pageDetails.StartEdit();
            }
        }

        private void PageListItemActivate(object sender, System.EventArgs e) {
            SymphonyMain.DebugWindow.AddDebug("activate");
        }

        /// <summary>
        /// Album drags carry an AlbumData, which AlbumListDragOver and AlbumListDragDrop treat as a
        /// request to reorder.
        /// </summary>
        private void AlbumListItemDrag(object sender, ItemDragEventArgs e) {
            if (albumList.SelectedItems.Count < 1) return;
            AlbumListItem item = (AlbumListItem)albumList.SelectedItems[0];
            AlbumData album = item.Album;
            
            // must not queue a delete operation for another user's album,
            // so dragging another user's album is not allowed
            if (! album.IsMine) return;

            DoDragDrop(album, DragDropEffects.All);
            SF_utils.EndListDrag(albumList);
        }

        /// <summary>
        /// Moves a page after afterPage within curAlbum on the server, then in curAlbum.Pages and
        /// in pageList at the same index, and reselects it. Example: P0,P1,P2 with P0 after P2
        /// gives P1,P2,P0. A null afterPage makes IndexOf return -1, so the page goes to index 0.
        /// </summary>
        private void MovePageAfter(AlbumPage page, AlbumPage afterPage) {
            try {
                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_MovePages(new AlbumPage[] { page }, curAlbum, false, false, afterPage);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't move page")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {
                    curAlbum.Pages.Remove(page);
                    int idx = curAlbum.Pages.IndexOf(afterPage) + 1;
                    curAlbum.Pages.Insert(idx, page);
                    if (page.ListItem != null) {
                        pageList.Items.Remove(page.ListItem);
                        pageList.Items.Insert(idx, page.ListItem);
                        page.ListItem.Selected = true;
                    }
                }
            } catch (Exception ex) {
                SymphonyMain.DebugWindow.AddDebug(ex);
            }
        }

        /// <summary>
        /// A null target album means "place first" in MoveAlbumAfter.
        /// </summary>
        private void MnuAlbumFirstClick(object sender, System.EventArgs e) {
            MoveAlbumAfter(curAlbum, null);
        }

        /// <summary>
        /// A null target page means "place first" in MovePageAfter.
        /// </summary>
        private void MnuPageFirstClick(object sender, System.EventArgs e) {
            MovePageAfter(curPage, null);
        }

        /// <summary>
        /// Saves splitter sizes and the slide show delay; ApplyPrefs reads the same three keys
        /// back.
        /// </summary>
        public void SetPrefs() {
            SymphonyMain.Prefs.SetInt(PrefStrings.AlbumContainersHeight, containersPanel.Height);
            SymphonyMain.Prefs.SetInt(PrefStrings.AlbumListWidth, grpAlbums.Width);
			SymphonyMain.Prefs.SetInt(PrefStrings.AlbumSlideShowDelay, SymphonyMain.PhotoSlideShow.Delay);
        }

        public void ApplyPrefs() {
            containersPanel.Height = SymphonyMain.Prefs.GetInt(PrefStrings.AlbumContainersHeight);
            grpAlbums.Width = SymphonyMain.Prefs.GetInt(PrefStrings.AlbumListWidth);
			SymphonyMain.PhotoSlideShow.Delay = SymphonyMain.Prefs.GetInt(PrefStrings.AlbumSlideShowDelay);
        }

        private void MnuPhotoSlideClick(object sender, EventArgs e) {
            if (curPage != null) {
                SymphonyMain.PhotoSlideShow.ShowPage(curPage, null);
            }
        }

        /// <summary>
        /// Starts the slide show at the selected photo when exactly one is selected; otherwise a
        /// null photo is passed, as the other slide show entries do.
        /// </summary>
        private void MnuPhotoSlideHereClick(object sender, EventArgs e) {
            if (curPage != null) {
                AlbumPhoto photo = null;
                AlbumPhoto[] selected = thumbnailViewer1.SelectedPhotos;
                if (selected.Length == 1) {
                    photo = selected[0];
                }
                SymphonyMain.PhotoSlideShow.ShowPage(curPage, photo);
            }
        }

        private void MnuPageSlideClick(object sender, EventArgs e) {
            if (curPage != null) {
                SymphonyMain.PhotoSlideShow.ShowPage(curPage, null);
            }
        }

        public void InvalidateThViewer() {
            thumbnailViewer1.Invalidate();
        }

        /// <summary>
        /// Rotates the single selected photo on the server. On StatusOK its thumbnail item goes to
        /// the front of the thumbnail work queue so the new orientation is drawn soon. Right maps
        /// to Rotate90 and left to Rotate270.
        /// </summary>
        private void Rotate(PhotoRotation angle) {
            if (thumbnailViewer1.SelectedPhotos.Length == 1) {
                ThumbnailItem thItem = thumbnailViewer1.SelectedItems[0];
                AlbumPhoto photo = thItem.Photo;

                ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_PhotoRotate(photo, angle);
                if (! SymphonyMain.MainForm.ContinueFunc(status, "Can't rotate photo")) return;

                if (status.Status == ConnectionStatusTypes.StatusOK) {
                    SymphonyMain.AlbumThumbnailsThread.AddThumbnailFirst(thItem);
                }
            }
        }

        private void MnuPhotoRotateRightClick(object sender, System.EventArgs e) {
            Rotate(PhotoRotation.Rotate90);
        }

        private void MnuPhotoRotateLeftClick(object sender, System.EventArgs e) {
            Rotate(PhotoRotation.Rotate270);
        }

        private void MnuPhotoRotate180Click(object sender, System.EventArgs e) {
            Rotate(PhotoRotation.Rotate180);
        }

        /// <summary>
        /// The three tiers that DeleteClick chooses between.
        /// </summary>
        private enum AlbumPanelFocus {
            AlbumList, PageList, PhotoList
        }

        /// <summary>
        /// Drag payloads over an album that need the page popup on drop; None means no popup.
        /// </summary>
        private enum AlbumHoverMode {
            None, DragPhotos, DragFiles
        }
    }
}
