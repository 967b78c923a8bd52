/*
 * Shows the photos of one album page as a timed slide show in a reusable window that is hidden
 * rather than closed. ShowPage binds a page and starts the once-per-second timer; each tick counts
 * seconds in curTime and, when Delay is reached, moves to the next photo and wraps to the first.
 * The previous, next, play, pause and reset controls share the same page, current photo and
 * counter, and every move goes through ShowPhoto, which downloads the medium-size image on each
 * call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace elritor
{
	public class PhotoSlideShow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Timer slideTimer;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.PictureBox picPause;
		private System.Windows.Forms.NumericUpDown chooseSeconds;
		private System.Windows.Forms.PictureBox picNext;
		private System.Windows.Forms.PictureBox slideShowBox;
		private System.Windows.Forms.Button btView;
		private System.Windows.Forms.Label lbPhotoIndex;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Label lbErr;
		private System.Windows.Forms.PictureBox picReset;
		private System.Windows.Forms.PictureBox picPrev;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.Label lbDesc;
		private System.Windows.Forms.PictureBox picPlay;

		private AlbumPage curPage;
		private AlbumPhoto curPhoto;
		private int curTime = 0;

		/// <summary>
		/// The time to wait between photos.
		/// </summary>
		public int Delay 
		{
			// The spin box only accepts 2 to 60, so a value outside that range throws instead of
			// being clamped.
			set
			{
				chooseSeconds.Value = value;
			}
			get
			{
				return (int) chooseSeconds.Value;
			}
		}

		public PhotoSlideShow()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PhotoSlideShow));
			this.picPlay = new System.Windows.Forms.PictureBox();
			this.lbDesc = new System.Windows.Forms.Label();
			this.btClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.picPrev = new System.Windows.Forms.PictureBox();
			this.picReset = new System.Windows.Forms.PictureBox();
			this.lbErr = new System.Windows.Forms.Label();
			this.lbTitle = new System.Windows.Forms.Label();
			this.lbPhotoIndex = new System.Windows.Forms.Label();
			this.btView = new System.Windows.Forms.Button();
			this.slideShowBox = new System.Windows.Forms.PictureBox();
			this.picNext = new System.Windows.Forms.PictureBox();
			this.chooseSeconds = new System.Windows.Forms.NumericUpDown();
			this.picPause = new System.Windows.Forms.PictureBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.slideTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.chooseSeconds)).BeginInit();
			this.SuspendLayout();
			// 
			// picPlay
			// 
			this.picPlay.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picPlay.Image = ((System.Drawing.Image)(resources.GetObject("picPlay.Image")));
			this.picPlay.Location = new System.Drawing.Point(224, 470);
			this.picPlay.Name = "picPlay";
			this.picPlay.Size = new System.Drawing.Size(16, 16);
			this.picPlay.TabIndex = 8;
			this.picPlay.TabStop = false;
			this.toolTip1.SetToolTip(this.picPlay, "Continue slide show");
			this.picPlay.Visible = false;
			this.picPlay.Click += new System.EventHandler(this.PicPlayClick);
			// 
			// lbDesc
			// 
			this.lbDesc.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbDesc.Location = new System.Drawing.Point(8, 40);
			this.lbDesc.Name = "lbDesc";
			this.lbDesc.Size = new System.Drawing.Size(400, 16);
			this.lbDesc.TabIndex = 2;
			this.lbDesc.Text = "This is the photo\'s description. It can be quite long.";
			this.lbDesc.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btClose
			// 
			this.btClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btClose.Location = new System.Drawing.Point(352, 468);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(56, 24);
			this.btClose.TabIndex = 3;
			this.btClose.Text = "Close";
			this.btClose.Click += new System.EventHandler(this.BtCloseClick);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.label1.Location = new System.Drawing.Point(8, 470);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 9;
			this.label1.Text = "Delay:";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.label2.Location = new System.Drawing.Point(88, 470);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 11;
			this.label2.Text = "seconds";
			// 
			// picPrev
			// 
			this.picPrev.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picPrev.Image = ((System.Drawing.Image)(resources.GetObject("picPrev.Image")));
			this.picPrev.Location = new System.Drawing.Point(176, 470);
			this.picPrev.Name = "picPrev";
			this.picPrev.Size = new System.Drawing.Size(16, 16);
			this.picPrev.TabIndex = 4;
			this.picPrev.TabStop = false;
			this.toolTip1.SetToolTip(this.picPrev, "Go to previous photo");
			this.picPrev.Click += new System.EventHandler(this.PicPrevClick);
			// 
			// picReset
			// 
			this.picReset.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picReset.Image = ((System.Drawing.Image)(resources.GetObject("picReset.Image")));
			this.picReset.Location = new System.Drawing.Point(248, 470);
			this.picReset.Name = "picReset";
			this.picReset.Size = new System.Drawing.Size(16, 16);
			this.picReset.TabIndex = 7;
			this.picReset.TabStop = false;
			this.toolTip1.SetToolTip(this.picReset, "Stop slide show and reset");
			this.picReset.Click += new System.EventHandler(this.PicResetClick);
			// 
			// lbErr
			// 
			this.lbErr.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbErr.ForeColor = System.Drawing.Color.Red;
			this.lbErr.Location = new System.Drawing.Point(16, 224);
			this.lbErr.Name = "lbErr";
			this.lbErr.Size = new System.Drawing.Size(384, 24);
			this.lbErr.TabIndex = 13;
			this.lbErr.Text = "Error Message";
			this.lbErr.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbErr.Visible = false;
			// 
			// lbTitle
			// 
			this.lbTitle.Font = new System.Drawing.Font("Tahoma", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbTitle.Location = new System.Drawing.Point(8, 8);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(400, 24);
			this.lbTitle.TabIndex = 1;
			this.lbTitle.Text = "Photo\'s Title";
			this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbPhotoIndex
			// 
			this.lbPhotoIndex.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbPhotoIndex.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbPhotoIndex.Location = new System.Drawing.Point(272, 472);
			this.lbPhotoIndex.Name = "lbPhotoIndex";
			this.lbPhotoIndex.Size = new System.Drawing.Size(64, 16);
			this.lbPhotoIndex.TabIndex = 12;
			this.lbPhotoIndex.Text = "12/100";
			this.lbPhotoIndex.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btView
			// 
			this.btView.Image = ((System.Drawing.Image)(resources.GetObject("btView.Image")));
			this.btView.Location = new System.Drawing.Point(146, 466);
			this.btView.Name = "btView";
			this.btView.Size = new System.Drawing.Size(24, 24);
			this.btView.TabIndex = 14;
			this.toolTip1.SetToolTip(this.btView, "Show original photo in a different window");
			this.btView.Click += new System.EventHandler(this.BtViewClick);
			// 
			// slideShowBox
			// 
			this.slideShowBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.slideShowBox.Location = new System.Drawing.Point(8, 64);
			this.slideShowBox.Name = "slideShowBox";
			this.slideShowBox.Size = new System.Drawing.Size(400, 400);
			this.slideShowBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.slideShowBox.TabIndex = 0;
			this.slideShowBox.TabStop = false;
			// 
			// picNext
			// 
			this.picNext.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picNext.Image = ((System.Drawing.Image)(resources.GetObject("picNext.Image")));
			this.picNext.Location = new System.Drawing.Point(200, 470);
			this.picNext.Name = "picNext";
			this.picNext.Size = new System.Drawing.Size(16, 16);
			this.picNext.TabIndex = 5;
			this.picNext.TabStop = false;
			this.toolTip1.SetToolTip(this.picNext, "Go to next photo");
			this.picNext.Click += new System.EventHandler(this.PicNextClick);
			// 
			// chooseSeconds
			// 
			this.chooseSeconds.Location = new System.Drawing.Point(48, 468);
			this.chooseSeconds.Maximum = new System.Decimal(new int[] {
																		  60,
																		  0,
																		  0,
																		  0});
			this.chooseSeconds.Minimum = new System.Decimal(new int[] {
																		  2,
																		  0,
																		  0,
																		  0});
			this.chooseSeconds.Name = "chooseSeconds";
			this.chooseSeconds.Size = new System.Drawing.Size(40, 20);
			this.chooseSeconds.TabIndex = 10;
			this.chooseSeconds.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.chooseSeconds.Value = new System.Decimal(new int[] {
																		7,
																		0,
																		0,
																		0});
			// 
			// picPause
			// 
			this.picPause.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picPause.Image = ((System.Drawing.Image)(resources.GetObject("picPause.Image")));
			this.picPause.Location = new System.Drawing.Point(224, 470);
			this.picPause.Name = "picPause";
			this.picPause.Size = new System.Drawing.Size(16, 16);
			this.picPause.TabIndex = 6;
			this.picPause.TabStop = false;
			this.toolTip1.SetToolTip(this.picPause, "Pause slide show");
			this.picPause.Click += new System.EventHandler(this.PicPauseClick);
			// 
			// slideTimer
			// 
			this.slideTimer.Interval = 1000;
			this.slideTimer.Tick += new System.EventHandler(this.SlideTimerTick);
			// 
			// PhotoSlideShow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(414, 492);
			this.Controls.Add(this.btView);
			this.Controls.Add(this.lbErr);
			this.Controls.Add(this.lbPhotoIndex);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chooseSeconds);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.picPlay);
			this.Controls.Add(this.picReset);
			this.Controls.Add(this.picPause);
			this.Controls.Add(this.picNext);
			this.Controls.Add(this.picPrev);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.lbDesc);
			this.Controls.Add(this.lbTitle);
			this.Controls.Add(this.slideShowBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PhotoSlideShow";
			this.Text = "Slide show for page";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PhotoSlideShowClosing);
			((System.ComponentModel.ISupportInitialize)(this.chooseSeconds)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void BtCloseClick(object sender, System.EventArgs e)
		{
			Clear();
			this.Hide();
		}

		/// <summary>
		/// Leaves the window with no page, so the reset and step controls fall back to Clear again
		/// until ShowPage is called.
		/// </summary>
		public void Clear()
		{
			StopTimer();
			this.Text = "No page is chosen";
			this.curPhoto = null;
			this.curPage = null;
			this.lbTitle.Text = this.lbDesc.Text = "";
			this.slideShowBox.Image = null;
			this.lbPhotoIndex.Text = "0/0";
		}

		/// <summary>
		/// Unlike Clear, keeps curPage, so the error applies to the page that is still bound.
		/// </summary>
		private void MarkNoPhotos()
		{
			StopTimer();
			ShowError("There are no photos in this page");

			this.curPhoto = null;
			this.lbTitle.Text = this.lbDesc.Text = "";
			this.slideShowBox.Image = null;
			this.lbPhotoIndex.Text = "0/0";
		}


		private void ShowError(string msg)
		{
			lbErr.Text = msg;
			lbErr.Visible = true;
		}
		private void HideError()
		{
			lbErr.Visible = false;
		}

		/// <summary>
		/// A missing photo, or one whose Parent is another page, is replaced by the page's first
		/// photo; a single-photo page is shown without starting the timer.
		/// </summary>
		public void ShowPage(AlbumPage page, AlbumPhoto photo)
		{
			Show();
			Focus();
			Clear();
			this.curPage = page;
			
			this.Text = string.Format("Slide show for page '{0}'",curPage.Title);
			if (page.Photos.Count == 0)
			{
				ShowError("There are no photos in this page");
				return;
			}

			if ((photo == null) || (!photo.Parent.Equals(page)))
			{
				photo = (AlbumPhoto) page.Photos[0];
			}

			ShowPhoto(photo);

			if (curPage.Photos.Count>1)
				StartTimer();
		}

		private void StartTimer()
		{
			picPlay.Visible = false;
			picPause.Visible = true;
			curTime = 0;
			slideTimer.Start();
		}

		private void StopTimer()
		{
			picPlay.Visible = true;
			picPause.Visible = false;
			curTime = 0;
			slideTimer.Stop();
		}

		/// <summary>
		/// If the download fails, the title, description and index are already updated but the
		/// picture box keeps the previous image under the error text.
		/// </summary>
		private void ShowPhoto(AlbumPhoto photo)
		{
			HideError();
			curPhoto = photo;
			this.lbTitle.Text = curPhoto.Title;
			this.lbDesc.Text = curPhoto.desc;
			int i = curPage.Photos.IndexOf(photo);
			this.lbPhotoIndex.Text = string.Format("{0}/{1}",i+1, curPage.Photos.Count);
			
			Stream s = null;
			int streamsize;
			ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_GetImageStream(photo, AlbumPhotoSize.Medium, out s, out streamsize);
			if (status.Status != ConnectionStatusTypes.StatusOK)
			{
				ShowError("Can't get image");
				return;
			}
			// A 32-bit copy: Mono draws a JPEG blank at its own size. The copy lets the answer be
			// closed, which frees its connection.
			using (Image streamImage = Image.FromStream(s))
			{
				this.slideShowBox.Image = new Bitmap(streamImage);
			}
			s.Close();
		}

		/// <summary>
		/// The timer is stopped while a tick runs so a slow download cannot start another tick,
		/// then restarted in finally. With Delay 7 the photo changes on the seventh tick; at index
		/// 4 of 5 photos, (4+1)%5 gives 0. A current photo no longer in the page gives IndexOf -1,
		/// which moves to index 0.
		/// </summary>
		private void SlideTimerTick(object sender, System.EventArgs e)
		{
			bool alreadyStopped = false;
			try
			{
				slideTimer.Stop();
				
				curTime++;
				if (curPage.Photos.Count == 0){
					alreadyStopped = true;
					MarkNoPhotos();
					return;
				}
				if (curTime >= this.Delay)
				{
					int index = 0;
					if (this.curPhoto != null)
					{
						index = curPage.Photos.IndexOf(curPhoto);
						index = (index + 1 ) % curPage.Photos.Count;
					}

					curTime = 0;
					ShowPhoto((AlbumPhoto)curPage.Photos[index]);
				}
			}
			catch
			{
				ShowError("Can't get image");
			}
			finally
			{
				if (!alreadyStopped)
					slideTimer.Start();
			}
		}

		/// <summary>
		/// Cancelling the close and hiding keeps this form instance usable for the next ShowPage.
		/// </summary>
		private void PhotoSlideShowClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Clear();
			e.Cancel = true;
			this.Hide();
		}

		private void PicResetClick(object sender, System.EventArgs e)
		{
			StopTimer();
			if (curPage == null) 
			{
				Clear();
				return;
			}

			if (curPage.Photos.Count == 0)
			{
				MarkNoPhotos();
				return;
			}

			ShowPhoto((AlbumPhoto) curPage.Photos[0]);
		}

		/// <summary>
		/// Adding Count keeps the sum non-negative before the modulo: at index 0 of 5 with offset
		/// -1, (0-1+5)%5 gives 4. The timer restarts only if it was running, with curTime reset so
		/// the new photo gets a full Delay.
		/// </summary>
		private void ChangePhoto(int offset)
		{
			bool isRunning = this.slideTimer.Enabled;
			slideTimer.Stop();
			curTime = 0;

			try
			{
				if (curPage == null)
				{
					Clear();
					return;
				}

				if (curPage.Photos.Count == 0)
				{
					MarkNoPhotos();
					return;
				}

				int index = 0;
				if (this.curPhoto != null)
				{
					index = curPage.Photos.IndexOf(curPhoto);
					index = (index + offset + curPage.Photos.Count) % curPage.Photos.Count;
				}
				ShowPhoto((AlbumPhoto)curPage.Photos[index]);
			}
			catch
			{
				ShowError("Can't get image");
			}
			finally
			{
				if (isRunning)
					slideTimer.Start();
			}
		}

		private void PicPrevClick(object sender, System.EventArgs e)
		{
			ChangePhoto(-1);
		}

		private void PicNextClick(object sender, System.EventArgs e)
		{
			ChangePhoto(1);
		}

		private void PicPlayClick(object sender, System.EventArgs e)
		{
			StartTimer();
		}

		private void PicPauseClick(object sender, System.EventArgs e)
		{
			StopTimer();
		}

		private void BtViewClick(object sender, System.EventArgs e)
		{
			if (this.curPhoto != null)
			{
				SymphonyMain.PhotoViewer.SetPhoto(this.curPhoto);
			}
		}
	}
}
