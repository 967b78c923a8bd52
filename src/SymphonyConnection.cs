using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace elritor
{
	/// <summary>
	/// Talks to the server. Every answer is HTTP 200 and carries its
	/// status in the X-Status-Code header; a timeout gives StatusRetry, any other exception
	/// StatusFailure with the exception's message.
	/// </summary>
	public class SymphonyConnection
	{
		/// <summary>
		/// The server's base URL, ending with "/": App.config appSettings "website" unless set
		/// </summary>
		public static string Website = ConfigurationManager.AppSettings["website"] ?? "http://127.0.0.1:8420/";
		/// <summary>
		/// This client's version, "x.y.z"
		/// </summary>
		public static string myVersion = "1.0.0";
		/// <summary>
		/// Request timeout in seconds
		/// </summary>
		public static int DefaultTimeOut = 20;
		private static bool connectionAlive = false;
		private const string rootXmlTag = "Response";
		private static readonly char[] boundaryChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();

		/// <summary>
		/// The server's base URL, copied from Website when this object is made
		/// </summary>
		public string website;
		/// <summary>
		/// Session id, or null when signed out
		/// </summary>
		public string sid = null;
		/// <summary>
		/// Name of the signed in user
		/// </summary>
		public string username = null;
		/// <summary>
		/// Full name of the signed in user
		/// </summary>
		public string fullUsername = null;

		static SymphonyConnection()
		{
			// The default of 2 is taken by a running download and upload: the album page and its
			// thumbnails (and any other request) then wait behind them until they time out.
			ServicePointManager.DefaultConnectionLimit = 16;
		}

		/// <summary>
		/// Makes a connection to Website; nothing is sent
		/// </summary>
		public SymphonyConnection()
		{
			website = Website;
		}

		/// <summary>
		/// The document element of every XML answer
		/// </summary>
		public string RootXmlTag
		{
			get { return rootXmlTag; }
		}

		/// <summary>
		/// Whether the server answered the latest NewerVersionExists
		/// </summary>
		public static bool ConnectionAlive
		{
			get { return connectionAlive; }
		}

		#region static requests

		/// <summary>
		/// Asks the server for its version; true if it is newer than myVersion
		/// </summary>
		public static bool NewerVersionExists()
		{
			try
			{
				HttpWebResponse response = HttpGETRequest(Website + "version");
				connectionAlive = true;
				XmlDocument doc = new XmlDocument();
				doc.Load(response.GetResponseStream());
				response.Close();
				string version = SF_utils.getSonInnerText(SF_utils.getSon(doc, rootXmlTag), "Version");
				return version != null && SF_utils.CompareVersions(myVersion, version) < 0;
			}
			catch (WebException e)
			{
				// an answer of any kind means the server is there
				connectionAlive = e.Response != null;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Starts the download of the newest installer
		/// </summary>
		public static SymphonyDownloadInfo DownloadSymphony()
		{
			HttpWebResponse response = HttpGETRequest(Website + "download");
			SymphonyDownloadInfo sdi = new SymphonyDownloadInfo();
			sdi.DownloadStream = response.GetResponseStream();
			sdi.FileSize = response.ContentLength;
			return sdi;
		}

		/// <summary>
		/// Sends a GET request; the caller reads and closes the response
		/// </summary>
		public static HttpWebResponse HttpGETRequest(string url)
		{
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Timeout = DefaultTimeOut * 1000;
			return (HttpWebResponse)webRequest.GetResponse();
		}

		/// <summary>
		/// A random boundary for multipart posts
		/// </summary>
		public static string GenerateBoundary()
		{
			return "----------" + SF_utils.GenerateString(boundaryChars, 24);
		}

		/// <summary>
		/// Fills tree from its XML Folder: a child node and a BCItem per subfolder, a BCItem per
		/// file, and folderIds[id] = folder for tree and every folder read (folderIds may be null)
		/// </summary>
		public static void XmlAnalyze_BCtree(XmlNode folderXml, TreeFolder tree, Hashtable folderIds, bool recurse)
		{
			if (folderIds != null)
			{
				folderIds[tree._id] = tree;
			}
			for (XmlNode node = folderXml.FirstChild; node != null; node = node.NextSibling)
			{
				BCItem item;
				if (node.Name == "Folder")
				{
					TreeFolder folder = new TreeFolder(SF_utils.getSonInnerText(node, "ID"),
						SF_utils.getSonInnerText(node, "Name"), SF_utils.getSonInnerText(node, "Size"),
						SF_utils.getSonInnerTextHandleBR(node, "Desc"));
					tree.Nodes.Add(folder);
					item = new BCItem(folder);
					if (recurse)
					{
						XmlAnalyze_BCtree(node, folder, folderIds, true);
					}
					else if (folderIds != null)
					{
						folderIds[folder._id] = folder;
					}
				}
				else if (node.Name == "File")
				{
					item = new BCItem(SF_utils.getSonInnerText(node, "ID"), SF_utils.getSonInnerText(node, "Name"),
						BCItemType.BCFileType, SF_utils.getSonInnerText(node, "ModTime"),
						SF_utils.getSonInnerText(node, "Size"), SF_utils.getSonInnerTextHandleBR(node, "Desc"));
				}
				else
				{
					continue;
				}
				item.Owner = SF_utils.getSonInnerText(node, "Owner");
				item.Perms = SF_utils.String2AccessPermissions(SF_utils.getSonInnerText(node, "Perms"));
				tree._BCItems.Add(item);
			}
		}

		#endregion

		#region helpers

		/// <summary>
		/// Reads the status from the X-Status-Code header (absent = StatusOK)
		/// </summary>
		public ConnectionStatusTypes CheckErrorHeader(HttpWebResponse resp)
		{
			string code = resp.Headers["X-Status-Code"];
			if (code == null || code.Length == 0)
			{
				return ConnectionStatusTypes.StatusOK;
			}
			return (ConnectionStatusTypes)Convert.ToInt32(code);
		}

		/// <summary>
		/// Makes a POST request, not yet sent: the caller writes exactly contentLength bytes
		/// (a negative length sends the body chunked) and then gets the response
		/// </summary>
		public HttpWebRequest HttpPOSTRequest(string url, long contentLength, ContentType type, string boundary)
		{
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Method = "POST";
			webRequest.Timeout = DefaultTimeOut * 1000;
			webRequest.AllowWriteStreamBuffering = false;
			if (type == ContentType.MultiPart)
			{
				webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
			}
			else
			{
				webRequest.ContentType = "application/x-www-form-urlencoded";
			}
			if (contentLength < 0)
			{
				webRequest.SendChunked = true;
			}
			else
			{
				webRequest.ContentLength = contentLength;
			}
			return webRequest;
		}

		/// <summary>
		/// Hands the quota part of an answer to SymphonyMain.Quota
		/// </summary>
		public void UpdateQuotas(XmlNode quotaInfo)
		{
			SymphonyMain.Quota.UpdateQuotas(quotaInfo);
		}

		private static ConnectionStatus ExceptionStatus(Exception e)
		{
			WebException we = e as WebException;
			if (we != null && we.Status == WebExceptionStatus.Timeout)
			{
				return new ConnectionStatus(ConnectionStatusTypes.StatusRetry, e.Message);
			}
			return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
		}

		/// <summary>
		/// Reads and closes an XML answer: the header's status, or StatusFailure when the header
		/// is OK but Status is not; Message is never null
		/// </summary>
		private ConnectionStatus ReadAnswer(HttpWebResponse resp, out XmlNode root)
		{
			ConnectionStatusTypes s = CheckErrorHeader(resp);
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(resp.GetResponseStream());
			}
			finally
			{
				resp.Close();
			}
			root = SF_utils.getSon(doc, RootXmlTag);
			string status = SF_utils.getSonInnerText(root, "Status");
			if (s == ConnectionStatusTypes.StatusOK && status != null && status != "OK")
			{
				s = ConnectionStatusTypes.StatusFailure;
			}
			string msg = SF_utils.getSonInnerTextHandleBR(root, "Message");
			return new ConnectionStatus(s, msg == null ? "" : msg);
		}

		private ConnectionStatus GetRequest(string url, out XmlNode root)
		{
			root = null;
			try
			{
				return ReadAnswer(HttpGETRequest(url), out root);
			}
			catch (Exception e)
			{
				return ExceptionStatus(e);
			}
		}

		private ConnectionStatus PostRequest(string url, string data, out XmlNode root)
		{
			root = null;
			try
			{
				byte[] dataBuffer = Encoding.UTF8.GetBytes(data);
				HttpWebRequest webRequest = HttpPOSTRequest(url, dataBuffer.Length, ContentType.WWWForm, null);
				Stream requestStream = webRequest.GetRequestStream();
				requestStream.Write(dataBuffer, 0, dataBuffer.Length);
				requestStream.Close();
				return ReadAnswer((HttpWebResponse)webRequest.GetResponse(), out root);
			}
			catch (Exception e)
			{
				return ExceptionStatus(e);
			}
		}

		private static string Enc(string s)
		{
			return HttpUtility.UrlEncode(s);
		}

		private static string Selection(string[] ids)
		{
			string sel = "";
			foreach (string id in ids)
			{
				sel += String.Format("&Sel.{0}=on", Enc(id));
			}
			return sel;
		}

		#endregion

		#region account

		/// <summary>
		/// Signs in; sets sid, username and fullUsername. StatusHumanOTAMissing/Error carry
		/// Tag = {FormID, ImageURL}; StatusMaxLogins carries what SignOutAll needs
		/// </summary>
		public ConnectionStatus SignIn(string user, string password, string formId, string otaText)
		{
			string data = String.Format("Username={0}&Password={1}&Version={2}", Enc(user), Enc(password), Enc(myVersion));
			if (formId != null)
			{
				data += String.Format("&FormID={0}&OTAText={1}", Enc(formId), Enc(otaText));
			}
			XmlNode root;
			ConnectionStatus stat = PostRequest(website + "login", data, out root);
			switch (stat.Status)
			{
				case ConnectionStatusTypes.StatusOK:
				case ConnectionStatusTypes.StatusOldVersion:
					sid = SF_utils.getSonInnerText(root, "SID");
					username = SF_utils.getSonInnerText(root, "UserName");
					fullUsername = SF_utils.getSonInnerText(root, "FullName");
					break;
				case ConnectionStatusTypes.StatusHumanOTAMissing:
				case ConnectionStatusTypes.StatusHumanOTAError:
					// a relative ImageURL is taken from website
					stat.Tag = new string[] {SF_utils.getSonInnerText(root, "FormID"),
						new Uri(new Uri(website), SF_utils.getSonInnerText(root, "ImageURL")).ToString()};
					break;
				case ConnectionStatusTypes.StatusMaxLogins:
					stat.Tag = new string[] {user, password};
					break;
			}
			return stat;
		}

		/// <summary>
		/// Ends every session of the user whose SignIn answered StatusMaxLogins
		/// </summary>
		public ConnectionStatus SignOutAll(ConnectionStatus status)
		{
			string[] login = (string[])status.Tag;
			XmlNode root;
			return PostRequest(website + "logoutall",
				String.Format("Username={0}&Password={1}", Enc(login[0]), Enc(login[1])), out root);
		}

		/// <summary>
		/// Ends this session
		/// </summary>
		public ConnectionStatus SignOut()
		{
			XmlNode root;
			ConnectionStatus stat = GetRequest(String.Format("{0}logout?{1}", website, sid), out root);
			sid = null;
			return stat;
		}

		/// <summary>
		/// Binds the session to the client's new address
		/// </summary>
		public ConnectionStatus ReSendPassword(string password)
		{
			XmlNode root;
			return PostRequest(String.Format("{0}relogin?{1}", website, sid), "Password=" + Enc(password), out root);
		}

		/// <summary>
		/// Registers a new account
		/// </summary>
		public ConnectionStatus Register(string email, string password, string retypePassword, string firstName, string lastName)
		{
			string data = String.Format("Email={0}&Password={1}&RetypePassword={2}&FirstName={3}&LastName={4}",
				Enc(email), Enc(password), Enc(retypePassword), Enc(firstName), Enc(lastName));
			XmlNode root;
			return PostRequest(website + "register", data, out root);
		}

		/// <summary>
		/// Reads the user's preferences into pref (defaults not sent stay)
		/// </summary>
		public ConnectionStatus GetPref(Pref pref)
		{
			XmlNode root;
			ConnectionStatus stat = GetRequest(String.Format("{0}prefs?Get&{1}", website, sid), out root);
			if (stat.Status == ConnectionStatusTypes.StatusOK)
			{
				for (XmlNode node = SF_utils.getSon(root, "Pref"); node != null; node = SF_utils.getSibling(node, "Pref"))
				{
					pref.SetString(SF_utils.getSonInnerText(node, "Key"), SF_utils.getSonInnerText(node, "Value"));
				}
			}
			return stat;
		}

		/// <summary>
		/// Saves all of pref on the server
		/// </summary>
		public ConnectionStatus SetPref(Pref pref)
		{
			XmlNode root;
			return PostRequest(String.Format("{0}prefs?Save&{1}", website, sid), "Prefs.Save=Save" + pref.GetAllPref(), out root);
		}

		/// <summary>
		/// Gets the mail status and stores it in SymphonyMain.Monitor, unparsed
		/// </summary>
		public ConnectionStatus Monitor()
		{
			XmlNode root;
			ConnectionStatus stat = GetRequest(String.Format("{0}timer?{1}", website, sid), out root);
			if (stat.Status == ConnectionStatusTypes.StatusOK)
			{
				SymphonyMain.Monitor.MonitorXmlRoot = root;
			}
			return stat;
		}

		#endregion

		#region briefcase

		/// <summary>
		/// Reads the user's briefcase into root (id "0", named after the user); folderIds is
		/// refilled with its folders
		/// </summary>
		public ConnectionStatus BC_BuildTree(TreeFolder root, Hashtable folderIds)
		{
			return BC_BuildUserTree(root, folderIds, username);
		}

		/// <summary>
		/// Reads the briefcase of user into root; folderIds (may be null) is refilled with its
		/// folders
		/// </summary>
		public ConnectionStatus BC_BuildUserTree(TreeFolder root, Hashtable folderIds, string user)
		{
			XmlNode answer;
			ConnectionStatus stat = GetRequest(String.Format("{0}bcase?Tree&{1}&{2}", website, sid, user), out answer);
			if (stat.Status != ConnectionStatusTypes.StatusOK)
			{
				return stat;
			}
			XmlNode quotaInfo = SF_utils.getSon(answer, "QuotaInfo");
			if (quotaInfo != null)
			{
				UpdateQuotas(quotaInfo);
			}
			root._id = "0";
			root._name = user;
			root.Text = user;
			if (folderIds != null)
			{
				folderIds.Clear();
			}
			XmlAnalyze_BCtree(SF_utils.getSon(answer, "Folder"), root, folderIds, true);
			return stat;
		}

		/// <summary>
		/// Creates a folder; the new folder's id is the status Message
		/// </summary>
		public ConnectionStatus BC_CreateNewFolder(string name, string parentId)
		{
			XmlNode root;
			ConnectionStatus stat = PostRequest(String.Format("{0}bcase?NewFolder&{1}", website, sid),
				String.Format("Parent={0}&Name={1}", Enc(parentId), Enc(name)), out root);
			if (stat.Status != ConnectionStatusTypes.StatusOK)
			{
				return stat;
			}
			return new ConnectionStatus(stat.Status, SF_utils.getSonInnerText(root, "ID"));
		}

		/// <summary>
		/// Deletes items of one folder (folders with all they hold)
		/// </summary>
		public ConnectionStatus BC_DeleteItems(string[] ids, string parentId)
		{
			XmlNode root;
			return PostRequest(String.Format("{0}bcase?Delete&{1}", website, sid),
				"Parent=" + Enc(parentId) + Selection(ids), out root);
		}

		/// <summary>
		/// Moves items from folder srcId to folder destId
		/// </summary>
		public ConnectionStatus BC_MoveItems(string[] ids, string srcId, string destId)
		{
			XmlNode root;
			return PostRequest(String.Format("{0}bcase?Move&{1}", website, sid),
				String.Format("Parent={0}&Dest={1}", Enc(srcId), Enc(destId)) + Selection(ids), out root);
		}

		/// <summary>
		/// Renames an item
		/// </summary>
		public ConnectionStatus BC_RenameItem(string id, string parentId, string name)
		{
			XmlNode root;
			return PostRequest(String.Format("{0}bcase?Rename&{1}", website, sid),
				String.Format("Parent={0}&ID={1}&Name={2}", Enc(parentId), Enc(id), Enc(name)), out root);
		}

		/// <summary>
		/// Sets an item's description
		/// </summary>
		public ConnectionStatus BC_RenameDescription(string id, string parentId, string desc)
		{
			XmlNode root;
			return PostRequest(String.Format("{0}bcase?SetDesc&{1}", website, sid),
				String.Format("Parent={0}&ID={1}&Desc={2}", Enc(parentId), Enc(id), Enc(desc)), out root);
		}

		/// <summary>
		/// Starts an upload into folder trans.dest: writes the multipart head and hands back the
		/// stream for the file's bytes (a zip for a folder, sent chunked). The answer is read in
		/// BC_UploadStreamClosed when the stream closes.
		/// </summary>
		public ConnectionStatus BC_Upload(TransferDetails trans, ref ConnectionOutputStream os)
		{
			try
			{
				string boundary = GenerateBoundary();
				string url = String.Format("{0}bcase?Upload&{1}&{2}", website, sid, trans.dest);
				string postData = String.Format(
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Zip\"\r\n" +
					"\r\n" +
					"{1}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Overwrite\"\r\n" +
					"\r\n" +
					"{4}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"File\"; filename=\"{2}\"\r\n" +
					"Content-Type: {3}\r\n" +
					"\r\n",
					boundary, trans.zip ? 1 : 0, trans.displayName, trans.ContentType, trans.overwrite ? 1 : 0);
				string postSuffix = String.Format("\r\n--{0}--\r\n", boundary);

				Encoding encoding = Encoding.UTF8;
				long contentLength = -1;
				if (!trans.zip)
				{
					contentLength = encoding.GetByteCount(postData) + encoding.GetByteCount(postSuffix) + trans.totalSize;
				}
				HttpWebRequest webRequest = HttpPOSTRequest(url, contentLength, ContentType.MultiPart, boundary);
				Stream requestStream = webRequest.GetRequestStream();
				byte[] postBuffer = encoding.GetBytes(postData);
				requestStream.Write(postBuffer, 0, postBuffer.Length);

				os = new ConnectionOutputStream(requestStream, postSuffix, webRequest, trans);
				os.Closed += new StreamClosedEventHandler(this.BC_UploadStreamClosed);
				return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
			}
			catch (Exception e)
			{
				os = null;
				return ExceptionStatus(e);
			}
		}

		/// <summary>
		/// Reads an upload's answer into the stream: Status is an UploadStatus with bcitem set
		/// for a file, rootFolder (the whole new tree) for a folder, else StatusFailure
		/// </summary>
		private void BC_UploadStreamClosed(object sender, ConnectionEventArgs e)
		{
			ConnectionOutputStream stream = (ConnectionOutputStream)sender;
			try
			{
				XmlNode root = e.ResponseXmlRoot;
				XmlNode quotaInfo = SF_utils.getSon(root, "QuotaInfo");
				if (quotaInfo != null)
				{
					UpdateQuotas(quotaInfo);
				}
				XmlNode node = SF_utils.getSon(root, e.Transfer.zip ? "Folder" : "Item");
				if (SF_utils.getSonInnerText(root, "Status") != "OK" || node == null)
				{
					string message = SF_utils.getSonInnerTextHandleBR(root, "Message");
					stream.Status = new ConnectionStatus(ConnectionStatusTypes.StatusFailure, message == null ? "" : message);
					return;
				}
				string id = SF_utils.getSonInnerText(node, "ID");
				string modTime = SF_utils.getSonInnerText(node, "ModTime");
				string size = SF_utils.getSonInnerText(node, "Size");
				string desc = SF_utils.getSonInnerTextHandleBR(node, "Desc");
				if (e.Transfer.zip)
				{
					stream.rootFolder = node;
				}
				else
				{
					stream.bcitem = new BCItem(id, SF_utils.getSonInnerText(node, "Name"), BCItemType.BCFileType, modTime, size, desc);
					stream.bcitem.Owner = username;
				}
				stream.Status = new UploadStatus(ConnectionStatusTypes.StatusOK, "", id, modTime, size, desc);
			}
			catch (Exception ex)
			{
				stream.Status = new ConnectionStatus(ConnectionStatusTypes.StatusFailure, ex.Message);
			}
		}

		/// <summary>
		/// Starts a download; trans.uniqueId is "parentId:id[:modDate]", trans.zip asks for a
		/// folder as a zip. The caller reads and closes stream.
		/// </summary>
		public ConnectionStatus BC_Download(TransferDetails trans, ref Stream stream)
		{
			try
			{
				string[] ids = trans.uniqueId.Split(':');
				string url = String.Format("{0}bcase?Download&{1}&{2}&{3}{4}", website, sid, ids[0], ids[1], trans.zip ? "&zip" : "");
				HttpWebResponse response = HttpGETRequest(url);
				if (CheckErrorHeader(response) != ConnectionStatusTypes.StatusOK)
				{
					XmlNode root;
					return ReadAnswer(response, out root);
				}
				stream = response.GetResponseStream();
				return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
			}
			catch (Exception e)
			{
				return ExceptionStatus(e);
			}
		}

		#endregion

		#region site pages

		/// <summary>
		/// The page listing a mail folder
		/// </summary>
		public SymphonyURL URLBuild_MailFolder(string folderId)
		{
			SymphonyURL url = new SymphonyURL();
			url.url = String.Format("{0}foldersmailbox?FirstMail&{1}&{2}", website, sid, folderId);
			return url;
		}

		/// <summary>
		/// The compose page with briefcase files of one folder attached (a form post)
		/// </summary>
		public SymphonyURL URLBuild_SendBCItemsAsAttachment(string folderId, string[] fileIds)
		{
			string data = "Attach.Folder=" + Enc(folderId);
			for (int i = 0; i < fileIds.Length; i++)
			{
				data += String.Format("&Attach.{0}={1}", i, Enc(fileIds[i]));
			}
			SymphonyURL url = new SymphonyURL();
			url.url = String.Format("{0}sendmail?{1}", website, sid);
			url.postData = Encoding.UTF8.GetBytes(data);
			url.headers = "Content-Type: application/x-www-form-urlencoded\r\n";
			return url;
		}

		#endregion
	}
}
