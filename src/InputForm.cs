/*
 * Provides a modal one-line text prompt. GetStringFromUser sets the title and label, clears the
 * box, and blocks in ShowDialog until the dialog is dismissed. It then returns the description
 * field, which OK fills with the trimmed text. Cancel, and every new showing, reset that field to
 * null, so null always means the prompt was abandoned.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace elritor
{
	/// <summary>
	/// Summary description for InputForm.
	/// </summary>
	public class InputForm : Form
	{
		public Label lbDescription;
		public Button btCancel;
		public TextBox txtDescription;
		public Button btOK;
		public string description;

		public InputForm()
		{
			InitializeComponent();
		}
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InputForm));
			this.btCancel = new System.Windows.Forms.Button();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.lbDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(200, 78);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 21);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(16, 45);
			this.txtDescription.MaxLength = 300;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(304, 20);
			this.txtDescription.TabIndex = 1;
			this.txtDescription.Text = "";
			// 
			// btOK
			// 
			this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btOK.Location = new System.Drawing.Point(48, 78);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 21);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.BtOKClick);
			// 
			// lbDescription
			// 
			this.lbDescription.Location = new System.Drawing.Point(16, 15);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new System.Drawing.Size(304, 15);
			this.lbDescription.TabIndex = 0;
			// 
			// InputForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(336, 111);
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Enter Description";
			this.VisibleChanged += new System.EventHandler(this.InputFormVisibleChanged);
			this.ResumeLayout(false);
		}
		public string GetStringFromUser(string title,string label)
		{
			this.Text = title;
			lbDescription.Text = label;
			txtDescription.Text = "";
			ShowDialog();
			
			return description;
		}
		#region event handlers...
		void BtOKClick(object sender, EventArgs e)
		{
			txtDescription.Text = txtDescription.Text.Trim();
			// Input that is all blanks trims to an empty string, which callers can tell apart from
			// null.
			description = txtDescription.Text;
			DialogResult = DialogResult.OK;
			Visible = false;
		}
		void BtCancelClick(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			description = null;
			Visible = false;
		}
		void InputFormVisibleChanged(object sender, EventArgs e)
		{
			// Each showing starts with no answer, so closing by the title-bar X counts as Cancel.
			if (Visible)
			{
				description = null;
			}
		}
		#endregion event handlers...
	}
}
