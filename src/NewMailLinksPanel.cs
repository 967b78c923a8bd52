/*
 * Shows one link label per new-mail entry that the monitor reports, stacked inside a docked,
 * scrolling inner panel. RefreshLinks rebuilds every label from the monitor's current count and
 * copies font and visited colour from a template that SetLinkTemplate can replace. Each label
 * carries its NewMailLink in Tag. A click builds the folder URL through the connection; when the
 * main form opens it, the label is removed and the monitor is told.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace elritor
{
	public class NewMailLinksPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel mainPanel;
		private LinkLabel[] mailLinks = null;

		/// <summary>
		/// Template whose font, visited colour and height every rebuilt label copies; this default
		/// is used until SetLinkTemplate replaces it.
		/// </summary>
		private LinkLabel linkTemplate = new LinkLabel();
		private int lnkHeight;

		private MonitorInfo myMon = SymphonyMain.Monitor;
		private SymphonyConnection myCon = SymphonyMain.Connection;


		#region construction
		public NewMailLinksPanel()
		{
			InitializeComponent();
			
			// allow a transparent background
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.Transparent;

			// LinkLabel colour preferences
			linkTemplate.VisitedLinkColor = Color.Blue;
			linkTemplate.BackColor = Color.Transparent;
			lnkHeight = linkTemplate.Height;
		}

		private void InitializeComponent()
		{
			this.mainPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();

			this.mainPanel.AutoScroll = true;
			this.mainPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(292, 72);
			this.mainPanel.TabIndex = 0;

			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.mainPanel);
			this.Name = "NewMailLinksPanel";
			this.Size = new System.Drawing.Size(292, 72);
			this.ResumeLayout(false);

		}
		#endregion
		

		#region public methods
		// set link template to be used 
		public void SetLinkTemplate( LinkLabel template )
		{
			this.linkTemplate = template;
			lnkHeight = linkTemplate.Height;
		}


		// take number of links and recreate a new set of linklabels
		public void RefreshLinks()
		{
			int numLinks = myMon.CountLinks();

			this.SuspendLayout();
			// reset panel: the old links, also those a click took off it, are disposed
			if( mailLinks != null )
				foreach( LinkLabel old in mailLinks )
					old.Dispose();
			mainPanel.Controls.Clear();
			// The array is resized to the new count, so a count of zero leaves it empty and
			// ClickFirstLink then does nothing.
			mailLinks = new LinkLabel[ numLinks ];


			lnkHeight = linkTemplate.Size.Height;

			for( int i = 0; i < numLinks; i++ )
			{
				NewMailLink link = myMon.GetLink( i );

				mailLinks[i] = new LinkLabel();
				// Labels stack with one pixel between them: with a height of 23, label 2 sits at y
				// 48.
				mailLinks[i].Location = new System.Drawing.Point( 2, (lnkHeight+1) * i );
				mailLinks[i].Name = String.Format( "linkLabel{0}", i);
				mailLinks[i].Size = new System.Drawing.Size(base.Width-24, lnkHeight);
				mailLinks[i].Font = linkTemplate.Font;
				mailLinks[i].VisitedLinkColor = linkTemplate.VisitedLinkColor; 
				mailLinks[i].LinkClicked += new LinkLabelLinkClickedEventHandler( linkClicked );
				mailLinks[i].Text = String.Format( "{0} - {1} new mail message(s)", link.FolderName, link.MsgCount );
				mailLinks[i].Tag = link;
				mainPanel.Controls.Add( mailLinks[i] );
			}
			this.ResumeLayout( true );
		}


		// simulate click on first link ( which will display the node )
		public void ClickFirstLink()
		{
			if( mailLinks != null && mailLinks.Length > 0 )
			{
				// Calls the handler directly with null event args, which linkClicked accepts
				// because it reads only the sender.
				linkClicked( mailLinks[0], null );
			}
		}
		#endregion


		#region private helper methods
		private void linkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			NewMailLink link = (NewMailLink)(((LinkLabel)sender).Tag);
			string URL = myCon.URLBuild_MailFolder( link.FolderID ).url;

			LinkLabel theLink = (LinkLabel)sender;
			// When the main form does not report success, the label stays visible and the monitor
			// is not told.
			if( SymphonyMain.MainForm.AccessWebSite( URL, theLink.Text) )
			{
				// remove link from the display
				mainPanel.Controls.Remove(theLink);
				myMon.LinkClicked( link );
			}
		}
		#endregion

	}
}
