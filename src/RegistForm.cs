/*
 * Runs a fixed-size registration dialog that collects an email name, a password typed twice and
 * optional first and last names. The Register button stays disabled until the three required
 * fields are non-empty. On click it checks the email characters and that the passwords match, then
 * submits everything through SymphonyConnection.Register. The result reshapes the form: on
 * success, or when the server reports "TooManyAccounts", the inputs are hidden and the button is
 * relabelled "OK" or "Close", and the next click closes the form. The hidden link opens the web
 * registration page in a browser.
 */
using System;
using System.Windows.Forms;
using SHDocVw;

namespace elritor
{
	public class RegistForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label lbExplanation;
		private System.Windows.Forms.Label lbLastName;
		private System.Windows.Forms.TextBox txtLastName;
		private System.Windows.Forms.Button btRegister;
		private System.Windows.Forms.Label lbEmail;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lbPassword;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.TextBox txtFirstName;
		private System.Windows.Forms.LinkLabel lnkRegister;
		private System.Windows.Forms.Label lbFirstName;
		/// <summary>
		/// Shows the fixed domain beside the email box, so the user types only the part before the
		/// @.
		/// </summary>
		private System.Windows.Forms.Label lbAtCyleRex;
		private System.Windows.Forms.Label lbRetypePassword;
		private System.Windows.Forms.TextBox txtRetypePassword;

		public RegistForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RegistForm));
			this.txtRetypePassword = new System.Windows.Forms.TextBox();
			this.lbRetypePassword = new System.Windows.Forms.Label();
			this.lbAtCyleRex = new System.Windows.Forms.Label();
			this.lbFirstName = new System.Windows.Forms.Label();
			this.lnkRegister = new System.Windows.Forms.LinkLabel();
			this.txtFirstName = new System.Windows.Forms.TextBox();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lbPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lbEmail = new System.Windows.Forms.Label();
			this.btRegister = new System.Windows.Forms.Button();
			this.txtLastName = new System.Windows.Forms.TextBox();
			this.lbLastName = new System.Windows.Forms.Label();
			this.lbExplanation = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtRetypePassword
			// 
			this.txtRetypePassword.Location = new System.Drawing.Point(137, 144);
			this.txtRetypePassword.MaxLength = 64;
			this.txtRetypePassword.Name = "txtRetypePassword";
			this.txtRetypePassword.PasswordChar = '*';
			this.txtRetypePassword.Size = new System.Drawing.Size(128, 21);
			this.txtRetypePassword.TabIndex = 3;
			this.txtRetypePassword.Text = "";
			this.txtRetypePassword.TextChanged += new System.EventHandler(this.TxtRetypePasswordTextChanged);
			// 
			// lbRetypePassword
			// 
			this.lbRetypePassword.Location = new System.Drawing.Point(24, 148);
			this.lbRetypePassword.Name = "lbRetypePassword";
			this.lbRetypePassword.Size = new System.Drawing.Size(104, 13);
			this.lbRetypePassword.TabIndex = 0;
			this.lbRetypePassword.Text = "Re-type Password:";
			// 
			// lbAtCyleRex
			// 
			this.lbAtCyleRex.Location = new System.Drawing.Point(272, 82);
			this.lbAtCyleRex.Name = "lbAtCyleRex";
			this.lbAtCyleRex.Size = new System.Drawing.Size(88, 14);
			this.lbAtCyleRex.TabIndex = 0;
			this.lbAtCyleRex.Text = "@Cylerex.example";
			// 
			// lbFirstName
			// 
			this.lbFirstName.Location = new System.Drawing.Point(24, 180);
			this.lbFirstName.Name = "lbFirstName";
			this.lbFirstName.Size = new System.Drawing.Size(115, 13);
			this.lbFirstName.TabIndex = 0;
			this.lbFirstName.Text = "First Name (optional):";
			// 
			// lnkRegister
			// 
			this.lnkRegister.Location = new System.Drawing.Point(213, 29);
			this.lnkRegister.Name = "lnkRegister";
			this.lnkRegister.Size = new System.Drawing.Size(56, 16);
			this.lnkRegister.TabIndex = 8;
			this.lnkRegister.TabStop = true;
			this.lnkRegister.Text = "click here.";
			this.lnkRegister.Visible = false;
			this.lnkRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkRegisterLinkClicked);
			// 
			// txtFirstName
			// 
			this.txtFirstName.Location = new System.Drawing.Point(137, 176);
			this.txtFirstName.MaxLength = 32;
			this.txtFirstName.Name = "txtFirstName";
			this.txtFirstName.Size = new System.Drawing.Size(128, 21);
			this.txtFirstName.TabIndex = 4;
			this.txtFirstName.Text = "";
			// 
			// txtEmail
			// 
			this.txtEmail.Location = new System.Drawing.Point(137, 80);
			this.txtEmail.MaxLength = 31;
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(128, 21);
			this.txtEmail.TabIndex = 1;
			this.txtEmail.Text = "";
			this.txtEmail.TextChanged += new System.EventHandler(this.TxtEmailTextChanged);
			// 
			// lbPassword
			// 
			this.lbPassword.Location = new System.Drawing.Point(24, 116);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new System.Drawing.Size(64, 11);
			this.lbPassword.TabIndex = 0;
			this.lbPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(137, 112);
			this.txtPassword.MaxLength = 64;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(128, 21);
			this.txtPassword.TabIndex = 2;
			this.txtPassword.Text = "";
			this.txtPassword.TextChanged += new System.EventHandler(this.TxtPasswordTextChanged);
			// 
			// lbEmail
			// 
			this.lbEmail.Location = new System.Drawing.Point(24, 84);
			this.lbEmail.Name = "lbEmail";
			this.lbEmail.Size = new System.Drawing.Size(88, 12);
			this.lbEmail.TabIndex = 0;
			this.lbEmail.Text = "Email Address:";
			// 
			// btRegister
			// 
			this.btRegister.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btRegister.Enabled = false;
			this.btRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btRegister.Location = new System.Drawing.Point(232, 248);
			this.btRegister.Name = "btRegister";
			this.btRegister.TabIndex = 6;
			this.btRegister.Text = "Register";
			this.btRegister.Click += new System.EventHandler(this.BtRegisterClick);
			// 
			// txtLastName
			// 
			this.txtLastName.Location = new System.Drawing.Point(137, 208);
			this.txtLastName.MaxLength = 32;
			this.txtLastName.Name = "txtLastName";
			this.txtLastName.Size = new System.Drawing.Size(128, 21);
			this.txtLastName.TabIndex = 5;
			this.txtLastName.Text = "";
			// 
			// lbLastName
			// 
			this.lbLastName.Location = new System.Drawing.Point(24, 212);
			this.lbLastName.Name = "lbLastName";
			this.lbLastName.Size = new System.Drawing.Size(113, 13);
			this.lbLastName.TabIndex = 0;
			this.lbLastName.Text = "Last Name (optional):";
			// 
			// lbExplanation
			// 
			this.lbExplanation.Location = new System.Drawing.Point(24, 16);
			this.lbExplanation.Name = "lbExplanation";
			this.lbExplanation.Size = new System.Drawing.Size(392, 56);
			this.lbExplanation.TabIndex = 0;
			this.lbExplanation.Text = "To create your FREE account, please choose an email address and password. The em" +
				"ail address is case insensitive. The Password is case sensitive. After registrat" +
				"ion, you can log into your account to access your mail and document storage.";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(120, 248);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 9;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// RegistForm
			// 
			this.AcceptButton = this.btRegister;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 280);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.lnkRegister);
			this.Controls.Add(this.lbAtCyleRex);
			this.Controls.Add(this.txtLastName);
			this.Controls.Add(this.txtFirstName);
			this.Controls.Add(this.txtRetypePassword);
			this.Controls.Add(this.lbLastName);
			this.Controls.Add(this.lbFirstName);
			this.Controls.Add(this.lbRetypePassword);
			this.Controls.Add(this.lbExplanation);
			this.Controls.Add(this.lbPassword);
			this.Controls.Add(this.btRegister);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.lbEmail);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegistForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "New User Registration";
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// This and the two password handlers apply the same rule: Register is enabled only when
		/// email, password and retype are all non-empty after trimming, so input made only of
		/// spaces keeps it disabled.
		/// </summary>
		private void TxtEmailTextChanged(object sender, System.EventArgs e) {
			txtEmail.Text = txtEmail.Text.Trim();
			if (txtEmail.Text.Length==0 || txtPassword.Text.Length==0 || txtRetypePassword.Text.Length==0) {
				btRegister.Enabled = false;
				return;
			}
			
			btRegister.Enabled = true;
			return;
		}

		private void TxtPasswordTextChanged(object sender, System.EventArgs e) {
			txtPassword.Text = txtPassword.Text.Trim();
			if (txtEmail.Text.Length==0 || txtPassword.Text.Length==0 || txtRetypePassword.Text.Length==0) {
				btRegister.Enabled = false;
				return;
			}
			
			btRegister.Enabled = true;
			return;
		}

		private void TxtRetypePasswordTextChanged(object sender, System.EventArgs e) {
			txtRetypePassword.Text = txtRetypePassword.Text.Trim();
			if (txtEmail.Text.Length==0 || txtPassword.Text.Length==0 || txtRetypePassword.Text.Length==0) {
				btRegister.Enabled = false;
				return;
			}
			
			btRegister.Enabled = true;
			return;
		}

		/// <summary>
		/// Checks only the typed name, not a full address. "a.b" passes, "_ab" fails the
		/// first-character rule and "ab." fails the last-character rule. Each failure shows a
		/// message, puts the focus back in the email box and returns false.
		/// </summary>
		private bool ValidateEmailAddress() {
			string username = txtEmail.Text;
			string error = null;
			int len = username.Length;

			// This length check runs first, so the first and last characters read below always
			// exist.
			if (len<3) {
				error = "Email address should be at least 3 characters long. Please try again.";
				MessageBox.Show(error, "Error at Registration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				txtEmail.Select();
				return false;
			}

			char[] charArray = username.ToCharArray();

			// validate first character
			if (!Char.IsLetterOrDigit(charArray[0])) {
				error = "Email address should start with a letter or number. Please try again.";
				MessageBox.Show(error, "Error at Registration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				txtEmail.Select();
				return false;
			}

			// validate last character
			if (!Char.IsLetterOrDigit(charArray[charArray.Length-1])) {
				error = "Email address should end with a letter or number. Please try again.";
				MessageBox.Show(error, "Error at Registration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				txtEmail.Select();
				return false;
			}

			// validate the middle
			for (int i=1; i<len-1; i++) {
				if (!Char.IsLetterOrDigit(charArray[i]) && !charArray[i].Equals('_')
					&& !charArray[i].Equals('-') && !charArray[i].Equals('.')) {
					error = "Email address may only contain letters, numbers, underscores, dashes and periods. " +
						"Please try again.";
					MessageBox.Show(error, "Error at Registration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					txtEmail.Select();
					return false;
				}
			}

			return true;
		}

		private bool ValidatePassword() {
			// The comparison is exact and case-sensitive. On a mismatch the focus goes to the
			// first password box, not the retype box.
			if (txtPassword.Text.Equals(txtRetypePassword.Text)) 
				return true;
			else {
				MessageBox.Show("The two passwords do not match. Please try again.", "Error at Registration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				txtPassword.Select();
				return false;
			}
		}

		/// <summary>
		/// The button's text serves as the form's state. "Register" validates and submits, and the
		/// outcome below changes the text to "OK" or "Close".
		/// </summary>
		private void BtRegisterClick(object sender, System.EventArgs e) {
			// "OK" button shown after a successful registration
			if (btRegister.Text.Equals("OK")) {
				// Hands the new name to the main form's sign-in before closing.
				SymphonyMain.MainForm.SetSignInUsername(txtEmail.Text);
				this.Close();
				return;
			}

			// "Close" button shown after too many registrations
			if (btRegister.Text.Equals("Close")) {
				this.Close();
				return;
			}

			// verify if required contents are in valid format
			bool isValidEmailAddress = ValidateEmailAddress();
			if (!isValidEmailAddress)
				return;
			bool isValidPassword = ValidatePassword();
			if (!isValidPassword)
				return;

			// register new user at the data server
			Cursor = Cursors.WaitCursor;
			SymphonyConnection socket = new SymphonyConnection();
			ConnectionStatus stat = socket.Register(txtEmail.Text, txtPassword.Text, txtRetypePassword.Text,
				txtFirstName.Text, txtLastName.Text);

			// Change the GUI depending on registration status
			// 1. successful registration
			if (stat.Status.Equals(ConnectionStatusTypes.StatusOK)) {
				lbExplanation.Text = $"Welcome to Cylerex!\nYour new account is {txtEmail.Text}@Cylerex.example\nYou have 3MB of FREE space, which you can use for email and document storage.";
				lbEmail.Hide();
				txtEmail.Hide();
				lbAtCyleRex.Hide();
				lbPassword.Hide();
				txtPassword.Hide();
				lbRetypePassword.Hide();
				txtRetypePassword.Hide();
				lbFirstName.Hide();
				txtFirstName.Hide();
				lbLastName.Hide();
				txtLastName.Hide();
				btRegister.Text = "OK";
				// Shrinks the form so only the explanation and buttons remain. btRegister is
				// anchored to the bottom and follows the new bottom edge.
				this.Height = 160;
			}

			// 2. too many registrations by the same person
			else if (stat.Message.Equals("TooManyAccounts")) {
				lbExplanation.Text = "You have already registered a few new accounts.\nTo register another new accunt, please";
				// The link appears only in this case, placed to finish the sentence that ends in
				// "please".
				lnkRegister.Show();
				lbEmail.Hide();
				txtEmail.Hide();
				lbAtCyleRex.Hide();
				lbPassword.Hide();
				txtPassword.Hide();
				lbRetypePassword.Hide();
				txtRetypePassword.Hide();
				lbFirstName.Hide();
				txtFirstName.Hide();
				lbLastName.Hide();
				txtLastName.Hide();
				btRegister.Text = "Close";
				this.Height = 160;
			}

			// 3. error occurred while registering
			else {
				// On any other error the fields stay visible and filled, so the user can correct
				// them and click Register again.
				MessageBox.Show(stat.Message, "Registration Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Creation failures and display or navigation failures are caught separately, each with
		/// its own message. A null object fills all four optional Navigate arguments.
		/// </summary>
		public void AccessWebSite(string url) {
			object o = null;
			IWebBrowserApp _app = null;
			string msg = null;

			try {
				o = new InternetExplorer();
			}
			catch ( Exception exc ) {
				msg = $"Cannot start Internet Explorer:\n {exc}";
				MessageBox.Show(msg, "Can't start Internet Explorer", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			try {
				_app = (IWebBrowserApp)o;
				_app.Visible = true;
				object o1 = null;
				_app.Navigate(url,
					ref o1,
					ref o1,
					ref o1,
					ref o1);
			}
			catch ( Exception exc ) {
				msg = $"Internet Explorer error:\n {exc}";
				MessageBox.Show(msg, "Internet Explorer Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		private void LnkRegisterLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			SymphonyConnection socket = new SymphonyConnection();
			// "regist" is appended directly to the website value, with no separator added.
			string url = $"{socket.website}regist";

			AccessWebSite(url);
		}

		/// <summary>
		/// btCancel has DialogResult.Cancel, so when the form is shown modally this click also ends
		/// the dialog.
		/// </summary>
		private void BtCancelClick(object sender, System.EventArgs e) {
			this.Hide();
		}
	}
}
