/*
 * Hosts the BCFolderPref panel in a fixed dialog whose Save and Cancel buttons run the panel's own
 * handlers, then end a modal showing with OK or Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace elritor
{
	/// <summary>
	/// Dialog of the briefcase folder preferences: the BCFolderPref panel with Save and Cancel
	/// </summary>
	public class BCFolderPrefFrm : Form
	{
		private elritor.BCFolderPref bcFolderPref1;
		private System.Windows.Forms.Button btSave;
		private System.Windows.Forms.Button btCancel;

		public BCFolderPrefFrm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Enter and Escape press the same two buttons through AcceptButton and CancelButton.
		/// </summary>
		private void InitializeComponent()
		{
			this.bcFolderPref1 = new elritor.BCFolderPref();
			this.btSave = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// bcFolderPref1
			// 
			this.bcFolderPref1.Location = new System.Drawing.Point(0, 0);
			this.bcFolderPref1.Name = "bcFolderPref1";
			this.bcFolderPref1.Size = new System.Drawing.Size(520, 352);
			this.bcFolderPref1.TabIndex = 0;
			// 
			// btSave
			// 
			this.btSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btSave.Location = new System.Drawing.Point(360, 356);
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(72, 24);
			this.btSave.TabIndex = 1;
			this.btSave.Text = "Save";
			this.btSave.Click += new System.EventHandler(this.bcFolderPref1.BtSaveClick);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(440, 356);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.bcFolderPref1.BtCancelClick);
			// 
			// BCFolderPrefFrm
			// 
			this.AcceptButton = this.btSave;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(520, 388);
			this.Controls.Add(this.bcFolderPref1);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BCFolderPrefFrm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Folder Preferences";
			this.VisibleChanged += new System.EventHandler(this.BCFolderPrefFrmVisibleChanged);
			this.ResumeLayout(false);
		}

		private void BCFolderPrefFrmVisibleChanged(object sender, System.EventArgs e)
		{
			// The panel's Cancel hides the panel itself; it is shown again each time the dialog
			// opens.
			if (this.Visible)
			{
				bcFolderPref1.Show();
			}
		}
	}
}
