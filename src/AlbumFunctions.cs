/*
 * Turns album, page and photo operations into HTTP requests against the connection's website, and
 * turns the XML replies back into ConnectionStatus values and local AlbumData, AlbumPage and
 * AlbumPhoto objects. Most methods build a URL from con.website, the session id, an owner and
 * album, page or photo ids. They then either send a GET and parse the reply in place, or encode a
 * form body as UTF-8 and pass it to HandlePostRequest, which sends it, checks the error header,
 * updates quotas and maps the XML Status text to success or failure. Uploads are split:
 * Album_UploadPic writes the form fields and hands the open request stream to a
 * ConnectionOutputStream, and Album_UploadStreamClosed runs when that stream closes to record the
 * outcome and add the photo to its page. Album_BuildTree and Album_ReadPage clear and rebuild
 * local object lists from the reply, and most methods catch any exception and return it as
 * StatusFailure with its message.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;


namespace elritor
{
	/// <summary>
	/// This class is specific to handling all album functions (e.g. create and delete album).
	/// Note : Album functions like deleting album and rearranging pages are handled in the class itself.
	/// Functions such as uploads and downloads are event driven.
	/// </summary>
	public class AlbumFunctions
	{
		/// <summary>
		/// Captured once when the instance is created, so later requests keep using this connection
		/// object. It supplies website, sid and username for every URL here, and it also performs
		/// the error-header checks and the quota updates.
		/// </summary>
		SymphonyConnection con = SymphonyMain.Connection;

        /// <summary>
        /// Asks the server to display the named XML template under the current user's root and
        /// dumps the raw response stream to the debug window. There is no try block and no status
        /// check here, so any network exception reaches the caller unchanged.
        /// </summary>
        public void AlbumTest(string filename)
        {
            // calculate the filename to get
            string sCmd1 = String.Format(@"{0}album?{1}&{2}&root&&&Album.Display&album/{3}.xml",
                con.website, con.sid, con.username, filename);

            HttpWebResponse cmdResponse1 = SymphonyConnection.HttpGETRequest(sCmd1);
            SymphonyMain.DebugWindow.AddDebug("album test", cmdResponse1.GetResponseStream());
        }

		/// <summary>
		/// Returns the open response stream of one photo, so the caller reads the image bytes
		/// directly from the network and has to close the stream afterwards. The response is left
		/// open on success on purpose, because closing it would end the stream. contentLength is
		/// the server's Content-Length header, or -1 when the server sends none.
		/// </summary>
		public ConnectionStatus Album_GetImageStream(AlbumPhoto photo, AlbumPhotoSize size,
			out Stream imageStream, out int contentLength)
		{
			// Assigned before the try so that the out parameter has a value on every return path.
			// The same -1 is what the caller sees when the request fails before the header is
			// read.
			contentLength = -1;

			try
			{
				// Set first because the early return after a bad error header leaves the method
				// without reaching the assignment further down.
				imageStream = null;

				// The suffix is appended directly to the command name. Medium gives
				// "Pict.Display.Medium", Small gives "Pict.Display.Small", and any other size
				// value leaves the suffix empty, which requests plain "Pict.Display".
				string sizeStr = "";
				if (size == AlbumPhotoSize.Medium)
				{
					sizeStr = ".Medium";
				}
				if (size == AlbumPhotoSize.Small)
				{
					sizeStr = ".Small";
				}

                // The owner is taken from the album two levels up, photo to page to album, so a
                // photo shown inside another user's album is requested under that user's name. The
                // URL path is then owner, album id, page id and photo id, in that order.
                AlbumPage page = photo.Parent;
                AlbumData album = page.Parent;
				string user = album.Owner;

				// calculate the filename to get
				string sCmd1 = string.Format(@"{0}album?{1}&{2}&{3}&{4}&{5}&Pict.Display{6}",
					con.website, con.sid, user, album.id, page.id, photo.id, sizeStr);

				// request it
				HttpWebResponse cmdResponse1 = SymphonyConnection.HttpGETRequest(sCmd1);
				// The long header value is narrowed to int here. A response without a
				// Content-Length header reports -1, and that value passes through unchanged to the
				// caller.
				contentLength = (int) cmdResponse1.ContentLength;

				// Any header status other than OK closes the response and returns that status with
				// an empty message. imageStream stays null in that case, so callers must check the
				// status before touching the stream.
				ConnectionStatusTypes s = con.CheckErrorHeader(cmdResponse1);
				if (s != ConnectionStatusTypes.StatusOK)
				{
					cmdResponse1.Close();
					return new ConnectionStatus(s, "");
				}
				// read it (hope it's not too big)
				imageStream = cmdResponse1.GetResponseStream();
				return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
			}
			catch (Exception e)
			{
				// The out parameter is assigned again on this path because the compiler needs it
				// set on every exit, including the catch.
				imageStream = null;
				SymphonyMain.DebugWindow.AddDebug("get image exception", e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Handler for the Closed event that Album_UploadPic attaches to each upload stream. The
		/// sender is that stream, and e carries the TransferDetails and the already parsed response
		/// root. The outcome is written into stream.Status, and on success the new photo is added
		/// to the target page and its server id is stored in stream.Id.
		/// </summary>
		public void Album_UploadStreamClosed(object sender, ConnectionEventArgs e)
		{
			// The cast sits outside the try, so a sender of another type throws to whoever raised
			// the event instead of being recorded as a failure status.
			ConnectionOutputStream stream = (ConnectionOutputStream) sender;

			try
			{
				TransferDetails trans = e.Transfer;
				// parse response and add it to the page
				System.Xml.XmlNode root = e.ResponseXmlRoot;
				// A null response root throws here. That exception is caught below and turned into
				// a failure status on the stream.
				SymphonyMain.DebugWindow.AddDebug("uploaded " + trans.displayName, root.OuterXml);
				// all this allocated because cannot close the response stream
				string errorResult = SF_utils.getSonInnerText(root, "Status");
				// The quota node is optional in the reply. When present it updates the
				// connection's counters whatever the upload status turns out to be.
				XmlNode quotaInfo = SF_utils.getSon(root, "QuotaInfo");
				if (quotaInfo != null)
				{
					con.UpdateQuotas(quotaInfo);
				}

				// Only the exact texts "OK" and "Failed" are handled. Any other Status, including
				// an empty or missing one, leaves stream.Status exactly as it was before this
				// handler ran.
				if (errorResult == "OK")
				{
					stream.Status = new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");

					XmlNode photoNode = SF_utils.getSon(root, "Photo");
					// trans.Tag is expected to hold the AlbumPage the upload targets. trans.after
					// is the same value that was posted as Album.Item.After, so the local page
					// places the new photo in the position the server was asked for.
					AlbumPage page = (AlbumPage) trans.Tag;
					AlbumPhoto photo = page.AddPhotoFromXml(photoNode, trans.after);
					// This lets the code that owns the stream learn the server-assigned id of the
					// photo just uploaded.
					stream.Id = photo.id;
				}
				else if (errorResult == "Failed")
				{
					// The server's Message text is logged to the debug window and also carried in
					// the failure status for display.
					string message = SF_utils.getSonInnerText(root, "Message");
					SymphonyMain.DebugWindow.AddDebug("upload failed", message);

					stream.Status = new ConnectionStatus(ConnectionStatusTypes.StatusFailure, message);
				}
			}
			catch (Exception ex)
			{
				// Any exception while reading the reply, such as a missing Photo node or a Tag of
				// the wrong type, becomes a failure on the stream instead of escaping the event
				// handler.
				stream.Status = new ConnectionStatus(ConnectionStatusTypes.StatusFailure, ex.Message);
			}
		}

		/// <summary>
		/// Starts a multipart upload but sends only the form fields and the header of the file
		/// part. The file bytes and the closing part are written later through ostr, which owns the
		/// request stream and the suffix text. Content-Length is fixed up front, so exactly
		/// trans.totalSize file bytes must be written before the suffix. On success ostr is
		/// replaced with the new stream; on failure it is set to null.
		/// </summary>
		public ConnectionStatus Album_UploadPic(TransferDetails trans, ref ConnectionOutputStream ostr)
		{
			try
			{
				// create the multi-part post string
				string strBoundry = SymphonyConnection.GenerateBoundary();

				// The URL below inserts trans.dest verbatim right after the session id, followed
				// by an empty field, and does no encoding of it.
				string szURL = null;

                // create the request string
                szURL = string.Format("{0}album?{1}&{2}&&Form&album/savepict.xml",
                    con.website, con.sid, trans.dest);

				string postData = null;
				string postSuffix;
				// One encoding is used both for counting and for producing bytes, so the declared
				// Content-Length matches what is actually written.
				Encoding encoding = Encoding.UTF8;

				string after = trans.after;
				// The form describes a one-row matrix, which matches the fields indexed [1] below.
				// Album.Item.After is therefore sent twice, once plain and once as row 1.
				int numRows = 1;

				// The prefix ends with the file part's headers and a blank line, so the next bytes
				// written to the stream are taken as file content. displayName serves both as the
				// title and as the part's filename, and it is inserted without escaping.
				postData = string.Format(
					"--{0}\r\n" + // uid
					"Content-Disposition: form-data; name=\"OnError:Pict.Save\"\r\n" +
					"\r\n" +
					"album/savepict.xml\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.After\"\r\n" +
					"\r\n" +
					"{1}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Form.Matrix.Rows\"\r\n" +
					"\r\n" +
					"{2}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.After[1]\"\r\n" +
					"\r\n" +
					"{1}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.Title[1]\"\r\n" +
					"\r\n" +
					"{3}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.Desc[1]\"\r\n" +
					"\r\n" +
					"\r\n" + // no comments allowed for now
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item._CheckAttach(Pict[1])\"; filename=\"{3}\"\r\n" +
					"Content-Type: {4}\r\n" +
					"\r\n",
					strBoundry, after, numRows, trans.displayName, trans.ContentType);

				// this is to store post info
				postSuffix = string.Format("\r\n--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Pict.Save\"\r\n" +
					"\r\n" +
					"Save\r\n" +
					"--{0}" +
					"--\r\n", strBoundry);

				// The total covers prefix, file and suffix. For example, a 600-byte prefix, a
				// 120-byte suffix and a 50,000-byte file give a Content-Length of 50,720.
				long contentLength = encoding.GetByteCount(postData) + encoding.GetByteCount(postSuffix) + trans.totalSize;

				// create buffer of post data
				Byte[] postBuffer = encoding.GetBytes(postData);

				// create request with header info and content-length
				HttpWebRequest webRequest = con.HttpPOSTRequest(szURL, contentLength, ContentType.MultiPart, strBoundry);
				
				// Send it 
				Stream requestStream = webRequest.GetRequestStream();

                // write the content first
                requestStream.Write(postBuffer, 0, postBuffer.Length);

                // When the transfer carries a Tag, that page is also given to the stream
                // constructor. Without one, the shorter constructor is used instead.
                if (trans.Tag != null)
                {
                    ostr = new ConnectionOutputStream(requestStream, postSuffix, webRequest, trans, (AlbumPage)trans.Tag);
                }
                else
                {
                    ostr = new ConnectionOutputStream(requestStream, postSuffix, webRequest, trans);
                }

                // The reply is parsed only when the stream closes, so StatusOK from this method
                // means just that the request was opened and the prefix was written.
                ostr.Closed += new StreamClosedEventHandler(this.Album_UploadStreamClosed);
                return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
            }
            catch (Exception e)
            {
                // The caller receives null on failure and has no stream to write to.
                ostr = null;
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
		}

		/// <summary>
		/// Removes several photos with a single POST addressed to the first photo's page. Photos
		/// that sit on other pages are left out of the request without any error. The first photo
		/// always matches its own page, so at least one id is selected.
		/// </summary>
		public ConnectionStatus Album_DeletePhotos(AlbumPhoto[] photos)
		{
			try
			{
				// Null or empty input returns OK at once, without any network call.
				if (photos == null || photos.Length == 0)
				{
					return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
				}

                AlbumPage page = photos[0].Parent;
                AlbumData album = page.Parent;

                string owner = album.Owner;
                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&{4}&&Form&album/status.xml",
                    con.website, con.sid, owner, album.id, page.id);

                // create the post
                string data = "Pict.Remove=Remove&OnError:Pict.Remove=album/status.xml";
                foreach (AlbumPhoto photo in photos)
                {
                    // Pages are compared by id string rather than by object reference.
                    if (photo.Parent.id.Equals(page.id))
                    { // same page - otherwise it's an error
                        // The ids are inserted without URL encoding. For example, photos a1 and a2
                        // add "&Sel.a1=on&Sel.a2=on" to the body.
                        data += String.Format("&Sel.{0}=on", photo.id);
                    }
                }

                Encoding encoding = Encoding.UTF8;
                // The Content-Length is the UTF-8 byte count of the body string, and the same
                // string is encoded on the next line.
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                // create request 
                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                // The reply root is not needed for a delete, so only the status is returned.
                return HandlePostRequest(webRequest, dataBuffer, "del photos", out root);
            }
            catch (Exception e)
            {
                // Logged and returned as a failure rather than thrown to the caller.
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// The array order becomes the new page order, because each page is sent with its array
        /// index as its position.
        /// </summary>
        public ConnectionStatus Album_PagesReorder(AlbumPage[] pages)
        {
            try
            {
                // Null or empty input returns OK without sending a request.
                if (pages == null || pages.Length == 0)
                {
                    return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
                }

                // The target album is the first page's album, and its owner is used in the URL.
                AlbumData album = pages[0].Parent;
                string owner = album.Owner;
                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&&&Form&album/status.xml",
                    con.website, con.sid, owner, album.id);

                // create the post
                string data = "Album.Reorder=Reorder&OnError:Album.Reorder=album/status.xml";
                for (int i = 0; i < pages.Length; i++)
                {
                    AlbumPage page = pages[i];
                    // Pages belonging to other albums are skipped, but i still counts them, so the
                    // numbers sent can have gaps. For example, [p7, x9 from another album, p3]
                    // sends ORD.p7=0 and ORD.p3=2.
                    if (page.Parent.id.Equals(album.id))
                    { // same album - otherwise it's an error
                        data += string.Format("&ORD.{0}={1}", page.id, i);
                    }
                }

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                // create request 
                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                // Only the status of the reorder is returned; the reply body is not used further.
                return HandlePostRequest(webRequest, dataBuffer, "reorder pages", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// Repositions an album among the current user's albums. The URL uses con.username rather
        /// than album.Owner, which matches the local check that both albums belong to the user.
        /// </summary>
        public ConnectionStatus Album_MoveAlbum(AlbumData album, AlbumData afterAlbum)
        {
            try
            {
                // Refused locally before any request when either the album or a non-null anchor
                // album is not IsMine.
                if (!album.IsMine || (afterAlbum != null && !afterAlbum.IsMine))
                {
                    return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, "Cannot reorder somebody else's albums.");
                }

                // get the album
                string url = string.Format("{0}album?{1}&{2}&root&&{3}&Form&album/status.xml",
                    con.website, con.sid, con.username, album.id);

                // create the post
                string data = "Album.Save=Save&OnError:Album.Save=album/status.xml";
                // "*" is the same start-of-list marker that Album_MovePages uses, so a null
                // afterAlbum places the album first.
                string after = "*";
                if (afterAlbum != null)
                {
                    after = afterAlbum.id;
                }
                // For example, an anchor album with id a5 adds "&Album.Item.After=a5" to the body.
                data += string.Format("&Album.Item.After={0}", after);

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                // create request 
                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "move album", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// Moves or copies pages from the first page's album into destAlbum. endPage takes
        /// priority: the pages go after destAlbum's last page, or to the start if it has none.
        /// Otherwise they go after afterPage when it belongs to destAlbum, and to the start in
        /// every other case.
        /// </summary>
        public ConnectionStatus Album_MovePages(AlbumPage[] pages, AlbumData destAlbum, bool copy, bool endPage, AlbumPage afterPage)
        {
            try
            {
                // A missing destination is also treated as nothing to do and returns OK without
                // sending a request.
                if (pages == null || pages.Length == 0 || destAlbum == null)
                {
                    return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
                }

                AlbumData album = pages[0].Parent;
                string owner = album.Owner;

                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&&&Form&album/status.xml",
                    con.website, con.sid, owner, album.id);

                // create the post
                string data;
                // The copy flag switches both the action field and its matching OnError field
                // together.
                if (!copy) {
                    data = "Page.Move=Move&OnError:Page.Move=album/status.xml";
                } else {
                    data = "Page.Copy=Copy&OnError:Page.Copy=album/status.xml";
                }
                
                foreach (AlbumPage page in pages)
                {
                    // Only pages from the source album are selected; pages from any other album
                    // are skipped.
                    if (page.Parent.id.Equals(album.id))
                    { // same album - otherwise it's an error
                        data += string.Format("&Sel.{0}=on", page.id);
                    }
                }

                // The anchor is kept only when it belongs to the destination album, compared with
                // Equals on the album object rather than on id. Otherwise the pages go to the
                // start.
                if ((afterPage != null) && !afterPage.Parent.Equals(destAlbum))
                {
                    afterPage = null;
                }

                string after = "*"; // default - put at the beginning
                if (endPage)
                {
                    // The last page is taken from the local Pages list, so it reflects whatever
                    // the client last loaded for the destination album.
                    if (destAlbum.Pages.Count > 0)
                    {
                        after = ((AlbumPage)destAlbum.Pages[destAlbum.Pages.Count - 1]).id;
                    }
                }
                else
                {
                    if (afterPage != null)
                    {
                        after = afterPage.id;
                    }
                }
                // For example, destination album d1 with local pages [q1, q2] and endPage set
                // gives "&Album.Place.After=/root/d1/q2".
                data += string.Format("&Album.Place.After=/root/{0}/{1}", destAlbum.id, after);

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                // create request 
                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "move pages", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// Detaches a linked photo with a GET request and refreshes the local photo from the reply.
        /// Photos whose isLink flag is not set, and a null photo, return OK without any request.
        /// The reply handling follows the same shape as HandlePostRequest.
        /// </summary>
        public ConnectionStatus Album_DetachPhoto(AlbumPhoto photo)
        {
            try
            {
                if (photo == null || !photo.isLink)
                {
                    return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
                }
                AlbumPage page = photo.Parent;
                AlbumData album = page.Parent;

                string owner = album.Owner;

                // create the post
                string url = string.Format("{0}album?{1}&{2}&{3}&{4}&{5}&Pict.Detach&album/status.xml&.SetIf:ShowPhoto",
                    con.website, con.sid, owner, album.id, page.id, photo.id);

                HttpWebResponse webResponse = SymphonyConnection.HttpGETRequest(url);

                ConnectionStatusTypes s = con.CheckErrorHeader(webResponse);
                string name = "Detach photo";

                // An album-error header still comes with an XML body carrying Status and Message,
                // so it is parsed the same way as OK. Any other header status is only logged to
                // the debug window.
                switch (s)
                {
                    case ConnectionStatusTypes.StatusOK:
                    case ConnectionStatusTypes.StatusAlbumError:
                        {
                            XmlDocument doc = new XmlDocument();
                            // The whole body is loaded before the response is closed, because
                            // closing it first would cut off the stream.
                            doc.Load(webResponse.GetResponseStream());
                            webResponse.Close();
                            SymphonyMain.DebugWindow.AddDebug(name + " - response", doc.OuterXml);

                            XmlNode root = SF_utils.getSon(doc, con.RootXmlTag);

                            string status = SF_utils.getSonInnerText(root, "Status");
                            XmlNode quotaInfo = SF_utils.getSon(root, "QuotaInfo");
                            if (quotaInfo != null)
                            {
                                con.UpdateQuotas(quotaInfo);
                            }

                            XmlNode photoNode = SF_utils.getSon(root, "Photo");
                            if (photoNode != null)
                            {
                                // The photo is updated whenever the reply contains a Photo node,
                                // even when the Status text is not OK.
                                photo.FromXml(photoNode);
                            }

                            string msg = "";
                            // Only the exact Status "OK" counts as success here. Any other text
                            // takes the server's Message as the failure reason.
                            if (status == "OK")
                            {
                                s = ConnectionStatusTypes.StatusOK;
                            }
                            else
                            {
                                s = ConnectionStatusTypes.StatusFailure;
                                msg = SF_utils.getSonInnerTextHandleBR(root, "Message");
                            }
                            return new ConnectionStatus(s, msg);
                        }
                    default:
                        // The raw body is logged to the debug window before the response is
                        // closed.
                        SymphonyMain.DebugWindow.AddDebug(name + " - response", webResponse.GetResponseStream());
                        webResponse.Close();
                        return new ConnectionStatus(s, "");
                }
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// Renames an album. The album is addressed as an item under root with the owner in the
        /// URL. Title and description are URL-encoded because they go into a form-encoded body.
        /// </summary>
        public ConnectionStatus Album_UpdateAlbumNames(AlbumData album, string title, string desc)
		{
			try
			{
				// get the album
				string owner = album.Owner;
				string url = string.Format("{0}album?{1}&{2}&root&&{3}&Form&album/status.xml",
					con.website, con.sid, owner, album.id);

				string data = string.Format("Album.Save=Save&Album.Item.Title={0}&Album.Item.Desc={1}&OnError:Album.Save=album/status.xml",
					System.Web.HttpUtility.UrlEncode(title), System.Web.HttpUtility.UrlEncode(desc));
				// create request 
				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);
				HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "update album", out root);
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Saves a new title and description for a page. page.id fills both of the last two URL
		/// slots through {4}.
		/// </summary>
		public ConnectionStatus Album_UpdatePage(AlbumPage page, string title, string desc)
		{
			try
			{
                AlbumData album = page.Parent;
				string owner = album.Owner;
				// get the album
				string url = string.Format("{0}album?{1}&{2}&{3}&{4}&{4}&Form&album/status.xml",
					con.website, con.sid, owner, album.id, page.id);

				// The save action is Page.Save, but the field names stay Album.Item.Title and
				// Album.Item.Desc, the same names used for albums and photos.
				string data = string.Format("Page.Save=Save&Album.Item.Title={0}&Album.Item.Desc={1}&OnError:Page.Save=album/status.xml",
					System.Web.HttpUtility.UrlEncode(title), System.Web.HttpUtility.UrlEncode(desc));

				// create request 
				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);

                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "update page", out root);
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Saves a new title and description for a single photo, addressed by owner, album id, page
		/// id and photo id in the URL.
		/// </summary>
		public ConnectionStatus Album_UpdatePhoto(AlbumPhoto photo, string title, string desc)
		{
			try
			{
                AlbumPage page = photo.Parent;
                AlbumData album = page.Parent;
				string owner = album.Owner;
				// get the album
				string url = string.Format("{0}album?{1}&{2}&{3}&{4}&{5}&Form&album/status.xml",
					con.website, con.sid, owner, album.id, page.id, photo.id);

				string data = string.Format("Pict.Save=Save&Album.Item.Title={0}&Album.Item.Desc={1}&OnError:Pict.Save=album/status.xml",
					System.Web.HttpUtility.UrlEncode(title), System.Web.HttpUtility.UrlEncode(desc));

				// create request 
				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);

				HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "update photo", out root);
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Moves or copies photos from the first photo's page to destPage. Photos that are not on
		/// that page are left out of the request without any error.
		/// </summary>
		public ConnectionStatus Album_MovePhotos(AlbumPhoto[] photos, AlbumPage destPage, bool copy)
		{
			try
			{

				// A null destination returns OK, just like empty input, and no request is sent.
				if (photos == null || photos.Length == 0 || destPage == null)
				{
					return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
				}

                AlbumPage srcPage = photos[0].Parent;
                AlbumData srcAlbum = srcPage.Parent;
                AlbumData destAlbum = destPage.Parent;

                string owner = srcAlbum.Owner;

                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&{4}&&Form&album/status.xml",
                    con.website, con.sid, owner, srcAlbum.id, srcPage.id);

                // create the post
                string data = "Pict.Move=Move&OnError:Pict.Move=album/status.xml";
                if (copy)
                {
                    // Copying replaces the whole body prefix, including the OnError field.
                    data = "Pict.Copy=Copy&OnError:Pict.Copy=album/status.xml";
                }
                foreach (AlbumPhoto photo in photos)
                {
                    if (photo.Parent.id.Equals(srcPage.id))
                    { // same page - otherwise it's an error
                        data += String.Format("&Sel.{0}=on", photo.id);
                    }
                }
                // The destination has no root prefix and ends with a slash. For example, page g2
                // in album d1 gives "/d1/g2/".
                data += string.Format("&Album.Place.After=/{0}/{1}/", destAlbum.id, destPage.id);

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                // create request 
                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "move photos", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

		/// <summary>
		/// Deletes pages of the first page's album using a multipart body, unlike the form-encoded
		/// deletes. Pages that belong to other albums are skipped.
		/// </summary>
		public ConnectionStatus Album_DeletePages(AlbumPage[] pages)
		{
			try
			{
				if (pages == null || pages.Length == 0)
				{
					return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
				}

                AlbumData album = pages[0].Parent;

                string owner = album.Owner;
                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&&&Form&album/status.xml",
                    con.website, con.sid, owner, album.id);

                // get the boundary string
                string boundary = SymphonyConnection.GenerateBoundary();
                // create the post data
                string data = string.Format("--{0}\r\n" +
                    "Content-Disposition: form-data; name=\"OnError:Page.Remove\"\r\n" +
                    "\r\n" +
                    "album/status.xml\r\n", boundary);
                foreach (AlbumPage page in pages)
                {
                    if (page.Parent.id.Equals(album.id))
                    { // same album - otherwise it's an error
                        // Each selected page adds its own part; the field name here uses uppercase
                        // SEL.
                        data += string.Format("--{0}\r\nContent-Disposition: form-data; name=\"SEL.{1}\"\r\n\r\non\r\n",
                            boundary, page.id);
                    }
                }
                // delete command
                data += string.Format("--{0}\r\n" +
                    "Content-Disposition: form-data; name=\"Page.Remove\"\r\n" +
                    "\r\n" +
                    "Remove\r\n" +
                    "--{0}--\r\n", boundary);

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                // create request 
                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.MultiPart, boundary);
                // Unlike the form-encoded calls, the generated boundary is passed to the request
                // so its Content-Type header matches the body.
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "del pages", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

		/// <summary>
		/// Deletes several albums in one request under the first album's owner. Every album's id is
		/// selected, with no check of owner or parent.
		/// </summary>
		public ConnectionStatus Album_DeleteAlbums(AlbumData[] albums)
		{
			try
			{
				// Null or empty input returns OK without sending a request.
				if (albums == null || albums.Length == 0)
				{
					return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
				}

				// assume same owner for all albums here
				string owner = albums[0].Owner;
				string url = string.Format("{0}album?{1}&{2}&root&&&Form&album/status.xml",
					con.website, con.sid, owner);

                // create the post
                string data = "Album.Remove=Delete&OnError:Album.Remove=album/status.xml";
                foreach (AlbumData album in albums)
				{
					data += string.Format("&SEL.{0}=on", album.id);
				}

				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);

				HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "del albums", out root);
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Takes two round trips. It first fetches the user's default permissions and aborts if
		/// that fails, then posts the new album with those permissions appended. On success only
		/// id, title, description and pages are filled from the reply. The album is returned in
		/// s.Tag and is not added to any album list here.
		/// </summary>
		public ConnectionStatus Album_CreateNewAlbum(string title, string description)
		{
			try
			{
                SymphonyPermissions perms;
                // A null album makes Album_GetPermissions ask for the defaults at the user's root.
                ConnectionStatus tmpStatus = Album_GetPermissions(null);
                if (tmpStatus.Status == ConnectionStatusTypes.StatusOK)
                {
                    perms = (SymphonyPermissions)tmpStatus.Tag;
                }
                else
                {
                    // The failure keeps the original status and prefixes its message so the cause
                    // stays visible to the user.
                    return new ConnectionStatus(tmpStatus.Status, "Can't get default permissions:\r\n" + tmpStatus.Message);
                }

				string url = string.Format("{0}album?{1}&{2}&root&&&Form&album/savealbum.xml",
					con.website, con.sid, con.username);

				// String.Format writes a null argument as an empty string, so Album.Item.After is
				// sent with an empty value.
				string after = null;
				string data = String.Format(
					"OnError:Album.Save=album/savealbum.xml" +
					"&Album.Item.After={0}" +
					"&Album.Item.Title={1}" +
					"&Album.Item.Desc={2}" +
					"&Album.Save=Save",
					after, System.Web.HttpUtility.UrlEncode(title), System.Web.HttpUtility.UrlEncode(description));

                // The permission fields are appended to the same form body after the album fields.
                data += perms.ToPostData();

				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);

				// create request 
				HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                ConnectionStatus s = HandlePostRequest(webRequest, dataBuffer, "new album", out root);
                if (s.Status == ConnectionStatusTypes.StatusOK)
                {
                    AlbumData album = new AlbumData();
                    album.id = SF_utils.getSonInnerText(root, "ID");
                    album.title = SF_utils.getSonInnerTextHandleBR(root, "Title");
                    album.desc = SF_utils.getSonInnerTextHandleBR(root, "Desc");

                    // now get the root - then we can fill things up
                    for(XmlNode pageNode = SF_utils.getSon(root, "Page");
                        pageNode != null;
                        pageNode = SF_utils.getSibling(pageNode, "Page"))
                    {
                        // Each Page node in the reply becomes a page created through the new album
                        // and then filled from XML.
                        AlbumPage page = album.CreateNewPage();
                        page.FromXml(pageNode);
                    }

                    // Callers read the new album from s.Tag, which is set only on success.
                    s.Tag = album;
                }
                return s;
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Creates a page in the given album using a multipart body. Cols and Rows are fixed at 4,
		/// and After is sent empty because null formats as an empty string. Title and description
		/// are inserted raw, since multipart fields need no URL encoding. On success the new page
		/// is built through album.CreateNewPage and returned in s.Tag.
		/// </summary>
		public ConnectionStatus Album_CreateNewPage(AlbumData album, string title, string description)
		{
			try
			{
                string owner = album.Owner;
				// get the album
				string url = string.Format("{0}album?{1}&{2}&{3}&&&Form&album/savepage.xml",
					con.website, con.sid, owner, album.id);

				string after = null;

				string boundary = SymphonyConnection.GenerateBoundary();
				string data = string.Format("--{0}\r\n" +
					"Content-Disposition: form-data; name=\"OnError:Page.Save\"\r\n" +
					"\r\n" +
					"album/savepage.xml\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.After\"\r\n" +
					"\r\n" +
					"{1}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.Title\"\r\n" +
					"\r\n" +
					"{2}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.Desc\"\r\n" +
					"\r\n" +
					"{3}\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.Cols\"\r\n" +
					"\r\n" +
					"4\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Album.Item.Rows\"\r\n" +
					"\r\n" +
					"4\r\n" +
					"--{0}\r\n" +
					"Content-Disposition: form-data; name=\"Page.Save\"\r\n" +
					"\r\n" +
					"Save\r\n" +
					"--{0}--\r\n",	// end multipart
					boundary, after, title, description);

				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);

				// create request 
				HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.MultiPart, boundary);
                XmlNode root;
                ConnectionStatus s = HandlePostRequest(webRequest, dataBuffer, "new page", out root);
                if (s.Status == ConnectionStatusTypes.StatusOK)
                {
                    // The reply is expected to contain a Page node describing the page the server
                    // just created.
                    XmlNode page = SF_utils.getSon(root, "Page");

                    AlbumPage newPage = album.CreateNewPage();
                    newPage.FromXml(page);
                    s.Tag = newPage;
                }
                return s;
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

		/// <summary>
		/// Reads permissions into a SymphonyPermissions object returned in Tag. With an album, it
		/// selects that album through SEL and DisplaySelected. With null, it reads the user's root
		/// settings under con.username. The result is OK whenever the header check passes and the
		/// XML parses.
		/// </summary>
		public ConnectionStatus Album_GetPermissions(AlbumData album)
		{
			try
			{
                string url;
                if (album != null)
                {
                    string owner = album.Owner;
                    url = string.Format("{0}album?{1}&{2}&{3}&&&Form&" +
                        "album/album_permissions.xml" +
                        "&SEL.{3}=on" +
                        "&Album.DisplaySelected=on" +
                        "&OnAction:Album.DisplaySelected=album/album_permissions.xml" +
                        "&OnError:Album.DisplaySelected=album/album_permissions.xml",
                    con.website, con.sid, owner, album.id);
                }
                else
                {
                    url = string.Format("{0}album?{1}&{2}&root&&&Album.Display&album/album_permissions.xml",
                        con.website, con.sid, con.username);
                }
                HttpWebResponse webResponse = SymphonyConnection.HttpGETRequest(url);

                // A bad header closes the response and returns that status with an empty message,
                // leaving Tag unset.
                ConnectionStatusTypes s = con.CheckErrorHeader(webResponse);
                if (s != ConnectionStatusTypes.StatusOK)
                {
                    webResponse.Close();
                    return new ConnectionStatus(s, "");
                }

				XmlDocument doc = new XmlDocument();
                // The body is loaded fully before the response is closed.
                doc.Load(webResponse.GetResponseStream());
                webResponse.Close();
				SymphonyMain.DebugWindow.AddDebug("album get permissions response", doc.OuterXml);

				XmlNode root = SF_utils.getSon(doc, con.RootXmlTag);
                string status = SF_utils.getSonInnerText(root, "Status");
                XmlNode privacySettings = SF_utils.getSon(root, "AlbumPermissions");

                ConnectionStatus result = new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
                // The AlbumPermissions node of the reply is handed to SymphonyPermissions.FromXml
                // to build the object returned in Tag.
                result.Tag = SymphonyPermissions.FromXml(privacySettings);
                return result;
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug("get permissions exception", e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

		/// <summary>
		/// Reloads one page and its photos from the server. The old photo list is cleared only
		/// after the header check passes, so a bad header keeps the previous photos. If parsing
		/// fails after clearing, the list stays empty and the failure is returned.
		/// </summary>
		public ConnectionStatus Album_ReadPage(AlbumPage page)
		{
			try
			{
                AlbumData album = page.Parent;
                string owner = album.Owner;
				string url = string.Format("{0}album?{1}&{2}&{3}&{4}&&Album.Display&album/showpage.xml",
					con.website, con.sid, owner, album.id, page.id);

				HttpWebResponse webResponse = SymphonyConnection.HttpGETRequest(url);

				ConnectionStatusTypes s = con.CheckErrorHeader(webResponse);
				if (s != ConnectionStatusTypes.StatusOK)
				{
					webResponse.Close();
					return new ConnectionStatus(s, "");
				}
				// clear out each page.photos
				page.Photos.Clear();
				XmlDocument doc = new XmlDocument();
				doc.Load(webResponse.GetResponseStream());
				webResponse.Close();
				XmlNode root = SF_utils.getSon(doc, con.RootXmlTag);
				string status = SF_utils.getSonInnerText(root, "Status");

				XmlNode pageNode = SF_utils.getSon(root, "Page");
				page.FromXml(pageNode);
				// now get the Pict[] nodes

				if (status == "PhotosExist")
				{
				for(XmlNode photoNode = SF_utils.getSon(root, "Photo");
					photoNode != null;
					photoNode = SF_utils.getSibling(photoNode, "Photo"))
				{
					AlbumPhoto photo = page.CreateNewPhoto();
					photo.FromXml(photoNode);
				}
						}
				// The read flag and the hash table are updated after every photo is created, so
				// both reflect the complete reloaded list.
				page.PhotosRead = true;
				page.GenerateHashTable();

				return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
			}
			catch(Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug("read page exception", e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Rebuilds a user's whole album list, with pages but no photos, from the full tree reply.
		/// The list held by SymphonyMain.UserAlbums is cleared once the header check passes and
		/// refilled in place. A reply that is not valid XML is reported as a permission problem for
		/// that user.
		/// </summary>
		public ConnectionStatus Album_BuildTree(string user)
		{
			try
			{
				// we'll do just a tree view - no pic nodes for now
				string url = String.Format("{0}album?{1}&{2}&root&&&Album.Display&album/full_tree.xml",
					con.website, con.sid, user);
				HttpWebResponse response = SymphonyConnection.HttpGETRequest(url);

				ConnectionStatusTypes s = con.CheckErrorHeader(response);
				if (s != ConnectionStatusTypes.StatusOK)
				{
					response.Close();
					return new ConnectionStatus(s, "");
				}

                ArrayList albums = SymphonyMain.UserAlbums.GetUserAlbums(user);
                // The list object is cleared in place rather than replaced, so every holder of the
                // same reference sees the new albums.
                albums.Clear();

				XmlDocument doc = new XmlDocument();
                // The body is read fully into a string first and then parsed, so an unparseable
                // reply surfaces as an XmlException.
                string d = SF_utils.ReadToEnd(response.GetResponseStream());
                doc.LoadXml(d);
				XmlNode root = SF_utils.getSon(doc, con.RootXmlTag);

                // update the quotas
                XmlNode quotaInfo = SF_utils.getSon(root, "QuotaInfo");
                if (quotaInfo != null)
                {
                    con.UpdateQuotas(quotaInfo);
                }

				for(XmlNode albumNode = SF_utils.getSon(root, "Album");
					albumNode != null;
					albumNode = SF_utils.getSibling(albumNode, "Album"))
				{
					AlbumData album = new AlbumData();
					album.id = SF_utils.getSonInnerText(albumNode, "ID");
					album.title = SF_utils.getSonInnerTextHandleBR(albumNode, "Title");
					album.desc = SF_utils.getSonInnerTextHandleBR(albumNode, "Desc");
					album.Owner = SF_utils.getSonInnerTextHandleBR(albumNode, "Owner");
                    string t = SF_utils.getSonInnerTextHandleBR(albumNode, "Perms");
                    // Only NoRead and ReadOnly are recognised; any other text, including a missing
                    // Perms node, gives ReadWrite.
                    if (t == "NoRead")
                    {
                        album.Perms = AccessPermissions.NoPermission;
                    }
                    else if (t == "ReadOnly")
                    {
                        album.Perms = AccessPermissions.ReadOnly;
                    }
                    else
                    {
                        album.Perms = AccessPermissions.ReadWrite;
                    }

                    string sizeText = SF_utils.getSonInnerText(albumNode, "Size");
					// Size arrives as hexadecimal text and is converted through
					// SF_utils.HexToLong.
					album.size = SF_utils.HexToLong(sizeText);
                    string numPicsStr = SF_utils.getSonInnerText(albumNode, "NumPics");
					// A null string converts to 0, while non-numeric text throws a
					// FormatException, which is caught by the general handler below.
					album.numPics = Convert.ToInt32(numPicsStr);

                    for(XmlNode pageNode = SF_utils.getSon(albumNode, "Page");
                        pageNode != null;
                        pageNode = SF_utils.getSibling(pageNode, "Page"))
                    {
                        AlbumPage page = album.CreateNewPage();
                        page.FromXml(pageNode);
                    }

					albums.Add(album);
				}
				return new ConnectionStatus(ConnectionStatusTypes.StatusOK,"");
			}
			catch(XmlException e)
			{
				// Any malformed reply, for example a page that is not XML, is reported as a lack
				// of read permission on this user's albums.
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, "You do not have permissions to read " + user + "'s album.");
			}
			catch(Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Rotates a photo on the server through a GET request. Rotate90 and Rotate180 are mapped
		/// to their names, and any other value sends Rotate270. The error header is not checked
		/// here, so the body is always parsed as XML, and a non-XML reply ends in the catch below.
		/// </summary>
		public ConnectionStatus Album_PhotoRotate(AlbumPhoto photo, PhotoRotation angle)
		{
			try
			{
				string angleStr;
				
				if (angle == PhotoRotation.Rotate90)
				{
					angleStr = "Rotate90";
				}
				else if (angle == PhotoRotation.Rotate180)
				{
					angleStr = "Rotate180";
				}
				else
				{
					angleStr = "Rotate270";
				}

                AlbumPage page = photo.Parent;
                AlbumData album = page.Parent;
                string owner = album.Owner;

                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&{4}&{5}&Album.{6}&album/status.xml",
                    con.website, con.sid, owner, album.id, page.id, photo.id, angleStr);

				SymphonyMain.DebugWindow.AddDebug("rotate - request", url);

				HttpWebResponse webResponse = SymphonyConnection.HttpGETRequest(url);
				
				XmlDocument doc = new XmlDocument();
				doc.Load(webResponse.GetResponseStream());
				webResponse.Close();
				SymphonyMain.DebugWindow.AddDebug("rotate - response", doc.OuterXml);

				XmlNode root = SF_utils.getSon(doc, con.RootXmlTag);
				string status = SF_utils.getSonInnerText(root, "Status");
                XmlNode quotaInfo = SF_utils.getSon(root, "QuotaInfo");
                if (quotaInfo != null)
                {
                    con.UpdateQuotas(quotaInfo);
                }
				string msg = "";

				ConnectionStatusTypes connStatus;
				if (status == "OK")
				{
					connStatus = ConnectionStatusTypes.StatusOK;
				}
				else
				{
					connStatus = ConnectionStatusTypes.StatusFailure;
					msg = SF_utils.getSonInnerTextHandleBR(root, "Message");
				}
				return new ConnectionStatus(connStatus, msg);
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		/// <summary>
		/// Rebuilds the tree for the current connection's user.
		/// </summary>
		public ConnectionStatus Album_BuildTree()
		{
			return Album_BuildTree(SymphonyMain.Connection.username);
		}

        /// <summary>
        /// Moves the selected photos to follow moveAfter within the same page, or to the start when
        /// moveAfter is null. On success the page is refreshed from the reply and its photo order
        /// is rebuilt. Existing photo objects are reused by id, and only unknown ids get new
        /// objects.
        /// </summary>
        public ConnectionStatus Album_RearrangePhotos(AlbumPhoto[] photos, AlbumPhoto moveAfter)
		{
			try
			{
				if (photos == null || photos.Length == 0)
				{
					return new ConnectionStatus(ConnectionStatusTypes.StatusOK, "");
				}
                AlbumPage page = photos[0].Parent;
                AlbumData album = page.Parent;

                // An anchor photo on a different page is rejected before any request is sent.
                if ((moveAfter != null) && !moveAfter.Parent.id.Equals(page.id))
				{
					return new ConnectionStatus(ConnectionStatusTypes.StatusFailure,	"Problems rearranging photos");
				}
                string user = album.Owner;

                // get the album
                string url = string.Format("{0}album?{1}&{2}&{3}&{4}&&Form&album/rearrange.xml",
                    con.website, con.sid, user, album.id, page.id);
				string after = "*";
				if (moveAfter != null)
				{
					after = moveAfter.id;
				}
                // The command and its target live in the field name itself. For example, album a1,
                // page p2 and anchor x3 give "Pict.CutPaste/a1/p2/x3=On".
                string data = string.Format("Pict.CutPaste/{0}/{1}/{2}=On&OnError:Pict.CutPaste=album/rearrange.xml", album.id, page.id, after);
				foreach (AlbumPhoto photo in photos)
				{
                    if (photo.Parent.id.Equals(page.id))
					{ // same page - otherwise it's an error
						data += string.Format("&Sel.{0}=on", photo.id);
					}
				}

				Encoding encoding = Encoding.UTF8;
				long contentLength = encoding.GetByteCount(data);
				Byte[] dataBuffer = encoding.GetBytes(data);

				// create request 
				HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                ConnectionStatus s = HandlePostRequest(webRequest, dataBuffer, "rearrange photos", out root);
                // On failure the local page is left untouched.
                if (s.Status != ConnectionStatusTypes.StatusOK)
                {
                    return s;
                }

                // now update page          
                XmlNode pageNode = SF_utils.getSon(root, "Page");
                // numPics is refreshed from the reply here, before it sizes the new order array.
                page.FromXml(pageNode);
                // update the photos order
                AlbumPhoto[] rearPhotos = new AlbumPhoto[page.numPics];
                XmlNode photoNode = SF_utils.getSon(root, "Photo");
                int i = 0;
                for( ; 
                    photoNode != null;
                    photoNode = SF_utils.getSibling(photoNode, "Photo"))
                {
                    string id = SF_utils.getSonInnerText(photoNode, "ID");
                    // A lookup that yields null means the server returned a photo that the client
                    // does not know yet.
                    AlbumPhoto photo = (AlbumPhoto)page.PhotoIDs[id];
                    if (photo == null)
                    {
                        // The unknown photo is created on the page and filled from its node so it
                        // can take its place in the order.
                        photo = page.CreateNewPhoto();
                        photo.FromXml(photoNode);
                    }
                    rearPhotos[i] = photo;
                    i++;
                }
                // The collected array, in reply order, becomes the page's new photo order.
                page.RearrangePhotos(rearPhotos);
                return s;
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// Saves the user's default permissions on the root item. With applyAll set,
        /// Album.Update.Albums=on is added to the body as well.
        /// </summary>
        public ConnectionStatus Album_UpdateDefaultPermissions(SymphonyPermissions perms, bool applyAll)
        {
            try
            {
                string url = string.Format("{0}album?{1}&{2}&root&&root&Form&album/status.xml",
                    con.website, con.sid, con.username);

                string data = "Album.Save=Save&OnError:Album.Save=album/status.xml" + perms.ToPostData();

                if (applyAll)
                {
                    data += "&Album.Update.Albums=on";
                }

                // The full post body, permission fields included, is logged to the debug window.
                SymphonyMain.DebugWindow.AddDebug("update perms post", data);

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "update default permissions", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }

        }

        /// <summary>
        /// Saves one album's permissions, addressing the album under root with its owner in the
        /// URL.
        /// </summary>
        public ConnectionStatus Album_UpdatePermissions(AlbumData album, SymphonyPermissions perms)
        {
            try
            {
                string owner = album.Owner;
                string url = string.Format("{0}album?{1}&{2}&root&&{3}&Form&album/status.xml",
                    con.website, con.sid, owner, album.id);

                string data = "Album.Save=Save&OnError:Album.Save=album/status.xml" + perms.ToPostData();

                SymphonyMain.DebugWindow.AddDebug("update perms post", data);

                Encoding encoding = Encoding.UTF8;
                long contentLength = encoding.GetByteCount(data);
                Byte[] dataBuffer = encoding.GetBytes(data);

                HttpWebRequest webRequest = con.HttpPOSTRequest(url, contentLength, ContentType.WWWForm, null);
                XmlNode root;
                return HandlePostRequest(webRequest, dataBuffer, "update permissions", out root);
            }
            catch (Exception e)
            {
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }

        /// <summary>
        /// Shared tail of the POST operations. It writes the already encoded body, reads the
        /// response, and maps the header status and the XML Status text to a result. respXml is set
        /// only when the body is parsed, and it stays null on other paths, so callers read it only
        /// after a StatusOK result.
        /// </summary>
        private ConnectionStatus HandlePostRequest(HttpWebRequest req, byte[] postBuffer, string name, out XmlNode respXml)
        {
            respXml = null;
            try
            {
                // now send the post request
                Stream requestStream = req.GetRequestStream();
                // The buffer length must equal the Content-Length given when the request was
                // created. The callers ensure this by counting and encoding the same UTF-8 string.
                requestStream.Write(postBuffer, 0, postBuffer.Length);
                // Closing the request stream completes the body before the response is requested.
                requestStream.Close();

                // get back the response - and see if it's really an error
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                ConnectionStatusTypes s = con.CheckErrorHeader(resp);
                // An album-error header still carries an XML body with a Status and a Message, so
                // it is parsed like OK.
                switch (s)
                {
                    case ConnectionStatusTypes.StatusOK:
                    case ConnectionStatusTypes.StatusAlbumError:
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(resp.GetResponseStream());
                            // Closed once read, so that its connection serves the next request.
                            resp.Close();
                            SymphonyMain.DebugWindow.AddDebug(name + " - response", doc.OuterXml);

                            XmlNode root = SF_utils.getSon(doc, con.RootXmlTag);
                            // Assigned before the Status check so callers also receive the root
                            // when the server reports a failure.
                            respXml = root;

                            string status = SF_utils.getSonInnerText(root, "Status");
                            XmlNode quotaInfo = SF_utils.getSon(root, "QuotaInfo");
                            if (quotaInfo != null)
                            {
                                con.UpdateQuotas(quotaInfo);
                            }

                            string msg = "";
                            // Even under an OK header, any Status other than the exact text "OK"
                            // becomes a failure carrying the server's Message.
                            if (status == "OK")
                            {
                                s = ConnectionStatusTypes.StatusOK;
                            }
                            else
                            {
                                s = ConnectionStatusTypes.StatusFailure;
                                msg = SF_utils.getSonInnerTextHandleBR(root, "Message");
                            }

                            return new ConnectionStatus(s, msg);
                        }
                    default:
                        {
                            // The raw body is logged for statuses that do not come with an XML
                            // reply.
                            SymphonyMain.DebugWindow.AddDebug(name + " - response", resp.GetResponseStream());
                            resp.Close();
                            return new ConnectionStatus(s, "");
                        }
                }
            }
            catch (Exception e)
            {
                // Errors thrown by GetResponse, such as a WebException for an HTTP error code, end
                // up here as a failure with their message.
                SymphonyMain.DebugWindow.AddDebug(e);
                return new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
            }
        }
    }
}
