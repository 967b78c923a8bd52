/*
 * A modal dialog asks whether an existing file should be replaced by another one, showing the
 * name, size and modification time of each. Display fills the labels, enables "Yes to All" only
 * when several files are involved, and presets the answer to Cancel. It then blocks in ShowDialog
 * until a button handler stores its response and closes the form, and returns that response.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace elritor
{
	public class BCaseOverwrite : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btYesAll;
		private System.Windows.Forms.Button btNo;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Label lbLocalFile;
		private System.Windows.Forms.Label lbFileName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lbRemoteFile;
		
		/// <summary>
		/// Written by Display before the dialog opens and by the button handler that closes it;
		/// read once ShowDialog returns.
		/// </summary>
		private BCaseOverwriteResponse result;

		public BCaseOverwrite()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lbRemoteFile = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lbFileName = new System.Windows.Forms.Label();
			this.lbLocalFile = new System.Windows.Forms.Label();
			this.btYes = new System.Windows.Forms.Button();
			this.btNo = new System.Windows.Forms.Button();
			this.btYesAll = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbRemoteFile
			// 
			this.lbRemoteFile.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbRemoteFile.Location = new System.Drawing.Point(72, 48);
			this.lbRemoteFile.Name = "lbRemoteFile";
			this.lbRemoteFile.Size = new System.Drawing.Size(240, 16);
			this.lbRemoteFile.TabIndex = 8;
			this.lbRemoteFile.Text = "file details";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(48, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "with this one?";
			// 
			// lbFileName
			// 
			this.lbFileName.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbFileName.Location = new System.Drawing.Point(232, 8);
			this.lbFileName.Name = "lbFileName";
			this.lbFileName.Size = new System.Drawing.Size(72, 16);
			this.lbFileName.TabIndex = 13;
			this.lbFileName.Text = "filename";
			// 
			// lbLocalFile
			// 
			this.lbLocalFile.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbLocalFile.Location = new System.Drawing.Point(72, 96);
			this.lbLocalFile.Name = "lbLocalFile";
			this.lbLocalFile.Size = new System.Drawing.Size(240, 16);
			this.lbLocalFile.TabIndex = 7;
			this.lbLocalFile.Text = "file details";
			// 
			// btYes
			// 
			this.btYes.Anchor = (System.Windows.Forms.AnchorStyles.Bottom);
			this.btYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btYes.Location = new System.Drawing.Point(8, 128);
			this.btYes.Name = "btYes";
			this.btYes.Size = new System.Drawing.Size(80, 24);
			this.btYes.TabIndex = 1;
			this.btYes.Text = "Yes";
			this.btYes.Click += new System.EventHandler(this.BtYesClick);
			// 
			// btNo
			// 
			this.btNo.Anchor = (System.Windows.Forms.AnchorStyles.Bottom);
			this.btNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btNo.Location = new System.Drawing.Point(184, 128);
			this.btNo.Name = "btNo";
			this.btNo.Size = new System.Drawing.Size(80, 24);
			this.btNo.TabIndex = 11;
			this.btNo.Text = "No";
			this.btNo.Click += new System.EventHandler(this.BtNoClick);
			// 
			// btYesAll
			// 
			this.btYesAll.Anchor = (System.Windows.Forms.AnchorStyles.Bottom);
			this.btYesAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btYesAll.Location = new System.Drawing.Point(96, 128);
			this.btYesAll.Name = "btYesAll";
			this.btYesAll.Size = new System.Drawing.Size(80, 24);
			this.btYesAll.TabIndex = 10;
			this.btYesAll.Text = "Yes to All";
			this.btYesAll.Click += new System.EventHandler(this.BtYesAllClick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(48, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(208, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Do you want to replace the existing file";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(208, 16);
			this.label2.TabIndex = 12;
			this.label2.Text = "This folder already contains a file named";
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom);
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(272, 128);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(80, 24);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// BCaseOverwrite
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.Text = "File overwrite warning";
			this.ClientSize = new System.Drawing.Size(362, 160);
			this.ControlBox = false;
			this.Controls.Add(this.lbFileName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btNo);
			this.Controls.Add(this.btYesAll);
			this.Controls.Add(this.lbRemoteFile);
			this.Controls.Add(this.lbLocalFile);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btYes);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "BCaseOverwrite";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		public BCaseOverwriteResponse Display(BCItem existingFile, FileInfo replacingFile, bool multiFile)
		{		
			// The existing file's details go on lbRemoteFile and the replacing file's on
			// lbLocalFile, so the label names don't match the parameter names.
			this.lbFileName.Text = existingFile._name;

			string size_str = SF_utils.FileSizeToString(existingFile._size);
			string mod_str  = SF_utils.TimeStamp2String(existingFile._modDate);
			this.lbRemoteFile.Text = string.Format("{0}  {1}  {2}", existingFile._name, size_str, mod_str);

			size_str = SF_utils.FileSizeToString(replacingFile.Length);
			mod_str  = replacingFile.LastWriteTime.ToString();
			this.lbLocalFile.Text = string.Format("{0}  {1}  {2}", replacingFile.Name, size_str, mod_str);

			this.btYesAll.Enabled = multiFile;

			// Presetting Cancel means a dialog closed without a button click reports Cancel, and a
			// reused instance never returns the previous call's answer.
			this.result = BCaseOverwriteResponse.Cancel;			
			this.ShowDialog();
			return this.result;
		}

		void BtYesClick(object sender, System.EventArgs e)
		{
			this.result = BCaseOverwriteResponse.Overwrite;
			this.Close();
		}

		void BtYesAllClick(object sender, System.EventArgs e)
		{
			this.result = BCaseOverwriteResponse.OverwriteAll;
			this.Close();
		}

		void BtNoClick(object sender, System.EventArgs e)
		{
			// "No" asks for the file to be renamed rather than skipped.
			this.result = BCaseOverwriteResponse.Rename;
			this.Close();
		}

		void BtCancelClick(object sender, System.EventArgs e)
		{
			this.result = BCaseOverwriteResponse.Cancel;
			this.Close();
		}
	}
}
