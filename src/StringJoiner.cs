/*
 * Edits a list of strings as one line of text. The text is split on any of the parsing delimiters
 * through SF_utils.SplitString and rejoined with the single output delimiter. The box is
 * normalised this way whenever it loses focus, when DataString or DataList is set, and after the
 * list dialog returns.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace elritor
{
	public class StringJoiner : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button btList;
		private System.Windows.Forms.TextBox txtList;

		private char delimeter = ' ';
		private char[] parsingDelimeters = {' ', ',', ';', '\t'};
		
		private string title = "User list";

		public char Delimeter {
			get {
				return delimeter;
			}
			set {
				delimeter = value;
			}
		}
		
		public string ParsingDelimeters {
			get {
				StringBuilder delims = new StringBuilder();
				foreach (char c in parsingDelimeters) {
					delims.Append(c);
				}
				return delims.ToString();
			}
			set {
				parsingDelimeters = value.ToCharArray();
			}
		}
		
		public string Title {
			get {
				return title;
			}
			set {
				title = value;
			}
		}
		
		public string DataString {
			get {
				return txtList.Text;
			}
			set {
				txtList.Text = value;
				// The raw value must be in the box first because ParseString reads the box, not
				// the argument.
				txtList.Text = GenerateString(ParseString());
			}
		}
		
		public string[] DataList {
			get {
				return ParseString();
			}
			set {
				txtList.Text = GenerateString(value);
			}
		}
		
		public StringJoiner()
		{
			InitializeComponent();
		}

		private void InitializeComponent() {
		
			this.txtList = new System.Windows.Forms.TextBox();
			this.btList = new System.Windows.Forms.Button();
			this.SuspendLayout();
			
			// 
			// txtList
			// 
			this.txtList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtList.Location = new System.Drawing.Point(0, 0);
			this.txtList.Name = "txtList";
			this.txtList.Size = new System.Drawing.Size(164, 20);
			this.txtList.TabIndex = 1;
			this.txtList.Text = "";
			this.txtList.Leave += new System.EventHandler(this.TxtListLeave);
			// 
			// btList
			// 
			this.btList.Dock = System.Windows.Forms.DockStyle.Right;
			this.btList.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.btList.Location = new System.Drawing.Point(164, 0);
			this.btList.Name = "btList";
			this.btList.Size = new System.Drawing.Size(20, 21);
			this.btList.TabIndex = 0;
			this.btList.Text = "...";
			this.btList.Click += new System.EventHandler(this.BtListClick);
			// 
			// StringJoiner
			// 
			this.Controls.Add(this.txtList);
			this.Controls.Add(this.btList);
			this.Name = "StringJoiner";
			this.Size = new System.Drawing.Size(184, 21);
			this.ResumeLayout(false);
		}
		
		private void BtListClick(object sender, System.EventArgs e) {
			// A null result means the dialog was cancelled, leaving the text unchanged.
			string[] newlist = SymphonyMain.StringList.Display(title, ParseString());
			if (newlist != null) {
				SymphonyMain.DebugWindow.AddDebug("not null");
				txtList.Text = GenerateString(newlist);
			}
		}
		
		private string[] ParseString() {
			return SF_utils.SplitString(txtList.Text, parsingDelimeters);
		}
		
		private string GenerateString(string[] list) {
			// With the default space delimiter, pieces a and b become "a b".
			return string.Join(delimeter.ToString(), list);
		}
		
		private void TxtListLeave(object sender, System.EventArgs e)
		{
			txtList.Text = GenerateString(ParseString());
		}
	}
}
