using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the page list: Title, #Photos, Size, Description
	/// </summary>
	public class AlbumPageListItem : AlbumRowItem
	{
		/// <summary>
		/// The page shown in this row
		/// </summary>
		public AlbumPage Page;

		/// <summary>
		/// Constructs the row of a page and makes it the page's ListItem
		/// </summary>
		/// <param name="page">The page to show</param>
		public AlbumPageListItem(AlbumPage page)
		{
			Page = page;
			page.ListItem = this;
			// The unselected page icon, as AlbumPanel's selection handler sets it.
			this.ImageIndex = 2;
			Refresh();
		}

		/// <summary>
		/// Writes the row from the page
		/// </summary>
		protected override void Write()
		{
			this.Text = Page.Title;
			SF_utils.SetSubItems(this, Page.numPics.ToString(), SF_utils.FileSizeToString(Page.size), Page.desc);
		}
	}
}
