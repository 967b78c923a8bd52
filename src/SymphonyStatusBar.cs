/*
 * Status bar with three panels: two owner-drawn progress panels for a download and an upload, and
 * a text panel for an animated action label. Transfer methods may be called from other threads.
 * They update name and percent under lock(this) and request a repaint, and StatusBarDrawItem reads
 * the same fields under the same lock. StartAction shows a name with one to three trailing dots,
 * which a 100 ms timer cycles until StopAction clears the name. ShowTransfers and HideTransfers
 * switch between equal thirds and a full-width action panel, recomputed on every resize.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace elritor
{
	public class SymphonyStatusBar : StatusBar
	{
		// constants:
		const int MAX_DOTS = 3;
		
		// panels:
		private StatusBarPanel panelDownload;
		private StatusBarPanel panelUpload;
		private StatusBarPanel panelAction;
		private System.Windows.Forms.Timer actionTimer;

		// variables:
		private int dots;
		private string action;
		private bool transfersShown = false;
		private string downloadName = null;
		private int downloadPercent = 0;
		private string uploadName = null;
		private int uploadPercent = 0;


		#region init
		public SymphonyStatusBar()
		{
			this.InitializeComponent();

			// init variables
			dots = MAX_DOTS - 1;
			action = null;
		}

		private void InitializeComponent()
		{
			// panel for download
			this.panelDownload = new System.Windows.Forms.StatusBarPanel();
			// panel for upload
			this.panelUpload = new System.Windows.Forms.StatusBarPanel();
			// panel for action
			this.panelAction = new System.Windows.Forms.StatusBarPanel();
			// action timer
			this.actionTimer = new System.Windows.Forms.Timer();

			this.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.StatusBarDrawItem);
			((System.ComponentModel.ISupportInitialize)(this.panelDownload)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelUpload)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelAction)).BeginInit();

			// panelDownload
			this.panelDownload.Text = "";
			this.panelDownload.Style = StatusBarPanelStyle.OwnerDraw;
			// panelUpload
			this.panelUpload.Text = "";
			this.panelUpload.Style = StatusBarPanelStyle.OwnerDraw;
			// panelAction
			this.panelAction.Text = "";
			// actionTimer
			this.actionTimer.Interval = 100;
			this.actionTimer.Tick += new System.EventHandler(this.ActionTimerTick);

			// add panels
			this.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.panelDownload,
				this.panelUpload,
				this.panelAction,
			});

			this.ShowPanels = true;
			this.SizeChanged += new System.EventHandler( this.updateWidths );
		}
		#endregion


		#region public methods
		// setting static status
		public void StartAction( string name )
		{
			action = name;

			// build new name
			string newName = action;
			// Appends dots + 1 dots, so on a fresh bar "Loading" is shown as "Loading...".
			for( int i = 0; i <= dots; i++ )
			{
				newName += ".";
			}

			// show new name
			panelAction.Text = newName;
			// the dots move on each tick until StopAction
			actionTimer.Start();
		}

		public void StopAction()
		{
			// The timer keeps running until its next tick sees the null action and stops itself.
			action = null;
			panelAction.Text = "";
		}

		// setting dynamic status
		public void StartDownload( string name )
		{
			lock( this )
			{
				this.downloadName = name;
				this.downloadPercent = 0;

				InvalidateOnOwnThread();
			}
		}

		public void UpdateDownloadPercent( int percent )
		{
			lock( this )
			{
				if( downloadName == null )
					return;

				// A repeated percentage, or an update while no download is active, causes no
				// repaint.
				if( downloadPercent == percent )
					return;

				downloadPercent = percent;
				InvalidateOnOwnThread();
			}
		}

		public void StopDownload()
		{
			lock( this )
			{
				downloadName = null;
				InvalidateOnOwnThread();
			}
		}

		public void StartUpload( string name )
		{
			lock( this )
			{
				this.uploadName = name;
				this.uploadPercent = 0;

				InvalidateOnOwnThread();
			}
		}

		public void UpdateUploadPercent( int percent )
		{
			lock( this )
			{
				if( uploadName == null )
					return;

				if( uploadPercent == percent )
					return;

				uploadPercent = percent;
				InvalidateOnOwnThread();
			}
		}

		public void StopUpload()
		{
			lock( this )
			{
				uploadName = null;
				InvalidateOnOwnThread();
			}
		}


		/// <summary>
		/// Repaints; the transfer threads report through here, so from another thread the repaint is
		/// posted to the bar's own thread
		/// </summary>
		private void InvalidateOnOwnThread()
		{
			if( SF_utils.OnOwnThread( this, Invalidate ) )
				Invalidate();
		}

		public void ShowTransfers()
		{
			this.transfersShown = true;
			this.updateWidths( null, null );
		}

		public void HideTransfers()
		{
			this.transfersShown = false;
			this.panelDownload.Text = "";
			this.panelUpload.Text = "";
			this.updateWidths( null, null );
		}
		#endregion


		#region event handlers
		private void ActionTimerTick(object sender, System.EventArgs e)
		{
			if( action == null )
			{
				// stop this timer!
				actionTimer.Stop();				
				return;
			}

			// With dots at 2, the next tick gives 0 (one dot), then 1 and 2 again.
			dots = (dots + 1) % MAX_DOTS;

			// build new name
			string newName = action;
			for( int i = 0; i <= dots; i++ )
			{
				newName += ".";
			}

			// show new name
			panelAction.Text = newName;
		}
		#endregion


		#region layout
		private void updateWidths( object sender, System.EventArgs e )
		{
			if( transfersShown )
			{
				// set widths accordingly
				int totalWidth = this.Size.Width;
				// For a 600 pixel bar each panel gets 200, but never less than its MinWidth.
				int thirdWidth = totalWidth / 3;

				panelDownload.Width = Math.Max( thirdWidth, panelDownload.MinWidth );
				panelUpload.Width = Math.Max( thirdWidth, panelUpload.MinWidth );
				panelAction.Width = Math.Max( thirdWidth, panelAction.MinWidth );
			}
			else
			{
				// show only the action panel
				panelDownload.Width = Math.Max( 0, panelDownload.MinWidth );
				panelUpload.Width = Math.Max( 0, panelUpload.MinWidth );
				panelAction.Width = Math.Max( this.Size.Width, panelAction.MinWidth );
			}
		}
		#endregion

		#region drawing
		private void StatusBarDrawItem(object sender, System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
		{
			try 
			{
				lock( this )
				{
					// only active when the transfers are actually shown 
					if( !transfersShown )
						return;

					// Only the two transfer panels are drawn here; the action panel is not
					// owner-drawn.
					string direction = null;
					string name = null;
					int percent = 0;

					// see which one it is
					if( sbdevent.Panel == panelDownload )
					{
						direction = "download";
						name = downloadName;
						percent = downloadPercent;
					}
					else if( sbdevent.Panel == panelUpload )
					{
						direction = "upload";
						name = uploadName;
						percent = uploadPercent;
					}
					else
						return;

					StringFormat drawFormat = new StringFormat();
					drawFormat.Alignment = StringAlignment.Center;
					drawFormat.LineAlignment = StringAlignment.Center;
					drawFormat.FormatFlags |= StringFormatFlags.NoWrap;

					sbdevent.DrawBackground();
					sbdevent.DrawFocusRectangle();

					// Shrunk by one pixel so the outline drawn with DrawRectangle stays within the
					// panel bounds.
					Rectangle r = new Rectangle(
						sbdevent.Bounds.X,
						sbdevent.Bounds.Y,
						sbdevent.Bounds.Width-1,
						sbdevent.Bounds.Height-1);

					if( name == null )
					{
						string msg = "No active " + direction;
						drawFormat.Alignment = StringAlignment.Near;
						sbdevent.Graphics.DrawString(msg, this.Font, Brushes.Black, r, drawFormat);
					}
					else
					{
						// With direction "download" this reads "Currently downloading 'name'".
						string msg = String.Format("Currently {0}ing '{1}'", direction, name);

						sbdevent.Graphics.DrawRectangle( Pens.Black, r );

						// The fill width scales the inner width by percent: for a 201 pixel panel,
						// r.Width is 200, and 50 percent fills (199 * 50) / 100 = 99 pixels.
						int width = (int) (( (double)(r.Width-1) * percent) / 100);
						Rectangle fill = new Rectangle( r.X+1, r.Y+1, width, r.Height-1 );
						sbdevent.Graphics.FillRectangle( Brushes.LightSteelBlue, fill );
						sbdevent.Graphics.DrawString(msg, this.Font, Brushes.Black, r, drawFormat);
					}
					drawFormat.Dispose();
				}
			} 
			catch
			{
			}
		}
		#endregion
	}
}
