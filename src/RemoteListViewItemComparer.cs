/*
 * Orders BCItem rows for a list view by column 0 (name), 1 (size) or 2 (modification date), and
 * Descending flips the sign. The item type is checked before any column. Items of file type sort
 * after all other items when ascending and before them when descending.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace elritor
{
	// Implements the manual sorting of items by columns.
	class RemoteListViewItemComparer : IComparer 
	{
		private int col;
		private SortOrder ord;

		/// <summary>
		/// The sort order keeps its default value, SortOrder.None, so the comparer sorts ascending.
		/// </summary>
		public RemoteListViewItemComparer() 
		{
			col = 0;
		}
		public RemoteListViewItemComparer(int column, SortOrder order) 
		{
			col = column;
			ord = order;
		}
		public int Compare(object x, object y) 
		{
			BCItem itemx = (BCItem)x;
			BCItem itemy = (BCItem)y;
			
			int ret = 1;
			if(ord == SortOrder.Descending)
				ret *= -1;

			if( (itemx._itemType == BCItemType.BCFileType) && (itemy._itemType != BCItemType.BCFileType) )
				return ret;
			if( (itemx._itemType != BCItemType.BCFileType) && (itemy._itemType == BCItemType.BCFileType) )
				return -1*ret;
			
			if(col == 0)
			{
				return (ret*String.Compare(itemx._name, itemy._name));
			}
			else if(col == 1)
			{
				long x_l = itemx._size;
				long y_l = itemy._size;
				if(x_l > y_l)
					return ret;
				else if(y_l > x_l)
					return -1*ret;
			}
			else if(col == 2)
			{
				// Mixed pairs have already returned above. Two non-file items count as equal, and
				// only two files are compared by date.
				if( (itemx._itemType != BCItemType.BCFileType) && (itemy._itemType != BCItemType.BCFileType) )
					return 0;

				long x_l = SF_utils.HexToLong(itemx._modDate);
				long y_l = SF_utils.HexToLong(itemy._modDate);
				if(x_l > y_l)
					return ret;
				else if(x_l < y_l)
					return -ret;
			}

			// Equal sizes or dates, and any other column number, fall through to equal.
			return 0;
		}
	}
}
