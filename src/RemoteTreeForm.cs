/*
 * Runs a folder-picker dialog that shows a copy of another tree's first root node, fully expanded.
 * setNode preselects a folder by id, falling back to the root. OK or Cancel hides the form and
 * leaves Cancelled, folderID and folderName for the caller to read. Closing also sets
 * remoteTreeClosed on the preferences form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SHDocVw;

namespace elritor {
	public class RemoteTreeForm : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Button btCancel;

		/// <summary>
		/// Read again on every UpdateTree call. Only Nodes[0] is cloned, so nodes after the first
		/// root are never shown.
		/// </summary>
		TreeView origTree;
		PrefForm myPrefs;
		public bool Cancelled;
		public string folderID;
		public string folderName;

		public RemoteTreeForm(TreeView tree, PrefForm prefs) {
			InitializeComponent();
			origTree = tree;
			myPrefs = prefs;
			
			UpdateTree();
		}

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteTreeForm));
			btCancel = new System.Windows.Forms.Button();
			treeView1 = new System.Windows.Forms.TreeView();
			btOK = new System.Windows.Forms.Button();
			imageList = new System.Windows.Forms.ImageList(components);
			this.SuspendLayout();
			// 
			// btCancel
			// 
			btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btCancel.Location = new System.Drawing.Point(176, 232);
			btCancel.Name = "btCancel";
			btCancel.TabIndex = 2;
			btCancel.Text = "Cancel";
			btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// treeView1
			// 
			treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			treeView1.HideSelection = false;
			treeView1.HotTracking = true;
			treeView1.ImageList = this.imageList;
			treeView1.Location = new System.Drawing.Point(0, 0);
			treeView1.Name = "treeView1";
			treeView1.ShowLines = false;
			treeView1.Size = new System.Drawing.Size(296, 224);
			treeView1.TabIndex = 0;
			// 
			// btOK
			// 
			btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btOK.Location = new System.Drawing.Point(48, 232);
			btOK.Name = "btOK";
			btOK.TabIndex = 1;
			btOK.Text = "OK";
			btOK.Click += new System.EventHandler(this.BtOKClick);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// RemoteTreeForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(292, 262);
			this.Controls.Add(btCancel);
			this.Controls.Add(btOK);
			this.Controls.Add(treeView1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RemoteTreeForm";
			this.ShowInTaskbar = false;
			this.Text = "Briefcase folders";
			this.TopMost = true;
			this.Closed += new System.EventHandler(this.RemoteTreeFormClosed);
			this.ResumeLayout(false);

		}

		public void UpdateTree() {
			treeView1.Nodes.Clear();
			if (origTree.Nodes.Count > 0) {
				treeView1.Nodes.Add((TreeNode)origTree.Nodes[0].Clone());
				treeView1.ExpandAll();
			}
		}

		/// <summary>
		/// Searches depth-first and selects the first node whose _id matches. If no node matches,
		/// the root is selected.
		/// </summary>
		public void setNode(string id) {
			if (treeView1.Nodes.Count == 0) return;
			if (!setNode(treeView1.Nodes[0], id)) treeView1.SelectedNode = treeView1.Nodes[0];
		}

		private bool setNode(TreeNode node, string id) {
			if (((TreeFolder)node)._id.Equals(id)) {
				treeView1.SelectedNode = node;
				return true;
			}
			
			foreach (TreeNode child in node.Nodes) {
				if (setNode(child, id)) return true;
			}
			
			return false;
		}

		private void BtOKClick(object sender, System.EventArgs e) {
			Cancelled = false;
			folderID = ((TreeFolder)treeView1.SelectedNode)._id;
			folderName = ((TreeFolder)treeView1.SelectedNode)._name;
			this.Hide();
			// Ends the dialog as Cancel does, so Mono enables the main window again at once and
			// its activation gives the focus back (enabled later, its next click was lost).
			this.DialogResult = DialogResult.OK;
		}

		private void BtCancelClick(object sender, System.EventArgs e) {
			Cancelled = true;
			this.Hide();
		}

		private void RemoteTreeFormClosed(object sender, System.EventArgs e) {
			// Closed while shown: by the window's close button. Mono also reports a reused dialog
			// closed once OK or Cancel has hidden it; the choice made there stands.
			if (Visible) Cancelled = true;
			// Set on every close, whether or not Cancelled changed.
			myPrefs.remoteTreeClosed = true;
		}
	}
}
