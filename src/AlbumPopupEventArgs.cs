using System;
using System.Windows.Forms;

namespace elritor
{

	/// <summary>
	/// EventArgs for the AlbumPagesListMenu.Selected event.
	/// </summary>
	public class AlbumPopupEventArgs : EventArgs
	{

		/// <summary>
		/// Page is the page the user clicked, and DragArgs is the drag operation that opened the
		/// menu.
		/// </summary>
		public AlbumPage Page;
		public DragEventArgs DragArgs;


		public AlbumPopupEventArgs( AlbumPage page, DragEventArgs args )
		{
			Page = page;
			DragArgs = args;
		}


	}


}
