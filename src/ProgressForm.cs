using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime;

namespace elritor
{
	public class ProgressForm : System.Windows.Forms.Form
	{
		private long totalTransferSize;				// size of all files to be transferred
		private TimeSpan totalTime;					// the time spent on transfer
		private long transferredBytes;				// number of transferred bytes
		private int totalItemCount;					// total number of items to be transferred
		private int curItem;						// the current item (0 based)
		private string curItemName;					// the current item name
		private double avgDelay;					// the average delay between two items
		private DateTime startTime;					// the start time for each item
		private bool Cancelled;								// user abort
		private ProgressAction Action;						// download or upload
		private string ActionName;							// "download" or "upload"

		private const double InitialAverageDelay = 2.0;		// initial average delay is 2 seconds

		public System.Windows.Forms.Label lbTimeLeft;
		public System.Windows.Forms.Label lbFileSize;
		public System.Windows.Forms.Label lbTransferredFile;
		private System.Windows.Forms.Button cancelButton;
		public System.Windows.Forms.Label lbTransfered;
		public System.Windows.Forms.ProgressBar progressBar1;
		public System.Windows.Forms.Label lbTransferRate;

		public ProgressForm()
		{
			InitializeComponent();
			cancelButton.Click += new EventHandler(ProgressCancelClick);
		}


		private void InitializeComponent() 
		{ 
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressForm)); 
		    this.lbTransferRate = new System.Windows.Forms.Label(); 
		    this.progressBar1 = new System.Windows.Forms.ProgressBar(); 
		    this.lbTransfered = new System.Windows.Forms.Label(); 
		    this.cancelButton = new System.Windows.Forms.Button(); 
		    this.lbTransferredFile = new System.Windows.Forms.Label(); 
		    this.lbFileSize = new System.Windows.Forms.Label(); 
		    this.lbTimeLeft = new System.Windows.Forms.Label(); 
		    this.SuspendLayout(); 
		    this.lbTransferRate.Location = new System.Drawing.Point(16, 80); 
		    this.lbTransferRate.Name = "lbTransferRate"; 
		    this.lbTransferRate.Size = new System.Drawing.Size(304, 16); 
		    this.lbTransferRate.TabIndex = 16; 
		    this.progressBar1.Location = new System.Drawing.Point(16, 128); 
		    this.progressBar1.Name = "progressBar1"; 
		    this.progressBar1.Size = new System.Drawing.Size(304, 24); 
		    this.progressBar1.TabIndex = 0; 
		    this.lbTransfered.Location = new System.Drawing.Point(16, 56); 
		    this.lbTransfered.Name = "lbTransfered"; 
		    this.lbTransfered.Size = new System.Drawing.Size(304, 16); 
		    this.lbTransfered.TabIndex = 15; 
		    this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel; 
		    this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System; 
		    this.cancelButton.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World); 
		    this.cancelButton.Location = new System.Drawing.Point(112, 160); 
		    this.cancelButton.Name = "cancelButton"; 
		    this.cancelButton.Size = new System.Drawing.Size(112, 24); 
		    this.cancelButton.TabIndex = 18; 
		    this.cancelButton.TabStop = false; 
		    this.cancelButton.Text = "Cancel"; 
		    this.lbTransferredFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0))); 
		    this.lbTransferredFile.ForeColor = System.Drawing.SystemColors.ControlText; 
		    this.lbTransferredFile.Location = new System.Drawing.Point(16, 8); 
		    this.lbTransferredFile.Name = "lbTransferredFile"; 
		    this.lbTransferredFile.Size = new System.Drawing.Size(304, 16); 
		    this.lbTransferredFile.TabIndex = 13; 
		    this.lbFileSize.ForeColor = System.Drawing.SystemColors.ControlText; 
		    this.lbFileSize.Location = new System.Drawing.Point(16, 32); 
		    this.lbFileSize.Name = "lbFileSize"; 
		    this.lbFileSize.Size = new System.Drawing.Size(304, 16); 
		    this.lbFileSize.TabIndex = 14; 
		    this.lbTimeLeft.Location = new System.Drawing.Point(16, 104); 
		    this.lbTimeLeft.Name = "lbTimeLeft"; 
		    this.lbTimeLeft.Size = new System.Drawing.Size(304, 16); 
		    this.lbTimeLeft.TabIndex = 17; 
		    this.AutoScaleBaseSize = new System.Drawing.Size(5, 14); 
		    this.ClientSize = new System.Drawing.Size(336, 192); 
		    this.Controls.Add(this.cancelButton); 
		    this.Controls.Add(this.lbFileSize); 
		    this.Controls.Add(this.lbTransfered); 
		    this.Controls.Add(this.lbTransferRate); 
		    this.Controls.Add(this.lbTimeLeft); 
		    this.Controls.Add(this.lbTransferredFile); 
		    this.Controls.Add(this.progressBar1); 
		    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog; 
		    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon"))); 
		    this.MaximizeBox = false; 
		    this.Name = "ProgressForm"; 
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen; 
		    this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressFormClosing); 
		    this.ResumeLayout(false); 
		}
	

		////////////////////////////////////////
		// the public interface of this class //
		////////////////////////////////////////

		// the init function
		public void Init(long totalSize, int itemCount, ProgressAction action)
		{
			totalTransferSize = totalSize;
			totalTime = TimeSpan.Zero;
			transferredBytes = 0;
			totalItemCount = itemCount;
			curItem = 0;
			curItemName = null;
			Cancelled = false;
			Action = action;

			if(Action == ProgressAction.Download)
				ActionName = "Download";
			else
				ActionName = "Upload";

			lbFileSize.Text = String.Format("Total Size: {0}", SF_utils.FileSizeToString(totalTransferSize));
			lbTimeLeft.Text = "";
			lbTransfered.Text = "";
			lbTransferRate.Text = "";
			this.Text = String.Format("0% Complete. {0}ing...", ActionName);
			lbTransferredFile.Text = String.Format("Preparing to {0}...", ActionName);
			avgDelay = InitialAverageDelay;
			progressBar1.Value = 0;
			Show();
			this.Refresh();
		}

		// start to transfer next item
		// call this function whenever you start to transfer the first byte of a new item
		// use this function when is nothing to deal with compression
		public void NextItem(String name)
		{
			// Nothing is averaged on the first call because startTime has no item start yet;
			// afterwards the gap since the previous item start or EndItem joins the running mean.
			if(curItem > 0)
			{	// first item doesn't have a delay
				TimeSpan delay = DateTime.Now - startTime;
				double delayed = delay.TotalMilliseconds / 1000;
				// Running mean over curItem earlier samples, seeded with InitialAverageDelay; e.g.
				// avg 2.0 after 1 item plus a 5 s gap gives (2.0*1+5)/2 = 3.5 s.
				avgDelay = (avgDelay * curItem + delayed) / (curItem + 1);
			}

			// curItem becomes 1-based here, so "(k out of n)" shows the item just started and
			// EndItem can compare it with totalItemCount.
			++curItem;
			curItemName = name;
			startTime = DateTime.Now;

			// update item info
			lbTransferredFile.Text = String.Format("{0}ing '{1}'", ActionName, curItemName);
			if(totalItemCount > 1)
			{	// there is more than one item
				lbTransferredFile.Text += String.Format(" ({0} out of {1})", curItem, totalItemCount);
			}

			this.Refresh();
		}

		// add a variety for compression
		// the original size (without compression and the real transfer size (with compression)
		// are both needed now before you start to transfer
		// if there is no (de)compression, you can just call the old function NextItem
		public void NextItem(String name, long origSize, long compressedSize)
		{
			// update total transfer size
			totalTransferSize -= (origSize - compressedSize);

			lbFileSize.Text = String.Format("Total Size: {0} (compressed)", SF_utils.FileSizeToString(totalTransferSize));

			NextItem(name);
		}

		// end the current item
		// call this function after you finish transferring a current item
		public void EndItem()
		{	// this is a most likely manual call.
			// otherwise use cancel button

			TimeSpan transferTime = DateTime.Now - startTime;
			totalTime += transferTime;
			lbTransferredFile.Text = String.Format("{0}ed '{1}' successfully.", ActionName, curItemName);
			// Only the item whose number equals the count passed to Init hides the form; if fewer
			// NextItem calls happen, the form stays visible.
			if(curItem == totalItemCount)
			{	// the last item
				CloseUp();
			}

			// Restarting the clock here makes the next NextItem measure only the idle gap between
			// items, not the transfer itself.
			startTime = DateTime.Now;	// needed for the next item
		}

		// intermediary transfer report
		// call this function every time you transfer a certain bunch of data
		public void Transfer(long bytes)
		{
			transferredBytes += bytes;

			TimeSpan ts = DateTime.Now - startTime;
			
			// Bytes over all finished item time plus the current item time; zero elapsed time
			// gives a rate of 0.
			double seconds = (totalTime + ts).TotalSeconds;
			int avgTransferRate = seconds > 0 ? (int) (transferredBytes / seconds) : 0;

			// Clamped to 100 because compression or a low total can push transferred bytes past
			// the total; a zero or unknown total shows 0.
			int percent = totalTransferSize > 0 ? (int) ((100.0 * transferredBytes) / totalTransferSize) : 0;
			if(percent > 100) percent = 100;
			progressBar1.Value = percent;
			this.Text = String.Format("{0}% Complete. {1}ing...", percent, ActionName);
			lbTransfered.Text = String.Format("{0}ed: {1}", ActionName, SF_utils.FileSizeToString(transferredBytes));
			lbTransferRate.Text = String.Format("{0} speed: {1} per second", ActionName, SF_utils.FileSizeToString(avgTransferRate));

			// Pending items each get the average inter-item gap added to the byte-based estimate.
			int remainingDelay = (int) (avgDelay * (totalItemCount - curItem));
			// A zero avgTransferRate leaves the bytes out of the estimate.
			int remainingTransferSeconds = avgTransferRate > 0 ? (int)(((double)totalTransferSize - transferredBytes) / avgTransferRate) : 0;
			lbTimeLeft.Text = "time left: " + SF_utils.GetTimeRepresentation(remainingTransferSeconds + remainingDelay);

			this.Refresh();
			// Pumps the message loop so the Cancel button click can set Cancelled during a long
			// transfer on the UI thread.
			Application.DoEvents();
		}

		// check if the user cancelled the transfer
		public bool isCancelled()
		{	// the user clicked on the cancel button
			return Cancelled;
		}

		// the implementation is in the following section

		void ProgressCancelClick(object sender, EventArgs e)
		{
			// Set before CloseUp so isCancelled reports the abort even though the form is only
			// hidden.
			Cancelled = true;
			CloseUp();
		}

		/// <summary>
		/// Hides and blanks the form without disposing it, so the same instance can be reused by a
		/// later Init.
		/// </summary>
		public void CloseUp()
		{
			Hide();

			// pregress bar
			progressBar1.Value = 0;

			// labels
			lbTransferredFile.Text = "";
			lbFileSize.Text = "";
			lbTimeLeft.Text = "";
			lbTransfered.Text = "";
			lbTransferRate.Text = "";
		}
					
		// the form is never closed, closing it cancels the transfer and hides it
		private void ProgressFormClosing(object sender, CancelEventArgs e)
		{			
			// Cancelling the close keeps the form alive for reuse; the transfer loop has to poll
			// isCancelled to stop.
			e.Cancel = true;

			// update the cancelled flag
			Cancelled = true;

			// visibility
			Visible = false;		
		}

	}
}
