/*
 * Holds program-wide objects and forms in static fields. Each is created on first access through
 * its property and reused afterwards, so every part of the program shares one connection,
 * preference store, main form and so on. Main checks for a newer version and for a working
 * connection before running the main form, and it hooks an idle handler that re-enables windows
 * after modal dialogs. The other static methods are shared user flows: downloading the new
 * version, quota and overwrite checks that prompt the user, sign-in with its branches for session
 * limits and OTA codes, and button handlers that open web pages carrying the session id.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace elritor
{
	/// <summary>
	/// This class provides easy access to each of the program's components and to major functions.
	/// 
	/// The static properties provide references to components such as the main form, 
	/// the connection, pref objects, etc' (commonly used by other parts of the program).
	/// 
	/// Static methods provide often performed functions such as login to the server.
	/// 
	/// The Main method is the class' main method.
	/// </summary>
	public class SymphonyMain
	{
		/// <summary>
		/// Backing fields for the lazy properties below; null means not created yet. Some methods
		/// here read a field directly instead of its property, which skips creation. Exit reads
		/// photoViewer, so a viewer is never built just to shut down. SignIn reads mainForm and
		/// symCon, so both must already exist when it runs.
		/// </summary>
		private static SymphonyConnection symCon = null;
		private static AlbumFunctions albumFuncs = null;
		private static MimeTypes mimeTypes = null;
		private static QuotaInfo quota = null;
		private static MonitorInfo monitor = null;
		private static MonitorThread monitorThread = null;
		private static Pref prefs = null;
		private static MainForm mainForm = null;
		private static AboutForm aboutForm = null; 
		private static PhotoViewer photoViewer = null;
		private static AgreementForm agreementForm = null;		
		private static RegistForm registForm = null;
		private static InputForm inputForm = null;
		private static PopupForm popupForm = null;
		private static EULAForm eulaForm = null;
		private static DebugWindow debugWindow = null;
		private static ProgressForm progressForm = null;
		private static TransferForm transferForm = null;
		private static PrefForm prefForm = null;
		private static StringList stringList = null;
		private static TransferThreads transferThreads = null;
		private static AlbumThumbnailsThread thumbThread = null;
		private static UsersAlbums usersAlbums = null;
		private static RemoteImageLists remoteImages = null;
		private static PhotoDetailsViewer photoDetailsViewer = null;
		private static PhotoSlideShow photoSlideShow = null;
		private static BCFolderPrefFrm bcFolderPrefForm = null;
		private static AlbumPermissionsForm albumPermissionsForm = null;

		/// <summary>
		/// Whether proxies are used for connecting to the server
		/// </summary>
		public static bool UseProxies = false;
		/// <summary>
		/// Proxy for HTTP connections
		/// </summary>
		public static WebProxy HttpProxy = null;
		/// <summary>
		/// Proxy for SSL connections
		/// </summary>
		public static WebProxy SslProxy = null;

		/// <summary>
		/// The SymphonyConnection to use for accessing the albums
		/// </summary>
		public static SymphonyConnection Connection
		{
			get 
			{
				// Every property below follows this pattern: create the object on the first get
				// and return the same instance afterwards. Only RebuildPrefForm and the direct
				// assignment in Main replace a stored instance.
				if (symCon == null)
				{
					symCon = new elritor.SymphonyConnection();
				}
				return symCon;
			}
		}
		/// <summary>
		/// The AlbumFunctions object to use for on-line album functions
		/// </summary>
		public static AlbumFunctions AlbumFunctions
		{
			get 
			{
				if (albumFuncs == null)
				{
					albumFuncs = new AlbumFunctions();
				}
				return albumFuncs;
			}
		}

		/// <summary>
		/// The MimeTypes object to use for knowing the mime type of an item
		/// </summary>
		public static MimeTypes MimeTypes
		{
			get 
			{
				if (mimeTypes == null)
				{
					mimeTypes = new MimeTypes();
				}
				return mimeTypes;
			}
		}

		/// <summary>
		/// The QuotaInfo object to use for accessing information about the account's quota
		/// </summary>
		public static QuotaInfo Quota
		{
			get 
			{
				if (quota == null)
				{
					quota = new QuotaInfo();
				}
				return quota;
			}
		}

		/// <summary>
		/// The MonitorInfo object to use for monitoring sign-in information
		/// </summary>
		public static MonitorInfo Monitor
		{
			get 
			{
				if (monitor == null)
				{
					monitor = new MonitorInfo();
				}
				return monitor;
			}
		}

		/// <summary>
		/// The MonitorThread object to use for accessing relevant information about the monitoring thread
		/// </summary>
		public static MonitorThread MonitorThread
		{
			get 
			{
				if (monitorThread == null)
				{
					monitorThread = new MonitorThread();
				}
				return monitorThread;
			}
		}

		/// <summary>
		/// The preferences object
		/// </summary>
		public static Pref Prefs
		{
			get 
			{
				if (prefs == null)
				{
					prefs = new Pref();
				}
				return prefs;
			}
		}

		/// <summary>
		/// MainForm singleton
		/// </summary>
		public static MainForm MainForm
		{
			get 
			{
				if (mainForm == null)
				{
					mainForm = new MainForm();
				}
				return mainForm;
			}
		}

		/// <summary>
		/// AboutForm singleton
		/// </summary>
		public static AboutForm AboutForm
		{
			get 
			{
				if (aboutForm == null)
				{
					aboutForm = new AboutForm();
				}
				return aboutForm;
			}
		}

		/// <summary>
		/// PhotoViewer singleton
		/// </summary>
		public static PhotoViewer PhotoViewer
		{
			get 
			{
				if (photoViewer == null)
				{
					photoViewer = new PhotoViewer();
				}
				return photoViewer;
			}
		}
		/// <summary>
		/// AgreementForm singleton
		/// </summary>
		public static AgreementForm AgreementForm
		{
			get 
			{
				if (agreementForm == null)
				{
					agreementForm = new AgreementForm();
				}
				return agreementForm;
			}
		}

		/// <summary>
		/// RegistForm singleton
		/// </summary>
		public static RegistForm RegistForm
		{
			get 
			{
				if (registForm == null)
				{
					registForm = new RegistForm();
				}
				return registForm;
			}
		}

		/// <summary>
		/// InputForm singleton
		/// </summary>
		public static InputForm InputForm
		{
			get 
			{
				if (inputForm == null)
				{
					inputForm = new InputForm();
				}
				return inputForm;
			}
		}

		/// <summary>
		/// PopupForm singleton
		/// </summary>
		public static PopupForm PopupForm
		{
			get 
			{
				if (popupForm == null)
				{
					popupForm = new PopupForm();
				}
				return popupForm;
			}
		}

		/// <summary>
		/// EULAForm singleton
		/// </summary>
		public static EULAForm EULAForm
		{
			get 
			{
				if (eulaForm == null)
				{
					eulaForm = new EULAForm();
				}
				return eulaForm;
			}
		}

		/// <summary>
		/// DebugWindow singleton
		/// </summary>
		public static DebugWindow DebugWindow
		{
			get 
			{
				if (debugWindow == null)
				{
					debugWindow = new DebugWindow();
				}
				return debugWindow;
			}
		}

		/// <summary>
		/// ProgressForm singleton
		/// </summary>
		public static ProgressForm ProgressForm
		{
			get 
			{
				if (progressForm == null)
				{
					progressForm = new ProgressForm();
				}
				return progressForm;
			}
		}

		/// <summary>
		/// TransferForm singleton
		/// </summary>
		public static TransferForm TransferForm
		{
			get 
			{
				if (transferForm == null)
				{
					transferForm = new TransferForm();
				}
				return transferForm;
			}
		}

		/// <summary>
		/// PrefForm singleton
		/// </summary>
		public static PrefForm PrefForm
		{
			get 
			{
				if (prefForm == null)
				{
					prefForm = new PrefForm();
				}
				return prefForm;
			}
		}

		/// <summary>
		/// StringList singleton
		/// </summary>
		public static StringList StringList
		{
			get 
			{
				if (stringList == null)
				{
					stringList = new StringList();
				}
				return stringList;
			}
		}

		/// <summary>
		/// TransferThreads singleton
		/// </summary>
		public static TransferThreads TransferThreads
		{
			get 
			{
				if (transferThreads == null)
				{
					transferThreads = new TransferThreads();
				}
				return transferThreads;
			}
		}

		/// <summary>
		/// AlbumThumbnailsThread singleton
		/// </summary>
		public static AlbumThumbnailsThread AlbumThumbnailsThread
		{
			get 
			{
				if (thumbThread == null)
				{
					thumbThread = new AlbumThumbnailsThread();
				}
				return thumbThread;
			}
		}

		/// <summary>
		/// A list that contains mirrors of all the users' albums
		/// </summary>
		public static ArrayList AlbumsList
		{
			// Goes through UserAlbums, so reading AlbumsList creates the UsersAlbums object if
			// needed.
			get {return UserAlbums.MyAlbums;}
		}

		/// <summary>
		/// UserAlbums object
		/// </summary>
		public static UsersAlbums UserAlbums
		{
			get 
			{
				if (usersAlbums == null)
				{
					usersAlbums = new UsersAlbums();
				}
				return usersAlbums;
			}
		}

		/// <summary>
		/// RemoteImages object
		/// </summary>
		public static RemoteImageLists RemoteImages
		{
			get 
			{
				if (remoteImages == null)
				{
					// Reads the image lists from the MainForm property, so the first access here
					// also creates the main form if it does not exist yet.
					remoteImages = new RemoteImageLists(MainForm.remoteSmallIconsList, MainForm.remoteLargeIconsList);
				}
				return remoteImages;
			}
		}

		/// <summary>
		/// PhotoDetailsViewer object
		/// </summary>
		public static PhotoDetailsViewer PhotoDetailsViewer
		{
			get 
			{
				if (photoDetailsViewer == null)
				{
					photoDetailsViewer = new PhotoDetailsViewer();
				}
				return photoDetailsViewer;
			}
		}
		/// <summary>
		/// PhotoSlideShow object
		/// </summary>
		public static PhotoSlideShow PhotoSlideShow
		{
			get 
			{
				if (photoSlideShow == null)
				{
					photoSlideShow = new PhotoSlideShow();
				}
				return photoSlideShow;
			}
		}
		/// <summary>
		/// BCFolderPrefForm singleton
		/// </summary>
		public static BCFolderPrefFrm BCFolderPref
		{
			get 
			{
				if (bcFolderPrefForm == null)
				{
					bcFolderPrefForm = new BCFolderPrefFrm();
				}
				return bcFolderPrefForm;
			}
		}

		/// <summary>
		/// AlbumPermissionsForm singleton
		/// </summary>
		public static AlbumPermissionsForm AlbumPermissionsForm
		{
			get 
			{
				if (albumPermissionsForm == null)
				{
					albumPermissionsForm = new AlbumPermissionsForm();
				}
				return albumPermissionsForm;
			}
		}

		/// <summary>
		/// Rebuilds the preferences window. Some languages change on the fly (hebrew/english),
		/// but some don't take effect until the program is restarted. Calling this method
		/// will reload the preferences
		/// </summary>
		public static void RebuildPrefForm()
		{
			// Replaces the stored instance unconditionally. Code that still holds the previous
			// PrefForm keeps the old window, while the next PrefForm get returns the new one.
			prefForm = new PrefForm();
		}

		// main for testing to test response for not logged-in user
		[STAThread]
		public static void Main1()
		{
			// Only a method named Main is the entry point, so Main1 and Main2 run only when chosen
			// explicitly. Each turns debugging on and runs a single test form.
			DebugWindow.DebugOn();
			Application.Run(new AlbumTest());
		}

		// main for testing to test permissions form
		[STAThread]
		public static void Main2()
		{
			DebugWindow.DebugOn();
			Application.Run(new AlbumPermissionsForm());
		}

		/// <summary>
		/// The application's entry point. This is where frames are initialized and 
		/// program execution begins.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			try
			{
				//Automatically update if a newer version is available
				bool show = true;
				// The loop runs again only when the Retry answer below sets show back to true.
				// Every other path leaves it false or returns.
				while (show)
				{
					// Reset first, so that a pass which neither returns nor asks for Retry ends
					// the loop.
					show = false;
					DialogResult res;
					// check for a newer version
					if (SymphonyConnection.NewerVersionExists())
					{
						String text = "A new version of Symphony is available!\nDo you want to download it now (Recomended)?\nPlease note that older versions might not work properly.";
						res = MessageBox.Show(text, "Symphony Update", MessageBoxButtons.YesNo,MessageBoxIcon.Information);
						// Return ends the program only when the user agreed and the download
						// completed. DownloadNewVersion returns false on cancel or on a refused
						// overwrite.
						if ((res == DialogResult.Yes) && DownloadNewVersion())
						{
							return;
						} 
						else
						{ // user declined or cancelled the update, go on with this version
							// continue jumps to the loop test with show already false. The loop
							// therefore ends, and the program starts with this version without
							// checking ConnectionAlive.
							continue;
						}
					} 
					else
					{ 
						// No newer version available.
						if (!SymphonyConnection.ConnectionAlive)
						{
							String text = "Symphony could not connect to server.\n" +
								"It is possible your internet connection is down.\n" +
								"It is also possible that you have a firewall which blocks the" +
								" internet connection for Symphony.\n" +
								"What do you want to do?";
							res = MessageBox.Show(text, "Connection problem", MessageBoxButtons.RetryCancel,MessageBoxIcon.Stop);
							if (res == DialogResult.Cancel)
							{
								return;
							}
							// On Retry, the next pass checks for a newer version again before it
							// tests the connection once more.
							show = true;
						}
					}
				} // while (show)


				// Replaces any MimeTypes created lazily during the checks above with a fresh
				// instance.
				mimeTypes = new elritor.MimeTypes();
				// Registered before Application.Run, so it is in place for every idle event of the
				// main message loop.
				Application.Idle += new EventHandler(EnableFormsAfterModal);
				Application.Run(MainForm);
			}
			catch (Exception e)
			{
				// Any exception that escapes the startup checks or the message loop ends up here.
				// The details go to the debug window, and Main then returns.
				DebugWindow.AddDebug(e);
				DebugWindow.SelectLast();
				MessageBox.Show("Unknown error has occured. Please contact symphony@provider.example");
			}
		}

		/// <summary>
		/// Under Mono a modal dialog that ends by hiding itself leaves the windows under it
		/// disabled: the dialog it was opened from, or else all windows, are enabled again.
		/// </summary>
		private static void EnableFormsAfterModal(object sender, EventArgs e)
		{
			// The scan keeps the last visible modal form that is disabled. If any visible modal
			// form is still enabled, nothing is stuck and the handler returns at once.
			Form dialog = null;
			foreach (Form form in Application.OpenForms)
			{
				if (form.Modal && form.Visible)
				{
					if (form.Enabled)
					{
						return;
					}
					dialog = form;
				}
			}
			// Only the stuck dialog is enabled, so the windows beneath it stay blocked while it is
			// still open.
			if (dialog != null)
			{
				dialog.Enabled = true;
				return;
			}
			// No visible modal form exists, so every open form is enabled. For example, if the
			// main form is disabled and its dialog is hidden, the main form becomes usable again.
			// If instead a visible modal dialog is disabled, only that dialog is enabled above.
			foreach (Form form in Application.OpenForms)
			{
				form.Enabled = true;
			}
		}

		/// <summary>
		/// Downloads Symphony's new version. Brings out a dialog to ask where to download to.
		/// </summary>
		/// <returns>false iff user cancelled download</returns>
		public static bool DownloadNewVersion()
		{
			// Each early return of false leaves no new file behind. A cancel during the download
			// deletes the partial file further down.
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.AddExtension=false;
			sfd.FileName="symphony.exe";
			sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			sfd.Title = "Download Symphony's new version";
			// The built-in prompt is off because the existence check below asks its own question.
			sfd.OverwritePrompt = false;
			DialogResult res = sfd.ShowDialog();
			// if user cancelled - return false
			if (res == DialogResult.Cancel) 
			{
				return false;
			}

			// get user's selected file
			String toFile = sfd.FileName;
			
			// check if file exists.
			if (File.Exists(toFile))
			{
				String text = "There's already a file with this name.\nDo you want to overwrite?";
				res = MessageBox.Show(text, "Overwrite confirmation", MessageBoxButtons.YesNo,MessageBoxIcon.Warning);
				// if user doesn't want to overwrite - return
				if (res == DialogResult.No) 
				{
					return false;
				}
			}

			// get the symphony download information from server
			SymphonyDownloadInfo sdi = elritor.SymphonyConnection.DownloadSymphony();

			// create a binary-reading stream of the new version
			BinaryReader br = new System.IO.BinaryReader(sdi.DownloadStream);
			// Copy buffer of 4096 bytes. Each pass of the loop writes only the count actually
			// read.
			byte[] readBuffer = new byte[4096];
			int cnt = 0;
			
			// if the destination file already exists, delete it.
			if (File.Exists(toFile))
			{
				// The old file is removed before File.OpenWrite, which opens an existing file
				// without truncating it. Otherwise a longer old file would keep its tail beyond
				// the newly written bytes.
				LocalItem li = new LocalItem(new FileInfo(toFile), -1);
				li.Delete();
			}
			
			// create the new file
			FileStream fs = System.IO.File.OpenWrite(toFile);

			// show progress bar
			ProgressForm pf = new ProgressForm();
			// Uses its own ProgressForm instance, not the shared ProgressForm singleton. Init gets
			// the total size, one item and the download action before the first chunk is reported.
			pf.Activate();
			pf.Init(sdi.FileSize, 1, ProgressAction.Download);
			pf.NextItem("symphony.exe");

			// write new version to disk
			try
			{
				// Read returns 0 at the end of the stream. For example, a 10000-byte file read in
				// full 4096-byte chunks is written as 4096, 4096 and 1808 bytes, and the progress
				// bar receives the same counts.
				while ((cnt = br.Read(readBuffer,0,readBuffer.Length)) > 0)
				{
					// Checked before writing, so a chunk read after the user cancelled is dropped.
					if (pf.isCancelled()) {break;}
					// write to disk
					fs.Write(readBuffer, 0, cnt);
					// update progress bar
					pf.Transfer(cnt);
				}
			}
			finally
			{
				// Runs both on normal completion and on an exception, so the progress form is
				// closed and the streams are released even if reading fails. The exception still
				// propagates to the caller.
				pf.CloseUp();
				// closing the reader closes the response stream, whether read to its end or not
				br.Close();
				// try to close the file stream - if we're stuck just go on. it will be deleted later
				try
				{
					fs.Close();
				} catch {} 
			}
			
			// if user cancelled - erase new file
			if (pf.isCancelled())
			{
				// The partial file is deleted and false is returned, which makes Main continue
				// with the current version.
				LocalItem li = new LocalItem(new FileInfo(toFile), -1);
				li.Delete();
				return false;
			}

			// ask user if he wants to run setup now.
			String text2 = "Do you want to run Symphony setup now?";
			res = MessageBox.Show(text2, "Run setup?", MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			// true is returned whether or not setup is run, since the download itself completed.
			if ((res == DialogResult.Yes)) 
			{
				// run Symphony's Setup
				SF_utils.RunProgram(toFile);
			}
			
			// return true (user didn't cancel)
			return true;
		}

		/// <summary>
		/// Checks if there's enough quota for uploading
		/// </summary>
		/// <param name="name">Name of the item uploaded, or null if don't want to show in message</param>
		/// <param name="uploadSize">Size of uploaded item. If 0, unknown</param>
		/// <param name="isFolder">whether folder. ignored if name is null</param>
		/// <param name="alert">If true, shows alert message</param>
		/// <returns></returns>
		public static bool CheckEnoughQuota(String name, long uploadSize, bool isFolder, bool alert)
		{
			// make sure that we have quota object
			if (quota == null) {return true;}

			// get free quota
			long freequota = SF_utils.StringToSize(quota.FreeQuota);
			
			// check if we have enough free quota (same use as in upload function)
			if (freequota < uploadSize)
			{
				// The check always passes while quota was never created. Otherwise it fails only
				// when the upload is larger than the free quota. For example, a free quota of 1000
				// with an uploadSize of 1500 fails, while an uploadSize of 0 (the unknown case)
				// passes whenever the free quota is not negative.
				if (alert) 
				{
					String text = null;
					// The message names the item only when a name is given. isFolder chooses
					// between the folder and file wording and is otherwise ignored.
					if (name != null)
					{
						if (isFolder) 
						{
							text = 
								String.Format("You don't have enough free space in your account to upload the folder '{0}'.", name);
						} 
						else
						{
							text = 
								String.Format("You don't have enough free space in your account to upload the file '{0}'.", name);
						}
					} 
					else
					{
						text = 
							String.Format("You don't have enough free space in your account for this upload.");
					}
					// The advice sentence is appended to whichever first sentence was chosen.
					text = 
						String.Format("{0}{1}", text, "\nPlease free some space in your account or upgrade your account.");
					MessageBox.Show(
						text, "Not Enough Free Space", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				// false is returned whether or not the alert was shown.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a directory exists in the destination directory. 
		/// If the given directory exists brings out an overwrite box, 
		/// and if the user still doesn't want to overwrite, brings out a dialog
		/// to choose new directory, and modifies the path to be the
		/// chosen directory
		/// </summary>
		/// <param name="path">Path to destination directory. Can be modified if user wants to choose new path</param>
		/// <param name="dirName">Name of the directory to create</param>
		/// <returns>true iff everything is OK (false if user cancels a dialog)</returns>
		public static bool CheckDirectoryOverwrite(ref String path, string dirName)
		{
			// The target is path joined to dirName with a backslash. If no such directory exists,
			// path is left unchanged and true is returned.
			if (Directory.Exists(path+"\\"+dirName))
			{
				String text = 
					String.Format("The directory '{0}' already exists in this directory.\nDo you want to overwrite?", dirName);
				DialogResult res = MessageBox.Show(text, "Overwrite confirmation" ,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Warning);
				// Yes falls through to true with path unchanged, so the caller writes into the
				// existing directory.
				if (res == DialogResult.Cancel) {return false;}
				if (res == DialogResult.No)
				{
					FolderBrowserDialog fbd = new FolderBrowserDialog();
					fbd.SelectedPath = path;
					fbd.Description = "Choose where to create the new folder";
					res = fbd.ShowDialog();
					if (res == DialogResult.Cancel) {return false;}
					// The chosen folder replaces path through the ref parameter and true is
					// returned. The folder is not checked again for an existing dirName.
					path=fbd.SelectedPath;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks if a file exists in the destination directory. 
		/// If the given file exists brings out an overwrite box, 
		/// and if the user still doesn't want to overwrite, brings out a dialog
		/// to choose new filename, and modifies the path to be the
		/// new filename.
		/// </summary>
		/// <param name="fullPath">Full path to the new file. Can be modified if user wants to choose new path</param>
		/// <param name="fileName">Name of the file to create</param>
		/// <returns>true iff everything is OK (false if user cancels a dialog)</returns>
		public static bool CheckFileOverwrite(ref String fullPath, string fileName)
		{
			// if local file with this name exists in dest
			if (File.Exists(fullPath))
			{
				// get user's decision
				String text = 
					String.Format("The file '{0}' already exists in this directory.\nDo you want to overwrite?", fileName);
				// Yes leaves fullPath unchanged and returns true.
				DialogResult res = MessageBox.Show(text, "Overwrite confirmation", MessageBoxButtons.YesNoCancel,MessageBoxIcon.Warning);
				// if user didn't want to overwrite - rename it
				if (res == DialogResult.No)
				{
					// The save dialog opens in the original file's directory with the original
					// name filled in.
					SaveFileDialog sfd = new SaveFileDialog();
					sfd.AddExtension=false;
					sfd.FileName=fileName;
					String oldDir = Path.GetDirectoryName(fullPath);
					sfd.InitialDirectory = oldDir;
					sfd.Title = "Choose a new file name and location";
					res = sfd.ShowDialog();
					// fullPath is assigned before the result is checked, so cancelling this dialog
					// still changes fullPath while the method returns false. Callers use fullPath
					// only when true comes back. Because res is reused, a cancel in either dialog
					// reaches the check below.
					fullPath = sfd.FileName;
				} // if (res == DialogResult.No)
				
				// if cancel -> return
				if (res == DialogResult.Cancel) {return false;}
			} // if (File.Exists(fullPath))
			return true;

		}

		/// <summary>
		/// Exits the program
		/// </summary>
		public static void Exit()
		{
			if (photoViewer != null)
			{
				photoViewer.PrepareDispose();
			}
			// Going through the DebugWindow property creates the debug window if none exists.
			DebugWindow.AddDebug("exiting");
			// Not Application.Exit: it gives up at the first form that cancels its closing, as the
			// reused windows (popup, preferences, EULA...) do.
			Application.ExitThread();
		}

		/// <summary>
		/// Signs into the user's account
		/// </summary>
		/// <param name="username">Correct username</param>
		/// <param name="password">Correct password</param>
		public static void SignIn(String username, String password)
		{
			// Plain sign-in without OTA. Both extra arguments are null, so if the server answers
			// that an OTA code is missing, the OTA fields appear without any error message.
			SignIn(username, password, null, null);
		}

		/// <summary>
		/// Signs into the user's account
		/// </summary>
		/// <param name="username">Correct username</param>
		/// <param name="password">Correct password</param>
		/// <param name="FormID">HTML form ID of OTA code, or null if no OTA used</param>
		/// <param name="otaText">Text for OTA file, or null if didn't use OTA yet</param>
		public static void SignIn(String username, String password, String FormID, String otaText)
		{
			// Uses the mainForm and symCon fields directly, so the main form and the connection
			// must already have been created through their properties before this is called.
			mainForm.StartLogin();
			ConnectionStatus cs = symCon.SignIn(username, password, FormID, otaText);
			// Session limit reached. The user may sign out of all sessions, but the login is not
			// retried here: the status bar and cursor are reset and the method returns, so the
			// user signs in again.
			if (cs.Status==ConnectionStatusTypes.StatusMaxLogins)
			{
				//show comfirmation window
				DialogResult res = MessageBox.Show(
					"You have reached your maximal number of opened sessions.\nThis may happen if you don't use the SignOut button in your browser, or if Symphony has crushed.\nWould you like to sign out of all of your opened sessions?", 
					"Max sessions reached", 
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				// should we close all sessions for this user?
				if (res == DialogResult.Yes) 
				{
					mainForm.symphonyStatusBar.StartAction("Signing out");
					// The status from the failed sign-in is passed on to sign out all sessions.
					ConnectionStatus outStatus = SymphonyMain.Connection.SignOutAll(cs);
					if (outStatus.Status==ConnectionStatusTypes.StatusIPChanged)
					{
						// An address change reported during sign-out is handed to the main form.
						mainForm.IPChanged();
					}
				}// if (res == DialogResult.Yes)
				mainForm.symphonyStatusBar.StopAction();
				mainForm.Cursor = Cursors.Default;
				return;
			} // if (cs.Status==ConnectionStatusTypes.StatusMaxLogins)
			else if (cs.Status == ConnectionStatusTypes.StatusHumanOTAError ||
					 cs.Status == ConnectionStatusTypes.StatusHumanOTAMissing)
			{
				// we got an incorrect OTA response, or omitted it
				String[] otaStuff = (String[]) cs.Tag;
				// show error message
				if (cs.Status == ConnectionStatusTypes.StatusHumanOTAError && FormID != null) {
					// Wrong OTA text is reported only when an earlier attempt supplied a FormID. A
					// first attempt with FormID null shows no message and only switches the form
					// to require the code.
					MessageBox.Show(
						"Text incorrect. Please enter the text shown in the image.\r\nNote that this text is case sensitive.", 
						"Login error", 
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				} 
				else 
				{
					// show bad username/password message only if we tried before 
					// and got a OTAError. if OTAMissing, simply need to add OTA...
					if (FormID != null)
					{
						MessageBox.Show(
							"Bad username or password", 
							"Login error", 
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				}
				// modify form (OTA code) to require more info
				MainForm.SetOTA(true, otaStuff[0], otaStuff[1]);
				// cs.Tag is read as a String array whose first two entries went to SetOTA above.
				// This attempt ends here, and the user submits again with the OTA text.
				mainForm.symphonyStatusBar.StopAction();
				mainForm.Cursor = Cursors.Default;
				return;
			}
			else
			{
				// Any other status clears the OTA fields before the general status check.
				MainForm.SetOTA(false, null, null);
			}
			// check if needs to continue and if yes exit.
			if (!mainForm.ContinueFunc(cs, "Login Error"))
			{
				// ContinueFunc decides from the status whether login may proceed. On false, the
				// status bar and cursor are reset as on the other failure paths.
				mainForm.symphonyStatusBar.StopAction();
				mainForm.Cursor = Cursors.Default;
				return;
			}
			
			//set monitor
			SymphonyMain.Monitor.Reset();
			// Reached only on success. The monitor was reset just before, and the main form then
			// sets up the logged-in state.
			mainForm.InitLogin();
		}

		/// <summary>
		/// Starts composing a new mail in the web site
		/// </summary>
		public static void BtComposeClick()
		{
			// Every web handler restarts the main form's timeout timer, builds the page address
			// from the connection's website prefix, a page name and the session id, and opens it
			// under a window title. Only the query part of the address differs between handlers.
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}sendmail?{1}", Connection.website, Connection.sid);

			MainForm.AccessWebSite(ad, "Compose new mail");
		}

		/// <summary>
		/// Events handler when user presses account upgrade 
		/// </summary> 
		public static void BtUpgradeClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}upgradeForm?{1}&start", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "Account upgrade");
		}

		/// <summary>
		/// Events handler when user presses user info
		/// </summary> 
		public static void BtUserInfoClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}userinfo?ShowUpdate&{1}", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "User information");
		}

		/// <summary>
		/// Events handler when user presses calendar
		/// </summary> 
		public static void BtCalendarClick()
		{
			MainForm.TimerTimeoutRestart();
			// Unlike the other handlers, the calendar passes the session id as a named SID
			// parameter.
			String ad = String.Format("{0}calendar?SID={1}&op=start", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "Calendar");
		}

		/// <summary>
		/// Events handler when user presses jotter
		/// </summary> 
		public static void BtJotterClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}jotter?{1}", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "Jotter");
		}

		/// <summary>
		/// Events handler when user presses album
		/// </summary> 
		public static void BtAlbumClick()
		{
			MainForm.TimerTimeoutRestart();
			// The album address also carries the username, and the doubled ampersands leave empty
			// fields between its parameters.
			String ad = String.Format("{0}album?{1}&{2}&root&&&Album.Display&album/albums.html",
				Connection.website, Connection.sid, Connection.username);
			
			MainForm.AccessWebSite(ad, "Album");
		}

		/// <summary>
		/// Events handler when user presses message board
		/// </summary> 
		public static void BtMsgBoardClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}bullfavlist?Show&{1}", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "Message Board");
		}
		/// <summary>
		/// Events handler when user presses address book
		/// </summary> 
		public static void BtAddrBookClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}listbook?{1}&.TopLevel", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "Address book");
		}

		/// <summary>
		/// Events handler when user presses mail folders
		/// </summary> 
		public static void BtMailFoldrsClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}folders?Show&{1}", Connection.website, Connection.sid);
			
			MainForm.AccessWebSite(ad, "Mail folders");
		}

		/// <summary>
		/// Events handler when user presses account preferences
		/// </summary> 
		public static void BtAccountPrefClick()
		{
			MainForm.TimerTimeoutRestart();
			String ad = String.Format("{0}usersetup?ShowSetup&{1}&index.html", Connection.website, Connection.sid);

			MainForm.AccessWebSite(ad, "Account preferences");
		}
	}
}
