using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the photo list: Title, File Size, Description, Upload Time, Resolution, File Name
	/// </summary>
	public class AlbumPhotoListItem : AlbumRowItem
	{
		/// <summary>
		/// The photo shown in this row
		/// </summary>
		public AlbumPhoto Photo;

		/// <summary>
		/// Constructs the row of a photo and makes it the photo's ListItem
		/// </summary>
		/// <param name="photo">The photo to show</param>
		public AlbumPhotoListItem(AlbumPhoto photo)
		{
			Photo = photo;
			photo.ListItem = this;
			// The list draws from the remote icon lists: the icon of the file's type.
			this.ImageIndex = SymphonyMain.RemoteImages.GetImageIndex(photo.fileName);
			Refresh();
		}

		/// <summary>
		/// Writes the row from the photo
		/// </summary>
		protected override void Write()
		{
			this.Text = Photo.Title == null ? "" : Photo.Title;
			SF_utils.SetSubItems(this, SF_utils.FileSizeToString(Photo.fileSize), Photo.desc,
				Photo.uploadDate == 0 ? "" : SF_utils.TimeStamp2String(Photo.uploadDate),
				String.Format("{0}x{1}", Photo.width, Photo.height), Photo.fileName);
		}

		/// <summary>
		/// Copies this row's selection to the photo's thumbnail
		/// </summary>
		public void UpdateThumbnailSelection()
		{
			ThumbnailItem thumb = Photo.Item;
			// MirroringSelection stops the thumbnail from setting this row back while the selection is being
			// mirrored to it.
			if (thumb != null && !Photo.MirroringSelection)
			{
				Photo.MirroringSelection = true;
				thumb.Selected = this.Selected;
				Photo.MirroringSelection = false;
			}
		}
	}
}
