/*
 * Borderless, topmost alert window that slides up at the bottom right of the primary screen, lists
 * new-mail links through the embedded NewMailLinksPanel, and slides back down. Appear and
 * Disappear both check a shared visible flag, so repeated calls are ignored, and both animate on
 * the calling thread. A lifetime timer hides the popup after lifeTime seconds, and hovering pauses
 * it. Closing the window only hides it, so the same form is reused.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Threading;

namespace elritor
{
	public class PopupForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel newMailPanel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel mainPopupPanel;
		private System.Windows.Forms.Label label1;
		public NewMailLinksPanel newMailLinksPanel1;
		private System.Windows.Forms.PictureBox picClose;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Timer lifeTimer;

		private System.Windows.Forms.PictureBox picLogo;

		/// <summary>
		/// Seconds before the popup hides itself; zero or less keeps it up until it is closed.
		/// </summary>
		private int lifeTime = 7;

		private int xLocation;
		private int yLocation;
		private Size scr;

		private SyncBoolean formVisible = new SyncBoolean();


		#region construction
		public PopupForm()
		{
			InitializeComponent();

			// init link label template
			LinkLabel templateLink = new LinkLabel();
			this.newMailLinksPanel1.SetLinkTemplate( templateLink );

			// configure timer
			if( lifeTime > 0 )
				lifeTimer.Interval = 1000 * lifeTime;
		}

		// The initializecomponents method
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PopupForm));
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.lifeTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.picClose = new System.Windows.Forms.PictureBox();
			this.newMailLinksPanel1 = new NewMailLinksPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.mainPopupPanel = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.newMailPanel = new System.Windows.Forms.Panel();
			this.mainPopupPanel.SuspendLayout();
			this.newMailPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// picLogo
			// 
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(0, 0);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(32, 32);
			this.picLogo.TabIndex = 3;
			this.picLogo.TabStop = false;

			// 
			// lifeTimer
			// 
			this.lifeTimer.Interval = 7000;
			this.lifeTimer.Tick += new System.EventHandler(this.LifeTimerTick);
			// 
			// toolTip1
			// 
			this.toolTip1.AutomaticDelay = 300;
			this.toolTip1.ShowAlways = true;
			// 
			// picClose
			// 
			this.picClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picClose.Image = ((System.Drawing.Image)(resources.GetObject("picClose.Image")));
			this.picClose.Location = new System.Drawing.Point(248, 2);
			this.picClose.Name = "picClose";
			this.picClose.Size = new System.Drawing.Size(16, 14);
			this.picClose.TabIndex = 2;
			this.picClose.TabStop = false;
			this.toolTip1.SetToolTip(this.picClose, "Close popup");
			this.picClose.Click += new System.EventHandler(this.PicCloseClick);
			// 
			// newMailLinksPanel1
			// 
			this.newMailLinksPanel1.AutoScroll = true;
			this.newMailLinksPanel1.BackColor = System.Drawing.Color.Transparent;
			this.newMailLinksPanel1.Location = new System.Drawing.Point(8, 32);
			this.newMailLinksPanel1.Name = "newMailLinksPanel1";
			this.newMailLinksPanel1.Size = new System.Drawing.Size(256, 60);
			this.newMailLinksPanel1.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(256, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "New mail message(s) received :";
			// 
			// mainPopupPanel
			// 
			this.mainPopupPanel.BackColor = System.Drawing.Color.PaleTurquoise;
			this.mainPopupPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mainPopupPanel.Controls.Add(this.picClose);
			this.mainPopupPanel.Controls.Add(this.label2);
			this.mainPopupPanel.Controls.Add(this.newMailPanel);
			this.mainPopupPanel.Controls.Add(this.picLogo);
			this.mainPopupPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPopupPanel.Name = "mainPopupPanel";
			this.mainPopupPanel.Size = new System.Drawing.Size(270, 136);
			this.mainPopupPanel.TabIndex = 2;
			this.mainPopupPanel.MouseEnter += new System.EventHandler(this.PopupFormMouseEnter);
			this.mainPopupPanel.MouseLeave += new System.EventHandler(this.PopupFormMouseLeave);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 4F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Millimeter);
			this.label2.Location = new System.Drawing.Point(40, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 24);
			this.label2.TabIndex = 1;
			this.label2.Text = "Symphony alert:";
			// 
			// newMailPanel
			// 
			this.newMailPanel.Controls.Add(this.newMailLinksPanel1);
			this.newMailPanel.Controls.Add(this.label1);
			this.newMailPanel.Location = new System.Drawing.Point(0, 32);
			this.newMailPanel.Name = "newMailPanel";
			this.newMailPanel.Size = new System.Drawing.Size(264, 120);
			this.newMailPanel.TabIndex = 0;
			// 
			// PopupForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(270, 136);
			this.ControlBox = false;
			this.Controls.Add(this.mainPopupPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Symphony - New mail arrived";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PopupFormClosing);
			this.mainPopupPanel.ResumeLayout(false);
			this.newMailPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		

		#region public methods
		// show the popupm animated
		public void Appear()
		{
			if( formVisible.GetValue() )
				return;	// already being showed
			
			scr = SystemInformation.PrimaryMonitorMaximizedWindowSize;
						
			// move this to the actual location
			xLocation = scr.Width - Size.Width - 4 * SystemInformation.Border3DSize.Width;
			yLocation = scr.Height - Size.Height;
			Location = new Point( xLocation, scr.Height );
			formVisible.SetValue( true );
			Visible = true;
			// Slides in on this thread: under Mono a form moved by another thread while this one
			// waits never moves.
			while( Location.Y > yLocation )
			{
				// Each step rises 3 pixels, pausing 10 ms only while still below the target, so a
				// 136 pixel form takes 46 steps.
				Location = new Point( xLocation, Location.Y - 3 );
				this.Refresh();
				if( Location.Y > yLocation )
					Thread.Sleep( 10 );
			}
	
			if( lifeTime > 0 )
				lifeTimer.Start();

			this.Refresh();
		}


		public void Disappear()
		{
			// stop the timer
			lifeTimer.Stop();

			// only disappear if we're already showing...
			if( !formVisible.GetValue() )
				return;	// already being disappeared

			// animate moving out of screen
			scr = SystemInformation.PrimaryMonitorMaximizedWindowSize;
			while( Location.Y < scr.Height )
			{
				Location = new Point( xLocation, Location.Y + 3 );
				if( Location.Y < scr.Height )
					Thread.Sleep( 10 );
			}
			formVisible.SetValue(false);
			Visible = false;

		}


		// fill panel with links
		public void RefreshLinks()
		{
			// pass on to newMailLinksPanel
			newMailLinksPanel1.RefreshLinks();
		}

		public void ChangeLifeTime( int time )
		{
			bool newTime = false;
			// The timer is restarted below only when the previous lifetime was zero or less and
			// the popup is showing.
			if( lifeTime <= 0 )
				newTime = true;

			lifeTime = time;
			if( lifeTime > 0 )
			{
				lifeTimer.Interval = lifeTime * 1000;
				if( newTime && formVisible.GetValue() == true )
					// start all over with timing
					lifeTimer.Start();
			}
			else
			{
				// no lifetime: the popup stays until closed
				lifeTimer.Stop();
			}

		}
		#endregion


		#region Event handlers
		// disappear when lifetimer times out
		private void LifeTimerTick(object sender, System.EventArgs e)
		{
			Disappear();
		}

		// during mouseover, disable lifetimer
		private void PopupFormMouseEnter(object sender, System.EventArgs e)
		{
			lifeTimer.Stop();
		}

		// when mouse leaves the popup, restart the lifetimer
		private void PopupFormMouseLeave(object sender, System.EventArgs e)
		{
			// Start begins a fresh countdown, so the popup gets the full lifetime again after the
			// mouse leaves.
			if( lifeTime > 0 )
				lifeTimer.Start();
		}

		// close button pressed
		private void PicCloseClick(object sender, System.EventArgs e)
		{
			Disappear();
		}

		// for catching the alt-f4 key combination
		private void PopupFormClosing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// Cancelling keeps the form alive so Appear can show it again; Disappear hides it
			// instead.
			e.Cancel = true;
			Disappear();
		}
		#endregion
	}
}
