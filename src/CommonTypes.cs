using System;
using System.Windows.Forms;


namespace elritor
{
  #region Delegates

  /// <summary>
  /// Generic update event handler.
  /// </summary>
  public delegate void UpdateEventHandler(object sender, UpdateEventArgs e);
  /// <summary>
  /// Event handler to indicate that the quota of an <see cref="IConnection"/> instance has been updated.
  /// </summary>
  public delegate void QuotaUpdatedEventHandler(object sender, EventArgs e);
  /// <summary>
  /// Generic event handler to indicate a close event.
  /// </summary>
  public delegate void StreamClosedEventHandler(object sender, ConnectionEventArgs e);
  /// <summary>
  /// Event handler to indicate that an album user has been selected.
  /// </summary>
  public delegate void AlbumUserSelectedEventHandler(object sender, AlbumUserEventArgs e);
  /// <summary>
  /// Event handler to indicate that an album page has been selected.
  /// </summary>
  public delegate void PageSelectedEventHandler(object sender, AlbumPopupEventArgs e);
  /// <summary>
  /// Event handler to indicate that a node has changed location.
  /// </summary>
  public delegate void FolderChangedEventHandler(object sender, FolderChangedEventArgs e);
  /// <summary>
  /// Event handler to indicate that a monitor has been updated.
  /// </summary>
  public delegate void MonitorUpdatedEventHandler(object sender, EventArgs e);

  #endregion

  /// <summary>
  /// Interface for objects describing transfer statuses.
  /// </summary>
  public interface ITransferStatusNamer
  {
    /// <summary>
    /// Gives the display text for one transfer status.
    /// </summary>
    string GetName(TransferStatus stat);
  }

  /// <summary>
  /// Connection status types.
  /// </summary>
  public enum ConnectionStatusTypes
  {
    /// <summary>
    /// Explicit values pin each status to a fixed integer. Renumbering changes the meaning of any
    /// integer already stored or exchanged.
    /// </summary>
    StatusOK=0,
    StatusOldVersion=1,
    StatusBadEncoding=2,
    StatusTimeout=3,
    StatusLoggedOut=4,
    StatusMaxLogins=5,
    StatusConnectionFailure=6,
    StatusFailure=7,
    StatusBadUserPassword=8,
    StatusNotAuthorized=9,
    StatusFatalError=10,
    StatusIPChanged=11,
    StatusRetry=12,
    StatusAlbumError=13,
    StatusHumanOTAMissing=14,
    StatusHumanOTAError=15
  }

  /// <summary>
  /// Transfer status types.
  /// </summary>
  public enum TransferStatus
  {
    /// <summary>
    /// Completed is 0, so an unassigned TransferStatus reads as Completed, not Waiting.
    /// </summary>
    Completed=0,
    Cancelled=1,
    Progressing=2,
    Starting=3,
    Ending=4,
    Waiting=5,
    Failed=6
  }

    /// <summary>
    /// No explicit values here, so declaration order sets the integers: ModeSignIn is 0 and
    /// ModeActive is 1.
    /// </summary>
    public enum MainFormMode
    {
        ModeSignIn,
        ModeActive
    }

    /// <summary>
    /// Values follow declaration order, starting with Cancel at 0, so an unset response means
    /// Cancel.
    /// </summary>
    public enum BCaseOverwriteResponse
    {
        Cancel,
        Overwrite,
        Rename,
        OverwriteAll
    }

    public enum AlbumPhotoSize
    {
        Normal,
        Medium,
        Small
    }

   public enum ProgressAction
    {
        Download,
        Upload
    }
   public enum BCaseUpdateType
    {
        UpdateItem,
        UpdateTree
    }

   public enum MenuAction
    {
        /// <summary>
        /// Explicit values fix each action's integer. Reordering the members leaves them unchanged.
        /// </summary>
        Delete=0,
        Copy=1,
        Cut=2,
        Paste=3,
        SelectAll=4,
        Download=5,
        Upload=6
    }   

    public enum PhotoRotation
    {
        Rotate90,
        Rotate180,
        Rotate270
    }

  public enum LocalItemType
  {
    /// <summary>
    /// LocalSystemFolderType is 0 and is the default for an unassigned field.
    /// </summary>
    LocalSystemFolderType=0,
    LocalFolderType=1,
    LocalFileType=2,
    /// <summary>
    /// The ".." entry that leads to the parent folder.
    /// </summary>
    LocalParentFolderType=3,
    /// <summary>
    /// A file-system root.
    /// </summary>
    LocalVolumeType=4
  }

  public enum TransferType
  {
    Briefcase=0,
    Album=1
  }

  public enum ContentType
  {
    MultiPart=0,
    WWWForm=1
  }


}
