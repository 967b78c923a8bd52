/*
 * Notice dialog shown after transfers are queued, offering a jump to the main form's transfers tab
 * and a box to stop future notices. Closing only hides it, so the same instance can be shown
 * again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace elritor
{
	/// <summary>
	/// Summary description for TransferForm.
	/// </summary>
	public class TransferForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label lbPromo;
		private System.Windows.Forms.Label lbTransfer2;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Button btOK;

		public TransferForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TransferForm));
			this.btOK = new System.Windows.Forms.Button();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.lbTransfer2 = new System.Windows.Forms.Label();
			this.lbPromo = new System.Windows.Forms.Label();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btOK.Location = new System.Drawing.Point(112, 99);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 3;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.BtOKClick);
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(220, 46);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(76, 16);
			this.linkLabel1.TabIndex = 1;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Transfers tab.";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel1LinkClicked);
			// 
			// lbTransfer2
			// 
			this.lbTransfer2.Location = new System.Drawing.Point(16, 46);
			this.lbTransfer2.Name = "lbTransfer2";
			this.lbTransfer2.Size = new System.Drawing.Size(216, 16);
			this.lbTransfer2.TabIndex = 0;
			this.lbTransfer2.Text = "You can view the transfer progress at the";
			// 
			// lbPromo
			// 
			this.lbPromo.Location = new System.Drawing.Point(16, 16);
			this.lbPromo.Name = "lbPromo";
			this.lbPromo.Size = new System.Drawing.Size(264, 32);
			this.lbPromo.TabIndex = 4;
			this.lbPromo.Text = "You have just started transfering files. The files you requested were added to " +
				"the transfer queues.";
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(16, 73);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(16, 16);
			this.checkBox1.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(37, 73);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(163, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Don\'t show this message again.";
			// 
			// TransferForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(306, 136);
			this.Controls.Add(this.lbPromo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.lbTransfer2);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TransferForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Uploading...";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TransferFormClosing);
			this.ResumeLayout(false);

		}
		#endregion

		private void LinkLabel1LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			SymphonyMain.MainForm.mainTabControl.SelectedTab = SymphonyMain.MainForm.tabTransfers;
			// stores the box and hides, as OK does
			BtOKClick(sender, e);
		}

		private void BtOKClick(object sender, System.EventArgs e)
		{
			// store the preferences
			if( checkBox1.Checked )
			{
				// Turns the transfer notice preference off and mirrors it in the preferences
				// form's checkbox.
				SymphonyMain.Prefs.SetBool( PrefStrings.NotifyTransfer, false );
				SymphonyMain.PrefForm.chkNotifyTransfer.Checked = false;
			}
			Hide();
			// Cleared again so the next showing starts with the box unchecked.
			checkBox1.Checked = false;
		}

		private void TransferFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing through the window frame hides the form without storing the checkbox, unlike
			// OK.
			e.Cancel = true;
			Visible = false;
		}
	}
}
