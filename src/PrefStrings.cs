/*
 * Supplies the fixed key strings under which Pref stores each setting, one read-only static
 * property per setting, so callers name keys through these properties instead of literals. Each
 * value is also the name that Pref.GetAllPref writes after URL encoding.
 */
namespace elritor
{
    public class PrefStrings
    {
        public static string BCaseDefaultRemoteView
        {
            // Pref's table compares keys by exact, case-sensitive string equality, so changing a
            // returned string orphans any value stored under the old one.
            get { return "defaultRemoteView"; }
        }

        public static string BCaseDefaultLocalView
        {
            get { return "defaultLocalView"; }
        }

        public static string DefaultUploadFolderId
        {
            get { return "defaultUploadFolderId"; }
        }

        public static string DefaultUploadFolderTxt
        {
            get { return "defaultUploadFolderTxt"; }
        }

        public static string DefaultDownloadFolderPath
        {
            // Pref.Reset defaults this to the user's desktop folder path, with "Desktop" stored
            // under DefaultDownloadFolderTxt as its display text.
            get { return "defaultDownloadFolderPath"; }
        }
        public static string DefaultDownloadFolderTxt
        {
            get { return "defaultDownloadFolderTxt"; }
        }
        public static string BCaseRemoteTreeWidth
        {
            get { return "remoteTreeWidth"; }
        }

        public static string BCaseRemoteListWidth
        {
            get { return "remoteListWidth"; }
        }

        public static string MaxWindowState
        {
            // Read through Pref.GetBool, so the stored value is "true" or "false".
            get { return "maxWindowState"; }
        }

        public static string BCaseLocalTreeWidth
        {
            get { return "localTreeWidth"; }
        }

        public static string BCaseLocalListWidth
        {
            get { return "localListWidth"; }
        }

        public static string StartMinimized
        {
            get { return "startMinimized"; }
        }

        public static string NotifyTransfer
        {
            get { return "notifyTransfer"; }
        }

        public static string PopupOnNewMail
        {
            get { return "popupOnNewMail"; }
        }

        public static string XSize
        {
            // XSize and YSize also feed the centered XLocation and YLocation that Pref.Reset
            // computes.
            get { return "xSize"; }
        }

        public static string YSize
        {
            get { return "ySize"; }
        }
        public static string PopupAutoClose
        {
            get { return "popupAutoClose"; }
        }

        public static string DefaultTab
        {
            get { return "defaultTab"; }
        }

        public static string PopupOnJunk
        {
            get { return "popupOnJunk"; }
        }

        public static string LinksInNewWindow
        {
            // Unlike the other keys this one starts with a capital letter; because lookups are
            // case-sensitive, it must be spelled exactly this way.
            get { return "LinksInNewWindow"; }
        }

        public static string TimeoutRequests
        {
            get { return "timeoutRequests"; }
        }

        public static string XLocation
        {
            get { return "xLocation"; }
        }

        public static string YLocation
        {
            get { return "yLocation"; }
        }
        //FOR ALBUM VIEW
        public static string AlbumContainersHeight
        {
            // Pref.Reset defaults the three album keys to 180, 320 and 7.
            get { return "albumContainersHeight"; }
        }
        public static string AlbumListWidth
        {
            get { return "albumListWidth"; }
        }
        public static string AlbumSlideShowDelay
        {
            get { return "albumSlideShowDelay"; }
        }
    }
}
