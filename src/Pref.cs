/*
 * Keeps application preferences as strings in one key-value table, and Reset fills it with
 * defaults when the object is constructed. Typed setters convert ints and bools to strings, and
 * typed getters parse them back, falling back to 0, false or "" when that fails. GetAllPref writes
 * the whole table out as one URL-encoded string.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Web;

namespace elritor
{
    public class Pref
    {	
        /// <summary>
        /// Maps PrefStrings keys to string values; every setter stores a string, so the getters'
        /// string casts hold.
        /// </summary>
        private Hashtable prefTable;

        public Pref()
        {
            prefTable = new Hashtable();
            // Without this call a new instance would be empty and every getter would return its
            // fallback.
            Reset();
        }

        public void Reset()
        {
            // Clearing first drops keys outside the default set.
            prefTable.Clear();
            SetInt(PrefStrings.BCaseDefaultRemoteView, (int)Constants.ElriTorViewTypes.VirtFolderViewLarge);
            SetInt(PrefStrings.BCaseDefaultLocalView, (int)Constants.ElriTorViewTypes.VirtFolderViewLarge);
            SetInt(PrefStrings.DefaultUploadFolderId, 0);
            SetString(PrefStrings.DefaultUploadFolderTxt, "");
            SetString(PrefStrings.DefaultDownloadFolderPath, Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            SetString(PrefStrings.DefaultDownloadFolderTxt, "Desktop");
            SetInt(PrefStrings.BCaseRemoteTreeWidth, 144);
            SetInt(PrefStrings.BCaseRemoteListWidth, 144);
            SetInt(PrefStrings.BCaseLocalTreeWidth, 144);
            SetInt(PrefStrings.BCaseLocalListWidth, 131);
            SetBool(PrefStrings.MaxWindowState, false);
            SetBool(PrefStrings.StartMinimized, false);    
            SetBool(PrefStrings.NotifyTransfer, true);
            SetString(PrefStrings.PopupOnNewMail, "always");
            SetInt(PrefStrings.XSize, 750);
            SetInt(PrefStrings.YSize, 500);
            SetInt(PrefStrings.PopupAutoClose, 7);
            SetString(PrefStrings.DefaultTab,"General");
            SetBool(PrefStrings.PopupOnJunk, true);
            SetBool(PrefStrings.LinksInNewWindow, false);
            SetInt(PrefStrings.TimeoutRequests, 20);
   

            // Centers the default window using the XSize just stored, so it must run after XSize
            // and YSize are set; e.g. a track width of 1936 gives (1936 - 750) / 2 = 593.
            int xloc = (SystemInformation.MaxWindowTrackSize.Width - GetInt(PrefStrings.XSize))/2;
            SetInt(PrefStrings.XLocation, xloc);
            int yloc = (SystemInformation.MaxWindowTrackSize.Height - GetInt(PrefStrings.YSize))/2;
            SetInt(PrefStrings.YLocation, yloc);
            SetInt(PrefStrings.AlbumContainersHeight,180);
            SetInt(PrefStrings.AlbumListWidth,320);
            SetInt(PrefStrings.AlbumSlideShowDelay,7);
        }
        
        public int GetInt(string prefKey)
        {
            try
            {
                // A missing key casts to null, which Convert.ToInt32 turns into 0; a non-numeric
                // string throws and is caught.
                return Convert.ToInt32((string)prefTable[prefKey]);
            }
            catch 
            {
                return 0;
            }
        }

        public bool GetBool(string prefKey)
        {
            try
            {
                string prefVal = (string)prefTable[prefKey];
                
                // Matches the lowercase "true" that SetBool writes; a missing key makes ToLower
                // throw, which yields false.
                if(prefVal.ToLower().Equals("true"))
                    return true;
                else
                    return false;
            } //end of try
            catch 
            {
                return false;
            } 
        }


        public string GetString(string prefKey)
        {
            try
            {
                // A missing key returns null, not "", because the Hashtable indexer does not
                // throw.
                return (string)prefTable[prefKey];
            }
            catch
            {
                return "";
            }
            //end of catch
        }

        public void SetInt(string prefKey, int val)
        {  
            prefTable[prefKey] = val.ToString();
        }

        public void SetBool(string prefKey, bool val)
        {
            prefTable[prefKey] = val.ToString().ToLower();
        }
        
        public void SetString(string prefKey, string val)
        {
            // A null value is ignored, so any earlier value stays.
            if(val != null)
                prefTable[prefKey] = val;
        }

        public string GetAllPref()
        {
            string allPref = null;

            IDictionaryEnumerator myEnumerator = prefTable.GetEnumerator();

            while (myEnumerator.MoveNext())
            {
                // Appends "&key=value"; since allPref starts null, which Format renders as empty,
                // the result begins with "&", e.g. "&xSize=750&ySize=500". Pair order follows
                // Hashtable enumeration, and an empty table returns null.
                allPref = String.Format("{0}&{1}={2}", allPref, HttpUtility.UrlEncode(myEnumerator.Key.ToString()), HttpUtility.UrlEncode(myEnumerator.Value.ToString()));
            }
            
            return allPref;
        }

        public void Clear()
        {
            // Unlike Reset, restores no defaults.
            prefTable.Clear();
        }
    }
}
