/*
 * A read-only window shows the license agreement, loaded from a rich-text file named by a relative
 * path. Closing is intercepted and turned into hiding, so one instance can be displayed
 * repeatedly. A read failure shows an error box instead of the dialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace elritor
{
	public class EULAForm : System.Windows.Forms.Form
	{
		static public string EulaFile = "SymphonyEULA.rtf";
		
		private System.Windows.Forms.RichTextBox richTextBox1;

		public EULAForm()
		{
			InitializeComponent();
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EULAForm));
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Location = new System.Drawing.Point(0, 0);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(520, 334);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			// 
			// EULAForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 334);
			this.Controls.Add(this.richTextBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "EULAForm";
			this.ShowInTaskbar = false;
			this.Text = "Symphony - End User License Agreement";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EULAFormClosing);
			this.ResumeLayout(false);

		}
		#endregion

		public void Display()
		{
			try {				
				// LoadFile resolves the relative path against the current working directory and
				// throws IOException when the file can't be read.
				richTextBox1.LoadFile(EulaFile);
				this.ShowDialog();
			} catch (System.IO.IOException) {
				MessageBox.Show("Symphony couldn't read the end user license agreement file.\nThe file maybe corrupted or it might not exist.", "Problems reading agreement file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Visible = false;
			}
		}

		private void EULAFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close keeps the form alive; hiding it ends the modal ShowDialog loop.
			e.Cancel = true;
			this.Visible = false;
		}
	}
}
