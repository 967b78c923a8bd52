/*
 * Shows a BCaseItem as a list-view row with name, icon, size, modification time and description
 * columns. Item must be assigned before Refresh is called. Refresh sets the text and icon, then
 * writes columns 1 to 3 through UpdateSubItem, which appends them the first time and overwrites
 * them afterwards.
 */
using System;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// A class to hold a Backup-Center item to be put into the case
	/// </summary>
	public class BCaseListItem : ListViewItem
	{
		/// <summary>
		/// Item's info
		/// </summary>
		public BCaseItem Item;

		private void UpdateSubItem(String val, ref int subIndex)
		{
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
		/// Refreshes the item
		/// </summary>
		public void Refresh()
		{
			this.Text = Item.name;
			if (Item.type == BCItemType.BCFolderType)
			{
				this.ImageIndex = 0;
			} 
			else 
			{
				this.ImageIndex = 
					SymphonyMain.RemoteImages.GetImageIndex(Item.name);
			}
	
			int col = 1;
			String val = "";
			if (Item.type == BCItemType.BCFileType)
			{
				val = SF_utils.FileSizeToString(Item.size);
			}
			UpdateSubItem(val, ref col);
			UpdateSubItem(SF_utils.TimeStamp2String(Item.modDate), ref col);
			UpdateSubItem(Item.desc, ref col);
		}
	}
}
