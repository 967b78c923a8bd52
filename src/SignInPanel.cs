using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// The sign-in panel the main form shows while nobody is signed in. The human check sits to
	/// the right of the first 288 pixels and is seen when the form is widened for it.
	/// </summary>
	public class SignInPanel : UserControl
	{
		private Label lbUsername;
		private TextBox txUsername;
		private Label lbPassword;
		private TextBox txPassword;
		/// <summary>
		/// The sign-in button (the main form's AcceptButton)
		/// </summary>
		public Button btSignIn;
		/// <summary>
		/// The sign-up link; the main form attaches its handler
		/// </summary>
		public LinkLabel lnkSignUp;
		/// <summary>
		/// The online help link; the main form attaches its handler
		/// </summary>
		public LinkLabel lnkOnlineHelp;
		private Label lbCopyright;
		private Label lbHumanVerify;
		private PictureBox pbTextImage;
		private Label lbTypeText;
		private TextBox txTypeText;
		private bool otaOn = false;
		private string otaId = null;

		public SignInPanel()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lbUsername = new System.Windows.Forms.Label();
			this.txUsername = new System.Windows.Forms.TextBox();
			this.lbPassword = new System.Windows.Forms.Label();
			this.txPassword = new System.Windows.Forms.TextBox();
			this.btSignIn = new System.Windows.Forms.Button();
			this.lnkSignUp = new System.Windows.Forms.LinkLabel();
			this.lnkOnlineHelp = new System.Windows.Forms.LinkLabel();
			this.lbCopyright = new System.Windows.Forms.Label();
			this.lbHumanVerify = new System.Windows.Forms.Label();
			this.pbTextImage = new System.Windows.Forms.PictureBox();
			this.lbTypeText = new System.Windows.Forms.Label();
			this.txTypeText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lbUsername
			// 
			this.lbUsername.Location = new System.Drawing.Point(16, 12);
			this.lbUsername.Name = "lbUsername";
			this.lbUsername.Size = new System.Drawing.Size(248, 16);
			this.lbUsername.TabIndex = 0;
			this.lbUsername.Text = "Username:";
			// 
			// txUsername
			// 
			this.txUsername.Location = new System.Drawing.Point(16, 28);
			this.txUsername.MaxLength = 100;
			this.txUsername.Name = "txUsername";
			this.txUsername.Size = new System.Drawing.Size(248, 21);
			this.txUsername.TabIndex = 1;
			this.txUsername.Text = "";
			// 
			// lbPassword
			// 
			this.lbPassword.Location = new System.Drawing.Point(16, 56);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new System.Drawing.Size(248, 16);
			this.lbPassword.TabIndex = 2;
			this.lbPassword.Text = "Password:";
			// 
			// txPassword
			// 
			this.txPassword.Location = new System.Drawing.Point(16, 72);
			this.txPassword.MaxLength = 100;
			this.txPassword.Name = "txPassword";
			this.txPassword.PasswordChar = '*';
			this.txPassword.Size = new System.Drawing.Size(248, 21);
			this.txPassword.TabIndex = 3;
			this.txPassword.Text = "";
			// 
			// btSignIn
			// 
			this.btSignIn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btSignIn.Location = new System.Drawing.Point(184, 104);
			this.btSignIn.Name = "btSignIn";
			this.btSignIn.Size = new System.Drawing.Size(80, 24);
			this.btSignIn.TabIndex = 4;
			this.btSignIn.Text = "Sign In";
			this.btSignIn.Click += new System.EventHandler(this.BtSignInClick);
			// 
			// lnkSignUp
			// 
			this.lnkSignUp.Location = new System.Drawing.Point(16, 136);
			this.lnkSignUp.Name = "lnkSignUp";
			this.lnkSignUp.Size = new System.Drawing.Size(248, 16);
			this.lnkSignUp.TabIndex = 5;
			this.lnkSignUp.TabStop = true;
			this.lnkSignUp.Text = "New User? Sign Up!";
			// 
			// lnkOnlineHelp
			// 
			this.lnkOnlineHelp.Location = new System.Drawing.Point(16, 156);
			this.lnkOnlineHelp.Name = "lnkOnlineHelp";
			this.lnkOnlineHelp.Size = new System.Drawing.Size(248, 16);
			this.lnkOnlineHelp.TabIndex = 6;
			this.lnkOnlineHelp.TabStop = true;
			this.lnkOnlineHelp.Text = "Online Help";
			// 
			// lbCopyright
			// 
			this.lbCopyright.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbCopyright.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lbCopyright.Location = new System.Drawing.Point(8, 184);
			this.lbCopyright.Name = "lbCopyright";
			this.lbCopyright.Size = new System.Drawing.Size(264, 14);
			this.lbCopyright.TabIndex = 7;
			this.lbCopyright.Text = "Copyright 2005 SolraRio Ltd. All Rights Reserved.";
			this.lbCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbHumanVerify
			// 
			this.lbHumanVerify.Location = new System.Drawing.Point(296, 8);
			this.lbHumanVerify.Name = "lbHumanVerify";
			this.lbHumanVerify.Size = new System.Drawing.Size(264, 80);
			this.lbHumanVerify.TabIndex = 8;
			this.lbHumanVerify.Text = "There were too many login failures on this IP, so to keep your account safe, please type the text you see in this image in the text box below (Note that this text is case sensitive):";
			this.lbHumanVerify.Visible = false;
			// 
			// pbTextImage
			// 
			this.pbTextImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbTextImage.Location = new System.Drawing.Point(296, 92);
			this.pbTextImage.Name = "pbTextImage";
			this.pbTextImage.Size = new System.Drawing.Size(264, 60);
			this.pbTextImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbTextImage.TabIndex = 9;
			this.pbTextImage.TabStop = false;
			this.pbTextImage.Visible = false;
			// 
			// lbTypeText
			// 
			this.lbTypeText.Location = new System.Drawing.Point(296, 158);
			this.lbTypeText.Name = "lbTypeText";
			this.lbTypeText.Size = new System.Drawing.Size(264, 16);
			this.lbTypeText.TabIndex = 10;
			this.lbTypeText.Text = "Type Text Here:";
			this.lbTypeText.Visible = false;
			// 
			// txTypeText
			// 
			this.txTypeText.Location = new System.Drawing.Point(296, 174);
			this.txTypeText.MaxLength = 50;
			this.txTypeText.Name = "txTypeText";
			this.txTypeText.Size = new System.Drawing.Size(264, 21);
			this.txTypeText.TabIndex = 11;
			this.txTypeText.Text = "";
			this.txTypeText.Visible = false;
			// 
			// SignInPanel
			// 
			this.Controls.Add(this.lbUsername);
			this.Controls.Add(this.txUsername);
			this.Controls.Add(this.lbPassword);
			this.Controls.Add(this.txPassword);
			this.Controls.Add(this.btSignIn);
			this.Controls.Add(this.lnkSignUp);
			this.Controls.Add(this.lnkOnlineHelp);
			this.Controls.Add(this.lbCopyright);
			this.Controls.Add(this.lbHumanVerify);
			this.Controls.Add(this.pbTextImage);
			this.Controls.Add(this.lbTypeText);
			this.Controls.Add(this.txTypeText);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "SignInPanel";
			this.Size = new System.Drawing.Size(576, 236);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The main form sizes the sign-in window in pixels (288 or 580 by 264), so the panel
		/// keeps its pixel layout when the form scales for another font (Mono does)
		/// </summary>
		protected override void ScaleCore(float dx, float dy)
		{
		}

		/// <summary>
		/// Shows or hides the human check (explanation, picture and text box); the typed text is
		/// cleared either way
		/// </summary>
		public bool OTAon
		{
			set
			{
				otaOn = value;
				lbHumanVerify.Visible = value;
				pbTextImage.Visible = value;
				lbTypeText.Visible = value;
				txTypeText.Visible = value;
				txTypeText.Text = "";
				if (!value)
				{
					otaId = null;
					SetTextImage(null);
				}
			}
		}

		/// <summary>
		/// Shows the human-check picture and keeps the form id sent back with the typed text
		/// </summary>
		/// <param name="imgSrc">Address of the picture</param>
		/// <param name="id">The form id of the human check</param>
		public void ShowTextImage(string imgSrc, string id)
		{
			otaId = id;
			Image img = null;
			try
			{
				HttpWebResponse response = SymphonyConnection.HttpGETRequest(imgSrc);
				try
				{
					MemoryStream mem = new MemoryStream();
					Stream str = response.GetResponseStream();
					byte[] buf = new byte[8192];
					int n;
					while ((n = str.Read(buf, 0, buf.Length)) > 0)
					{
						mem.Write(buf, 0, n);
					}
					mem.Position = 0;
					// A copy, so the bitmap does not keep the stream it was read from.
					using (Image read = Image.FromStream(mem))
					{
						img = new Bitmap(read);
					}
				}
				finally
				{
					if (response != null) response.Close();
				}
			}
			catch (Exception e)
			{
				SymphonyMain.DebugWindow.AddDebug(e);
			}
			SetTextImage(img);
			if (txTypeText.Visible)
			{
				txTypeText.Focus();
			}
		}

		private void SetTextImage(Image img)
		{
			Image old = pbTextImage.Image;
			pbTextImage.Image = img;
			if (old != null)
			{
				old.Dispose();
			}
		}

		/// <summary>
		/// Fills in the user name and moves on to the password
		/// </summary>
		public void SetUserName(string username)
		{
			txUsername.Text = username;
			txPassword.Text = "";
			txPassword.Focus();
		}

		private void BtSignInClick(object sender, System.EventArgs e)
		{
			string user = txUsername.Text.Trim();
			if (otaOn)
			{
				SymphonyMain.SignIn(user, txPassword.Text, otaId, txTypeText.Text);
			}
			else
			{
				SymphonyMain.SignIn(user, txPassword.Text);
			}
		}
	}
}
