/*
 * A test window that hosts an AlbumPanel with Clear and Reload buttons and two status labels,
 * which static calls can set from anywhere. Two plain data holders follow: a folder link with a
 * message count, and a stream with its file size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// Summary description for AlbumTest.
	/// </summary>
	public class AlbumTest : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbAction;
		private System.Windows.Forms.Button btReload;
		private System.Windows.Forms.Label lbCount;
		private AlbumPanel albumPanel1;
		private System.Windows.Forms.Button btClear;
	
		/// <summary>
		/// Set to the most recently constructed form; SetAction and SetMsg reach the labels through
		/// it, so calling either before any AlbumTest exists throws NullReferenceException.
		/// </summary>
		private static AlbumTest inst;

		public AlbumTest()
		{
			InitializeComponent();
			inst = this;
		}
		
		private void InitializeComponent()
		{
			this.btClear = new System.Windows.Forms.Button();
			this.albumPanel1 = new elritor.AlbumPanel();
			this.lbCount = new System.Windows.Forms.Label();
			this.btReload = new System.Windows.Forms.Button();
			this.lbAction = new System.Windows.Forms.Label();
			this.SuspendLayout();

			// btClear
			// 
			this.btClear.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btClear.Location = new System.Drawing.Point(40, 328);
			this.btClear.Name = "btClear";
			this.btClear.Size = new System.Drawing.Size(80, 24);
			this.btClear.TabIndex = 1;
			this.btClear.Text = "Clear All";
			this.btClear.Click += new System.EventHandler(this.BtClearClick);
			// 
			// albumPanel1
			// 
			this.albumPanel1.Anchor = ( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right );
			this.albumPanel1.Location = new System.Drawing.Point(0, 0);
			this.albumPanel1.Name = "albumPanel1";
			this.albumPanel1.Size = new System.Drawing.Size(552, 320);
			this.albumPanel1.TabIndex = 0;
			// 
			// lbCount
			// 
			this.lbCount.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.lbCount.Location = new System.Drawing.Point(264, 328);
			this.lbCount.Name = "lbCount";
			this.lbCount.Size = new System.Drawing.Size(112, 16);
			this.lbCount.TabIndex = 3;
			this.lbCount.Text = "label1";
			// 
			// btReload
			// 
			this.btReload.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btReload.Location = new System.Drawing.Point(152, 328);
			this.btReload.Name = "btReload";
			this.btReload.Size = new System.Drawing.Size(80, 24);
			this.btReload.TabIndex = 2;
			this.btReload.Text = "Reload";
			this.btReload.Click += new System.EventHandler(this.BtReloadClick);
			// 
			// lbAction
			// 
			this.lbAction.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.lbAction.Location = new System.Drawing.Point(408, 328);
			this.lbAction.Name = "lbAction";
			this.lbAction.Size = new System.Drawing.Size(104, 16);
			this.lbAction.TabIndex = 4;
			this.lbAction.Text = "label2";

			// 
			// AlbumTest
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 358);
			this.Controls.Add(this.lbAction);
			this.Controls.Add(this.lbCount);
			this.Controls.Add(this.btReload);
			this.Controls.Add(this.btClear);
			this.Controls.Add(this.albumPanel1);
			this.Name = "AlbumTest";
			this.Text = "AlbumTest";
			this.ResumeLayout(false);
		}

		public static void SetAction(string s)
		{
			if ( s == null ) s = "";
			inst.lbAction.Text = s;
		}
		
		public static void SetMsg(string s)
		{
			if ( s == null ) s = "";
			inst.lbCount.Text = s;
		}

		private void BtClearClick(object sender, System.EventArgs e)
		{
			albumPanel1.Clear();
		}

		private void BtReloadClick(object sender, System.EventArgs e)
		{
			albumPanel1.Reload();
		}
	}
	
	public class NewMailLink
	{
		public NewMailLink()
		{
		}

	    public string FolderID = null;
    	public string FolderName = null;
    	public int MsgCount = -1;
    }
    	
	/// <summary>
	/// this is the return object of DownloadFile cookie
	/// </summary>
	public class SymphonyDownloadInfo
	{
		public System.IO.Stream DownloadStream;
		public long FileSize;
    
		public SymphonyDownloadInfo()
		{
		}
    }
}
