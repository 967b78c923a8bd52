/*
 * Builds the built-in U.S. English phrase table in memory, with no file, keyed by the Texts name
 * strings; BuildToFile can save it in the layout that the loading LanguageConfig constructor reads
 * back.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Web;

namespace elritor
{
    public class Languages
    {
        public Languages()
        {

        }
        /// <summary>
        /// Each call returns a new LanguageConfig, so changes to one result do not affect later
        /// calls.
        /// </summary>
        public LanguageConfig CreateDefaultLanguage()
        {
            LanguageConfig lc = new LanguageConfig();

            lc.LangName = "English U.S.";
            // Each Texts value is only a lookup name; the indexer stores it upper-cased, so code
            // reading these phrases must use the same Texts field or a string equal to it ignoring
            // case.
            lc[Texts.SignInButton] = "Sign In";
            lc[Texts.UsernameLabel] = "Username:";
            lc[Texts.PasswordLabel] = "Password:";
            lc[Texts.OnlineHelpLink] = "Online Help";
            lc[Texts.TypeTextLabel] = "Type Text Here:";
            lc[Texts.SignUpLink] = "New User? Sign Up!";
            lc[Texts.HumanVerifyLabel] = "There were too many login failures on this IP, so to keep your account safe, please type the text you see in this image in the text box below (Note that this text is case sensitive):";
            lc[Texts.CopyrightLabel] = "Copyright 2005 SolraRio Ltd. All Rights Reserved.";
            lc[Texts.MenuActions] = "Actions";
            lc[Texts.MenuActionsDelete] = "Delete";
            lc[Texts.MenuActionsSelectAll] = "Select All";
            lc[Texts.MenuActionsDownload] = "Download";
            lc[Texts.MenuActionsUpload] = "Upload";
            // The ampersand is the Windows Forms menu mnemonic marker, giving the letter after it
            // an Alt-key shortcut.
            lc[Texts.MenuFile] = "&File";
            lc[Texts.MenuFileSignOut] = "Sign Out";
            lc[Texts.MenuFileExit] = "Exit";
            lc[Texts.MenuSharing] = "&Sharing";
            lc[Texts.MenuSharingConnectAlbum] = "Connect to Another Album";
            lc[Texts.MenuSharingShareAlbum] = "Share Current Album Contents";
            lc[Texts.MenuAccount] = "Account";
            lc[Texts.MenuAccountUpgrade] = "Upgrade Your Account";
            lc[Texts.MenuAccountUserInfo] = "User Information";
            lc[Texts.MenuAccountAccPrefs] = "Account Preferences";
            lc[Texts.MenuAccountSymPrefs] = "Symphony Preferences";
            lc[Texts.MenuHelp] = "&Help";
            lc[Texts.MenuHelpOnline] = "Online Help";
            lc[Texts.MenuHelpEula] = "Read End User License Agreement";
            lc[Texts.MenuHelpAbout] = "About...";
            lc[Texts.HeaderAlbumTitle] = "Title";

            return lc;

        }
    }
}
