/*
 * Shows a bar that switches between a collapsed 20-pixel strip carrying a name label and a
 * 56-pixel editor with title and description boxes. Appear and Disappear set the height and barOn,
 * call updateVisibilities to swap which child controls show, and raise Appeared or Disappeared.
 * The panel keeps the last committed title and description. Typing enables Update and Cancel, and
 * Cancel restores the committed text. Update asks the Updating subscribers to save the text and
 * commits it only when they report success. Enable must be called first, or StartEdit does
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// Sub-window for taking/providing description and title data for virtual folders.
	/// Parent window decides what to do with these strings.
	/// </summary>
	public class AlbumDescTitlePanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox txtDesc;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btUpdate;
		private System.Windows.Forms.PictureBox picLower;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.PictureBox picRaise;
		private System.Windows.Forms.Panel dataPanel;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lbName;
		
		/// <summary>
		/// One shared instance is passed with every Appeared and Disappeared event.
		/// </summary>
		private System.EventArgs eventArgs = new EventArgs();        

		private string origTitle = "";
		private string origDesc = "";
	
		private bool barOn = false;
		private bool barIsTop = false;

		public event EventHandler Appeared;
		public event EventHandler Disappeared;
		public event UpdateEventHandler Updating;
		
		public bool BarOn {
			get {
				return barOn;
			}
		}
	
		public bool BarIsTop {
			get {
				return barIsTop;
			}
			set {
				barIsTop = value;
				updateVisibilities();
			}
		}
		
		public string BarName {
			get {
				return lbName.Text;
			}
			set {
				lbName.Text = value;
			}
		}
		
		public string Title {
			get {
				return this.txtTitle.Text;
			}
			set {
				// Assigning the box first fires TxtTitleTextChanged, which enables both buttons
				// when the text changes; the check below then turns them off again unless the
				// description still differs from its committed value.
				this.txtTitle.Text = value;
				origTitle = value;
				if (txtDesc.Text.Equals(origDesc)) {
					btUpdate.Enabled = false;
					btCancel.Enabled = false;
				}
			}
		}
		
		public string Description {
			get {
				return this.txtDesc.Text;
			}
			set {
				this.txtDesc.Text = value;
				origDesc = value;
				if (txtTitle.Text.Equals(origTitle)) {
					btUpdate.Enabled = false;
					btCancel.Enabled = false;
				}
			}
		}
	
		public AlbumDescTitlePanel()
		{
			InitializeComponent();
			updateVisibilities();
		}
	
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlbumDescTitlePanel));
			this.lbName = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.dataPanel = new System.Windows.Forms.Panel();
			this.picRaise = new System.Windows.Forms.PictureBox();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.picLower = new System.Windows.Forms.PictureBox();
			this.btUpdate = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.dataPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right));
			this.lbName.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lbName.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbName.ForeColor = System.Drawing.Color.White;
			this.lbName.Location = new System.Drawing.Point(0, 0);
			this.lbName.Name = "lbName";
			this.lbName.Size = new System.Drawing.Size(328, 20);
			this.lbName.TabIndex = 7;
			this.lbName.Text = "Bar Name";
			this.lbName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbName.Click += new System.EventHandler(this.LbNameClick);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.label2.Location = new System.Drawing.Point(4, 34);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Description:";
			// 
			// btCancel
			// 
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btCancel.Enabled = false;
			this.btCancel.Location = new System.Drawing.Point(278, 6);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(54, 20);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// dataPanel
			// 
			this.dataPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.dataPanel.BackColor = System.Drawing.Color.RoyalBlue;
			this.dataPanel.Controls.Add(this.btCancel);
			this.dataPanel.Controls.Add(this.btUpdate);
			this.dataPanel.Controls.Add(this.txtTitle);
			this.dataPanel.Controls.Add(this.txtDesc);
			this.dataPanel.Controls.Add(this.label2);
			this.dataPanel.Controls.Add(this.label1);
			this.dataPanel.Enabled = false;
			this.dataPanel.Location = new System.Drawing.Point(0, -18);
			this.dataPanel.Name = "dataPanel";
			this.dataPanel.Size = new System.Drawing.Size(336, 56);
			this.dataPanel.TabIndex = 6;
			// 
			// picRaise
			// 
			this.picRaise.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.picRaise.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picRaise.Image = ((System.Drawing.Image)(resources.GetObject("picRaise.Image")));
			this.picRaise.Location = new System.Drawing.Point(344, 2);
			this.picRaise.Name = "picRaise";
			this.picRaise.Size = new System.Drawing.Size(16, 16);
			this.picRaise.TabIndex = 4;
			this.picRaise.TabStop = false;
			this.picRaise.Click += new System.EventHandler(this.PicRaiseClick);
			// 
			// txtTitle
			// 
			this.txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left));
			this.txtTitle.Location = new System.Drawing.Point(80, 6);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(196, 20);
			this.txtTitle.TabIndex = 1;
			this.txtTitle.Text = "";
			this.txtTitle.TextChanged += new System.EventHandler(this.TxtTitleTextChanged);
			// 
			// picLower
			// 
			this.picLower.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.picLower.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picLower.Image = ((System.Drawing.Image)(resources.GetObject("picLower.Image")));
			this.picLower.Location = new System.Drawing.Point(344, 2);
			this.picLower.Name = "picLower";
			this.picLower.Size = new System.Drawing.Size(16, 16);
			this.picLower.TabIndex = 5;
			this.picLower.TabStop = false;
			this.picLower.Click += new System.EventHandler(this.PicLowerClick);
			// 
			// btUpdate
			// 
			this.btUpdate.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btUpdate.Enabled = false;
			this.btUpdate.Location = new System.Drawing.Point(278, 30);
			this.btUpdate.Name = "btUpdate";
			this.btUpdate.Size = new System.Drawing.Size(54, 20);
			this.btUpdate.TabIndex = 4;
			this.btUpdate.Text = "Update";
			this.btUpdate.Click += new System.EventHandler(this.BtUpdateClick);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.label1.Location = new System.Drawing.Point(4, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Title:";
			// 
			// txtDesc
			// 
			this.txtDesc.Anchor = ((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left));
			this.txtDesc.Location = new System.Drawing.Point(80, 30);
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.Size = new System.Drawing.Size(196, 20);
			this.txtDesc.TabIndex = 2;
			this.txtDesc.Text = "";
			this.txtDesc.TextChanged += new System.EventHandler(this.TxtDescTextChanged);
			// 
			// AlbumDescTitlePanel
			// 
			this.BackColor = System.Drawing.Color.Navy;
			this.Controls.Add(this.dataPanel);
			this.Controls.Add(this.picLower);
			this.Controls.Add(this.picRaise);
			this.Controls.Add(this.lbName);
			this.Name = "AlbumDescTitlePanel";
			this.Size = new System.Drawing.Size(368, 20);
			this.Click += new System.EventHandler(this.AlbumDescTitlePanelClick);
			this.dataPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		public void Appear() {
			// Repeated calls do nothing, so the events fire only on a real change of state.
			if (barOn) return;
			base.Height = 56;
			barOn = true;
			updateVisibilities();
			this.Refresh();
			if (Appeared != null) Appeared(this, eventArgs);
		}
		
		
		public void Disappear() {
			if (!barOn) return;
			base.Height = 20;
			barOn = false;
			updateVisibilities();
			this.Refresh();
			if (Disappeared != null) Disappeared(this, eventArgs);
		}
		
		public void Enable() {
			dataPanel.Enabled = true;
		}
		
		public void Disable() {
			dataPanel.Enabled = false;
			// The Title and Description setters also reset the committed values, so a later Cancel
			// restores empty text.
			Title = "";
			Description = "";
		}
		
		private void updateVisibilities() {
			
			// Both icons sit at the same spot and exactly one of them shows. For example, a
			// collapsed bar at the top (barIsTop true, barOn false) shows picLower, and its click
			// then calls Appear.
			picRaise.Visible = (barIsTop == barOn);
			picLower.Visible = (barIsTop != barOn);
			dataPanel.Visible = barOn;
			lbName.Visible = !barOn;
	
		}

		private void PicLowerClick(object sender, System.EventArgs e)
		{
			if (BarIsTop) {
				Appear();
			} else {
				Disappear();
			}
		}

		private void PicRaiseClick(object sender, System.EventArgs e)
		{
			if (BarIsTop) {
				Disappear();
			} else {
				Appear();
			}
		}

		private void BtCancelClick(object sender, System.EventArgs e)
		{
			txtTitle.Text = origTitle;
			txtDesc.Text = origDesc;
			btUpdate.Enabled = false;
			btCancel.Enabled = false;
		}

		private void BtUpdateClick(object sender, System.EventArgs e)
		{
			UpdateEventArgs uArgs = new UpdateEventArgs();
			if (Updating != null) Updating(this, uArgs);
			// Only a successful update moves the committed values forward; otherwise the edited
			// text stays in the boxes with the buttons still enabled, and the bar collapses either
			// way.
			if (uArgs.Success) {
				origTitle = txtTitle.Text;
				origDesc = txtDesc.Text;
				btUpdate.Enabled = false;
				btCancel.Enabled = false;
			}
			this.Disappear();
		}

		private void TxtTitleTextChanged(object sender, System.EventArgs e)
		{
			btUpdate.Enabled = true;	
			btCancel.Enabled = true;	
		}

		private void TxtDescTextChanged(object sender, System.EventArgs e)
		{
			btUpdate.Enabled = true;
			btCancel.Enabled = true;	
		}

		private void LbNameClick(object sender, System.EventArgs e)
		{
			if (!barOn) {
				Appear();
			} else {
				Disappear();
			}
		}

		private void AlbumDescTitlePanelClick(object sender, System.EventArgs e)
		{
			if (!barOn) {
				Appear();
			} else {
				Disappear();
			}
		}
		
		public void StartEdit() {
			if (dataPanel.Enabled) {
				Appear();
				Focus();  // Send focus to panel
				txtTitle.Focus(); // Send focus to title text box
			}
		}
	}
}
