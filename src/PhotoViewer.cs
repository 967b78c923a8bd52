/*
 * Shows album photos one at a time in a window that is reused rather than closed. SetPhoto asks
 * the album functions for the photo's image stream. DownloadImage copies that stream into a
 * randomly named file in the working directory while updating a progress bar, then loads a bitmap
 * copy into the picture box. UpdatePictureBox sizes and places that box for the chosen display
 * mode. The temp file path and its stream are shared state: DelTempFile releases them before each
 * new photo and whenever the window hides, and Save copies that same file.
 */
using System;
using System.IO;
using System.Web;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using SHDocVw;

using Shell32;


namespace elritor
{
	public class PhotoViewer : System.Windows.Forms.Form
	{
		/// <summary>
		/// Display modes chosen from the size toolbar; each maps to one branch in UpdatePictureBox.
		/// </summary>
		enum PhotoMode
		{
			OriginalSize,
			FitToPage,
			FitToWidth
		};
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ToolBarButton btOrigSize;
		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.ToolBarButton btFitWidth;
		private System.Windows.Forms.Panel picPanel;
		private System.Windows.Forms.Button btSave;
		private System.Windows.Forms.Label lbErr;
		private System.Windows.Forms.Button btDetails;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.ToolBarButton btFitPage;
		private System.Windows.Forms.Button btPrev;
		private System.Windows.Forms.ImageList sizeToolBarImages;
		private System.Windows.Forms.ToolBar sizeToolBar;
		/// <summary>
		/// Starts as OriginalSize, the enum's zero value, and is changed only by the size toolbar.
		/// </summary>
		PhotoMode mode;
		
		AlbumPage page;
		AlbumPhoto curPhoto;
		/// <summary>
		/// Position of curPhoto within page.Photos, used to enable Prev and Next and to pick their
		/// target.
		/// </summary>
		int curPhotoIndex;
		
		/// <summary>
		/// Path of the temp file holding the downloaded image. Non-null means there is a file for
		/// DelTempFile to remove and for BtSaveClick to copy.
		/// </summary>
		String file2del = null;
		/// <summary>
		/// Taken once at construction; every temp image file is created here.
		/// </summary>
		String workDir;
		/// <summary>
		/// Open only while DownloadImage writes; kept as a field so DelTempFile can close it.
		/// </summary>
		FileStream fileStream = null;
		
		public PhotoViewer()
		{
			InitializeComponent ();
			workDir = Directory.GetCurrentDirectory();
		}

		/// <summary>
		/// Builds and places the controls and wires their events: toolbar clicks, Prev, Next,
		/// Details, Save, the panel's SizeChanged and the form's Closing.
		/// </summary>
		private void InitializeComponent ()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PhotoViewer));
			sizeToolBar = new System.Windows.Forms.ToolBar();
			sizeToolBarImages = new System.Windows.Forms.ImageList(components);
			btPrev = new System.Windows.Forms.Button();
			btFitPage = new System.Windows.Forms.ToolBarButton();
			saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			btNext = new System.Windows.Forms.Button();
			btDetails = new System.Windows.Forms.Button();
			lbErr = new System.Windows.Forms.Label();
			btSave = new System.Windows.Forms.Button();
			picPanel = new System.Windows.Forms.Panel();
			btFitWidth = new System.Windows.Forms.ToolBarButton();
			pictureBox = new System.Windows.Forms.PictureBox();
			lbInfo = new System.Windows.Forms.Label();
			btOrigSize = new System.Windows.Forms.ToolBarButton();
			progressBar = new System.Windows.Forms.ProgressBar();
			toolTip1 = new System.Windows.Forms.ToolTip(components);
			// Layout is suspended while properties are set and resumed at the end of this method.
			this.picPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// sizeToolBar
			// 
			this.sizeToolBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.sizeToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
			this.btOrigSize,
			this.btFitWidth,
			this.btFitPage});
			this.sizeToolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.sizeToolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.sizeToolBar.DropDownArrows = true;
			this.sizeToolBar.ImageList = this.sizeToolBarImages;
			this.sizeToolBar.Location = new System.Drawing.Point(472, 328);
			this.sizeToolBar.Name = "sizeToolBar";
			this.sizeToolBar.ShowToolTips = true;
			this.sizeToolBar.Size = new System.Drawing.Size(72, 28);
			this.sizeToolBar.TabIndex = 8;
			this.sizeToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.SizeToolBarButtonClick);
			// 
			// sizeToolBarImages
			// 
			this.sizeToolBarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.sizeToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("sizeToolBarImages.ImageStream")));
			this.sizeToolBarImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btPrev
			// 
			this.btPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btPrev.Location = new System.Drawing.Point(8, 360);
			this.btPrev.Name = "btPrev";
			this.btPrev.Size = new System.Drawing.Size(56, 24);
			this.btPrev.TabIndex = 2;
			this.btPrev.Text = "<< Prev";
			this.btPrev.Click += new System.EventHandler(this.BtPrevClick);
			// 
			// btFitPage
			// 
			this.btFitPage.ImageIndex = 0;
			this.btFitPage.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.btFitPage.ToolTipText = "Fit to Page";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Title = "Save Photo As...";
			// 
			// btNext
			// 
			this.btNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btNext.Location = new System.Drawing.Point(484, 360);
			this.btNext.Name = "btNext";
			this.btNext.Size = new System.Drawing.Size(56, 24);
			this.btNext.TabIndex = 1;
			this.btNext.Text = "Next >>";
			this.btNext.Click += new System.EventHandler(this.BtNextClick);
			// 
			// btDetails
			// 
			this.btDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btDetails.Location = new System.Drawing.Point(408, 328);
			this.btDetails.Name = "btDetails";
			this.btDetails.Size = new System.Drawing.Size(56, 24);
			this.btDetails.TabIndex = 9;
			this.btDetails.Text = "Details";
			this.toolTip1.SetToolTip(this.btDetails, "View and Update Photo Properties");
			this.btDetails.Click += new System.EventHandler(this.BtDetailsClick);
			// 
			// lbErr
			// 
			this.lbErr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)); 
			this.lbErr.BackColor = System.Drawing.Color.Transparent;
			this.lbErr.ForeColor = System.Drawing.Color.Red;
			this.lbErr.Location = new System.Drawing.Point(80, 368);
			this.lbErr.Name = "lbErr";
			this.lbErr.Size = new System.Drawing.Size(392, 16);
			this.lbErr.TabIndex = 5;
			this.lbErr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btSave
			// 
			this.btSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btSave.Image = ((System.Drawing.Image)(resources.GetObject("btSave.Image")));
			this.btSave.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
			this.btSave.Location = new System.Drawing.Point(384, 328);
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(24, 24);
			this.btSave.TabIndex = 10;
			this.toolTip1.SetToolTip(this.btSave, "Save Photo to Disk");
			this.btSave.Click += new System.EventHandler(this.BtSaveClick);
			// 
			// picPanel
			// 
			this.picPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			// Lets the panel scroll when the picture box is larger than it, as in original-size
			// mode or when fit-to-width gives a tall image.
			this.picPanel.AutoScroll = true;
			this.picPanel.Controls.Add(this.pictureBox);
			this.picPanel.Location = new System.Drawing.Point(8, 8);
			this.picPanel.Name = "picPanel";
			this.picPanel.Size = new System.Drawing.Size(544, 312);
			this.picPanel.TabIndex = 3;
			this.picPanel.SizeChanged += new System.EventHandler(this.PicPanelSizeChanged);
			// 
			// btFitWidth
			// 
			this.btFitWidth.ImageIndex = 2;
			this.btFitWidth.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.btFitWidth.ToolTipText = "Fit to Width";
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(544, 312);
			// The bitmap is stretched to whatever size UpdatePictureBox gives the box, which is
			// how the fit modes scale the photo.
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// lbInfo
			// 
			this.lbInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)); 
			this.lbInfo.Location = new System.Drawing.Point(32, 324);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(296, 32);
			this.lbInfo.TabIndex = 4;
			this.lbInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btOrigSize
			// 
			this.btOrigSize.ImageIndex = 1;
			// Pushed at start to match mode's default value, OriginalSize.
			this.btOrigSize.Pushed = true;
			this.btOrigSize.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.btOrigSize.ToolTipText = "Original Size";
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)); 
			this.progressBar.Location = new System.Drawing.Point(72, 360);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(400, 24);
			this.progressBar.TabIndex = 6;
			this.progressBar.Visible = false;
			// 
			// PhotoViewer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(560, 390);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.btDetails);
			this.Controls.Add(this.sizeToolBar);
			this.Controls.Add(this.lbErr);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.picPanel);
			this.Controls.Add(this.btPrev);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.progressBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(150, 150);
			this.Name = "PhotoViewer";
			this.Text = "PhotoViewer";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PhotoViewerClosing);
			this.picPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Shows the window and fills the info label and buttons from the photo's metadata, then
		/// downloads and lays out the image. The call lasts until the download ends, but
		/// DownloadImage pumps window messages meanwhile.
		/// </summary>
		public void SetPhoto( AlbumPhoto photo )
		{ 
			// The previous image and its temp file are released first.
			DelTempFile();
		
			curPhoto = photo;
			Visible=true;
			Activate();
		
			page = photo.Parent;
			// Prev and Next are enabled from this position, so both stay off for a page with one
			// photo.
			curPhotoIndex = page.Photos.IndexOf(photo); 
			
			lbInfo.Text = String.Format("{0}     {1}x{2}\r\n{3}", photo.Title, photo.width, photo.height, photo.desc);
			
			// Save stays off until DownloadImage has loaded the new image.
			btSave.Enabled = false;
			btPrev.Enabled = curPhotoIndex > 0;
			btNext.Enabled = curPhotoIndex < page.Photos.Count - 1;
			
			Stream strm = null;
			int size = 0;
			ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_GetImageStream(photo, 
			                                                                           AlbumPhotoSize.Normal, 
			                                                                           out strm, 
			                                                                           out size);
			
			// On failure only the error label changes; the download and layout steps are skipped.
			if(status.Status != ConnectionStatusTypes.StatusOK)
			{
				lbErr.Text = "Can't get image";
				return;
			}

			// Paints the new info text and buttons before the download loop starts.
			Refresh();
			Focus();
			
			// Each new photo starts scrolled to the top-left corner.
			picPanel.AutoScrollPosition = new Point(0, 0);
			
			DownloadImage(strm, size);
			
			// Sizing uses the width and height from the photo's metadata, not the decoded bitmap.
			UpdatePictureBox();
		}

		/// <summary>
		/// Copies the stream to a new temp file in 4096-byte chunks, shows progress, and loads the
		/// finished file into the picture box. Any exception is logged, and the finally block hides
		/// the progress bar and closes both streams on every path.
		/// </summary>
		private void DownloadImage(Stream imageStream, int size)
		{
			// image file name
			file2del = null; fileStream = null;
			try
			{
				pictureBox.Image = null;
				
				int total = 0;
				
				// A missing or zero stream size falls back to the file size recorded for the
				// photo. If that is also not positive, a running byte count is shown instead of
				// progress.
				if(size <= 0)
				{
					size = curPhoto.fileSize;
				}
				
				
				if(size > 0)
				{
					progressBar.Value = 0;
					progressBar.Visible = true;
					lbErr.Visible = false;
				}
				else // don't know size
				{
					lbErr.Text = "Loading pic (size unknown)...";
					progressBar.Visible = false;
					lbErr.Visible = true;
				}
				
				
				String tmpFilePath = Path.Combine(workDir, LocalItem.GetRandomName());
				// Draws random names until one is not taken, so no existing file is overwritten.
				while(File.Exists(tmpFilePath))
				{
					tmpFilePath = Path.Combine(workDir, LocalItem.GetRandomName());
				}
		
				fileStream = File.Create(tmpFilePath);
				// Recorded right after creation, so DelTempFile still removes a partial file if
				// the download fails or is abandoned.
				file2del = tmpFilePath;
				
				Byte[] bytes = new Byte[4096];
				int count;
				
				while((count = imageStream.Read(bytes, 0, bytes.Length)) > 0)
				{
					fileStream.Write(bytes, 0, count);
					total+= count;
					
					if(size > 0)
					{
						// Computed in long so that 100 * total cannot overflow an int for files
						// over about 21 MB; for example, 4096 bytes of 8192 give 50. The value is
						// capped at 100 in case the stream is longer than the reported size.
						int newValue = (int)(100L * total / size);
						int oldValue = progressBar.Value;
						
						progressBar.Value = Math.Min(newValue, 100);
						// Repaints only when the percentage changes, not on every chunk.
						if(oldValue != progressBar.Value) 
							progressBar.Refresh();
					}
					else // don't know size
					{
						lbErr.Text = String.Format("Loading pic (size unknown)... {0}", 
						                           SF_utils.FileSizeToString(total));
					}

					// Processes pending window messages so the form stays responsive. Closing the
					// window only hides it, which ends the loop and skips loading the image.
					Application.DoEvents();
					if(!Visible) break;
				}
				
				lbErr.Text = "";

				// Both streams are closed before the image is read from the file. Nulling them
				// keeps the finally block from closing them again.
				if(fileStream != null)
				{
					fileStream.Close();
					fileStream = null;
				}
				if(imageStream != null)
				{
					imageStream.Close();
					imageStream = null;
				}

				if(Visible && file2del != null)
				{
					// A 32-bit copy, which also frees the file: Mono draws a JPEG blank at its own
					// size.
					using (Image fileImage = Image.FromFile(tmpFilePath))
					{
						pictureBox.Image = new Bitmap(fileImage);
					}
					btSave.Enabled = true;
				}
			}
			catch(Exception ex)
			{
				// The error text appears only if no image was set; the exception is logged either
				// way.
				if(pictureBox.Image == null)
				{
					lbErr.Text = "Can't get image";
				}
				
				SymphonyMain.DebugWindow.AddDebug(ex);
			}
			finally
			{
				progressBar.Visible = false;
				// Shown again after the progress bar, so later error texts are seen.
				lbErr.Visible = true;
				if(imageStream != null)
				{
					imageStream.Close();
					imageStream = null;
				}
				if(fileStream != null)
				{
					fileStream.Close();
					fileStream = null;
				}
			}
		}

		/// <summary>
		/// Shows the photo before the current one on the same page, or disables Prev at the first.
		/// </summary>
		private void BtPrevClick(object sender, System.EventArgs e)
		{
			int n = curPhotoIndex - 1;
			
			if(n < 0)
			{
				btPrev.Enabled = false;
				return;
			}
			
			// An index past the end of the list shows an error text instead of throwing.
			if(page.Photos.Count <= n)
			{
				lbErr.Text = "Image doesn't exist";
				return;
			}
			
			SetPhoto((AlbumPhoto)page.Photos [n]);
		}

		/// <summary>
		/// Shows the next photo on the same page. Past the last photo it shows an error text
		/// instead of wrapping around.
		/// </summary>
		private void BtNextClick(object sender, System.EventArgs e)
		{
			int n = curPhotoIndex + 1;
			
			if(n < 0)
			{
				btPrev.Enabled = false;
				return;
			}
			
			if(page.Photos.Count <= n)
			{
				lbErr.Text = "Image doesn't exist";
				return;
			}
			
			SetPhoto((AlbumPhoto)page.Photos [n]);
		}
		
		/// <summary>
		/// Releases the current image, closes any open write stream and then deletes the temp file,
		/// so the bitmap and stream this form holds are gone before the delete. Errors from closing
		/// and deleting are ignored. file2del is cleared either way, so a second call does nothing.
		/// </summary>
		private void DelTempFile()
		{
			if(file2del != null)
			{
				if(pictureBox.Image != null)
				{
					pictureBox.Image.Dispose();
					pictureBox.Image = null;
				}
				
				if(fileStream != null)
				{
					try{fileStream.Close();}catch{}
					fileStream = null;
				}
				
				System.GC.Collect();
				
				try{	LocalItem.DeleteFile(new FileInfo(file2del));  }catch{}
				file2del = null;
			}
		}
		
		/// <summary>
		/// Closing is cancelled and the window only hidden, so the next SetPhoto shows the same
		/// form again; its temp file is removed each time.
		/// </summary>
		private void PhotoViewerClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			Visible = false;
			DelTempFile();
		}
		
		/// <summary>
		/// Same cleanup as closing, for a caller that is about to dispose the form.
		/// </summary>
		public void PrepareDispose()
		{
			Visible = false;
			DelTempFile();
		}
		
		/// <summary>
		/// Sizes and positions the picture box for the current mode. The panel's SizeChanged
		/// handler is detached for the duration and reattached in the finally block, which also
		/// runs on each early return, so changes made here do not call this method again.
		/// </summary>
		void UpdatePictureBox()
		{
			try
			{
				picPanel.SuspendLayout();
				
				picPanel.SizeChanged-= new EventHandler(this.PicPanelSizeChanged);
				
				// AutoScrollPosition reads back as negative offsets but is set with positive ones,
				// hence the negation when it is restored below. Scrolling to the origin first
				// makes the Location values below relative to the panel's top-left corner.
				Point pt = picPanel.AutoScrollPosition;
				picPanel.AutoScrollPosition = new Point(0, 0);
				
				// With no photo the box simply fills the panel.
				if(curPhoto == null)
				{
					pictureBox.Location = new Point(0, 0);
					pictureBox.Size = new Size(picPanel.Width, picPanel.Height);
					return;
				}
				
				if(mode == PhotoMode.FitToWidth)
				{
					pictureBox.Location = new Point(0, 0);
					
					int pbw = picPanel.Width;
					// Example: a 1600x1200 photo in a 400-wide panel gives ratio 4 and a height of
					// 300.
					double ratio = (double)curPhoto.width / (double)pbw;
					int pbh = (int)(curPhoto.height/ratio);
					
					// A result taller than the panel gets a width 20 pixels smaller and a height
					// recomputed at the new ratio. For 1600x1200 in a 420x250 panel the first
					// height is about 315, more than 250, so the width becomes 400, the ratio 4
					// and the height 300.
					if(pbh > picPanel.Height)
					{
						pbw -= 20;
						ratio = (double)curPhoto.width / (double)pbw;
						pbh = (int)(curPhoto.height/ratio);
					}
					
					
					pictureBox.Size = new Size(pbw, pbh);
					return;
				}
				
				// Scales by the larger of the two ratios so the whole photo fits with its shape
				// kept, then centers it. For example, 1600x1200 in 400x400 gives ratios 4 and 3,
				// so 400x300 placed at y=50. Photos smaller than the panel are enlarged the same
				// way.
				if(mode == PhotoMode.FitToPage)
				{
					double ratioW = (double)curPhoto.width / (double)picPanel.Width;
					double ratioH = (double)curPhoto.height / (double)picPanel.Height;
					
					int pbw = picPanel.Width;
					int pbh = picPanel.Height;
					
					if(ratioH > ratioW)
					{
						pbw = (int)(curPhoto.width / ratioH);
					}
					else
					{
						pbh = (int)(curPhoto.height / ratioW);
					}
					
					pictureBox.Size = new Size(pbw, pbh); 
					CenterPictureBox();
					return;
				}
				
				// Original size: the box takes the photo's own dimensions, and the earlier scroll
				// position is restored only in this mode.
				pictureBox.Size = new Size(curPhoto.width, curPhoto.height);
				CenterPictureBox();
				
				picPanel.AutoScrollPosition = new Point(-pt.X, -pt.Y);
			}
			finally
			{
				picPanel.ResumeLayout();
				picPanel.SizeChanged+= new EventHandler(this.PicPanelSizeChanged);
			}
		}
		
		/// <summary>
		/// Centers the box along each axis where it is smaller than the panel and keeps 0 where it
		/// is not, so a larger image starts at its edge for scrolling. For example, a 400-wide box
		/// in a 544-wide panel gets x = 72.
		/// </summary>
		void CenterPictureBox()
		{
			int x = 0;
			int y = 0;
			
			if(pictureBox.Width < picPanel.Width)
			{
				int diff = picPanel.Width - pictureBox.Width;
				x = diff/2;
			}
			
			if(pictureBox.Height < picPanel.Height)
			{
				int diff = picPanel.Height - pictureBox.Height;
				y = diff/2;
			}
			
			pictureBox.Location = new Point(x, y);
		}
		
		/// <summary>
		/// Reruns the layout whenever the panel's size changes.
		/// </summary>
		private void PicPanelSizeChanged (object sender, System.EventArgs e)
		{
			UpdatePictureBox();
		}
		/// <summary>
		/// The three toggle buttons act as one choice: the clicked one sets mode, the other two are
		/// unpushed, and the layout is redone.
		/// </summary>
		private void SizeToolBarButtonClick (object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button == btOrigSize)
			{
				mode = PhotoMode.OriginalSize;
				btFitPage.Pushed = false;
				btFitWidth.Pushed = false;
			}
			else
			if(e.Button == btFitPage)
			{
				mode = PhotoMode.FitToPage;
				btOrigSize.Pushed = false;
				btFitWidth.Pushed = false;
			}
			else
			if(e.Button == btFitWidth)
			{
				mode = PhotoMode.FitToWidth;
				btFitPage.Pushed = false;
				btOrigSize.Pushed = false;
			}
			UpdatePictureBox();
		}
		
		/// <summary>
		/// Opens the details window from SymphonyMain for the photo now shown.
		/// </summary>
		private void BtDetailsClick(object sender, System.EventArgs e)
		{
			SymphonyMain.PhotoDetailsViewer.ShowPhoto(curPhoto);
		}
		
		/// <summary>
		/// Saves by copying the downloaded temp file, so nothing is fetched again. The dialog
		/// offers the photo's fileName in the user's Pictures folder, an existing target is
		/// overwritten, and a failed copy is only logged.
		/// </summary>
		private void BtSaveClick(object sender, System.EventArgs e)
		{
			if(file2del != null)
			{
				saveFileDialog.FileName = curPhoto.fileName;
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				
				DialogResult res = saveFileDialog.ShowDialog();
				if(res == DialogResult.Cancel) return;
				
				String fn = saveFileDialog.FileName;
				
				try
				{
					File.Copy(file2del, fn, true);
				}
				catch(Exception ex)
				{
					SymphonyMain.DebugWindow.AddDebug(ex);
				}
			}
		}
	}
}
