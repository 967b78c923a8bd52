using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the album list: Title, Owner, #Pages, #Photos, Size, Description
	/// </summary>
	public class AlbumListItem : AlbumRowItem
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

		/// <summary>
		/// Writes the row from the album
		/// </summary>
		protected override void Write()
		{
			this.Text = Album.Title == null ? "" : Album.Title;
			SF_utils.SetSubItems(this, Album.Owner, Album.Pages.Count.ToString(), Album.numPics.ToString(),
				SF_utils.FileSizeToString(Album.size), Album.desc);
		}
	}
}
