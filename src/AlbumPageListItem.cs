using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A row of the page list: Title, #Photos, Size, Description
	/// </summary>
	public class AlbumPageListItem : ListViewItem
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
		/// Rewrites the row from the page; from another thread it is done on the list's thread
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
			this.Text = Page.Title;
			int col = 1;
			UpdateSubItem(Page.numPics.ToString(), ref col);
			UpdateSubItem(SF_utils.FileSizeToString(Page.size), ref col);
			UpdateSubItem(Page.desc, ref col);
		}
	}
}
