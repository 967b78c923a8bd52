/*
 * UploadStatus adds an upload's item id, modification time, size and description to a
 * ConnectionStatus, and ConnectionEventArgs carries a response XML node and its transfer details
 * to event handlers.
 */
using System;
using System.Xml;

namespace elritor
{
	public class UploadStatus : ConnectionStatus
	{
		public readonly string ItemID;
		public readonly string ModifTime;
		public readonly string Size;
		public readonly string Description;
		public UploadStatus(ConnectionStatusTypes status, string message, string id, string modTime, string size, string desc)
		: base(status, message)
		{
			ItemID = id;
			ModifTime = modTime;
			Size = size;
			Description = desc;
		}
	}// end of class

	public class ConnectionEventArgs : EventArgs
	{
		public XmlNode ResponseXmlRoot;
		public TransferDetails Transfer;

		public ConnectionEventArgs(XmlNode root, TransferDetails trans)
		{
			ResponseXmlRoot = root;
			Transfer = trans;
		}
	}
	
} // end of namespace
