using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the album, page or photo list, written from what it shows
	/// </summary>
	public abstract class AlbumRowItem : ListViewItem
	{
		/// <summary>
		/// Rewrites the row; from another thread it is done on the list's thread
		/// </summary>
		public void Refresh()
		{
			if (SF_utils.OnOwnThread(this.ListView, Refresh))
				Write();
		}

		/// <summary>
		/// Writes the row's text and columns
		/// </summary>
		protected abstract void Write();
	}
}
