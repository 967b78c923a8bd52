/*
 * Shows a fixed-size, always-on-top about box and fills its version label from the connection's
 * version when the form is built. OK hides the form instead of disposing it, and the mail link
 * builds a compose URL for the main form's browser.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// Summary description for AboutForm.
	/// </summary>
	public class AboutForm : Form
	{
		private Button btClose;
		private Label lbCopyright;
		private Label lbVersion;
		private PictureBox pictureBox1;
		private LinkLabel lbMailSupport;
		private Label lbSymphony;
		private Label lbAdvice;

		public AboutForm()
		{
			InitializeComponent();
			Visible = false;

			lbVersion.Text = "(Beta Version " + SymphonyConnection.myVersion + ")";
		}
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.lbAdvice = new System.Windows.Forms.Label();
			this.lbSymphony = new System.Windows.Forms.Label();
			this.lbMailSupport = new System.Windows.Forms.LinkLabel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lbVersion = new System.Windows.Forms.Label();
			this.lbCopyright = new System.Windows.Forms.Label();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbAdvice
			// 
			this.lbAdvice.BackColor = System.Drawing.Color.Transparent;
			this.lbAdvice.Font = new System.Drawing.Font("TopType Soncino", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.lbAdvice.Location = new System.Drawing.Point(32, 72);
			this.lbAdvice.Name = "lbAdvice";
			this.lbAdvice.Size = new System.Drawing.Size(72, 16);
			this.lbAdvice.TabIndex = 0;
			this.lbAdvice.Text = "contact us:";
			// 
			// lbSymphony
			// 
			this.lbSymphony.BackColor = System.Drawing.Color.Transparent;
			this.lbSymphony.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lbSymphony.Location = new System.Drawing.Point(80, 16);
			this.lbSymphony.Name = "lbSymphony";
			this.lbSymphony.Size = new System.Drawing.Size(96, 24);
			this.lbSymphony.TabIndex = 0;
			this.lbSymphony.Text = "Symphony";
			// 
			// lbMailSupport
			// 
			this.lbMailSupport.BackColor = System.Drawing.Color.Transparent;
			this.lbMailSupport.Cursor = System.Windows.Forms.Cursors.Default;
			this.lbMailSupport.Font = new System.Drawing.Font("TopType Soncino", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbMailSupport.Location = new System.Drawing.Point(104, 72);
			this.lbMailSupport.Name = "lbMailSupport";
			this.lbMailSupport.Size = new System.Drawing.Size(160, 16);
			this.lbMailSupport.TabIndex = 0;
			this.lbMailSupport.TabStop = true;
			this.lbMailSupport.Text = "support@mailbox.example";
			this.lbMailSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LbMailSupportLinkClicked);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(37, 36);
			this.pictureBox1.TabIndex = 43;
			this.pictureBox1.TabStop = false;
			// 
			// lbVersion
			// 
			this.lbVersion.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbVersion.Location = new System.Drawing.Point(80, 42);
			this.lbVersion.Name = "lbVersion";
			this.lbVersion.Size = new System.Drawing.Size(136, 16);
			this.lbVersion.TabIndex = 0;
			// 
			// lbCopyright
			// 
			this.lbCopyright.Location = new System.Drawing.Point(24, 152);
			this.lbCopyright.Name = "lbCopyright";
			this.lbCopyright.Size = new System.Drawing.Size(256, 13);
			this.lbCopyright.TabIndex = 0;
			this.lbCopyright.Text = "Copyright 2005 SolraRio Ltd. All Rights Reserved.";
			// 
			// btClose
			// 
			this.btClose.BackColor = System.Drawing.Color.Transparent;
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btClose.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btClose.Location = new System.Drawing.Point(120, 104);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(64, 32);
			this.btClose.TabIndex = 1;
			this.btClose.Text = "OK";
			this.btClose.Click += new System.EventHandler(this.BtCloseClick);
			// 
			// AboutForm
			// 
			this.AcceptButton = this.btClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(296, 174);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.lbAdvice);
			this.Controls.Add(this.lbMailSupport);
			this.Controls.Add(this.lbVersion);
			this.Controls.Add(this.lbCopyright);
			this.Controls.Add(this.lbSymphony);
			this.Controls.Add(this.pictureBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(300, 200);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(304, 208);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(304, 208);
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.Text = "About Symphony";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#region event handlers...
		void BtCloseClick(object sender, EventArgs e) 
		{
			// Because OK is both the accept and cancel button, Enter and Esc also come here.
			Visible=false;
		}
		void LbMailSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string url = String.Format("{0}sendmail?SendTo&{1}&support@mailbox.example",
				SymphonyMain.Connection.website,SymphonyMain.Connection.sid);

			SymphonyMain.MainForm.AccessWebSite(url,"Compose new mail");
		}
		#endregion event handlers...
	}
}
