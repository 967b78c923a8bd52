using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the photo list: Title, File Size, Description, Upload Time, Resolution, File Name
	/// </summary>
	public class AlbumPhotoListItem : ListViewItem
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
		/// Rewrites the row from the photo; from another thread it is done on the list's thread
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
			this.Text = Photo.Title == null ? "" : Photo.Title;
			int col = 1;
			UpdateSubItem(SF_utils.FileSizeToString(Photo.fileSize), ref col);
			UpdateSubItem(Photo.desc, ref col);
			UpdateSubItem(Photo.uploadDate == 0 ? "" : SF_utils.TimeStamp2String(Photo.uploadDate), ref col);
			UpdateSubItem(String.Format("{0}x{1}", Photo.width, Photo.height), ref col);
			UpdateSubItem(Photo.fileName, ref col);
		}

		/// <summary>
		/// Copies this row's selection to the photo's thumbnail
		/// </summary>
		public void UpdateThumbnailSelection()
		{
			ThumbnailItem thumb = Photo.Item;
			// Flag stops the thumbnail from setting this row back while the selection is being
			// mirrored to it.
			if (thumb != null && !Photo.Flag)
			{
				Photo.Flag = true;
				thumb.Selected = this.Selected;
				Photo.Flag = false;
			}
		}
	}
}
