		/*
		 * Modal dialog that edits a list of strings. Display fills the list box, shows the form
		 * and returns the final items, or null when the user did not press OK. Closing is
		 * cancelled and the form only hidden, so one instance can be shown again and again. Add
		 * skips empty and already present strings, and Remove deletes every selected row.
		 */
		using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// Dialog for editing a list of strings.
	/// </summary>
	public class StringList : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btAdd;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.TextBox txtString;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Button btRemove;

		/// <summary>
		/// Set by the OK and Cancel handlers and read by Display in place of the ShowDialog result.
		/// </summary>
		public DialogResult RealDialogResult;

		public StringList()
		{
			InitializeComponent();
		}

		private void InitializeComponent() 
		{
			this.btRemove = new System.Windows.Forms.Button();
			this.listBox = new System.Windows.Forms.ListBox();
			this.txtString = new System.Windows.Forms.TextBox();
			this.btOk = new System.Windows.Forms.Button();
			this.btAdd = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// 
			// btRemove
			// 
			this.btRemove.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btRemove.Enabled = false;
			this.btRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btRemove.Location = new System.Drawing.Point(144, 180);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(56, 21);
			this.btRemove.TabIndex = 3;
			this.btRemove.Text = "Remove";
			this.btRemove.Click += new System.EventHandler(this.BtRemoveClick);
			// 
			// listBox
			// 
			this.listBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.listBox.Location = new System.Drawing.Point(0, 0);
			this.listBox.Name = "listBox";
			this.listBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBox.Size = new System.Drawing.Size(330, 173);
			this.listBox.TabIndex = 6;
			this.listBox.SelectedIndexChanged += new System.EventHandler(this.ListBoxSelectedIndexChanged);
			// 
			// txtString
			// 
			this.txtString.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.txtString.Location = new System.Drawing.Point(44, 180);
			this.txtString.Name = "txtString";
			this.txtString.Size = new System.Drawing.Size(88, 20);
			this.txtString.TabIndex = 2;
			this.txtString.Text = "";
			this.txtString.TextChanged += new System.EventHandler(this.TxtStringTextChanged);
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btOk.Location = new System.Drawing.Point(288, 180);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(32, 20);
			this.btOk.TabIndex = 5;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.BtOkClick);
			// 
			// btAdd
			// 
			this.btAdd.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btAdd.Enabled = false;
			this.btAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btAdd.Location = new System.Drawing.Point(4, 180);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(40, 21);
			this.btAdd.TabIndex = 1;
			this.btAdd.Text = "Add:";
			this.btAdd.Click += new System.EventHandler(this.BtAddClick);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(240, 180);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(48, 20);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// StringList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(330, 208);
			this.Controls.Add(this.listBox);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btRemove);
			this.Controls.Add(this.txtString);
			this.Controls.Add(this.btAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "StringList";
			this.ShowInTaskbar = false;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.StringListClosing);
			this.ResumeLayout(false);
		}

		private void StringListClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			this.Hide();
		}

		private void BtAddClick(object sender, System.EventArgs e)
		{
			string theBox = txtString.Text;
			if (theBox.Equals(string.Empty)) return;
			if (!listBox.Items.Contains(theBox))
				listBox.Items.Add(theBox);
			txtString.Text = "";
		}

		private void TxtStringTextChanged(object sender, System.EventArgs e)
		{
			if (txtString.Text.Equals(string.Empty)) {
				btAdd.Enabled = false;
			} else {
				btAdd.Enabled = true;
			}
		}

		private void ListBoxSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listBox.SelectedItems.Count == 0) {
				btRemove.Enabled = false;
			} else {
				btRemove.Enabled = true;
			}		
		}

		private void BtRemoveClick(object sender, System.EventArgs e)
		{
			if (listBox.SelectedItems.Count > 0) {
				// Going from the last selected index down keeps the indices still to be removed
				// valid, since removing a row shifts only those after it.
				for (int i=listBox.SelectedItems.Count-1; i>=0; i--) {
					listBox.Items.RemoveAt(listBox.SelectedIndices[i]);
				}
			}
		}

		public string[] Display(string title, string[] items) // items required
		{
			this.Text = title;

			listBox.Items.Clear();
			foreach (string theItem in items) {
				listBox.Items.Add(theItem);
			}

			// Preset to Cancel so that a dialog closed without pressing OK returns null.
			RealDialogResult = DialogResult.Cancel;
			this.ShowDialog();
			if (RealDialogResult == DialogResult.Cancel) return null;
			
			string[] ret = new string[listBox.Items.Count];
			for (int i=0; i<listBox.Items.Count; i++) {
				ret[i] = (string) listBox.Items[i];
			}
			return ret;
		}

		private void BtOkClick(object sender, System.EventArgs e)
		{
			RealDialogResult = DialogResult.OK;
		}

		private void BtCancelClick(object sender, System.EventArgs e)
		{
			RealDialogResult = DialogResult.Cancel;
		}
	}
}
