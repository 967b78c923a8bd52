/*
 * Shows one photo as a fixed-size tile: three stacked picture boxes (image, loading, error) and a
 * title label, where the current state is whichever box was last brought to the front. The photo
 * is held in Tag and the owning ThumbnailViewer is the parent control. Mouse events on the child
 * controls are forwarded to this control's overrides, which report presses and releases to the
 * viewer. They also start a drag of the viewer's selection once the pointer leaves the system drag
 * rectangle. Selection changes are mirrored to the photo's list item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace elritor
{
	/// <summary>
	/// Represents an item in a ThumbnailViewer
	/// </summary>
	public class ThumbnailItem : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox picImage;
		private System.Windows.Forms.PictureBox picLoading;
		private System.Windows.Forms.PictureBox picError;
		private System.Windows.Forms.Label picTitle;
		#region items
		public Image Image
		{
			get
			{
				lock(this)
				{
					return picImage.Image;
				}
			}
			set
			{
				lock(this)
				{
					picImage.Image = value;
					// Also stores the image on the photo, so SetPhoto must have filled Tag first
					// or this throws.
					Photo.Thumbnail = value;
				}
			}
		}
		public AlbumPhoto Photo
		{
			get
			{
				return (AlbumPhoto)base.Tag;
			}
		}
		public ThumbnailViewer Viewer
		{
			get
			{
				return (ThumbnailViewer)base.Parent;
			}
		}
		
		private bool selected = false;
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
				if ( selected )
				{
					this.BackColor = SystemColors.Highlight;
					this.ForeColor = SystemColors.HighlightText;
				}
				else
				{
					this.BackColor = SystemColors.Window;
					this.ForeColor = SystemColors.WindowText;
				}
				AlbumPhotoListItem li = Photo.ListItem;
				// MirroringSelection stops the list item from setting this tile back while the selection is
				// being mirrored to it.
				if ( li != null && !Photo.MirroringSelection )
				{
					Photo.MirroringSelection = true;
					li.Selected = selected;
					Photo.MirroringSelection = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// Keep mouse down position to extenguish mouse moves upon initial mouse down.
		/// in .NET initial mouse down also causes mousemove continueus
		/// </summary>
		private bool mouseDownNoMove = false;
		/// <summary>
		/// Press position; it is the origin for the drag-start test in OnMouseMove, in the
		/// coordinates of whichever child forwarded the event.
		/// </summary>
		private int startX;
		private int startY;
		/// <summary>
		/// The modifier keys are captured at press time and passed again on release, so the viewer
		/// sees the same Shift/Ctrl state for both halves of a click.
		/// </summary>
		private bool shiftState;
		private bool ctrlState;

		#region c'tors

		public ThumbnailItem()
		{
			InitializeComponent();
			Init();
		}

		public ThumbnailItem(AlbumPhoto photo) : this()
		{
			SetPhoto(photo);
		}
		
		/// <summary>
		/// call this after renitializing thumbnail size
		/// used by IconFilesViewer
		/// </summary>
		public void Init()
		{
			this.Width = GlobalWidth;
			this.Height = GlobalHeight;
			picTitle.Height = GlobalLabelHeight;
			// A single static delegate is shared by all tiles.
			if ( myCallback == null )
			{
				myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
			}
			// New tiles show the loading image until PhotoLoaded or PhotoFailed brings another box
			// forward.
			picLoading.BringToFront();
		}

		/// <summary>
		/// My one and only callback. This will always return false.
		/// </summary>
		private static bool ThumbnailCallback()
		{
			// Returning false tells GDI+ never to abort thumbnail creation.
			return false;
		}

		private static Image.GetThumbnailImageAbort myCallback = null;
		
		/// <summary>
		/// These are the measures defining the thumbnail size and label font height
		/// </summary>
		public static int GlobalWidth = 100;
		private static int GlobalLabelHeight = 24;
		/// <summary>
		/// Computed once when the type initializes (100 + 24 = 124); assigning GlobalWidth later
		/// does not change it.
		/// </summary>
		public static int GlobalHeight = GlobalWidth + GlobalLabelHeight;

		#endregion

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ThumbnailItem));
			this.picTitle = new System.Windows.Forms.Label();
			this.picError = new System.Windows.Forms.PictureBox();
			this.picLoading = new System.Windows.Forms.PictureBox();
			this.picImage = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// picTitle
			// 
			this.picTitle.BackColor = System.Drawing.Color.Transparent;
			this.picTitle.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.picTitle.Location = new System.Drawing.Point(0, 100);
			this.picTitle.Name = "picTitle";
			this.picTitle.Size = new System.Drawing.Size(100, 24);
			this.picTitle.TabIndex = 1;
			this.picTitle.Text = "Title";
			this.picTitle.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.picTitle.MouseHover += new System.EventHandler(this.PicImageMouseHover);
			this.picTitle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseUp);
			this.picTitle.DoubleClick += new System.EventHandler(this.PicTitleDoubleClick);
			this.picTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseMove);
			this.picTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicImageMouseDown);
			// 
			// picError
			// 
			this.picError.BackColor = System.Drawing.Color.Transparent;
			this.picError.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picError.Image = ((System.Drawing.Image)(resources.GetObject("picError.Image")));
			this.picError.Location = new System.Drawing.Point(0, 0);
			this.picError.Name = "picError";
			this.picError.Size = new System.Drawing.Size(100, 100);
			this.picError.TabIndex = 3;
			this.picError.TabStop = false;
			this.picError.MouseHover += new System.EventHandler(this.PicImageMouseHover);
			this.picError.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseUp);
			this.picError.DoubleClick += new System.EventHandler(this.PicTitleDoubleClick);
			this.picError.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseMove);
			this.picError.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicImageMouseDown);
			// 
			// picLoading
			// 
			this.picLoading.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picLoading.Image = ((System.Drawing.Image)(resources.GetObject("picLoading.Image")));
			this.picLoading.Location = new System.Drawing.Point(0, 0);
			this.picLoading.Name = "picLoading";
			this.picLoading.Size = new System.Drawing.Size(100, 100);
			this.picLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picLoading.TabIndex = 2;
			this.picLoading.TabStop = false;
			this.picLoading.MouseHover += new System.EventHandler(this.PicImageMouseHover);
			this.picLoading.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseUp);
			this.picLoading.DoubleClick += new System.EventHandler(this.PicTitleDoubleClick);
			this.picLoading.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseMove);
			this.picLoading.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicImageMouseDown);
			// 
			// picImage
			// 
			this.picImage.BackColor = System.Drawing.Color.Transparent;
			this.picImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picImage.Location = new System.Drawing.Point(0, 0);
			this.picImage.Name = "picImage";
			this.picImage.Size = new System.Drawing.Size(100, 100);
			this.picImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picImage.TabIndex = 0;
			this.picImage.TabStop = false;
			this.picImage.MouseHover += new System.EventHandler(this.PicImageMouseHover);
			this.picImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseUp);
			this.picImage.DoubleClick += new System.EventHandler(this.PicTitleDoubleClick);
			this.picImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PicTitleMouseMove);
			this.picImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicImageMouseDown);
			// 
			// ThumbnailItem
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.picLoading);
			this.Controls.Add(this.picError);
			this.Controls.Add(this.picTitle);
			this.Controls.Add(this.picImage);
			this.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Name = "ThumbnailItem";
			this.Size = new System.Drawing.Size(100, 124);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// for our relative small picture we need to be able to cancel when we get a sync call
		/// </summary>
		public static Image CreateThumbnail(Image image)
		{
			// With the defaults, h = 124 - 24 = 100, so the source is scaled to exactly 100x100 to
			// match the picture boxes, whatever its aspect ratio.
			int h = ThumbnailItem.GlobalHeight-ThumbnailItem.GlobalLabelHeight;
			Image thumbnail = image.GetThumbnailImage(GlobalWidth, h, myCallback, IntPtr.Zero);
			return thumbnail;
		}
		
		/// <summary>
		/// call to reinterpret photo to TN
		/// </summary>
		/// <param name="photo">The photo to show in this item</param>
		public void SetPhoto(AlbumPhoto photo)
		{
			lock(this)
			{
				base.Tag = photo;// for open photo viewer
				photo.Item = this;// for operations such as sort and remove when multi selected
				this.picTitle.Text = photo.Title;
				// Without a cached thumbnail, the tile stays on the loading image until Image is
				// set and PhotoLoaded is called.
				if ( photo.Thumbnail != null )
				{
					picImage.Image = photo.Thumbnail;
					this.PhotoLoaded();
				}
			}
		}
		
		/// <summary>
		/// Properly shows the picture after it has loaded
		/// </summary>
		public void PhotoLoaded()
		{
			lock(this)
			{
				Photo.PhotoLoaded();
				this.picImage.BringToFront();
				this.Refresh();
			}
		}

		public void PhotoFailed()
		{
			lock(this)
			{
				Photo.PhotoFailed();
				this.picError.BringToFront();
				this.Refresh();
			}
		}

		public void PhotoInQueue()
		{
			lock(this)
			{
				Photo.PhotoInQueue();
				this.picLoading.BringToFront();
				this.Refresh();
			}
		}
		
		public void PhotoOutOfQueue()
		{
			lock(this)
			{
				Photo.PhotoOutOfQueue();
                this.picLoading.BringToFront();
				this.Refresh();
			}
		}

		public override void Refresh()
		{
			lock(this)
			{
				this.picTitle.Text = Photo.Title;
				base.Refresh();
			}
		}

		public string GetTip()
		{
			// The description ({4}) follows the title on the first line; the dimensions and size
			// text go on the second, e.g. "Beach: sunset", then "640x480, " and the size.
			return string.Format("{0}: {4}\n{1}x{2}, {3}",
				Photo.Title,
				Photo.width, Photo.height,
				SF_utils.FileSizeToString(Photo.fileSize),
				Photo.desc);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				mouseDownNoMove = true;
				// Read from the current keyboard state, because MouseEventArgs carries no modifier
				// keys.
				shiftState = ( (Control.ModifierKeys & Keys.Shift) == Keys.Shift );
				ctrlState = ( (Control.ModifierKeys & Keys.Control) == Keys.Control );

				// Viewer casts Parent; if the parent is not a ThumbnailViewer, the cast throws and
				// the empty catch hides it.
				Viewer.MouseDownItem(this, shiftState, ctrlState);
				base.OnMouseDown(e);
				startX = e.X;
				startY = e.Y;
			}
			catch
			{
			}
		}
		
		public void SetToolTip(ToolTip tt)
		{
			string s = GetTip();
			tt.SetToolTip(picImage, s);
			tt.SetToolTip(picLoading, s);
			tt.SetToolTip(picError, s);
			tt.SetToolTip(picTitle, s);
		}
		
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			SymphonyMain.PhotoViewer.SetPhoto(Photo);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				mouseDownNoMove = false;
				base.OnMouseUp (e);
				// A right-button release never reaches the viewer, though the drag flag is still
				// cleared.
				if ( e.Button == MouseButtons.Right )
					return;

				Viewer.MouseUpItem(this, shiftState, ctrlState);
			}
			catch
			{
			}
		}
		
		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
		}
			
		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				base.OnMouseMove (e);
				if ( e.Button == MouseButtons.Right )
					return;
					
				// The flag is cleared before DoDragDrop, so each press starts at most one drag.
				if ( mouseDownNoMove &&
					SF_utils.OutOfRect(startX, startY, e.X, e.Y, SystemInformation.DragSize))
				{
					mouseDownNoMove = false;
					// The drag carries the viewer's whole selection, not only this tile.
					this.DoDragDrop(Viewer.SelectedPhotos,
						DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The child controls cover the tile, so these handlers are what route their mouse events
		/// into this control's overrides.
		/// </summary>
		private void PicImageMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseDown(e);
		}

		private void PicTitleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseUp(e);
		}

		private void PicImageMouseHover(object sender, System.EventArgs e)
		{
			this.OnMouseHover(e);
		}

		private void PicTitleMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseMove(e);
		}

		private void PicTitleDoubleClick(object sender, System.EventArgs e)
		{
			this.OnDoubleClick(e);
		}
	}
}
