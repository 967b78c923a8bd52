/*
 * Shows one album photo in a fixed-size modal dialog with a bold title, a read-only scrolling
 * description and a two-column Property/Value list. The constructor only builds the controls.
 * ShowPhoto fills them from an AlbumPhoto and then opens the dialog.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace elritor
{
	/// <summary>
	/// Dialog showing the details of an album photo: title, description, file and picture data
	/// and the camera fields
	/// </summary>
	public class PhotoDetailsViewer : Form
	{
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.TextBox txDescription;
		private System.Windows.Forms.ListView lvDetails;
		private System.Windows.Forms.ColumnHeader hdrProperty;
		private System.Windows.Forms.ColumnHeader hdrValue;
		private System.Windows.Forms.Button btClose;

		public PhotoDetailsViewer()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lbTitle = new System.Windows.Forms.Label();
			this.txDescription = new System.Windows.Forms.TextBox();
			this.lvDetails = new System.Windows.Forms.ListView();
			this.hdrProperty = new System.Windows.Forms.ColumnHeader();
			this.hdrValue = new System.Windows.Forms.ColumnHeader();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbTitle
			// 
			this.lbTitle.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.lbTitle.Location = new System.Drawing.Point(8, 8);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(352, 16);
			this.lbTitle.TabIndex = 0;
			// 
			// txDescription
			// 
			this.txDescription.BackColor = System.Drawing.SystemColors.Control;
			this.txDescription.Location = new System.Drawing.Point(8, 28);
			this.txDescription.Multiline = true;
			this.txDescription.Name = "txDescription";
			this.txDescription.ReadOnly = true;
			this.txDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txDescription.Size = new System.Drawing.Size(352, 48);
			this.txDescription.TabIndex = 1;
			this.txDescription.Text = "";
			// 
			// lvDetails
			// 
			this.lvDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.hdrProperty,
			this.hdrValue});
			this.lvDetails.FullRowSelect = true;
			this.lvDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvDetails.Location = new System.Drawing.Point(8, 84);
			this.lvDetails.MultiSelect = false;
			this.lvDetails.Name = "lvDetails";
			this.lvDetails.Size = new System.Drawing.Size(352, 200);
			this.lvDetails.TabIndex = 2;
			this.lvDetails.View = System.Windows.Forms.View.Details;
			// 
			// hdrProperty
			// 
			this.hdrProperty.Text = "Property";
			this.hdrProperty.Width = 110;
			// 
			// hdrValue
			// 
			this.hdrValue.Text = "Value";
			this.hdrValue.Width = 220;
			// 
			// btClose
			// 
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btClose.Location = new System.Drawing.Point(288, 292);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(72, 24);
			this.btClose.TabIndex = 3;
			this.btClose.Text = "Close";
			// 
			// PhotoDetailsViewer
			// 
			this.AcceptButton = this.btClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(368, 324);
			this.Controls.Add(this.lbTitle);
			this.Controls.Add(this.txDescription);
			this.Controls.Add(this.lvDetails);
			this.Controls.Add(this.btClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PhotoDetailsViewer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Photo Details";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A null value becomes an empty string, so a field the photo lacks still gets its row,
		/// with a blank Value.
		/// </summary>
		private void AddDetail(string name, string val)
		{
			ListViewItem item = new ListViewItem(name);
			item.SubItems.Add(val == null ? "" : val);
			lvDetails.Items.Add(item);
		}

		/// <summary>
		/// Shows the details of a photo in a modal dialog
		/// </summary>
		/// <param name="photo">The photo to describe</param>
		public void ShowPhoto(AlbumPhoto photo)
		{
			// A null photo throws here, before any control changes.
			this.Text = "Photo Details - " + photo.Title;
			lbTitle.Text = photo.Title;
			txDescription.Text = photo.desc == null ? "" : photo.desc;
			// The list is cleared first so the same dialog can show another photo without keeping
			// old rows. BeginUpdate and EndUpdate make it redraw once rather than after every
			// added row.
			lvDetails.BeginUpdate();
			lvDetails.Items.Clear();
			AddDetail("File name", photo.fileName);
			AddDetail("Size", String.Format("{0} ({1} bytes)", SF_utils.FileSizeToString(photo.fileSize), photo.fileSize));
			AddDetail("Dimensions", String.Format("{0} x {1}", photo.width, photo.height));
			// A time of 0 means the server sent none.
			AddDetail("Uploaded", photo.uploadDate == 0 ? "" : SF_utils.TimeStamp2String(photo.uploadDate));
			AddDetail("Picture taken", photo.picDate == 0 ? "" : SF_utils.TimeStamp2String(photo.picDate));
			AddDetail("Camera maker", photo.producer);
			AddDetail("Camera model", photo.model);
			AddDetail("Flash", photo.flash);
			AddDetail("Focal length", photo.focalLength);
			AddDetail("F-number", photo.fNumber);
			AddDetail("Exposure time", photo.exposureTime);
			lvDetails.EndUpdate();
			// This blocks until the dialog closes. Close is both the accept and the cancel button,
			// so Enter and Escape close it too.
			ShowDialog();
		}
	}
}
