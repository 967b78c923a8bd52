/*
 * Lays out the thumbnails of one album page as a grid of child controls and keeps their selection
 * in step with the album panel. The list `items` holds the thumbnails in display order, and a
 * thumbnail's index alone decides its grid position; `photosIds` stops the same photo being added
 * twice. Selection can change through clicks passed in by the thumbnails, a rubber band dragged on
 * the empty background, or arrow keys that move from an anchor item. Each bulk change is made
 * between the panel's Detach and Attach calls and then pushed to it once. Drag-and-drop either
 * moves photos already in the album or queues dropped files for upload, at the slot shown by a red
 * marker. Most members lock the control itself, so the work done on the UI thread and
 * `UpdatePhoto` do not interleave.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;

namespace elritor
{
	/// <summary>
	///		Shows the photos of an album page as a grid of thumbnails
	/// </summary>
	public class ThumbnailViewer : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Thumbnails in display order; the item at index i sits at `GetLocation(i)`, so inserting
		/// into this list shifts every later item one cell on.
		/// </summary>
		private System.Collections.ArrayList items = null;
		/// <summary>
		/// Page being shown; it stays null until `ShowPage`, and the drag handlers refuse drops
		/// while it is null.
		/// </summary>
		private AlbumPage curPage = null;
		private bool shiftState = false;
		private bool ctrlState = false;
		/// <summary>
		/// Selection state taken when a Shift or Ctrl rubber band starts, one flag per item; it is
		/// null at all other times.
		/// </summary>
		private bool[] origSelected = null;
		/// <summary>
		/// Recomputed by every layout or hit-test call and read by the keyboard and scrolling code;
		/// it is at least 1 once any item has been placed.
		/// </summary>
		private int numCols = 0;
		private System.Drawing.Point keptScrollPosition;
		private static int leftPadding = 10;
		private static int topPadding = 10;
		private static int itemVSpacing = 5;
		private static int itemHSpacing = 10;

		//About dragging:
		private int startX;
		private int startY;
		/// <summary>
		/// Rubber band in client coordinates, the same frame as the thumbnails' `Bounds`; `OnPaint`
		/// draws it while `mouseDown` is set.
		/// </summary>
		private System.Drawing.Rectangle selection;
		/// <summary>
		/// Drop marker: -2 means no marker, -1 means before the first item, and n &gt;= 0 means
		/// after item n. The setter keeps the previous value so that `OnDragOver` can repaint only
		/// when it changes.
		/// </summary>
		private int MarkedAfter
		{
			get
			{
				return newMarkedAfter;
			}
			set
			{
				oldMarkedAfter = newMarkedAfter;
				newMarkedAfter = value;
			}
		}
		//*************
		
		/// <summary>Maps the ids of the shown photos to their thumbnails,
		/// so that a photo that is already shown is not added again</summary>
		private Hashtable photosIds = new Hashtable();


		
		/// <summary>
		/// Fixed end of a Shift range; a null value means the next range starts from the current
		/// anchor.
		/// </summary>
		private ThumbnailItem oldAnchorItem = null;
		private ThumbnailItem anchorItem = null;
		/// <summary>
		/// Set only while the mouse is pressed on the viewer's empty background, not on a
		/// thumbnail.
		/// </summary>
		private bool mouseDown = false;
		private int newMarkedAfter=-2;
		private int oldMarkedAfter=-2;
		
		public ThumbnailViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			items = new ArrayList();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.toolTip1.AutomaticDelay = 300;
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 300;
			this.toolTip1.ReshowDelay = 60;
			this.AllowDrop = true;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.White;
			this.Name = "ThumbnailViewer";
			this.Size = new System.Drawing.Size(292, 266);
			this.EnabledChanged += new System.EventHandler(this.ThumbnailViewerEnabledChanged);
			this.SizeChanged += new System.EventHandler(this.ThumbnailViewerSizeChanged);
		}
		#endregion

		public void AddPhoto(AlbumPhoto photo)
		{
            this.AddPhoto(photo, this.items.Count);
		}

		/// <summary>
		/// Inserts a photo's thumbnail at `index` and lays out all items again. Photo ids must be
		/// unique on a page, because `Hashtable.Add` throws when a key is already present.
		/// </summary>
		private void AddPhoto(AlbumPhoto photo, int index)
		{
			lock(this)
			{
				System.Drawing.Point cur_pos = this.AutoScrollPosition;
				// With AutoScroll on, a child's `Location` is relative to the scrolled view; at
				// scroll (0,0) it equals the content position that `GetLocation` returns.
				this.AutoScrollPosition = new Point(0,0);
				ThumbnailItem item = new ThumbnailItem(photo);
				this.Controls.Add(item);
				try
				{
					items.Insert(index,item);
					this.UpdateLocations();
				}
				catch
				{
					// Reached when `Insert` throws, for example for an index past the end, so the
					// item is appended and placed at the last cell instead.
					items.Add(item);
					item.Location = this.GetLocation(items.Count - 1);
				}
				// The first item becomes the anchor, so the arrow keys have somewhere to start.
				if (items.Count == 1)
				{
					anchorItem = item;
					oldAnchorItem = null;
				}

				item.SetToolTip(this.toolTip1);
				photosIds.Add(photo.id,item);
				// The `AutoScrollPosition` getter returns negative offsets while the setter takes
				// positive ones, so the saved value is negated when it is restored.
				this.AutoScrollPosition = new Point(-cur_pos.X,-cur_pos.Y);
			}
		}
		/// <summary>
		/// Maps an index to a top-left corner in content coordinates. For example, with a 100-pixel
		/// item width, a 292-pixel viewer and no scroll bar: w=110, width 282, 2 columns; index 3
		/// gives col 1, row 1, x=10+110=120.
		/// </summary>
		private Point GetLocation(int index)
		{
			lock(this)
			{
				Point pos;
				int w = ThumbnailItem.GlobalWidth + ThumbnailViewer.itemHSpacing;
				int h = ThumbnailItem.GlobalHeight + ThumbnailViewer.itemVSpacing;
				int viewer_width = this.Width - ThumbnailViewer.leftPadding;
				if (this.VScroll)
				{
					// Leaves room for the vertical scroll bar, so the last column is not hidden
					// under it.
					viewer_width -= 20;
				}

				this.numCols = viewer_width / w;
				if (this.numCols < 1)
				{
					this.numCols = 1;
				}

				int col = index % numCols;
				int row = index / numCols;

				int x = ThumbnailViewer.leftPadding + col * w;
				int y = (ThumbnailViewer.topPadding + row * h);
				pos = new Point(x,y);
				return pos;
			}
		}
		/// <summary>
		/// Hit test in content coordinates. It returns null in the padding, in the gaps between
		/// cells, to the right of the last column, or past the last item.
		/// </summary>
		private ThumbnailItem GetItemAt(int x,int y)
		{
			lock(this)
			{
				if (items.Count == 0)
				{
					return null;
				}
				//Get the size of each item - the width and the height + spacing
				int w = ThumbnailItem.GlobalWidth + ThumbnailViewer.itemHSpacing;
				int h = ThumbnailItem.GlobalHeight + ThumbnailViewer.itemVSpacing;
				
				//Get the total viewer width (so we can calculate how many columns there are)
				int viewer_width = this.Width - ThumbnailViewer.leftPadding;
				if (this.VScroll)
				{
					viewer_width -= 20;
				}
				//Calculate the number of columns
				this.numCols = viewer_width / w;
				if (this.numCols < 1)
				{
					this.numCols = 1;
				}
				x -= ThumbnailViewer.leftPadding;
				y -= ThumbnailViewer.topPadding;
				if (x < 0 || y < 0)
				{
					return null;
				}
				// A remainder at or beyond the item size means the point falls in the spacing
				// after an item.
				if ((x % w >=  ThumbnailItem.GlobalWidth) || (y % h >= ThumbnailItem.GlobalHeight))
				{
					return null;
				}

				int col = x / w;
				int row = y / h;
				if (col >= this.numCols)
				{
					return null;
				}
				int index = row * numCols + col;
				if(index < items.Count)
				{
					return (ThumbnailItem)items[index];
				}
			
			}
			return null;	
		}
		/// <summary>
		/// Finds the drop slot for a point in content coordinates, meaning the index after which a
		/// drop goes. It returns -1 for before the first item, -2 above the grid, and the last
		/// index for any point past the end.
		/// </summary>
		private int GetSpaceAt(int x,int y)
		{
			if (items.Count == 0)
			{
				return -1;
			}
			//Get the size of each item - the width and the height + spacing
			int w = ThumbnailItem.GlobalWidth + ThumbnailViewer.itemHSpacing;
			int h = ThumbnailItem.GlobalHeight + ThumbnailViewer.itemVSpacing;
			
			//Get the total viewer width (so we can calculate how many columns there are)
			int viewer_width = this.Width - ThumbnailViewer.leftPadding;
			if (this.VScroll)
			{
				viewer_width -= 20;
			}
			//Calculate the number of columns
			this.numCols = viewer_width / w;
			if (this.numCols < 1)
			{
				this.numCols = 1;
			}

			// Shifts by half a cell so that a point past the middle of an item counts as after it.
			// With w=110, x=180 gives 115, col 1; x=130 gives 65, col 0.
			x -= ThumbnailViewer.leftPadding + w/2;
			y -= ThumbnailViewer.topPadding;

			if (y < 0)
			{
				return -2;
			}
			int col = x / w;
			if (x < 0)
			{
				// Integer division truncates toward zero (-5/110 is 0), so a point left of the
				// first half-cell is set to -1 explicitly; row*numCols-1 then names the last item
				// of the previous row, or -1 in the first row.
				col = -1;
			}
			int row = y / h;
			if (col >= this.numCols)
			{
				col = this.numCols - 1;
			}
			int space = row * numCols + col;
			if (space >= items.Count)
			{
				return items.Count-1;
			}
			return space;
			
		}
		/// <summary>
		/// Selects only `item` and clears all the others; a null argument clears the selection.
		/// </summary>
		public void Select(ThumbnailItem item)
		{
			lock(this)
			{
				SymphonyMain.MainForm.albumPanel1.DetachPictureListEvent();
				foreach(ThumbnailItem other_item in items)
				{
					if (other_item == item)
					{
						other_item.Selected = true;
					}
					else
					{
						other_item.Selected = false;
					}
				}
				SymphonyMain.MainForm.albumPanel1.AttachPictureListEvent();
				SymphonyMain.MainForm.albumPanel1.UpdateSelectionFromThumbs();
			
			}
		}
		
		/// <summary>
		/// Called by a thumbnail on mouse press. A plain press on an item that is already selected
		/// changes nothing here, so a multi-selection survives to be dragged, and `MouseUpItem`
		/// narrows it on release. Ctrl alone is handled on release.
		/// </summary>
		public void MouseDownItem(ThumbnailItem item,bool itemShiftState,bool itemCtrlState)
		{
			// A click on a thumbnail focuses the viewer, as one on its empty space does, so the
			// Delete of the menus acts on the photos and not on the page or album clicked before;
			// the scroll position, which the focus resets, is kept.
			Point focus_pos = this.AutoScrollPosition;
			// Focusing resets the scroll position, so it is saved first and put back afterward.
			this.Focus();
			this.AutoScrollPosition = new Point(-focus_pos.X,-focus_pos.Y);
			//The previous anchor will be the previous one, and the anchorItem will be the mouse down-d item.
			this.oldAnchorItem = anchorItem;
			this.anchorItem = item;
			
			if(!itemShiftState && !itemCtrlState && !item.Selected)
			{
				//We want to select only the item
				oldAnchorItem = null;
				Select(item);
				return;
			}
			
			if(itemShiftState)
			{
				// Shift keeps the previous anchor as the pivot. Click item 2, Shift-click 5, then
				// Shift-click 0: this selects 2..5 and then 0..2.
				if(this.oldAnchorItem!=null)
					this.anchorItem = this.oldAnchorItem;
				int iIndex = items.IndexOf(anchorItem);
				int sIndex = items.IndexOf(item); //Dest item
				int start = Math.Min(sIndex,iIndex); //min(S,I)
				int end = Math.Max(sIndex,iIndex); //
				
				// With Ctrl as well, the range is added to the current selection instead of
				// replacing it.
				if (!itemCtrlState)
				{
					this.UnSelectAll();
				}
				for(int i = start;i <= end;i++)
				{
					((ThumbnailItem)items[i]).Selected = true;
				}
			}
		}
		
		/// <summary>
		/// Plain release selects only the item; Ctrl without Shift toggles it; a Shift range was
		/// already made in `MouseDownItem`.
		/// </summary>
		public void MouseUpItem(ThumbnailItem item,bool itemShiftState,bool itemCtrlState)
		{
			if(!itemShiftState && !itemCtrlState)
			{
				//We want to select only the item
				Select(item);
				return;
			}
			
			if(!itemShiftState)
			{
				if(itemCtrlState)
				{
					item.Selected = !item.Selected;
				}
			}
		}
		public void UnSelectAll()
		{
			lock(this)
			{
				SymphonyMain.MainForm.albumPanel1.DetachPictureListEvent();
				foreach(ThumbnailItem item in items)
				{
					item.Selected = false;
				}
				SymphonyMain.MainForm.albumPanel1.AttachPictureListEvent();
				SymphonyMain.MainForm.albumPanel1.UpdateSelectionFromThumbs();
				
			}
		}

		/// <summary>
		/// Rebuilds the grid for `page`: it clears the lookup tables and the thumbnail thread's
		/// list, disposes the old controls and then adds each photo in the page's order.
		/// </summary>
		public void ShowPage(AlbumPage page)
		{
			lock(this)
			{
				this.photosIds.Clear();
				this.curPage = page;
				this.items.Clear();
			}
			SymphonyMain.AlbumThumbnailsThread.ClearList();
			this.toolTip1.RemoveAll();
			this.SuspendLayout();
			// The old thumbnails are disposed, which frees their window handles.
			while (this.Controls.Count > 0)
			{
				// Disposing a child removes it from `Controls`, so index 0 always holds the next
				// remaining child and the loop ends.
				this.Controls[0].Dispose();
			}
			this.Controls.Clear();
			this.AutoScrollPosition = new Point(0,0);
			// Each `AddPhoto` lays out every item again; layout stays suspended until all are
			// added.
			foreach (AlbumPhoto photo in page.Photos)
			{
				AddPhoto(photo);
			}
			this.ResumeLayout(true);
		}
		
		/// <summary>
		/// Inserts a photo that arrived for the shown page at `update.Index`. Photos of other
		/// pages, and ids already shown, are ignored.
		/// </summary>
		public void UpdatePhoto(AlbumUpdate update)
		{
			lock(this)
			{
				AlbumPhoto photo = update.Photo;
				if (!this.curPage.id.Equals(photo.Parent.id))
				{
					return;
				}
				if(this.photosIds.ContainsKey(photo.id))
				{
					return;
				}
				this.AddPhoto(photo,update.Index);


				if (this.origSelected != null)
				{
					// Keeps the snapshot aligned with the shifted items: with Index 1, [T,F,T]
					// becomes [T,F,F,T].
					bool[] newSelected = new bool[items.Count];
					for(int i=0;i<update.Index;i++)
						newSelected[i] = origSelected[i];
					newSelected[update.Index] = false;
					for(int i=update.Index+1;i<items.Count;i++)
						newSelected[i] = origSelected[i-1];
					this.origSelected = newSelected;
				}
				if (!this.mouseDown)
				{
					// Scrolls to the last item, not to the inserted one, and only when no rubber
					// band is active.
					MakeItemVisible(items.Count - 1);
				}
			}
		}

		public void UpdateLocations()
		{
			lock(this)
			{
				Point cur_pos = this.AutoScrollPosition;
				this.AutoScrollPosition = new Point(0,0);
				if (this.items.Count == 0)
				{
					return;
				}
				this.SuspendLayout();
				for(int i=0;i<this.items.Count;i++)
				{
					ThumbnailItem item = (ThumbnailItem)this.items[i];
					item.Location = this.GetLocation(i);
				}

				this.ResumeLayout(true);
				this.AutoScrollPosition = new Point(-cur_pos.X,-cur_pos.Y);
			}
		}
		/// <summary>
		/// Removes every thumbnail. The anchors are reset, so the next arrow key starts again from
		/// the first item.
		/// </summary>
		public void Clear()
		{
			lock(this)
			{
				//Reset members.
				this.anchorItem = null;
				this.oldAnchorItem = null;

				SymphonyMain.AlbumThumbnailsThread.ClearList();
				//Clean the items array
				this.items.Clear();
				//Clear all tooltips
				this.toolTip1.RemoveAll();

				//Prepare the control for the update
				this.SuspendLayout();
				//Clear all controls, disposed to free their window handles
				while (this.Controls.Count > 0)
				{
					this.Controls[0].Dispose();
				}
				this.Controls.Clear();
				//Resume the control
				this.ResumeLayout(true);
				//Refresh!
				this.Refresh();
			}
		}

		/// <summary>
		/// Two passes, one to count and one to fill, give an exactly sized array in display order;
		/// it is empty when nothing is selected.
		/// </summary>
		public ThumbnailItem[] SelectedItems
		{
			get
			{
				// first: count them
				lock(this)
				{
					int count = 0;
					foreach(ThumbnailItem item in items)
					{
						if (item.Selected)
							count++;
					}

					// alloc
					ThumbnailItem[] selected_items = new ThumbnailItem[count];
					// fill
					int i=0;
					foreach(ThumbnailItem item in items)
					{
						if (item.Selected)
						{
							selected_items[i] = item;
							i++;
						}
					}

					return selected_items;
				}
			}
		}
		public AlbumPhoto[] SelectedPhotos
		{
			get
			{
				// first: count them
				lock(this)
				{
					int count = 0;
					foreach(ThumbnailItem item in items)
					{
						if (item.Selected)
							count++;
					}

					// alloc
					AlbumPhoto[] selectedPhotos = new AlbumPhoto[count];
					// fill
					int i=0;
					foreach(ThumbnailItem item in items)
					{
						if (item.Selected)
						{
							selectedPhotos[i] = item.Photo;
							i++;
						}
					}

					return selectedPhotos;
				}
			}
		}
		/// <summary>
		/// Lays out again so that the column count follows the new width.
		/// </summary>
		private void ThumbnailViewerSizeChanged(object sender, System.EventArgs e)
		{
			lock(this)
			{
				this.Invalidate();
				UpdateLocations();
			}
		}
		/// <summary>
		/// Only presses on the background reach this, since presses on a thumbnail go to that child
		/// control. A plain press clears the selection; Shift or Ctrl saves a snapshot for the band
		/// to combine with.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			lock(this)
			{
				this.shiftState = ((ModifierKeys & Keys.Shift) == Keys.Shift);
				this.ctrlState = ((ModifierKeys & Keys.Control) == Keys.Control);

				base.OnMouseDown(e);
				
				if (!shiftState && !ctrlState)
				{
					this.UnSelectAll();
				}
				else
				{
					//Since it didn't happen in the item code....
					this.origSelected = new bool[items.Count];
					for(int i=0;i<items.Count;i++)
					{
						this.origSelected[i] = ((ThumbnailItem)items[i]).Selected;
					}
				}

				this.mouseDown = true;
				this.startX = e.X;
				this.startY = e.Y;
			}
		}
		
		/// <summary>
		/// Applies the rubber band. A plain drag selects exactly the items it touches. Ctrl inverts
		/// the snapshot under the band, and it wins when Shift is also held. Shift alone adds the
		/// touched items to the snapshot.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			lock(this)
			{
				base.OnMouseMove(e);
				if (this.mouseDown == true)
				{
					this.selection = SF_utils.GetRectangle(this.startX,this.startY,e.X,e.Y);
					if (!shiftState && !ctrlState)
					{
						foreach(ThumbnailItem item in items)
						{

							if (item.Bounds.IntersectsWith(this.selection))
							{
								item.Selected = true;
							}
							else
							{
								item.Selected = false;
							}
						}
					}
					else if(this.ctrlState)
					{
						for(int i=0;i<items.Count;i++)
						{
							ThumbnailItem item = (ThumbnailItem)this.items[i];
							if (origSelected[i])
							{
								//This Item was selected, and we want to unselect it
								if (item.Bounds.IntersectsWith(this.selection))
								{
									
									item.Selected = false;
								}
								else
								{
									item.Selected = true;
								}
							}
							else
							{
								//This Item was not selected, and we want to select it
								if (item.Bounds.IntersectsWith(this.selection))
								{
									item.Selected = true;
								}
								else
								{
									item.Selected = false;
								}
							}
						}
					}
					else
					{
						for(int i=0;i<items.Count;i++)
						{
							ThumbnailItem item = (ThumbnailItem)this.items[i];
							if (item.Bounds.IntersectsWith(this.selection))
							{
								//This Item we want to select
								item.Selected = true;
								// Once the band touches an item, its snapshot entry is cleared, so
								// if the band later shrinks off it the item ends unselected.
								this.origSelected[i] = false;
							}
							else
							{
								//This Item we want to maintain the same as it was before we did the selection
								item.Selected = this.origSelected[i];
							}
						}
					}
					this.Invalidate();
				}
			}
		}
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// The low byte holds the key code without the Shift/Ctrl/Alt bits. These keys are
			// consumed here so that they move the selection and not the focus.
			if (((int)keyData & 0xFF) == (int)Keys.Down ||
				((int)keyData & 0xFF) == (int)Keys.Up ||
				((int)keyData & 0xFF) == (int)Keys.Left ||
				((int)keyData & 0xFF) == (int)Keys.Right ||
				((int)keyData & 0xFF) == (int)Keys.Home ||
				((int)keyData & 0xFF) == (int)Keys.End)
			{
				PressedMovementKey(keyData);
				return true;
			}

			
			int i_keyData = (int)keyData;
			// Enter opens the first selected photo; it is consumed even when nothing is selected.
			if ((i_keyData & 0xFF) == (int)'\r')
			{
				AlbumPhoto[] photos = this.SelectedPhotos;
				if (photos.Length > 0)
				{
					SymphonyMain.PhotoViewer.SetPhoto(photos[0]);
				}
				return true;
			}
			
			return base.ProcessDialogKey (keyData);
		}
		/// <summary>
		/// Moves from the anchor. Down moves only if a full row lies below: with 7 items in 3
		/// columns, index 3 goes to 6 but index 4 stays. Left and Right wrap across rows. A key
		/// that does not move returns before the selection or scroll changes.
		/// </summary>
		private void PressedMovementKey(Keys keyData)
		{
			try
			{
				if (items.Count == 0)
				{
					return;
				}
				if (anchorItem == null)
				{
					anchorItem = (ThumbnailItem)items[0];
				}
				int i_keyData = (int)keyData;
				int CurLoc = items.IndexOf(anchorItem);
				int targetIndex = CurLoc; //Init to current index
				ThumbnailItem targetItem = this.anchorItem; //Init to current item
				bool shift = ((keyData & Keys.Shift) == Keys.Shift);
				bool ctrl = ((keyData & Keys.Control) == Keys.Control);
				
				if((i_keyData & (0xFF)) == (int)Keys.Down)
				{
					//Set target to the same column in the next row
					if (CurLoc < items.Count - numCols)
					{
						targetIndex = CurLoc + numCols;
					}
					
					
				}
				else if ((i_keyData & 0xFF) == (int)Keys.Up)
				{
					//Set target to the same column in the previous row
					if (CurLoc < numCols)
					{
						targetIndex = CurLoc;
					}
					else
					{
						targetIndex = CurLoc - numCols;
					}
					//Going up from the first row doesn't go to the last item.
					//Since we don't treat the list as a kind of a cycled list,
					//this situation isn't really acceptable. It's better to not change
					//the selection.
				}
				else if ((i_keyData & 0xFF) == (int)Keys.Left)
				{
					if (CurLoc > 0)
					{
						targetIndex = CurLoc - 1;
					}
				}
				else if ((i_keyData & 0xFF) == (int)Keys.Right)
				{
					if (CurLoc < (items.Count - 1))
					{
						targetIndex = CurLoc + 1;
					}
				}
				else if ((i_keyData & 0xFF) == (int)Keys.Home)
				{
					targetIndex = 0;
				}
				else if ((i_keyData & 0xFF) == (int)Keys.End)
				{
					targetIndex = items.Count-1;
				}
				targetItem = (ThumbnailItem)items[targetIndex];
				if (targetIndex == CurLoc)
				{
					return;
				}
				if (!shift && !ctrl)
				{

					anchorItem = targetItem;
					// Both anchors point at the target, so a later Shift move takes this item as
					// its pivot.
					oldAnchorItem = anchorItem;
					Select(this.anchorItem);
				}
				else
				{
					//In the case that both are pressed (multiple a region from the current item) - shift takes precedence
					//Update the anchorItem. The oldAnchorItem need to be the one we select from...
					//We select from the item between old anchor and new anchor - NOT from the old.
					if (this.oldAnchorItem == null)
					{
						// The pivot is fixed on the first extended move only; later moves stretch
						// the range from it, replacing the selection each time.
						this.oldAnchorItem = this.anchorItem;
					}
					this.anchorItem = targetItem;
					int oldItemIndex = items.IndexOf(this.oldAnchorItem); //Source-item
					int start = Math.Min(targetIndex,oldItemIndex); //min(S,I)
					int end = Math.Max(targetIndex,oldItemIndex); //
					
					this.UnSelectAll();
					SymphonyMain.MainForm.albumPanel1.DetachPictureListEvent();
					for(int i = start;i <= end;i++)
					{
						((ThumbnailItem)items[i]).Selected = true;
						((ThumbnailItem)items[i]).Invalidate();
					}
					SymphonyMain.MainForm.albumPanel1.AttachPictureListEvent();
					SymphonyMain.MainForm.albumPanel1.UpdateSelectionFromThumbs();
				}
				MakeItemVisible(targetIndex);
			}
			catch
			{
			}
		}
		private void  MakeItemVisible(ThumbnailItem item)
		{
			//Make sure the item is visible
			MakeItemVisible(items.IndexOf(item));
		}
		/// <summary>
		/// Scrolls vertically so the row of `index` is shown, putting that row at the top. For
		/// example, with h=110, scroll Y=-300 and height 266: rows 2..5 are in view, but row 5
		/// shows only 6 pixels, under h/2, so it counts as hidden.
		/// </summary>
		private void MakeItemVisible(int index)
		{
			
			int targetRow = index / numCols;
			int h = ThumbnailItem.GlobalHeight + ThumbnailViewer.itemVSpacing;
			
			//Get the view-port:
			int viewPortStart = -this.AutoScrollPosition.Y-ThumbnailViewer.topPadding;
			int viewPortEnd = viewPortStart + this.Height;
			
			int viewPortStartRow = viewPortStart / h;
			int viewPortEndRow = viewPortEnd / h;
			int lastRowIncompleteness = viewPortEnd - (viewPortEndRow * h);
			if (viewPortEndRow > viewPortStartRow)
			{
				if (targetRow <= viewPortStartRow || 
					targetRow > viewPortEndRow ||
					(targetRow == viewPortEndRow && lastRowIncompleteness < h/2))
				
				{
					// The setter takes positive values, so X is negated to keep the horizontal
					// position.
					this.AutoScrollPosition = new Point(-this.AutoScrollPosition.X,targetRow * h + ThumbnailViewer.topPadding);
				}
			}
			else
			{
				//viewPortStartRow == viewPortEndRow
				if (viewPortStartRow != targetRow)
				{
					this.AutoScrollPosition = new Point(-this.AutoScrollPosition.X,targetRow * h + ThumbnailViewer.topPadding);
				}
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			lock(this)
			{
				this.MarkedAfter = -2;
				this.origSelected = null;
				base.OnMouseUp(e);
				this.mouseDown = false;
				
				this.Invalidate();
			}
		}

		/// <summary>
		/// Draws the band and, while a drop slot is marked, a red I-beam in the gap after the
		/// marked item. Item locations are already in client coordinates; the -1 case adds the
		/// scroll offset itself.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			lock(this)
			{
				base.OnPaint(e);
				Graphics g = e.Graphics;
				if (this.mouseDown)
				{
					using (Pen selectionPen = new Pen(Color.Blue))
					{
						g.DrawRectangle(selectionPen,this.selection);
					}
				}

				bool draw = false;
				int x = 0;
				int y = 0;
				int bottom = 0;
				if (this.MarkedAfter >= 0)
				{
					draw = true;
					

					Point pos = ((ThumbnailItem)items[this.MarkedAfter]).Location;
					y = pos.Y;

					x = pos.X + ThumbnailItem.GlobalWidth + 5;
					
					bottom = y + ThumbnailItem.GlobalHeight;
					
				}
				else if (this.MarkedAfter == -1)
				{
					draw = true;
					y = ThumbnailViewer.topPadding + this.AutoScrollPosition.Y;
					
					x = ThumbnailViewer.leftPadding/2;
					
					bottom = y + ThumbnailItem.GlobalHeight;
				}
				if (draw)
				{
					using (Pen p = new Pen(Color.Red))
					{
						g.DrawLine(p,x,y,x,bottom);
						g.DrawLine(p,x-2,y,x+2,y);
						g.DrawLine(p,x-2,bottom,x+2,bottom);
					}
				}
			}
		}

		protected override void OnDragLeave(EventArgs e)
		{
			this.ResetHint();
			this.MarkedAfter = -2;
			base.OnDragLeave (e);
			this.Invalidate();
		}

		/// <summary>
		/// Photos dragged within the album take priority over file paths. A move calls the
		/// rearrange service and redraws on success; files are queued for upload after the marked
		/// photo. The `finally` block clears the marker even on an early return.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			try
			{
				this.ResetHint();
				base.OnDragDrop (e);
            
				AlbumPhoto[] photos = (AlbumPhoto[])e.Data.GetData(typeof(AlbumPhoto[]).ToString(),true);
				string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop,false);
				if (photos != null)
				{
                    bool bShouldRearrange = false;
					AlbumPhoto afterPhoto = null;
					
					if (this.MarkedAfter == -1)
					{
                        bShouldRearrange = true;
					}
					else if(this.MarkedAfter >= 0)
					{
						bShouldRearrange = true;
						afterPhoto = ((ThumbnailItem)items[this.MarkedAfter]).Photo;
					}
					
					if(bShouldRearrange)
					{
						// A null afterPhoto, used for the slot before the first item, is passed
						// when the mark is -1.
						ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_RearrangePhotos(photos,afterPhoto);
						if (!SymphonyMain.MainForm.ContinueFunc(status,"Can't rearrange photos"))
						{
							return;
						}
						if (status.Status == ConnectionStatusTypes.StatusOK)
						{
							this.ShowPage(this.curPage);
							SymphonyMain.MainForm.albumPanel1.UpdateListView(curPage);
						}
					}
				}
				else if (paths != null)
				{

					AlbumPhoto afterPhoto = null;
					if(this.MarkedAfter == -1)
					{
						SymphonyMain.TransferThreads.QueueAlbumGroupUpload(paths,this.curPage,null,true);
						
					}
					else if(this.MarkedAfter >= 0)
					{
						afterPhoto = ((ThumbnailItem)items[this.MarkedAfter]).Photo;
						SymphonyMain.TransferThreads.QueueAlbumGroupUpload(paths,this.curPage,afterPhoto,false);
					}
				}
			}
			finally
			{
				this.MarkedAfter = -2;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Sets the drop effect and marker on every move. An empty page gives slot -1, so files can
		/// still be dropped there.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver (e);
			AlbumPhoto[] photos = (AlbumPhoto[])e.Data.GetData(typeof(AlbumPhoto[]).ToString(),true);
			object paths = e.Data.GetData(DataFormats.FileDrop,false);
			if (photos != null || paths != null)
			{
				lock(this)
				{
					if (this.curPage == null)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					AlbumData curAlbum = this.curPage.Parent;
					if (curAlbum == null || curAlbum.ReadOnly)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					if (paths != null)
					{
						e.Effect = DragDropEffects.Copy;
					}
					if (photos != null)
					{
						e.Effect = DragDropEffects.Move;
					}
					Point p = base.PointToClient(new Point(e.X,e.Y));
					// Turns client coordinates into content coordinates: scrolled 200 down, client
					// y 50 becomes 250.
					p = new Point(p.X - AutoScrollPosition.X,p.Y - AutoScrollPosition.Y);
					int space =  GetSpaceAt(p.X,p.Y);
					if (space == -2)
					{
						this.MarkedAfter = -2;
						e.Effect = DragDropEffects.None;
						this.ResetHint();
					}
					else
					{
						if (photos != null && photos.Length == 1)
						{
							int draggedItemIndex = items.IndexOf(photos[0].Item);
							// Dropping a single photo after itself or after the photo before it
							// would not move it, so with item 4 dragged, slots 4 and 3 are
							// refused.
							if (space != draggedItemIndex && space != draggedItemIndex - 1)
							{
								this.MarkedAfter = space;
								this.SetHint("Move photo here");
							}
							else
							{
								this.MarkedAfter = -2;
								e.Effect = DragDropEffects.None;
								this.SetHint("Photo already in this location");
							}
						}
						else
						{
							this.MarkedAfter = space;
							if (photos != null)
							{
								this.SetHint("Move photos here");
							}
							else if (paths != null)
							{
								this.SetHint("Upload file(s) to this location");
							}
						}
					}
					// Repaints only when the slot changes, not on every mouse move.
					if (oldMarkedAfter != newMarkedAfter)
					{
						this.Invalidate();
					}

				}
			}
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			try
			{
				lock(this)
				{
					e.Effect = DragDropEffects.None;
					if (this.curPage == null)
					{
						return;
					}
					AlbumData curAlbum = this.curPage.Parent;
					if (curAlbum == null || curAlbum.ReadOnly)
					{
						return;
					}
					AlbumPhoto[] photos = (AlbumPhoto[])e.Data.GetData(typeof(AlbumPhoto[]).ToString(),true);
					object paths = e.Data.GetData(DataFormats.FileDrop,false);
					if (photos != null)
					{
						e.Effect = DragDropEffects.Move;
					}
					if (paths != null)
					{
						e.Effect = DragDropEffects.Copy;
					}
					this.Invalidate();
				}
			}
			finally
			{
				// Called in `finally` so the base class sees the enter even when the method
				// returns early.
				base.OnDragEnter (e);
			}
		}

		private void ThumbnailViewerEnabledChanged(object sender, System.EventArgs e)
		{
			if (this.Enabled)
			{
				this.BackColor = Color.White;
			}
			else
			{
				this.BackColor = SystemColors.Control;
			}
		}

		public void KeepScrollPosition()
		{
			keptScrollPosition = AutoScrollPosition;
		}


		public void RestoreScrollPosition()
		{
			// Negated because the `AutoScrollPosition` getter and setter use opposite signs.
			this.AutoScrollPosition = new Point(-keptScrollPosition.X,-keptScrollPosition.Y);
		}
		private void SetHint(string hint)
		{
			SymphonyMain.MainForm.albumPanel1.SetStatusHint(hint);
		}
		private void ResetHint()
		{
			SymphonyMain.MainForm.albumPanel1.ResetStatusHint();
		}
	}
}
