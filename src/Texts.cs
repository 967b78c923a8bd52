/*
 * Names every translatable UI phrase with a string that serves as its key in LanguageConfig.
 */
using System;
using System.Windows.Forms;
using System.Web;

namespace elritor
{
    public class Texts
    {
        /// <summary>
        /// These values are stored upper-cased as keys and written as Name in language files, so
        /// changing one stops existing files and the default table from matching it, and two values
        /// that differ only in letter case would share one entry. The fields are static but not
        /// readonly, so any code can reassign them.
        /// </summary>
        public static string
            SignInButton = "Sign in button",
            UsernameLabel = "User name label",
            PasswordLabel = "Password label",
            OnlineHelpLink = "Online help link",
            TypeTextLabel = "Type text label",
            SignUpLink = "Sign up link",
            HumanVerifyLabel = "Human verify label",
            CopyrightLabel = "Copyright label",
            MenuFile = "menu file",
            MenuFileSignOut = "menu file -> Sign out",
            MenuFileExit = "menu file -> exit",
            MenuActions = "menu actions",
            MenuActionsDelete = "menu actions -> delete",
            MenuActionsSelectAll = "menu actions -> select all",
            MenuActionsUpload = "menu actions -> upload",
            MenuActionsDownload = "menu actions -> download",
            MenuSharing = "menu sharing",
            MenuSharingConnectAlbum = "menu sharing -> connect album",
            MenuSharingShareAlbum = "menu sharing -> share album",
            MenuAccount = "menu account",
            MenuAccountUpgrade = "menu account -> upgrade",
            MenuAccountUserInfo = "menu account -> user info",
            MenuAccountAccPrefs = "menu account -> account prefs",
            MenuAccountSymPrefs = "menu account -> symphony prefs",
            MenuHelp = "menu help",
            MenuHelpOnline = "menu help -> online help",
            MenuHelpEula = "menu help -> eula",
            MenuHelpAbout = "menu help -> about",
            HeaderAlbumTitle = "header album title"
            ;

    }
}
