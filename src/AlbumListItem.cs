using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the album list: Title, Owner, #Pages, #Photos, Size, Description
	/// </summary>
	public class AlbumListItem : ListViewItem
	{
		/// <summary>
		/// The album shown in this row
		/// </summary>
		public AlbumData Album;

		/// <summary>
		/// Constructs the row of an album and makes it the album's ListItem
		/// </summary>
		/// <param name="album">The album to show</param>
		public AlbumListItem(AlbumData album)
		{
			Album = album;
			album.ListItem = this;
			// The same icons as AlbumPanel's selection handler: own 0, read-only 4, writable 6.
			string user = SymphonyMain.Connection.username;
			if (user != null && user.Equals(album.Owner))	this.ImageIndex = 0;
			else if (album.ReadOnly)						this.ImageIndex = 4;
			else											this.ImageIndex = 6;
			Refresh();
		}

		private void UpdateSubItem(string val, ref int subIndex)
		{
			if (val == null) val = "";
			if (this.SubItems.Count <= subIndex)
			{
				this.SubItems.Add(val);
			}
			else
			{
				this.SubItems[subIndex].Text = val;
			}
			subIndex++;
		}

		/// <summary>
		/// Rewrites the row from the album; from another thread it is done on the list's thread
		/// </summary>
		public void Refresh()
		{
			ListView list = this.ListView;
			if (list != null && list.InvokeRequired)
			{
				// Posted, not sent: the upload thread must not wait for a busy UI thread.
				try { list.BeginInvoke(new MethodInvoker(Refresh)); } catch (InvalidOperationException) {}
				return;
			}
			this.Text = Album.Title == null ? "" : Album.Title;
			int col = 1;
			UpdateSubItem(Album.Owner, ref col);
			UpdateSubItem(Album.Pages.Count.ToString(), ref col);
			UpdateSubItem(Album.numPics.ToString(), ref col);
			UpdateSubItem(SF_utils.FileSizeToString(Album.size), ref col);
			UpdateSubItem(Album.desc, ref col);
		}
	}
}
