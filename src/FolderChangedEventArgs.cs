/*
 * Event data holding the newly chosen TreeFolder and an InnerAction flag, both set once by the
 * constructor.
 */
using System;

namespace elritor
{
	public class FolderChangedEventArgs : System.EventArgs
	{
		public TreeFolder NewFolder;

		public bool InnerAction;
		
		public FolderChangedEventArgs(TreeFolder newFolder, bool inner)
		{
			this.NewFolder = newFolder;
			this.InnerAction = inner;
		}
	}
}
