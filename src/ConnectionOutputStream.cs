/*
 * Wraps the request body of an HttpWebRequest for an upload. Callers Write and Flush body bytes,
 * then Close appends the tail text as UTF-8, ends the body, reads the response and checks its
 * error header through the shared connection. On success the response XML's root-tag node goes to
 * Closed handlers in a ConnectionEventArgs; on an error status or exception the outcome is left in
 * Status. Cancel ends the body without the tail and aborts the request. BuildTree turns
 * rootFolder, which is set elsewhere, into a folder tree.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections;

namespace elritor
{
	public class ConnectionOutputStream
	{
		// fields
		//
		public Stream OutputStream;
		/// <summary>
		/// Text that Close writes after the caller's bytes, just before the body is ended.
		/// </summary>
		private string Tail;

        public event StreamClosedEventHandler Closed;

        /// <summary>
        /// Read from SymphonyMain.Connection when the object is constructed.
        /// </summary>
        private SymphonyConnection con = SymphonyMain.Connection;

        private TransferDetails trans;
        private HttpWebRequest request;
        public System.Xml.XmlNode rootFolder = null;
		public BCItem bcitem = null; //2.0
        public AlbumPage page;
        /// <summary>
        /// Set only on Close's failure paths; it stays null when Closed was raised.
        /// </summary>
        public ConnectionStatus Status;
        public string Id;
//===============================================================
        public ConnectionOutputStream(Stream outputStream, string tail, HttpWebRequest req, TransferDetails trans)
		{
			this.OutputStream = outputStream;
			this.Tail = tail;
            this.request = req;
            this.trans = trans;
		}
//===============================================================
        public ConnectionOutputStream(Stream outputStream, string tail, HttpWebRequest req, TransferDetails trans, AlbumPage apage)
		{
			this.OutputStream = outputStream;
			this.Tail = tail;
            this.request = req;
            this.trans = trans;
            this.page = apage;
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			OutputStream.Write(buffer, offset, count);
		}

        public void Flush()
		{
            OutputStream.Flush();
		}
        /// <summary>
        /// Closes the body without writing the tail and aborts the request, which frees its
        /// connection, as no response is read.
        /// </summary>
        public void Cancel()
		{
			try
			{
				OutputStream.Close();
			}
			finally
			{
				request.Abort();
			}
		}
		public void Close()
		{
			try
			{
                byte[] buffer = Encoding.UTF8.GetBytes(Tail);
                OutputStream.Write(buffer, 0, buffer.Length);
                OutputStream.Close();

				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				ConnectionStatusTypes uploadStatus = con.CheckErrorHeader(response);

				// any error reported?
				if(uploadStatus != ConnectionStatusTypes.StatusOK)
				{
					// An album error on an album transfer is not treated as a failure: the
					// response is parsed and raised through Closed like a success.
					if(!(uploadStatus == ConnectionStatusTypes.StatusAlbumError &&
						trans.type == TransferType.Album))
					{
						SymphonyMain.DebugWindow.AddDebug("upload error", response.GetResponseStream());
						response.Close();
						Status = new ConnectionStatus(uploadStatus, "");
						return;
					}
				}

				XmlDocument doc = new XmlDocument();
				doc.Load(response.GetResponseStream());
				response.Close();

				// The node under the document named by the connection's RootXmlTag becomes the
				// event's response root.
				XmlNode uploadDoc = SF_utils.getSon(doc, con.RootXmlTag);
				ConnectionEventArgs e = new ConnectionEventArgs(uploadDoc, trans);
				// Raise Closed event
				if(Closed != null)
				{
					Closed(this, e);
				}
			}
			catch(Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
				// frees the request's stream and connection, which a failure left open
				request.Abort();
				Status = new ConnectionStatus(ConnectionStatusTypes.StatusFailure, e.Message);
			}
		}

		public TreeFolder BuildTree(Hashtable foldersTable)
		{
			// Gives null until rootFolder has been set.
			if(rootFolder == null)
			{
				return null;
			}
			TreeFolder tree = new TreeFolder();
			// The root node has id "0" and shows the user name.
			tree._id = "0";
			tree._name = con.username;
			tree.Text = con.username;
			// Cleared first so the table holds only the folders found in this build.
			foldersTable.Clear();
			SymphonyConnection.XmlAnalyze_BCtree(rootFolder, tree, foldersTable, true);
			return tree;
		}

    } // end of class
} // end of namespace
