/*
 * Defines the remote briefcase browser: a list view that shows one TreeFolder's items, two panels
 * that place a tree view, a splitter and a list view side by side, and the BCaseItem model with a
 * per-user cache of root items. The list refills itself only through ShowFolder, which pauses
 * sorting while it adds items, restores the earlier sorter afterwards and then raises
 * FolderChanged. Double-clicking or activating a single folder row runs the same ShowFolder path.
 * Column clicks and double-clicks also restart the main form's timeout timer. A root item is
 * recognised by id "0", and UsersBcaseRoots creates such roots on demand, one per user name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;

using static elritor.SymphonyMain;

namespace elritor
{
  /// <summary>
  /// Takes its icon lists from SymphonyMain.MainForm when it is constructed, so MainForm must
  /// already be set before any BCListView is created.
  /// </summary>
  public class BCListView : EnterActivatedListView
  {
    private ColumnHeader nameHeader;
    private ColumnHeader dateHeader;
    private ColumnHeader sizeHeader;
    private ColumnHeader descHeader;

    /// <summary>
    /// The folder last passed to ShowFolder, or null after a null folder was shown.
    /// </summary>
    public TreeFolder CurFolder;

    /// <summary>
    /// Raised only after a non-null folder's items have been added.
    /// </summary>
    public event FolderChangedEventHandler FolderChanged;
        
    public BCListView()
    {
      InitializeComponent();
    }

    ///
    /// Sets up the display of the foldered view
    ///
    private void InitializeComponent()
    {
      this.nameHeader = new ColumnHeader();
      this.dateHeader = new System.Windows.Forms.ColumnHeader();
      this.sizeHeader = new System.Windows.Forms.ColumnHeader();
      this.descHeader = new System.Windows.Forms.ColumnHeader();
      
      // 
      // nameHeader
      // 
      this.nameHeader.Text = "Name";
      this.nameHeader.Width = 150;
      // 
      // dateHeader
      // 
      this.dateHeader.Text = "Last Modified";
      this.dateHeader.Width = 150;
      // 
      // sizeHeader
      // 
      this.sizeHeader.Text = "Size";
      this.sizeHeader.Width = 150;
      // 
      // descHeader
      // 
      this.descHeader.Text = "Description";
      this.descHeader.Width = 150;
      // 
      //    BCListView
      // 
      this.Name = "BCListView";
      this.Size = new System.Drawing.Size(292, 266);
      this.AllowColumnReorder = true;
      this.AllowDrop = true;
      this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                       this.nameHeader,
                                                                       this.sizeHeader,
                                                                       this.dateHeader  });
      this.Dock = System.Windows.Forms.DockStyle.Fill;
      this.HideSelection = false;
      this.LargeImageList = SymphonyMain.MainForm.remoteLargeIconsList;
      this.SmallImageList = SymphonyMain.MainForm.remoteSmallIconsList;
      this.TabIndex = 0;

    }

  /// <summary>
  /// Collects the BCaseItem behind each selected row, in SelectedItems order, and starts a drag
  /// that allows move, copy or scroll.
  /// </summary>
  protected override void OnItemDrag(ItemDragEventArgs e)
  {
    base.OnItemDrag (e);
    //Set up drag data
    BCaseItem[] items=new BCaseItem[this.SelectedItems.Count];
    for(int i=0; i<items.Length; i++)
    {
      items[i]=((BCaseListItem) this.SelectedItems[i]).Item;        
    }

    DoDragDrop(items, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Scroll);
  }


  protected override void OnColumnClick(ColumnClickEventArgs e)
  {
    SymphonyMain.MainForm.TimerTimeoutRestart();

    this.Columns[0].Width = this.Columns[0].Width;

    // Any state other than Ascending, None included, becomes Ascending, so the first click on a
    // fresh list sorts ascending. Direction flips even when a different column is clicked:
    // ascending on column 0, then a click on column 2, gives descending on column 2.
    if (this.Sorting == SortOrder.Ascending)
      this.Sorting = SortOrder.Descending;
    else
      this.Sorting = SortOrder.Ascending;

    //set the list view sorter
    this.ListViewItemSorter = new RemoteListViewItemComparer(e.Column, Sorting);

    //sort current list
    this.Sort();
  }

  protected override void OnDragLeave(EventArgs e)
  {
  }

  protected override void OnDragDrop(DragEventArgs e)
  {
  }

  protected override void OnDragOver(DragEventArgs e)
  {
  }

  /// <summary>
  /// Checks drop formats in a fixed order: files, TreeFolder, LocalItem[], DirectoryNode. The first
  /// match sets the effect, and unrecognised data gets None. Custom formats are looked up by the
  /// type's full name string.
  /// </summary>
  protected override void OnDragEnter(DragEventArgs e)
  {
    Focus();
    // With autoConvert false, only data stored in the FileDrop format is accepted here.
    string[] filenames=(string[])e.Data.GetData(DataFormats.FileDrop, false);

    if (filenames!=null)
    {
      //upload
      e.Effect=DragDropEffects.Copy;
      return;
    }

    object tstruct=e.Data.GetData(typeof(TreeFolder).ToString());
    if (tstruct!=null)
    {
      //move
      e.Effect=DragDropEffects.Move;
      return;
    }


    object downContents=e.Data.GetData(typeof(LocalItem[]).ToString());
    if (downContents!=null)
    {
      //download
      e.Effect=DragDropEffects.Copy;
      return;
    }

    object panelStruct=e.Data.GetData(typeof(DirectoryNode).ToString());
    if (panelStruct!=null)
    {
      //album upload
      e.Effect=DragDropEffects.Copy;
      return;
    }

    e.Effect=DragDropEffects.None;
  }

  /// <summary>
  /// External callers always pass inner as false. Only the drill-down in OnDoubleClick passes true,
  /// and that flag travels in FolderChangedEventArgs.
  /// </summary>
  public void ShowFolder(TreeFolder fold)
  {
    ShowFolder(fold, false);
  }

  private void ShowFolder(TreeFolder fold, bool inner)
  {
    CurFolder=fold;
    // Sorting and the sorter are saved and cleared so that each Add does not sort. The finally
    // block puts both back once every item is in.
    SortOrder thisSort=this.Sorting;
    System.Collections.IComparer thisComp=this.ListViewItemSorter;

    try
    {
      this.Sorting=SortOrder.None;
      this.ListViewItemSorter=null;

      this.BeginUpdate();
      // The list is cleared before the null check. Showing null leaves an empty list and a null
      // CurFolder, raises no FolderChanged event, and still reaches EndUpdate in finally.
      this.Items.Clear();    

      if (fold==null)
        return;

      RemoteImages.EnsureExistence();

      foreach(BCItem item in CurFolder._BCItems)
      {
        this.Items.Add(item);
        item.Refresh();   //update icon
      }
      
      FolderChangedEventArgs changedEvent = new FolderChangedEventArgs(CurFolder, inner);
      if (FolderChanged != null)
        FolderChanged(this, changedEvent);

    }

    catch(Exception exc)
    {
      // Any exception while filling shows a message box. Items added before the failure stay
      // listed, and the finally block still restores the sort state.
      MessageBox.Show(exc.Message, "Problems reading remote directory", MessageBoxButtons.OK, MessageBoxIcon.Stop);
    }

    finally
    {
      this.EndUpdate();
      this.ListViewItemSorter=thisComp;
      this.Sorting=thisSort;

    }
  }

  protected override void OnDoubleClick(EventArgs e)
  {
    base.OnDoubleClick (e);
    SymphonyMain.MainForm.TimerTimeoutRestart();

    //single selections only
    int selCount=this.SelectedItems.Count;

    // Zero or several selected rows, a file row, or a folder whose ThisFolder is null all leave
    // the view unchanged.
    if (selCount!=1)
      return;

    BCItem item=(BCItem) SelectedItems[0];

    if (item._itemType != BCItemType.BCFolderType)
      return;
    
    TreeFolder fold=item.ThisFolder;

    if (fold!=null)
      this.ShowFolder(fold, true);
  }

  /// <summary>
  /// Activation goes through the same single-folder drill-down as a double-click.
  /// </summary>
  protected override void OnItemActivate(EventArgs e)
  {
    OnDoubleClick(e);
  }

  }

#region BCase Browser Panel
  
public class DummyControl1 : System.Windows.Forms.UserControl
{
  // nothing in this control, just a switch GUI panel
  public DummyControl1()
  {
    InitializeComponent();
  }

  #region Component Designer generated code
  /// <summary> 
  /// Required method for Designer support - do not modify 
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    // 
    // DummyControl1
    // 
    this.Name = "DummyControl1";
    this.Size = new System.Drawing.Size(292, 266);

  }
  #endregion
}

 /// <summary>
 /// The Fill list is added first and the tree last, so the tree and splitter dock to the left and
 /// the list takes the space that remains.
 /// </summary>
 public class BcasePanel : UserControl
  {
    private System.Windows.Forms.Splitter splitter1;
    private elritor.BCTreeView bCTreeView1;
    private elritor.BCListView bCListView1;
    public BcasePanel()
    {
      InitializeComponent();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.bCListView1 = new elritor.BCListView();
      this.bCTreeView1 = new elritor.BCTreeView();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.SuspendLayout();
      // 
      // bCListView1
      // 
      this.bCListView1.AllowColumnReorder = true;
      this.bCListView1.AllowDrop = true;
      this.bCListView1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.bCListView1.HideSelection = false;
      this.bCListView1.Location = new System.Drawing.Point(124, 0);
      this.bCListView1.Name = "bCListView1";
      this.bCListView1.Size = new System.Drawing.Size(168, 266);
      this.bCListView1.TabIndex = 0;
      // 
      // bCTreeView1
      // 
      this.bCTreeView1.Dock = System.Windows.Forms.DockStyle.Left;
      this.bCTreeView1.ImageIndex = -1;
      this.bCTreeView1.Location = new System.Drawing.Point(0, 0);
      this.bCTreeView1.Name = "bCTreeView1";
      this.bCTreeView1.SelectedImageIndex = -1;
      this.bCTreeView1.Size = new System.Drawing.Size(121, 266);
      this.bCTreeView1.TabIndex = 0;
      // 
      // splitter1
      // 
      this.splitter1.Location = new System.Drawing.Point(121, 0);
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size(3, 266);
      this.splitter1.TabIndex = 1;
      this.splitter1.TabStop = false;
      // 
      // BcasePanel
      // 
      this.Controls.Add(this.bCListView1);
      this.Controls.Add(this.splitter1);
      this.Controls.Add(this.bCTreeView1);
      this.Name = "BcasePanel";
      this.Size = new System.Drawing.Size(292, 266);
      this.ResumeLayout(false);

    }
    #endregion
  }


  /// <summary>
  /// Same tree, splitter and list layout as BcasePanel, plus a nine-entry context menu. The Index
  /// values set the menu order, and Up and Delete start disabled.
  /// </summary>
  public class BcaseRemotePanel : System.Windows.Forms.UserControl
  {
    private System.Windows.Forms.ContextMenu contextMenu1;
    private System.Windows.Forms.MenuItem mnuUp;
    private System.Windows.Forms.MenuItem mnuPreferences;
    private System.Windows.Forms.MenuItem mnuRenameItem;
    private System.Windows.Forms.MenuItem mnuNewFolder;
    private System.Windows.Forms.MenuItem mnuRefresh;
    private System.Windows.Forms.MenuItem mnuDeleteItem;
    private System.Windows.Forms.MenuItem mnuAttach;
    private System.Windows.Forms.MenuItem mnuItemViewDescription;
    private System.Windows.Forms.Splitter remoteSplitter;
    private elritor.BCListView remoteListView;
    private elritor.BCTreeView remoteTreeView;
    private System.Windows.Forms.MenuItem mnuEditDescription;


    public BcaseRemotePanel()
    {
      InitializeComponent();
    }


    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.mnuUp = new System.Windows.Forms.MenuItem();
      this.mnuEditDescription = new System.Windows.Forms.MenuItem();
      this.mnuRenameItem = new System.Windows.Forms.MenuItem();
      this.mnuPreferences = new System.Windows.Forms.MenuItem();
      this.mnuNewFolder = new System.Windows.Forms.MenuItem();
      this.contextMenu1 = new System.Windows.Forms.ContextMenu();
      this.remoteListView = new elritor.BCListView();
      this.mnuRefresh = new System.Windows.Forms.MenuItem();
      this.remoteTreeView = new elritor.BCTreeView();
      this.remoteSplitter = new System.Windows.Forms.Splitter();
      this.mnuItemViewDescription = new System.Windows.Forms.MenuItem();
      this.mnuAttach = new System.Windows.Forms.MenuItem();
      this.mnuDeleteItem = new System.Windows.Forms.MenuItem();
      this.SuspendLayout();
      // 
      // mnuUp
      // 
      this.mnuUp.Enabled = false;
      this.mnuUp.Index = 6;
      this.mnuUp.Text = "Up";
      this.mnuUp.Click += new System.EventHandler(this.MnuUpClick);
      // 
      // mnuEditDescription
      // 
      this.mnuEditDescription.Index = 3;
      this.mnuEditDescription.Text = "Edit description";
      this.mnuEditDescription.Click += new System.EventHandler(this.MnuEditDescriptionClick);
      // 
      // mnuRenameItem
      // 
      this.mnuRenameItem.Index = 0;
      this.mnuRenameItem.Text = "Rename";
      this.mnuRenameItem.Click += new System.EventHandler(this.MnuRenameItemClick);
      // 
      // mnuPreferences
      // 
      this.mnuPreferences.Index = 8;
      this.mnuPreferences.Text = "Preferences...";
      this.mnuPreferences.Click += new System.EventHandler(this.MnuPreferencesClick);
      // 
      // mnuNewFolder
      // 
      this.mnuNewFolder.Index = 7;
      this.mnuNewFolder.Text = "New Folder";
      this.mnuNewFolder.Click += new System.EventHandler(this.MnuNewFolderClick);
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
      // remoteListView
      // 
      this.remoteListView.AllowColumnReorder = true;
      this.remoteListView.AllowDrop = true;
      this.remoteListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.remoteListView.HideSelection = false;
      this.remoteListView.Location = new System.Drawing.Point(124, 0);
      this.remoteListView.Name = "remoteListView";
      this.remoteListView.Size = new System.Drawing.Size(168, 266);
      this.remoteListView.TabIndex = 0;
      // 
      // mnuRefresh
      // 
      this.mnuRefresh.Index = 5;
      this.mnuRefresh.Text = "Refresh";
      this.mnuRefresh.Click += new System.EventHandler(this.MnuRefreshRemoteClick);
      // 
      // remoteTreeView
      // 
      this.remoteTreeView.Dock = System.Windows.Forms.DockStyle.Left;
      this.remoteTreeView.ImageIndex = -1;
      this.remoteTreeView.Location = new System.Drawing.Point(0, 0);
      this.remoteTreeView.Name = "remoteTreeView";
      this.remoteTreeView.SelectedImageIndex = -1;
      this.remoteTreeView.Size = new System.Drawing.Size(121, 266);
      this.remoteTreeView.TabIndex = 0;
      // 
      // remoteSplitter
      // 
      this.remoteSplitter.Location = new System.Drawing.Point(121, 0);
      this.remoteSplitter.Name = "remoteSplitter";
      this.remoteSplitter.Size = new System.Drawing.Size(3, 266);
      this.remoteSplitter.TabIndex = 1;
      this.remoteSplitter.TabStop = false;
      // 
      // mnuItemViewDescription
      // 
      this.mnuItemViewDescription.Index = 2;
      this.mnuItemViewDescription.Text = "View description";
      this.mnuItemViewDescription.Click += new System.EventHandler(this.MnuItemViewDescriptionClick);
      // 
      // mnuAttach
      // 
      this.mnuAttach.Index = 4;
      this.mnuAttach.Text = "Send as attachment";
      this.mnuAttach.Click += new System.EventHandler(this.MnuAttachClick);
      // 
      // mnuDeleteItem
      // 
      this.mnuDeleteItem.Enabled = false;
      this.mnuDeleteItem.Index = 1;
      this.mnuDeleteItem.Shortcut = System.Windows.Forms.Shortcut.Del;
      this.mnuDeleteItem.Text = "Delete";
      this.mnuDeleteItem.Click += new System.EventHandler(this.MnuDeleteItemClick);
      // 
      // BcaseRemotePanel
      // 
      this.Controls.Add(this.remoteListView);
      this.Controls.Add(this.remoteSplitter);
      this.Controls.Add(this.remoteTreeView);
      this.Name = "BcaseRemotePanel";
      this.Size = new System.Drawing.Size(292, 266);
      this.ResumeLayout(false);
    }
    #endregion

    private void MnuUpClick(object sender, System.EventArgs e)
    {  
    }
  
    private void MnuItemViewDescriptionClick(object sender, System.EventArgs e)
    {
    }

    private void MnuDeleteItemClick(object sender, System.EventArgs e)
    {
    }

    private void MnuRefreshRemoteClick(object sender, System.EventArgs e)
    {
    }

    private void MnuAttachClick(object sender, System.EventArgs e)
    {
    }

    private void ContextMenu1Popup(object sender, System.EventArgs e)
    {
    }

    private void MnuNewFolderClick(object sender, System.EventArgs e)
    {
    }

    private void MnuRenameItemClick(object sender, System.EventArgs e)
    {
    }

    private void MnuPreferencesClick(object sender, System.EventArgs e)
    {
    }

    private void MnuEditDescriptionClick(object sender, System.EventArgs e)
    {
     
    }
  }

 public class BCTreeView : TreeView
  {

    public BCTreeView()
    {
    }

    
    public void UpdateTree()
    {
    }
}

  /// <summary>
  /// A remote file or folder node, linked upward through Parent and downward through SubItems.
  /// </summary>
  public class BCaseItem
  {
    public BCaseItem Parent=null;
    public ArrayList SubItems=new ArrayList();

    //bcase id of this item
    public string id;
    public string name; 
    public string desc;
    public long size;
    public string modDate;
    public BCItemType type;
    public BCaseListItem ListItem;
    private BCaseTreeItem treeItem;

    public string Owner;

    public AccessPermissions Perms = AccessPermissions.ReadWrite;

    /// <summary>
    /// Only items whose id is "0", such as those from GenerateRoot, count as root.
    /// </summary>
    public bool IsRoot
    {
      get
      {
        return id.Equals("0");
      }
    }

    public bool IsFolder
    {
      get
      {
        return type == BCItemType.BCFolderType;
      }
    }

    /// <summary>
    /// Files always return null here, whatever treeItem holds.
    /// </summary>
    public BCaseTreeItem TreeItem
    {
      get
      {
        if (this.type == BCItemType.BCFileType)
          return null;
        
        return this.treeItem;
      }
    }

    /// <summary>
    /// Compares the connection's username to Owner with string Equals, so case must match exactly.
    /// </summary>
    public bool IsMine {
      get
      {
        return Connection.username.Equals(Owner);
      } 
    }

    /// <summary>
    /// True for both NoPermission and ReadOnly, meaning anything except ReadWrite.
    /// </summary>
    public bool ReadOnly 
    {
      get
      {
        return ! (Perms == AccessPermissions.ReadWrite);
      }
    }

    public BCaseItem(string id, string name, BCItemType itemType, string modDate, string size, string desc, string owner)
      {
         this.id = id;
         this.name = name;
         this.type = itemType;
         this.modDate = modDate;
         this.desc = desc;

         // A null size string gives 0, which is how GenerateRoot gets a zero-sized root. Otherwise
         // the string goes through SF_utils.HexToLong.
         if (size == null)
         {
           this.size = 0;
         }
         else
         {
           this.size = SF_utils.HexToLong(size);
         }

        this.Owner = owner;
      }

    
    /// <summary>
    /// A null or empty user yields null. Otherwise the result is a folder with id "0" that is named
    /// after and owned by that user.
    /// </summary>
    public static BCaseItem GenerateRoot(string user)
    {
      if (user==null || user.Equals(String.Empty))
        return null;

      return new BCaseItem("0", user, BCItemType.BCFolderType, "", null, "", user);
    }

  }


  public class UsersBcaseRoots
  {
    Hashtable allRoots;

    public UsersBcaseRoots()
    {
      allRoots = new Hashtable();
    }

    public void Clear()
    {
      allRoots.Clear();
    }

    public BCaseItem GetUserRoot(string user)
    {

      // Roots are created on first request. An empty user name stores a null entry, and because
      // the key then exists, later calls keep returning null.
      if (! allRoots.ContainsKey(user))
        allRoots[user] = BCaseItem.GenerateRoot(user);
      
      return (BCaseItem) allRoots[user];
    }

    public string[] GetUsers()
    {
      // The array holds the cached users and the current user, cached or not. The current user
      // always fills slot 0 and the rest follow in hashtable order, which is unspecified.
      int numKeys=allRoots.Keys.Count;
      // Example: with alice and bob cached and current user carol, the array has 3 slots, holding
      // carol, then alice and bob. If the current user is alice instead, it has 2 slots: alice,
      // bob.
      if (! allRoots.ContainsKey(Connection.username))
        numKeys++;
      string[] usernames=new string[numKeys];
      usernames[0]=Connection.username;

      int index=1;
      foreach (string user in allRoots.Keys)
      {
        if (! user.Equals(Connection.username))
          usernames[index++]=user;       //rest of usernames
      }

      return usernames;
    }

    /// <summary>
    /// Removing a user who is not cached does nothing. Any exception from Remove is swallowed.
    /// </summary>
    public void RemoveUser(string user)
    {
      try
      {
        allRoots.Remove(user);
      }
      catch
      {
      }
    }

  }



  public enum BCItemType
  {
    BCFolderType=0,
    BCFileType=1,
  }

  public enum AccessPermissions
  {
    NoPermission=0,
    ReadOnly=1,
    ReadWrite=2
  }

#endregion
}
