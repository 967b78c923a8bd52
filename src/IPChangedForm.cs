/*
 * Modal prompt that asks for the password again after the address change and offers Continue or
 * Exit. Continue stays disabled until the password box holds text. Both buttons only record the
 * choice in cont and hide the form. After the form is hidden the caller reads PassResult, which
 * returns the typed password for Continue or null for Exit, and clears the box either way so the
 * next showing starts empty. The link opens a help page through the owning MainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// Dialog that asks the user to re-enter the password after the IP address has changed.
	/// </summary>
	public class IPChangedForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns the password entered by the user if Continue was pressed, otherwise null
		/// </summary>
		public String PassResult
		{
			// Reading has a side effect: after Continue, a second read returns an empty string
			// because the first read cleared the box.
			get 
			{
				if (cont)
				{
					String temp = txtPassword.Text;
					txtPassword.Text = "";
					return temp;
				}
				txtPassword.Text = "";
				return null;
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btCont;
		private System.Windows.Forms.Button btExit;
		private System.Windows.Forms.TextBox txtPassword;
		/// <summary>
		/// Linklabel for more detailed information on error
		/// </summary>
		private System.Windows.Forms.LinkLabel moreInfoLink;

		// saves the owning form
		private MainForm myProg;
		// saves whether Continue of Exit were clicked.
		private bool cont;


		/// <summary>
		/// Constructor
		/// </summary>
		public IPChangedForm(MainForm prog)
		{
			// Must run first, because it sets the title that the next statement appends the
			// username to.
			InitializeComponent();
			myProg = prog;

			// add username to title
			this.Text += " (" + SymphonyMain.Connection.username + ")";
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IPChangedForm));
			this.moreInfoLink = new System.Windows.Forms.LinkLabel();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btExit = new System.Windows.Forms.Button();
			this.btCont = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// moreInfoLink
			// 
			this.moreInfoLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.moreInfoLink.LinkArea = new System.Windows.Forms.LinkArea(21, 10);
			this.moreInfoLink.Location = new System.Drawing.Point(18, 128);
			this.moreInfoLink.Name = "moreInfoLink";
			this.moreInfoLink.Size = new System.Drawing.Size(176, 16);
			this.moreInfoLink.TabIndex = 7;
			this.moreInfoLink.TabStop = true;
			this.moreInfoLink.Text = "For more information press here.";
			this.moreInfoLink.VisitedLinkColor = System.Drawing.Color.Blue;
			this.moreInfoLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.MoreInfoLinkLinkClicked);
			// 
			// txtPassword
			// 
			this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtPassword.Location = new System.Drawing.Point(112, 152);
			this.txtPassword.MaxLength = 100;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.TabIndex = 4;
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.TxtPasswordTextChanged);
			// 
			// btExit
			// 
			this.btExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btExit.Location = new System.Drawing.Point(144, 184);
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(72, 24);
			this.btExit.TabIndex = 6;
			this.btExit.Text = "Exit";
			this.btExit.Click += new System.EventHandler(this.BtExitClick);
			// 
			// btCont
			// 
			this.btCont.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btCont.Enabled = false;
			this.btCont.Location = new System.Drawing.Point(48, 184);
			this.btCont.Name = "btCont";
			this.btCont.Size = new System.Drawing.Size(72, 24);
			this.btCont.TabIndex = 5;
			this.btCont.Text = "Continue";
			this.btCont.Click += new System.EventHandler(this.BtContClick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 48);
			this.label1.TabIndex = 0;
			this.label1.Text = "Your IP Address has changed. To continue working on Symphony, please re-enter yo" +
				"ur password and click \'Continue\'. To exit Symphony, press \'Exit\'.";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(256, 56);
			this.label2.TabIndex = 8;
			this.label2.Text = "Note that you might have to repeat the last action, and that some of your upload" +
				"s/downloads might have failed as a result. You can check them at the transfers t" +
				"ab.";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.Location = new System.Drawing.Point(56, 160);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Password:";
			// 
			// IPChangedForm
			// 
			this.AcceptButton = this.btCont;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(282, 224);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.moreInfoLink);
			this.Controls.Add(this.btExit);
			this.Controls.Add(this.btCont);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IPChangedForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IP Address has changed";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion


		///Results handling
		private void MoreInfoLinkLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			myProg.AccessWebSite("http://www.provider.example/support/eng/help/trouble/iperror.html", "Help", null, null, true);
		}

		private void TxtPasswordTextChanged(object sender, System.EventArgs e)
		{
			// if no text was entered disable ok
			if (txtPassword.Text.Equals(String.Empty))
			{
				btCont.Enabled = false;
			}
			else
			{
				btCont.Enabled = true;
			}	
		}

		private void BtContClick(object sender, System.EventArgs e)
		{
			cont = true;
			// Hiding rather than closing keeps this instance and its text box alive for
			// PassResult.
			this.Visible = false;			
		}

		private void BtExitClick(object sender, System.EventArgs e)
		{
			cont = false;
			this.Visible = false;
		}
	}
}
